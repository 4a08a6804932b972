using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Build index 7: the two cloths with their cut parts (layer 8, the RayMask), the pillow parts and
/// sticker templates, the guide lines, and the UI tools of PillowDesignUIManager. UI pixels under
/// "Canvas/Tools" equal world units × 100, so the tools' positions are the cloths' positions.
/// </summary>
public static class PillowDesignScene
{
	const int ClothLayer = 8;

	public static void Build()
	{
		B.Camera();

		GameObject root = B.Obj("Scene");
		root.tag = "ScenesView";
		B.Obj("BackGround", root.transform, 0, -4.5f);
		PartyDecorationScene.BeginAnim(root.transform, "dora_m4_whynotmake");
		Transform r = B.Obj("Pillow", root.transform).transform;
		Transform hide = B.Obj("HidePos", r, 0, -9).transform;
		B.Obj("ClothPos", r, -6, 0);
		Transform cloth1 = B.Obj("Cloth1", r, 0, 8).transform;
		CutParts(cloth1);
		Transform cloth2 = B.Obj("Cloth2", r, 8, 0).transform;
		CutParts(cloth2);
		GameObject crack = B.Obj("crack", cloth2);
		for (int i = 1; i <= 7; i++) {
			B.Add<SpriteRenderer>(B.Obj("crack" + i, crack.transform, -1.4f + 0.4f * i, 0)).gameObject.SetActive(false);
		}
		GameObject top = B.Obj("pillow_top", cloth2);
		SpriteRenderer topSr = B.Add<SpriteRenderer>(top);
		topSr.sprite = Sprite("pillow_top", 3.2f);
		topSr.color = new Color(1, 1, 1, 0);
		top.layer = ClothLayer;
		B.Box(top, 3.2f, 3.2f);
		top.SetActive(false);
		B.Obj("pillow_penstrings", cloth2);
		B.Add<SpriteRenderer>(B.Obj("Color", cloth2));
		B.Add<SpriteRenderer>(B.Obj("Type", cloth2));
		foreach (string t in new string[] { "Words", "Decorate" }) {
			GameObject tpl = B.Obj(t, cloth2);
			B.Add<SpriteRenderer>(tpl);
			tpl.SetActive(false);
		}
		Transform gesture = B.Obj("Gesture", r).transform;
		for (int i = 1; i <= 4; i++) {
			B.Add<Animator>(B.Obj("Line" + i, gesture)).gameObject.SetActive(false);
		}
		Transform gpos = B.Obj("pos", gesture).transform;
		for (int i = 1; i <= 11; i++) {
			B.Obj("GesturePos" + i, gpos, -1.5f + 0.3f * i, -2.2f);
		}
		GameObject editLine = B.Obj("EditLine", root.transform);
		B.Obj("RotateIcon", editLine.transform);

		B.Add<SpriteLayerInputManager>(root);
		PillowDesignSceneManager sm = B.Add<PillowDesignSceneManager>(root);
		sm.HidePos = hide;
		sm.Cloth = new List<Transform> { cloth1, cloth2 };
		sm.GuideAudio = new List<AudioClip> { B.Clip("guide_start", 2), B.Clip("guide_cotton", 2), B.Clip("guide_stitch", 2), B.Clip("guide_done", 2) };
		sm.ScissorsAudio = B.Clip("scissors", 0.3f);
		sm.NeedleAudio = B.Clip("needle", 0.3f);
		sm.BGMusic = B.Clip("pillow_bg", 30);
		sm.Sentence1 = B.Clip("dora_m4_whynotmake", 2);
		RotateScaleHandler rsh = B.Add<RotateScaleHandler>(root);
		rsh.editLinePrefab = editLine.transform;

		GameObject canvas = PartyDecorationScene.SelectUI(false);
		B.Obj("PanelPos", canvas.transform.Find("AnchorLeft"), 80, 0);
		Transform p = B.UI("Tools", canvas.transform).transform;
		Transform uiHide = B.Obj("HidePos", p, 0, -900).transform;
		Side(p, "RulerPos", 130, 4);
		Side(p, "PenPos", 160, 4);
		Side(p, "NeedlePos", 160, 3);
		B.Obj("ToolPos", p, 300, -450);
		B.Obj("ToolPos2", p, 0, -380);
		B.Obj("ClothPos", p, -600, 0);

		GameObject ruler = B.UI("ruler", p, 0, -900);
		Transform content = B.UI("Content", B.UI("Viewport", B.UI("Scroll View", ruler.transform).transform).transform).transform;
		B.Obj("BeginPos", content, -100, 0);
		B.Obj("ContentPos", content, -100, 0);
		Drag(B.UI("head", content, -100, 0), 200);
		for (int i = 1; i <= 3; i++) {
			B.UI("content" + i, content, -100, 0);
		}
		UGUIDrag pen = Drag(B.UI("pen", p, 0, -900), 300);
		UGUIDrag scissor = Drag(B.UI("scissor", p, 0, -900), 0);
		B.Add<ParticleSystem>(B.Obj("pieces", scissor.transform));
		GameObject cotton = B.UI("cotton", p, 0, -900);
		for (int i = 1; i <= 6; i++) {
			Drag(B.UI("cotton" + i, cotton.transform, -125 + 50 * (i - 1), 0), 0).releaseAutoBack = true;
		}
		UGUIDrag needle = Drag(B.UI("needle", p, 0, -900), 300);
		needle.IsHorizontalOnly = true;
		needle.triggerPos = B.Obj("tip", needle.transform, -30, 0).transform;
		List<Transform> tools = new List<Transform> { ruler.transform, pen.transform, scissor.transform, cotton.transform, needle.transform };
		foreach (Transform t in tools) {
			t.gameObject.SetActive(false);
		}

		Transform strings1 = Strings(p, "Cloth1Strings", 4);
		Transform strings2 = Strings(p, "Cloth2Strings", 4);
		Strings(p, "StitchStrings", 3);
		B.UI("Zoom", p).SetActive(false);
		B.UI("Rotate", p).SetActive(false);

		PillowDesignUIManager ui = B.Add<PillowDesignUIManager>(canvas);
		ui.HidePos = uiHide;
		ui.Cloth1Strings = strings1;
		ui.Cloth2Strings = strings2;
		ui.PanelPos = canvas.transform.Find("AnchorLeft/PanelPos");
		ui.Tools = tools;
		ui.RayMask = 1 << ClothLayer;
	}

