using System.Collections.Generic;
using BrataRen.Framework.Services;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.Framework.GUI
{
    /// <summary>
    /// A controller of a panel: the panel tells it when it opens, closes or is refreshed.
    /// </summary>
    public interface IGramGUIController
    {
        void OnRefresh();
        void OnAppear();
        void OnDisappear();
    }

    /// <summary>
    /// The UI: panels are built from gui/panels/ID the first time they are asked for, and each UI
    /// state (data/gui_states) names the panels it shows.
    /// </summary>
    public class GramGUI : IService
    {
        private readonly Dictionary<string, GramGUIPanelView> panels = new Dictionary<string, GramGUIPanelView>();
        private readonly HashSet<string> keptOpen = new HashSet<string>();
        private Dictionary<string, List<string>> states;
        private GameObject root;

        public string CurrentState { get; private set; }

        public void Awake()
        {
            root = new GameObject("GUI");
        }

        public void Start()
        {
            states = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(Resources.Load<TextAsset>("data/gui_states").text);
        }

        public GramGUIPanelView GetPanelView(string panelId)
        {
            GramGUIPanelView panel;
            // A panel whose object was destroyed (with its scene) is built again.
            if (!panels.TryGetValue(panelId, out panel) || panel == null)
            {
                GameObject view = Object.Instantiate(Resources.Load<GameObject>("gui/panels/" + panelId));
                view.name = panelId;
                view.SetActive(false);
                view.transform.SetParent(root.transform, false);
                panel = view.GetComponent<GramGUIPanelView>();
                panels[panelId] = panel;
            }
            return panel;
        }

        public bool IsPanelOpen(string panelId)
        {
            GramGUIPanelView panel;
            return panels.TryGetValue(panelId, out panel) && panel != null && panel.gameObject.activeSelf;
        }

        /// <summary>
        /// Closes the open panels that the state does not show, but for those opened to stay over
        /// state changes, and opens the ones it shows.
        /// </summary>
        public void ChangeState(string stateId)
        {
            CurrentState = stateId;
            List<string> shown = states[stateId];
            foreach (KeyValuePair<string, GramGUIPanelView> panel in new List<KeyValuePair<string, GramGUIPanelView>>(panels))
            {
                if (!shown.Contains(panel.Key) && !keptOpen.Contains(panel.Key) && panel.Value != null)
                {
                    ClosePanelView(panel.Key);
                }
            }
            foreach (string panelId in shown)
            {
                OpenPanelView(panelId);
            }
        }

        /// <summary>
        /// Opens the panel and tells its controller; an open panel stays as it is. A panel opened
        /// with keepOnStateChange stays open when the UI state changes, until it is closed.
        /// </summary>
        public void OpenPanelView(string panelId, bool keepOnStateChange = false)
        {
            GramGUIPanelView panel = GetPanelView(panelId);
            if (keepOnStateChange)
            {
                keptOpen.Add(panelId);
            }
            if (!panel.gameObject.activeSelf)
            {
                panel.gameObject.SetActive(true);
                if (panel.controller != null)
                {
                    panel.controller.OnAppear();
                }
            }
        }

        public void ClosePanelView(string panelId)
        {
            keptOpen.Remove(panelId);
            GramGUIPanelView panel = GetPanelView(panelId);
            if (panel.gameObject.activeSelf)
            {
                panel.gameObject.SetActive(false);
                if (panel.controller != null)
                {
                    panel.controller.OnDisappear();
                }
            }
        }
    }

    /// <summary>
    /// A panel: its views are the named objects under it.
    /// </summary>
    public class GramGUIPanelView : MonoBehaviour
    {
        internal IGramGUIController controller;

        public void AssignController(IGramGUIController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The view (a MonoBehaviour) on the object named viewId under the panel, or null.
        /// </summary>
        public MonoBehaviour GetView(string viewId)
        {
            foreach (MonoBehaviour view in GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (view.gameObject.name == viewId && view != this)
                {
                    return view;
                }
            }
            return null;
        }

        public T GetView<T>(string viewId) where T : MonoBehaviour
        {
            MonoBehaviour view = GetView(viewId);
            return view == null ? null : view.GetComponent<T>();
        }
    }

    public class GramGUIButtonView : MonoBehaviour
    {
        public Button button
        {
            get { return GetComponent<Button>(); }
        }

        public void AddListener(UnityAction action)
        {
            button.onClick.AddListener(action);
        }
    }

    public class GramGUIRectView : MonoBehaviour
    {
    }

    public class GramGUIToggleView : MonoBehaviour
    {
        public Toggle toggle
        {
            get { return GetComponent<Toggle>(); }
        }
    }
}
