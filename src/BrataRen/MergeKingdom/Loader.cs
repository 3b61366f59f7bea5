/*
 * Hands a callback to the services initializer; when called, it starts a coroutine that waits
 * loadingTimeOut seconds, hides the loading root, adds the scene at build index 1 and initializes
 * the version.
 */
using System.Collections;
using BrataRen.Framework.Services;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BrataRen.MergeKingdom
{
    public class Loader : MonoBehaviour
    {
        public GameObject loadingSceneRoot;
        /// <summary>
        /// Wait pauses this many seconds before FinishLoading runs, so at 2 the main scene is added
        /// two seconds after DoWait is called.
        /// </summary>
        public float loadingTimeOut = 2.0f; //sec
        public static bool isSRDebuggerInited = false;

        public VersionManager version = new VersionManager();

        // Use this for initialization
        void Start()
        {
            MergeKingdomServices.Initialize(DoWait);
        }

        private void SetupVersionNumber()
        {
            version.Init();
        }

        #region Wait before loading main scene
        private bool DoWait()
        {
            StartCoroutine(Wait());

            return true;
        }

        private IEnumerator Wait()
        {
            yield return new WaitForSeconds(loadingTimeOut);
            FinishLoading();
        }

        private bool FinishLoading()
        {
           
            loadingSceneRoot.SetActive(false);

            // Additive mode keeps the current scene loaded, which is why its root is deactivated
            // just above instead of being unloaded.
            SceneManager.LoadScene(1, LoadSceneMode.Additive);

            SetupVersionNumber();

            return true;
        }
        #endregion

        public static void InitSRDebugger()
        {
        }
    }
}
