using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// FacePaintFriends (build index 9): the scene root "S" with FacePaintSceneManager (Content holding the room,
/// the friends with their face painters, the rope, the lamp and Lights), and the UI "Canvas" with
/// FacePaintUIManager (the two panels and the Pen).
/// </summary>
public static class FacePaintScene
{
	static readonly string[] NPC = { "amy", "jasmine", "nicki" };
	static readonly float[] X = { -2, 0, 2 };

	public static void Build()
	{
		B.Camera();
		GameObject s = B.Obj("S");
		s.tag = "ScenesView";
		FacePaintSceneManager fp = B.Add<FacePaintSceneManager>(s);
		B.Add<SpriteLayerInputManager>(s);
		fp.BGMusic = B.Clip("bg_facepaint", 30);
		fp.Sentence1 = B.Clip("dora_m6_shtheyare", 1);
		fp.Audios = new List<AudioClip> { B.Clip("facepaint_zoom", 0.5f) };
		for (int i = 1; i <= 5; i++) {
			fp.Audios.Add(B.Clip("whisper_" + i, 1));
		}
		PillowFightScene.BeginAnim(s.transform, "dora_m6_shtheyare", 3);

		Transform content = B.Obj("Content", s.transform).transform;
		PillowFightScene.Room(content, "Room");
		fp.Character = B.Obj("Character", content).transform;
		for (int i = 0; i < NPC.Length; i++) {
			// The face is the tap target; its painters sit on the face bone of the rig.
			GameObject npc = B.Obj(NPC[i], fp.Character, X[i], -1);
			B.Box(npc, 1.2f, 1.2f);
			GameObject rig = B.Obj(NPC[i], npc.transform);
			B.Add<Animator>(rig);
			Transform bone = rig.transform;
			foreach (string part in (i == 2 ? "root/bone/body/body2/face/face/face" : "root/body/face/face/face").Split('/')) {
				bone = B.Obj(part, bone).transform;
			}
			Painter(B.Obj("PaintCanvas", bone)).paintType = RenderTexturePainter.PaintType.Brush;
			Painter(B.Obj("ShadowCanvas", bone));
			// Zoomed in, the face comes to the centre at twice its size.
			B.Obj(char.ToUpper(NPC[i][0]) + NPC[i].Substring(1) + "Pos", s.transform, -2 * X[i], 2).transform.localScale = new Vector3(2, 2, 1);
		}
		Transform ropeRoot = B.Obj("RopeRoot", content).transform;
		fp.Rope = B.Obj("Rope", ropeRoot, 3, 3).transform;
		B.Box(fp.Rope.gameObject, 0.4f, 1.2f);
		B.Box(B.Obj("light", content, -2.8f, 3.5f), 1, 1);
		fp.LightPos = B.Obj("LightPos", content, 0, 4).transform;
		fp.LightHidePos = B.Obj("LightHidePos", content, 0, 20).transform;
		fp.Lights = B.Obj("Lights", content, 0, 20).transform;
		B.Add<Animator>(fp.Lights.gameObject).enabled = false;
		fp.LightOff = B.Obj("LightOff", content).transform;
		B.Add<SpriteRenderer>(fp.LightOff.gameObject).sprite = B.Sprite("LightOff");
		fp.LightOff.gameObject.SetActive(false);

		// Hint spots: the rope, the lamp, then the three faces.
		Transform gestures = B.Obj("GesturePos", s.transform).transform;
		float[] hint = { 3, 3, -2.8f, 3.5f, -2, -1, 0, -1, 2, -1 };
		for (int k = 0; k < 5; k++) {
			B.Obj("Pos" + (k + 1), gestures, hint[2 * k], hint[2 * k + 1]);
		}
		Transform gesture = B.Obj("Gesture", gestures).transform;
		B.Obj("round", gesture);
		B.Obj("hand", B.Obj("hand", gesture).transform);
		fp.Gestures = new List<Transform> { gesture };

		GameObject u = B.Canvas("Canvas");
		FacePaintUIManager ui = B.Add<FacePaintUIManager>(u);
		Transform left = B.Obj("AnchorLeft", u.transform, -384, 0).transform;
		ui.PanelPos = B.Obj("PanelPos", left, 80, 0).transform;
		ui.PanelPos2 = B.Obj("PanelPos2", left, -200, 0).transform;
		Panel(left, "1stSelectPanel").gameObject.SetActive(false);
		Image reset = Panel(left, "2ndSelectPanel").Find("Icon").GetComponent<Image>();
		reset.sprite = B.Sprite("reset");
		reset.material = new Material(Shader.Find("UI/Default"));
		B.Button("BackBtn", left.Find("2ndSelectPanel"), 0, 420);
		B.Button("TakePhoto", B.Obj("AnchorTopLeft", u.transform, -330, 510).transform);
		Transform topRight = B.Obj("AnchorTopRight", u.transform, 330, 510).transform;
		B.Button("Map", topRight);
		B.Button("Store", topRight, -110, 0);
		B.Button("Done", topRight, 0, 300);
		B.Obj("DonePos", topRight, 0, -110);
		PillowFightScene.Mask(u.transform);

		// The Pen flies in to PenPos once a stencil is chosen; dragging it paints the zoomed face.
		GameObject pen = B.UI("Pen", u.transform, 600, -300);
		B.UI("toolImg", pen.transform);
		B.Add<UGUIDrag>(pen);
		B.Add<MakeupTool>(pen);
		pen.SetActive(false);
		ui.Pen = pen.transform;
		B.Obj("PenPos", u.transform, 250, -300);
	}

	static RenderTexturePainter Painter(GameObject go)
	{
		RenderTexturePainter p = B.Add<RenderTexturePainter>(go);
		p.paintShader = Shader.Find("Painter/Paint Shader");
		p.scribbleShader = Shader.Find("Painter/Scribble Shader");
		p.penTex = Character.Flat("pen", 24, 24, Color.white);
		return p;
	}

	/// <summary>
	/// A side panel at PanelPos2 with Viewport/Content/TemplateBtn (Icon and lock); returns the template.
	/// </summary>
	static Transform Panel(Transform left, string name)
	{
		GameObject panel = B.UI(name, left, -200, 0);
		GameObject list = new GameObject("Content", typeof(RectTransform));
		list.transform.SetParent(B.Obj("Viewport", panel.transform).transform, false);
		B.Add<VerticalLayoutGroup>(list).spacing = 10;
		((RectTransform)list.transform).sizeDelta = new Vector2(120, 0);
		GameObject btn = B.Button("TemplateBtn", list.transform).gameObject;
		((RectTransform)btn.transform).sizeDelta = new Vector2(100, 100);
		B.Add<UIButton>(btn);
		B.UI("Icon", btn.transform);
		B.UI("lock", btn.transform).SetActive(false);
		return btn.transform;
	}
}
