// Stand-in for Unity's Material and Shader: a shader name and property values by name; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        // One shader per name; every name is "included in the build".
        public static Shader Find(string name)
        {
            Shader shader;
            // Unity returns null for a shader name it cannot find, but this stub creates and keeps
            // a Shader for any name on the first request and hands back that same instance
            // afterwards.
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            m_Colors.TryGetValue(name, out value);
            return value;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            m_Floats.TryGetValue(name, out value);
            return value;
        }

        // Unity keeps ints as floats: SetInt and SetFloat write the same property.
        public void SetInt(string name, int value)
        {
            m_Floats[name] = value;
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }
    }
}
