// Stands in for Unity's UI graphics (Graphic, MaskableGraphic, Text, Image) and mesh effects (Shadow, Outline): they hold the values set on them and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_defaultMaterial;
        Material m_material;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The material set on the graphic, or a blank default one shared by all graphics.
        public virtual Material material
        {
            get { return m_material ?? (s_defaultMaterial ?? (s_defaultMaterial = new Material((Shader)null) { name = "Default UI Material" })); }
            set { m_material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
