// Stand-in for the Unity engine's own part: the scene's objects and the frame loop (Start once per
// active component before its first Update, the click's OnMouseDown, Update, coroutines, and
// OnApplicationQuit). As in Unity, an exception thrown from a message is logged and the loop goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static List<Coroutine> waiting = new List<Coroutine>();
        internal static bool quitRequested;

        /// <summary>
        /// The objects in the scene, in the order they were made.
        /// </summary>
        public static IReadOnlyList<GameObject> Objects => objects.ToList();
        public static bool QuitRequested => quitRequested;

        internal static void Add(GameObject gameObject) => objects.Add(gameObject);
        internal static void Remove(GameObject gameObject) => objects.Remove(gameObject);

        /// <summary>
        /// Empties the scene, as loading another scene would.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            waiting.Clear();
            quitRequested = false;
            Input.mouseDown = false;
        }

        /// <summary>
        /// A left click at a world point, seen by the next frame.
        /// </summary>
        public static void Click(Vector3 worldPoint)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(worldPoint);
            Input.mouseDown = true;
        }

        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in ActiveBehaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            if (Input.mouseDown)
            {
                BoxCollider2D collider = Physics2D.ColliderAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                if (collider != null)
                {
                    foreach (MonoBehaviour behaviour in collider.gameObject.components.OfType<MonoBehaviour>().ToList())
                    {
                        Send(behaviour, "OnMouseDown");
                    }
                }
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours().Where(b => b.started))
            {
                Send(behaviour, "Update");
            }
            // Whatever a coroutine yields, it resumes after this frame's Updates.
            List<Coroutine> resumed = waiting;
            waiting = new List<Coroutine>();
            foreach (Coroutine coroutine in resumed)
            {
                Step(coroutine);
            }
            Input.mouseDown = false;
        }

        /// <summary>
        /// Sends OnApplicationQuit to every component, as Unity does before the player ends.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                Send(behaviour, "OnApplicationQuit");
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>
        /// Calls a message method with no arguments, whatever its access; false if there is none.
        /// </summary>
        internal static bool Send(Component component, string methodName)
        {
            MethodInfo method = null;
            for (Type type = component.GetType(); type != null && method == null; type = type.BaseType)
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        internal static void Step(Coroutine coroutine)
        {
            bool running;
            try
            {
                running = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            if (running)
            {
                waiting.Add(coroutine);
            }
        }
    }
}
