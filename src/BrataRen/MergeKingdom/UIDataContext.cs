using System;
using System.Collections.Generic;
using System.Reflection;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// The values the UI shows, by key (such as "game.ui.chat.items"). Controllers set them; data
    /// bindings follow a key and hear of each change.
    /// </summary>
    public class UIDataContext
    {
        public static UIDataContext instance = new UIDataContext();

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, Action<object>> listeners = new Dictionary<string, Action<object>>();

        /// <summary>
        /// Stores the value; with notify, the key's listeners hear of it.
        /// </summary>
        public void SetValue(string key, object value, bool notify = true)
        {
            values[key] = value;
            Action<object> listener;
            if (notify && listeners.TryGetValue(key, out listener) && listener != null)
            {
                listener(value);
            }
        }

        /// <summary>
        /// The value under the key, or T's default when there is none.
        /// </summary>
        public T GetValue<T>(string key)
        {
            object value;
            return values.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public void AddListener(string key, Action<object> listener)
        {
            Action<object> current;
            listeners.TryGetValue(key, out current);
            listeners[key] = current + listener;
        }

        public void RemoveListener(string key, Action<object> listener)
        {
            Action<object> current;
            if (listeners.TryGetValue(key, out current))
            {
                listeners[key] = current - listener;
            }
        }

        /// <summary>
        /// Writes each item's public fields under "contextPath.i.field" and returns the item paths
        /// as a comma-separated list, the form a ListComponentBinding follows.
        /// </summary>
        public static string LoadObjectListIntoContext(List<object> items, string contextPath)
        {
            List<string> paths = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                string path = contextPath + "." + i;
                foreach (FieldInfo field in items[i].GetType().GetFields())
                {
                    instance.SetValue(path + "." + field.Name, field.GetValue(items[i]));
                }
                paths.Add(path);
            }
            return string.Join(",", paths);
        }
    }
}
