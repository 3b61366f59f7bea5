/*
 * Keeps one entity's components in a fixed array of slots addressed by integer index, and layers
 * game-specific helpers on top. Adding, replacing and removing a component each raise an event,
 * and removed or replaced instances go onto a per-index stack so that later builders can reuse
 * them. The helpers come in three kinds: boolean flag properties that use shared static instances,
 * typed Add/Replace/Remove builders, and movement and animation routines that read the Tween,
 * View, PathFinder, Knight and Position components. Lists of present components and indices, and
 * the ToString text, are cached and reset whenever the contents or the retain count change. The
 * entity must be enabled to be changed, a component must be present before its typed accessor is
 * read, and destroy disables the entity and strips it.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeKingdom;
using UnityEngine;
using Entitas.Serialization.Blueprints;
using Game.Scripts.Components;
using Entitas;
using BrataRen.MergeKingdom.Components;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;

namespace Entitas {
    /// <summary>
    /// Every helper in this class ends in AddComponent, ReplaceComponent, RemoveComponent,
    /// GetComponent or HasComponent. The checks, events, cache resets and pooling in the core
    /// methods at the bottom therefore apply to all of them.
    /// </summary>
    public class Entity {
        /// <summary>
        /// Read here only by creationIndex and ToString. Being internal, it is assigned outside
        /// this class, and the constructor leaves it at the default 0.
        /// </summary>
        internal int _creationIndex;
        /// <summary>
        /// Equals _components.Length. Every index passed to the slot methods must lie in
        /// 0..totalComponents-1, or the array access throws IndexOutOfRangeException.
        /// </summary>
        private readonly int _totalComponents;
        /// <summary>
        /// The component slot array is sized once in the constructor. Every accessor's constant
        /// index must fall inside totalComponents.
        /// </summary>
        private readonly IComponent[] _components;
        /// <summary>
        /// Holds one stack per component index of instances that were removed or replaced, for
        /// CreateComponent to hand out again. The array reference comes from the caller, so
        /// entities built with the same array share these stacks, and GetComponentPool fills empty
        /// entries on first use.
        /// </summary>
        private readonly Stack<IComponent>[] _componentPools;
        /// <summary>
        /// Supplies componentNames for the exception messages in AddComponent, RemoveComponent,
        /// ReplaceComponent and GetComponent, indexed by the same slot index.
        /// </summary>
        private readonly PoolMetaData _poolMetaData;
        /// <summary>
        /// Array of present components in index order, built by GetComponents. It is set to null
        /// whenever any slot's object changes, including a replacement.
        /// </summary>
        private IComponent[] _componentsCache;
        /// <summary>
        /// Array of occupied indices. It is reset only when a slot is filled or emptied, because
        /// swapping one component for another leaves the set of indices unchanged.
        /// </summary>
        private int[] _componentIndicesCache;
        /// <summary>
        /// Cached ToString text. It is reset when the component set or the owner count changes,
        /// since both appear in the string.
        /// </summary>
        private string _toStringCache;
        /// <summary>
        /// Starts true; destroy sets it false. From then on AddComponent, RemoveComponent and
        /// ReplaceComponent throw EntityIsNotEnabledException. RemoveAllComponents does not check
        /// it.
        /// </summary>
        internal bool _isEnabled = true;
        /// <summary>
        /// Objects currently retaining the entity. As a HashSet it lets Retain detect the same
        /// owner twice, and its Count is what retainCount reports and ToString prints.
        /// </summary>
        public readonly HashSet<object> owners = new HashSet<object>();
        /// <summary>
        /// Used for both added and removed events. It receives the entity, the slot index, and
        /// either the component just stored or the one just taken out.
        /// </summary>
        public delegate void EntityChanged(Entity entity, int index, IComponent component);
        /// <summary>
        /// Used for replacement events. previousComponent and newComponent are the same object when
        /// replaceComponent is given the instance already in the slot.
        /// </summary>
        public delegate void ComponentReplaced(Entity entity, int index, IComponent previousComponent, IComponent newComponent);
        /// <summary>
        /// Raised by Release when the owner set becomes empty.
        /// </summary>
        public delegate void EntityReleased(Entity entity);

        /// <summary>
        /// Allocates totalComponents empty slots and keeps the caller's pool array as is, without
        /// copying it. When poolMetaData is supplied, it is used unchanged.
        /// </summary>
        public Entity(int totalComponents, Stack<IComponent>[] componentPools, PoolMetaData poolMetaData = null) {
            _totalComponents = totalComponents;
            _components = new IComponent[totalComponents];
            _componentPools = componentPools;
            if (poolMetaData != null) {
                _poolMetaData = poolMetaData;
            } else {
                // With no metadata, each component name is simply its index as text: for
                // totalComponents 3 the names are "0", "1" and "2", so exception messages still
                // print something for any slot.
                var componentNames = new string[totalComponents];
                for (int i = 0; i < componentNames.Length; i++) {
                    componentNames[i] = i.ToString();
                }
                _poolMetaData = new PoolMetaData("No Pool", componentNames, null);
            }
        }

        /// <summary>
        /// Starts a tween from the current transform position to end. An entity missing either a
        /// Tween or a View component is left untouched, and onComplete is then never handed on.
        /// </summary>
        public void MoveToPosition(Vector3 end, float duration, Easing.Functions easeType, Action onComplete = null) {
            if (!hasTween || !hasView) {
                return;
            }
            // The flag setter adds DirtyTween only when it is missing. Calling this again while
            // the flag is already set therefore does not throw EntityAlreadyHasComponentException.
            isDirtyTween = true;
            // The start point comes from the transform, not the Position component, so the tween
            // starts where the view actually is, even if Position was not updated.
            tween.TweenToPosition(GetPosition(), end, duration, easeType, onComplete);
        }

        /// <summary>
        /// Writes the same point to the view's transform and to the Position component, so readers
        /// of either agree. Both components are required: transform is null without a View, and the
        /// position getter throws without a Position. The Position instance is changed in place, so
        /// no OnComponentReplaced event is raised.
        /// </summary>
        public void SetPosition(Vector3 position) {
            transform.position = position;
            this.position.position = position;
        }

        /// <summary>
        /// Reads from the view's transform, so a View component is required; without one, transform
        /// is null and this throws NullReferenceException.
        /// </summary>
        public Vector3 GetPosition() {
            return transform.position;
        }

        /// <summary>
        /// Returns null when there is no View component, instead of letting the view getter throw
        /// EntityDoesNotHaveComponentException.
        /// </summary>
        public Transform transform {
            get { return hasView ? viewObject.transform : null; }
        }

        /// <summary>
        /// Same guard as transform: null without a View, otherwise the GameObject stored in the
        /// View component.
        /// </summary>
        public UnityEngine.GameObject viewObject {
            get { return hasView ? view.view : null; }
        }

        /// <summary>
        /// Sets z to 0 on the transform only; the Position component keeps its old z. Example: (2,
        /// 3, -1) becomes (2, 3, 0). Without a View it does nothing.
        /// </summary>
        public void FlatZCoordinate() {
            if (transform != null) {
                // Vector3 is a struct, so the z change applies to a local copy and only takes
                // effect when it is assigned back to the transform.
                var flatPosition = transform.position;
                flatPosition.z = 0f;
                transform.position = flatPosition;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the entity has no Grid component. row and col
        /// read through this getter.
        /// </summary>
        public BrataRen.MergeKingdom.Controllers.Grid.Cell cell {
            get {
                if (!hasGrid) {
                    return null;
                }
                return grid.cell;
            }
        }

        /// <summary>
        /// Goes through cell without a null check, so on an entity with no Grid component it throws
        /// NullReferenceException; check hasGrid first.
        /// </summary>
        public int row {
            get { return cell.row; }
        }

        /// <summary>
        /// Same precondition as row: it needs a Grid component, and it reads the cell's column
        /// member.
        /// </summary>
        public int col {
            get { return cell.column; }
        }

        /// <summary>
        /// Sends the entity toward pathFinder.targetCell at a speed-based duration and starts the
        /// "walk" animation. It requires PathFinder and View components and, for movement, a Tween.
        /// The world position of the cell is looked up twice: once for the distance and once for
        /// the stored target.
        /// </summary>
        public void TweenToTarget(BrataRen.MergeKingdom.Controllers.WorldController worldController, Vector3 offset) {
            // Flattening first means the entity's own z is 0 when the distance below is measured.
            FlatZCoordinate();
            // The distance is taken to the cell's world position without the offset, so the offset
            // added below does not change the duration.
            var distance = Vector3.Distance(GetPosition(), worldController.GetWorldPosOfCell(pathFinder.targetCell));
            // Duration is distance divided by the knight's moveSpeed, or by 1 for entities without
            // a Knight component. Example: a distance of 6 with moveSpeed 3 gives 2; the same
            // distance on a non-knight gives 6.
            var duration = distance / (hasKnight ? knight.moveSpeed : 1f);
            // The target is stored in the PathFinder component, and HasReachedDestination later
            // compares against it. That method adds its own offset argument on top of this stored
            // value, which already includes the offset.
            pathFinder.targetPos = worldController.GetWorldPosOfCell(pathFinder.targetCell);
            pathFinder.targetPos += offset;
            // Linear easing with no completion callback. If the entity lacks a Tween or a View,
            // MoveToPosition returns without starting anything.
            MoveToPosition(pathFinder.targetPos, duration, Easing.Functions.Linear, null);
            // viewObject is null without a View component, so this line needs one even though
            // MoveToPosition would have skipped quietly.
            viewObject.SetActive(true);
            Animate("walk", true);
        }

        /// <summary>
        /// Looks up the Animator on the view object on every call and sets the named bool
        /// parameter. A missing Animator is skipped quietly, but a missing View makes viewObject
        /// null and GetComponent throws.
        /// </summary>
        public void Animate(string animationBool, bool state) {
            var animator = viewObject.GetComponent<Animator>();
            if (animator != null) {
                animator.SetBool(animationBool, state);
            }
        }

        /// <summary>
        /// Pins the entity where its transform currently is by writing that point into both the
        /// transform and the Position component, then clears the "walk" and "harvest" bools. It
        /// does not touch the Tween component or the DirtyTween flag, and it needs View and
        /// Position components.
        /// </summary>
        public void StopTween() {
            SetPosition(GetPosition());
            Animate("walk", false);
            Animate("harvest", false);
        }

        /// <summary>
        /// Compares the stored pathFinder.targetPos plus offset with the transform position, using
        /// the squared distance to avoid a square root. The limit is Mathf.Epsilon, the smallest
        /// positive float, so the result is true only when the two points are practically
        /// identical. With the default offset of (0,0,0), only targetPos is used.
        /// </summary>
        public bool HasReachedDestination(Vector3 offset = default(Vector3)) {
            var sqrDistance = (pathFinder.targetPos + offset - GetPosition()).sqrMagnitude;
            return sqrDistance <= Mathf.Epsilon;
        }

        /// <summary>
        /// Faces the sprite along the tween's horizontal direction by setting the sign of scale.x
        /// and keeping its size. Example: target x 5 and current x 3 give a difference of 2, so
        /// facing right and scale.x becomes +|scale.x|. Equal x values are not greater than 0, so
        /// the entity turns to face left. It needs Tween and View components.
        /// </summary>
        public void UpdateOrientation() {
            bool facingRight = tween.targetPosition.x - GetPosition().x > 0f;
            var scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (facingRight ? 1 : -1);
            transform.localScale = scale;
        }

    #region Add Entity Components 




            /// <summary>
            /// A single static instance shared by every entity that carries this flag. The
            /// component holds no per-entity data; only its presence in the DirtyCloud slot
            /// matters.
            /// </summary>
            private static readonly Game.Scripts.Components.DirtyCloudComponent dirtyCloudComponent = new Game.Scripts.Components.DirtyCloudComponent();
            /// <summary>
            /// The getter is a HasComponent check. The setter acts only when the value differs, so
            /// assigning the current value does nothing, raises no events and cannot throw the
            /// already-has or does-not-have exceptions.
            /// </summary>
            public bool isDirtyCloud {
        get { return HasComponent(GameComponentIds.DirtyCloud); }
        set {
            if (value != isDirtyCloud) {
                if (value) {
                        AddComponent(GameComponentIds.DirtyCloud, dirtyCloudComponent);
                } else {
                        RemoveComponent(GameComponentIds.DirtyCloud);
                }
            }
        }
    }

    /// <summary>
    /// Fluent form of the setter that returns this, so flags can be chained, for example
    /// e.IsDirtyCloud(true).IsTimedChest(true).
    /// </summary>
    public Entity IsDirtyCloud(bool value) {
        isDirtyCloud = value;
        return this;
    }



            /// <summary>
            /// Same pattern as DirtyCloud: one static instance goes into the DirtyObject slot of
            /// any entity marked with this flag.
            /// </summary>
            private static readonly Game.Scripts.Components.DirtyObjectComponent dirtyObjectComponent = new Game.Scripts.Components.DirtyObjectComponent();
            /// <summary>
            /// Setting true on an unmarked entity raises OnComponentAdded; setting false on a
            /// marked one raises OnComponentRemoved; any other assignment raises nothing.
            /// </summary>
            public bool isDirtyObject {
        get { return HasComponent(GameComponentIds.DirtyObject); }
        set {
            if (value != isDirtyObject) {
                if (value) {
                        AddComponent(GameComponentIds.DirtyObject, dirtyObjectComponent);
                } else {
                        RemoveComponent(GameComponentIds.DirtyObject);
                }
            }
        }
    }

    /// <summary>
    /// Returns this after applying the value, so it can be placed inside a chain of Add or Is
    /// calls.
    /// </summary>
    public Entity IsDirtyObject(bool value) {
        isDirtyObject = value;
        return this;
    }



            /// <summary>
            /// Shared DirtyTween instance. MoveToPosition switches this flag on each time it starts
            /// a tween.
            /// </summary>
            private static readonly Game.Scripts.Components.DirtyTweenComponent dirtyTweenComponent = new Game.Scripts.Components.DirtyTweenComponent();
            /// <summary>
            /// MoveToPosition relies on this setter's equality check: a second tween started while
            /// the flag is set leaves the slot untouched instead of throwing.
            /// </summary>
            public bool isDirtyTween {
        get { return HasComponent(GameComponentIds.DirtyTween); }
        set {
            if (value != isDirtyTween) {
                if (value) {
                        AddComponent(GameComponentIds.DirtyTween, dirtyTweenComponent);
                } else {
                        RemoveComponent(GameComponentIds.DirtyTween);
                }
            }
        }
    }

    /// <summary>
    /// Chained form of isDirtyTween; nothing in this class clears the flag.
    /// </summary>
    public Entity IsDirtyTween(bool value) {
        isDirtyTween = value;
        return this;
    }



            /// <summary>
            /// Shared DungeonBoss instance, placed into the DungeonBoss slot when the flag is set.
            /// </summary>
            private static readonly Game.Scripts.Components.DungeonBossComponent dungeonBossComponent = new Game.Scripts.Components.DungeonBossComponent();
            /// <summary>
            /// Turning the flag off goes through RemoveComponent, which throws
            /// EntityIsNotEnabledException on a destroyed entity; the equality check only avoids
            /// the already-has and does-not-have errors.
            /// </summary>
            public bool isDungeonBoss {
        get { return HasComponent(GameComponentIds.DungeonBoss); }
        set {
            if (value != isDungeonBoss) {
                if (value) {
                        AddComponent(GameComponentIds.DungeonBoss, dungeonBossComponent);
                } else {
                        RemoveComponent(GameComponentIds.DungeonBoss);
                }
            }
        }
    }

    public Entity IsDungeonBoss(bool value) {
        isDungeonBoss = value;
        return this;
    }



            /// <summary>
            /// Shared instance stored under the DungeonCampaign index; as with the other flags,
            /// only whether the slot is filled is observable.
            /// </summary>
            private static readonly Game.Scripts.Components.DungeonCampaign dungeonCampaignComponent = new Game.Scripts.Components.DungeonCampaign();
            /// <summary>
            /// The getter never throws for a valid index, because it only tests the slot for null.
            /// </summary>
            public bool isDungeonCampaign {
        get { return HasComponent(GameComponentIds.DungeonCampaign); }
        set {
            if (value != isDungeonCampaign) {
                if (value) {
                        AddComponent(GameComponentIds.DungeonCampaign, dungeonCampaignComponent);
                } else {
                        RemoveComponent(GameComponentIds.DungeonCampaign);
                }
            }
        }
    }

    public Entity IsDungeonCampaign(bool value) {
        isDungeonCampaign = value;
        return this;
    }



            /// <summary>
            /// Shared EntityIsHealed instance used by every entity that carries this flag.
            /// </summary>
            private static readonly Game.Scripts.Components.EntityIsHealedComponent entityIsHealedComponent = new Game.Scripts.Components.EntityIsHealedComponent();
            public bool isEntityIsHealed {
        get { return HasComponent(GameComponentIds.EntityIsHealed); }
        set {
            if (value != isEntityIsHealed) {
                if (value) {
                        AddComponent(GameComponentIds.EntityIsHealed, entityIsHealedComponent);
                } else {
                        RemoveComponent(GameComponentIds.EntityIsHealed);
                }
            }
        }
    }

    /// <summary>
    /// Chained setter; it returns this whether or not the flag actually changed.
    /// </summary>
    public Entity IsEntityIsHealed(bool value) {
        isEntityIsHealed = value;
        return this;
    }






            /// <summary>
            /// Shared ExpansionPiece instance; the flag adds or removes this one object.
            /// </summary>
            private static readonly BrataRen.MergeKingdom.Components.ExpansionPieceComponent expansionPieceComponent = new BrataRen.MergeKingdom.Components.ExpansionPieceComponent();
            /// <summary>
            /// Same value-compare setter as the other flags, so toggling true twice adds the
            /// component once.
            /// </summary>
            public bool isExpansionPiece {
        get { return HasComponent(GameComponentIds.ExpansionPiece); }
        set {
            if (value != isExpansionPiece) {
                if (value) {
                        AddComponent(GameComponentIds.ExpansionPiece, expansionPieceComponent);
                } else {
                        RemoveComponent(GameComponentIds.ExpansionPiece);
                }
            }
        }
    }

    public Entity IsExpansionPiece(bool value) {
        isExpansionPiece = value;
        return this;
    }







            /// <summary>
            /// Shared HeroQuestBuilding instance for this flag.
            /// </summary>
            private static readonly Game.Scripts.Components.HeroQuestBuildingComponent heroQuestBuildingComponent = new Game.Scripts.Components.HeroQuestBuildingComponent();
            public bool isHeroQuestBuilding {
        get { return HasComponent(GameComponentIds.HeroQuestBuilding); }
        set {
            if (value != isHeroQuestBuilding) {
                if (value) {
                        AddComponent(GameComponentIds.HeroQuestBuilding, heroQuestBuildingComponent);
                } else {
                        RemoveComponent(GameComponentIds.HeroQuestBuilding);
                }
            }
        }
    }

    public Entity IsHeroQuestBuilding(bool value) {
        isHeroQuestBuilding = value;
        return this;
    }






            /// <summary>
            /// Shared instance stored under the ShowUnselectSpeedUpHUD index.
            /// </summary>
            private static readonly BrataRen.MergeKingdom.Components.ShowUnselectSpeedUpHUD showUnselectSpeedUpHUDComponent = new BrataRen.MergeKingdom.Components.ShowUnselectSpeedUpHUD();
            /// <summary>
            /// Reading and writing follow the flag pattern above: HasComponent to read, and add or
            /// remove only when the value changes.
            /// </summary>
            public bool isShowUnselectSpeedUpHUD {
        get { return HasComponent(GameComponentIds.ShowUnselectSpeedUpHUD); }
        set {
            if (value != isShowUnselectSpeedUpHUD) {
                if (value) {
                        AddComponent(GameComponentIds.ShowUnselectSpeedUpHUD, showUnselectSpeedUpHUDComponent);
                } else {
                        RemoveComponent(GameComponentIds.ShowUnselectSpeedUpHUD);
                }
            }
        }
    }

    public Entity IsShowUnselectSpeedUpHUD(bool value) {
        isShowUnselectSpeedUpHUD = value;
        return this;
    }






            /// <summary>
            /// Shared TimedChest instance for this flag.
            /// </summary>
            private static readonly Game.Scripts.Components.TimedChestComponent timedChestComponent = new Game.Scripts.Components.TimedChestComponent();
            public bool isTimedChest {
        get { return HasComponent(GameComponentIds.TimedChest); }
        set {
            if (value != isTimedChest) {
                if (value) {
                        AddComponent(GameComponentIds.TimedChest, timedChestComponent);
                } else {
                        RemoveComponent(GameComponentIds.TimedChest);
                }
            }
        }
    }

    /// <summary>
    /// Chained setter for the TimedChest flag, returning this.
    /// </summary>
    public Entity IsTimedChest(bool value) {
        isTimedChest = value;
        return this;
    }






            /// <summary>
            /// Casts whatever is in the BattleKnight slot. It throws
            /// EntityDoesNotHaveComponentException when the slot is empty, so check hasBattleKnight
            /// first; a slot holding another type would fail the cast with InvalidCastException.
            /// </summary>
            public Game.Scripts.Components.BattleKnightComponent battleKnight { get { return (Game.Scripts.Components.BattleKnightComponent)GetComponent(GameComponentIds.BattleKnight); } }
        public bool hasBattleKnight { get { return HasComponent(GameComponentIds.BattleKnight); } }

        /// <summary>
        /// Fetches a pooled or new instance for this index, overwrites all four fields, then stores
        /// it through AddComponent. That call throws if a BattleKnight is already present and
        /// returns this for chaining.
        /// </summary>
        public Entity AddBattleKnight(string newHomeObjectId, long newHutUniqueId, Entity newTarget, float newMoveSpeed) {
            // A pooled instance still holds the values it had when it was removed. The four
            // assignments below overwrite each field this method takes.
            var component = this.CreateComponent<Game.Scripts.Components.BattleKnightComponent>(GameComponentIds.BattleKnight);
            component.homeObjectId = newHomeObjectId;
            component.hutUniqueId = newHutUniqueId;
            component.target = newTarget;
            component.moveSpeed = newMoveSpeed;
            return AddComponent(GameComponentIds.BattleKnight, component);
        }

        /// <summary>
        /// Never mutates the current component. It fills a separate pooled or new instance and
        /// swaps it in, so handlers receive the old and the new objects, and the old one goes back
        /// to the pool. If the entity has no BattleKnight yet, ReplaceComponent adds it and raises
        /// OnComponentAdded instead.
        /// </summary>
        public Entity ReplaceBattleKnight(string newHomeObjectId, long newHutUniqueId, Entity newTarget, float newMoveSpeed) {
            var component = this.CreateComponent<Game.Scripts.Components.BattleKnightComponent>(GameComponentIds.BattleKnight);
            component.homeObjectId = newHomeObjectId;
            component.hutUniqueId = newHutUniqueId;
            component.target = newTarget;
            component.moveSpeed = newMoveSpeed;
            ReplaceComponent(GameComponentIds.BattleKnight, component);
            return this;
        }

        /// <summary>
        /// Throws EntityDoesNotHaveComponentException if the component is absent. On success the
        /// removed instance is pushed onto the pool for this index.
        /// </summary>
        public Entity RemoveBattleKnight() {
            return RemoveComponent(GameComponentIds.BattleKnight);
        }

                        /// <summary>
                        /// Cast accessor for the Cloud slot; it throws when the entity has no
                        /// Cloud.
                        /// </summary>
                        public BrataRen.MergeKingdom.Components.CloudComponent cloud { get { return (BrataRen.MergeKingdom.Components.CloudComponent)GetComponent(GameComponentIds.Cloud); } }
        public bool hasCloud { get { return HasComponent(GameComponentIds.Cloud); } }

        /// <summary>
        /// Stores castle level, row, column, visibility and the covered cell in one pooled or new
        /// Cloud component. The row and col given here are kept separately from any Grid
        /// component's cell.
        /// </summary>
        public Entity AddCloud(int newCastleLevel, int newRow, int newCol, bool newIsVisible, BrataRen.MergeKingdom.Controllers.Grid.Cell newCoveredCell) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.CloudComponent>(GameComponentIds.Cloud);
            component.castleLevel = newCastleLevel;
            component.row = newRow;
            component.col = newCol;
            component.isVisible = newIsVisible;
            component.coveredCell = newCoveredCell;
            return AddComponent(GameComponentIds.Cloud, component);
        }

        /// <summary>
        /// Swaps in a freshly filled Cloud component, so OnComponentReplaced carries both the old
        /// and the new field values.
        /// </summary>
        public Entity ReplaceCloud(int newCastleLevel, int newRow, int newCol, bool newIsVisible, BrataRen.MergeKingdom.Controllers.Grid.Cell newCoveredCell) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.CloudComponent>(GameComponentIds.Cloud);
            component.castleLevel = newCastleLevel;
            component.row = newRow;
            component.col = newCol;
            component.isVisible = newIsVisible;
            component.coveredCell = newCoveredCell;
            ReplaceComponent(GameComponentIds.Cloud, component);
            return this;
        }

        public Entity RemoveCloud() {
            return RemoveComponent(GameComponentIds.Cloud);
        }

                        public BrataRen.MergeKingdom.Components.CoinBagComponent coinBag { get { return (BrataRen.MergeKingdom.Components.CoinBagComponent)GetComponent(GameComponentIds.CoinBag); } }
        public bool hasCoinBag { get { return HasComponent(GameComponentIds.CoinBag); } }

        /// <summary>
        /// Wraps a single double amount in a CoinBag component and adds it, throwing if one is
        /// already present.
        /// </summary>
        public Entity AddCoinBag(double newHeldAmount) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.CoinBagComponent>(GameComponentIds.CoinBag);
            component.heldAmount = newHeldAmount;
            return AddComponent(GameComponentIds.CoinBag, component);
        }

        /// <summary>
        /// Replaces the CoinBag with a new instance holding newHeldAmount. Handlers can compare
        /// previous and new heldAmount through the replaced event.
        /// </summary>
        public Entity ReplaceCoinBag(double newHeldAmount) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.CoinBagComponent>(GameComponentIds.CoinBag);
            component.heldAmount = newHeldAmount;
            ReplaceComponent(GameComponentIds.CoinBag, component);
            return this;
        }

        public Entity RemoveCoinBag() {
            return RemoveComponent(GameComponentIds.CoinBag);
        }

                        public BrataRen.MergeKingdom.Components.DupeComponent dupe { get { return (BrataRen.MergeKingdom.Components.DupeComponent)GetComponent(GameComponentIds.Dupe); } }
        public bool hasDupe { get { return HasComponent(GameComponentIds.Dupe); } }

        /// <summary>
        /// Stores the duplicated object's id and its price in a Dupe component.
        /// </summary>
        public Entity AddDupe(string newDupedObjectId, int newDupePrice) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.DupeComponent>(GameComponentIds.Dupe);
            component.dupedObjectId = newDupedObjectId;
            component.dupePrice = newDupePrice;
            return AddComponent(GameComponentIds.Dupe, component);
        }

        public Entity ReplaceDupe(string newDupedObjectId, int newDupePrice) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.DupeComponent>(GameComponentIds.Dupe);
            component.dupedObjectId = newDupedObjectId;
            component.dupePrice = newDupePrice;
            ReplaceComponent(GameComponentIds.Dupe, component);
            return this;
        }

        public Entity RemoveDupe() {
            return RemoveComponent(GameComponentIds.Dupe);
        }

                        public BrataRen.MergeKingdom.Components.FloatingComponent floating { get { return (BrataRen.MergeKingdom.Components.FloatingComponent)GetComponent(GameComponentIds.Floating); } }
        public bool hasFloating { get { return HasComponent(GameComponentIds.Floating); } }

        /// <summary>
        /// Stores move speed, lifetime and the tap switch in one Floating component.
        /// </summary>
        public Entity AddFloating(float newMoveSpeed, float newLifeTime, bool newCanTap) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.FloatingComponent>(GameComponentIds.Floating);
            component.moveSpeed = newMoveSpeed;
            component.lifeTime = newLifeTime;
            component.canTap = newCanTap;
            return AddComponent(GameComponentIds.Floating, component);
        }

        public Entity ReplaceFloating(float newMoveSpeed, float newLifeTime, bool newCanTap) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.FloatingComponent>(GameComponentIds.Floating);
            component.moveSpeed = newMoveSpeed;
            component.lifeTime = newLifeTime;
            component.canTap = newCanTap;
            ReplaceComponent(GameComponentIds.Floating, component);
            return this;
        }

        public Entity RemoveFloating() {
            return RemoveComponent(GameComponentIds.Floating);
        }

                        public BrataRen.MergeKingdom.Components.FootprintComponent footprint { get { return (BrataRen.MergeKingdom.Components.FootprintComponent)GetComponent(GameComponentIds.Footprint); } }
        public bool hasFootprint { get { return HasComponent(GameComponentIds.Footprint); } }

        /// <summary>
        /// The component keeps a reference to another Entity as currOverride. Nothing in this class
        /// retains that entity or clears the reference when it is released.
        /// </summary>
        public Entity AddFootprint(BrataRen.MergeKingdom.Data.FootprintDataVO newFootprint, Entity newCurrOverride) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.FootprintComponent>(GameComponentIds.Footprint);
            component.footprint = newFootprint;
            component.currOverride = newCurrOverride;
            return AddComponent(GameComponentIds.Footprint, component);
        }

        /// <summary>
        /// Replacement keeps the same slot index, so the indices and ToString caches survive and
        /// only the components cache is reset.
        /// </summary>
        public Entity ReplaceFootprint(BrataRen.MergeKingdom.Data.FootprintDataVO newFootprint, Entity newCurrOverride) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.FootprintComponent>(GameComponentIds.Footprint);
            component.footprint = newFootprint;
            component.currOverride = newCurrOverride;
            ReplaceComponent(GameComponentIds.Footprint, component);
            return this;
        }

        public Entity RemoveFootprint() {
            return RemoveComponent(GameComponentIds.Footprint);
        }

                        /// <summary>
                        /// Cast accessor for the GameObject slot. The name refers to this game
                        /// component, not to Unity's GameObject; viewObject returns the Unity one.
                        /// </summary>
                        public BrataRen.MergeKingdom.Components.GameObjectComponent gameObject { get { return (BrataRen.MergeKingdom.Components.GameObjectComponent)GetComponent(GameComponentIds.GameObject); } }
        public bool hasGameObject { get { return HasComponent(GameComponentIds.GameObject); } }

        /// <summary>
        /// Fills all seven fields, among them the object id, the unique id, the level, the type and
        /// whether it is excluded from saving, before adding.
        /// </summary>
        public Entity AddGameObject(string newId, bool newIsMergeable, bool newCanDrag, long newUniqueId, int newLevel, BrataRen.MergeKingdom.Data.GameObjectType newType, bool newExcludeFromSave) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GameObjectComponent>(GameComponentIds.GameObject);
            component.id = newId;
            component.isMergeable = newIsMergeable;
            component.canDrag = newCanDrag;
            component.uniqueId = newUniqueId;
            component.level = newLevel;
            component.type = newType;
            component.excludeFromSave = newExcludeFromSave;
            return AddComponent(GameComponentIds.GameObject, component);
        }

        /// <summary>
        /// Every field must be given again on replace, because a new instance replaces the old one
        /// instead of updating it.
        /// </summary>
        public Entity ReplaceGameObject(string newId, bool newIsMergeable, bool newCanDrag, long newUniqueId, int newLevel, BrataRen.MergeKingdom.Data.GameObjectType newType, bool newExcludeFromSave) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GameObjectComponent>(GameComponentIds.GameObject);
            component.id = newId;
            component.isMergeable = newIsMergeable;
            component.canDrag = newCanDrag;
            component.uniqueId = newUniqueId;
            component.level = newLevel;
            component.type = newType;
            component.excludeFromSave = newExcludeFromSave;
            ReplaceComponent(GameComponentIds.GameObject, component);
            return this;
        }

        public Entity RemoveGameObject() {
            return RemoveComponent(GameComponentIds.GameObject);
        }

                        public BrataRen.MergeKingdom.Components.GearComponent gear { get { return (BrataRen.MergeKingdom.Components.GearComponent)GetComponent(GameComponentIds.Gear); } }
        public bool hasGear { get { return HasComponent(GameComponentIds.Gear); } }

        /// <summary>
        /// Stores only the gear id in a Gear component.
        /// </summary>
        public Entity AddGear(string newId) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GearComponent>(GameComponentIds.Gear);
            component.id = newId;
            return AddComponent(GameComponentIds.Gear, component);
        }

        public Entity ReplaceGear(string newId) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GearComponent>(GameComponentIds.Gear);
            component.id = newId;
            ReplaceComponent(GameComponentIds.Gear, component);
            return this;
        }

        public Entity RemoveGear() {
            return RemoveComponent(GameComponentIds.Gear);
        }

                        public BrataRen.MergeKingdom.Components.GearHolderComponent gearHolder { get { return (BrataRen.MergeKingdom.Components.GearHolderComponent)GetComponent(GameComponentIds.GearHolder); } }
        public bool hasGearHolder { get { return HasComponent(GameComponentIds.GearHolder); } }

        /// <summary>
        /// Stores the list of gear slots as given; later changes made by the caller to that same
        /// list object are visible through the component.
        /// </summary>
        public Entity AddGearHolder(System.Collections.Generic.List<BrataRen.MergeKingdom.Components.GearSlot> newGearSlots) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GearHolderComponent>(GameComponentIds.GearHolder);
            component.gearSlots = newGearSlots;
            return AddComponent(GameComponentIds.GearHolder, component);
        }

        public Entity ReplaceGearHolder(System.Collections.Generic.List<BrataRen.MergeKingdom.Components.GearSlot> newGearSlots) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GearHolderComponent>(GameComponentIds.GearHolder);
            component.gearSlots = newGearSlots;
            ReplaceComponent(GameComponentIds.GearHolder, component);
            return this;
        }

        public Entity RemoveGearHolder() {
            return RemoveComponent(GameComponentIds.GearHolder);
        }

                        /// <summary>
                        /// Cast accessor for the Grid slot. The cell, row and col helpers above
                        /// read it through cell.
                        /// </summary>
                        public BrataRen.MergeKingdom.Components.GridComponent grid { get { return (BrataRen.MergeKingdom.Components.GridComponent)GetComponent(GameComponentIds.Grid); } }
        public bool hasGrid { get { return HasComponent(GameComponentIds.Grid); } }

        /// <summary>
        /// Places the entity on a grid cell. AddGrid throws if a Grid is already present, so
        /// ReplaceGrid is the call for moving to another cell.
        /// </summary>
        public Entity AddGrid(BrataRen.MergeKingdom.Controllers.Grid.Cell newCell) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GridComponent>(GameComponentIds.Grid);
            component.cell = newCell;
            return AddComponent(GameComponentIds.Grid, component);
        }

        /// <summary>
        /// Moves the entity to newCell by swapping in a new Grid component; the cell getter returns
        /// the new cell from then on.
        /// </summary>
        public Entity ReplaceGrid(BrataRen.MergeKingdom.Controllers.Grid.Cell newCell) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.GridComponent>(GameComponentIds.Grid);
            component.cell = newCell;
            ReplaceComponent(GameComponentIds.Grid, component);
            return this;
        }

        public Entity RemoveGrid() {
            return RemoveComponent(GameComponentIds.Grid);
        }

                        public BrataRen.MergeKingdom.Components.HarvestableComponent harvestable { get { return (BrataRen.MergeKingdom.Components.HarvestableComponent)GetComponent(GameComponentIds.Harvestable); } }
        public bool hasHarvestable { get { return HasComponent(GameComponentIds.Harvestable); } }

        /// <summary>
        /// Stores harvest time, the limit of working harvesters and the remaining charges in a
        /// Harvestable component.
        /// </summary>
        public Entity AddHarvestable(float newHarvestTime, int newMaxWorkingHarvester, int newHarvestCharges) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HarvestableComponent>(GameComponentIds.Harvestable);
            component.harvestTime = newHarvestTime;
            component.maxWorkingHarvester = newMaxWorkingHarvester;
            component.harvestCharges = newHarvestCharges;
            return AddComponent(GameComponentIds.Harvestable, component);
        }

        public Entity ReplaceHarvestable(float newHarvestTime, int newMaxWorkingHarvester, int newHarvestCharges) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HarvestableComponent>(GameComponentIds.Harvestable);
            component.harvestTime = newHarvestTime;
            component.maxWorkingHarvester = newMaxWorkingHarvester;
            component.harvestCharges = newHarvestCharges;
            ReplaceComponent(GameComponentIds.Harvestable, component);
            return this;
        }

        public Entity RemoveHarvestable() {
            return RemoveComponent(GameComponentIds.Harvestable);
        }

                        public BrataRen.MergeKingdom.Components.HarvesterComponent harvester { get { return (BrataRen.MergeKingdom.Components.HarvesterComponent)GetComponent(GameComponentIds.Harvester); } }
        public bool hasHarvester { get { return HasComponent(GameComponentIds.Harvester); } }

        /// <summary>
        /// Fills all seven Harvester fields, including the home hut's unique id and the target
        /// entity, before adding.
        /// </summary>
        public Entity AddHarvester(string newHomeObjectId, long newHutUniqueId, Entity newTarget, float newIdleTime, float newMoveSpeed, float newHarvestSpeed, float newHarvestRemainingTime) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HarvesterComponent>(GameComponentIds.Harvester);
            component.homeObjectId = newHomeObjectId;
            component.hutUniqueId = newHutUniqueId;
            component.target = newTarget;
            component.idleTime = newIdleTime;
            component.moveSpeed = newMoveSpeed;
            component.harvestSpeed = newHarvestSpeed;
            component.harvestRemainingTime = newHarvestRemainingTime;
            return AddComponent(GameComponentIds.Harvester, component);
        }

        /// <summary>
        /// A replaced Harvester instance is pushed onto the pool, and a later AddHarvester or
        /// ReplaceHarvester can receive it with its old values until the assignments overwrite
        /// them.
        /// </summary>
        public Entity ReplaceHarvester(string newHomeObjectId, long newHutUniqueId, Entity newTarget, float newIdleTime, float newMoveSpeed, float newHarvestSpeed, float newHarvestRemainingTime) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HarvesterComponent>(GameComponentIds.Harvester);
            component.homeObjectId = newHomeObjectId;
            component.hutUniqueId = newHutUniqueId;
            component.target = newTarget;
            component.idleTime = newIdleTime;
            component.moveSpeed = newMoveSpeed;
            component.harvestSpeed = newHarvestSpeed;
            component.harvestRemainingTime = newHarvestRemainingTime;
            ReplaceComponent(GameComponentIds.Harvester, component);
            return this;
        }

        public Entity RemoveHarvester() {
            return RemoveComponent(GameComponentIds.Harvester);
        }

                        public BrataRen.MergeKingdom.Components.HeroControllerComponent heroController { get { return (BrataRen.MergeKingdom.Components.HeroControllerComponent)GetComponent(GameComponentIds.HeroController); } }
        public bool hasHeroController { get { return HasComponent(GameComponentIds.HeroController); } }

        /// <summary>
        /// Wraps a HeroController object in a component so the entity can reach it through
        /// heroController.
        /// </summary>
        public Entity AddHeroController(BrataRen.MergeKingdom.Battle.HeroController newHeroController) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HeroControllerComponent>(GameComponentIds.HeroController);
            component.heroController = newHeroController;
            return AddComponent(GameComponentIds.HeroController, component);
        }

        public Entity ReplaceHeroController(BrataRen.MergeKingdom.Battle.HeroController newHeroController) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HeroControllerComponent>(GameComponentIds.HeroController);
            component.heroController = newHeroController;
            ReplaceComponent(GameComponentIds.HeroController, component);
            return this;
        }

        public Entity RemoveHeroController() {
            return RemoveComponent(GameComponentIds.HeroController);
        }

                        public BrataRen.MergeKingdom.Components.HeroLevelComponent heroLevel { get { return (BrataRen.MergeKingdom.Components.HeroLevelComponent)GetComponent(GameComponentIds.HeroLevel); } }
        public bool hasHeroLevel { get { return HasComponent(GameComponentIds.HeroLevel); } }

        /// <summary>
        /// Stores experience, promotion level, star level and the next level cap in one HeroLevel
        /// component.
        /// </summary>
        public Entity AddHeroLevel(float newExperience, int newPromotionLevel, int newStarLevel, int newNextLevelCap) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HeroLevelComponent>(GameComponentIds.HeroLevel);
            component.experience = newExperience;
            component.promotionLevel = newPromotionLevel;
            component.starLevel = newStarLevel;
            component.nextLevelCap = newNextLevelCap;
            return AddComponent(GameComponentIds.HeroLevel, component);
        }

        public Entity ReplaceHeroLevel(float newExperience, int newPromotionLevel, int newStarLevel, int newNextLevelCap) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HeroLevelComponent>(GameComponentIds.HeroLevel);
            component.experience = newExperience;
            component.promotionLevel = newPromotionLevel;
            component.starLevel = newStarLevel;
            component.nextLevelCap = newNextLevelCap;
            ReplaceComponent(GameComponentIds.HeroLevel, component);
            return this;
        }

        public Entity RemoveHeroLevel() {
            return RemoveComponent(GameComponentIds.HeroLevel);
        }

                        public BrataRen.MergeKingdom.Components.HeroPedestalComponent heroPedestal { get { return (BrataRen.MergeKingdom.Components.HeroPedestalComponent)GetComponent(GameComponentIds.HeroPedestal); } }
        public bool hasHeroPedestal { get { return HasComponent(GameComponentIds.HeroPedestal); } }

        /// <summary>
        /// Stores the id of the contained object together with current and target charge counts.
        /// </summary>
        public Entity AddHeroPedestal(string newContainedObject, int newCurrentCharges, int newTargetCharges) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HeroPedestalComponent>(GameComponentIds.HeroPedestal);
            component.containedObject = newContainedObject;
            component.currentCharges = newCurrentCharges;
            component.targetCharges = newTargetCharges;
            return AddComponent(GameComponentIds.HeroPedestal, component);
        }

        public Entity ReplaceHeroPedestal(string newContainedObject, int newCurrentCharges, int newTargetCharges) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HeroPedestalComponent>(GameComponentIds.HeroPedestal);
            component.containedObject = newContainedObject;
            component.currentCharges = newCurrentCharges;
            component.targetCharges = newTargetCharges;
            ReplaceComponent(GameComponentIds.HeroPedestal, component);
            return this;
        }

        public Entity RemoveHeroPedestal() {
            return RemoveComponent(GameComponentIds.HeroPedestal);
        }

                        public BrataRen.MergeKingdom.Components.HutComponent hut { get { return (BrataRen.MergeKingdom.Components.HutComponent)GetComponent(GameComponentIds.Hut); } }
        public bool hasHut { get { return HasComponent(GameComponentIds.Hut); } }

        /// <summary>
        /// Stores the work-action cap increase and the id string of its harvesters in a Hut
        /// component.
        /// </summary>
        public Entity AddHut(int newWorkActionCapIncrease, string newHarvestersId) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HutComponent>(GameComponentIds.Hut);
            component.workActionCapIncrease = newWorkActionCapIncrease;
            component.harvestersId = newHarvestersId;
            return AddComponent(GameComponentIds.Hut, component);
        }

        public Entity ReplaceHut(int newWorkActionCapIncrease, string newHarvestersId) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.HutComponent>(GameComponentIds.Hut);
            component.workActionCapIncrease = newWorkActionCapIncrease;
            component.harvestersId = newHarvestersId;
            ReplaceComponent(GameComponentIds.Hut, component);
            return this;
        }

        public Entity RemoveHut() {
            return RemoveComponent(GameComponentIds.Hut);
        }

                        /// <summary>
                        /// Cast accessor for the Knight slot. TweenToTarget reads knight.moveSpeed
                        /// only after checking hasKnight.
                        /// </summary>
                        public BrataRen.MergeKingdom.Components.KnightComponent knight { get { return (BrataRen.MergeKingdom.Components.KnightComponent)GetComponent(GameComponentIds.Knight); } }
        public bool hasKnight { get { return HasComponent(GameComponentIds.Knight); } }

        /// <summary>
        /// Same four fields as BattleKnight, stored under the Knight index. The moveSpeed set here
        /// becomes the divisor in TweenToTarget's duration.
        /// </summary>
        public Entity AddKnight(string newHomeObjectId, long newHutUniqueId, Entity newTarget, float newMoveSpeed) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.KnightComponent>(GameComponentIds.Knight);
            component.homeObjectId = newHomeObjectId;
            component.hutUniqueId = newHutUniqueId;
            component.target = newTarget;
            component.moveSpeed = newMoveSpeed;
            return AddComponent(GameComponentIds.Knight, component);
        }

        public Entity ReplaceKnight(string newHomeObjectId, long newHutUniqueId, Entity newTarget, float newMoveSpeed) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.KnightComponent>(GameComponentIds.Knight);
            component.homeObjectId = newHomeObjectId;
            component.hutUniqueId = newHutUniqueId;
            component.target = newTarget;
            component.moveSpeed = newMoveSpeed;
            ReplaceComponent(GameComponentIds.Knight, component);
            return this;
        }

        public Entity RemoveKnight() {
            return RemoveComponent(GameComponentIds.Knight);
        }

                        public BrataRen.MergeKingdom.Components.LootContainer lootContainer { get { return (BrataRen.MergeKingdom.Components.LootContainer)GetComponent(GameComponentIds.LootContainer); } }
        public bool hasLootContainer { get { return HasComponent(GameComponentIds.LootContainer); } }

        /// <summary>
        /// Stores the list of loot id strings in a LootContainer component.
        /// </summary>
        public Entity AddLootContainer(System.Collections.Generic.List<string> newLoot) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.LootContainer>(GameComponentIds.LootContainer);
            component.loot = newLoot;
            return AddComponent(GameComponentIds.LootContainer, component);
        }

        public Entity ReplaceLootContainer(System.Collections.Generic.List<string> newLoot) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.LootContainer>(GameComponentIds.LootContainer);
            component.loot = newLoot;
            ReplaceComponent(GameComponentIds.LootContainer, component);
            return this;
        }

        public Entity RemoveLootContainer() {
            return RemoveComponent(GameComponentIds.LootContainer);
        }

                        public BrataRen.MergeKingdom.Components.MissionComponent mission { get { return (BrataRen.MergeKingdom.Components.MissionComponent)GetComponent(GameComponentIds.Mission); } }
        public bool hasMission { get { return HasComponent(GameComponentIds.Mission); } }

        /// <summary>
        /// Stores id, state, type, cooldown, current goal count and progress duration in a Mission
        /// component.
        /// </summary>
        public Entity AddMission(string newId, BrataRen.MergeKingdom.Components.MissionState newCurrentState, BrataRen.MergeKingdom.Data.MissionType newMissionType, float newCooldownTime, int newCurrentGoalCount, float newProgressDuration) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.MissionComponent>(GameComponentIds.Mission);
            component.id = newId;
            component.currentState = newCurrentState;
            component.missionType = newMissionType;
            component.cooldownTime = newCooldownTime;
            component.currentGoalCount = newCurrentGoalCount;
            component.progressDuration = newProgressDuration;
            return AddComponent(GameComponentIds.Mission, component);
        }

        public Entity ReplaceMission(string newId, BrataRen.MergeKingdom.Components.MissionState newCurrentState, BrataRen.MergeKingdom.Data.MissionType newMissionType, float newCooldownTime, int newCurrentGoalCount, float newProgressDuration) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.MissionComponent>(GameComponentIds.Mission);
            component.id = newId;
            component.currentState = newCurrentState;
            component.missionType = newMissionType;
            component.cooldownTime = newCooldownTime;
            component.currentGoalCount = newCurrentGoalCount;
            component.progressDuration = newProgressDuration;
            ReplaceComponent(GameComponentIds.Mission, component);
            return this;
        }

        public Entity RemoveMission() {
            return RemoveComponent(GameComponentIds.Mission);
        }

                        public BrataRen.MergeKingdom.Components.ObjectContainerComponent objectContainer { get { return (BrataRen.MergeKingdom.Components.ObjectContainerComponent)GetComponent(GameComponentIds.ObjectContainer); } }
        public bool hasObjectContainer { get { return HasComponent(GameComponentIds.ObjectContainer); } }

        /// <summary>
        /// Stores the contained object id, the maximum size and the current object count in an
        /// ObjectContainer component.
        /// </summary>
        public Entity AddObjectContainer(string newContainedObjectId, int newMaxSize, int newCurrObjectCount) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.ObjectContainerComponent>(GameComponentIds.ObjectContainer);
            component.containedObjectId = newContainedObjectId;
            component.maxSize = newMaxSize;
            component.currObjectCount = newCurrObjectCount;
            return AddComponent(GameComponentIds.ObjectContainer, component);
        }

        public Entity ReplaceObjectContainer(string newContainedObjectId, int newMaxSize, int newCurrObjectCount) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.ObjectContainerComponent>(GameComponentIds.ObjectContainer);
            component.containedObjectId = newContainedObjectId;
            component.maxSize = newMaxSize;
            component.currObjectCount = newCurrObjectCount;
            ReplaceComponent(GameComponentIds.ObjectContainer, component);
            return this;
        }

        public Entity RemoveObjectContainer() {
            return RemoveComponent(GameComponentIds.ObjectContainer);
        }

                        /// <summary>
                        /// Cast accessor for the PathFinder slot. TweenToTarget and
                        /// HasReachedDestination read it without checking hasPathFinder, so both
                        /// throw when it is absent.
                        /// </summary>
                        public BrataRen.MergeKingdom.Components.PathFinderComponent pathFinder { get { return (BrataRen.MergeKingdom.Components.PathFinderComponent)GetComponent(GameComponentIds.PathFinder); } }
        public bool hasPathFinder { get { return HasComponent(GameComponentIds.PathFinder); } }

        /// <summary>
        /// Sets the target cell and the target position. TweenToTarget later writes targetPos
        /// directly on the component, without going through ReplacePathFinder.
        /// </summary>
        public Entity AddPathFinder(BrataRen.MergeKingdom.Controllers.Grid.Cell newTargetCell, Vector3 newTargetPos) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.PathFinderComponent>(GameComponentIds.PathFinder);
            component.targetCell = newTargetCell;
            component.targetPos = newTargetPos;
            return AddComponent(GameComponentIds.PathFinder, component);
        }

        public Entity ReplacePathFinder(BrataRen.MergeKingdom.Controllers.Grid.Cell newTargetCell, Vector3 newTargetPos) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.PathFinderComponent>(GameComponentIds.PathFinder);
            component.targetCell = newTargetCell;
            component.targetPos = newTargetPos;
            ReplaceComponent(GameComponentIds.PathFinder, component);
            return this;
        }

        public Entity RemovePathFinder() {
            return RemoveComponent(GameComponentIds.PathFinder);
        }

                        public BrataRen.MergeKingdom.Components.PhoenixComponent phoenix { get { return (BrataRen.MergeKingdom.Components.PhoenixComponent)GetComponent(GameComponentIds.Phoenix); } }
        public bool hasPhoenix { get { return HasComponent(GameComponentIds.Phoenix); } }

        /// <summary>
        /// Stores speed, healing power, leftover healing power and the cell being healed in a
        /// Phoenix component.
        /// </summary>
        public Entity AddPhoenix(float newMoveSpeed, float newHealingPower, float newLeftoverHealingPower, BrataRen.MergeKingdom.Controllers.Grid.Cell newHealingCell) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.PhoenixComponent>(GameComponentIds.Phoenix);
            component.moveSpeed = newMoveSpeed;
            component.healingPower = newHealingPower;
            component.leftoverHealingPower = newLeftoverHealingPower;
            component.healingCell = newHealingCell;
            return AddComponent(GameComponentIds.Phoenix, component);
        }

        public Entity ReplacePhoenix(float newMoveSpeed, float newHealingPower, float newLeftoverHealingPower, BrataRen.MergeKingdom.Controllers.Grid.Cell newHealingCell) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.PhoenixComponent>(GameComponentIds.Phoenix);
            component.moveSpeed = newMoveSpeed;
            component.healingPower = newHealingPower;
            component.leftoverHealingPower = newLeftoverHealingPower;
            component.healingCell = newHealingCell;
            ReplaceComponent(GameComponentIds.Phoenix, component);
            return this;
        }

        public Entity RemovePhoenix() {
            return RemoveComponent(GameComponentIds.Phoenix);
        }

                        /// <summary>
                        /// Cast accessor for the Position slot. SetPosition writes through it in
                        /// place instead of replacing the component.
                        /// </summary>
                        public Game.Scripts.Components.PositionComponent position { get { return (Game.Scripts.Components.PositionComponent)GetComponent(GameComponentIds.Position); } }
        public bool hasPosition { get { return HasComponent(GameComponentIds.Position); } }

        /// <summary>
        /// Adds a Position holding newPosition. This value is not applied to any transform; only
        /// SetPosition writes to both.
        /// </summary>
        public Entity AddPosition(UnityEngine.Vector3 newPosition) {
            var component = this.CreateComponent<Game.Scripts.Components.PositionComponent>(GameComponentIds.Position);
            component.position = newPosition;
            return AddComponent(GameComponentIds.Position, component);
        }

        /// <summary>
        /// Replacing Position raises OnComponentReplaced, unlike SetPosition, which changes the
        /// existing component's field directly.
        /// </summary>
        public Entity ReplacePosition(UnityEngine.Vector3 newPosition) {
            var component = this.CreateComponent<Game.Scripts.Components.PositionComponent>(GameComponentIds.Position);
            component.position = newPosition;
            ReplaceComponent(GameComponentIds.Position, component);
            return this;
        }

        public Entity RemovePosition() {
            return RemoveComponent(GameComponentIds.Position);
        }

                        public BrataRen.MergeKingdom.Components.QuestActor questActor { get { return (BrataRen.MergeKingdom.Components.QuestActor)GetComponent(GameComponentIds.QuestActor); } }
        public bool hasQuestActor { get { return HasComponent(GameComponentIds.QuestActor); } }

        /// <summary>
        /// Stores a reference to the quest entity this actor currently works on.
        /// </summary>
        public Entity AddQuestActor(Entity newCurrQuestEntity) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.QuestActor>(GameComponentIds.QuestActor);
            component.currQuestEntity = newCurrQuestEntity;
            return AddComponent(GameComponentIds.QuestActor, component);
        }

        public Entity ReplaceQuestActor(Entity newCurrQuestEntity) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.QuestActor>(GameComponentIds.QuestActor);
            component.currQuestEntity = newCurrQuestEntity;
            ReplaceComponent(GameComponentIds.QuestActor, component);
            return this;
        }

        public Entity RemoveQuestActor() {
            return RemoveComponent(GameComponentIds.QuestActor);
        }

                        public BrataRen.MergeKingdom.Components.QuestComponent quest { get { return (BrataRen.MergeKingdom.Components.QuestComponent)GetComponent(GameComponentIds.Quest); } }
        public bool hasQuest { get { return HasComponent(GameComponentIds.Quest); } }

        /// <summary>
        /// Fills state, quest id, total and remaining time, the owner entity, cooldown and the list
        /// of actor ids before adding.
        /// </summary>
        public Entity AddQuest(BrataRen.MergeKingdom.Data.QuestState newQuestState, string newCurrQuestId, float newTotalTime, float newRemainingTime, Entity newOwner, float newCoolDownTime, System.Collections.Generic.List<long> newCurrActors) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.QuestComponent>(GameComponentIds.Quest);
            component.questState = newQuestState;
            component.currQuestId = newCurrQuestId;
            component.totalTime = newTotalTime;
            component.remainingTime = newRemainingTime;
            component.owner = newOwner;
            component.coolDownTime = newCoolDownTime;
            component.currActors = newCurrActors;
            return AddComponent(GameComponentIds.Quest, component);
        }

        public Entity ReplaceQuest(BrataRen.MergeKingdom.Data.QuestState newQuestState, string newCurrQuestId, float newTotalTime, float newRemainingTime, Entity newOwner, float newCoolDownTime, System.Collections.Generic.List<long> newCurrActors) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.QuestComponent>(GameComponentIds.Quest);
            component.questState = newQuestState;
            component.currQuestId = newCurrQuestId;
            component.totalTime = newTotalTime;
            component.remainingTime = newRemainingTime;
            component.owner = newOwner;
            component.coolDownTime = newCoolDownTime;
            component.currActors = newCurrActors;
            ReplaceComponent(GameComponentIds.Quest, component);
            return this;
        }

        public Entity RemoveQuest() {
            return RemoveComponent(GameComponentIds.Quest);
        }

                        public BrataRen.MergeKingdom.Components.RecipeComponent recipe { get { return (BrataRen.MergeKingdom.Components.RecipeComponent)GetComponent(GameComponentIds.Recipe); } }
        public bool hasRecipe { get { return HasComponent(GameComponentIds.Recipe); } }

        /// <summary>
        /// Stores the ingredient list, the recipe state and the cooldown in a Recipe component.
        /// </summary>
        public Entity AddRecipe(System.Collections.Generic.List<BrataRen.MergeKingdom.Components.Ingredient> newIngredients, BrataRen.MergeKingdom.Components.RecipeState newCurrentState, float newCooldown) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.RecipeComponent>(GameComponentIds.Recipe);
            component.ingredients = newIngredients;
            component.currentState = newCurrentState;
            component.cooldown = newCooldown;
            return AddComponent(GameComponentIds.Recipe, component);
        }

        public Entity ReplaceRecipe(System.Collections.Generic.List<BrataRen.MergeKingdom.Components.Ingredient> newIngredients, BrataRen.MergeKingdom.Components.RecipeState newCurrentState, float newCooldown) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.RecipeComponent>(GameComponentIds.Recipe);
            component.ingredients = newIngredients;
            component.currentState = newCurrentState;
            component.cooldown = newCooldown;
            ReplaceComponent(GameComponentIds.Recipe, component);
            return this;
        }

        public Entity RemoveRecipe() {
            return RemoveComponent(GameComponentIds.Recipe);
        }

                        public BrataRen.MergeKingdom.Components.RegionMemberComponent regionMember { get { return (BrataRen.MergeKingdom.Components.RegionMemberComponent)GetComponent(GameComponentIds.RegionMember); } }
        public bool hasRegionMember { get { return HasComponent(GameComponentIds.RegionMember); } }

        /// <summary>
        /// Fills all eight RegionMember fields, from id and name to slot and leaderboard rank,
        /// before adding.
        /// </summary>
        public Entity AddRegionMember(string newId, string newName, bool newOnline, int newTrophiesReward, float newProtectionTime, bool newIsOwner, int newSlot, int newLeaderboardRank) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.RegionMemberComponent>(GameComponentIds.RegionMember);
            component.id = newId;
            component.name = newName;
            component.online = newOnline;
            component.trophiesReward = newTrophiesReward;
            component.protectionTime = newProtectionTime;
            component.isOwner = newIsOwner;
            component.slot = newSlot;
            component.leaderboardRank = newLeaderboardRank;
            return AddComponent(GameComponentIds.RegionMember, component);
        }

        public Entity ReplaceRegionMember(string newId, string newName, bool newOnline, int newTrophiesReward, float newProtectionTime, bool newIsOwner, int newSlot, int newLeaderboardRank) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.RegionMemberComponent>(GameComponentIds.RegionMember);
            component.id = newId;
            component.name = newName;
            component.online = newOnline;
            component.trophiesReward = newTrophiesReward;
            component.protectionTime = newProtectionTime;
            component.isOwner = newIsOwner;
            component.slot = newSlot;
            component.leaderboardRank = newLeaderboardRank;
            ReplaceComponent(GameComponentIds.RegionMember, component);
            return this;
        }

        public Entity RemoveRegionMember() {
            return RemoveComponent(GameComponentIds.RegionMember);
        }

                        public BrataRen.MergeKingdom.Components.StateComponent state { get { return (BrataRen.MergeKingdom.Components.StateComponent)GetComponent(GameComponentIds.State); } }
        public bool hasState { get { return HasComponent(GameComponentIds.State); } }

        /// <summary>
        /// Wraps a StateMachine object in a State component.
        /// </summary>
        public Entity AddState(BrataRen.MergeKingdom.States.StateMachine newStateMachine) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.StateComponent>(GameComponentIds.State);
            component.stateMachine = newStateMachine;
            return AddComponent(GameComponentIds.State, component);
        }

        public Entity ReplaceState(BrataRen.MergeKingdom.States.StateMachine newStateMachine) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.StateComponent>(GameComponentIds.State);
            component.stateMachine = newStateMachine;
            ReplaceComponent(GameComponentIds.State, component);
            return this;
        }

        public Entity RemoveState() {
            return RemoveComponent(GameComponentIds.State);
        }

                        public BrataRen.MergeKingdom.Components.TapSequenceActionComponent tapSequenceAction { get { return (BrataRen.MergeKingdom.Components.TapSequenceActionComponent)GetComponent(GameComponentIds.TapSequenceAction); } }
        public bool hasTapSequenceAction { get { return HasComponent(GameComponentIds.TapSequenceAction); } }

        /// <summary>
        /// Stores the array of action strings and the current position in it.
        /// </summary>
        public Entity AddTapSequenceAction(string[] newActions, int newIndex) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.TapSequenceActionComponent>(GameComponentIds.TapSequenceAction);
            component.actions = newActions;
            component.index = newIndex;
            return AddComponent(GameComponentIds.TapSequenceAction, component);
        }

        public Entity ReplaceTapSequenceAction(string[] newActions, int newIndex) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.TapSequenceActionComponent>(GameComponentIds.TapSequenceAction);
            component.actions = newActions;
            component.index = newIndex;
            ReplaceComponent(GameComponentIds.TapSequenceAction, component);
            return this;
        }

        public Entity RemoveTapSequenceAction() {
            return RemoveComponent(GameComponentIds.TapSequenceAction);
        }

                        public BrataRen.MergeKingdom.Components.TimedActionComponent timedAction { get { return (BrataRen.MergeKingdom.Components.TimedActionComponent)GetComponent(GameComponentIds.TimedAction); } }
        public bool hasTimedAction { get { return HasComponent(GameComponentIds.TimedAction); } }

        /// <summary>
        /// Stores the enabled switch, target time, initial time and loop count in a TimedAction
        /// component.
        /// </summary>
        public Entity AddTimedAction(bool newEnabled, float newTargetTime, float newInitTime, int newLoops) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.TimedActionComponent>(GameComponentIds.TimedAction);
            component.enabled = newEnabled;
            component.targetTime = newTargetTime;
            component.initTime = newInitTime;
            component.loops = newLoops;
            return AddComponent(GameComponentIds.TimedAction, component);
        }

        public Entity ReplaceTimedAction(bool newEnabled, float newTargetTime, float newInitTime, int newLoops) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.TimedActionComponent>(GameComponentIds.TimedAction);
            component.enabled = newEnabled;
            component.targetTime = newTargetTime;
            component.initTime = newInitTime;
            component.loops = newLoops;
            ReplaceComponent(GameComponentIds.TimedAction, component);
            return this;
        }

        public Entity RemoveTimedAction() {
            return RemoveComponent(GameComponentIds.TimedAction);
        }

                        /// <summary>
                        /// Cast accessor for the Tween slot. MoveToPosition checks hasTween first;
                        /// UpdateOrientation does not, so it throws without a Tween component.
                        /// </summary>
                        public BrataRen.MergeKingdom.Components.TweenComponent tween { get { return (BrataRen.MergeKingdom.Components.TweenComponent)GetComponent(GameComponentIds.Tween); } }
        public bool hasTween { get { return HasComponent(GameComponentIds.Tween); } }

        /// <summary>
        /// Fills start and target positions, easing, the dirty switch and both durations. The
        /// component's isDirty field is separate from the DirtyTween flag that MoveToPosition sets.
        /// </summary>
        public Entity AddTween(UnityEngine.Vector3 newStartPosition, UnityEngine.Vector3 newTargetPosition, Easing.Functions newEaseType, bool newIsDirty, float newCurrDuration, float newDuration) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.TweenComponent>(GameComponentIds.Tween);
            component.startPosition = newStartPosition;
            component.targetPosition = newTargetPosition;
            component.easeType = newEaseType;
            component.isDirty = newIsDirty;
            component.currDuration = newCurrDuration;
            component.duration = newDuration;
            return AddComponent(GameComponentIds.Tween, component);
        }

        public Entity ReplaceTween(UnityEngine.Vector3 newStartPosition, UnityEngine.Vector3 newTargetPosition, Easing.Functions newEaseType, bool newIsDirty, float newCurrDuration, float newDuration) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.TweenComponent>(GameComponentIds.Tween);
            component.startPosition = newStartPosition;
            component.targetPosition = newTargetPosition;
            component.easeType = newEaseType;
            component.isDirty = newIsDirty;
            component.currDuration = newCurrDuration;
            component.duration = newDuration;
            ReplaceComponent(GameComponentIds.Tween, component);
            return this;
        }

        public Entity RemoveTween() {
            return RemoveComponent(GameComponentIds.Tween);
        }

                        /// <summary>
                        /// Cast accessor for the View slot. transform and viewObject check hasView
                        /// before reading it and return null otherwise.
                        /// </summary>
                        public BrataRen.MergeKingdom.Components.ViewComponent view { get { return (BrataRen.MergeKingdom.Components.ViewComponent)GetComponent(GameComponentIds.View); } }
        public bool hasView { get { return HasComponent(GameComponentIds.View); } }

        /// <summary>
        /// Stores the Unity GameObject and its list of sprite renderers. From then on transform and
        /// viewObject stop returning null.
        /// </summary>
        public Entity AddView(UnityEngine.GameObject newView, System.Collections.Generic.List<UnityEngine.SpriteRenderer> newRenderers) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.ViewComponent>(GameComponentIds.View);
            component.view = newView;
            component.renderers = newRenderers;
            return AddComponent(GameComponentIds.View, component);
        }

        public Entity ReplaceView(UnityEngine.GameObject newView, System.Collections.Generic.List<UnityEngine.SpriteRenderer> newRenderers) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Components.ViewComponent>(GameComponentIds.View);
            component.view = newView;
            component.renderers = newRenderers;
            ReplaceComponent(GameComponentIds.View, component);
            return this;
        }

        public Entity RemoveView() {
            return RemoveComponent(GameComponentIds.View);
        }

        public BrataRen.MergeKingdom.Controllers.ExpeditionItemComponent expeditionItem { get { return (BrataRen.MergeKingdom.Controllers.ExpeditionItemComponent)GetComponent(GameComponentIds.ExpeditionItem); } }
        public bool hasExpeditionItem { get { return HasComponent(GameComponentIds.ExpeditionItem); } }

        /// <summary>
        /// Stores a single item type string in an ExpeditionItem component.
        /// </summary>
        public Entity AddExpeditionItem(System.String newItemType) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Controllers.ExpeditionItemComponent>(GameComponentIds.ExpeditionItem);
            component.itemType = newItemType;
            return AddComponent(GameComponentIds.ExpeditionItem, component);
        }

        public Entity ReplaceExpeditionItem(System.String newItemType) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Controllers.ExpeditionItemComponent>(GameComponentIds.ExpeditionItem);
            component.itemType = newItemType;
            ReplaceComponent(GameComponentIds.ExpeditionItem, component);
            return this;
        }

        public Entity RemoveExpeditionItem() {
            return RemoveComponent(GameComponentIds.ExpeditionItem);
        }

        public BrataRen.MergeKingdom.Controllers.ExperienceValueItemComponent experienceValueItem { get { return (BrataRen.MergeKingdom.Controllers.ExperienceValueItemComponent)GetComponent(GameComponentIds.ExperienceValueItem); } }
        public bool hasExperienceValueItem { get { return HasComponent(GameComponentIds.ExperienceValueItem); } }

        /// <summary>
        /// Stores a single float value in an ExperienceValueItem component.
        /// </summary>
        public Entity AddExperienceValueItem(float newValue) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Controllers.ExperienceValueItemComponent>(GameComponentIds.ExperienceValueItem);
            component.value = newValue;
            return AddComponent(GameComponentIds.ExperienceValueItem, component);
        }

        public Entity ReplaceExperienceValueItem(float newValue) {
            var component = this.CreateComponent<BrataRen.MergeKingdom.Controllers.ExperienceValueItemComponent>(GameComponentIds.ExperienceValueItem);
            component.value = newValue;
            ReplaceComponent(GameComponentIds.ExperienceValueItem, component);
            return this;
        }

        public Entity RemoveExperienceValueItem() {
            return RemoveComponent(GameComponentIds.ExperienceValueItem);
        }


    #endregion


        #region Event Handlers

        /// <summary>
        /// Raised by AddComponent after the component is stored, including when ReplaceComponent
        /// falls through to an add. destroy clears it.
        /// </summary>
        public event EntityChanged OnComponentAdded;
        /// <summary>
        /// Raised by replaceComponent when a slot is emptied, carrying the removed instance before
        /// it is pushed to the pool. destroy clears it only after RemoveAllComponents, so removal
        /// events still fire during destruction.
        /// </summary>
        public event EntityChanged OnComponentRemoved;
        /// <summary>
        /// Raised on every replacement, also when the same instance is put back into its slot.
        /// </summary>
        public event ComponentReplaced OnComponentReplaced;
        /// <summary>
        /// Raised by Release when the last owner lets go. destroy leaves it in place;
        /// removeAllOnEntityReleasedHandlers clears it.
        /// </summary>
        public event EntityReleased OnEntityReleased;

        #endregion




    /// <summary>
    /// Number of slots fixed at construction; it is also the length of the pool array that
    /// GetComponentPool indexes.
    /// </summary>
    public int totalComponents {
        get { return _totalComponents; }
    }

    /// <summary>
    /// Read-only view of the internal _creationIndex, which ToString also prints.
    /// </summary>
    public int creationIndex {
        get { return _creationIndex; }
    }

    public bool isEnabled {
        get { return _isEnabled; }
    }

    /// <summary>
    /// The same array reference given to the constructor, shared with anyone else holding it.
    /// </summary>
    public Stack<IComponent>[] componentPools {
        get { return _componentPools; }
    }

    public PoolMetaData poolMetaData {
        get { return _poolMetaData; }
    }

    /// <summary>
    /// Stores component in an empty slot. It throws EntityIsNotEnabledException on a destroyed
    /// entity and EntityAlreadyHasComponentException on an occupied slot; both messages use the
    /// metadata name for index. All three caches are reset because the set of components changes,
    /// and the event fires only after the slot is written, so handlers see the new component.
    /// </summary>
    public Entity AddComponent(int index, IComponent component) {
        if (!_isEnabled) {
            throw new EntityIsNotEnabledException("Cannot add component '" + _poolMetaData.componentNames[index] + "' to " + this + "!");
        }
        // Use ReplaceComponent when the slot may already be filled; AddComponent never overwrites.
        if (HasComponent(index)) {
            throw new EntityAlreadyHasComponentException(
                index, "Cannot add component '" + _poolMetaData.componentNames[index] + "' to " + this + "!",
                "You should check if an entity already has the component before adding it or use entity.ReplaceComponent().");
        }
        // A null component is stored as is, which leaves the slot looking empty to HasComponent,
        // although OnComponentAdded still fires with null.
        _components[index] = component;
        _componentsCache = null;
        _componentIndicesCache = null;
        _toStringCache = null;
        if (OnComponentAdded != null) {
            OnComponentAdded(this, index, component);
        }
        return this;
    }

    /// <summary>
    /// Empties an occupied slot through replaceComponent(index, null). That resets the caches,
    /// raises OnComponentRemoved and pushes the removed instance onto the pool for this index.
    /// Removing from an empty slot throws instead of doing nothing.
    /// </summary>
    public Entity RemoveComponent(int index) {
        if (!_isEnabled) {
            throw new EntityIsNotEnabledException("Cannot remove component '" + _poolMetaData.componentNames[index] + "' from " + this + "!");
        }
        if (!HasComponent(index)) {
            throw new EntityDoesNotHaveComponentException(
                index, "Cannot remove component '" + _poolMetaData.componentNames[index] + "' from " + this + "!",
                "You should check if an entity has the componentbefore removing it.");
        }
        replaceComponent(index, null);
        return this;
    }

    /// <summary>
    /// Chooses between replace and add. Occupied slot: swap through replaceComponent. Empty slot
    /// and non-null component: AddComponent, which raises OnComponentAdded rather than
    /// OnComponentReplaced. Empty slot and null: nothing happens. A null on an occupied slot acts
    /// as a removal.
    /// </summary>
    public Entity ReplaceComponent(int index, IComponent component) {
        if (!_isEnabled) {
            throw new EntityIsNotEnabledException("Cannot replace component '" + _poolMetaData.componentNames[index] + "' on " + this + "!");
        }
        if (HasComponent(index)) {
            replaceComponent(index, component);
        } else if (component != null) {
            AddComponent(index, component);
        }
        return this;
    }

    /// <summary>
    /// Worker without enabled or presence checks. Every caller in this class reaches it with an
    /// occupied slot, so previousComponent is never null when it is pushed below.
    /// </summary>
    private void replaceComponent(int index, IComponent replacement) {
        var previousComponent = _components[index];
        // Reference comparison: a different instance is stored and the old one is recycled, while
        // the same instance only raises the event.
        if (replacement != previousComponent) {
            _components[index] = replacement;
            // Only the components cache is reset on a swap; the occupied indices and the type
            // names in ToString stay as they were.
            _componentsCache = null;
            if (replacement != null) {
                if (OnComponentReplaced != null) {
                    OnComponentReplaced(this, index, previousComponent, replacement);
                }
            } else {
                // Emptying a slot changes both the index list and the printed component list, so
                // those caches are reset as well.
                _componentIndicesCache = null;
                _toStringCache = null;
                if (OnComponentRemoved != null) {
                    OnComponentRemoved(this, index, previousComponent);
                }
            }
            // Both a replaced and a removed instance go onto the pool for this index, so
            // CreateComponent can hand them out again with their old field values.
            GetComponentPool(index).Push(previousComponent);
        } else if (OnComponentReplaced != null) {
            OnComponentReplaced(this, index, previousComponent, replacement);
        }
    }

    /// <summary>
    /// Returns the stored instance, or throws EntityDoesNotHaveComponentException for an empty
    /// slot. Every typed accessor above goes through here.
    /// </summary>
    public IComponent GetComponent(int index) {
        if (!HasComponent(index)) {
            throw new EntityDoesNotHaveComponentException(
                index, "Cannot get component '" + _poolMetaData.componentNames[index] + "' from " + this + "!",
                "You should check if an entity has the componentbefore getting it.");
        }
        return _components[index];
    }

    /// <summary>
    /// Builds, once per change, an array of the present components in slot order. The returned
    /// array is the cache itself and is reused by later calls and by ToString until a slot changes.
    /// </summary>
    public IComponent[] GetComponents() {
        if (_componentsCache == null) {
            var components = EntitasCache.GetIComponentList();
            for (int i = 0; i < _components.Length; i++) {
                var component = _components[i];
                if (component != null) {
                    components.Add(component);
                }
            }
            // The array is taken from the borrowed list before the list is handed back to
            // EntitasCache, so the list is not used after it is returned.
            _componentsCache = components.ToArray();
            EntitasCache.PushIComponentList(components);
        }
        return _componentsCache;
    }

    /// <summary>
    /// Same caching scheme as GetComponents, but it collects slot indices. Example: components in
    /// slots 2 and 5 of 8 give [2, 5].
    /// </summary>
    public int[] GetComponentIndices() {
        if (_componentIndicesCache == null) {
            var indices = EntitasCache.GetIntList();
            for (int i = 0; i < _components.Length; i++) {
                if (_components[i] != null) {
                    indices.Add(i);
                }
            }
            _componentIndicesCache = indices.ToArray();
            EntitasCache.PushIntList(indices);
        }
        return _componentIndicesCache;
    }

    /// <summary>
    /// Only a null test on the slot; an index outside 0..totalComponents-1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public bool HasComponent(int index) {
        return _components[index] != null;
    }

    /// <summary>
    /// True only if every listed slot is filled; an empty indices array gives true.
    /// </summary>
    public bool HasComponents(int[] indices) {
        for (int i = 0; i < indices.Length; i++) {
            if (_components[indices[i]] == null) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True as soon as one listed slot is filled; an empty indices array gives false.
    /// </summary>
    public bool HasAnyComponent(int[] indices) {
        for (int i = 0; i < indices.Length; i++) {
            if (_components[indices[i]] != null) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Empties every occupied slot through replaceComponent, raising OnComponentRemoved and pooling
    /// each instance in index order. It does not check _isEnabled, which lets destroy call it after
    /// disabling the entity.
    /// </summary>
    public void RemoveAllComponents() {
        _toStringCache = null;
        for (int i = 0; i < _components.Length; i++) {
            if (_components[i] != null) {
                replaceComponent(i, null);
            }
        }
    }

    /// <summary>
    /// Creates the stack for an index on first request and stores it in the shared array, so every
    /// entity using that array sees the same stack from then on.
    /// </summary>
    public Stack<IComponent> GetComponentPool(int index) {
        var componentPool = _componentPools[index];
        if (componentPool == null) {
            componentPool = new Stack<IComponent>();
            _componentPools[index] = componentPool;
        }
        return componentPool;
    }

    /// <summary>
    /// Pops a pooled instance if one exists, otherwise builds one with Activator.CreateInstance,
    /// which needs a public parameterless constructor. A pooled instance is returned without
    /// comparing its type to the type argument.
    /// </summary>
    public IComponent CreateComponent(int index, Type type) {
        var componentPool = GetComponentPool(index);
        return componentPool.Count > 0
                    ? componentPool.Pop()
                    : (IComponent)Activator.CreateInstance(type);
    }

    /// <summary>
    /// Generic form used by the Add and Replace helpers. The (T) cast throws InvalidCastException
    /// if the stack at this index holds an object of another type.
    /// </summary>
    public T CreateComponent<T>(int index) where T : new() {
        var componentPool = GetComponentPool(index);
        return componentPool.Count > 0
                    ? (T)componentPool.Pop()
                    : new T();
    }

    /// <summary>
    /// Number of distinct owners; ToString prints it after the asterisk.
    /// </summary>
    public int retainCount { get { return owners.Count; } }

    /// <summary>
    /// Adds owner to the set. It throws EntityIsAlreadyRetainedByOwnerException if that owner
    /// already holds the entity, so each owner retains at most once. The string cache is reset
    /// because the count appears in it.
    /// </summary>
    public Entity Retain(object owner) {
        var added = owners.Add(owner);
        if (!added) {
            throw new EntityIsAlreadyRetainedByOwnerException(this, owner);
        }
        _toStringCache = null;
        return this;
    }

    /// <summary>
    /// Removes owner from the set, or throws EntityIsNotRetainedByOwnerException if it was not
    /// retained by that owner. When the count drops to 0, OnEntityReleased fires exactly once for
    /// that drop. Example: two owners, two releases; the event fires on the second.
    /// </summary>
    public void Release(object owner) {
        var removed = owners.Remove(owner);
        if (!removed) {
            throw new EntityIsNotRetainedByOwnerException(this, owner);
        }

        _toStringCache = null;
        if (owners.Count == 0) {
            if (OnEntityReleased != null) {
                OnEntityReleased(this);
            }
        }
    }

    /// <summary>
    /// Disables the entity first, so further add, remove and replace calls throw. It then strips
    /// all components and afterwards clears the component event handlers, so handlers still receive
    /// the removal events from this teardown. OnEntityReleased is left for
    /// removeAllOnEntityReleasedHandlers.
    /// </summary>
    internal void destroy() {
        _isEnabled = false;
        RemoveAllComponents();
        OnComponentAdded = null;
        OnComponentReplaced = null;
        OnComponentRemoved = null;
    }

    /// <summary>
    /// Clears only the released handlers, kept apart from destroy so they can still fire during a
    /// later Release.
    /// </summary>
    internal void removeAllOnEntityReleasedHandlers() {
        OnEntityReleased = null;
    }

    /// <summary>
    /// Builds the text once and caches it until components or owners change. The format is
    /// Entity_&lt;creationIndex&gt;(*&lt;retainCount&gt;)(&lt;names&gt;), with component type names
    /// passed through RemoveComponentSuffix and joined by ", ". Example: creation index 7 with two
    /// owners and two components gives "Entity_7(*2)(A, B)", where A and B are the adjusted type
    /// names.
    /// </summary>
    public override string ToString() {
        if (_toStringCache == null) {
            var sb = new System.Text.StringBuilder().Append("Entity_").Append(_creationIndex)
                .Append("(" ).Append("*").Append(retainCount).Append(")")
                .Append("(");
            var components = GetComponents();
            // A separator is written after every name except the last; with no components the loop
            // does not run and the text ends in "()".
            var lastSeparator = components.Length - 1;
            for (int i = 0; i < components.Length; i++) {
                sb.Append(components[i].GetType().Name.RemoveComponentSuffix());
                if (i < lastSeparator) {
                    sb.Append(", " );
                }
            }
            sb.Append(")" );
            _toStringCache = sb.ToString();
        }
        return _toStringCache;
    }

    /// <summary>
    /// Builds each blueprint component through componentBlueprint.CreateComponent(this) and stores
    /// it at its index. With replaceComponents false it uses AddComponent, so an index already
    /// present throws partway through and leaves the earlier blueprint components added. With true,
    /// existing slots are swapped and empty ones filled.
    /// </summary>
    public Entity ApplyBlueprint(Blueprint blueprint, bool replaceComponents = false) {
        var blueprintCount = blueprint.components.Length;
        for (int i = 0; i < blueprintCount; i++) {
            var componentBlueprint = blueprint.components[i];
            if (replaceComponents) {
                ReplaceComponent(componentBlueprint.index, componentBlueprint.CreateComponent(this));
            } else {
                AddComponent(componentBlueprint.index, componentBlueprint.CreateComponent(this));
            }
        }
        return this;
    }
    }
}
