using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Build index 6: the party room (sofa, food table, upstairs), its zoom targets, the talking intro
/// and the two-panel UI of PartyDecorateUIManager.
/// </summary>
public static class PartyDecorationScene
{
	public static void Build()
	{
		B.Camera();

		GameObject root = B.Obj("Scene");
		root.tag = "ScenesView";
		GameObject room = B.Obj("PartyDecoration", root.transform);
		Parts(room, "sofa", 0, -2.5f, "mp_bl", "mpz_plw", "mp_ty");
		Parts(room, "foodtable", -2, 1, "food_tab", "food_st", "food_pl");
		Parts(room, "upstairs", 2, 3, "upstair_bl", "upstair_flg", "upstair_st");
		GameObject zoom = B.Obj("ZoomPositions", root.transform);
		B.Obj("MPPos", B.Obj("Bottom", zoom.transform, 0, -2.5f).transform, 0, 5.5f);
		B.Obj("FoodPos", B.Obj("TopLeft", zoom.transform, -2, 1).transform, 4.6f, -2.3f);
		B.Obj("UPPos", B.Obj("TopRight", zoom.transform, 2, 3).transform, -4.6f, -6.9f);
		BeginAnim(root.transform, "dora_m3_letsdeco");

		PartyDecorateSceneManager sm = B.Add<PartyDecorateSceneManager>(root);
		sm.ZoomPositions = zoom.transform;
		sm.BGMusic = B.Clip("party_bg", 30);
		sm.Sentence1 = B.Clip("dora_m3_letsdeco", 2);

		GameObject canvas = SelectUI(true);
		PartyDecorateUIManager ui = B.Add<PartyDecorateUIManager>(canvas);
		Transform left = canvas.transform.Find("AnchorLeft");
		ui.ShowPos = left.Find("ShowPos");
		ui.TablePos = B.Obj("TablePos", left, 690, 0).transform;
		ui.BackBtnTablePos = B.Obj("BackBtnTablePos", left.Find("2ndSelectPanel"), 0, 400).transform;
	}

	static void Parts(GameObject room, string zone, float x, float y, params string[] parts)
	{
		GameObject z = B.Obj(zone, room.transform, x, y);
		foreach (string p in parts) {
			B.Add<SpriteRenderer>(B.Obj(p, z.transform));
		}
	}

	/// <summary>
	/// The optional intro ScenesManager looks up: the talking character (whose talk state lasts 2 s
	/// and returns to "dora_breath"), its target and the speech bubble.
	/// </summary>
	public static void BeginAnim(Transform root, string talk)
	{
		GameObject begin = B.Obj("BeginAnim", root);
		GameObject dora = B.Obj("TalkingDora", begin.transform, -6, -3);
		B.Add<Animator>(dora).SetState(talk, 2, "dora_breath");
		dora.SetActive(false);
		B.Obj("TalkingPos", begin.transform, -2.5f, -3);
		GameObject words = B.Obj("Words", begin.transform, -1, -1);
		B.Add<SpriteSlice9>(B.Obj("chatBG", words.transform));
		B.Add<TextMesh>(B.Obj("Text", words.transform));
		words.SetActive(false);
	}

	/// <summary>
	/// The UI root "Canvas" NormalUIManager reads: both select panels (off screen on the left),
	/// Back, TakePhoto, Done and the mask; when full, Store, Map, the panel's ShowPos and Done
	/// off screen (ShowUI brings it in).
	/// </summary>
	public static GameObject SelectUI(bool full)
	{
		GameObject canvas = B.Canvas("Canvas");
		GameObject left = B.UI("AnchorLeft", canvas.transform, -384, 0);
		Panel(left.transform, "1stSelectPanel", false);
		GameObject second = Panel(left.transform, "2ndSelectPanel", true);
		B.Button("BackBtn", second.transform, 0, -400);
		if (full) {
			B.Obj("ShowPos", left.transform, 80, 0);
		}
		B.Button("TakePhoto", B.UI("AnchorTopLeft", canvas.transform, -384, 568).transform, 60, -60);
		GameObject right = B.UI("AnchorTopRight", canvas.transform, 384, 568);
		B.Button("Done", right.transform, full ? 100 : -60, -60);
		B.Obj("DonePos", right.transform, -60, -60);
		if (full) {
			B.Button("Store", right.transform, -60, -180);
			B.Button("Map", right.transform, -60, -300);
		}
		GameObject mask = B.UI("Mask", canvas.transform);
		mask.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		mask.SetActive(false);
		return canvas;
	}

	/// <summary>
	/// A panel with Viewport/Content (layout group) /TemplateBtn (Button + UIButton, Icon); the 1st panel's
	/// template stays inactive, the 2nd's is the active Reset button with a lock and an icon material.
	/// </summary>
	static GameObject Panel(Transform left, string name, bool second)
	{
		GameObject panel = B.UI(name, left, -150, 0);
		GameObject content = B.UI("Content", B.UI("Viewport", panel.transform).transform);
		B.Add<VerticalLayoutGroup>(content).spacing = 10;
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 0);
		GameObject btn = B.Button("TemplateBtn", content.transform).gameObject;
		btn.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
		B.Add<UIButton>(btn);
		B.UI("Icon", btn.transform);
		if (second) {
			B.UI("lock", btn.transform).SetActive(false);
		} else {
			btn.SetActive(false);
		}
		return panel;
	}
}
