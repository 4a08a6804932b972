using UnityEngine.EventSystems;

public class InputUtil
{
    /// <summary>
    /// True while the pointer (mouse or first touch) is over a UI element.
    /// </summary>
    public static bool CheckMouseOnUI()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }
}
