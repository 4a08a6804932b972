/*
 * Drives the PillowDesign scene from the Map at progress 4: first making the pillow with ruler,
 * pen, scissors, needle and cotton, then decorating it and saving its picture. The Cloth and
 * Stitch scripts are the making steps as GameRun commands, and Made runs both cloths and the
 * stitching and presses Done once. Fill, Pick and Stickers read back image fills, choose items and
 * count sticker clones. Tests check fills, active parts, sprites, sticker transforms, the saved
 * texture and progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The PillowDesign scene (build index 7), reached from the Map: one test a job, then the rules
/// they rest on.
/// </summary>
public class PillowDesignTests
{
	const string First = "Canvas/AnchorLeft/1stSelectPanel/Viewport/Content/";
	const string Second = "Canvas/AnchorLeft/2ndSelectPanel/Viewport/Content/";
	const string Tools = "Canvas/Tools/";
	/// <summary>
	/// The ruler head is the drag handle inside the ruler's scroll view. Each Cloth side drags it
	/// 260 to the right.
	/// </summary>
	const string Head = Tools + "ruler/Scroll View/Viewport/Content/head";
	const string Cloth2 = "Scene/Pillow/Cloth2/";
	/// <summary>
	/// Word stickers are added to Cloth2 as Words(Clone) objects.
	/// </summary>
	const string Sticker = Cloth2 + "Words(Clone)";

	/// <summary>
	/// One cloth: the ruler head to its end and the pen along each side (bottom, right, top, left),
	/// then the scissors along the four strips around it.
	/// </summary>
	const string Cloth =
		"drag " + Head + " 260 0\nwait 0.5\ndrag " + Tools + "pen 400 0\nwait 1\n" +
		"drag " + Head + " 260 0\nwait 0.5\ndrag " + Tools + "pen 0 400\nwait 1\n" +
		"drag " + Head + " 260 0\nwait 0.5\ndrag " + Tools + "pen -400 0\nwait 1\n" +
		"drag " + Head + " 260 0\nwait 0.5\ndrag " + Tools + "pen 0 -400\nwait 1\n" +
		"drag " + Tools + "scissor 0 200 5\ndrag " + Tools + "scissor -150 0 120\n" +
		"drag " + Tools + "scissor 330 180 5\ndrag " + Tools + "scissor 0 150 120\n" +
		"drag " + Tools + "scissor -180 30 5\ndrag " + Tools + "scissor -150 0 120\n" +
		"drag " + Tools + "scissor -30 -180 5\ndrag " + Tools + "scissor 0 -150 120\nwait 1\n";

	/// <summary>
	/// The needle along three sides, the six cotton pieces into the pillow, then the final stitch.
	/// </summary>
	const string Stitch =
		"drag " + Tools + "needle 400 0\nwait 0.5\ndrag " + Tools + "needle 0 400\nwait 0.5\ndrag " + Tools + "needle -400 0\nwait 1\n" +
		"drag " + Tools + "cotton/cotton1 0 380 5\ndrag " + Tools + "cotton/cotton2 0 380 5\ndrag " + Tools + "cotton/cotton3 0 380 5\n" +
		"drag " + Tools + "cotton/cotton4 0 380 5\ndrag " + Tools + "cotton/cotton5 0 380 5\ndrag " + Tools + "cotton/cotton6 0 380 5\nwait 1\n" +
		"drag " + Tools + "needle 0 500 500\nwait 1";

	/// <summary>
	/// The Map at progress 4, a tap on its pillow area, the intro played out and the ruler arrived.
	/// </summary>
	static GameRun Enter()
	{
		GameRun g = new GameRun().Map(4);
		// The ten-second wait covers the intro and the ruler's arrival at RulerPos/Pos1.
		g.Run("tap Map/PillowDesign\nwait 10");
		return g;
	}

	/// <summary>
	/// The pillow made, Done pressed once: the category panel is in.
	/// </summary>
	static GameRun Made()
	{
		GameRun g = Enter();
		// Two Cloth runs make both cloths, and Stitch then closes the pillow. The Done click
		// brings in the category panel.
		g.Run(Cloth + Cloth + Stitch + "\nclick Canvas/AnchorTopRight/Done\nwait 0.5");
		return g;
	}

	static float Fill(GameRun g, string path)
	{
		// fillAmount runs from 0 to 1, and the string images are checked through it.
		return g.Find(path).GetComponent<Image>().fillAmount;
	}

	static void Pick(GameRun g, string type, string item)
	{
		// Each pick opens the category, picks the item and goes back, so the next Pick starts from
		// the category panel.
		g.Run("click " + First + type + "\nwait 0.5\nclick " + Second + item + "\nwait 0.2\nclick Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 0.5");
	}

	[Fact]
	public void RulerPenScissorsNeedleCottonAndStitchMakeThePillow()
	{
		GameRun g = Enter();
		// After one cloth, all four side strings are full and its parts are cut away. Cloth2 sits
		// at the origin with an empty string1.
		Assert.Equal(g.Find(Tools + "RulerPos/Pos1").transform.localPosition, g.Find(Tools + "ruler").transform.localPosition);
		g.Run(Cloth);
		for (int i = 1; i <= 4; i++) {
			Assert.Equal(1f, Fill(g, Tools + "Cloth1Strings/string" + i));
			Assert.False(g.Find("Scene/Pillow/Cloth1/part" + i).activeSelf);
		}
		Assert.Equal(Vector3.zero, g.Find("Scene/Pillow/Cloth2").transform.localPosition);
		Assert.Equal(0f, Fill(g, Tools + "Cloth2Strings/string1"));
		// The scissors, put away for the second cloth, no longer pulse.
		Assert.Equal(Vector3.one, g.Find(Tools + "scissor").transform.localScale);

		// After the second cloth and the stitching, Cloth1 is gone, the cracks are closed, the top
		// is opaque, the pen lines are hidden, and Done shows with one guide_done sound.
		g.Run(Cloth + Stitch);
		Assert.False(g.Find("Scene/Pillow/Cloth1").activeSelf);
		// A side's stitch line is completed when the next side starts; the last one stays at its last drag.
		Assert.Equal(1f, Fill(g, Tools + "StitchStrings/string1"));
		Assert.Equal(1f, Fill(g, Tools + "StitchStrings/string2"));
		Assert.True(Fill(g, Tools + "StitchStrings/string3") > 0.9f);
		for (int i = 1; i <= 7; i++) {
			Assert.False(g.Find(Cloth2 + "crack/crack" + i).activeSelf);
		}
		Assert.True(g.Find(Cloth2 + "pillow_top").GetComponent<SpriteRenderer>().color.a >= 1f);
		Assert.False(g.Find(Cloth2 + "pillow_penstrings").activeSelf);
		Assert.True(g.Find("Canvas/AnchorTopRight/Done").activeSelf);
		Assert.Equal(1, g.Count("[sound] guide_done"));
	}

	[Fact]
	public void ColourShapeAndFigureSetThePillowsSpritesAndResetClearsThem()
	{
		GameRun g = Made();
		// Done has nudged Cloth2 to (1, 0, 0).
		Assert.Equal(new Vector3(1, 0, 0), g.Find("Scene/Pillow/Cloth2").transform.localPosition);
		Pick(g, "color", "color_1");
		Assert.Equal("color_1", g.Find(Cloth2 + "Color").GetComponent<SpriteRenderer>().sprite.name);
		Pick(g, "type", "type_3");
		Assert.Equal("type_3", g.Find(Cloth2 + "Type").GetComponent<SpriteRenderer>().sprite.name);
		// A shape hides pillow_top and a figure shows it again. Both use the Type renderer.
		Assert.False(g.Find(Cloth2 + "pillow_top").activeSelf);
		Pick(g, "figure", "figure_1");
		Assert.Equal("figure_1", g.Find(Cloth2 + "Type").GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(g.Find(Cloth2 + "pillow_top").activeSelf);

		// Resetting figure clears only the Type sprite, and the colour stays.
		g.Run("click " + First + "figure\nwait 0.5\nclick " + Second + "TemplateBtn\nwait 0.2");
		Assert.Null(g.Find(Cloth2 + "Type").GetComponent<SpriteRenderer>().sprite);
		Assert.Equal("color_1", g.Find(Cloth2 + "Color").GetComponent<SpriteRenderer>().sprite.name);
	}

	[Fact]
	public void StickersAreSelectedMovedRotatedPinchedAndDraggedOffToDelete()
	{
		GameRun g = Made();
		g.Run("click " + First + "word\nwait 0.5\nclick " + Second + "word_1\nwait 0.2");
		Transform pillow = g.Find("Scene/Pillow/Cloth2").transform;
		Transform first = g.Find(Sticker).transform;
		// One word sticker is added and the Rotate hint appears.
		Assert.Equal(1, Stickers(pillow));
		Assert.True(g.Find(Tools + "Rotate").activeSelf);

		// A background tap drops the EditLine, and a sticker tap adds it back.
		g.Run("tap Scene/BackGround");
		Assert.Null(first.Find("EditLine(Clone)"));
		g.Run("tap " + Sticker);
		Assert.NotNull(first.Find("EditLine(Clone)"));
		// Swiping the background rotates the selected sticker by 60 degrees, a pinch scales it by
		// 1.5, and a swipe of 100 by 100 moves it to local (1, 1). Rotating then hides the Rotate
		// hint and shows Zoom.
		g.Run("swipe Scene/BackGround 60 0 6\npinch " + Sticker + " 1.5\nswipe " + Sticker + " 100 100");
		Assert.Equal(60f, first.localEulerAngles.z, 1);
		Assert.Equal(1.5f, first.localScale.x, 2);
		Assert.Equal(new Vector2(1, 1), (Vector2)first.localPosition);
		Assert.False(g.Find(Tools + "Rotate").activeSelf);
		Assert.True(g.Find(Tools + "Zoom").activeSelf);

		// A second word_1 added and then swiped 400 off leaves one sticker, at local origin, and
		// reset removes every sticker.
		g.Run("click " + Second + "word_1\nwait 0.2\nswipe " + Sticker + " 400 0\nwait 0.1");
		Assert.Equal(1, Stickers(pillow));
		Assert.Equal(new Vector2(0, 0), (Vector2)g.Find(Sticker).transform.localPosition);
		g.Run("click " + Second + "TemplateBtn\nwait 0.1");
		Assert.Equal(0, Stickers(pillow));

		// A word dragged off while the decorations are picked frees the word's sprite.
		g.Run("click " + Second + "word_1\nwait 0.2\nclick Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 0.5\nclick " + First + "decorate\nwait 0.5\nswipe " + Sticker + " 400 0\nwait 0.1");
		Assert.Equal(0, Stickers(pillow));
		Assert.False(DataManager.Instance.AllSprites[ChangeSpriteType.Words].ContainsKey("word_1"));
	}

	/// <summary>
	/// Every direct child whose name ends in "(Clone)" counts, not only words.
	/// </summary>
	static int Stickers(Transform pillow)
	{
		int n = 0;
		for (int i = 0; i < pillow.childCount; i++) {
			n += pillow.GetChild(i).name.EndsWith("(Clone)") ? 1 : 0;
		}
		return n;
	}

	[Fact]
	public void DoneSavesThePillowPictureForTheFightAndProgressThenTheMap()
	{
		GameRun g = Made();
		Pick(g, "decorate", "decorate_1");
		// Done saves progress 5 and a 320 by 320 PillowTexture, and the PillowFight scene shows
		// that same texture object.
		g.Run("click Canvas/AnchorTopRight/Done\nwait 4");
		Assert.Equal("Map", g.Scene);
		Assert.Equal(5, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
		Texture tex = DataManager.Instance.PillowTexture;
		Assert.Equal(320, tex.width);
		Assert.Equal(320, tex.height);

		// The saved picture is the player's pillow in the fight.
		g.Run("tap Map/PillowFight\nwait 10");
		Assert.Same(tex, g.Find("Canvas/PlayerPillow").GetComponent<RawImage>().texture);
	}

	[Fact]
	public void TakePhotoLeavesTheViewInPlaceAndALockedItemOpensVideoCheck()
	{
		// The photo leaves the panels active and Scene's z at 0.
		GameRun g = Enter();
		g.Run("click Canvas/AnchorTopLeft/TakePhoto\nwait 1.5");
		Assert.Equal(1, g.Count("[sound] button_camera"));
		Assert.NotNull(g.Find("TakePhoto(Clone)/PopUp/Mask/Photo").GetComponent<RawImage>().texture);
		Assert.True(g.Find("Canvas/AnchorLeft").activeSelf);
		Assert.True(g.Find("Canvas/AnchorTopRight").activeSelf);
		Assert.Equal(0f, g.Find("Scene").transform.localPosition.z);

		g.Run("click TakePhoto(Clone)/PopUp/Close\nwait 1\n" + Cloth + Cloth + Stitch + "\nclick Canvas/AnchorTopRight/Done\nwait 0.5");
		// After making the pillow, the locked type_2 opens VideoCheck and leaves Type empty.
		g.Run("click " + First + "type\nwait 0.5\nclick " + Second + "type_2\nwait 1");
		Assert.NotNull(g.Find("VideoCheck(Clone)"));
		Assert.Null(g.Find(Cloth2 + "Type").GetComponent<SpriteRenderer>().sprite);
	}

	[Fact]
	public void TheRulerAdvancesOnlyOnceAndThePenFillNeverShrinks()
	{
		GameRun g = Enter();
		// A backward drag of the ruler does not move it back, and the pen stays at PenPos/Pos1.
		g.Run("drag " + Head + " 260 0\nwait 0.5\ndrag " + Head + " -40 0\nwait 0.5");
		Assert.Equal(g.Find(Tools + "PenPos/Pos1").transform.localPosition, g.Find(Tools + "pen").transform.localPosition);
		// A 150 pen drag fills half the first side, and a backward drag leaves the fill at 0.5 and
		// the next side at 0.
		g.Run("drag " + Tools + "pen 150 0\nwait 0.1");
		Assert.Equal(0.5f, Fill(g, Tools + "Cloth1Strings/string1"), 2);
		g.Run("drag " + Tools + "pen -100 0\nwait 0.1");
		Assert.Equal(0.5f, Fill(g, Tools + "Cloth1Strings/string1"), 2);
		Assert.Equal(0f, Fill(g, Tools + "Cloth1Strings/string2"));
	}

	[Fact]
	public void AScissorStrokeCutsAPartOnlyWhenItsAlphaReachesZero()
	{
		GameRun g = Enter();
		// This keeps the Cloth script up to its first scissor drag, so the ruler and pen steps
		// run.
		string lines = Cloth.Substring(0, Cloth.IndexOf("drag " + Tools + "scissor"));
		// A first-strip stroke with 95 as its third value, against 120 in Cloth, leaves part1
		// active and not yet fully faded.
		g.Run(lines + "drag " + Tools + "scissor 0 200 5\ndrag " + Tools + "scissor -150 0 95");
		SpriteRenderer part = g.Find("Scene/Pillow/Cloth1/part1").GetComponent<SpriteRenderer>();
		Assert.True(part.gameObject.activeSelf);
		Assert.True(part.color.a > 0f);
		// The short extra stroke brings part1's alpha to zero and cuts it, while part2 is
		// untouched.
		g.Run("drag " + Tools + "scissor 0 5 5");
		Assert.False(part.gameObject.activeSelf);
		Assert.True(g.Find("Scene/Pillow/Cloth1/part2").activeSelf);
	}

	[Fact]
	public void AFinalStitchShorterThanHalfASecondClosesNoCrack()
	{
		GameRun g = Enter();
		// This keeps Stitch up to its last drag, the final needle stitch.
		string stitch = Stitch.Substring(0, Stitch.LastIndexOf("drag"));
		// A final stitch with 25 as its third value leaves crack1 open. One with 60 closes crack1
		// and nothing more.
		g.Run(Cloth + Cloth + stitch + "drag " + Tools + "needle 0 250 25\nwait 1");
		Assert.True(g.Find(Cloth2 + "crack/crack1").activeSelf);
		g.Run("drag " + Tools + "needle 0 250 60\nwait 1");
		Assert.False(g.Find(Cloth2 + "crack/crack1").activeSelf);
		Assert.True(g.Find(Cloth2 + "crack/crack2").activeSelf);
	}
}
