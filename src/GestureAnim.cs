/*
 * Grows the container uniformly from zero to its starting x scale over half a second, and only
 * after that lets a click on the mask destroy this object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Altanor;

public class GestureAnim : MonoBehaviour {
	public Image mask;
	public Transform container;
	
	void Start()
	{
        var to = container.localScale.x;
        container.localScale = Vector3.zero;
		container.DOScale(to, 0.5f).SetEase(Ease.OutCubic).OnComplete(()=> {
			EventTriggerListener.Get(mask.gameObject).OnClick += this.OnClick;
		});
	}
	
	void OnClick(GameObject go, PointerEventData eventData)
	{
		EventTriggerListener.Get(mask.gameObject).OnClick -= this.OnClick;
		GameObject.Destroy(this.gameObject);
	}
	
}
