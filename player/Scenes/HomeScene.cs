/*
 * Builds the Home scene: a scene object with HomeSceneManager, its music and title clips, the four
 * girls placed off stage with a named target position beside each one, and a UI canvas with
 * anchors, the title, the bottom image and five buttons whose images start fully transparent. Play
 * also starts disabled. SoundIcons gives the sound button its hidden On and Off sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Build index 1, "Home": HomeSceneManager with the four girls off stage, HomeUIManager on the
/// "Canvas" with the title and bottom away from their places and the buttons faded out.
/// </summary>
public static class HomeScene
{
	static readonly string[] Girls = { "dora", "amy", "jasmine", "nicki" };

	public static void Build()
	{
		B.Camera();
		GameObject scene = B.Obj("Home");
		HomeSceneManager manager = B.Add<HomeSceneManager>(scene);
		manager.BGMusic = B.Clip("home_music", 30);
		manager.TitleClip = B.Clip("title_voice", 2);
		Transform character = B.Obj("Character", scene.transform).transform;
		for (int i = 0; i < Girls.Length; i++) {
			string girl = Girls[i];
			// Targets are dora -2.4, amy -0.8, jasmine 0.8 and nicki 2.4; the negative ones start
			// at -6, so dora and amy enter from the left and the other two from the right.
			float x = -2.4f + 1.6f * i;
			GameObject go = B.Obj(girl, character, x < 0 ? -6 : 6, -2);
			B.Add<SpriteRenderer>(go).sprite = B.Sprite(girl);
			// Following the SetState pattern used with talkLength, each girl is in girl_home for 2
			// seconds and then girl_home_breath.
			B.Add<Animator>(go).SetState(girl + "_home", 2, girl + "_home_breath");
			// "dora" gives "DoraPos".
			B.Obj(char.ToUpper(girl[0]) + girl.Substring(1) + "Pos", character, x, -2);
		}
		B.Add<ParticleSystem>(B.Obj("particle", scene.transform)).gameObject.SetActive(false);

		Transform ui = B.Canvas("Canvas").transform;
		B.Add<HomeUIManager>(ui.gameObject);
		Transform top = B.Obj("AnchorTop", ui, 0, 568).transform;
		B.Obj("Pos", top, 0, -200);
		B.Button("Title", top, 0, 200);
		Transform bottom = B.Obj("AnchorBottom", ui, 0, -568).transform;
		B.Obj("Pos", bottom, 0, 150);
		B.UI("BottomImg", bottom, 0, -300);
		Button play = B.Button("Play", B.Obj("AnchorCenter", ui).transform, 0, -250);
		play.enabled = false;
		B.Add<ParticleSystem>(B.Obj("particle", play.transform));
		Button sound = B.Button("Sound", B.Obj("AnchorTopRight", ui, 384, 568).transform, -80, -80);
		SoundIcons(sound);
		Transform bottomLeft = B.Obj("AnchorBottomLeft", ui, -384, -568).transform;
		Button rate = B.Button("RateUs", bottomLeft, 80, 80);
		Button store = B.Button("Store", bottomLeft, 200, 80);
		Button privacy = B.Button("PrivatePolicy", B.Obj("AnchorTopLeft", ui, -384, 568).transform, 80, -80);
		foreach (Button b in new Button[] { play, sound, rate, store, privacy }) {
			// Alpha 0 hides the buttons until they are faded in.
			b.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		}
	}

	/// <summary>
	/// The hidden "On" and "Off" images whose sprites the sound button copies.
	/// </summary>
	public static void SoundIcons(Button sound)
	{
		foreach (string state in new string[] { "On", "Off" }) {
			GameObject icon = B.UI(state, sound.transform);
			// "Off" gives the sprite "sound_off".
			icon.GetComponent<Image>().sprite = B.Sprite("sound_" + state.ToLower());
			icon.SetActive(false);
		}
	}
}
