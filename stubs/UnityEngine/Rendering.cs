// Stand-in for the Unity engine (UnityEngine.dll): renderers, art, animators and the camera.
// Nothing is drawn; art is a blank placeholder that exists and shows nothing. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class Sprite : Object
    {
    }

    /// <summary>A text or data file under Resources; its text is the file's content.</summary>
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader == null ? null : shader.name;
        }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    /// <summary>Keeps the parameters and the state it was told; its clips are blank, so a state
    /// lasts no time.</summary>
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal readonly List<string> triggers = new List<string>();
        internal string state;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }
    }

    /// <summary>The screen maps onto the world at PIXELS_PER_UNIT, from the camera's position.</summary>
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        public Camera()
        {
            cameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.Find(c => c.gameObject.activeInHierarchy);
            }
        }

        public const float PIXELS_PER_UNIT = 100f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            return new Vector3(position.x / PIXELS_PER_UNIT + camera.x, position.y / PIXELS_PER_UNIT + camera.y, position.z);
        }
    }
}
