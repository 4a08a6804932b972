// Stand-in for Unity's UnityEngine.Rendering.BlendMode (the factors the scripts pass, Unity's numbers).
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}
