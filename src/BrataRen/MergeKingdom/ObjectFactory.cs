using System;
using System.Collections.Generic;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Components;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// Creates and destroys the game's entities with their views (prefabs from Resources), and
    /// spawns effects (Resources/fx).
    /// </summary>
    public class ObjectFactory : IService
    {
        public static event Action<Entity> OnDestroyEntity;
        public static event Action<Entity> OnCreateGridEntity;

        /// <summary>
        /// Parent of the views of the objects on the grid.
        /// </summary>
        public Transform gridObjectLayerRoot;

        /// <summary>
        /// The grid the objects stand on, set by whoever builds the world.
        /// </summary>
        public GridController gridController;

        private long nextUniqueId = 1;

        public void Awake()
        {
            gridObjectLayerRoot = new GameObject("GridObjects").transform;
        }

        public void Start()
        {
        }

        private static DataProvider Data
        {
            get { return ServiceLocator.Instance.GetService<DataProvider>(); }
        }

        private static IsoTransform Iso
        {
            get { return ServiceLocator.Instance.GetService<IsoTransform>(); }
        }

        /// <summary>
        /// An entity of the object standing on the cell: its data, position, view, footprint and,
        /// for a hero hut, the hero's level (from promotion and star 1, the base stats) and gear.
        /// It occupies every cell of its footprint, and counts as healed when they all live.
        /// </summary>
        public Entity CreateGameEntity(string objectId, Cell cell)
        {
            ObjectDataVO data = Data.GetObject(objectId);
            Vector3 position = Iso.CartToIsoCenter(cell.row, cell.column);
            Entity entity = Pools.sharedInstance.game.CreateEntity()
                .AddGameObject(data.id, data.isMergeable, data.canDrag, nextUniqueId++, data.level, data.objectType, false)
                .AddGrid(cell)
                .AddPosition(position)
                .AddTween(position, position, Easing.Functions.Linear, false, 0f, 0f)
                .AddFootprint(Data.GetObjectFootPrint(data.id), null);
            if (!string.IsNullOrEmpty(data.harvestersId))
            {
                entity.AddHut(0, data.harvestersId)
                    .AddHeroLevel(0f, 1, 1, 0)
                    .AddGearHolder(new List<GearSlot>());
            }
            if (!string.IsNullOrEmpty(data.pedestalObject))
            {
                entity.AddHeroPedestal(data.pedestalObject, 0, data.pedestalCharges);
            }
            if (!string.IsNullOrEmpty(data.containedObjectId))
            {
                entity.AddObjectContainer(data.containedObjectId, data.containerSize, 0);
            }
            entity.isHeroQuestBuilding = data.objectType == GameObjectType.HERO_QUEST_BUILDING;
            LoadPrefab(entity, data.prefabPath, gridObjectLayerRoot, true);
            entity.SetPosition(position);
            foreach (Cell covered in gridController.GetFootprintCells(entity))
            {
                covered.SetOccupant(entity);
            }
            entity.isEntityIsHealed = gridController.AreAllCellsInFootprintHealed(cell);
            if (OnCreateGridEntity != null)
            {
                OnCreateGridEntity(entity);
            }
            return entity;
        }

        /// <summary>
        /// A cloud of the zone of the castle level over the cell (view prefabs/cloud, animated).
        /// </summary>
        public Entity CreateCloudEntity(Cell cell, int castleLevel)
        {
            Vector3 position = Iso.CartToIsoCenter(cell.row, cell.column);
            Entity entity = Pools.sharedInstance.game.CreateEntity()
                .AddCloud(castleLevel, cell.row, cell.column, true, cell)
                .AddPosition(position);
            LoadPrefab(entity, "prefabs/cloud", gridObjectLayerRoot, true);
            entity.SetPosition(position);
            return entity;
        }

        /// <summary>
        /// A phoenix spirit of the object's data, not on the grid: HealController sets where it
        /// flies and what it heals.
        /// </summary>
        public Entity CreatePhoenixEntity(ObjectDataVO objectData)
        {
            Entity entity = Pools.sharedInstance.game.CreateEntity()
                .AddGameObject(objectData.id, false, true, nextUniqueId++, objectData.level, objectData.objectType, true)
                .AddPhoenix(objectData.moveSpeed, objectData.landHealingPower, 0f, null)
                .AddPosition(Vector3.zero)
                .AddTween(Vector3.zero, Vector3.zero, Easing.Functions.Linear, false, 0f, 0f);
            LoadPrefab(entity, objectData.prefabPath, gridObjectLayerRoot, true);
            return entity;
        }

        /// <summary>
        /// Gives the entity a view built from the prefab under the parent, active or not, with the
        /// view's sprite renderers.
        /// </summary>
        public void LoadPrefab(Entity entity, string prefabPath, Transform parent, bool active)
        {
            GameObject view = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabPath));
            view.transform.SetParent(parent, false);
            view.SetActive(active);
            entity.ReplaceView(view, new List<SpriteRenderer>(view.GetComponentsInChildren<SpriteRenderer>(true)));
        }

        public void UnloadPrefab(Entity entity)
        {
            if (entity.hasView)
            {
                UnityEngine.Object.Destroy(entity.viewObject);
                entity.RemoveView();
            }
        }

        /// <summary>
        /// Tells the listeners first, then frees the entity's cells and view and destroys it.
        /// </summary>
        public void DestroyGameEntity(Entity entity)
        {
            if (OnDestroyEntity != null)
            {
                OnDestroyEntity(entity);
            }
            if (entity.cell != null)
            {
                foreach (Cell covered in gridController.GetFootprintCells(entity) ?? new List<Cell> { entity.cell })
                {
                    if (covered.GetOccupant() == entity)
                    {
                        covered.SetOccupant(null);
                    }
                }
            }
            UnloadPrefab(entity);
            Pools.sharedInstance.game.DestroyEntity(entity);
        }

        /// <summary>
        /// The effect Resources/fx/fxId at the position.
        /// </summary>
        public GameObject CreateParticleFX(string fxId, Vector3 position)
        {
            GameObject fx = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("fx/" + fxId));
            fx.transform.position = position;
            return fx;
        }

        /// <summary>
        /// The text (fx/prefabId, with a Text) rises by distance pixels at the position over the
        /// duration, then goes; size, colour and easing are the view's.
        /// </summary>
        public void ShowFloatingTextInWorld(string text, Vector3 position, float duration, Color color, float size, float distance, LeanTweenType easeType, string prefabId)
        {
            GameObject floating = CreateParticleFX(prefabId, position);
            floating.GetComponentInChildren<UnityEngine.UI.Text>().text = text;
            LeanTween.move((RectTransform)floating.transform, floating.transform.localPosition + new Vector3(0f, distance / 100f, 0f), duration);
            LeanTween.delayedCall(duration, () => UnityEngine.Object.Destroy(floating));
        }
    }
}
