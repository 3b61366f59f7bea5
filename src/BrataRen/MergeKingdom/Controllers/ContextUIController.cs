using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Puts context UI (prefabs gui/context/ID) over objects of the world and takes it away again.
    /// </summary>
    public class ContextUIController
    {
        private readonly Dictionary<Transform, List<GameObject>> assigned = new Dictionary<Transform, List<GameObject>>();

        public T AssignContextUI<T>(string contextUIId, Transform anchor) where T : MonoBehaviour
        {
            GameObject ui = Object.Instantiate(Resources.Load<GameObject>("gui/context/" + contextUIId));
            ui.name = contextUIId;
            ui.transform.SetParent(anchor, false);
            List<GameObject> atAnchor;
            if (!assigned.TryGetValue(anchor, out atAnchor))
            {
                atAnchor = new List<GameObject>();
                assigned[anchor] = atAnchor;
            }
            atAnchor.Add(ui);
            return ui.GetComponent<T>();
        }

        public void AssignContextUI(string contextUIId, Transform anchor)
        {
            AssignContextUI<MonoBehaviour>(contextUIId, anchor);
        }

        public void DisableContextUI(Transform anchor)
        {
            List<GameObject> atAnchor;
            if (assigned.TryGetValue(anchor, out atAnchor))
            {
                foreach (GameObject ui in atAnchor)
                {
                    Object.Destroy(ui);
                }
                assigned.Remove(anchor);
            }
        }
    }
}
