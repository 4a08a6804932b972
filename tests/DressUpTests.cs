/*
 * Drives the DressUp scene with helpers borrowed from MakeUpTests (Enter, Choose, Until, To and
 * the panel path prefixes), and reads the result through DataManager's PartsTransform, keyed by
 * part name, and each part's SpriteRenderer. The local Enter starts from Map(2), taps DressUp and
 * waits until the current character stands at the local origin. The tests cover the intro, putting
 * on one item per category, how a dress, a top and trousers replace each other, reset and locked
 * items, saving on Done, and headwear that hides under a dress.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The DressUp scene (build index 5), reached from the Map: one test a job, then the rules they rest on.
/// </summary>
public class DressUpTests
{
	/// <summary>
	/// The second panel's path prefix; item names are appended to it to click an item.
	/// </summary>
	const string Second = MakeUpTests.Second;

	/// <summary>
	/// The Map with DressUp open, then a tap on its area and the intro played out.
	/// </summary>
	static GameRun Enter()
	{
		GameRun g = new GameRun().Map(2);
		g.Run("tap Map/DressUp");
		MakeUpTests.Until(g, delegate { return g.Scene == "DressUp" && DressUpSceneManager.Instance.CurrentCharacter.localPosition == Vector3.zero; });
		return g;
	}

	static Transform Part(string key)
	{
		return DataManager.Instance.PartsTransform[key];
	}

	static string Sprite(string key)
	{
		// A part with no sprite gives null, so a test can assert that a part was cleared.
		Sprite s = Part(key).GetComponent<SpriteRenderer>().sprite;
		return s == null ? null : s.name;
	}

	[Fact]
	public void IntroBringsFriendsInAndOutThenThePanelOnTheMadeUpCharacter()
	{
		// MakeUp is played first with hair_5, so the test can check that hair5_f carries over into
		// DressUp.
		GameRun g = MakeUpTests.Enter();
		MakeUpTests.Choose(g, "hair", "hair_5");
		g.Run("click Canvas/AnchorTopRight/Done");
		MakeUpTests.To(g, "Map");
		g.Run("tap Map/DressUp");
		Transform nicki = null;
		// nicki is captured inside the wait so that the next wait can watch it being switched off.
		MakeUpTests.Until(g, delegate { return g.Scene == "DressUp" && (nicki = g.Find("DressUp/BeginAnim/nicki").transform).localPosition == g.Find("DressUp/BeginAnim/NickiPos").transform.localPosition; });
		Assert.Equal("dora_m2_whichoneshould", g.Find("DressUp/BeginAnim/TalkingDora").GetComponent<Animator>().CurrentState);
		Assert.Equal(g.Find("DressUp/BeginAnim/JasminePos").transform.localPosition, g.Find("DressUp/BeginAnim/jasmine").transform.localPosition);
		Assert.Equal(g.Find("DressUp/BeginAnim/NickiPos").transform.localPosition, g.Find("DressUp/BeginAnim/nicki").transform.localPosition);
		Assert.Equal("jasmine_m2_show", g.Find("DressUp/BeginAnim/jasmine").GetComponent<Animator>().CurrentState);
		Assert.Equal("nicki_home_breath", g.Find("DressUp/BeginAnim/nicki").GetComponent<Animator>().CurrentState);
		MakeUpTests.Until(g, delegate { return !nicki.gameObject.activeSelf; });
		Assert.False(g.Find("DressUp/BeginAnim/jasmine").activeSelf);
		// 1.6 s after the friends leave, the first panel has reached ShowPos, its category buttons
		// exist, and the character stands at the origin.
		g.Run("wait 1.6");
		Assert.Equal(g.Find("Canvas/AnchorLeft/ShowPos").transform.localPosition, g.Find("Canvas/AnchorLeft/1stSelectPanel").transform.localPosition);
		Assert.NotNull(g.Find(MakeUpTests.First + "necklace"));
		Assert.NotNull(g.Find(MakeUpTests.First + "dress"));
		Assert.Equal(Vector3.zero, DressUpSceneManager.Instance.CurrentCharacter.localPosition);
		Assert.Equal("hair5_f", Sprite("_f"));
	}

	/// <summary>
	/// Each row gives the category, the item, a part key, the sprite name that part should get and
	/// the particle path under DressUp/Particles; shoes and earrings check one side's part and
	/// particles.
	/// </summary>
	[Theory]
	[InlineData("cloth", "cloth_1", "_body", "cloth1_body", "cloth")]
	[InlineData("pants", "pants_3", "_belt", "pants3_belt", "pants")]
	[InlineData("dress", "dress_4", "_calf_l", "dress4_calf_l", "dress")]
	[InlineData("shoes", "shoes_3", "shoes_r", "shoes3_r", "shoes/right")]
	[InlineData("headwear", "headwear_1", "headwear", "headwear1", "headwear")]
	[InlineData("earrings", "earrings_1", "earrings_l", "earrings1_l", "earrings/left")]
	[InlineData("necklace", "necklace_3", "necklace", "necklace3", "necklace")]
	public void PuttingOnAnItemSetsItsPartsAndSparkles(string type, string item, string part, string sprite, string particles)
	{
		GameRun g = Enter();
		MakeUpTests.Choose(g, type, item);
		Assert.Equal(sprite, Sprite(part));
		Assert.True(Part(part).gameObject.activeSelf);
		Assert.True(g.Find("DressUp/Particles/" + particles).GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void DressReplacesTopAndTrousersAndATopTakesItOff()
	{
		GameRun g = Enter();
		MakeUpTests.Choose(g, "cloth", "cloth_1");
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		MakeUpTests.Choose(g, "pants", "pants_1");
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		// A dress hides the belt and empties the cloth and pants sprite lists.
		MakeUpTests.Choose(g, "dress", "dress_4");
		Assert.Equal("dress4_arm_l", Sprite("_arm_l"));
		Assert.Equal("dress4_hip", Sprite("_hip"));
		Assert.False(Part("_belt").gameObject.activeSelf);
		Assert.Empty(DataManager.Instance.AllSprites[ChangeSpriteType.cloth]);
		Assert.Empty(DataManager.Instance.AllSprites[ChangeSpriteType.pants]);
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		// A top afterward empties the dress list and hides the hip and forearm parts, while the
		// forearm's parent MeshRenderer stays enabled.
		MakeUpTests.Choose(g, "cloth", "cloth_3");
		Assert.Equal("cloth3_body", Sprite("_body"));
		Assert.False(Part("_hip").gameObject.activeSelf);
		Assert.False(Part("_forearm_l").gameObject.activeSelf);
		Assert.True(Part("_forearm_l").parent.GetComponent<MeshRenderer>().enabled);
		Assert.Empty(DataManager.Instance.AllSprites[ChangeSpriteType.dress]);
		// A second click on the cloth_3 already worn leaves a single SecondType:cloth3 line and no
		// playing cloth particles.
		g.Run("wait 1\nclick " + Second + "cloth_3\nwait 0.5");
		Assert.Equal(1, g.Count("SecondType:cloth3"));
		Assert.False(g.Find("DressUp/Particles/cloth").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void ResetBackAndLockedItem()
	{
		GameRun g = Enter();
		MakeUpTests.Choose(g, "shoes", "shoes_1");
		// TemplateBtn takes the shoes off: the left part is hidden and the right part's sprite is
		// null.
		g.Run("click " + Second + "TemplateBtn");
		Assert.False(Part("shoes_l").gameObject.activeSelf);
		Assert.Null(Sprite("shoes_r"));
		// shoes_2 is locked, so the click opens VideoCheck and the lock stays shown.
		g.Run("click " + Second + "shoes_2\nwait 1");
		Assert.NotNull(g.Find("VideoCheck(Clone)"));
		Assert.True(g.Find(Second + "shoes_2/lock").activeSelf);
		// Closing the check and going back returns the first panel to ShowPos and Done to DonePos.
		g.Run("click VideoCheck(Clone)/PopUp/Close\nwait 1\nclick Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Assert.Equal(g.Find("Canvas/AnchorLeft/ShowPos").transform.position, g.Find("Canvas/AnchorLeft/1stSelectPanel").transform.position);
		Assert.Equal(g.Find("Canvas/AnchorTopRight/DonePos").transform.localPosition, g.Find("Canvas/AnchorTopRight/Done").transform.localPosition);
	}

	[Fact]
	public void DoneSavesProgressThreeWithTheDressedCharacter()
	{
		GameRun g = Enter();
		MakeUpTests.Choose(g, "cloth", "cloth_1");
		Transform dressed = DressUpSceneManager.Instance.CurrentCharacter;
		// Done saves progress 3 and hands DataManager the dressed character transform itself; the
		// Map then shows the PartyDecoration Tips.
		g.Run("click Canvas/AnchorTopRight/Done");
		MakeUpTests.To(g, "Map");
		Assert.Equal(3, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
		Assert.Same(dressed, DataManager.Instance.MainCharacter);
		Assert.Equal("cloth1_body", dressed.Find("root/body/top_body/top_body/body").GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(g.Find("Map/PartyDecoration/Tips").activeSelf);
	}

	[Fact]
	public void BigHeadwearHidesUnderAHatDressUntilTheDressIsResetOrTakenOff()
	{
		GameRun g = Enter();
		// headwear_4 hides under dress_1, which has a head sprite of its own. TemplateBtn brings
		// it back, dress_4 leaves it shown, dress_1 hides it again, and putting on pants shows it
		// once more with its sprite kept.
		MakeUpTests.Choose(g, "headwear", "headwear_4");
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		MakeUpTests.Choose(g, "dress", "dress_1");
		Assert.Equal("dress1_head", Sprite("_head"));
		Assert.False(Part("headwear").gameObject.activeSelf);
		g.Run("click " + Second + "TemplateBtn");
		Assert.True(Part("headwear").gameObject.activeSelf);
		Assert.Equal("headwear4", Sprite("headwear"));
		g.Run("click " + Second + "dress_4\nwait 0.5");
		Assert.True(Part("headwear").gameObject.activeSelf);
		g.Run("click " + Second + "dress_1\nwait 0.5");
		Assert.False(Part("headwear").gameObject.activeSelf);
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		MakeUpTests.Choose(g, "pants", "pants_1");
		Assert.True(Part("headwear").gameObject.activeSelf);
		Assert.Equal("headwear4", Sprite("headwear"));
	}
}
