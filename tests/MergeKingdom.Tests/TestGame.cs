using System;
using System.IO;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the host does: the Loader in the loading scene, scene 1 filled with the
/// main-scene start. Each start has a new player on a server that has forgotten the last one,
/// saving into a new folder.
/// </summary>
static class TestGame
{
    static GameObject main;
    static bool hooked;

    public static MainSceneStart Start()
    {
        Stop();
        GameSparks.GameSparksServer.Reset();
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
        EngineHost.Step(0.5f);
        return main.GetComponent<MainSceneStart>();
    }

    /// <summary>
    /// One main scene runs at a time: the last one goes, with its camera, its panels and the
    /// coroutines attached to it.
    /// </summary>
    static void Stop()
    {
        if (main != null)
        {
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

    public static T Service<T>()
    {
        return ServiceLocator.Instance.GetService<T>();
    }

    public static void Click(string panel, string button)
    {
        Service<GramGUI>().GetPanelView(panel).GetView<GramGUIButtonView>(button).button.onClick.Invoke();
    }

    public static void Frames(int count, float seconds)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Step(seconds);
        }
    }
}
