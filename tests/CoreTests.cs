/*
 * Drives the game through GameRun scripts of waits, clicks, taps, keys, pinches and drags, then
 * checks scene objects, component state, saved prefs and the logged lines tagged [module],
 * [sound], [store], [alert] and so on. Each test builds its own GameRun, often advanced first with
 * Home() or Map(n), and reaches objects by slash-separated scene paths through Find, which returns
 * null for a missing object. The wait lengths are chosen to land just before or just after a
 * transition, so that both the state before it and the state after it can be asserted. The last
 * few tests build a small scene of their own with Place to exercise a single tool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the launch, Home, Story and Map scenes, the loading screen and the pop-ups.
/// </summary>
public class CoreTests
{
	/// <summary>
	/// Find's result is dereferenced directly, so a missing path throws a NullReferenceException
	/// instead of failing an assertion.
	/// </summary>
	static Vector3 At(GameRun g, string path)
	{
		return g.Find(path).transform.localPosition;
	}

	/// <summary>
	/// activeSelf is the object's own flag, so an object switched on under an inactive parent still
	/// counts as on.
	/// </summary>
	static bool On(GameRun g, string path)
	{
		return g.Find(path).activeSelf;
	}

	[Fact]
	public void LaunchOpensHomeAfterSixSecondsWithoutBar()
	{
		GameRun g = new GameRun();
		// The 5.9 s and 6.1 s checks bracket the six-second switch: no module line before it, the
		// studio module right after it, and during this first transition the loading bar's Base
		// stays hidden.
		g.Run("wait 5.9");
		Assert.Equal(0, g.Count("[module]"));
		g.Run("wait 0.2");
		Assert.Contains("[module] dailycare1.0_studio true", g.Lines);
		Assert.False(On(g, "Loading(Clone)/Base"));
		// Two seconds on, Home is the scene, the home module has been logged exactly once and the
		// Loading clone has been destroyed.
		g.Run("wait 2");
		Assert.Equal("Home", g.Scene);
		Assert.Equal(1, g.Count("[module] dailycare1.0_home true"));
		Assert.Null(g.Find("Loading(Clone)"));
	}

	[Fact]
	public void LoadingFillsTheBarThenEntersTheScene()
	{
		GameRun g = new GameRun().Home();
		// Play is clicked twice on purpose: the single button_play sound and the single story
		// module line checked below show that the second click starts no second load.
		g.Run("click Canvas/AnchorCenter/Play\nclick Canvas/AnchorCenter/Play\nwait 0.7");
		Image bar = g.Find("Loading(Clone)/Base/Canvas/Bar").GetComponent<Image>();
		// The fill is sampled at 0.7 s and again 0.5 s later; it must have grown by at least 0.1
		// without reaching 0.99, so the bar advances over time instead of jumping to full.
		float early = bar.fillAmount;
		Assert.True(On(g, "Loading(Clone)/Base"));
		g.Run("wait 0.5");
		Assert.InRange(bar.fillAmount, early + 0.1f, 0.99f);
		// Comic1's position is recorded while the loading screen is still up, so the test can show
		// that it moves once the story scene has been entered.
		Vector3 comic = At(g, "Canvas/Comic1");
		Assert.Equal(0, g.Count("[module] dailycare1.0_core_story_comic"));
		g.Run("wait 1");
		Assert.Null(g.Find("Loading(Clone)"));
		Assert.Equal(1, g.Count("[module] dailycare1.0_core_story_comic false"));
		Assert.NotEqual(comic, At(g, "Canvas/Comic1"));
		Assert.Equal(1, g.Count("[sound] button_play"));
	}

	[Fact]
	public void HomeIntroSlidesInGirlsAndButtons()
	{
		GameRun g = new GameRun();
		// At 7.3 s the intro is still running: Play is still disabled and the title has not yet
		// reached its Pos marker.
		g.Run("wait 7.3");
		Assert.False(g.Find("Canvas/AnchorCenter/Play").GetComponent<Button>().enabled);
		Assert.NotEqual(At(g, "Canvas/AnchorTop/Pos"), At(g, "Canvas/AnchorTop/Title"));
		// By 10.1 s the intro is done: the title, the bottom image and nicki sit exactly on their
		// Pos markers, dora is in her breath state, and every button has faded in to an alpha of
		// 1.
		g.Run("wait 2.8");
		Assert.Equal(At(g, "Canvas/AnchorTop/Pos"), At(g, "Canvas/AnchorTop/Title"));
		Assert.Equal(At(g, "Canvas/AnchorBottom/Pos"), At(g, "Canvas/AnchorBottom/BottomImg"));
		Assert.Equal(At(g, "Home/Character/NickiPos"), At(g, "Home/Character/nicki"));
		Assert.Equal("dora_home_breath", g.Find("Home/Character/dora").GetComponent<Animator>().CurrentState);
		Assert.Contains("[sound] title_voice 0.2", g.Lines);
		foreach (string b in new string[] { "AnchorCenter/Play", "AnchorTopRight/Sound", "AnchorBottomLeft/Store", "AnchorTopLeft/PrivatePolicy" }) {
			Assert.Equal(1f, g.Find("Canvas/" + b).GetComponent<Image>().color.a, 3);
		}
		Assert.True(g.Find("Canvas/AnchorCenter/Play").GetComponent<Button>().enabled);
		Assert.True(g.Find("Canvas/AnchorCenter/Play").transform.localScale.x > 1);
		// Four seconds later dora's animator has moved on from dora_home_breath to dora_home.
		g.Run("wait 4");
		Assert.Equal("dora_home", g.Find("Home/Character/dora").GetComponent<Animator>().CurrentState);
	}

	[Fact]
	public void HomeSoundMutesAndUnmutes()
	{
		GameRun g = new GameRun().Home();
		g.Run("click Canvas/AnchorTopRight/Sound\nwait 0.5");
		Assert.Equal("sound_off", g.Find("Canvas/AnchorTopRight/Sound").GetComponent<Image>().sprite.name);
		// The mute state is stored in the audio pref: -1 when off, 1 when on.
		Assert.Equal(-1, PlayerPrefs.GetInt("audio"));
		// Sound lines are counted while muted, so opening and closing RateUs must add none to the
		// count.
		int sounds = g.Count("[sound]");
		g.Run("click Canvas/AnchorBottomLeft/RateUs\nwait 0.6\nclick RateUs(Clone)/PopUp/Close\nwait 1");
		Assert.Equal(sounds, g.Count("[sound]"));
		g.Run("click Canvas/AnchorTopRight/Sound\nwait 0.5\nclick Canvas/AnchorTopLeft/PrivatePolicy");
		Assert.Equal("sound_on", g.Find("Canvas/AnchorTopRight/Sound").GetComponent<Image>().sprite.name);
		Assert.Equal(1, PlayerPrefs.GetInt("audio"));
		// After unmuting, the button sound of the PrivatePolicy click is the very last logged
		// line.
		Assert.Equal("[sound] button_common 0.2", g.Lines[g.Lines.Count - 1]);
	}

	[Fact]
	public void HomeRateUsRecordsTheClickAndRates()
	{
		GameRun g = new GameRun().Home();
		// Waiting 0.6 s lets the pop-up reach full scale and logs its opening sound.
		g.Run("click Canvas/AnchorBottomLeft/RateUs\nwait 0.6");
		Assert.Contains("[sound] pop_up_open 0.2", g.Lines);
		Assert.Equal(1f, g.Find("RateUs(Clone)/PopUp").transform.localScale.x, 3);
		// Confirm logs the rate line, stores rate_us as 1 and removes the pop-up.
		g.Run("click RateUs(Clone)/PopUp/Confirm\nwait 1");
		Assert.Contains("[rate] rate us", g.Lines);
		Assert.Equal(1, PlayerPrefs.GetInt("rate_us"));
		Assert.Null(g.Find("RateUs(Clone)"));
	}

	[Fact]
	public void HomeStoreAnswersUnpaidUntilTheTestPays()
	{
		GameRun g = new GameRun().Home();
		// With no store present, a purchase is logged as nothing bought and a LoadingMask covers
		// the screen until about two seconds later.
		g.Run("click Canvas/AnchorBottomLeft/Store\nwait 1.1\nclick IAP(Clone)/PopUp/Type1");
		Assert.Contains("[store] purchase com.studio.pjparty.fullversion: no store here, nothing bought", g.Lines);
		Assert.NotNull(g.Find("LoadingMask(Clone)"));
		g.Run("wait 2.1");
		Assert.Null(g.Find("LoadingMask(Clone)"));
		g.Run("click IAP(Clone)/PopUp/Type2\nwait 2.1\nclick IAP(Clone)/PopUp/Restore\nwait 2.1");
		Assert.Contains("[store] purchase com.studio.pjparty.allcontent: no store here, nothing bought", g.Lines);
		Assert.Equal(1, g.Count("[store] restore"));
		// None of the purchase attempts, nor the restore, unlocks any content.
		Assert.False(PayContentManager.Instance.GetUnlockAllContent());

		// A purchase success for the full version is raised directly twice; the UnlockAll event
		// must fire only once. The listener is removed before the assertions, since EventManager
		// is static and would otherwise keep the listener for later tests.
		int unlocks = 0;
		Action unlock = delegate() { unlocks++; };
		EventManager.AddListener("Events.UIEvents.UnlockAll", unlock);
		PluginManager.Instance.RaisePurchaseSuccess(PayContentManager.full_version);
		PluginManager.Instance.RaisePurchaseSuccess(PayContentManager.full_version);
		EventManager.RemoveListener("Events.UIEvents.UnlockAll", unlock);
		Assert.Equal(1, unlocks);
		Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
		Assert.True(PayContentManager.Instance.GetUnlockAllContent());
		// Once everything is owned, Type1 answers with an alert instead of another purchase
		// attempt.
		g.Run("click IAP(Clone)/PopUp/Type1");
		Assert.Contains("[alert] You've already purchased all items.", g.Lines);
	}

	[Fact]
	public void HomePrivacyAndTitleVoice()
	{
		GameRun g = new GameRun().Home();
		// Clicking the title voices it again, giving two title_voice lines in all, and the privacy
		// click logs a url line.
		g.Run("wait 1\nclick Canvas/AnchorTopLeft/PrivatePolicy\nclick Canvas/AnchorTop/Title\nwait 0.1");
		Assert.Contains("[url] http://www.studio.example/privacy/", g.Lines);
		Assert.Equal(2, g.Count("[sound] title_voice"));
	}

	[Fact]
	public void HomeEscapeAsksToQuit()
	{
		GameRun g = new GameRun();
		// At 7.5 s Escape opens no confirm; two seconds later the same key opens the quit
		// question.
		g.Run("wait 7.5\nkey Escape\nwait 0.6");
		Assert.Null(g.Find("Confirm(Clone)"));
		g.Run("wait 2\nkey Escape\nwait 0.6");
		Assert.Equal("Are you sure you want to quit this game?", g.Find("Confirm(Clone)/PopUp/Text").GetComponent<Text>().text);
		g.Run("click Confirm(Clone)/PopUp/Cancel\nwait 1");
		Assert.Null(g.Find("Confirm(Clone)"));
		// Cancel closes the confirm without asking to quit; only Confirm sets QuitRequested.
		Assert.False(EngineHost.QuitRequested);
		g.Run("key Escape\nwait 0.6\nclick Confirm(Clone)/PopUp/Confirm\nwait 1");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void StoryShowsFivePanelsThenTheMap()
	{
		GameRun g = new GameRun().Home();
		// 3.5 s after Play the first panel has reached Pos1, the second is still on its way, and
		// Skip is at scale 0.
		g.Run("click Canvas/AnchorCenter/Play\nwait 3.5");
		Assert.Equal(At(g, "Canvas/Pos/Pos1"), At(g, "Canvas/Comic1"));
		Assert.NotEqual(At(g, "Canvas/Pos/Pos2"), At(g, "Canvas/Comic2"));
		Assert.Equal(0f, g.Find("Canvas/AnchorTopRight/Skip").transform.localScale.x);
		// Skip has grown to full scale by 6.1 s.
		g.Run("wait 2.6");
		Assert.Equal(1f, g.Find("Canvas/AnchorTopRight/Skip").transform.localScale.x, 3);
		g.Run("wait 10.5");
		// last starts at -1, and IndexOf returns -1 for a missing line, so a missing story_i sound
		// fails at > last; this also forces story_1 to story_5 to appear in order.
		int last = -1;
		for (int i = 1; i <= 5; i++) {
			int at = g.Lines.IndexOf("[sound] story_" + i + " 0.2");
			Assert.True(at > last);
			last = at;
		}
		Assert.Equal("Map", g.Scene);
		Assert.Contains("[module] dailycare1.0_map false", g.Lines);
	}

	[Fact]
	public void StorySkipGoesToTheMap()
	{
		GameRun g = new GameRun().Home();
		// Skip at 6 s reaches the Map within 1.6 s; the further 10 s checks that the story does
		// not go on behind it: no second map module line and no story_5 sound.
		g.Run("click Canvas/AnchorCenter/Play\nwait 6\nclick Canvas/AnchorTopRight/Skip\nwait 1.6");
		Assert.Equal("Map", g.Scene);
		g.Run("wait 10");
		Assert.Equal(1, g.Count("[module] dailycare1.0_map false"));
		Assert.Equal(0, g.Count("story_5"));
	}

	[Fact]
	public void MapShowsProgressAndOpensUnlockedAreas()
	{
		// With Map(3), areas 0 to 2 are lit (red 1) and the rest are dimmed (0.73); xuanze shows
		// on the first two areas and Tips on the first three.
		GameRun g = new GameRun().Map(3);
		MapSceneManager map = g.Find("Map").GetComponent<MapSceneManager>();
		for (int i = 0; i < 6; i++) {
			Assert.Equal(i < 3 ? 1f : 0.73f, map.Materials[i].color.r, 3);
			Assert.Equal(i < 2, map.Animators[i].transform.Find("xuanze").gameObject.activeSelf);
			Assert.Equal(i < 3, map.Animators[i].transform.Find("Tips").gameObject.activeSelf);
		}
		Assert.True(g.Find("Map/PartyDecoration/particle").GetComponent<ParticleSystem>().isPlaying);
		// A tap on PillowDesign plays no UI/Select sound, while a tap on DressUp starts its Anim
		// state and voice and, 1.2 s later, DressUp is the current scene in LoadingManager.
		g.Run("tap Map/PillowDesign\nwait 1.2");
		Assert.Equal(0, g.Count("Play:UI/Select"));
		g.Run("tap Map/DressUp");
		Assert.Equal("Anim", g.Find("Map/DressUp").GetComponent<Animator>().CurrentState);
		Assert.Contains("[sound] DressUp 0.2", g.Lines);
		g.Run("wait 1.2");
		Assert.Equal(Scenes.DressUp, LoadingManager.CurrentScenes);
	}

	[Fact]
	public void MapMenuOpensClosesAndLeadsHome()
	{
		GameRun g = new GameRun().Map(1);
		// The second Menu click comes before the opening has finished and is ignored: one
		// menu_open and no menu_close.
		g.Run("click Canvas/AnchorTopLeft/Menu\nclick Canvas/AnchorTopLeft/Menu\nwait 0.4");
		Assert.Equal(1, g.Count("Play:UI/menu_open"));
		Assert.Equal(0, g.Count("Play:UI/menu_close"));
		// After 0.4 s the items have fanned out to their open spots, for example RateUs at (80,
		// -440) and Home at (180, -80).
		Assert.Equal(new Vector3(80, -440, 0), At(g, "Canvas/AnchorTopLeft/RateUs"));
		Assert.Equal(new Vector3(180, -80, 0), At(g, "Canvas/AnchorTopLeft/Home"));
		g.Run("click Canvas/AnchorTopLeft/Sound\nwait 0.1");
		Assert.Equal(-1, PlayerPrefs.GetInt("audio"));
		Assert.Equal("sound_off", g.Find("Canvas/AnchorTopLeft/Sound").GetComponent<Image>().sprite.name);
		g.Run("click Canvas/AnchorTopLeft/RateUs\nwait 0.6\nclick RateUs(Clone)/PopUp/Close\nwait 1");
		g.Run("click Canvas/AnchorTopLeft/Store\nwait 0.6");
		Assert.NotNull(g.Find("IAP(Clone)"));
		// Closing the menu hides Sound again and brings Home back to (80, -200).
		g.Run("click IAP(Clone)/PopUp/Close\nwait 1\nclick Canvas/AnchorTopLeft/Menu\nwait 0.4");
		Assert.Equal(1, g.Count("Play:UI/menu_close"));
		Assert.False(On(g, "Canvas/AnchorTopLeft/Sound"));
		Assert.Equal(new Vector3(80, -200, 0), At(g, "Canvas/AnchorTopLeft/Home"));
		g.Run("click Canvas/AnchorTopLeft/Home\nwait 2");
		Assert.Equal("Home", g.Scene);
		Assert.Equal(2, g.Count("[module] dailycare1.0_home true"));
	}

	[Fact]
	public void MapResetAsksThenClearsProgress()
	{
		GameRun g = new GameRun().Map(4);
		// The test first plays PartyDecoration and returns to the Map before resetting.
		g.Run("tap Map/PartyDecoration\nwait 9");
		LoadingManager.Loading(Scenes.Map);
		g.Run("wait 2\nclick Canvas/AnchorTopLeft/Menu\nwait 0.4\nclick Canvas/AnchorTopLeft/Reset\nwait 0.6");
		Assert.Equal("Are you sure you want to reset this game?", g.Find("Confirm(Clone)/PopUp/Text").GetComponent<Text>().text);
		// Cancel leaves the Map in place; Confirm then writes progress 1 and returns to Home.
		g.Run("click Confirm(Clone)/PopUp/Cancel\nwait 1\nclick Canvas/AnchorTopLeft/Reset\nwait 0.6");
		Assert.Equal("Map", g.Scene);
		g.Run("click Confirm(Clone)/PopUp/Confirm\nwait 3\nprefs");
		Assert.Contains("[prefs] GNIPJPLevelProgress = 1", g.Lines);
		Assert.Equal("Home", g.Scene);
		LoadingManager.Loading(Scenes.Map);
		// A second reset from progress 1 also ends at Home, DataManager still holds the character
		// and the decoration, and the decoration scene (ParyDecoration) still builds its sofa.
		g.Run("wait 2\nclick Canvas/AnchorTopLeft/Menu\nwait 0.4\nclick Canvas/AnchorTopLeft/Reset\nwait 0.6\nclick Confirm(Clone)/PopUp/Confirm\nwait 3");
		Assert.Equal("Home", g.Scene);
		Assert.True(DataManager.Instance.MainCharacter != null);
		Assert.True(DataManager.Instance.PartyDecoration != null);
		LoadingManager.Loading(Scenes.ParyDecoration);
		g.Run("wait 9");
		Assert.NotNull(g.Find("Scene/PartyDecoration/sofa"));
	}

	[Fact]
	public void ConfirmLayoutsAndCallbacks()
	{
		GameRun g = new GameRun().Home();
		string got = "";
		// onlyText shows only Close, with the text at the centre; Close runs the first callback.
		ConfirmPopUp.ShowConfirm("Only text", ConfirmPopUp.ConfirmType.onlyText, delegate() { got += "1"; }, delegate() { got += "2"; });
		g.Run("wait 0.6");
		Assert.True(ConfirmPopUp.Opened);
		Assert.True(On(g, "Confirm(Clone)/PopUp/Close") && !On(g, "Confirm(Clone)/PopUp/Confirm") && !On(g, "Confirm(Clone)/PopUp/Cancel"));
		Assert.Equal(Vector3.zero, At(g, "Confirm(Clone)/PopUp/Text"));
		g.Run("click Confirm(Clone)/PopUp/Close\nwait 1");
		Assert.Equal("1", got);
		Assert.False(ConfirmPopUp.Opened);
		// With confirm, Confirm moves to (0, -120) and Cancel is hidden; with confirmandcancel,
		// Confirm moves to (161, -120) next to Cancel.
		ConfirmPopUp.ShowConfirm("Sure?", ConfirmPopUp.ConfirmType.confirm, delegate() { got += "1"; }, delegate() { got += "2"; });
		g.Run("wait 0.6");
		Assert.Equal(new Vector3(0, -120, 0), At(g, "Confirm(Clone)/PopUp/Confirm"));
		Assert.False(On(g, "Confirm(Clone)/PopUp/Cancel"));
		g.Run("click Confirm(Clone)/PopUp/Confirm\nwait 1");
		ConfirmPopUp.ShowConfirm("Sure?", ConfirmPopUp.ConfirmType.confirmandcancel, delegate() { got += "1"; }, delegate() { got += "2"; });
		g.Run("wait 0.6");
		Assert.Equal(new Vector3(161, -120, 0), At(g, "Confirm(Clone)/PopUp/Confirm"));
		g.Run("click Confirm(Clone)/PopUp/Cancel\nwait 1");
		// got ends up as "112": Close and Confirm each ran the first callback, and Cancel ran the
		// second.
		Assert.Equal("112", got);
	}

	[Fact]
	public void BackToMapAndVideoCheck()
	{
		GameRun g = new GameRun().Home();
		bool unlocked = false;
		VideoCheck.ShowCheck("2_pen_2", delegate() { unlocked = true; });
		// Without a connection, confirming the video check shows an alert; a reward raised
		// afterward for the same key does not run the unlock callback, and the pop-up is gone.
		g.Run("wait 0.6\nclick VideoCheck(Clone)/PopUp/Confirm\nwait 1");
		Assert.Contains("[alert] Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.", g.Lines);
		PluginManager.Instance.RaiseAdReward("2_pen_2", 1, false);
		Assert.False(unlocked);
		Assert.Null(g.Find("VideoCheck(Clone)"));
		int rated = 0;
		// RateUs Confirm runs its callback once, and BackToMap Confirm runs its callback and moves
		// to the Map.
		RateUsManager.Show(delegate() { rated++; });
		g.Run("wait 0.6\nclick RateUs(Clone)/PopUp/Confirm\nwait 1");
		Assert.Equal(1, rated);
		bool back = false;
		BackToMap.Show(delegate() { back = true; });
		g.Run("wait 0.6\nclick BackToMap(Clone)/PopUp/Confirm\nwait 2");
		Assert.True(back);
		Assert.Equal("Map", g.Scene);
	}

	[Fact]
	public void TakePhotoCapturesSavesAndFailsToShare()
	{
		GameRun g = new GameRun().Home();
		// The Home root is tagged ScenesView before the photo is taken; the two callbacks run in
		// the order pre, then post, within 0.1 s.
		g.Find("Home").tag = "ScenesView";
		string order = "";
		TakePhoto.Show(delegate() { order += "pre"; }, delegate() { order += "post"; });
		g.Run("wait 0.1");
		Assert.Equal("prepost", order);
		Assert.Contains("[sound] button_camera 0.2", g.Lines);
		Texture photo = g.Find("TakePhoto(Clone)/PopUp/Mask/Photo").GetComponent<RawImage>().texture;
		Assert.Equal(768, photo.width);
		// The second byte 0xD8 belongs to the JPEG start-of-image marker, so the screenshot is
		// written as JPEG.
		byte[] jpg = File.ReadAllBytes(Path.Combine(g.Dir, "screenshot.jpg"));
		Assert.Equal(0xD8, jpg[1]);
		// Save writes the photo into the Album folder and shows an alert; Facebook sharing fails
		// with an alert.
		g.Run("wait 1\nclick TakePhoto(Clone)/PopUp/Save\nclick TakePhoto(Clone)/PopUp/Facebook");
		Assert.True(File.Exists(Path.Combine(g.Dir, "Album", "Girls_Night_In-PJ_Party.jpg")));
		Assert.Contains("[alert] Photo saved in album.", g.Lines);
		Assert.Contains("[alert] Fail to share. Please check your setting.", g.Lines);
	}

	[Fact]
	public void LoadingMaskShowsAndGoes()
	{
		GameRun g = new GameRun();
		// Remove(0) while no mask is shown must pass without harm.
		LoadingMask.Remove(0);
		LoadingMask.Show();
		// Remove(0.5) takes half a second to act: the mask is still there at 0.4 s and gone by 0.6
		// s.
		LoadingMask.Remove(0.5f);
		g.Run("wait 0.4");
		Assert.NotNull(g.Find("LoadingMask(Clone)"));
		g.Run("wait 0.2");
		Assert.Null(g.Find("LoadingMask(Clone)"));
		// A Show after a pending Remove keeps the mask past the 0.5 s delay; a Remove(0) afterward
		// clears it within 0.1 s.
		LoadingMask.Show();
		LoadingMask.Remove(0.5f);
		LoadingMask.Show();
		g.Run("wait 0.6");
		Assert.NotNull(g.Find("LoadingMask(Clone)"));
		LoadingMask.Remove(0);
		g.Run("wait 0.1");
		Assert.Null(g.Find("LoadingMask(Clone)"));
	}

	[Fact]
	public void GestureAnimPopsInAndGoesOnATap()
	{
		GameRun g = new GameRun();
		g.Place(delegate() {
			Build.Camera();
			GameObject root = Build.Canvas("Gesture");
			GestureAnim gesture = Build.Add<GestureAnim>(root);
			gesture.mask = Build.UI("mask", root.transform).GetComponent<Image>();
			gesture.container = Build.Obj("container", root.transform, 0, 100).transform;
			gesture.container.localScale = Vector3.one * 1.5f;
		});
		// The container was set to scale 1.5 and pops in from smaller: it is still between 0.1 and
		// 1.4 at 0.2 s and back at 1.5 by 0.6 s. A click during the pop-in leaves it open; a click
		// after it destroys the whole Gesture root.
		g.Run("wait 0.2\nclick Gesture/mask");
		Assert.InRange(g.Find("Gesture/container").transform.localScale.x, 0.1f, 1.4f);
		g.Run("wait 0.4");
		Assert.Equal(1.5f, g.Find("Gesture/container").transform.localScale.x, 3);
		g.Run("click Gesture/mask\nwait 0.1");
		Assert.Null(g.Find("Gesture"));
	}

	[Fact]
	public void ZoomToolPinchesAndRotates()
	{
		GameRun g = new GameRun();
		g.Place(delegate() {
			Build.Camera();
			GameObject pic = Build.Obj("pic");
			Build.Box(pic, 2, 2);
			ZoomTool zoom = Build.Add<ZoomTool>(pic);
			zoom.Mask = -1;
			zoom.RotateSprite = Build.Obj("sprite", pic.transform).transform;
			Build.Box(Build.Obj("handle", pic.transform, 1.5f, 0), 0.5f, 0.5f);
		});
		// A pinch of 1.5 on pic grows its scale to between 1.1 and 2.
		g.Run("pinch pic 1.5");
		Assert.InRange(g.Find("pic").transform.localScale.x, 1.1f, 2f);
		bool ended = false;
		Action<bool> end = delegate(bool v) { ended = v; };
		EventManager.AddListener<bool>("Events.UIEvents.HandleZoomAnim", end);
		// Swiping the handle rotates the sprite child to 60 degrees on z and raises HandleZoomAnim
		// with true.
		g.Run("swipe pic/handle 0 60 3");
		EventManager.RemoveListener<bool>("Events.UIEvents.HandleZoomAnim", end);
		Assert.Equal(60f, g.Find("pic/sprite").transform.localEulerAngles.z, 1);
		Assert.True(ended);
	}

	[Fact]
	public void MakeupCleanToolErasesWhereItIsDragged()
	{
		GameRun g = new GameRun();
		RenderTexturePainter painter = null;
		g.Place(delegate() {
			Build.Camera();
			painter = Build.Add<RenderTexturePainter>(Build.Obj("face"));
			painter.paintType = RenderTexturePainter.PaintType.Brush;
			Texture2D skin = new Texture2D(64, 64);
			Color[] px = new Color[64 * 64];
			Array.Fill(px, Color.white);
			skin.SetPixels(px);
			painter.sourceTexture = skin;
			GameObject tool = Build.UI("cleaner", Build.Canvas("Canvas").transform);
			Build.Add<UGUIDrag>(tool);
			Build.Add<MakeupCleanTool>(tool).painterCanvas = new RenderTexturePainter[] { painter };
		});
		// Init runs after Place has set the white source texture; the first show then reports all
		// 4096 (64 x 64) pixels painted.
		painter.Init();
		g.Run("show face\ndrag Canvas/cleaner 16 0 4\nwait 0.5\nshow face");
		// After dragging the cleaner 16 units, between 2000 and 3800 pixels remain painted: some
		// have been erased, but not all.
		List<string> shown = g.Lines.FindAll(delegate(string l) { return l.StartsWith("face (0,0) painted="); });
		Assert.Equal("face (0,0) painted=4096", shown[0]);
		int left = int.Parse(shown[1].Substring("face (0,0) painted=".Length));
		Assert.InRange(left, 2000, 3800);
	}

	[Fact]
	public void SavePillowToolCapturesTheMiddleOfTheScreen()
	{
		GameRun g = new GameRun();
		RawImage img = null;
		g.Place(delegate() {
			Camera cam = Build.Camera();
			img = Build.Graphic<RawImage>("pillow", Build.Canvas("Canvas").transform);
			Build.Add<SavePillowTool>(cam.gameObject).img = img;
		});
		// The capture is 300 x 200, and BeginSavePillow stays true over several frames before it
		// is cleared.
		SavePillowTool.Width = 300;
		SavePillowTool.Height = 200;
		SavePillowTool.BeginSavePillow = true;
		g.Run("wait 0.02");
		Texture first = img.texture;
		g.Run("wait 0.05");
		SavePillowTool.BeginSavePillow = false;
		// The pillow texture kept by DataManager is the latest capture and is also the one shown
		// in img.
		Assert.Equal(300, DataManager.Instance.PillowTexture.width);
		Assert.Same(DataManager.Instance.PillowTexture, img.texture);
		// Each frame's capture frees the one before it.
		Assert.NotNull(first);
		// Unity's overloaded == makes a destroyed texture compare equal to null, even though the
		// C# reference, checked by NotNull above, is still set.
		Assert.True(first == null);
	}
}
