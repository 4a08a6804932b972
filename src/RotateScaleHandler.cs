/*
 * Lets the player rotate and pinch-scale the sprite whose BoxCollider2D is assigned to col, and
 * marks that sprite with an instance of editLinePrefab. Pressing the mouse off that collider arms
 * rotation, which then follows one-finger movement or, in the editor, mouse movement. Two touches
 * scale the sprite instead and stop its SpriteDrag, and each armed rotation frame raises
 * HandleRotateAnim with false.
 */
using UnityEngine;

public class RotateScaleHandler : MonoBehaviour
{
    public Transform editLinePrefab;

    //缩放相关数据
    [Tooltip("最小缩放倍数")]
    public float ScaleMin = 0.5f;
    [Tooltip("最大缩放倍数")]
    public float ScaleMax = 2f;
    private BoxCollider2D m_Col;    //操作的Collider
    private Touch oldTouch1;        //手指1
    private Touch oldTouch2;        //手指2

    private bool m_isDown;
    private Vector3 m_MouseScreenPos;

    private Transform m_Edit;

    private SpriteDrag m_drager;

    /// <summary>
    /// Assigning a collider replaces any previous marker with a new one parented to it and sized to
    /// it; for example, size (2,4) gives the marker scale (2,4,0) and child 0 scale (1.08,0.54,1).
    /// Assigning null removes the marker and disarms rotation.
    /// </summary>
    public BoxCollider2D col      //操作的Collider
    {
        get { return m_Col; }
        set
        {
            m_Col = value;
            if (m_Col)
            {
                if (m_Edit)
                {
                    Destroy(m_Edit.gameObject);
                }
                m_Edit = Instantiate(editLinePrefab);
                m_Edit.parent = m_Col.transform;
                m_Edit.localScale = m_Col.size;
                m_Edit.localPosition = Vector3.zero;
                m_Edit.localRotation = Quaternion.identity;
                m_Edit.GetChild(0).localScale = new Vector3(m_Edit.localScale.y * 0.27f, m_Edit.localScale.x * 0.27f, 1);
                m_drager = m_Col.GetComponent<SpriteDrag>();
            }
            else
            {
                if (m_Edit)
                {
                    Destroy(m_Edit.gameObject);
                }
                m_drager = null;
                m_isDown = false;
            }
        }
    }

    public void HideRoateIcon()
    {
        if (m_Edit)
        {
            // Zero scale hides the first child while keeping the marker.
            m_Edit.GetChild(0).localScale = Vector3.zero;
        }
    }
   

    public void Reset()
    {
        m_isDown = false;
        // Syncing the stored mouse position makes the next mouse delta start from here instead of
        // from a stale position.
        m_MouseScreenPos = Input.mousePosition;
    }

    private void OnDisable()
    {
        if (m_Edit)
        {
            Destroy(m_Edit.gameObject);
        }
        Input.multiTouchEnabled = false;
    }
    void Update()
    {
        // Nothing happens without a target or while the pointer is over UI.
        if (col == null || InputUtil.CheckMouseOnUI())
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var cols = Physics2D.OverlapPointAll(point);
            // Rotation is armed only when the press misses the target collider; a press on the
            // collider leaves m_isDown false.
            m_isDown = true;
            foreach (var myCol in cols)
            {
                if (myCol == col)
                {
                    m_isDown = false;
                    break;
                }
            }
            m_MouseScreenPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_isDown = false;
        }

        if (Input.touchCount < 2 && m_isDown)
        {
            Vector2 delta;
            if (Input.touchCount == 1)
            {
                delta = Input.GetTouch(0).deltaPosition;
            }
            else
            {
                Vector3 mouseScreenPos = Input.mousePosition;
                delta = mouseScreenPos - m_MouseScreenPos;
                m_MouseScreenPos = Input.mousePosition;
            }
            // The larger axis of the movement gives the angle in degrees about z; for example,
            // delta (12,-3) turns 12 degrees. Mouse movement only rotates in the Windows or macOS
            // editor.
            if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    col.transform.Rotate(Vector3.forward * delta.x, Space.Self);
                }
                else
                {
                    col.transform.Rotate(Vector3.forward * delta.y, Space.Self);
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    col.transform.Rotate(Vector3.forward * delta.x, Space.Self);
                }
                else
                {
                    col.transform.Rotate(Vector3.forward * delta.y, Space.Self);
                }
            }
            // Raised on every armed frame, even when no rotation was applied.
            EventManager.TriggerEvent("Events.UIEvents.HandleRotateAnim", false);
        }
        else if (Input.touchCount >= 2)
        {
            if(m_drager)
            {
                m_drager.canDrag = false;
            }
            // A second finger's first frame only records the baseline, and a frame where either
            // finger ends is skipped without updating it.
            Touch temp1 = Input.GetTouch(0); //手指1
            Touch temp2 = Input.GetTouch(1); //手指2
            //第一次操作按下
            if (temp2.phase == TouchPhase.Began)
            {
                oldTouch2 = temp2;
                oldTouch1 = temp1;
                return;
            }
            if (temp1.phase == TouchPhase.Ended || temp2.phase == TouchPhase.Ended)
            {
                return;
            }
            //计算新旧二点距离
            float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            // Every 100 pixels of change in finger spacing adds 1 to each axis; for example, going
            // from 200 to 250 pixels apart adds 0.5.
            float newDistance = Vector2.Distance(temp1.position, temp2.position);
            //计算出差值
            float offset = newDistance - oldDistance;
            //让物体变化的比较平缓
            float scaleFactor = offset / 100;

            Vector3 pos = col.transform.localScale;
            // The step is dropped when the new x or y falls outside the open range from ScaleMin
            // to ScaleMax; for example, 1.8 plus 0.5 exceeds the default maximum of 2.
            Vector3 scale = new Vector3(pos.x + scaleFactor, pos.y + scaleFactor, pos.z + scaleFactor);

            //判断物体大小有没有大于最大或者最小值 再缩放
            if (scale.x > ScaleMin && scale.y > ScaleMin && scale.x < ScaleMax && scale.y < ScaleMax)
            {
                col.transform.localScale = scale;
            }
            //记住最新的触摸点
            oldTouch1 = temp1;
            oldTouch2 = temp2;
        }
    }
}
