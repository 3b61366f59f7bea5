using System;
using BrataRen.MergeKingdom;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    /// <summary>
    /// Follows one UIDataContext key (contextPath) and hands each new value to OnValueChanged,
    /// starting with the value already there. component is the bound Unity component of this
    /// object, or the object itself for a GameObject binding. Inside a list item, a key that
    /// starts with "." is one of the item's own (".itemState" is "ITEM_PATH.itemState").
    /// </summary>
    public abstract class ComponentBinding<TComponent, TValue> : MonoBehaviour where TComponent : UnityEngine.Object
    {
        public string contextPath;

        protected TComponent component;

        protected virtual void Awake()
        {
            component = typeof(TComponent) == typeof(GameObject) ? gameObject as TComponent : GetComponent<TComponent>();
        }

        /// <summary>
        /// The key is followed from Start, so a binding whose Awake hides this class's Awake is
        /// still bound.
        /// </summary>
        protected virtual void Start()
        {
            for (Transform t = transform; t != null && contextPath.StartsWith("."); t = t.parent)
            {
                ListItemComponentBinding item = t.GetComponent<ListItemComponentBinding>();
                if (item != null)
                {
                    contextPath = item.ContextPath + contextPath;
                }
            }
            UIDataContext.instance.AddListener(contextPath, OnContextValue);
            object current = UIDataContext.instance.GetValue<object>(contextPath);
            if (current != null)
            {
                OnContextValue(current);
            }
        }

        protected virtual void OnDestroy()
        {
            UIDataContext.instance.RemoveListener(contextPath, OnContextValue);
        }

        private void OnContextValue(object value)
        {
            OnValueChanged(value is TValue || value == null ? (TValue)value : (TValue)Convert.ChangeType(value, typeof(TValue)));
        }

        protected abstract void OnValueChanged(TValue value);
    }
}
