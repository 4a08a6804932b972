/*
 * Drives the PartyDecoration scene from the Map at progress 3 with scripted clicks and waits, then
 * checks zoom, panel positions, room sprites, log lines and saved progress. Enter plays the intro,
 * and SpriteAt and CountChildren read the room back. Parts of the room under Scene/PartyDecoration
 * are picked from the first panel and items from the second. Done runs a tour that saves progress
 * and keeps the decorated room object, which a later visit puts back in place of the scene's own.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The PartyDecoration scene (build index 6), reached from the Map: one test a job, then the rules
/// they rest on.
/// </summary>
public class PartyDecorationTests
{
	const string First = "Canvas/AnchorLeft/1stSelectPanel/Viewport/Content/";
	const string Second = "Canvas/AnchorLeft/2ndSelectPanel/Viewport/Content/";
	/// <summary>
	/// This is the room's root in the scene. Item sprites sit on children such as sofa/mp_bl.
	/// </summary>
	const string Room = "Scene/PartyDecoration/";

	/// <summary>
	/// The Map at progress 3, a tap on its party area, and the intro played out.
	/// </summary>
	static GameRun Enter()
	{
		GameRun g = new GameRun().Map(3);
		// The nine-second wait covers the intro, after which Dora and the mask are gone.
		g.Run("tap Map/PartyDecoration\nwait 9");
		return g;
	}

	static Sprite SpriteAt(GameRun g, string path)
	{
		return g.Find(path).GetComponent<SpriteRenderer>().sprite;
	}

	[Fact]
	public void IntroThenThePartPanel()
	{
		GameRun g = Enter();
		// The scene reports its name as ParyDecoration, and the later scene checks here use the
		// same string.
		Assert.Equal("ParyDecoration", g.Scene);
		Assert.Equal(1, g.Count("[sound] dora_m3_letsdeco"));
		Assert.False(g.Find("Scene/BeginAnim/TalkingDora").activeSelf);
		Assert.False(g.Find("Canvas/Mask").activeSelf);
		Assert.Equal(new Vector3(80, 0, 0), g.Find("Canvas/AnchorLeft/1stSelectPanel").transform.localPosition);
		Assert.Equal(new Vector3(-60, -60, 0), g.Find("Canvas/AnchorTopRight/Done").transform.localPosition);
		// Every part named in PARTY_DEC_ORDER has an active button in the first panel.
		foreach (string part in PartyDecorateSceneManager.PARTY_DEC_ORDER) {
			Assert.True(g.Find(First + part).activeSelf);
		}
	}

	[Fact]
	public void APartZoomsInItsItemIsSetResetClearsAndBackZoomsOut()
	{
		GameRun g = Enter();
		// A part click scales the room to 1.3 and moves it onto MPPos in world space, with the
		// item panel at (80, 0).
		g.Run("click " + First + "mp_bl\nwait 1");
		Transform zone = g.Find("Scene/PartyDecoration").transform;
		Assert.Equal(1.3f, zone.localScale.x, 3);
		Assert.Equal(g.Find("Scene/ZoomPositions/Bottom/MPPos").transform.position, zone.position);
		Assert.Equal(new Vector3(80, 0, 0), g.Find("Canvas/AnchorLeft/2ndSelectPanel").transform.localPosition);

		// The item sprite is set by name, and reset clears it to null.
		g.Run("click " + Second + "mp_bl_1\nwait 0.5");
		Assert.Equal("mp_bl_1", SpriteAt(g, Room + "sofa/mp_bl").name);
		g.Run("click " + Second + "TemplateBtn\nwait 0.2");
		Assert.Null(SpriteAt(g, Room + "sofa/mp_bl"));

		// Back restores scale one, local origin and the part panel.
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Assert.Equal(Vector3.one, zone.localScale);
		Assert.Equal(Vector3.zero, zone.localPosition);
		Assert.Equal(new Vector3(80, 0, 0), g.Find("Canvas/AnchorLeft/1stSelectPanel").transform.localPosition);
	}

	[Fact]
	public void ALockedItemOpensVideoCheck()
	{
		GameRun g = Enter();
		// A locked item opens VideoCheck and leaves the upstairs sprite unset.
		g.Run("click " + First + "up_bl\nwait 1");
		Assert.True(g.Find(Second + "up_bl_2/lock").activeSelf);
		g.Run("click " + Second + "up_bl_2\nwait 1");
		Assert.NotNull(g.Find("VideoCheck(Clone)"));
		Assert.Null(SpriteAt(g, Room + "upstairs/upstair_bl"));
	}

	[Fact]
	public void DoneToursTheRoomSavesProgressAndKeepsTheRoom()
	{
		GameRun g = Enter();
		// 0.7 s into the tour the side, photo, store and map controls are hidden, and the scene
		// has not changed yet.
		g.Run("click " + First + "food_tab\nwait 1\nclick " + Second + "food_tab_1\nwait 0.5\nclick Canvas/AnchorTopRight/Done\nwait 0.7");
		Assert.False(g.Find("Canvas/AnchorLeft").activeSelf);
		Assert.False(g.Find("Canvas/AnchorTopLeft/TakePhoto").activeSelf);
		Assert.False(g.Find("Canvas/AnchorTopRight/Store").activeSelf);
		Assert.False(g.Find("Canvas/AnchorTopRight/Map").activeSelf);
		Assert.Equal("ParyDecoration", g.Scene);

		// After another 11 s the Map is loaded, progress is 4 and the room survives as an inactive
		// root object with the chosen sprite.
		g.Run("wait 11");
		Assert.Equal("Map", g.Scene);
		Assert.Equal(4, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
		GameObject kept = g.Find("PartyDecoration");
		Assert.False(kept.activeSelf);
		Assert.Equal("food_tab_1", SpriteAt(g, "PartyDecoration/foodtable/food_tab").name);

		// The kept room comes back on the next visit, in place of the scene's own.
		g.Run("tap Map/PartyDecoration\nwait 9");
		Assert.Equal("food_tab_1", SpriteAt(g, Room + "foodtable/food_tab").name);
		// Exactly one child named PartyDecoration shows that the kept room replaced the scene's
		// room instead of being added beside it.
		Assert.Equal(1, CountChildren(g.Find("Scene").transform, "PartyDecoration"));
	}

	/// <summary>
	/// Only direct children are counted, and only by exact name.
	/// </summary>
	static int CountChildren(Transform t, string name)
	{
		int n = 0;
		for (int i = 0; i < t.childCount; i++) {
			n += t.GetChild(i).name == name ? 1 : 0;
		}
		return n;
	}

	[Fact]
	public void TakePhotoStoreAndMap()
	{
		GameRun g = Enter();
		// After the photo closes, Scene's z is back at 1.
		g.Run("click Canvas/AnchorTopLeft/TakePhoto\nwait 1.5");
		Assert.Equal(1, g.Count("[sound] button_camera"));
		g.Run("click TakePhoto(Clone)/PopUp/Close\nwait 1");
		Assert.Equal(1f, g.Find("Scene").transform.localPosition.z);

		g.Run("click Canvas/AnchorTopRight/Store\nwait 1");
		Assert.NotNull(g.Find("IAP(Clone)"));
		// Leaving through Map and confirming does not raise progress, which stays 3.
		g.Run("click IAP(Clone)/PopUp/Close\nwait 1\nclick Canvas/AnchorTopRight/Map\nwait 1\nclick BackToMap(Clone)/PopUp/Confirm\nwait 4");
		Assert.Equal("Map", g.Scene);
		Assert.Equal(3, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
	}

	[Fact]
	public void AFoodPartSlidesTheItemPanelToTheTableAndBackReturnsIt()
	{
		GameRun g = Enter();
		// Food parts send the item panel to TablePos and put BackBtn above it at y 400. Back
		// returns both and brings in the part panel.
		g.Run("click " + First + "food_st\nwait 1");
		Assert.Equal(g.Find("Canvas/AnchorLeft/TablePos").transform.position, g.Find("Canvas/AnchorLeft/2ndSelectPanel").transform.position);
		Assert.Equal(new Vector3(0, 400, 0), g.Find("Canvas/AnchorLeft/2ndSelectPanel/BackBtn").transform.localPosition);
		g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 1");
		Assert.Equal(new Vector3(-150, 0, 0), g.Find("Canvas/AnchorLeft/2ndSelectPanel").transform.localPosition);
		Assert.Equal(new Vector3(0, -400, 0), g.Find("Canvas/AnchorLeft/2ndSelectPanel/BackBtn").transform.localPosition);
		Assert.Equal(new Vector3(80, 0, 0), g.Find("Canvas/AnchorLeft/1stSelectPanel").transform.localPosition);
	}

	[Fact]
	public void DoneAgainDuringTheTourSavesAtOnce()
	{
		GameRun g = Enter();
		// A second Done one second into the tour reaches the Map within 3 s and saves 4, well
		// short of the 11 s a full tour takes.
		g.Run("click Canvas/AnchorTopRight/Done\nwait 1\nclick Canvas/AnchorTopRight/Done\nwait 3");
		Assert.Equal("Map", g.Scene);
		Assert.Equal(4, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
	}

	[Fact]
	public void TheItemAlreadyShownIsNotLoadedAgain()
	{
		GameRun g = Enter();
		// The log line SecondType:mp_ty_1 appears once across two clicks, so the second click does
		// not load the item again.
		g.Run("click " + First + "mp_ty\nwait 1\nclick " + Second + "mp_ty_1\nwait 0.5\nclick " + Second + "mp_ty_1\nwait 0.5");
		Assert.Equal(1, g.Count("SecondType:mp_ty_1"));
		Assert.Equal("mp_ty_1", SpriteAt(g, Room + "sofa/mp_ty").name);
	}
}
