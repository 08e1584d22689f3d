// Stands in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, TrailRenderer) and meshes (Mesh, MeshFilter): they hold the values set on them and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        static Material s_default;
        Material m_sharedMaterial;
        bool m_ownMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // The material as shared with other renderers (a blank default one until one is set).
        public Material sharedMaterial
        {
            get { return m_sharedMaterial ?? (s_default ?? (s_default = new Material((Shader)null) { name = "Default-Material" })); }
            set { m_sharedMaterial = value; m_ownMaterial = false; }
        }

        // This renderer's own material: the first read copies the shared one.
        public Material material
        {
            get
            {
                if (!m_ownMaterial) { m_sharedMaterial = new Material(sharedMaterial); m_ownMaterial = true; }
                return m_sharedMaterial;
            }
            set { m_sharedMaterial = value; m_ownMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
