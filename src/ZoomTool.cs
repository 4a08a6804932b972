/*
 * Lets touch input resize and rotate an object: a two-finger pinch scales this transform, and one
 * finger turns RotateSprite. The static ZoomingTrans and HandlingTrans act as locks shared by
 * every instance, so only the instance that claimed a gesture reacts until the fingers lift.
 */
using UnityEngine;

public class ZoomTool : MonoBehaviour 
{
	public LayerMask Mask;
	public static Transform EditorLine;
	public static Transform HandlingTrans;
	public static Transform ZoomingTrans;

	[Tooltip ("最小缩放倍数")]
	public float ScaleMin = 0.5f;
	[Tooltip("最大缩放倍数")]
	public float ScaleMax = 2f;

	bool _rotating;
	Vector3 _preMousePos;
	bool _zooming;
	Vector3 _preFinger1Pos;
	Vector3 _preFinger2Pos;

	public Transform RotateSprite;

	void Update () {
		if(Input.touchCount>1)
		{
			if (ZoomingTrans != null&&ZoomingTrans!=transform)
			{
				return;
			}
            

            Touch finger1 = Input.GetTouch(0);
			Touch finger2 = Input.GetTouch(1);
			// A pinch starts only if finger 1 hits this collider under Mask and finger 2 hits any
			// collider. _zooming is set before the two colliders are compared, so with different
			// colliders the gesture stays claimed, without the lock, until a finger lifts.
			if(!_zooming)
			{
				Vector3 finger1Pos = Camera.main.ScreenToWorldPoint(finger1.position);
				Collider2D hitObj1 = Physics2D.OverlapPoint(finger1Pos, Mask);
				if(hitObj1 == null)
				{
					return;
				}
				if(hitObj1.transform!=transform)
				{
					return;
				}
				Vector3 finger2Pos = Camera.main.ScreenToWorldPoint(finger2.position);
				Collider2D hitObj2 = Physics2D.OverlapPoint(finger2Pos, Mask);
				if(hitObj2 == null)
				{
					return;
				}
				_zooming = true;
                
                if (hitObj1 != hitObj2)
				{
					return;
				}
                
				_preFinger1Pos = finger1.position;
				_preFinger2Pos = finger2.position;
				ZoomingTrans = transform;
			}
			else 
			{
				if(finger1.phase == TouchPhase.Ended||finger2.phase == TouchPhase.Ended)
				{
					_zooming = false;
					ZoomingTrans = null;
					return;
				}
				if(ZoomingTrans == transform)
				{
					Vector3 preDiff = _preFinger2Pos - _preFinger1Pos;
					Vector3 currentDiff = finger2.position - finger1.position;
					// Example: fingers going from 100 px to 110 px apart add (12100 - 10000) /
					// 5000 = 0.42 to every axis that frame. A result outside (ScaleMin, ScaleMax)
					// on x or y is dropped, not clamped.
					float diffMagnitude = currentDiff.sqrMagnitude - preDiff.sqrMagnitude;
					float z = diffMagnitude / 5000f;
					Vector3 scale = transform.localScale;
					Vector3 newScale = new Vector3 (scale.x+z,scale.y+z,scale.z+z);
					if(newScale.x>ScaleMin&&newScale.y>ScaleMin&&newScale.x<ScaleMax&&newScale.y<ScaleMax)
					{
						transform.localScale = newScale;
					}
					_preFinger1Pos = finger1.position;
					_preFinger2Pos = finger2.position;
				}
			}

		}
		// 检测点击 旋转
		if (SpriteDrag.DraggingTransform == null && Input.touchCount == 1) 
		{
			if (HandlingTrans != null && HandlingTrans != transform) 
			{
				return;
			}
            // Rotation starts when the touch hits a collider whose parent is this transform. Each
            // frame it then turns RotateSprite about z by the finger's vertical movement, and
            // lifting the finger frees the lock and fires HandleZoomAnim.
            Touch finger = Input.GetTouch(0);
            if (!_rotating)
			{
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(finger.position);
				Collider2D hitObj = Physics2D.OverlapPoint(mousePos, Mask);
				if(hitObj == null)
				{
					return;
				}
				if(hitObj.transform.parent!=transform)
				{
					return;
				}
				_rotating = true;
				HandlingTrans = transform;
			}
			if(finger.phase == TouchPhase.Ended)
			{
				_rotating = false;
				HandlingTrans = null;
				EventManager.TriggerEvent<bool>(Events.UIEvents.HandleZoomAnim,true);
				return;
			}
			if(_rotating && HandlingTrans == transform)
			{
				Vector3 offset = finger.deltaPosition;
				RotateSprite.Rotate(offset.y*Vector3.forward);
				_preMousePos = Input.mousePosition;
			}

		}
	}

}
