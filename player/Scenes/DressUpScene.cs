using UnityEngine;
using B = Build;

/// <summary>
/// Build index 5: the DressUp scene (scene manager with the character, the intro with jasmine and
/// nicki, the sparkles; the UI with the two select panels).
/// </summary>
public static class DressUpScene
{
	public static void Build()
	{
		B.Camera();
		B.Add<DressUpUIManager>(MakeUpScene.Hud());
		DressUpSceneManager manager = MakeUpScene.Root<DressUpSceneManager>("DressUp", "bg_dressup", "dora_m2_whichoneshould", 6);
		Transform begin = manager.transform.Find("BeginAnim");
		// jasmine comes in from the right and nicki from the left, and they leave the same way.
		B.Add<Animator>(B.Obj("jasmine", begin, 10, -2));
		B.Add<Animator>(B.Obj("nicki", begin, -10, -2));
		B.Obj("JasminePos", begin, 2.5f, -2);
		B.Obj("NickiPos", begin, -4.5f, -2);
		MakeUpScene.Particles(manager.transform, "cloth", "pants", "dress", "shoes/left", "shoes/right", "headwear",
			"earrings/left", "earrings/right", "necklace");
	}
}