	/// <summary>
	/// Four strips around a 3.2-unit cloth (bottom, right, top, left), each to be cut away.
	/// </summary>
	static void CutParts(Transform cloth)
	{
		float[] xywh = { 0, -1.8f, 3.2f, 0.4f, 1.8f, 0, 0.4f, 3.2f, 0, 1.8f, 3.2f, 0.4f, -1.8f, 0, 0.4f, 3.2f };
		for (int i = 0; i < 4; i++) {
			GameObject part = B.Obj("part" + (i + 1), cloth, xywh[i * 4], xywh[i * 4 + 1]);
			B.Add<SpriteRenderer>(part);
			part.layer = ClothLayer;
			B.Box(part, xywh[i * 4 + 2], xywh[i * 4 + 3]);
		}
	}

	/// <summary>
	/// Pos1..n at the start of each side of the cloth, in the order bottom, right, top, left, at
	/// distance d from its centre.
	/// </summary>
	static void Side(Transform p, string name, float d, int n)
	{
		Transform g = B.Obj(name, p).transform;
		float[] x = { -150, d, 150, -d };
		float[] y = { -d, -150, d, 150 };
		for (int i = 0; i < n; i++) {
			B.Obj("Pos" + (i + 1), g, x[i], y[i]);
		}
	}

	/// <summary>
	/// A tool that stays where it is dropped (the scripts turn releaseAutoBack on only for the final
	/// stitch), held within distance of its origin when one is given.
	/// </summary>
	static UGUIDrag Drag(GameObject go, float distance)
	{
		UGUIDrag d = B.Add<UGUIDrag>(go);
		d.releaseAutoBack = false;
		if (distance > 0) {
			d.needDistanceRestrict = true;
			d.dragDistance = distance;
		}
		return d;
	}

	static Transform Strings(Transform p, string name, int n)
	{
		Transform g = B.UI(name, p).transform;
		for (int i = 1; i <= n; i++) {
			B.UI("string" + i, g).GetComponent<Image>().fillAmount = 0;
		}
		return g;
	}

	/// <summary>
	/// A blank square sprite size units wide.
	/// </summary>
	static Sprite Sprite(string name, float size)
	{
		Texture2D tex = new Texture2D(32, 32);
		Sprite s = UnityEngine.Sprite.Create(tex, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f), 32 / size);
		s.name = name;
		return s;
	}
}
