using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, on an object of the scene.
    /// </summary>
    public static class SceneAttachment
    {
        private class Runner : MonoBehaviour
        {
        }

        private static Runner runner;

        public static Coroutine AttachCoroutine(IEnumerator routine)
        {
            if (runner == null)
            {
                runner = new GameObject("SceneAttachment").AddComponent<Runner>();
            }
            return runner.StartCoroutine(routine);
        }
    }
}
