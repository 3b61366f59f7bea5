// Stand-in for the Unity engine (UnityEngine.dll): UnityEngine.SceneManagement. Scenes are not
// written; loading one raises sceneLoaded on the next frame, and the host fills it. Not Unity's code.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public class SceneManager
    {
        private static readonly List<int> pending = new List<int>();
        private static readonly List<LoadSceneMode> pendingModes = new List<LoadSceneMode>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            pending.Add(sceneBuildIndex);
            pendingModes.Add(mode);
        }

        internal static void RaisePending()
        {
            while (pending.Count > 0)
            {
                Scene scene = new Scene { buildIndex = pending[0] };
                LoadSceneMode mode = pendingModes[0];
                pending.RemoveAt(0);
                pendingModes.RemoveAt(0);
                if (sceneLoaded != null)
                {
                    sceneLoaded(scene, mode);
                }
            }
        }
    }
}
