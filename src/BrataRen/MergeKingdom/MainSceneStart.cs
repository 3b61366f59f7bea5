/*
 * Builds the camp scene when the scene object wakes, using the services already loaded into the
 * ServiceLocator. Awake loads the player, reads the default level's map, creates an entity for
 * each map object and a cloud for each cell of a cloud zone, and builds the controllers. It then
 * links the controllers to each other and to the input dispatcher, registers a "camp" and a
 * "battle" group of systems, and makes "camp" current. Each frame, Update runs the current group,
 * then the starter pack and shop panels. The game's UI switches to "game" once the connection
 * manager's setup coroutine calls back.
 */
using BrataRen.Framework.GUI;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Managers;
using BrataRen.MergeKingdom.Pathfinding;
using BrataRen.MergeKingdom.Rendering;
using BrataRen.MergeKingdom.UI.Controller;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// The start of the main scene (scene 1): loads the player, builds the world from the map of
    /// the default level, creates the controllers and their systems, and runs the current systems
    /// every frame. The game's UI shows once the connection to the server has set the game up.
    /// </summary>
    public class MainSceneStart : MonoBehaviour
    {
        public PersistenceManager persistenceManager;
        public GridController gridController;
        public WorldController worldController;
        public GridRenderController gridRenderController;
        public ActionController actionController;
        public CameraContainerController cameraContainerController;
        public ContextUIController contextUIController;
        public InputDispatcher inputDispatcher;
        public ConnectionManager connectionManager;
        public StarterPackPanelController starterPackPanelController;
        public ShopPanelController shopPanelController;
        public MissionController missionController;
        public HealController healController;

        void Awake()
        {
            // Each service is fetched once here and shared by everything built below.
            ServiceLocator services = ServiceLocator.Instance;
            DataProvider dataProvider = services.GetService<DataProvider>();
            IsoTransform isoTransform = services.GetService<IsoTransform>();
            ObjectFactory objectFactory = services.GetService<ObjectFactory>();

            // Entities are created from Pools.sharedInstance.game below, so the pools must be set
            // up before the first entity.
            Pools.sharedInstance.SetAllPools();
            persistenceManager = new PersistenceManager(dataProvider, services.GetService<IPersistencyService>());
            // The player is loaded before any controller that reads player data is built. Without
            // a saved player, a new one is made from the game config.
            persistenceManager.LoadPlayerData();

            TiledMap map = services.GetService<TiledDataManager>().GetMap(dataProvider.GetGameConfig().defaultLevelNum);
            gridController = new GridController(map);
            worldController = new WorldController(gridController, isoTransform);
            gridRenderController = new GridRenderController(gridController, isoTransform);
            // CreateGameEntity calls this grid to occupy footprint cells and to check healing, so
            // it must be set before the loop below creates entities.
            objectFactory.gridController = gridController;
            foreach (TiledMap.MapObject mapObject in map.objects)
            {
                Entity entity = objectFactory.CreateGameEntity(mapObject.id, gridController.GetCell(mapObject.row, mapObject.column));
                // The factory makes a container with a count of 0, so the map's count replaces it
                // here, for example 3 objects already inside.
                if (entity.hasObjectContainer)
                {
                    entity.objectContainer.currObjectCount = mapObject.count;
                }
                // A map object that names a duped object becomes a dupe with that id and gem
                // price, plus a timed action given the map's dupe time in seconds twice.
                if (!string.IsNullOrEmpty(mapObject.dupedObjectId))
                {
                    entity.AddDupe(mapObject.dupedObjectId, mapObject.dupePrice).AddTimedAction(true, mapObject.dupeTime, mapObject.dupeTime, 0);
                }
                // This runs after the entity has occupied its cells, so the cell's colour reflects
                // its new occupant.
                gridRenderController.UpdateEntityColorOnCell(entity.cell);
            }
            for (int row = 0; row < map.rows; row++)
            {
                for (int column = 0; column < map.columns; column++)
                {
                    // Layer 2 holds -1 where no cloud zone covers the cell. A value of 0 or more
                    // is the castle level of the zone, so a cell holding 2 gets a cloud of zone 2.
                    if (map.GetCloudLevel(row, column) >= 0)
                    {
                        objectFactory.CreateCloudEntity(gridController.GetCell(row, column), map.GetCloudLevel(row, column));
                    }
                }
            }

            cameraContainerController = new CameraContainerController();
            contextUIController = new ContextUIController();
            actionController = new ActionController(worldController);
            inputDispatcher = new InputDispatcher(worldController);
            connectionManager = new ConnectionManager(persistenceManager);
            new GearExplanationPanelController();
            new PedestalExplanationPanelController();
            new ChatController(persistenceManager);
            new SettingsPopupController();
            new ShopCurrencyPanelController(worldController, cameraContainerController, actionController).Initialize();
            starterPackPanelController = new StarterPackPanelController(worldController, actionController, persistenceManager);
            shopPanelController = new ShopPanelController(worldController, actionController, cameraContainerController, persistenceManager);
            new ShopHUDController();

            // The mission controller is made before the heal and castle power controllers because
            // both take it in their constructors.
            missionController = new MissionController(dataProvider);
            missionController.TryAddMission();
            healController = new HealController(gridController, gridRenderController, worldController, missionController, persistenceManager);
            // The heal and action controllers refer to each other, so these links are set as
            // fields after both objects exist.
            healController.actionController = actionController;
            healController.vialOfKnowledgeController = new VialOfKnowledgeController(objectFactory);
            actionController.healController = healController;
            CloudController cloudController = new CloudController(contextUIController);
            HighlightController highlightController = new HighlightController(gridRenderController, worldController);
            HeroPedestalContextController pedestalController = new HeroPedestalContextController(contextUIController);
            HeroQuestContextController heroQuestController = new HeroQuestContextController(worldController, contextUIController);
            SelectionPopupController selectionController = new SelectionPopupController();
            DupePopupController dupePopupController = new DupePopupController(actionController);
            CastlePowerHUDController castlePowerController = new CastlePowerHUDController(persistenceManager, missionController);
            castlePowerController.starterPackPanelController = starterPackPanelController;
            inputDispatcher.AddTapHandler(cloudController);
            inputDispatcher.AddTapHandler(healController);
            inputDispatcher.AddTapHandler(pedestalController);
            inputDispatcher.AddTapHandler(heroQuestController);
            // The selection popup controller is registered for taps here, for drags and for double
            // taps below, so one object answers all three gestures.
            inputDispatcher.AddTapHandler(selectionController);
            inputDispatcher.AddTapHandler(dupePopupController);
            inputDispatcher.AddDragHandler(healController);
            inputDispatcher.AddDragHandler(highlightController);
            inputDispatcher.AddDragHandler(pedestalController);
            inputDispatcher.AddDragHandler(selectionController);
            inputDispatcher.AddDoubleTapHandler(selectionController);

            BattleController battleController = new BattleController();
            BattleRemoteController battleRemoteController = new BattleRemoteController();
            // The battle reward panel gets its own new TopBarController, built from the same
            // persistence manager as the camp controllers.
            BattleRewardPanelController battleRewardPanelController = new BattleRewardPanelController(actionController, battleController, battleRemoteController, persistenceManager, new TopBarController(persistenceManager));
            battleController.dungeonCampaignRewardPanelController = new DungeonCampaignRewardPanelController(actionController, worldController, battleRemoteController, new DungeonCampaignPanelController(battleController));
            inputDispatcher.AddTapHandler(battleController.dungeonCampaignRewardPanelController);
            new FindOpponentDialogController(battleController);
            new RankPanelController();
            inputDispatcher.AddTapHandler(new BattleUIPanelController(worldController, battleController, battleRewardPanelController, new BattleAIController(), actionController, persistenceManager, new BattleAIController()));

            // Entitas Systems run in the order they were added. In "camp", input dispatch comes
            // first, then pathfinding and tweens, and the castle power HUD last.
            SystemsAdapter.Register("camp", new Systems()
                .Add(inputDispatcher)
                .Add(new PathFinderController(gridController))
                .Add(new TweenSystem())
                .Add(connectionManager)
                .Add(new KnightHealController(contextUIController))
                .Add(new LiveEventController())
                .Add(cloudController)
                .Add(healController)
                .Add(highlightController)
                .Add(new ContainerStateController(gridRenderController, gridController))
                .Add(pedestalController)
                .Add(heroQuestController)
                .Add(new TimedActionSystem())
                .Add(dupePopupController)
                .Add(castlePowerController));
            // The battle group reuses the same input dispatcher instance but has its own tween
            // system. It is registered here but not made current.
            SystemsAdapter.Register("battle", new Systems()
                .Add(inputDispatcher)
                .Add(new TweenSystem()));
            SystemsAdapter.SetCurrent("camp");
            GramGUI gramGUI = services.GetService<GramGUI>();
            // The setup coroutine runs on the scene attachment; its success callback switches the
            // GUI to the "game" state, and the second argument is passed as null.
            SceneAttachment.AttachCoroutine(connectionManager.SetupGame(() => gramGUI.ChangeState("game"), null));
        }

        void Update()
        {
            // The two panel controllers are not in any systems group, so they are updated by hand
            // after the current group executes.
            SystemsAdapter.Execute();
            starterPackPanelController.Update();
            shopPanelController.Update();
        }
    }
}
