using System.Collections.Generic;
using UnityEngine;
using B = Build;

/// <summary>
/// Build index 2, "Story": StoryUIManager with five comic panels off screen, their places under
/// "Pos", the Skip button and the five voice clips.
/// </summary>
public static class StoryScene
{
	public static void Build()
	{
		B.Camera();
		Transform ui = B.Canvas("Canvas").transform;
		StoryUIManager story = B.Add<StoryUIManager>(ui.gameObject);
		story._story = new List<AudioClip>();
		Transform pos = B.Obj("Pos", ui).transform;
		for (int i = 1; i <= 5; i++) {
			float x = i % 2 == 0 ? 190 : -190;
			float y = 380 - 190 * (i - 1);
			B.UI("Comic" + i, ui, x * 4, y);
			B.Obj("Pos" + i, pos, x, y);
			story._story.Add(B.Clip("story_" + i, 1.5f));
		}
		B.Button("Skip", B.Obj("AnchorTopRight", ui, 384, 568).transform, -80, -80);
	}
}
