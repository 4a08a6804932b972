/*
 * Routes clicks on this object to one Action<string> callback. The callback receives either this
 * object's name or the clicked selected object's name, depending on which path fires.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIButton : MonoBehaviour, IPointerClickHandler
{
    Action<string> _callBack;

    Button _button;

    public UIButton()
    {

    }

    /// <summary>
    /// Call before relying on clicks; removing all listeners first keeps repeated calls from adding
    /// the handler twice.
    /// </summary>
    public void Init()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            _button = gameObject.AddComponent<Button>();
        }

        if (_button)
        {
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnClickEvent);
        }
    }

    public void SetCallBack(Action<string> cb)
    {
        _callBack = cb;
    }

    void OnClickEvent()
    {
        if(_callBack!=null)
        {
            _callBack(name);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_callBack != null)
        {
            // This path plays the shared click sound, then passes eventData.selectedObject's name.
            SoundManager.PlayOneShot("UI/button_common");
            _callBack(eventData.selectedObject.name);
        }
    }
}
