/*
 * Drives the FacePaintFriends scene through scripted taps, clicks, drags and waits on a GameRun,
 * then checks positions, animator states, sprites, painted pixel counts, log lines and saved
 * progress. Enter and Zoomed build the starting states: Enter plays the intro at progress 6, and
 * Zoomed goes on to pull the rope and zoom onto amy, so the tests that paint or pick items start
 * from Zoomed. At, Anim and Painted read values back from the scene by path, with Friends as the
 * prefix for every friend. Each test builds its own GameRun from the Map.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The FacePaintFriends scene (build index 9), reached from the Map: one test a job, then the rules they rest on.
/// </summary>
public class FacePaintTests
{
	/// <summary>
	/// Item buttons sit under these two contents: the first panel lists the face paint styles, and
	/// the second lists the pens and its TemplateBtn.
	/// </summary>
	const string First = "Canvas/AnchorLeft/1stSelectPanel/Viewport/Content/";
	const string Second = "Canvas/AnchorLeft/2ndSelectPanel/Viewport/Content/";
	/// <summary>
	/// Each friend's Animator is on a child with the friend's own name, so paths go Friends + name
	/// + "/" + name.
	/// </summary>
	const string Friends = "S/Content/Character/";

	/// <summary>
	/// The Map at progress 6, its FacePaint area tapped, the intro played out.
	/// </summary>
	static GameRun Enter()
	{
		// The ten-second wait covers the whole intro: the intro test sees the mask and talking
		// Dora still up at 4 s and gone by 10 s.
		GameRun g = new GameRun().Map(6);
		g.Run("tap Map/FacePaint\nwait 10");
		return g;
	}

	/// <summary>
	/// The light pulled off and amy's face zoomed in, the side bar open.
	/// </summary>
	static GameRun Zoomed()
	{
		GameRun g = Enter();
		// The rope comes first because a face tap is ignored while the light is on. The 0.6 s lets
		// the light go off, and the 1.6 s lets the zoom and the panel slide finish.
		g.Run("tap S/Content/RopeRoot/Rope\nwait 0.6\ntap " + Friends + "amy\nwait 1.6");
		return g;
	}

	static Vector3 At(GameRun g, string path)
	{
		// This is the local position, so the equality checks against marker objects such as
		// DonePos or AmyPos only hold because each marker shares a parent with the object it is
		// compared to.
		return g.Find(path).transform.localPosition;
	}

	static string Anim(GameRun g, string friend)
	{
		return g.Find(Friends + friend + "/" + friend).GetComponent<Animator>().CurrentState;
	}

	/// <summary>
	/// The painted pixel count `show` prints for a friend's face canvas.
	/// </summary>
	static int Painted(GameRun g, string friend)
	{
		// Painted parses the count from the last log line after the 8-character "painted=" marker,
		// so a line ending "painted=1200" gives 1200. A line without the marker counts as 0, and
		// the count must end the line, because the whole rest of it is parsed.
		g.Run("show " + Friends + friend + "/" + friend + "/root/body/face/face/face/PaintCanvas");
		string line = g.Lines[g.Lines.Count - 1];
		int at = line.IndexOf("painted=");
		return at < 0 ? 0 : int.Parse(line.Substring(at + 8));
	}

	[Fact]
	public void IntroThenHintsPointAtRopeLampAndFaces()
	{
		GameRun g = new GameRun().Map(6);
		// At 4 s the intro is still running, with the mask blocking input and Dora talking. The
		// check after another 6 s sees both gone.
		g.Run("tap Map/FacePaint\nwait 4");
		Assert.True(g.Find("Canvas/Mask").activeSelf);
		Assert.True(g.Find("S/BeginAnim/TalkingDora").activeSelf);
		g.Run("wait 6");
		Assert.False(g.Find("S/BeginAnim/TalkingDora").activeSelf);
		Assert.False(g.Find("Canvas/Mask").activeSelf);
		// Once the intro ends, Done is in place, amy is awake and the hand hint points at Pos1.
		Assert.Equal(At(g, "Canvas/AnchorTopRight/DonePos"), At(g, "Canvas/AnchorTopRight/Done"));
		Assert.Equal("amy_awake", Anim(g, "amy"));
		Assert.Equal(At(g, "S/GesturePos/Pos1"), At(g, "S/GesturePos/Gesture"));
		// Pulling the rope moves the hint on to Pos2.
		g.Run("tap S/Content/RopeRoot/Rope\nwait 0.6");
		Assert.Equal(At(g, "S/GesturePos/Pos2"), At(g, "S/GesturePos/Gesture"));
		g.Run("tap S/Content/light\nwait 0.1");
		// After the light tap the main hint goes to Pos3, and children 6 and 7 of GesturePos take
		// Pos4 and Pos5. Those indices follow the child order under GesturePos, so reordering its
		// children breaks this check.
		Transform hints = g.Find("S/GesturePos").transform;
		Assert.Equal(At(g, "S/GesturePos/Pos3"), hints.Find("Gesture").localPosition);
		Assert.Equal(At(g, "S/GesturePos/Pos4"), hints.GetChild(6).localPosition);
		Assert.Equal(At(g, "S/GesturePos/Pos5"), hints.GetChild(7).localPosition);
	}

	[Fact]
	public void RopeLampAndZoomOnAFace()
	{
		GameRun g = Enter();
		// With the light on a face tap is ignored.
		g.Run("tap " + Friends + "amy\nwait 1.2");
		// A scale still at one shows that no zoom started.
		Assert.Equal(Vector3.one, g.Find("S/Content").transform.localScale);
		g.Run("tap S/Content/RopeRoot/Rope\nwait 0.6");
		Assert.True(g.Find("S/Content/LightOff").activeSelf);
		// The rope ends its pull at y 2.8 (to 3 decimal places), and the friends switch to their
		// sleeping animation.
		Assert.Equal(2.8f, At(g, "S/Content/RopeRoot/Rope").y, 3);
		Assert.Equal("nicki_sleep_breath", Anim(g, "nicki"));
		g.Run("tap S/Content/light\nwait 0.1");
		// A light tap moves Lights onto LightPos and starts it at the first state, guangxiao_1.
		Assert.Equal(At(g, "S/Content/LightPos"), At(g, "S/Content/Lights"));
		Assert.Equal("guangxiao_1", g.Find("S/Content/Lights").GetComponent<Animator>().CurrentState);

		g.Run("tap " + Friends + "amy\nwait 1.6");
		// Zooming doubles Content's x and y and moves it onto AmyPos. The first panel comes in,
		// and the rope and hint are hidden.
		Assert.Equal(new Vector3(2, 2, 1), g.Find("S/Content").transform.localScale);
		Assert.Equal(At(g, "S/AmyPos"), At(g, "S/Content"));
		Assert.Equal(At(g, "Canvas/AnchorLeft/PanelPos"), At(g, "Canvas/AnchorLeft/1stSelectPanel"));
		Assert.False(g.Find("S/Content/RopeRoot").activeSelf);
		Assert.False(g.Find("S/GesturePos/Gesture").activeSelf);
		// Zoomed in, other faces ignore taps.
		g.Run("tap " + Friends + "nicki\nwait 1.2");
		// Content staying on AmyPos after the nicki tap shows that the tap changed nothing.
		Assert.Equal(At(g, "S/AmyPos"), At(g, "S/Content"));
	}

	[Fact]
	public void StencilPenPaintAndReset()
	{
		GameRun g = Zoomed();
		// Choosing a stencil brings the pen to PenPos with pen_3 and a grey canvas colour of alpha
		// 0, and slides the pen panel in.
		g.Run("click " + First + "facepaint_1\nwait 1");
		MakeupTool pen = g.Find("Canvas/Pen").GetComponent<MakeupTool>();
		Assert.Equal(At(g, "Canvas/PenPos"), At(g, "Canvas/Pen"));
		Assert.Equal("pen_3", g.Find("Canvas/Pen/toolImg").GetComponent<Image>().sprite.name);
		Assert.Equal(new Color(0.44f, 0.44f, 0.44f, 0), pen.CanvasColor);
		Assert.Equal(At(g, "Canvas/AnchorLeft/PanelPos"), At(g, "Canvas/AnchorLeft/2ndSelectPanel"));
		// Picking pen_1 swaps both the pen's sprite and the colour it paints with.
		g.Run("click " + Second + "pen_1\nwait 0.2");
		Assert.Equal("pen_1", g.Find("Canvas/Pen/toolImg").GetComponent<Image>().sprite.name);
		Assert.Equal(new Color(0.1f, 0.85f, 0.85f, 0), pen.CanvasColor);

		// The pen at PenPos is 250 px right of and 300 px below amy's face, now at the centre.
		g.Run("drag Canvas/Pen -250 300 10\nwait 0.5");
		// Only the zoomed face takes paint: amy's count rises and jasmine's stays 0.
		int first = Painted(g, "amy");
		Assert.True(first > 0);
		Assert.Equal(0, Painted(g, "jasmine"));
		g.Run("drag Canvas/Pen -290 270 10\nwait 0.5");
		// A second stroke adds pixels. The whisper sound is logged once over both strokes.
		Assert.True(Painted(g, "amy") > first);
		Assert.Equal(1, g.Count("[sound] whisper_"));

		g.Run("click " + Second + "TemplateBtn\nwait 0.1");
		// The reset button clears amy's canvas back to zero painted pixels.
		Assert.Equal(0, Painted(g, "amy"));

		// Sent back and shown again twice, the pen still pulses from its own scale to 0.06 more.
		for (int i = 0; i < 2; i++) {
			g.Run("click Canvas/AnchorLeft/2ndSelectPanel/BackBtn\nwait 0.6\nclick " + First + "facepaint_1\nwait 0.75");
		}
		// The scale is sampled every 0.1 s for a second and the largest value kept. The lower
		// bound of 1.04 allows for sampling just off the peak, and the upper bound of 1.061 would
		// be passed if each re-entry stacked another pulse on top of the last.
		float most = 0;
		for (int i = 0; i < 10; i++) {
			g.Run("wait 0.1");
			most = Mathf.Max(most, g.Find("Canvas/Pen").transform.localScale.x);
		}
		Assert.InRange(most, 1.04f, 1.061f);
	}

	[Fact]
	public void DoneZoomsOutThenSavesAndLeaves()
	{
		GameRun g = Zoomed();
		// The first Done only zooms out: Content goes back to the origin at scale one, the rope
		// returns and the first panel leaves to PanelPos2. Progress is still 6 at this point.
		g.Run("click Canvas/AnchorTopRight/Done\nwait 1.2");
		Assert.Equal(Vector3.zero, At(g, "S/Content"));
		Assert.Equal(Vector3.one, g.Find("S/Content").transform.localScale);
		Assert.True(g.Find("S/Content/RopeRoot").activeSelf);
		Assert.Equal(At(g, "Canvas/AnchorLeft/PanelPos2"), At(g, "Canvas/AnchorLeft/1stSelectPanel"));
		Assert.Equal(6, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
		// The second Done returns to the Map, saves progress 7 and shows the RateUs popup.
		g.Run("click Canvas/AnchorTopRight/Done\nwait 4");
		Assert.Equal("Map", g.Scene);
		Assert.Equal(7, PlayerPrefs.GetInt("GNIPJPLevelProgress"));
		Assert.NotNull(g.Find("RateUs(Clone)"));
	}

	[Fact]
	public void ALockedItemOpensVideoCheck()
	{
		GameRun g = Zoomed();
		// facepaint_2 starts locked. Clicking it opens VideoCheck instead of bringing in the pen,
		// and the pen panel stays out at PanelPos2.
		Assert.True(g.Find(First + "facepaint_2/lock").activeSelf);
		g.Run("click " + First + "facepaint_2\nwait 1");
		Assert.NotNull(g.Find("VideoCheck(Clone)"));
		Assert.False(g.Find("Canvas/Pen").activeSelf);
		Assert.Equal(At(g, "Canvas/AnchorLeft/PanelPos2"), At(g, "Canvas/AnchorLeft/2ndSelectPanel"));
	}

	[Fact]
	public void TheLampCyclesSixLightsThenHides()
	{
		GameRun g = Enter();
		// Six taps in one Run, with no waits, step the lamp through guangxiao_1 to guangxiao_6.
		g.Run("tap S/Content/light\ntap S/Content/light\ntap S/Content/light\ntap S/Content/light\ntap S/Content/light\ntap S/Content/light");
		Animator lights = g.Find("S/Content/Lights").GetComponent<Animator>();
		Assert.Equal("guangxiao_6", lights.CurrentState);
		// The seventh tap hides the lamp at LightHidePos and disables its Animator. The eighth
		// brings it back at guangxiao_1.
		g.Run("tap S/Content/light");
		Assert.Equal(At(g, "S/Content/LightHidePos"), At(g, "S/Content/Lights"));
		Assert.False(lights.enabled);
		g.Run("tap S/Content/light");
		Assert.Equal(At(g, "S/Content/LightPos"), At(g, "S/Content/Lights"));
		Assert.Equal("guangxiao_1", lights.CurrentState);
	}

	[Fact]
	public void AllContentLeavesNoItemLocked()
	{
		GameRun g = new GameRun().Map(6);
		// The flag is set before the Map tap, so it is already in place when the scene opens. This
		// test zooms onto jasmine instead of amy.
		PlayerPrefs.SetInt(PayContentManager.all_content, 1);
		g.Run("tap Map/FacePaint\nwait 10\ntap S/Content/RopeRoot/Rope\nwait 0.6\ntap " + Friends + "jasmine\nwait 1.6");
		Assert.False(g.Find(First + "facepaint_2/lock").activeSelf);
		Assert.False(g.Find(Second + "pen_2/lock").activeSelf);
		// With everything unlocked, the facepaint_2 and pen_2 clicks open no VideoCheck and pen_2
		// is applied.
		g.Run("click " + First + "facepaint_2\nwait 1\nclick " + Second + "pen_2\nwait 0.2");
		Assert.Null(g.Find("VideoCheck(Clone)"));
		Assert.Equal("pen_2", g.Find("Canvas/Pen/toolImg").GetComponent<Image>().sprite.name);
	}
}
