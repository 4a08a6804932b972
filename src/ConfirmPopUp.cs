/*
 * Shows a message pop-up whose text, button layout and callbacks live in static fields that are
 * set before the instance exists. ShowConfirm stores them and asks the base to show "Confirm".
 * Awake on the new instance then reads them to fill the text and choose which buttons appear.
 * Closing shrinks the pop-up, fades the mask, destroys the object and clears Opened, and only then
 * runs the chosen callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConfirmPopUp : PopUpUIManager
{
    public enum ConfirmType
    {
		onlyText,
        confirm,
        confirmandcancel,
        all
    }

	public static bool Opened{get{ return _opened; }}

	/// <summary>
	/// Static because ShowConfirm writes these values before the spawned instance's Awake reads
	/// them.
	/// </summary>
	private static ConfirmType _type;
    private Text _content;
	private static System.Action _confirmCB;
	private static System.Action _cancelCB;
	private static bool _opened;
	private static string ContentTxt = null;

	protected override void Awake ()
	{
		base.Awake ();
	    _content = _transform.Find("PopUp/Text").GetComponent<Text>();
        _content.text = ContentTxt;
        SetLayout();
	}

    public static void ShowConfirm(string text, ConfirmType type = ConfirmType.confirmandcancel, System.Action cb1 = null, System.Action cb2 = null)
    {
		_opened = true;
		_type = type;
		_confirmCB = cb1;
		_cancelCB = cb2;
        ContentTxt = text;
        Show("Confirm", null);
    }

    private void SetLayout()
    {
        switch(_type)
        {
            case ConfirmType.onlyText:
                CloseBtn.gameObject.SetActive(true);
                CancelBtn.gameObject.SetActive(false);
                ConfirmBtn.gameObject.SetActive(false);
                _content.transform.localPosition = new Vector3(0f,0f,0f);
                break;
            case ConfirmType.confirm:
                CloseBtn.gameObject.SetActive(false);
                CancelBtn.gameObject.SetActive(false);
                ConfirmBtn.gameObject.SetActive(true);
                ConfirmBtn.transform.localPosition = new Vector3(0f,-120f,0f);
                _content.transform.localPosition = new Vector3(0f,32f,0f);
                break;
            case ConfirmType.all:
                CloseBtn.gameObject.SetActive(false);
                CancelBtn.gameObject.SetActive(true);
                ConfirmBtn.gameObject.SetActive(true);
                ConfirmBtn.transform.localPosition = new Vector3(161f,-120f,0f);
                _content.transform.localPosition = new Vector3(0f,32f,0f);
                break;
			// confirmandcancel has no case of its own, so it falls here and gets the same layout
			// as all.
			default:
				CloseBtn.gameObject.SetActive(false);
				CancelBtn.gameObject.SetActive(true);
				ConfirmBtn.gameObject.SetActive(true);
				ConfirmBtn.transform.localPosition = new Vector3(161f,-120f,0f);
				_content.transform.localPosition = new Vector3(0f,32f,0f);
				break;
        }
    }

	protected override void Confrim()
	{
		ClosePopUp (_confirmCB);
	}

	/// <summary>
	/// onlyText and confirm layouts offer no cancel choice, so closing them counts as confirming;
	/// every other type runs the cancel callback.
	/// </summary>
	protected override void Close()
	{
		if (_type == ConfirmType.onlyText || _type == ConfirmType.confirm) {
			ClosePopUp (_confirmCB);
		} else {
			ClosePopUp (_cancelCB);
		}
	}

	private void ClosePopUp(System.Action cb)
	{
        SoundManager.PlayOneShot("UI/pop_up_close");
		// Opened stays true and the callback waits until both tweens finish, about 0.8 s in total
		// (0.2 s delay, 0.3 s scale, 0.3 s fade).
		PopUp.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f).OnComplete(() =>
			Mask.DOFade(0f, 0.3f).OnComplete(() => 
			{
				Destroy (gameObject);
				_opened = false;
				if (cb != null)
					cb ();
			}));
	}
}
