using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Drags a UI element with the pointer. The target follows the pointer's world movement since the
/// drag began; the axis locks, the distance limit (from the origin stored by SetOriginPos) and the
/// area limit (the screen) are applied in the target's parent space, before OnDragAction runs.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public delegate bool DragValidCheck(PointerEventData eventData);

    public event DragValidCheck DragValidCheckEvent;
    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenOverAction;

    /// <summary>
    /// The element that moves; its own RectTransform unless set.
    /// </summary>
    public RectTransform dragTarget;
    /// <summary>
    /// The working point of the tool (a brush tip, a needle tip), if it is not the target itself.
    /// </summary>
    public Transform triggerPos;

    public bool canDrag = true;
    /// <summary>
    /// On release the target tweens back to where the drag began, then OnTweenOverAction is raised;
    /// no new drag starts until it is back.
    /// </summary>
    public bool releaseAutoBack = true;
    public bool needAreaRestrict;
    public bool needDistanceRestrict;
    public float dragDistance;

    public bool IsHorizontalOnly { get; set; }
    public bool IsVerticalOnly { get; set; }
    public bool HasReachedMax { get; private set; }
    public bool isDragging { get; private set; }

    public Vector3 dragTargetWorldPos
    {
        get { return dragTarget.position; }
        set { dragTarget.position = value; }
    }

    private const float BACK_TIME = 0.3f;
    private bool _isBacking;
    private Vector3 _origin;
    private Vector3 _beginLocalPos;
    private Vector3 _beginWorldPos;
    private Vector3 _beginPointerWorld;

    private void Awake()
    {
        if (dragTarget == null)
        {
            dragTarget = transform as RectTransform;
        }
        _origin = dragTarget.localPosition;
    }

    /// <summary>
    /// Stores the target's current place as the origin of the distance limit and re-arms it.
    /// </summary>
    public void SetOriginPos()
    {
        _origin = dragTarget.localPosition;
        HasReachedMax = false;
    }

    /// <summary>
    /// Distance of the target from the origin, in its parent's units (UI pixels under a canvas).
    /// </summary>
    public float GetDistenceFromOrigin()
    {
        return Vector2.Distance(dragTarget.localPosition, _origin);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!canDrag || isDragging || _isBacking)
        {
            return;
        }
        if (DragValidCheckEvent != null)
        {
            foreach (DragValidCheck check in DragValidCheckEvent.GetInvocationList())
            {
                if (!check(eventData))
                {
                    return;
                }
            }
        }
        isDragging = true;
        _beginLocalPos = dragTarget.localPosition;
        _beginWorldPos = dragTarget.position;
        // From the press point, so the move that started the drag is not lost.
        _beginPointerWorld = Camera.main.ScreenToWorldPoint(eventData.pressPosition);
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging || !canDrag)
        {
            return;
        }
        Vector3 pos = _beginWorldPos + (Camera.main.ScreenToWorldPoint(eventData.position) - _beginPointerWorld);
        pos.z = _beginWorldPos.z;
        dragTarget.position = pos;

        Vector3 local = dragTarget.localPosition;
        if (IsHorizontalOnly)
        {
            local.y = _beginLocalPos.y;
        }
        if (IsVerticalOnly)
        {
            local.x = _beginLocalPos.x;
        }
        bool reached = false;
        if (needDistanceRestrict)
        {
            float dis = Vector2.Distance(local, _origin);
            if (dis >= dragDistance)
            {
                // Pulled back onto the circle of radius dragDistance around the origin.
                float k = dragDistance / dis;
                local.x = _origin.x + (local.x - _origin.x) * k;
                local.y = _origin.y + (local.y - _origin.y) * k;
                reached = true;
            }
        }
        local.z = _beginLocalPos.z;
        dragTarget.localPosition = local;

        if (needAreaRestrict)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(dragTarget.position);
            Vector3 clamped = new Vector3(Mathf.Clamp(screen.x, 0, Screen.width), Mathf.Clamp(screen.y, 0, Screen.height), screen.z);
            if (clamped.x != screen.x || clamped.y != screen.y)
            {
                Vector3 world = Camera.main.ScreenToWorldPoint(clamped);
                world.z = dragTarget.position.z;
                dragTarget.position = world;
            }
        }

        // Raised once per origin, before this move's OnDragAction, which then sees HasReachedMax.
        if (reached && !HasReachedMax)
        {
            HasReachedMax = true;
            EventManager.TriggerEvent(Events.ViewEvents.ReachMaxPos);
        }
        if (OnDragAction != null)
        {
            OnDragAction(this, eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }
        isDragging = false;
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
        if (releaseAutoBack)
        {
            _isBacking = true;
            dragTarget.DOLocalMove(_beginLocalPos, BACK_TIME).OnComplete(() => {
                _isBacking = false;
                if (OnTweenOverAction != null)
                {
                    OnTweenOverAction(this);
                }
            });
        }
    }
}
