using System;
using UnityEngine;

/// <summary>
/// Drags a sprite with a 2D collider in world space. A press whose topmost draggable collider is
/// this object's starts the drag; the sprite then follows the pointer, at its z plus dragOffsetZ,
/// until release.
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    /// <summary>
    /// The sprite being dragged, or null.
    /// </summary>
    public static Transform DraggingTransform { get; private set; }

    public float dragOffsetZ;
    /// <summary>
    /// When set, no drag starts while the pointer is over UI.
    /// </summary>
    public bool dragCheckUGUI;
    /// <summary>
    /// Cleared to stop the sprite following the current touch (a pinch does); a new press re-arms it.
    /// </summary>
    public bool canDrag = true;

    public event Action<SpriteDrag> OnBeginDragAction;
    public event Action<SpriteDrag> OnEndDragAction;

    private bool _dragging;
    private Vector3 _offset;
    private float _z;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && !_dragging && DraggingTransform == null)
        {
            if (dragCheckUGUI && InputUtil.CheckMouseOnUI())
            {
                return;
            }
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (TopmostDraggable(point) != this)
            {
                return;
            }
            _dragging = true;
            canDrag = true;
            DraggingTransform = transform;
            if (OnBeginDragAction != null)
            {
                OnBeginDragAction(this);
            }
            _z = transform.position.z;
            _offset = transform.position - point;
        }
        else if (_dragging && Input.GetMouseButtonUp(0))
        {
            StopDrag();
            Vector3 pos = transform.position;
            pos.z = _z;
            transform.position = pos;
            if (OnEndDragAction != null)
            {
                OnEndDragAction(this);
            }
        }
        else if (_dragging && canDrag)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) + _offset;
            pos.z = _z + dragOffsetZ;
            transform.position = pos;
        }
    }

    private static SpriteDrag TopmostDraggable(Vector3 point)
    {
        foreach (Collider2D col in Physics2D.OverlapPointAll(point))
        {
            SpriteDrag drag = col.GetComponent<SpriteDrag>();
            if (drag != null && drag.enabled)
            {
                return drag;
            }
        }
        return null;
    }

    private void StopDrag()
    {
        _dragging = false;
        if (DraggingTransform == transform)
        {
            DraggingTransform = null;
        }
    }

    // Disabled or destroyed mid-drag: the drag just stops.
    private void OnDisable()
    {
        if (_dragging)
        {
            StopDrag();
        }
    }
}
