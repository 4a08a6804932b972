using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The PillowFight scene (build index 8), reached from the Map: one test a job, then the rules they rest on.
/// </summary>
public class PillowFightTests
{
	const string Taps = "tap S/P/amy/amy\ntap S/P/jasmine/jasmine\ntap S/P/nicki/nicki\nwait 0.5\n";

	/// <summary>
	/// The Map at the given progress, its PillowFight area tapped, the intro played out: the rules are open.
	/// </summary>
	static GameRun Enter(int progress = 5)
	{
		GameRun g = new GameRun().Map(progress);
		g.Run("tap Map/PillowFight\nwait 12");
		return g;
	}

	/// <summary>
	/// Rules closed, boards in, level 1 banner and countdown over: the first wave is coming.
	/// </summary>
	static GameRun Play(int progress = 5)
	{
		GameRun g = Enter(progress);
		g.Run("click Confirm(Clone)/PopUp/Close\nwait 6.2");
		return g;
	}

	/// <summary>
	/// A player tapping at the three friends all the time, for about that many seconds.
	/// </summary>
	static void Fight(GameRun g, float seconds)
	{
		StringBuilder sb = new StringBuilder();
		for (float t = 0; t < seconds; t += 0.65f) {
			sb.Append(Taps);
		}
		g.Run(sb.ToString());
	}

	static string Text(GameRun g, string path)
	{
		return g.Find("Canvas/" + path).GetComponent<Text>().text;
	}

	static int Progress()
	{
		return PlayerPrefs.GetInt("GNIPJPLevelProgress", 1);
	}

	[Fact]
	public void IntroRulesBoardsBannerAndCountdown()
	{
		GameRun g = new GameRun().Map(5);
		g.Run("tap Map/PillowFight\nwait 5");
		TextMesh line = g.Find("S/BeginAnim/Words/Text").GetComponent<TextMesh>();
		Assert.Equal("Woops, hey!", line.text);
		Assert.True(g.Find("Canvas/Mask").activeSelf);
		g.Run("wait 7");
		Assert.Equal("Watch out,\nit's my turn", line.text);
		Assert.False(g.Find("S/BeginAnim/TalkingDora").activeSelf);
		Assert.False(g.Find("Canvas/Mask").activeSelf);
		Assert.Equal("You four are playing pillow fight.Get more scores and win the game!", g.Find("Confirm(Clone)/PopUp/Text").GetComponent<Text>().text);
		Assert.False(g.Find("Confirm(Clone)/PopUp/Confirm").activeSelf);

		g.Run("click Confirm(Clone)/PopUp/Close\nwait 2");
		Assert.Equal(new Vector3(250, 480, 0), g.Find("Canvas/Clock/Board").transform.localPosition);
		Assert.Equal(new Vector3(-250, 480, 0), g.Find("Canvas/Score/Board").transform.localPosition);
		Assert.Equal("level1", Text(g, "LevelBanner/Level"));
		g.Run("wait 4.2");
		string output = g.Output;
		int three = output.IndexOf("Play:InGame/3"), two = output.IndexOf("Play:InGame/2");
		Assert.True(output.IndexOf("Play:InGame/Ready") < three && three < two && two < output.IndexOf("Play:InGame/1"));
		Assert.True(output.IndexOf("Play:InGame/1") < output.IndexOf("Play:InGame/GO"));
		Assert.False(g.Find("Canvas/CountDown").activeSelf);
		Assert.Equal("10", Text(g, "Clock/Board/LeftTime"));
		g.Run("wait 1.5");
		Assert.True(int.Parse(Text(g, "Clock/Board/LeftTime")) < 10);
	}

	[Fact]
	public void TapsHitTheWaveAndSwingsHitThePlayer()
	{
		GameRun g = Enter();
		// Before GO the taps reach the scene but hit nobody.
		g.Run("click Confirm(Clone)/PopUp/Close\nwait 2\n" + Taps + Taps);
		Assert.Equal(0, g.Count("not contain") + g.Count("npchit"));
		// Left alone, the friends swing at the player.
		g.Run("wait 2.5\nwait 4");
		Assert.True(g.Count("Play:InGame/playerhit") >= 1);
		Fight(g, 4);
		int hits = g.Count("Play:InGame/npchit");
		Assert.True(hits >= 1);
		Assert.Equal(hits.ToString(), Text(g, "Score/Board/PlayerScore"));
		Assert.Equal(g.Count("Play:InGame/playerhit").ToString(), Text(g, "Score/Board/NPCScore"));
		// Taps on friends out of the wave, or on one already hit, change nothing.
		Assert.True(g.Count("not contain") > 0 && g.Count("can't click") > 0);
		Assert.True(int.Parse(Text(g, "Clock/Board/LeftTime")) < 6);
	}

