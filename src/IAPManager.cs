/*
 * Purchase pop-up offering two in-app products and a restore button. Awake caches child controls,
 * hides the pop-up and mask, then tweens them in and starts looping pulses on both buy buttons.
 * addListener wires the buttons and PluginManager purchase events, and removeListener undoes the
 * same set. Purchase and restore results unlock content through PayContentManager and raise an
 * UnlockAll event. The guard in each unlock method turns repeat callbacks into no-ops.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class IAPManager : PopUpUIManager
{
	Button _buy1;
	Button _buy2;
	Button _restore;

	public static void Show()
	{
		PopUpUIManager.Show("IAP", null);
	}

	protected override void Awake()
	{
		_transform = transform;
		_gameObject = gameObject;
		
		CloseBtn = _transform.Find("PopUp/Close").GetComponent<Button>();

		_buy1 = _transform.Find("PopUp/Type1").GetComponent<Button>();
		_buy2 = _transform.Find("PopUp/Type2").GetComponent<Button>();
		_restore = _transform.Find("PopUp/Restore").GetComponent<Button>();

		Mask = _transform.Find("Mask").GetComponent<Image>();

		PopUp = _transform.Find("PopUp");
		// The pop-up starts at zero scale and the mask fully transparent, so the tweens below
		// animate both in from nothing.
		PopUp.localScale = Vector3.zero;
		Color color = Mask.color;
		color.a = 0;
		Mask.color = color;
		
		_buy1.transform.localScale = Vector3.zero;
		_buy2.transform.localScale = Vector3.zero;

		Mask.DOFade(0.6f, 0.25f);
		SoundManager.PlayOneShot("UI/pop_up_open");
		// The buttons grow in only after the pop-up finishes scaling. They then pulse between 1
		// and 1.1 without end, since Yoyo with -1 loops repeats forever.
		PopUp.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f).OnComplete(delegate() {
			_buy1.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate() {
				_buy1.transform.DOScale(1.1f, 1f).SetLoops(-1, LoopType.Yoyo);
			});
			_buy2.transform.localScale = Vector3.zero;
			_buy2.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate() {
				_buy2.transform.DOScale(1.1f, 1f).SetLoops(-1, LoopType.Yoyo);
			});
		});
	}

	protected override void addListener()
	{
		onButtonClick(CloseBtn, Close, string.Empty);
		
		onButtonClick(_buy1, Buy1, string.Empty);
		onButtonClick(_buy2, Buy2, string.Empty);
		onButtonClick(_restore, Restore, string.Empty);
		
		// Each subscription here is matched in removeListener. A missed one would keep calling
		// this pop-up's handlers after it closes.
		PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
		PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
		PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
		PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
	}
	
	protected override void removeListener()
	{
		removeButtonClick(CloseBtn, Close);
		
		removeButtonClick(_buy1, Buy1);
		removeButtonClick(_buy2, Buy2);
		removeButtonClick(_restore, Restore);

		PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
		PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
		PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
		PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
	}

	void Buy1() {
		if (PayContentManager.Instance.GetUnlockFullVersion()) {
			PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
		}
		else {
			PluginManager.Instance.PurchaseById(PayContentManager.full_version);
		}
	}

	void Buy2() {
		if (PayContentManager.Instance.GetUnlockAllContent()) {
			PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
		}
		else {
			PluginManager.Instance.PurchaseById(PayContentManager.all_content);
		}
	}
	
	void Restore()
	{
		// Restore is blocked only by the full-version flag, so owning just the all-content product
		// still allows a restore query.
		if (PayContentManager.Instance.GetUnlockFullVersion()) {
			PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
		}
		else {
			PluginManager.Instance.RestoreAllPurchases();
		}
	}

	/// <summary>
	/// Ids other than the two known products are ignored.
	/// </summary>
	void OnPurchaseSuccess(string iapId) {
		if (iapId.Equals(PayContentManager.full_version)) {
			UnlockedFullVersion();
		}
		else if (iapId.Equals(PayContentManager.all_content)) {
			UnlockAllContent();
		}
	}
	
	void OnPurchaseFailed(string iapId) {
		
	}
	
	void OnPurchaseCancelled(string iapId) {
		
	}
	
	void OnRestoreFailed(string iapId) {
		
	}
	
	void OnRestoreQuerySuccess(string[] iapIds)
	{
		if (iapIds != null && iapIds.Length > 0)
		{
			// Finding the full version stops the scan, so an all-content id later in the array is
			// not processed. One earlier in the array still unlocks all content first.
			for (int i = 0, j = iapIds.Length; i < j; i++)
			{
				string iapId = iapIds[i];
				if (iapId.Equals(PayContentManager.full_version)) {
					UnlockedFullVersion();
					break;
				}
				else if(iapId.Equals(PayContentManager.all_content)){
					UnlockAllContent();
				}
			}
		}
	}
	
	void OnProductRequestBegin()
	{
		LoadingMask.Show ();
	}

	void OnProductRequestEnd()
	{
		// The loading mask stays for 2 seconds after the request ends before it is destroyed.
		LoadingMask.Remove (2f);
	}

	void OnProductsNotReady()
	{
	}

	/// <summary>
	/// 解锁买断版
	/// </summary>
	void UnlockedFullVersion()
	{
		// Once the flag is saved, repeated success or restore callbacks skip the save and the
		// event.
		if (!PayContentManager.Instance.GetUnlockFullVersion())
		{
			PayContentManager.Instance.SaveUnlockFullVersion();

			// The full version also marks ads as removed, which LoadingManager reads when deciding
			// the cross-promo condition for Home and Map.
			PluginManager.Instance.IsAdRemovedByIAP = true;
			EventManager.TriggerEvent("Events.UIEvents.UnlockAll");
		}
	}

	void UnlockAllContent()
	{
		if (!PayContentManager.Instance.GetUnlockAllContent())
		{
			PayContentManager.Instance.SaveUnlockAllContent();

			EventManager.TriggerEvent("Events.UIEvents.UnlockAll");
		}
	}
}
