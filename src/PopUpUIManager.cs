/*
 * Base for pop-up dialogs: Show instantiates a prefab by name, points its canvas at the main
 * camera and stores the callback in a static field. Awake fades the mask in and scales the panel
 * up. Confirm, Cancel and Close all end in Close, which animates out, destroys the object and then
 * invokes any remaining callback.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class PopUpUIManager : UIManager
{
    protected Button ConfirmBtn;
    protected Button CancelBtn;
    protected Button CloseBtn;
    protected Transform PopUp;
    protected Image Mask;
    /// <summary>
    /// Static, so a second Show before the first dialog closes replaces the earlier callback.
    /// </summary>
    static Action _callBack;

    /// <summary>
    /// load a prefab on MapScene.
    /// </summary>
    protected static void Show(string resName, Action cb)
    {
        var res = ResourcesLoader.loadResources(resName);
        var go = GameObject.Instantiate(res) as GameObject;
        go.transform.GetComponent<Canvas>().worldCamera = Camera.main;
        _callBack = cb;
    }


    protected override void Awake()
    {
        base.Awake();
        Transform temp = _transform.Find("PopUp/Confirm");
        if (temp != null)
            ConfirmBtn = temp.GetComponent<Button>();
        temp = _transform.Find("PopUp/Cancel");
        if (temp != null)
            CancelBtn = temp.GetComponent<Button>();
        temp = _transform.Find("PopUp/Close");
        if (temp != null)
            CloseBtn = temp.GetComponent<Button>();
        // Mask and PopUp are required children, unlike the three buttons.
        Mask = _transform.Find("Mask").GetComponent<Image>();
        PopUp = _transform.Find("PopUp");
        // The dialog starts at scale 0 and alpha 0; the mask fades to 0.6 in 0.25 s, and the panel
        // pops in after a 0.2 s delay.
        PopUp.localScale = Vector3.zero;
        Color col = Mask.color;
        col.a = 0;
        Mask.color = col;
        SoundManager.PlayOneShot("UI/pop_up_open", false);
        Mask.DOFade(0.6f, 0.25f);
        PopUp.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f);
    }

    protected override void addListener()
    {
        onButtonClick(ConfirmBtn, Confrim, string.Empty);
        onButtonClick(CancelBtn, Cancel, string.Empty);
        onButtonClick(CloseBtn, Close, string.Empty);
    }

    protected override void removeListener()
    {
        removeButtonClick(ConfirmBtn, Confrim);
        removeButtonClick(CancelBtn, Cancel);
        removeButtonClick(CloseBtn, Close);
    }

    #region button Event

    /// <summary>
    /// Confirm calls the callback here and clears it, so Close does not call it again after the
    /// fade-out.
    /// </summary>
    protected virtual void Confrim()
    {
        if (_callBack != null)
            _callBack();
        _callBack = null;
        Close();
    }

    /// <summary>
    /// Cancel leaves _callBack set, so the callback still runs after the close animation.
    /// </summary>
    protected virtual void Cancel()
    {
        Close();
    }

    protected virtual void Close()
    {
        SoundManager.PlayOneShot("UI/pop_up_close", false);
        // Order is scale-out, then mask fade-out, then Destroy; the callback fires last and is not
        // cleared.
        PopUp.DOScale(0, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f).OnComplete(() =>
        {
            Mask.DOFade(0, 0.3f).OnComplete(() =>
            {
                GameObject.Destroy(gameObject);
                if (_callBack != null)
                    _callBack();
            });
        });
    }

	#endregion
}
