/*
 * Rate-us pop-up. Confirming records the click in PayContentManager and opens the rating prompt
 * through the SDK.
 */
using UnityEngine;

public class RateUsManager : PopUpUIManager
{
	public static void Show()
	{
		PopUpUIManager.Show("RateUs", null);
	}
	
	public static void Show(System.Action cb)
	{
		PopUpUIManager.Show("RateUs", cb);
	}

	protected override void Confrim()
	{
		base.Confrim();

		PayContentManager.Instance.SetClickRateUs();
		PluginManager.Instance.internalSDk.rateUs();
	}
}
