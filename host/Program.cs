// The example host: does Unity's part for the game's scripts. It puts the Loader in the loading
// scene, fills scene 1 with the main-scene start when the Loader loads it, and runs frames.
using System;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Data;
using BrataRen.Framework.Services;
using Entitas;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.buildIndex == 1)
            {
                new GameObject("Main").AddComponent<MainSceneStart>();
            }
        };
        GameObject loadingRoot = new GameObject("LoadingRoot");
        new GameObject("Loader").AddComponent<Loader>().loadingSceneRoot = loadingRoot;

        for (int frame = 0; frame < 120; frame++)
        {
            EngineHost.Step(1f / 30f);
        }

        DataProvider data = ServiceLocator.Instance.GetService<DataProvider>();
        Console.WriteLine("Loading root active: " + loadingRoot.activeSelf);
        Console.WriteLine("Version: " + UIDataContext.instance.GetValue<string>("game.ui.version"));
        Console.WriteLine("Systems running: " + SystemsAdapter.CurrentId);
        foreach (Entity entity in Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject))
        {
            Console.WriteLine("On the map: " + entity.gameObject.id + " at (" + entity.row + ", " + entity.col + ")");
        }
        Console.WriteLine("Player level " + data.GetPlayerLevelForUI() + ", gold " + data.GetSoftCurrency() + ", gems " + data.GetPlayerData().hardCurrency);
    }
}
