using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    /// <summary>
    /// Follows a key that holds a comma-separated list of context paths and shows one copy of
    /// itemTemplate (which carries a ListItemComponentBinding) per path, in order.
    /// </summary>
    public class ListComponentBinding : ComponentBinding<GameObject, string>
    {
        public GameObject itemTemplate;
        public event Action OnListItemsCreatedEvent;

        private readonly List<GameObject> items = new List<GameObject>();

        protected override void OnValueChanged(string value)
        {
            Clear();
            foreach (string path in string.IsNullOrEmpty(value) ? new string[0] : value.Split(','))
            {
                GameObject item = UnityEngine.Object.Instantiate(itemTemplate);
                item.name = path;
                item.transform.SetParent(transform, false);
                item.GetComponent<ListItemComponentBinding>().ContextPath = path;
                item.SetActive(true);
                items.Add(item);
            }
            if (OnListItemsCreatedEvent != null)
            {
                OnListItemsCreatedEvent();
            }
        }

        public void Clear()
        {
            foreach (GameObject item in items)
            {
                UnityEngine.Object.Destroy(item);
            }
            items.Clear();
        }
    }

    /// <summary>
    /// One item of a list binding; ContextPath is where its values are in the UIDataContext.
    /// </summary>
    public class ListItemComponentBinding : MonoBehaviour
    {
        public string ContextPath { get; set; }
    }
}
