// Stand-in for Unity's Sprite: a rectangle of a texture with a pivot and a pixels-per-unit scale.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        internal float m_PixelsPerUnit;

        private Sprite()
        {
        }

        // pivot is normalized (0..1 of the rect), as Sprite.Create takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        // Local bounds in world units around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
