// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects, components and their
// hierarchy, with Unity's behaviour for the members the game calls. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>The live behaviours of the type, in the order they were added.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (MonoBehaviour behaviour in EngineHost.behaviours)
            {
                if (behaviour is T && !behaviour.destroyed && !behaviour.gameObject.isAsset)
                {
                    found.Add((T)(Object)behaviour);
                }
            }
            return found.ToArray();
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.DestroyHierarchy();
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                return;
            }
            Component component = obj as Component;
            if (component != null && !(component is Transform))
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// A prefab loaded through Resources is built again from its description; any other game
        /// object is copied with its children and components.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject go = original as GameObject;
            if (go == null)
            {
                throw new NotSupportedException("Instantiate of " + typeof(T).Name);
            }
            GameObject copy = go.description != null ? Prefabs.Build(go.description, false) : go.Copy();
            copy.name = go.name + "(Clone)";
            copy.AwakeHierarchy();
            return copy as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Newtonsoft.Json.Linq.JObject description;
        internal bool isAsset;
        private bool active = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        internal bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                AwakeHierarchy();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = AddWithoutAwake(type);
            component.TryAwake();
            return component;
        }

        internal Component AddWithoutAwake(Type type)
        {
            if (type == typeof(RectTransform))
            {
                // A RectTransform takes the place of the plain Transform.
                RectTransform rect = new RectTransform();
                rect.TakeOver(transform);
                components[0] = rect;
                transform = rect;
                rect.gameObject = this;
                return rect;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour)
            {
                EngineHost.behaviours.Add((MonoBehaviour)component);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !active)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        internal void AwakeHierarchy()
        {
            foreach (Component c in components.ToArray())
            {
                c.TryAwake();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.AwakeHierarchy();
            }
        }

        internal void DestroyHierarchy()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyHierarchy();
            }
            foreach (Component c in components)
            {
                if (c.awoken && c is MonoBehaviour)
                {
                    EngineHost.Call(c, "OnDestroy");
                }
                c.destroyed = true;
            }
            destroyed = true;
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            if (transform is RectTransform)
            {
                ((RectTransform)copy.AddWithoutAwake(typeof(RectTransform))).rect = ((RectTransform)transform).rect;
            }
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (!(c is Transform))
                {
                    Component clone = (Component)c.MemberwiseCopy();
                    clone.awoken = false;
                    clone.started = false;
                    // A copy gets events of its own, without the original's listeners, and lists of
                    // its own, as Unity copies what it serializes.
                    for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType)
                    {
                        foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType))
                            {
                                field.SetValue(clone, Activator.CreateInstance(field.FieldType));
                            }
                            else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) && field.GetValue(clone) != null)
                            {
                                field.SetValue(clone, Activator.CreateInstance(field.FieldType, field.GetValue(clone)));
                            }
                        }
                    }
                    copy.Attach(clone);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy().transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;
        private GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        internal object MemberwiseCopy()
        {
            return MemberwiseClone();
        }

        /// <summary>Awake runs once, when the object is first active.</summary>
        internal void TryAwake()
        {
            if (!awoken && owner.activeInHierarchy)
            {
                awoken = true;
                EngineHost.Call(this, "Awake");
            }
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartRoutine(this, routine);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return parentTransform; }
            internal set { parentTransform = value; }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        private Vector3 lossyScale
        {
            get
            {
                Vector3 s = parent == null ? new Vector3(1, 1, 1) : parent.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 s = lossyScale;
            return position + new Vector3(point.x * s.x, point.y * s.y, point.z * s.z);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 s = lossyScale;
            Vector3 d = point - position;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }

        /// <summary>The direct child of that name, or null.</summary>
        public Transform Find(string childName)
        {
            return children.Find(t => t.gameObject.name == childName);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            gameObject.AwakeHierarchy();
        }

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localScale = old.localScale;
            parent = old.parent;
            if (parent != null)
            {
                parent.children[parent.children.IndexOf(old)] = this;
            }
            foreach (Transform child in old.children)
            {
                child.parent = this;
                children.Add(child);
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Rect rect { get; internal set; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
        }
    }
}
