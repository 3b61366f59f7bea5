/*
 * Drives land healing by phoenix spirits on the grid. Heal is a coroutine that creates a phoenix
 * entity aimed at the closest dead cell, launches it from the trigger cell to a point one unit
 * away, then sends it toward that dead cell. Execute runs each frame and finds phoenixes that have
 * reached their cell. For each one it applies the visual heal, hands leftover power to new spirits
 * through AnimateSpiritSplit and, once the cell is revived and no other phoenix still targets it,
 * calls ExecuteOnHealAction. The drag handlers let a player drop a phoenix spirit onto a dead cell
 * that borders living land, and highlight the eligible cells while the drag lasts; Initialize must
 * run before Execute or Heal, since it fetches the services they use.
 */
using Entitas;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom.Rendering;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.Framework.Logger;
using BrataRen.MergeKingdom.Tracker;
using BrataRen.Framework.Services.Database;

namespace BrataRen.MergeKingdom.Controllers
{
    public class HealController : IInitializeSystem, IExecuteSystem, TapHandler, DragHandler
    {
        public delegate void HealEntityDelegate(Entity entity);
        /// <summary>
        /// Static, so subscribers are shared by every HealController; it is raised in
        /// ExecuteOnHealAction with the healed cell's occupant, after that object's heal action has
        /// run.
        /// </summary>
        public static event HealEntityDelegate OnHealEntity;

        public delegate void WillDiscoverDelegate(ObjectDataVO objectData);
        /// <summary>
        /// Static; raised only when DiscoverItem returns true for a discoverable object, after the
        /// vial and UI have been told about it.
        /// </summary>
        public static event WillDiscoverDelegate WillDiscoverEntity;

        private Grid.GridController gridController;
        private Rendering.GridRenderController gridRenderController;
        private WorldController worldController;
        private MissionController missionController;
        /// <summary>
        /// Neither this field nor vialOfKnowledgeController is set by the constructor or by
        /// Initialize, so both must be assigned before ExecuteOnHealAction or EndDrag runs.
        /// </summary>
        public ActionController actionController;
        public VialOfKnowledgeController vialOfKnowledgeController;
        private DataProvider dataProvider;
        private IsoTransform isoTransform;
        private ObjectFactory objectFactory;
        private PersistenceManager persistenceManager;

        public bool lockDiscovery = false;

        /// <summary>
        /// While true, StartDrag and EndDrag skip all their work, so no heal highlights appear and
        /// dropping a spirit triggers nothing.
        /// </summary>
        public bool lockDrag = false;

        // Constructor
        public HealController(Grid.GridController gridController,
                            Rendering.GridRenderController gridRenderController,
                            WorldController worldController,
                            MissionController missionController,
                            PersistenceManager persistenceManager)
        {
            this.gridController = gridController;
            this.gridRenderController = gridRenderController;
            this.worldController = worldController;
            this.missionController = missionController;
            this.persistenceManager = persistenceManager;
        }

        public void Initialize()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            isoTransform = ServiceLocator.Instance.GetService<IsoTransform>();
            objectFactory = ServiceLocator.Instance.GetService<ObjectFactory>();
        }

        public void Execute()
        {
            // Snapshot of every phoenix taken once per frame; the same array is searched below to
            // see whether another phoenix is still heading to the same cell.
            Entity[] phoenixs = Pools.sharedInstance.game.GetEntities(GameMatcher.Phoenix);
            foreach (var phoenix in phoenixs)
            {
                Vector2 targetPos = isoTransform.CartToIsoCenter(phoenix.phoenix.healingCell.row,
                                                                  phoenix.phoenix.healingCell.column);
                // A phoenix counts as landed only when its squared distance from the cell centre
                // is below Epsilon; this centre is the same point Heal passes to the second
                // MoveToPosition.
                if (((Vector2)phoenix.GetPosition() - targetPos).sqrMagnitude < Mathf.Epsilon)
                {
                    Cell healingCell = phoenix.phoenix.healingCell;
                    gridRenderController.HealCellVisually(healingCell, phoenix.phoenix.healingPower);
                    objectFactory.CreateParticleFX(dataProvider.GetTileHealEffectPathForTile(healingCell.typeId), targetPos);
                    // Leftover power is carried on from this cell into new spirits that look for
                    // further dead cells, so it is not lost.
                    AnimateSpiritSplit(phoenix.phoenix.leftoverHealingPower, healingCell, targetPos);
                    // The hasPhoenix test skips snapshot entries that no longer carry the phoenix
                    // component.
                    if (!healingCell.IsDead() && !Array.Exists(phoenixs, other => other != phoenix && other.hasPhoenix && other.phoenix.healingCell == healingCell))
                    {
                        // The power is taken off the cell when a spirit is sent, so heal actions
                        // and the HEAL_LAND mission count fire once, when the last spirit sent to
                        // the revived cell lands.
                        ExecuteOnHealAction(healingCell, targetPos);
                        missionController.HandleMissionEvent(MissionType.HEAL_LAND, 1, string.Empty, GameObjectType.NONE, targetPos);
                    }
                    // The phoenix is destroyed whether or not the cell revived, so each arrival is
                    // handled only once.
                    objectFactory.DestroyGameEntity(phoenix);
                }
            }
        }

