using UnityEngine;

/// <summary>
/// Sprite-tap input of the world scenes. A tap (a press not over UI, released within TAP_DISTANCE
/// pixels of where it began, with one finger) sends, by name (SendMessage), OnClick(TouchEvent)
/// with the GameObject of the topmost Collider2D under the press, or OnClickNone(TouchEvent) when
/// there is none, to every GameObject in receivers. The scene sets receivers to the objects holding
/// its handlers (scene and UI managers); left empty, the message goes to this GameObject.
/// </summary>
public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pointerOnObject;
    }

    private const float TAP_DISTANCE = 10f;

    public GameObject[] receivers;

    private bool _pressed;
    private bool _moved;
    private Vector3 _pressPos;

    private void Update()
    {
        Vector3 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            _pressed = !InputUtil.CheckMouseOnUI();
            _moved = false;
            _pressPos = pos;
        }
        if (!_pressed)
        {
            return;
        }
        if (Input.touchCount > 1 || Vector2.Distance(pos, _pressPos) > TAP_DISTANCE)
        {
            _moved = true;
        }
        if (Input.GetMouseButtonUp(0))
        {
            _pressed = false;
            if (!_moved)
            {
                Send();
            }
        }
    }

    private void Send()
    {
        Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(_pressPos));
        TouchEvent evt = new TouchEvent();
        string method = "OnClickNone";
        if (cols.Length > 0)
        {
            evt.pointerOnObject = cols[0].gameObject;
            method = "OnClick";
        }
        GameObject[] targets = receivers != null && receivers.Length > 0 ? receivers : new GameObject[] { gameObject };
        foreach (GameObject go in targets)
        {
            go.SendMessage(method, evt);
        }
    }
}
