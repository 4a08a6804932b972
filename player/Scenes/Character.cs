using UnityEngine;
using B = Build;

/// <summary>
/// The shared character rig Character/Pos1/Dora: every part DataManager.InitCharParts finds and
/// every painter canvas MakeUpSceneManager.InitCanvas finds. Scenes that hold the character call it.
/// </summary>
public static class Character
{
	// Parts whose parent is a mesh (shown while the part has no sprite).
	static readonly string[] MeshParts = {
		"body/face/hair2/hair2/frontHair", "body/face/hair3/hair3/hair3/rearHair", "body/face/hair1/hair1/frontHead",
		"body/face/hair3/hair3/hair3/rearHead", "body/arm_l/top_arm_l/top_arm_l/armLeft", "body/arm_r/top_arm_r/top_arm_r/armRight",
		"body/arm_l/forearm_l/forearm_l/forearm_l/forearmLeft", "body/arm_r/forearm_r/forearm_r/forearm_r/forearmRight",
		"body/top_body/top_body/body", "hip/bottom_hip_p/bottom_hip_p/belt", "hip/bottom_hip/bottom_hip/hip",
		"hip/leg_l/bottom_leg_l/bottom_leg_l/legLeft", "hip/leg_r/bottom_leg_r/bottom_leg_r/legRight",
		"hip/leg_l/foreleg_l/foreleg_l/foreleg_l/calfLeft", "hip/leg_r/foreleg_r/foreleg_r/foreleg_r/calfRight",
		"hip/leg_l/foreleg_l/foot_l/slipper_l/slipper_l/shoesLeft", "hip/leg_r/foreleg_r/foot_r/slipper_r/slipper_r/shoesRight"
	};
	static readonly string[] BareParts = {
		"body/face/face/face/earringLeft", "body/face/face/face/earringRight", "body/face/headwear_11/headwear_11/headwear", "body/body/necklace"
	};

	/// <summary>
	/// Character/Pos1/Dora under parent (Dora's face at world y ≈ 2 when parent is at the origin).
	/// </summary>
	public static GameObject Build(Transform parent)
	{
		GameObject character = B.Obj("Character", parent);
		GameObject dora = B.Obj("Dora", B.Obj("Pos1", character.transform, 0, -1).transform);
		B.Add<Animator>(dora).Play("dora_breath");
		foreach (string p in MeshParts) {
			Part(dora.transform, p, true);
		}
		foreach (string p in BareParts) {
			Part(dora.transform, p, false);
		}
		// The default brow, drawn onto browCanvas at its position when MakeUp starts.
		Path(dora.transform, "root/body/face/brow/brow/brow").localPosition = new Vector3(0, 3.45f, 0);
		Painter(dora, "face/face/blusherCanvas", 2.85f, true);
		// Scribble and its own size, so that the default brow (100x12) covers part of it.
		RenderTexturePainter brow = Painter(dora, "brow/brow/browCanvas", 3.45f, false);
		brow.useSourceTexSize = false;
		brow.canvasWidth = 140;
		brow.canvasHeight = 30;
		Painter(dora, "lash/lash/eyelashCanvas", 3.2f, true);
		Painter(dora, "lash/lash/eyelinersCanvas", 3.2f, true);
		Painter(dora, "lash/eyeShadowCanvas", 3.25f, true);
		Painter(dora, "lash/eye_c/eyeCloseCanvas", 3.25f, false);
		Painter(dora, "mouth_u/mouth_u/mouth_u/upperlipCanvas", 2.62f, false);
		Painter(dora, "mouth_d/mouth_d/mouth_d/lowerlipCanvas", 2.55f, false);
		return character;
	}

	/// <summary>
	/// A one-colour texture (the default brow).
	/// </summary>
	public static Texture2D Flat(string name, int w, int h, Color c)
	{
		Texture2D tex = new Texture2D(w, h);
		tex.name = name;
		Color[] px = new Color[w * h];
		for (int i = 0; i < px.Length; i++) {
			px[i] = c;
		}
		tex.SetPixels(px);
		tex.Apply();
		return tex;
	}

	static void Part(Transform dora, string path, bool mesh)
	{
		Transform t = Path(dora, "root/" + path);
		B.Add<SpriteRenderer>(t.gameObject);
		t.gameObject.SetActive(false);
		if (mesh && t.parent.GetComponent<MeshRenderer>() == null) {
			B.Add<MeshRenderer>(t.parent.gameObject);
		}
	}

	// A canvas at local height y on Dora; Brush canvases start blank, Scribble ones start empty
	// and are revealed by strokes.
	static RenderTexturePainter Painter(GameObject dora, string path, float y, bool brush)
	{
		Transform t = Path(dora.transform, "root/body/face/" + path);
		t.localPosition = new Vector3(0, y, 0);
		RenderTexturePainter p = B.Add<RenderTexturePainter>(t.gameObject);
		p.paintType = brush ? RenderTexturePainter.PaintType.Brush : RenderTexturePainter.PaintType.Scribble;
		p.paintShader = Shader.Find("Painter/Paint Shader");
		p.scribbleShader = Shader.Find("Painter/Scribble Shader");
		return p;
	}

	/// <summary>
	/// Finds or makes each object along path.
	/// </summary>
	static Transform Path(Transform t, string path)
	{
		foreach (string n in path.Split('/')) {
			Transform c = t.Find(n);
			t = c != null ? c : B.Obj(n, t).transform;
		}
		return t;
	}
}