        /// <summary>
        /// Spends leftOver by starting one Heal coroutine per chosen spirit, each starting from
        /// healingCell and told to ignore it. Example: spirit powers 3 then 5 against leftOver 4
        /// take 3 (1 left), then 5 (-4 left), and the loop stops.
        /// </summary>
        private void AnimateSpiritSplit(float leftOver, Cell healingCell, Vector3 targetPos)
        {
            while (leftOver > 0)
            {
                // Each pass subtracts the chosen spirit's landHealingPower, so the loop ends only
                // once that running total reaches zero or below.
                ObjectDataVO objectData = GetPhoenixWithHealingPower(leftOver);
                leftOver -= objectData.landHealingPower;
                IEnumerator coroutine = Heal(objectData, objectData.landHealingPower, healingCell, healingCell);
                SceneAttachment.AttachCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Scans object_data for phoenix spirits that spawn as PHOENIX. The first match is always
        /// taken, and each later match replaces it when its landHealingPower is no more than
        /// healingPower. Example: powers 5, 2, 3 in that order with a request of 4 give 5, then 2,
        /// then 3, so 3 is returned; a request of 1 keeps 5. Returns null when there is no match.
        /// </summary>
        private ObjectDataVO GetPhoenixWithHealingPower(float healingPower)
        {
            ObjectDataVO result = null;

            foreach (var data in dataProvider.GetData<ObjectDataRoot>("object_data").root)
            {
                if (data.objectType.Equals(GameObjectType.PHOENIX_SPIRIT) && data.spawnType.Equals(SpawnType.PHOENIX))
                {
                    if (result == null)
                    {
                        result = data;
                    }
                    else if(data.landHealingPower <= healingPower)
                    {
                        result = data;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends a single spirit: it finds the dead cell nearest triggerCell other than ignoreCell,
        /// creates the phoenix, makes a short random hop, waits, then flies toward the dead cell.
        /// Nothing happens when objectData is null, when healingPower is zero or below, or when no
        /// dead cell is found.
        /// </summary>
        public IEnumerator Heal(ObjectDataVO objectData, float healingPower, Cell triggerCell, Cell ignoreCell = null)
        {
            if (objectData != null && healingPower > 0)
            {
                Cell deadCell = gridController.GetClosestDeadCell(triggerCell.row, triggerCell.column, ignoreCell);
                if (deadCell != null)
                {
                    //spawn
                    var entity = objectFactory.CreatePhoenixEntity(objectData);
                    entity.phoenix.healingCell = deadCell;
                    entity.phoenix.healingPower = healingPower;
                    // Leftover is power beyond the cell's deadHP, clamped at zero. Example: power
                    // 10 against deadHP 6 leaves 4, which Execute later splits into new spirits on
                    // arrival. It is computed before HealCell is called, so it uses the cell's HP
                    // as it stood before this spirit.
                    float leftoverPower = healingPower - deadCell.deadHP;
                    if(leftoverPower<0)
                    {
                        leftoverPower = 0;
                    }
                    entity.phoenix.leftoverHealingPower = leftoverPower;
                    GGLogger.GetLogWriter("Global").Log(LogLevel.Info, "Will heal with power: " + healingPower + " and leftover power: " + leftoverPower);
                    //UI
                    gridRenderController.HealCell(deadCell, healingPower);

                    GGLogger.GetLogWriter("Global").Log(LogLevel.Info, "Cell dead hp: " + deadCell.deadHP + " row: " + deadCell.row + " column: " + deadCell.column);

                    Vector2 initPos = isoTransform.CartToIsoCenter(triggerCell.row, triggerCell.column);
                    entity.SetPosition(initPos);
                    entity.FlatZCoordinate();
                    // A normalized unit-circle vector has length 1, so the hop goes about one unit
                    // in a random direction; with moveSpeed 2 it takes about 0.5 s.
                    Vector3 targetPos = entity.GetPosition() + (Vector3)UnityEngine.Random.insideUnitCircle.normalized;
                    float distance = Vector3.Distance(targetPos, entity.GetPosition());
                    float duration = distance / objectData.moveSpeed;
                    entity.MoveToPosition(targetPos, duration, Easing.Functions.BackEaseOut, null);

                    //wait
                    yield return new WaitForSeconds(duration);

                    // Only an entity that still has a view after the wait is given its second move
                    // toward the dead cell.
                    if (entity.hasView)
                    {
                        //move slowly to dead land
                        Vector2 animTargetPos = isoTransform.CartToIsoCenter(deadCell.row, deadCell.column);
                        distance = Vector3.Distance(animTargetPos, entity.GetPosition());
                        // Duration is distance divided by moveSpeed again, so every spirit of a
                        // given type travels at the same speed however far the cell is.
                        duration = distance / objectData.moveSpeed;
                        entity.MoveToPosition(animTargetPos, duration, Easing.Functions.QuadraticEaseIn, null);
                    }
                }
            }
        }

        public void ExecuteOnHealAction(Cell healedCell, Vector3 healPos)
        {
            // A missing or unoccupied cell has no object whose heal action could run.
            if (healedCell == null || healedCell.IsEmpty())
            {
                return;
            }

            // Call heal action only if all cells in footprint are healed
            if (gridController.AreAllCellsInFootprintHealed(healedCell))
            {
                ObjectDataVO healedCellObjectData = dataProvider.GetObject(healedCell.GetOccupant().gameObject.id);

                if (!string.IsNullOrEmpty(healedCellObjectData.actionOnHeal))
                {
                    actionController.HandleAction(healedCellObjectData.actionOnHeal, healedCell, healPos, healedCell.GetOccupant(), healedCell.GetOccupant());
                }

                if (OnHealEntity != null) OnHealEntity(healedCell.GetOccupant());

                // Because of the short-circuit, DiscoverItem is only called for discoverable
                // objects, and every discovery step below depends on it returning true.
                if (healedCellObjectData.isDiscoverable && dataProvider.DiscoverItem(healedCellObjectData.id))
                {
                    //create a visual element so that entities can fly to it
                    UIDataContext.SetDiscroveredItem(healedCellObjectData.imagePath, healedCellObjectData.displayName);
                    actionController.HandleAction(healedCellObjectData.actionOnDiscovery, healedCell.GetOccupant(), healedCell.GetOccupant());
                    GameTracker.TrackDiscovery(healedCellObjectData.objectType.ToString(), healedCellObjectData.id, healedCellObjectData.level);
                    vialOfKnowledgeController.OnDiscoverItem(healPos, healedCellObjectData);
                    if (WillDiscoverEntity != null) WillDiscoverEntity(healedCellObjectData);
                    TutorialSystem.Notify("discovered_" + healedCellObjectData.id);
                }
                // Sets the EntityIsHealed flag that HeroQuestContextController requires before it
                // shows any quest-building UI.
                if (!healedCell.GetOccupant().isEntityIsHealed)
                {
                    healedCell.GetOccupant().isEntityIsHealed = true;
                }
                // Sent for every heal that passes the footprint check, whether or not a discovery
                // happened.
                TutorialSystem.Notify("healed_" + healedCellObjectData.id);

                //updating to tall upgrades visual
                UpdateAllFootprintCellsFromCell(healedCell);

                // Healing a KEEP object also saves player data to the server.
                if (healedCellObjectData != null
                    && healedCellObjectData.objectType == GameObjectType.KEEP)
                {
                    persistenceManager.SaveServerPlayerData();
                }
            }
        }

        /// <summary>
        /// Starts the reveal animation for the footprint entity that GridController ranks highest
        /// for this cell; when none is found, nothing is animated.
        /// </summary>
        private void UpdateAllFootprintCellsFromCell(Cell healedCell)
        {
            Entity newHigherPriorityUpgradedEntity = gridController.GetHighestPriorityFootprintEntity(healedCell, null);

            if (newHigherPriorityUpgradedEntity == null) return;

            SceneAttachment.AttachCoroutine(gridRenderController.DoRevealFootprintAnimation(newHigherPriorityUpgradedEntity));
        }

        public bool TapDown(Vector2 touchPos, Entity tapped)
        {
            return false;
        }

        /// <summary>
        /// Converts the screen tap to world space through the main camera and shows the HP bar of
        /// the cell there, if the tap lands on the grid.
        /// </summary>
        public bool TapUp(Vector2 touchPos, Entity tapped)
        {
            // called when a tap has happened on the topmost entity
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(touchPos);
            Cell cell = worldController.GetCell(worldPos);
            if (cell != null)
            {
                gridRenderController.ShowHPBar(cell, 0);
            }
            return false;
        }

        /// <summary>
        /// When a phoenix spirit starts dragging, every dead cell next to living land is
        /// highlighted as a heal target.
        /// </summary>
        public bool StartDrag(Vector2 touchPos, Entity dragged)
        {
            if (!lockDrag)
            {
                // called when the object will start to drag
                if (dragged != null && dragged.hasGameObject)
                {
                    ObjectDataVO data = dataProvider.GetObject(dragged.gameObject.id);

                    if (data.objectType.Equals(GameObjectType.PHOENIX_SPIRIT))
                    {
                        SetHighlightToAllDeadCellsAdjentToHealLand(true);
                    }
                }
            }
            return false;
        }

        public bool Drag(Vector2 touchPos, Entity dragged)
        {
            return false;
        }

        /// <summary>
        /// On release of a phoenix spirit, its heal highlights are cleared first, so they disappear
        /// even if the drop is rejected. The spirit's actionOnTap then runs only on a dead cell
        /// with no cloud that borders living land.
        /// </summary>
        public bool EndDrag(Vector2 touchPos, Entity dragged)
        {
            if (!lockDrag)
            {
                // called when the object will end to drag
                if (dragged != null && dragged.hasGameObject)
                {
                    ObjectDataVO data = dataProvider.GetObject(dragged.gameObject.id);

                    if (data.objectType.Equals(GameObjectType.PHOENIX_SPIRIT))
                    {
                        SetHighlightToAllDeadCellsAdjentToHealLand(false);
                        Vector3 worldPos = Camera.main.ScreenToWorldPoint(touchPos);
                        Cell cell = worldController.GetCell(worldPos);
                        if (cell != null && cell.IsDead() && !worldController.HasCloudAt(cell.row, cell.column)
                            && IsCellDeadAndAdjentToHealedLand(cell))
                        {
                            actionController.HandleAction(data.actionOnTap, cell, worldPos, dragged, null);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Visits every cell in rows × columns on each call, so a 20 × 20 grid costs 400 adjacency
        /// checks per drag start and per drag end.
        /// </summary>
        private void SetHighlightToAllDeadCellsAdjentToHealLand(bool highlight)
        {
            for (int row = 0; row < gridController.rows; row++)
            {
                for (int column = 0; column < gridController.columns; column++)
                {
                    BrataRen.MergeKingdom.Controllers.Grid.Cell cell = gridController.GetCell(row, column);

                    if (IsCellDeadAndAdjentToHealedLand(cell))
                    {
                        if (highlight)
                        {
                            gridRenderController.GetCellController(cell).Highlight(HighlightType.Heal);
                        }
                        else
                        {
                            gridRenderController.GetCellController(cell).Reset(HighlightType.Heal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True for a dead cell with at least one living four-way neighbour; a void cell is not
        /// living land. Only neighbours inside MAP_ROWS × MAP_COLS count.
        /// </summary>
        private bool IsCellDeadAndAdjentToHealedLand(Cell cell)
        {
            // Example: a dead cell at row 3, column 4 whose right neighbour at row 3, column 5 is
            // alive and not void returns true, as long as that neighbour lies inside the map
            // bounds.
            if (cell != null && cell.IsDead())
            {
                //are the adjent cells alive?
                var right = gridController.GetCell(cell.row, cell.column + 1);
                var left = gridController.GetCell(cell.row, cell.column - 1);
                var down = gridController.GetCell(cell.row + 1, cell.column);
                var up = gridController.GetCell(cell.row - 1, cell.column);

                return (right != null && !right.IsDead() && !right.IsVoidCell() && right.row < PersistenceManager.MAP_ROWS && right.column < PersistenceManager.MAP_COLS) ||
                        (left != null && !left.IsDead() && !left.IsVoidCell() && left.row < PersistenceManager.MAP_ROWS && left.column < PersistenceManager.MAP_COLS) ||
                        (down != null && !down.IsDead() && !down.IsVoidCell() && down.row < PersistenceManager.MAP_ROWS && down.column < PersistenceManager.MAP_COLS) ||
                        (up != null && !up.IsDead() && !up.IsVoidCell() && up.row < PersistenceManager.MAP_ROWS && up.column < PersistenceManager.MAP_COLS);
            }
            return false;
        }
    }
}
