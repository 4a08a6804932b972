using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Build index 4: the MakeUp scene (scene manager with the character, intro and particles; the UI
/// with the two select panels and the painting tools).
/// </summary>
public static class MakeUpScene
{
	static readonly string[] ToolOrder = { "eyeshadow", "brow", "eyeliners", "eyelash", "blusher", "lips" };

	public static void Build()
	{
		B.Camera();
		GameObject ui = Hud();
		B.Add<MakeUpUIManager>(ui);
		Transform tools = B.Obj("tool", B.Obj("AnchorRight", ui.transform, 384, 0).transform, -90, 0).transform;
		B.Obj("hidePos", tools, 200, 0);
		List<MakeupTool> list = new List<MakeupTool>();
		foreach (string type in ToolOrder) {
			GameObject tool = B.UI(type + "tool", tools, 200, 0);
			list.Add(B.Add<MakeupTool>(tool));
			B.Add<UGUIDrag>(tool);
			B.UI("toolImg", tool.transform);
			tool.SetActive(false);
		}
		list[1]._srcTex = Character.Flat("brow_default", 100, 12, new Color(0.3f, 0.2f, 0.1f, 1));

		MakeUpSceneManager manager = Root<MakeUpSceneManager>("MakeUp", "bg_makeup", "dora_m1_heymakeup", 3);
		manager.Tools = list;
		B.Obj("Pos2", manager.transform.Find("Character"), -1.5f, -1);
		Particles(manager.transform, "hair", "headwear", "earrings/left", "earrings/right", "necklace");
	}

	/// <summary>
	/// The scene-manager object T: tagged ScenesView (moved during a photo), with BGMusic, Sentence1,
	/// Character/Pos1/Dora and BeginAnim (TalkingDora's talk state returns to "dora_breath" after
	/// talkLength seconds).
	/// </summary>
	internal static T Root<T>(string name, string music, string talk, float talkLength) where T : ScenesManager
	{
		GameObject root = B.Obj(name);
		root.tag = "ScenesView";
		T manager = B.Add<T>(root);
		manager.BGMusic = B.Clip(music, 60);
		manager.Sentence1 = B.Clip(talk, 2);
		Character.Build(root.transform);
		Transform begin = B.Obj("BeginAnim", root.transform).transform;
		Animator dora = B.Add<Animator>(B.Obj("TalkingDora", begin, -7, -2));
		dora.Play("dora_breath");
		dora.SetState(talk, talkLength, "dora_breath");
		B.Obj("TalkingPos", begin, -2.5f, -2);
		GameObject words = B.Obj("Words", begin, -1, 1);
		B.Add<SpriteSlice9>(B.Obj("chatBG", words.transform));
		B.Add<TextMesh>(B.Obj("Text", words.transform));
		words.SetActive(false);
		return manager;
	}

	internal static void Particles(Transform root, params string[] paths)
	{
		Transform particles = B.Obj("Particles", root).transform;
		foreach (string p in paths) {
			string[] n = p.Split('/');
			Transform t = particles.Find(n[0]);
			if (t == null) {
				t = B.Obj(n[0], particles).transform;
			}
			B.Add<ParticleSystem>(n.Length > 1 ? B.Obj(n[1], t).gameObject : t.gameObject);
		}
	}

	/// <summary>
	/// The UI canvas named "Canvas" (DataManager needs it) with both select panels, Back, TakePhoto,
	/// Done/DonePos, Store, Map and the intro Mask; the UI manager is added by the caller.
	/// </summary>
	internal static GameObject Hud()
	{
		GameObject ui = B.Canvas("Canvas");
		Transform left = B.Obj("AnchorLeft", ui.transform, -384, 0).transform;
		Panel(left, "1stSelectPanel").SetActive(false);
		// The second template is the visible reset button; its clones copy the lock.
		B.UI("lock", Panel(left, "2ndSelectPanel").transform, 30, 30).SetActive(false);
		B.Button("BackBtn", left.Find("2ndSelectPanel"), 0, 420);
		B.Obj("ShowPos", left, 90, 0);
		B.Button("TakePhoto", B.Obj("AnchorTopLeft", ui.transform, -384, 568).transform, 70, -70);
		Transform right = B.Obj("AnchorTopRight", ui.transform, 384, 568).transform;
		B.Button("Done", right, 60, -70);
		B.Obj("DonePos", right, -70, -70);
		B.Button("Store", right, -70, -190);
		B.Button("Map", right, -70, -310);
		GameObject mask = B.UI("Mask", ui.transform);
		mask.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		mask.SetActive(false);
		return ui;
	}

	// A panel off-screen left: Viewport/Content (VerticalLayoutGroup) and its TemplateBtn (UIButton,
	// Button, Icon); returns the template.
	static GameObject Panel(Transform left, string name)
	{
		GameObject panel = B.UI(name, left, -250, 0);
		GameObject content = B.UI("Content", B.UI("Viewport", panel.transform).transform);
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 0);
		B.Add<VerticalLayoutGroup>(content).spacing = 10;
		GameObject template = B.UI("TemplateBtn", content.transform);
		template.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
		B.Add<UIButton>(template);
		B.Add<Button>(template);
		// The icon material the UI managers capture (DressUp from the first panel, MakeUp the second).
		B.UI("Icon", template.transform).GetComponent<Image>().material = new Material(Shader.Find("UI/Default"));
		return template;
	}
}
