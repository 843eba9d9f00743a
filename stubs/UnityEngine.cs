// Stand-in for Unity's UnityEngine core (objects, components, transforms, maths, logging,
// Application): only the members the game's scripts call, written from those calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies the object with a copy of each component, named "name(Clone)". A template that
        /// stands in for a prefab is kept inactive; its clone is active, as a prefab's would be.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unlike Unity, this ignores the rotation, copies no child objects, and gives the
            // clone the original's parent rather than placing it at the scene root.
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.transform.parent = original.transform.parent;
            foreach (Component component in original.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = component.CloneFor(clone);
                clone.components.Add(copy);
            }
            clone.transform.position = position;
            return clone;
        }

        /// <summary>
        /// Takes a GameObject (or a component's object) out of the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unlike Unity, destroying a component here removes its whole GameObject. Removal also
            // happens at once instead of at the end of the frame, and the destroyed object does
            // not compare equal to null afterwards.
            GameObject gameObject = obj is Component component ? component.gameObject : obj as GameObject;
            if (gameObject != null)
            {
                PlayerLoop.Remove(gameObject);
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            PlayerLoop.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Unlike Unity, this sends no OnEnable or OnDisable to the object's components.
            active = value;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            if (component is Transform newTransform)
            {
                newTransform.parent = transform.parent;
                newTransform.position = transform.position;
                components.Remove(transform);
                transform = newTransform;
            }
            components.Add(component);
            return component;
        }

        /// <summary>
        /// The first object in the scene with that name that is active in the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            // Unlike Unity, a name holding "/" is not read as a path through the hierarchy.
            return PlayerLoop.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>
        /// Calls the method of that name, with no argument, on every component of this object.
        /// </summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (Component component in components.ToList())
            {
                received |= PlayerLoop.Send(component, methodName);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component CloneFor(GameObject clone)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = clone;
            return copy;
        }
    }

    public class Behaviour : Component
    {
    }

    public class Coroutine
    {
        internal IEnumerator routine;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            PlayerLoop.Step(coroutine);
            return coroutine;
        }

        internal override Component CloneFor(GameObject clone)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneFor(clone);
            copy.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        private Vector3 localPositionValue;
        /// <summary>
        /// Unlike Unity's parent setter, this keeps the local position, so the world position moves
        /// with the new parent.
        /// </summary>
        public Transform parent { get; set; }

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Vector3 position
        {
            // Parent rotation and scale are ignored here; Unity applies both.
            get => parent == null ? localPositionValue : parent.position + localPositionValue;
            set => localPositionValue = parent == null ? value : value - parent.position;
        }

        internal override Component CloneFor(GameObject clone)
        {
            return new Transform { gameObject = clone, parent = parent, localPositionValue = localPositionValue };
        }
    }

    public class RectTransform : Transform
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Writes to Player.log in the working folder, as the player's log; errors also go to
    /// standard error.
    /// </summary>
    public static class Debug
    {
        private static readonly object logLock = new object();
        public static string logPath = Path.GetFullPath("Player.log");

        public static void Log(object message)
        {
            Write(message, false);
        }

        public static void LogError(object message)
        {
            Write(message, true);
        }

        private static void Write(object message, bool error)
        {
            lock (logLock)
            {
                File.AppendAllText(logPath, (error ? "Error: " : "") + message + Environment.NewLine);
                if (error)
                {
                    Console.Error.WriteLine(message);
                }
            }
        }
    }

    public static class Application
    {
        /// <summary>
        /// The project's src/Assets folder, as the editor's dataPath is the project's Assets folder.
        /// </summary>
        public static string dataPath => FindAssets(AppContext.BaseDirectory) ?? FindAssets(Directory.GetCurrentDirectory());

        private static string FindAssets(string folder)
        {
            for (DirectoryInfo dir = new DirectoryInfo(folder); dir != null; dir = dir.Parent)
            {
                string assets = Path.Combine(dir.FullName, "src", "Assets");
                if (Directory.Exists(assets))
                {
                    return assets;
                }
            }
            return null;
        }

        /// <summary>
        /// Asks the host to end after this frame; OnApplicationQuit is sent first.
        /// </summary>
        public static void Quit()
        {
            PlayerLoop.quitRequested = true;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// The upper bound is excluded, as in Unity's int overload.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class LayerMask
    {
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layers, layerName);
        }
    }
}
