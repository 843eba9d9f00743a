// Stand-in for Unity's mouse input and 2D physics: a click at a world point sets the mouse for one
// frame, and a ray finds the nearest box collider (lowest z, as the camera looks along +z).
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        internal static bool mouseDown;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    /// <summary>
    /// One unit square around its object's position.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        internal bool Contains(Vector2 point)
        {
            Vector3 center = transform.position;
            return System.Math.Abs(point.x - center.x) <= 0.5f && System.Math.Abs(point.y - center.y) <= 0.5f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// With a zero direction this is a point test: the nearest active collider under the point.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D { collider = ColliderAt(origin) };
        }

        internal static BoxCollider2D ColliderAt(Vector2 point)
        {
            return PlayerLoop.Objects.Where(o => o.activeInHierarchy)
                .Select(o => o.GetComponent<BoxCollider2D>())
                .Where(c => c != null && c.Contains(point))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
        }
    }
}
