// Stand-in for Unity's Canvas, VerticalLayoutGroup and AspectRatioFitter: they keep the values the scripts set and read; no layout is computed.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : MonoBehaviour
    {
        private float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        private float m_AspectRatio = 1f;

        public float aspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = value; }
        }
    }
}