	[Fact]
	public void FiveWinsSaveProgressAndConfirmReplays()
	{
		GameRun g = Play();
		Fight(g, 80);
		Assert.Equal(4, g.Count("Play:UI/congratulations"));
		Assert.Equal("level5", Text(g, "LevelBanner/Level"));
		Assert.Equal(1, g.Count("Play:InGame/gamewin"));
		Assert.True(g.Find("Canvas/PopUp/Win").activeSelf);
		Assert.False(g.Find("Canvas/PopUp/Lose").activeSelf);
		Assert.Equal("0", Text(g, "Score/Board/NPCScore"));
		Assert.Equal(6, Progress());

		g.Run("click Canvas/PopUp/Confirm\nwait 1.5");
		Assert.False(g.Find("Canvas/PopUp").activeSelf);
		Assert.Equal("level1", Text(g, "LevelBanner/Level"));
		Assert.Equal("0", Text(g, "Score/Board/PlayerScore"));
		Assert.Equal("10", Text(g, "Clock/Board/LeftTime"));
	}

	[Fact]
	public void ALossShowsLoseAndCloseGoesToTheMap()
	{
		GameRun g = Play();
		g.Run("wait 11");
		Assert.True(g.Find("Canvas/PopUp/Lose").activeSelf);
		Assert.False(g.Find("Canvas/PopUp/Win").activeSelf);
		Assert.Equal(0, g.Count("gamewin"));
		g.Run("click Canvas/PopUp/Close\nwait 3");
		Assert.Equal("Map", g.Scene);
		Assert.Equal(5, Progress());
	}

	[Fact]
	public void MapAndTakePhotoPauseDoneLeavesFromLevelTwo()
	{
		GameRun g = Play();
		g.Run("wait 1\nclick Canvas/AnchorTopRight/Map\nwait 1");
		Assert.True(g.Find("Canvas/Resume").activeSelf);
		string left = Text(g, "Clock/Board/LeftTime");
		int hits = g.Count("npchit");
		g.Run(Taps + "wait 3");
		Assert.Equal(left, Text(g, "Clock/Board/LeftTime"));
		Assert.Equal(hits, g.Count("npchit"));
		// Closing the prompt counts down again, then play goes on.
		g.Run("click BackToMap(Clone)/PopUp/Close\nwait 4.2");
		Assert.False(g.Find("Canvas/Resume").activeSelf);
		Assert.Equal(2, g.Count("Play:InGame/GO"));
		g.Run("wait 1");
		Assert.NotEqual(left, Text(g, "Clock/Board/LeftTime"));

		g.Run("click Canvas/AnchorTopLeft/TakePhoto\nwait 2");
		Assert.True(g.Find("Canvas/Resume").activeSelf);
		Assert.NotNull(g.Find("TakePhoto(Clone)"));
		g.Run("click TakePhoto(Clone)/PopUp/Close\nwait 4.2");
		Assert.Equal(3, g.Count("Play:InGame/GO"));

		// Done comes in with the level 2 banner.
		Assert.Equal(new Vector3(0, 300, 0), g.Find("Canvas/AnchorTopRight/Done").transform.localPosition);
		Fight(g, 10);
		Assert.Equal("level2", Text(g, "LevelBanner/Level"));
		Assert.Equal(new Vector3(0, -110, 0), g.Find("Canvas/AnchorTopRight/Done").transform.localPosition);
		g.Run("click Canvas/AnchorTopRight/Done\nwait 3");
		Assert.Equal("Map", g.Scene);
		Assert.Equal(6, Progress());
	}

	[Fact]
	public void CarriedOverRoomAndPillowAreUsed()
	{
		GameRun g = new GameRun().Map(5);
		GameObject room = new GameObject("PartyDecoration");
		new GameObject("Sticker").transform.SetParent(room.transform);
		room.SetActive(false);
		Object.DontDestroyOnLoad(room);
		Texture2D pillow = new Texture2D(8, 8);
		DataManager.Instance.PartyDecoration = room.transform;
		DataManager.Instance.PillowTexture = pillow;
		g.Run("tap Map/PillowFight\nwait 3");
		// The placeholder room is gone; the carried-over one stands in its place.
		Assert.Same(room, g.Find("S/PartyDecoration"));
		Assert.Same(g.Find("S").transform, room.transform.parent);
		Assert.True(room.activeSelf);
		Assert.Same(pillow, g.Find("Canvas/PlayerPillow").GetComponent<RawImage>().texture);
		Assert.Null(g.Find("Canvas/PlayerPillow").GetComponent<Image>());
	}

	[Fact]
	public void ATieLoses()
	{
		GameRun g = Play();
		// One point each, as the clock runs out.
		Build.Set(PillowFightSceneManager.Instance, "_npcScore", 1);
		Build.Set(PillowFightSceneManager.Instance, "_playerScore", 1);
		Build.Set(PillowFightSceneManager.Instance, "_leftTick", 1);
		g.Run("wait 0.1");
		Assert.True(g.Find("Canvas/PopUp/Lose").activeSelf);
	}

	[Fact]
	public void PauseIsRefusedBeforeTheBoardsAreIn()
	{
		GameRun g = new GameRun().Map(5);
		g.Run("tap Map/PillowFight\nwait 5\nclick Canvas/AnchorTopRight/Map\nwait 1");
		Assert.NotNull(g.Find("BackToMap(Clone)"));
		Assert.False(g.Find("Canvas/Resume").activeSelf);
	}
}
