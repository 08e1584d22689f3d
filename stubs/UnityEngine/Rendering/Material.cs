// Stands in for Unity's Material, Shader, Texture, Texture2D and Sprite: they hold the values set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Shaders are engine assets: Find hands back a shader that only carries the name asked for.
        public static Shader Find(string name) { return new Shader { name = name }; }

        /// <summary>
        /// Does nothing here, unlike Unity, which turns off the named global shader keyword for all
        /// shaders.
        /// </summary>
        public static void DisableKeyword(string keyword) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        readonly Shader m_shader;

        public Material(Shader shader) { m_shader = shader; }

        public Material(Material source)
        {
            m_shader = source.m_shader;
            name = source.name;
            foreach (var p in source.m_textures) m_textures[p.Key] = p.Value;
            foreach (var p in source.m_floats) m_floats[p.Key] = p.Value;
            foreach (var p in source.m_colors) m_colors[p.Key] = p.Value;
            foreach (var p in source.m_offsets) m_offsets[p.Key] = p.Value;
            foreach (var p in source.m_scales) m_scales[p.Key] = p.Value;
        }

        public Texture mainTexture { get { m_textures.TryGetValue("_MainTex", out Texture texture); return texture; } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
        public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
        public Color GetColor(string propertyName) { m_colors.TryGetValue(propertyName, out Color color); return color; }
        public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Texture2D associatedAlphaSplitTexture { get; private set; }
        public Rect rect { get; private set; }
        // In pixels from the rect's corner, as Create's normalized pivot scaled by the rect's size.
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }
}
