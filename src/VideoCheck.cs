/*
 * Pop-up that unlocks an item by showing a rewarded ad. ShowCheck stores the item text and unlock
 * callback in statics. Confirming, when the text is non-empty and the network is available, asks
 * PluginManager for a reward or cross-promo ad, mutes sound and subscribes to ad events. A reward
 * or a matching removal runs the callback once and closes the pop-up. A failure or Timeout shows
 * the network alert. Each of these ends unsubscribes and restores the volume saved in Awake.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class VideoCheck : PopUpUIManager
{
	private float _volume = 1;
	/// <summary>
	/// The removed, failed and shown handlers act only when their adType equals this field, which
	/// is assigned only here.
	/// </summary>
	private AdType m_adType = (AdType)(-1);
	string m_Alert = "Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.";

	protected override void Awake ()
	{
		base.Awake ();
		// Saved before any muting so every end path can restore it.
		_volume = SoundManager.Instance.Volume;
	}

	static string _icon;
	static System.Action _unlockCallBack;

	public static void ShowCheck(string text, System.Action cb)
	{
		_icon = text;
		_unlockCallBack = cb;

		Show("VideoCheck", null);
	}

	protected override void Confrim()
	{
		base.Confrim();

		if (!string.IsNullOrEmpty(_icon))
		{
			if(PluginManager.netAvailable)
			{
				// Listeners are attached only when this returns true. Otherwise the volume and
				// events stay untouched.
				if(PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady())
				{
					SoundManager.Instance.Volume = 0;

					PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
					PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
					PluginManager.Instance.OnAdsFailedHandler += OnAdsFailedHandler;
					PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
				}
			}
			else
			{
				PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
			}
		}
	}

	/// <summary>
	/// Shrinks the pop-up, then fades the mask, and destroys the object only after both tweens
	/// finish.
	/// </summary>
	protected override void Close()
	{
		SoundManager.PlayOneShot("UI/pop_up_close");

		PopUp.DOScale(Vector3.zero, 0.3f).SetDelay(0.2f).SetEase(Ease.InOutExpo).OnComplete(delegate() {
			Mask.DOFade(0, 0.3f).OnComplete(delegate() {
				Destroy(gameObject);
			});
		});
	}

	private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
	{
		RemoveAllListeners();
		OnUnlocked();
		SoundManager.Instance.Volume = _volume;
	}

	private void OnAdsRemovedHandler(AdType adType)
	{
		if (adType == m_adType)
		{
			RemoveAllListeners();
			OnUnlocked();
			SoundManager.Instance.Volume = _volume;
		}
	}

	private void OnAdsFailedHandler(AdType adType)
	{
		if (adType == m_adType)
		{
			RemoveAllListeners();
			CancelInvoke("Timeout");
			PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
			SoundManager.Instance.Volume = _volume;
		}
	}
	
	/// <summary>
	/// Showing the ad only detaches this handler and cancels the timeout. The other handlers stay
	/// attached for the result.
	/// </summary>
	private void OnAdsShowHandler(AdType adType)
	{
		if (adType == m_adType)
		{
			PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
			CancelInvoke("Timeout");
		}
	}

	void Timeout()
	{
		RemoveAllListeners();
		PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
		SoundManager.Instance.Volume = _volume;
	}
	
	void RemoveAllListeners()
	{
		PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
		PluginManager.Instance.OnAdsFailedHandler -= OnAdsFailedHandler;
		PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
	}

	void OnUnlocked()
	{
		if (_unlockCallBack != null)
		{
			_unlockCallBack();
		}
		// Cleared so the callback runs at most once.
		_unlockCallBack = null;
		
		Close();
	}
}
