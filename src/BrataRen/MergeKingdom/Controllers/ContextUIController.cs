using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Puts context UI (prefabs gui/context/ID) over objects of the world, one at an object: the
    /// same id again keeps the one there, another id takes its place.
    /// </summary>
    public class ContextUIController
    {
        private readonly Dictionary<Transform, GameObject> assigned = new Dictionary<Transform, GameObject>();

        public T AssignContextUI<T>(string contextUIId, Transform anchor) where T : MonoBehaviour
        {
            GameObject ui;
            if (!assigned.TryGetValue(anchor, out ui) || ui == null || ui.name != contextUIId)
            {
                DisableContextUI(anchor);
                ui = Object.Instantiate(Resources.Load<GameObject>("gui/context/" + contextUIId));
                ui.name = contextUIId;
                ui.transform.SetParent(anchor, false);
                assigned[anchor] = ui;
            }
            return ui.GetComponent<T>();
        }

        public void AssignContextUI(string contextUIId, Transform anchor)
        {
            AssignContextUI<MonoBehaviour>(contextUIId, anchor);
        }

        public void DisableContextUI(Transform anchor)
        {
            GameObject ui;
            if (assigned.TryGetValue(anchor, out ui))
            {
                Object.Destroy(ui);
                assigned.Remove(anchor);
            }
        }
    }
}
