/*
 * A draggable UI tool that works with a UGUIDrag component on the same object. Start caches the
 * tool image's starting position, scale, rotation and sprite, then subscribes to the drag
 * callbacks. On drag begin it swaps the sprite, fades the bottom image out and plays sounds; each
 * drag step clamps the target and may mirror the image; after the return tween the original look
 * is restored. m_isDragTool is shared by the drag handlers and IsRaycastLocationValid. The jump,
 * rotate and reset animations rely on the values cached in Start, so they should run only after
 * it.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class BaseTool : MonoBehaviour, IPointerClickHandler,IDragHandler,IEndDragHandler,IBeginDragHandler,ICanvasRaycastFilter
{
	public static BaseTool currentTool;

    public bool keepStatus;

	[Header("Unlock Settting")]
	public string id;
    public string groupId;
    public Vector2 lockImgPos;
    public float lockImgScale = 1f;

	[Header("Images")]
	public Image tool_default_Image;
	public Image tool_bottom_img;
	public Sprite tool_used_sprite;

	[Header("Anim")]
	public float jumpHeight = 25f;
    public float rotateAngle = 15f;

	[Header("Edge Flip")]
	public bool canEdgeFlip;
	/// <summary>
	/// Pixels, since FlipTool compares it with Input.mousePosition.x.
	/// </summary>
	public float edgeDistance = 20f;

    [Header("Drag Zone Restrict")]
    public bool restrict;
    /// <summary>
    /// World units, compared with UGUIDrag.dragTargetWorldPos; these defaults give x from -3.84 to
    /// 3.84 and y from -3 to 5.
    /// </summary>
    public Rect dragZone = new Rect(-3.84f, -3f, 7.68f, 8f);

    [Header("Sound AudioClip")]
	public AudioClip clickToolSound;
	public AudioClip startDragSound;
	public AudioClip dragingToolSound;
	public AudioClip endDragSound;

    public string clickToolSoundPath;
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string endDragSoundPath;

    [Header("Call Functions")]
	[SerializeField]
	protected UnityEvent m_OnToolStart = new UnityEvent();
	public UnityEvent onToolStart { get { return m_OnToolStart; } }
	[SerializeField]
	protected UnityEvent m_OnToolEnd = new UnityEvent();
	public UnityEvent onToolEnd { get { return m_OnToolEnd; } }
	[SerializeField]
	protected UnityEvent m_OnToolClick = new UnityEvent();
	public UnityEvent onToolClick { get { return m_OnToolClick; } }

	/// <summary>
	/// Original sprite, restored by OnDragToolTweenOver after a drag swaps in tool_used_sprite.
	/// </summary>
	protected Sprite m_tool_default_sprite;
	protected UGUIDrag m_drag;
	/// <summary>
	/// These three stay at zero if tool_default_Image is unset, and ResetAnim and the animations
	/// would then tween toward zero.
	/// </summary>
	protected Vector3 m_cacheToolScale;
    protected Vector3 m_cacheDefaultPos;
    protected Vector3 m_cacheDefaultRotate;
    protected string m_dragingToolSoundId;

    protected Image m_lockImg;
    public Image lockImg
    {
        get{ return m_lockImg;}
        set{ m_lockImg = value;}
    }

    /// <summary>
    /// While true, IsRaycastLocationValid returns false, so pointer raycasts pass through this
    /// tool.
    /// </summary>
    protected bool m_isDragTool;
    /// <summary>
    /// Set by OnBeginDrag and cleared by OnEndDrag or SetDragEnable(false); OnDrag does nothing
    /// while it is false.
    /// </summary>
    protected bool m_isDown;

	protected virtual void Start ()
	{
		if (string.IsNullOrEmpty (id)) {
			id = "tool_" + gameObject.name;
		}
		if (tool_default_Image) {
            m_cacheDefaultPos = tool_default_Image.rectTransform.anchoredPosition;
			m_cacheToolScale = tool_default_Image.transform.localScale;
            m_cacheDefaultRotate = tool_default_Image.transform.localEulerAngles;
			m_tool_default_sprite = tool_default_Image.sprite;
		}

		// Without a UGUIDrag, none of the drag callbacks below are ever invoked, and PlayJumpAnim
		// would dereference a null m_drag.
		m_drag = GetComponent<UGUIDrag> ();
		if (m_drag) {
			m_drag.DragValidCheckEvent += DragValidCheck;
			m_drag.OnBeginDragAction += OnDragToolBegin;
			m_drag.OnEndDragAction += OnDragToolEnd;
			m_drag.OnDragAction += OnDragTool;
			m_drag.OnTweenOverAction += OnDragToolTweenOver;
		}
	}

	protected bool DragValidCheck(PointerEventData eventData)
	{
		return true;
	}

    public virtual void ResetStatus()
    {

    }

    public virtual void InitStatus()
    {
        
    }

	protected virtual void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		if (tool_used_sprite) {
			tool_default_Image.sprite = tool_used_sprite;
			tool_default_Image.SetNativeSize ();
		}
		if (tool_bottom_img) {
			tool_bottom_img.DOFade (0f, 0.5f);
		}

		m_isDragTool = true;
		if (startDragSound) {
			SoundManager.PlayOneShot (startDragSound);
		}
			if (dragingToolSound) {
				SoundManager.PlayContinuous (dragingToolSound);
            }
    }

	/// <summary>
	/// The clamp runs before the flip, so every drag step moves the tool only inside dragZone.
	/// </summary>
	protected virtual void OnDragTool (UGUIDrag drag, PointerEventData eventData)
	{
        DragZoneRestrict();
        FlipTool ();
	}

    /// <summary>
    /// 拖拽拦截
    /// </summary>
    protected virtual void DragZoneRestrict()
    {
        // Each axis is clamped on its own; with the default zone, a target of (5, -4) becomes
        // (3.84, -3).
        if (restrict && m_drag)
        {
            Vector3 pos = m_drag.dragTargetWorldPos;
            if (pos.x < dragZone.xMin)
            {
                pos.x = dragZone.xMin;
            }
            else if (pos.x > dragZone.xMax)
            {
                pos.x = dragZone.xMax;
            }
            if (pos.y < dragZone.yMin)
            {
                pos.y = dragZone.yMin;
            }
            else if (pos.y > dragZone.yMax)
            {
                pos.y = dragZone.yMax;
            }
            m_drag.dragTargetWorldPos = pos;
        }
    }

    protected virtual void FlipTool()
	{
		if (canEdgeFlip) {
			// With a 1080-pixel-wide screen and edgeDistance 20, x below 20 mirrors the image and
			// x above 1060 restores it; between the two the scale is left unchanged, so a flip
			// lasts until the opposite edge is reached.
			if (Input.mousePosition.x < edgeDistance) {
				tool_default_Image.transform.localScale = new Vector3 (-m_cacheToolScale.x, m_cacheToolScale.y, m_cacheToolScale.z);
			}else if (Input.mousePosition.x > Screen.width - edgeDistance) {
				tool_default_Image.transform.localScale = m_cacheToolScale;
			}
		}
	}

	protected virtual void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		m_isDragTool = true;
			if (dragingToolSound) {
            // The looping drag sound is stopped through the event system, keyed by the clip's
            // name.
            EventManager.TriggerEvent<string>(Events.SoundEvents.StopContinuousSound, dragingToolSound.name);
            }
		if (endDragSound) {
			SoundManager.PlayOneShot (endDragSound);
		}
		// The id is cleared after stopping, so a later drag end does not stop that sound a second
		// time.
		if (!string.IsNullOrEmpty (m_dragingToolSoundId)) {
			SoundManager.StopMusicByGUID (m_dragingToolSoundId);
			m_dragingToolSoundId = null;
		}
    }

	/// <summary>
	/// Runs once UGUIDrag finishes its tween; resetting m_isDragTool here is what lets the tool
	/// receive raycasts again.
	/// </summary>
	protected virtual void OnDragToolTweenOver (UGUIDrag drag)
	{
        if (tool_used_sprite)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
            tool_default_Image.SetNativeSize();
        }
        if (tool_bottom_img)
        {
            tool_bottom_img.DOFade(1f, 0.5f);
        }
        m_isDragTool = false;
	}

	public virtual void OnPointerClick (PointerEventData eventData)
	{
		
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!m_isDown)
            return;
        m_isDragTool = false;
        if (!m_drag)
            return;
        //伪垂直
        float Jiaodu = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * (180.0f / Mathf.PI);
        // Upward movement with an angle between 30 and 150 degrees returns early, leaving
        // m_isDragTool false; any other movement copies m_drag.isDragging.
        if (eventData.delta.y > 0 && Jiaodu > 30 && Jiaodu < 150)
        {
            return;
        }
        m_isDragTool = m_drag.isDragging;
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (m_isDown)
            return;
        m_isDown = true;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        m_isDown = false;
    }

    protected virtual void OnClickTool()
	{
		m_OnToolClick.Invoke ();
	}

	/// <summary>
	/// Turns off dragging and this component for the four 0.1 s steps; with jumpHeight 25 the image
	/// goes to +25, 0, +12.5, 0 relative to the cached y.
	/// </summary>
	public virtual void PlayJumpAnim ()
	{
		m_drag.enabled = false;
		this.enabled = false;

		Sequence seq = DOTween.Sequence ();
		// Uses the cached start y rather than the current one, so the tool always lands at its
		// starting height.
		float posY = m_cacheDefaultPos.y;

		seq.Append (tool_default_Image.rectTransform.DOAnchorPosY (posY + jumpHeight, 0.1f));
		seq.Append (tool_default_Image.rectTransform.DOAnchorPosY (posY, 0.1f));
		seq.Append (tool_default_Image.rectTransform.DOAnchorPosY (posY + jumpHeight / 2f, 0.1f));
		seq.Append (tool_default_Image.rectTransform.DOAnchorPosY (posY, 0.1f));
		seq.OnComplete (delegate() {
			m_drag.enabled = true;
			this.enabled = true;
		});

		seq.Play ();

		if (tool_bottom_img) {
			Sequence seq2 = DOTween.Sequence ();
            // The bottom image moves downward from its current local y, the opposite way from the
            // tool.
            posY = tool_bottom_img.rectTransform.localPosition.y;

            seq2.Append(tool_bottom_img.rectTransform.DOLocalMoveY(posY - jumpHeight, 0.1f));
            seq2.Append(tool_bottom_img.rectTransform.DOLocalMoveY(posY, 0.1f));
            seq2.Append(tool_bottom_img.rectTransform.DOLocalMoveY(posY - jumpHeight / 2f, 0.1f));
            seq2.Append(tool_bottom_img.rectTransform.DOLocalMoveY(posY, 0.1f));
            seq2.Play();
		}
	}

    public virtual void PlayRotateAnim ()
	{
		tool_default_Image.rectTransform.DOKill ();

        tool_default_Image.rectTransform.DOAnchorPosY(m_cacheDefaultPos.y + jumpHeight, 0.25f);
        // After reaching +rotateAngle it swings to -rotateAngle and back without end (loops -1,
        // yoyo), until ResetAnim or another call kills the tweens.
        tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, rotateAngle), 0.25f).OnComplete(delegate() 
        {
            tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, -rotateAngle), 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		});

		if (tool_bottom_img) {
			tool_bottom_img.DOKill ();

			tool_bottom_img.DOFade (0f, 0.5f);
		}
	}


	public virtual void ResetAnim ()
	{
		// Killing first stops the endless swing from PlayRotateAnim before the image tweens back
		// to the cached values.
		tool_default_Image.rectTransform.DOKill ();

		tool_default_Image.rectTransform.DOAnchorPos (m_cacheDefaultPos, 0.5f);
		tool_default_Image.rectTransform.DOLocalRotate (m_cacheDefaultRotate, 0.25f);
        tool_default_Image.rectTransform.DOScale (m_cacheToolScale, 0.5f);
	
		if (tool_bottom_img) {
			tool_bottom_img.DOKill ();
			tool_bottom_img.DOFade (1f, 0.5f);
		}
	}

	public virtual void SetTouchEnable (bool value)
	{
		// Needs a Graphic on this same GameObject.
		GetComponent<Graphic> ().raycastTarget = value;
	}

	public bool GetTouchEnable ()
	{
		return GetComponent<Graphic> ().raycastTarget;
	}

	public virtual void SetDragEnable (bool value)
	{
		if (value == false) {
			if (m_drag) {
				m_drag.canDrag = false;
			}
			// Clearing m_isDown makes OnDrag ignore pointer moves until a new begin drag.
			m_isDown = false;
		} else {
			if (m_drag) {
				m_drag.canDrag = true;
			}
		}
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
		return !m_isDragTool;
    }
}
