// Stand-in for Unity's 2D rendering: sprites by name, a sprite renderer's colour and material, an
// orthographic main camera and a screen-space canvas, with a plain mapping of world units to pixels.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A placeholder sprite: only its name is kept.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Material
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public Material material { get; set; } = new Material();

        internal override Component CloneFor(GameObject clone)
        {
            SpriteRenderer copy = (SpriteRenderer)base.CloneFor(clone);
            copy.material = new Material { color = material.color };
            return copy;
        }
    }

    /// <summary>
    /// An orthographic camera looking along +z: its position is the screen's centre, and one world
    /// unit is pixelsPerUnit pixels.
    /// </summary>
    public class Camera : Behaviour
    {
        public const float pixelsPerUnit = 100;
        public const float screenWidth = 1000;
        public const float screenHeight = 1000;

        public static Camera main => PlayerLoop.Objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(transform.position.x + (position.x - screenWidth / 2) / pixelsPerUnit,
                transform.position.y + (position.y - screenHeight / 2) / pixelsPerUnit, transform.position.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3((position.x - transform.position.x) * pixelsPerUnit + screenWidth / 2,
                (position.y - transform.position.y) * pixelsPerUnit + screenHeight / 2, position.z - transform.position.z);
        }
    }

    /// <summary>
    /// A screen-space overlay canvas; it needs no camera.
    /// </summary>
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>
        /// A point on the screen in the rectangle's own space, its origin at the rectangle's place
        /// measured from the screen's centre.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(screenPoint.x - Camera.screenWidth / 2 - rect.position.x, screenPoint.y - Camera.screenHeight / 2 - rect.position.y);
            return true;
        }
    }
}
