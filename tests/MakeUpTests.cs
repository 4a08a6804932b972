/*
 * Drives the MakeUp scene from the Map with scripted clicks, drags and waits, then checks the
 * styled character's parts, painted canvas counts, tool and panel positions, log lines and saved
 * progress. Until is the shared poll: it advances the game in 0.1 s steps until a condition holds,
 * then asserts it, so a stuck scene fails instead of hanging. Enter, To and Choose build on Until
 * and are internal, so other classes in the assembly can call them. State is read through
 * MakeUpSceneManager.Instance.CurrentCharacter and DataManager.Instance. Several tests fire
 * EventSystem.Click calls back to back so that the clicks land with no game time between them.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The MakeUp scene (build index 4), reached from the Map: one test a job, then the rules they rest on.
/// </summary>
public class MakeUpTests
{
	/// <summary>
	/// First holds the category buttons, Second the item buttons of the open category, and Tools
	/// the tool objects named type + "tool" plus hidePos.
	/// </summary>
	internal const string First = "Canvas/AnchorLeft/1stSelectPanel/Viewport/Content/";
	internal const string Second = "Canvas/AnchorLeft/2ndSelectPanel/Viewport/Content/";
	const string Tools = "Canvas/AnchorRight/tool/";

	/// <summary>
	/// Runs the game a tenth of a second at a time until done holds (at most max seconds).
	/// </summary>
	internal static void Until(GameRun g, Func<bool> done, float max = 20)
	{
		// The condition is checked before every step, so an already-true condition costs no time.
		// With the default max of 20, the loop runs at most about 200 steps, since t adds up 0.1
		// in floating point. The final assert fails the test if the condition still does not hold.
		for (float t = 0; t < max && !done(); t += 0.1f) {
			g.Run("wait 0.1");
		}
		Assert.True(done());
	}

	/// <summary>
	/// The Map at the given progress, then a tap on its MakeUp area and the intro played out.
	/// </summary>
	internal static GameRun Enter(int progress = 1)
	{
		GameRun g = new GameRun().Map(progress);
		g.Run("tap Map/MakeUp");
		// The character sits at x 10 during the intro, so its reaching local zero marks the intro
		// as over.
		Until(g, delegate { return g.Scene == "MakeUp" && MakeUpSceneManager.Instance.CurrentCharacter.localPosition == Vector3.zero; });
		return g;
	}

	/// <summary>
	/// Runs until the scene is loaded and the loading screen gone.
	/// </summary>
	internal static void To(GameRun g, string scene)
	{
		// The scene name alone is not enough: the Loading(Clone) overlay must also be gone before
		// the test clicks anything.
		Until(g, delegate { return g.Scene == scene && g.Find("Loading(Clone)") == null; });
	}

	internal static void Choose(GameRun g, string type, string item)
	{
		// The 1 s lets the item panel slide in after the category click, and the 0.4 s lets the
		// chosen tool arrive.
		g.Run("click " + First + type + "\nwait 1\nclick " + Second + item + "\nwait 0.4");
	}

	/// <summary>
	/// A part of the styled character, by its path under the character's root.
	/// </summary>
	static Transform Part(string path)
	{
		// Transform.Find returns null for a missing path, so a wrong path surfaces as a
		// NullReferenceException at the caller.
		return MakeUpSceneManager.Instance.CurrentCharacter.Find("root/body/" + path);
	}

	/// <summary>
	/// The painted pixel count `show` prints for a canvas under the face.
	/// </summary>
	static int Painted(GameRun g, string canvas)
	{
		// The show path is built from the current character's name under MakeUp/Character/Pos1.
		// The parsing matches FacePaintTests: the count after "painted=" ends the line, and no
		// marker counts as 0.
		g.Run("show MakeUp/Character/Pos1/" + MakeUpSceneManager.Instance.CurrentCharacter.name + "/root/body/face/" + canvas);
		string line = g.Lines[g.Lines.Count - 1];
		int at = line.IndexOf("painted=");
		return at < 0 ? 0 : int.Parse(line.Substring(at + 8));
	}

	static string Sprite(string path)
	{
		Sprite s = Part(path).GetComponent<SpriteRenderer>().sprite;
		// A part with no sprite gives null, which the reset test relies on.
		return s == null ? null : s.name;
	}

	[Fact]
	public void IntroTalksThenPanelAndCharacterComeIn()
	{
		GameRun g = new GameRun().Map(1);
		g.Run("tap Map/MakeUp");
		Animator talking = null;
		// The lambda stores the talking Animator as it polls and stops once the state leaves
		// dora_breath, which is the moment the talk begins.
		Until(g, delegate { return g.Scene == "MakeUp" && (talking = g.Find("MakeUp/BeginAnim/TalkingDora").GetComponent<Animator>()).CurrentState != "dora_breath"; });
		Assert.Equal("dora_m1_heymakeup", talking.CurrentState);
		Assert.Equal(g.Find("MakeUp/BeginAnim/TalkingPos").transform.localPosition, talking.transform.localPosition);
		Assert.True(g.Find("MakeUp/BeginAnim/Words").activeSelf);
		Assert.True(g.Find("Canvas/Mask").activeSelf);
		// While Dora talks, the character is held off to the side at x 10.
		Assert.Equal(10f, MakeUpSceneManager.Instance.CurrentCharacter.localPosition.x);
		// The wait ends when Dora's object is switched off. The further 1.6 s covers the mask
		// fading and the panel, Done and character sliding in.
		Until(g, delegate { return !talking.gameObject.activeSelf; });
		Assert.Equal("dora_breath", talking.CurrentState);
		g.Run("wait 1.6");
		Assert.False(g.Find("Canvas/Mask").activeSelf);
		Assert.Equal(g.Find("Canvas/AnchorLeft/ShowPos").transform.localPosition, g.Find("Canvas/AnchorLeft/1stSelectPanel").transform.localPosition);
		Assert.Equal(g.Find("Canvas/AnchorTopRight/DonePos").transform.localPosition, g.Find("Canvas/AnchorTopRight/Done").transform.localPosition);
		Assert.Equal(Vector3.zero, MakeUpSceneManager.Instance.CurrentCharacter.localPosition);
		Assert.Equal(1, g.Count("[sound] dora_m1_heymakeup"));
		Assert.NotNull(g.Find(First + "necklace"));
		// The default brow is hidden and drawn on its canvas instead.
		Assert.False(Part("face/brow/brow/brow").gameObject.activeSelf);
		Assert.Equal(1200, Painted(g, "brow/brow/browCanvas"));
	}

	/// <summary>
	/// The columns are category, item, the expected tool sprite, the vertical drag distance, the
	/// canvas that must gain paint and an optional second canvas. For example, eyeshadow paints
	/// both the shadow canvas and the closed-eye canvas.
	/// </summary>
	[Theory]
	[InlineData("eyeshadow", "eyeshadow_1", "eyeshadowtool", 225, "lash/eyeShadowCanvas", "lash/eye_c/eyeCloseCanvas")]
	[InlineData("brow", "brow_3", "browtool", 245, "brow/brow/browCanvas", null)]
	[InlineData("eyeliners", "eyeliners_1", "eyelinerstool", 220, "lash/lash/eyelinersCanvas", null)]
	[InlineData("blusher", "blusher_1", "blushertool", 185, "face/face/blusherCanvas", null)]
	[InlineData("lips", "lips_3", "lips_3tool", 160, "mouth_u/mouth_u/mouth_u/upperlipCanvas", "mouth_d/mouth_d/mouth_d/lowerlipCanvas")]
	public void ToolSlidesInAndPaintsTheFace(string type, string item, string tool, int up, string canvas, string canvas2)
	{
		GameRun g = Enter();
		// Painting is measured as growth over the starting count, because the brow canvas already
		// holds 1200 pixels.
		int before = Painted(g, canvas);
		Choose(g, type, item);
		// The tool rests at local zero both after sliding in and after the drag, so a drag returns
		// the tool to its resting place.
		Assert.Equal(Vector3.zero, g.Find(Tools + type + "tool").transform.localPosition);
		Assert.Equal(tool, g.Find(Tools + type + "tool/toolImg").GetComponent<Image>().sprite.name);
		g.Run("drag " + Tools + type + "tool -294 " + up + "\nwait 0.5");
		Assert.True(Painted(g, canvas) > before);
		if (canvas2 != null) {
			Assert.True(Painted(g, canvas2) > 0);
		}
		Assert.Equal(Vector3.zero, g.Find(Tools + type + "tool").transform.localPosition);
	}

	[Fact]
	public void DragOnAStyleALaterLoadPurgedPaintsNothingAndThrowsNothing()
	{
		GameRun g = Enter();
		Choose(g, "eyeshadow", "eyeshadow_1");
		// Two taps within one load: eyeshadow_3 comes in and purges eyeshadow_1, the one chosen.
		EventSystem.Click(g.Find(Second + "eyeshadow_3"));
		EventSystem.Click(g.Find(Second + "eyeshadow_1"));
		g.Run("wait 0.5\ndrag " + Tools + "eyeshadowtool -294 225\nwait 0.5");
		Assert.Equal(0, Painted(g, "lash/eyeShadowCanvas"));
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Choose(g, "lips", "lips_3");
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Choose(g, "eyeshadow", "eyeshadow_3");
		// Back, lips, and a drag of the eyeshadow tool as it slides out: lips have no pictures for eyeshadow_3.
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nclick " + First + "lips\ndrag " + Tools + "eyeshadowtool -294 160\nwait 1");
		Assert.Equal(0, Painted(g, "mouth_u/mouth_u/mouth_u/upperlipCanvas"));
		Assert.False(g.Find(Tools + "eyeshadowtool").activeSelf);
		Assert.Equal(0, g.Count("Exception"));
	}

	[Fact]
	public void HairHeadwearEarringsAndNecklaceSwapSprites()
	{
		GameRun g = Enter();
		Choose(g, "earrings", "earrings_1");
		Assert.Equal("earrings1_l", Sprite("face/face/face/earringLeft"));
		Assert.Equal("earrings1_r", Sprite("face/face/face/earringRight"));
		Assert.True(g.Find("MakeUp/Particles/earrings/right").GetComponent<ParticleSystem>().isPlaying);
		// A half already in from an earlier tap is reused, and the other earrings still go once the rest is in.
		DataManager.Instance.AllSprites[ChangeSpriteType.earrings].Add("earrings3_l", UnityEngine.Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 100f));
		g.Run("click " + Second + "earrings_3\nwait 0.5");
		// The right earring comes in, and earrings1_l is dropped from the cache when the style
		// changes.
		Assert.Equal("earrings3_r", Sprite("face/face/face/earringRight"));
		Assert.False(DataManager.Instance.AllSprites[ChangeSpriteType.earrings].ContainsKey("earrings1_l"));
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Choose(g, "hair", "hair_3");
		// hair_3 sets the front and rear hair sprites, turns off the default hair mesh and hides
		// the right earring.
		Assert.Equal("hair3_f", Sprite("face/hair2/hair2/frontHair"));
		Assert.Equal("hair3_b", Sprite("face/hair3/hair3/hair3/rearHair"));
		Assert.False(Part("face/hair1/hair1").GetComponent<MeshRenderer>().enabled);
		Assert.False(Part("face/face/face/earringRight").gameObject.activeSelf);
		// hair_5 changes the front hair and shows the right earring again.
		g.Run("click " + Second + "hair_5\nwait 0.5");
		Assert.Equal("hair5_f", Sprite("face/hair2/hair2/frontHair"));
		Assert.True(Part("face/face/face/earringRight").gameObject.activeSelf);
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Choose(g, "headwear", "headwear_4");
		Assert.Equal("headwear4", Sprite("face/headwear_11/headwear_11/headwear"));
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Choose(g, "necklace", "necklace_3");
		Assert.Equal("necklace3", Sprite("body/necklace"));
		Assert.True(Part("body/necklace").gameObject.activeSelf);
		// Back and on to hair before the lipstick pictures are in: they are still kept for lips.
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1\nclick " + First + "lips\nwait 1");
		// The three clicks land together, with no time for the lips_3 pictures to load. The check
		// afterwards shows that lips_down_3 still arrived for lips.
		EventSystem.Click(g.Find(Second + "lips_3"));
		EventSystem.Click(g.Find("Canvas/AnchorLeft/2ndSelectPanel/BackBtn"));
		EventSystem.Click(g.Find(First + "hair"));
		g.Run("wait 1");
		Assert.NotNull(MakeUpSceneManager.GetMakeUpSprite(MakeUpSceneManager.MakeUpType.lips, "lips_down_3"));
		Assert.Equal(0, g.Count("Exception"));
	}

	[Fact]
	public void ResetClearsTheCategoryAndBackHidesTheTool()
	{
		GameRun g = Enter();
		Choose(g, "blusher", "blusher_1");
		// The drag and the reset share one Run. Reset empties the blusher canvas.
		g.Run("drag " + Tools + "blushertool -294 185\nwait 0.5\nclick " + Second + "TemplateBtn");
		Assert.Equal(0, Painted(g, "face/face/blusherCanvas"));
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		// Back hides the tool at hidePos and returns the category panel to ShowPos. The positions
		// are compared in world space.
		Assert.False(g.Find(Tools + "blushertool").activeSelf);
		Assert.Equal(g.Find(Tools + "hidePos").transform.localPosition, g.Find(Tools + "blushertool").transform.localPosition);
		Assert.Equal(g.Find("Canvas/AnchorLeft/ShowPos").transform.position, g.Find("Canvas/AnchorLeft/1stSelectPanel").transform.position);
		Choose(g, "blusher", "blusher_3");
		g.Run("click " + Second + "blusher_1\nwait 0.4");
		// One pulse runs on the tool on screen, however often it came in or changed style.
		Assert.Equal(1, g.Find(Tools + "blushertool").transform.DOKill());
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Choose(g, "hair", "hair_3");
		// Resetting hair clears and hides the front hair sprite and brings back the default hair
		// mesh and flag.
		g.Run("click " + Second + "TemplateBtn");
		Assert.False(Part("face/hair2/hair2/frontHair").gameObject.activeSelf);
		Assert.Null(Sprite("face/hair2/hair2/frontHair"));
		Assert.True(Part("face/hair1/hair1").GetComponent<MeshRenderer>().enabled);
		Assert.True(DataManager.IsDefaultHair);
	}

	[Fact]
	public void LockedItemOpensVideoCheckAndStaysLocked()
	{
		GameRun g = Enter();
		g.Run("click " + First + "lips\nwait 1");
		// lips_2 is locked and lips_3 is not.
		Assert.True(g.Find(Second + "lips_2/lock").activeSelf);
		Assert.False(g.Find(Second + "lips_3/lock").activeSelf);
		g.Run("click " + Second + "lips_2\nwait 1");
		Assert.NotNull(g.Find("VideoCheck(Clone)"));
		// Confirming VideoCheck logs one alert, and afterwards lips_2 is still locked, no item is
		// current and the lips tool never appears.
		g.Run("click VideoCheck(Clone)/PopUp/Confirm\nwait 1");
		Assert.Equal(1, g.Count("[alert]"));
		Assert.True(g.Find(Second + "lips_2/lock").activeSelf);
		Assert.Equal("", MakeUpSceneManager.CurrentSubType);
		Assert.False(g.Find(Tools + "lipstool").activeSelf);
	}

	[Fact]
	public void DoneKeepsTheStyledCharacterAndOpensDressUp()
	{
		GameRun g = Enter();
		Choose(g, "hair", "hair_3");
		Transform styled = MakeUpSceneManager.Instance.CurrentCharacter;
		// Done from progress 1 saves 2 and hands over the same styled Transform as MainCharacter,
		// switched off. The DressUp scene then builds from it, with hair3_f on the "_f" part.
		g.Run("click Canvas/AnchorTopRight/Done");
		To(g, "Map");
		Assert.Equal(2, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
		Assert.Same(styled, DataManager.Instance.MainCharacter);
		Assert.False(styled.gameObject.activeSelf);
		Assert.True(g.Find("Map/DressUp/Tips").activeSelf);
		g.Run("tap Map/DressUp");
		To(g, "DressUp");
		Assert.Equal("hair3_f", DataManager.Instance.PartsTransform["_f"].GetComponent<SpriteRenderer>().sprite.name);
	}

	[Fact]
	public void PhotoStoreAndMapButtons()
	{
		GameRun g = Enter();
		// The photo leaves the character at local zero, and the Store opens IAP.
		g.Run("click Canvas/AnchorTopLeft/TakePhoto\nwait 1");
		Assert.Equal(1, g.Count("[sound] button_camera"));
		Assert.NotNull(g.Find("TakePhoto(Clone)/PopUp/Mask/Photo").GetComponent<RawImage>().texture);
		Assert.Equal(Vector3.zero, MakeUpSceneManager.Instance.CurrentCharacter.localPosition);
		g.Run("click TakePhoto(Clone)/PopUp/Close\nwait 1\nclick Canvas/AnchorTopRight/Store\nwait 1");
		Assert.NotNull(g.Find("IAP(Clone)"));
		g.Run("click IAP(Clone)/PopUp/Close\nwait 1");
		Choose(g, "necklace", "necklace_1");
		Transform main = DataManager.Instance.MainCharacter;
		// Leaving through Map and confirming keeps progress at 1 (the GetInt default covers an
		// unsaved key) and keeps the MainCharacter reference.
		g.Run("click Canvas/AnchorTopRight/Map\nwait 1\nclick BackToMap(Clone)/PopUp/Confirm");
		To(g, "Map");
		Assert.Equal(1, PlayerPrefs.GetInt("GNIPJPLevelProgress", 1));
		Assert.Same(main, DataManager.Instance.MainCharacter);
	}

	[Fact]
	public void ResetClearsTheCanvasOfTheToolOnScreenOnALaterVisit()
	{
		// Progress 2 means Done leaves it unchanged, so the second visit comes back to the same
		// scene state.
		GameRun g = Enter(2);
		Choose(g, "eyeshadow", "eyeshadow_1");
		g.Run("click Canvas/AnchorTopRight/Done");
		To(g, "Map");
		g.Run("tap Map/MakeUp");
		Until(g, delegate { return g.Scene == "MakeUp" && MakeUpSceneManager.Instance.CurrentCharacter.localPosition == Vector3.zero; });
		// The item chosen on the first visit is still the current one, so choosing it again only shows the tool.
		Choose(g, "eyeshadow", "eyeshadow_1");
		// A drag on the tool shown again still paints, and reset then clears that canvas.
		g.Run("drag " + Tools + "eyeshadowtool -294 225\nwait 0.5");
		Assert.True(Painted(g, "lash/eyeShadowCanvas") > 0);
		g.Run("click " + Second + "TemplateBtn");
		Assert.Equal(0, Painted(g, "lash/eyeShadowCanvas"));
	}

	[Fact]
	public void HairThatCoversTheRightEarringKeepsItHiddenWhenEarringsChange()
	{
		GameRun g = Enter();
		Choose(g, "hair", "hair_3");
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		// Earrings chosen after covering hair still get their right sprite, but the right earring
		// stays hidden while the left one shows.
		Choose(g, "earrings", "earrings_3");
		Assert.Equal("earrings3_r", Sprite("face/face/face/earringRight"));
		Assert.False(Part("face/face/face/earringRight").gameObject.activeSelf);
		Assert.True(Part("face/face/face/earringLeft").gameObject.activeSelf);
	}

	[Fact]
	public void SameItemAgainIsIgnoredUntilReset()
	{
		GameRun g = Enter();
		Choose(g, "necklace", "necklace_1");
		// The part is hidden by hand. Clicking the same item leaves it hidden because the click is
		// ignored, while a reset followed by the same click applies it again.
		Part("body/necklace").gameObject.SetActive(false);
		g.Run("click " + Second + "necklace_1\nwait 0.5");
		Assert.False(Part("body/necklace").gameObject.activeSelf);
		g.Run("click " + Second + "TemplateBtn\nclick " + Second + "necklace_1\nwait 0.5");
		Assert.True(Part("body/necklace").gameObject.activeSelf);
		Assert.Equal("necklace1", Sprite("body/necklace"));
	}

	[Fact]
	public void BuyingAllContentUnlocksTheOpenPanel()
	{
		GameRun g = Enter();
		// The purchase is raised while the eyeshadow panel and IAP are both open.
		g.Run("click " + First + "eyeshadow\nwait 1\nclick Canvas/AnchorTopRight/Store\nwait 1");
		PluginManager.Instance.RaisePurchaseSuccess(PayContentManager.all_content);
		g.Run("wait 0.1");
		// The open panel updates at once: eyeshadow_2 loses its lock and gains an icon particle.
		Assert.False(g.Find(Second + "eyeshadow_2/lock").activeSelf);
		Assert.NotNull(g.Find(Second + "eyeshadow_2/IconParticle(Clone)"));
		// After closing IAP, eyeshadow_2 becomes current and its tool appears.
		g.Run("click IAP(Clone)/PopUp/Close\nwait 1\nclick " + Second + "eyeshadow_2\nwait 1");
		Assert.Equal("eyeshadow_2", MakeUpSceneManager.CurrentSubType);
		Assert.True(g.Find(Tools + "eyeshadowtool").activeSelf);
	}

	[Fact]
	public void LevelProgressOnlyMovesForward()
	{
		// Done at progress 3 leaves progress at 3, so finishing only moves progress up.
		GameRun g = Enter(3);
		g.Run("click Canvas/AnchorTopRight/Done");
		To(g, "Map");
		Assert.Equal(3, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
	}
}
