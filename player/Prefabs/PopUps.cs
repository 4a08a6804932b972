using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pop-up prefabs under Resources: a Canvas root with the script, a "Mask" and a "PopUp" panel
/// holding the buttons the scripts look up.
/// </summary>
public static class PopUps
{
	public static GameObject Confirm()
	{
		GameObject root = Frame<ConfirmPopUp>("Confirm", "Confirm", "Cancel", "Close");
		Build.Graphic<Text>("Text", root.transform.Find("PopUp"), 0, 32);
		return root;
	}

	public static GameObject RateUs()
	{
		return Frame<RateUsManager>("RateUs", "Confirm", "Cancel", "Close");
	}

	public static GameObject BackToMap()
	{
		return Frame<BackToMap>("BackToMap", "Confirm", "Cancel", "Close");
	}

	public static GameObject VideoCheck()
	{
		return Frame<VideoCheck>("VideoCheck", "Confirm", "Cancel", "Close");
	}

	public static GameObject IAP()
	{
		return Frame<IAPManager>("IAP", "Close", "Type1", "Type2", "Restore");
	}

	/// <summary>
	/// The flash mask, the panel and the logo start hidden; the photo is a RawImage that keeps the
	/// screen's aspect.
	/// </summary>
	public static GameObject TakePhoto()
	{
		GameObject root = Frame<TakePhoto>("TakePhoto", "Close", "Facebook", "Contact", "Save", "Twitter");
		Transform popUp = root.transform.Find("PopUp");
		GameObject frame = Build.UI("Mask", popUp, 0, 60);
		Build.Graphic<RawImage>("Photo", frame.transform).gameObject.AddComponent<AspectRatioFitter>();
		Build.UI("Logo", root.transform, 0, 480).SetActive(false);
		root.transform.Find("Mask").gameObject.SetActive(false);
		popUp.gameObject.SetActive(false);
		return root;
	}

	public static GameObject LoadingMask()
	{
		GameObject root = Build.Obj("LoadingMask");
		Build.Add<LoadingMask>(root);
		return root;
	}

	/// <summary>
	/// The sparkle spawned on an item button when it unlocks.
	/// </summary>
	public static GameObject IconParticle()
	{
		GameObject root = Build.Obj("IconParticle");
		Build.Add<ParticleSystem>(root);
		return root;
	}

	/// <summary>
	/// Canvas root named name with script T, a black "Mask" and a "PopUp" panel with the buttons:
	/// Confirm and Cancel side by side, Close in the corner, the others in a row.
	/// </summary>
	static GameObject Frame<T>(string name, params string[] buttons) where T : Component
	{
		GameObject root = Build.Canvas(name);
		Build.Add<T>(root);
		Build.UI("Mask", root.transform).GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
		GameObject popUp = Build.UI("PopUp", root.transform);
		for (int i = 0; i < buttons.Length; i++) {
			Vector2 at = buttons[i] == "Close" ? new Vector2(260, 200) : new Vector2(-240 + 160 * i, -200);
			if (buttons[i] == "Confirm" || buttons[i] == "Cancel") {
				at = new Vector2(buttons[i] == "Confirm" ? 161 : -161, -120);
			}
			Build.Button(buttons[i], popUp.transform, at.x, at.y);
		}
		return root;
	}
}
