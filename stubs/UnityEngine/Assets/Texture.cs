// Stand-in for Unity's Texture and TextureFormat: a size and the pixels, row-major from the bottom-left corner as in Unity.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        internal Color[] pixels;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        internal void Allocate(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            pixels = new Color[w * h];
        }
    }
}
