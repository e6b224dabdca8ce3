// Stand-in for the Unity engine: Camera, colliders, renderers, materials and sprites (state only, no drawing).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;

        public static Camera main
        {
            get { foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
        }

        /// <summary>
        /// This is a read-only screen ratio here, while Unity's Camera.aspect can also be set.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        float halfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); }

        Vector3 Local(Vector3 screen, float depth)
        {
            float h = halfHeight(depth);
            return new Vector3((screen.x / Screen.width * 2 - 1) * h * aspect, (screen.y / Screen.height * 2 - 1) * h, depth);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = halfHeight(p.z);
            return new Vector3((p.x / (h * aspect) + 1) / 2 * Screen.width, (p.y / h + 1) / 2 * Screen.height, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.TransformPoint(Local(position, position.z)); }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = transform.position + transform.rotation * Local(position, nearClipPlane);
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            // Rotation is ignored here, unlike Unity, whose bounds enclose the rotated box along
            // the world axes.
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(size.x * s.x, size.y * s.y, size.z * s.z)); }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale = Vector2.one;
    }

    public sealed class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        public Material material { get { return m_Material ?? (m_Material = new Material { name = name }); } set { m_Material = value; } }
        /// <summary>
        /// This is the same object as material here, while Unity's material getter returns a
        /// per-renderer copy of the shared one.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        public readonly List<Vector3> positions = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            while (positions.Count <= index) positions.Add(Vector3.zero);
            positions[index] = position;
        }
    }
}
