// Stand-in for Unity's Renderer, SpriteRenderer, MeshRenderer and TextMesh: they keep what they would draw; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_Material;
        // The instance id of the renderer that owns m_Material: a copy made by Instantiate owns nothing yet.
        private int m_MaterialOwner;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // As in Unity, the first read gives this renderer its own copy of the material.
        public Material material
        {
            get
            {
                if (m_MaterialOwner != GetInstanceID())
                {
                    Material source = m_Material;
                    m_Material = source != null ? new Material(source) : new Material(Shader.Find("Sprites/Default"));
                    m_Material.name = (source != null ? source.name : "Sprites-Default") + " (Instance)";
                    m_MaterialOwner = GetInstanceID();
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_MaterialOwner = GetInstanceID();
            }
        }

        // The material as it is, without making this renderer its own copy.
        public Material sharedMaterial
        {
            get { return m_Material; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Color m_Color = Color.white;

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }
}
