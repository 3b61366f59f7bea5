using System;
using System.IO;
using System.Linq;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.GUI;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom;
using Entitas;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Starts the game as the host does: the Loader in the loading scene, scene 1 filled with the
/// main-scene start, until the game's UI shows. Each start has a new player on a server that has
/// forgotten the last one, saving into a new folder, UI values of its own and the pointer up.
/// </summary>
static class TestGame
{
    static GameObject main;
    static bool hooked;

    public static MainSceneStart Start()
    {
        Stop();
        GameSparks.GameSparksServer.Reset();
        UIDataContext.instance = new UIDataContext();
        EngineHost.SetPointer(Vector3.zero, false);
        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineHost.persistentDataPath = Path.Combine(Path.GetTempPath(), "mk-tests-" + Guid.NewGuid());
        if (!hooked)
        {
            hooked = true;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.buildIndex == 1)
                {
                    Stop();
                    main = new GameObject("Main");
                    main.AddComponent<MainSceneStart>();
                }
            };
        }
        new GameObject("Loader").AddComponent<Loader>().loadingSceneRoot = new GameObject("LoadingRoot");
        for (int frame = 0; frame < 10 && main == null; frame++)
        {
            EngineHost.Step(0.5f);
        }
        for (int frame = 0; frame < 10 && !Service<GramGUI>().IsPanelOpen("top_bar"); frame++)
        {
            EngineHost.Step(0.5f);
        }
        return main.GetComponent<MainSceneStart>();
    }

    /// <summary>
    /// One main scene runs at a time: the last one goes, with its camera, its panels and the
    /// coroutines attached to it. Its connection ends first (a session it is starting finishes,
    /// then the network goes, with no tutorial running), so the next start connects anew as a new
    /// process does.
    /// </summary>
    static void Stop()
    {
        if (main != null)
        {
            TutorialSystem.Begin(new string[0]);
            EngineHost.Step(0.5f);
            EngineHost.internetReachability = NetworkReachability.NotReachable;
            for (int frame = 0; frame < 10 && BrataRen.MergeKingdom.Controllers.ConnectionManager.IsConnected(); frame++)
            {
                EngineHost.Step(0.5f);
            }
            UnityEngine.Object.Destroy(main);
            main = null;
        }
        while (Camera.main != null)
        {
            UnityEngine.Object.Destroy(Camera.main.gameObject);
        }
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour.gameObject.name == "SceneAttachment" || behaviour is GramGUIPanelView)
            {
                UnityEngine.Object.Destroy(behaviour.gameObject);
            }
        }
    }

    /// <summary>
    /// How many objects of the id are on the map.
    /// </summary>
    public static int Count(string objectId)
    {
        return Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Count(e => e.gameObject.id == objectId);
    }

    public static Entity OnMap(string objectId)
    {
        return Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).First(e => e.gameObject.id == objectId);
    }

    public static T Service<T>()
    {
        return ServiceLocator.Instance.GetService<T>();
    }

    /// <summary>
    /// Presses the button as a player can: only on an open panel, where the button is shown and
    /// can be pressed.
    /// </summary>
    public static void Click(string panel, string button)
    {
        Assert.True(Service<GramGUI>().IsPanelOpen(panel), panel + " is not open");
        Press(Service<GramGUI>().GetPanelView(panel).GetView<GramGUIButtonView>(button).button);
    }

    public static void Press(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.gameObject.name + " cannot be pressed");
        button.onClick.Invoke();
    }

    /// <summary>
    /// Turns a shop tab's toggle on, as a tap on it does.
    /// </summary>
    public static void Tab(string panel, string toggle)
    {
        Assert.True(Service<GramGUI>().IsPanelOpen(panel), panel + " is not open");
        Service<GramGUI>().GetPanelView(panel).GetView<GramGUIToggleView>(toggle).toggle.onValueChanged.Invoke(true);
    }

    /// <summary>
    /// The items that a shop panel lists, once their bindings have started (a list that starts
    /// lists its items anew, and they start a frame later).
    /// </summary>
    public static ListItemComponentBinding[] Items(string panel)
    {
        Frames(2, 0.1f);
        return Service<GramGUI>().GetPanelView(panel).GetView("shopListComponentBindingRect").GetComponentsInChildren<ListItemComponentBinding>(false);
    }

    public static void Buy(ListItemComponentBinding item)
    {
        Press(item.GetComponentInChildren<Button>());
    }

    public static Vector3 Screen(int row, int column)
    {
        Vector3 world = Service<IsoTransform>().CartToIsoCenter(row, column);
        Vector3 camera = Camera.main.transform.position;
        return new Vector3((world.x - camera.x) * Camera.PIXELS_PER_UNIT, (world.y - camera.y) * Camera.PIXELS_PER_UNIT, 0f);
    }

    public static void Tap(int row, int column)
    {
        EngineHost.SetPointer(Screen(row, column), true);
        EngineHost.Step(0.05f);
        EngineHost.SetPointer(Screen(row, column), false);
        EngineHost.Step(0.05f);
    }

    public static void Drag(int fromRow, int fromColumn, int toRow, int toColumn)
    {
        EngineHost.SetPointer(Screen(fromRow, fromColumn), true);
        Frames(1, 0.1f);
        EngineHost.SetPointer(Screen(toRow, toColumn), true);
        Frames(1, 0.1f);
        EngineHost.SetPointer(Screen(toRow, toColumn), false);
        Frames(1, 0.1f);
    }

    /// <summary>
    /// Buys a spirit in the timed shop, waiting an hour for the restock while no slot offers one
    /// (each restock draws the slots anew), and gives the spirit that came out on the map.
    /// </summary>
    public static Entity BuySpirit()
    {
        for (int hour = 0; hour < 20; hour++)
        {
            Click("top_bar", "shopButton");
            Tab("shop_popup", "timedItemGroupToggle");
            ListItemComponentBinding[] items = Items("shop_popup");
            ListItemComponentBinding spirit = items.FirstOrDefault(i => UIDataContext.instance.GetValue<string>(i.ContextPath + ".objectToSpawn") == "phoenix_spirit_1"
                && UIDataContext.instance.GetValue<string>(i.ContextPath + ".itemState") == "available");
            if (spirit != null)
            {
                Buy(spirit);
                Click("shop_popup", "close");
                return Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Last(e => e.gameObject.id == "phoenix_spirit_1" && e.hasGrid);
            }
            Click("shop_popup", "close");
            Frames(1, 3600f);
        }
        throw new Xunit.Sdk.XunitException("No restock offered a spirit");
    }

    /// <summary>
    /// Heals the dead land right of the knight hut with two bought spirits, the first on the tree
    /// at (0, 4): that completes the first mission, and the level-up popup opens.
    /// </summary>
    public static void ReachLevelTwo()
    {
        foreach (int column in new[] { 4, 5 })
        {
            Entity spirit = BuySpirit();
            Drag(spirit.row, spirit.col, 0, column);
            Frames(30, 0.1f);
        }
        Assert.True(Service<GramGUI>().IsPanelOpen("levelup_popup"));
    }

    /// <summary>
    /// Buys gold for gems in the currency shop, then saplings in the shop until no free cell is
    /// left.
    /// </summary>
    public static void FillTheLand()
    {
        Click("top_bar", "openCurrencyShopSC");
        Buy(Items("currency_shop_panel").Single(i => UIDataContext.instance.GetValue<string>(i.ContextPath + ".id") == "coins_small"));
        Click("top_bar", "shopButton");
        Tab("shop_popup", "itemGroupToggle");
        while (main.GetComponent<MainSceneStart>().worldController.GetRandomEmptyCell(null) != null)
        {
            Buy(Items("shop_popup")[0]);
        }
        Click("shop_popup", "close");
    }

    public static void Frames(int count, float seconds)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Step(seconds);
        }
    }
}
