// Stand-in for Unity's ICanvasRaycastFilter: lets a UI element refuse a pointer at a given screen point.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
