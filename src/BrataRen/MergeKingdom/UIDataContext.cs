using System;
using System.Collections.Generic;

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
    }
}
