using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// PillowFight (build index 8): the scene root "S" with PillowFightSceneManager, the three NPCs with
/// their rigs, pillows and tap colliders, the hide spots, and the UI "Canvas" with PillowFightUIManager.
/// </summary>
public static class PillowFightScene
{
	static readonly string[] NPC = { "amy", "jasmine", "nicki" };
	static readonly string[] BONE = { "root/pillow/pillow/pillow", "root/pillow/pillow/pillow", "root/bone/body/pillow1/pillow/pillow" };
	// End spots (x, y) of Pos1..Pos7 in the NPCs' parent space, far enough apart that their colliders never overlap.
	static readonly float[] SPOT = { -2.6f, 2.5f, 0, 2.7f, 2.6f, 2.5f, -2.6f, -0.5f, 0, -0.3f, 2.6f, -0.5f, 0, -3.4f };

	public static void Build()
	{
		B.Camera();
		GameObject s = B.Obj("S");
		s.tag = "ScenesView";
		PillowFightSceneManager pf = B.Add<PillowFightSceneManager>(s);
		B.Add<SpriteLayerInputManager>(s);
		pf.BGMusic = B.Clip("bg_pillowfight", 30);
		pf.Sentence1 = B.Clip("dora_m5_woops", 1);
		pf.Sentence2 = B.Clip("dora_m5_watchout", 1);
		BeginAnim(s.transform, "dora_m5_woops", 3, "dora_m5_watchout", 2.5f);
		Room(s.transform, "PartyDecoration");

		// The NPCs stand in front of the room (z -1), so a tap reaches them before any carried-over decoration.
		Transform p = B.Obj("P", s.transform).transform;
		p.localPosition = new Vector3(0, 0, -1);
		pf.NPCs = new List<Transform>();
		for (int i = 0; i < NPC.Length; i++) {
			Transform npc = B.Obj(NPC[i], p, 1000, 1000).transform;
			GameObject rig = B.Obj(NPC[i], npc);
			B.Add<Animator>(rig);
			B.Box(rig, 15, 18);
			Transform bone = rig.transform;
			foreach (string part in BONE[i].Split('/')) {
				bone = B.Obj(part, bone).transform;
			}
			bone.localPosition = new Vector3(0, 8, 0);
			pf.NPCs.Add(npc);
			GameObject pillow = B.Obj(NPC[i] + "_pillow", p);
			SpriteRenderer sr = B.Add<SpriteRenderer>(pillow);
			sr.sprite = B.Sprite(NPC[i] + "_pillow");
			sr.material = new Material(Shader.Find("Sprites/Default"));
			pillow.SetActive(false);
		}
		pf.HidePos = B.Obj("HidePos", s.transform).transform;
		for (int k = 0; k < 7; k++) {
			Transform pos = B.Obj("Pos" + (k + 1), pf.HidePos).transform;
			B.Obj("begin", pos, SPOT[2 * k], SPOT[2 * k + 1] - 1).transform.localScale = new Vector3(0.1f, 0.1f, 1);
			B.Obj("end", pos, SPOT[2 * k], SPOT[2 * k + 1]);
		}
		pf.FeatherParticle = B.Add<ParticleSystem>(B.Obj("FeatherParticle", s.transform));

		GameObject u = B.Canvas("Canvas");
		PillowFightUIManager ui = B.Add<PillowFightUIManager>(u);
		// The player's pillow gets its Image or RawImage from the scene manager.
		GameObject playerPillow = new GameObject("PlayerPillow", typeof(RectTransform));
		playerPillow.transform.SetParent(u.transform, false);
		playerPillow.SetActive(false);
		pf.PlayerPillow = playerPillow.transform;

		// Boards start off screen and slide to their "Pos"; each board's grandparent holds its Pos.
		Transform clock = B.Obj("Clock", u.transform).transform;
		B.Obj("Pos", clock, 250, 480);
		ui.LeftTime = Txt("LeftTime", B.UI("Board", clock, 700, 480).transform);
		Transform score = B.Obj("Score", u.transform).transform;
		B.Obj("Pos", score, -250, 480);
		Transform board = B.UI("Board", score, -700, 480).transform;
		ui.NPCScore = Txt("NPCScore", board, -60);
		ui.PlayerScore = Txt("PlayerScore", board, 60);
		GameObject banner = B.UI("LevelBanner", u.transform);
		ui.Level = Txt("Level", banner.transform);
		banner.SetActive(false);
		ui.CountDownTrans = Txt("CountDown", u.transform).transform;
		ui.Mask = Mask(u.transform).transform;
		ui.Resume = B.Button("Resume", u.transform);
		ui.Resume.gameObject.SetActive(false);
		ui.PopUp = B.UI("PopUp", u.transform).transform;
		B.Button("Confirm", ui.PopUp, -150, -200);
		B.Button("Cancel", ui.PopUp, 150, -200);
		B.Button("Close", ui.PopUp, 220, 250);
		B.UI("Win", ui.PopUp, 0, 50);
		B.UI("Lose", ui.PopUp, 0, 50);
		ui.PopUp.gameObject.SetActive(false);
		B.Button("TakePhoto", B.Obj("AnchorTopLeft", u.transform, -330, 510).transform);
		Transform topRight = B.Obj("AnchorTopRight", u.transform, 330, 510).transform;
		B.Button("Map", topRight);
		B.Button("Done", topRight, 0, 300);
		B.Obj("DonePos", topRight, 0, -110);
	}

	/// <summary>
	/// The talking Dora of the intro: it plays talk, then next, each for its length, then "dora_breath".
	/// </summary>
	public static void BeginAnim(Transform s, string talk, float length, string next = null, float nextLength = 0)
	{
		Transform begin = B.Obj("BeginAnim", s).transform;
		begin.localPosition = new Vector3(0, 0, -3);
		GameObject dora = B.Obj("TalkingDora", begin, -6, -3);
		Animator anim = B.Add<Animator>(dora);
		anim.Play("dora_breath");
		anim.SetState(talk, length, next ?? "dora_breath");
		if (next != null) {
			anim.SetState(next, nextLength, "dora_breath");
		}
		dora.SetActive(false);
		B.Obj("TalkingPos", begin, -2, -3);
		GameObject words = B.Obj("Words", begin, -2, -3);
		B.Add<SpriteSlice9>(B.Obj("chatBG", words.transform));
		B.Add<TextMesh>(B.Obj("Text", words.transform));
		words.SetActive(false);
	}

	public static GameObject Room(Transform parent, string name)
	{
		GameObject room = B.Obj(name, parent);
		room.transform.localPosition = new Vector3(0, 0, 1);
		B.Add<SpriteRenderer>(room).sprite = B.Sprite(name);
		return room;
	}

	public static Text Txt(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go.AddComponent<Text>();
	}

	/// <summary>
	/// The full-screen black mask, hidden.
	/// </summary>
	public static Image Mask(Transform parent)
	{
		Image img = B.UI("Mask", parent).GetComponent<Image>();
		img.color = new Color(0, 0, 0, 0);
		img.gameObject.SetActive(false);
		return img;
	}
}
