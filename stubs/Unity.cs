// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI,
// UnityEngine.SceneManagement) and TextMeshPro (TMPro): plain GameObjects and components with no rendering, written from
// the calls of this project's scripts. Textures hold real pixels, decoded and encoded by StbImageSharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones original's GameObject; references to its parts point at the clone's own parts.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.Clone(map);
            foreach (Component component in map.Values.OfType<Component>())
            {
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.GetValue(component) is Object value && map.TryGetValue(value, out Object copy))
                    {
                        field.SetValue(component, copy);
                    }
                }
            }
            // With a null parent, the clone is never woken here, while Unity's Instantiate runs
            // Awake and OnEnable on an active clone at once.
            clone.transform.SetParent(parent);
            return (T)map[original];
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// Only detaches a GameObject, which keeps its components, and leaves a Component
        /// untouched. Unity removes either one at the end of the frame and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.transform.SetParent(null);
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            // Deactivating calls nothing here, while Unity calls OnDisable on each enabled script
            // that leaves the active hierarchy.
            if (!wasActive && activeInHierarchy)
            {
                ForEachActive(behaviour => behaviour.Wake());
            }
        }

        public void BroadcastMessage(string methodName)
        {
            ForEachActive(behaviour => behaviour.Call(methodName));
        }

        internal void ForEachActive(Action<MonoBehaviour> action)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                action(behaviour);
            }
            foreach (Transform child in transform.ToArray())
            {
                if (child.gameObject.active)
                {
                    child.gameObject.ForEachActive(action);
                }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                behaviour.Wake();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { active = active };
            map[this] = clone;
            map[transform] = clone.transform;
            foreach (Component component in components.Skip(1))
            {
                Object copy = component.Copy();
                if (copy is MonoBehaviour behaviour)
                {
                    behaviour.awoken = false;
                }
                map[component] = copy;
                clone.components.Add((Component)copy);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(map).transform.SetParent(clone.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable<Transform>
    {
        public Transform parent;
        private readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// An object that joins an active parent wakes, as an instantiated one does in Unity.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            bool wasActive = parent != null && gameObject.activeInHierarchy;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (!wasActive && newParent != null && gameObject.activeInHierarchy)
            {
                gameObject.ForEachActive(behaviour => behaviour.Wake());
            }
        }

        public IEnumerator<Transform> GetEnumerator() => children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;

        /// <summary>
        /// Awake once, then OnEnable.
        /// </summary>
        internal void Wake()
        {
            // Start is never called in this stub, whereas Unity calls it before a script's first
            // Update.
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        internal void Call(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public enum KeyCode
    {
        Tab,
        Return,
        Space
    }

    /// <summary>
    /// The key tapped in the current frame: down and up within it.
    /// </summary>
    public static class Input
    {
        public static KeyCode? tapped;

        public static bool GetKeyDown(KeyCode key) => tapped == key;
        public static bool GetKeyUp(KeyCode key) => tapped == key;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer;
    }

    public struct Vector2
    {
        public static readonly Vector2 zero;
    }

    public record struct Rect(float x, float y, float width, float height);

    public enum TextureFormat
    {
        RGBA32
    }

    /// <summary>
    /// Real pixels: RGBA bytes, row after row.
    /// </summary>
    public class Texture2D : Object
    {
        public int width, height;
        internal byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        /// <summary>
        /// False on bytes that are no image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                pixels = image.Data;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] EncodeToJPG(int quality)
        {
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            Texture2D active = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                Array.Copy(active.pixels, (((int)source.y + y) * active.width + (int)source.x) * 4,
                    pixels, ((destY + y) * width + destX) * 4, (int)source.width * 4);
            }
        }

        /// <summary>
        /// Empty, unlike Unity, which uploads the pixels to the GPU; here other code reads the
        /// pixel array directly.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture2D
    {
        public static RenderTexture active;

        private RenderTexture(int width, int height) : base(width, height)
        {
        }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Scales source onto dest, nearest pixel.
        /// </summary>
        public static void Blit(Texture2D source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    int from = (y * source.height / dest.height * source.width + x * source.width / dest.width) * 4;
                    Array.Copy(source.pixels, from, dest.pixels, (y * dest.width + x) * 4, 4);
                }
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Keeps only the texture: rect and pivot are ignored, while a Unity sprite shows just
            // the rect's part of the texture.
            return new Sprite { texture = texture };
        }
    }
}

namespace UnityEngine.SceneManagement
{
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    /// <summary>
    /// onClick: the method named on target, with its argument.
    /// </summary>
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public Object target;
        public string method, argument;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
        public static TMP_InputField focused;

        public void Select()
        {
            focused = this;
        }
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
        public List<OptionData> options = new List<OptionData>();

        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }
    }
}
