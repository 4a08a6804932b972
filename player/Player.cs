/*
 * Boots a fresh engine at build index 0, then turns text commands into input: clicks, drags and
 * key presses go through the engine host, and taps, swipes and pinches become touch lists fed one
 * frame at a time. Exec strips comments, splits each line into a command and an argument, and
 * dispatches; any exception is printed rather than rethrown, so a script carries on. Find and
 * Target resolve slash paths from root objects. Show walks the hierarchy recursively, and Details
 * appends the state of the components it knows.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine host's part: boots the game at build index 0, runs the player's commands and prints
/// what a player would see.
/// </summary>
public static class Player
{
	/// <summary>
	/// The move count for drag and swipe when no count is given, and the fixed move count for
	/// pinch.
	/// </summary>
	const int STEPS = 10;

	/// <summary>
	/// A fresh engine, every scene and prefab registered, build index 0 loaded.
	/// </summary>
	public static void Boot(string persistentDataPath = null)
	{
		EngineHost.Reset();
		// A null path leaves the data path as Reset left it; the scenes are registered only after
		// this.
		if (persistentDataPath != null) {
			EngineHost.PersistentDataPath = persistentDataPath;
		}
		GameScenes.Register();
		EngineHost.LoadFirstScene();
	}

	public static void Run(string script)
	{
		// A '\r' left by CRLF input is removed by the Trim in Exec.
		foreach (string line in script.Split('\n')) {
			Exec(line);
		}
	}

	/// <summary>
	/// One command: wait S | click PATH | drag PATH DX DY [N] | tap PATH | swipe PATH DX DY [N] |
	/// pinch PATH SCALE | key NAME | show [PATH] | prefs. '#' starts a comment.
	/// </summary>
	public static void Exec(string line)
	{
		// Everything after the first '#' is dropped, so a path that contains '#' cannot be
		// addressed.
		int hash = line.IndexOf('#');
		if (hash >= 0) {
			line = line.Substring(0, hash);
		}
		line = line.Trim();
		if (line.Length == 0) {
			return;
		}
		int space = line.IndexOf(' ');
		string cmd = space < 0 ? line : line.Substring(0, space);
		// For example, "drag Canvas/Play 10 -5" gives cmd "drag" and arg "Canvas/Play 10 -5".
		string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		// A bad number for wait or an unknown key name throws, and the catch below prints it.
		try {
			switch (cmd) {
			case "wait":
				EngineHost.Run(Num(arg));
				break;
			case "click":
				GameObject target = Target(arg);
				if (target != null) {
					EventSystem.Click(target);
					EngineHost.Frame();
				}
				break;
			case "drag":
			case "swipe":
				// Tail strips the trailing numbers, so "drag A B 30 0" leaves arg "A B" and n {30,
				// 0}; with a single number, n[1] throws and the catch prints the exception.
				float[] n = Tail(ref arg);
				GameObject dragged = Target(arg);
				if (dragged == null) {
					break;
				}
				Vector2 delta = new Vector2(n[0], n[1]);
				// A third number sets the step count, truncated to an int.
				int steps = n.Length > 2 ? (int)n[2] : STEPS;
				// drag goes through EventSystem, while swipe sends raw touches at the object's
				// screen point.
				if (cmd == "drag") {
					EventSystem.Drag(dragged, delta, steps);
				} else {
					Swipe(ScreenPoint(dragged), delta, steps);
				}
				break;
			case "tap":
				GameObject tapped = Target(arg);
				if (tapped != null) {
					// Zero steps skips the move loop: began, ended, then cleared, one frame each.
					Swipe(ScreenPoint(tapped), Vector2.zero, 0);
				}
				break;
			case "pinch":
				float[] s = Tail(ref arg);
				GameObject pinched = Target(arg);
				if (pinched != null) {
					// Only the last number is used, so "pinch X 1 2" pinches to scale 2.
					Pinch(ScreenPoint(pinched), s[s.Length - 1]);
				}
				break;
			case "key":
				// The key name is parsed case-insensitively, so "key escape" gives KeyCode.Escape.
				EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				EngineHost.Frame();
				break;
			case "show":
				Show(arg);
				break;
			case "prefs":
				Prefs();
				break;
			default:
				EngineHost.Print("[error] unknown command: " + line);
				break;
			}
		} catch (Exception e) {
			EngineHost.Print("[exception] " + e.GetType().Name + ": " + e.Message);
		}
	}

	/// <summary>
	/// Root/child/... from a root object's name (DontDestroyOnLoad roots included), inactive
	/// objects included; an active root wins over an inactive one of the same name.
	/// </summary>
	public static GameObject Find(string path)
	{
		// "Canvas/AnchorTop/Title" matches roots named "Canvas" and finds "AnchorTop/Title" below
		// each one.
		int slash = path.IndexOf('/');
		string root = slash < 0 ? path : path.Substring(0, slash);
		GameObject found = null;
		foreach (GameObject go in EngineHost.Roots()) {
			if (go.name != root) {
				continue;
			}
			Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
			// The first match is kept unless a later match is active while the kept one is
			// inactive, so of two inactive matches the first one wins.
			if (t != null && (found == null || (!found.activeInHierarchy && t.gameObject.activeInHierarchy))) {
				found = t.gameObject;
			}
		}
		return found;
	}

	static GameObject Target(string path)
	{
		GameObject go = Find(path);
		if (go == null) {
			EngineHost.Print("[error] no object at " + path);
		} else if (!go.activeInHierarchy) {
			EngineHost.Print("[error] " + path + " is inactive");
			go = null;
		}
		return go;
	}

	static Vector2 ScreenPoint(GameObject go)
	{
		// Projects the object's world position through Camera.main, so a main camera must exist.
		return UnityEngine.Camera.main.WorldToScreenPoint(go.transform.position);
	}

	/// <summary>
	/// One finger: down at p, steps moves adding up to delta, up; a frame each.
	/// </summary>
	static void Swipe(Vector2 p, Vector2 delta, int steps)
	{
		EngineHost.SetTouches(MakeTouch(0, p, Vector2.zero, TouchPhase.Began));
		EngineHost.Frame();
		for (int i = 0; i < steps; i++) {
			// With delta (100, 0) and 10 steps, each move adds (10, 0) and the finger ends 100 px
			// from where it started.
			p += delta / steps;
			EngineHost.SetTouches(MakeTouch(0, p, delta / steps, TouchPhase.Moved));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(MakeTouch(0, p, Vector2.zero, TouchPhase.Ended));
		EngineHost.Frame();
		// The empty touch list and the extra frame leave no finger down once the gesture ends.
		EngineHost.SetTouches();
		EngineHost.Frame();
	}

	/// <summary>
	/// Two fingers 50 px either side of p, moving apart (scale > 1) or together to scale times that.
	/// </summary>
	static void Pinch(Vector2 p, float scale)
	{
		Vector2 d = new Vector2(50, 0);
		// For scale 2, step = (50,0)·1/10 = (5,0), so d ends at (100,0) and the fingers end 200 px
		// apart, twice the starting 100 px; for scale 0.5, d ends at (25,0).
		Vector2 step = d * (scale - 1) / STEPS;
		EngineHost.SetTouches(MakeTouch(0, p - d, Vector2.zero, TouchPhase.Began), MakeTouch(1, p + d, Vector2.zero, TouchPhase.Began));
		EngineHost.Frame();
		for (int i = 0; i < STEPS; i++) {
			d += step;
			EngineHost.SetTouches(MakeTouch(0, p - d, -step, TouchPhase.Moved), MakeTouch(1, p + d, step, TouchPhase.Moved));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(MakeTouch(0, p - d, Vector2.zero, TouchPhase.Ended), MakeTouch(1, p + d, Vector2.zero, TouchPhase.Ended));
		EngineHost.Frame();
		EngineHost.SetTouches();
		EngineHost.Frame();
	}

	static Touch MakeTouch(int id, Vector2 p, Vector2 delta, TouchPhase phase)
	{
		Touch t = new Touch();
		t.fingerId = id;
		t.position = p;
		t.deltaPosition = delta;
		t.phase = phase;
		return t;
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Takes the numbers off the end of arg (a path may hold spaces).
	/// </summary>
	static float[] Tail(ref string arg)
	{
		// "swipe A 1 2 3 4" stops after three numbers, giving n {2, 3, 4} and path "A 1"; the
		// first word is never taken as a number.
		string[] w = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int count = 0;
		float v;
		while (count < 3 && count < w.Length - 1 && float.TryParse(w[w.Length - 1 - count], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
			count++;
		}
		float[] n = new float[count];
		for (int i = 0; i < count; i++) {
			n[i] = Num(w[w.Length - count + i]);
		}
		// Rejoining with single spaces collapses any run of spaces inside the path.
		arg = string.Join(" ", w, 0, w.Length - count);
		// arg is rewritten before this throw, and the catch in Exec prints the exception.
		if (count < 1) {
			throw new ArgumentException("numbers missing");
		}
		return n;
	}

	static void Show(string path)
	{
		// An empty path dumps every root.
		if (path.Length == 0) {
			foreach (GameObject root in EngineHost.Roots()) {
				Show(root.transform, 0);
			}
			return;
		}
		GameObject go = Find(path);
		if (go == null) {
			EngineHost.Print("[error] no object at " + path);
		} else {
			Show(go.transform, 0);
		}
	}

	static void Show(Transform t, int depth)
	{
		StringBuilder sb = new StringBuilder();
		// Gives lines such as "  Title [off] (0,200) scale=2", indented two spaces per level.
		sb.Append(' ', depth * 2).Append(t.name);
		// activeSelf is used, so a child of an inactive parent shows no [off] of its own.
		if (!t.gameObject.activeSelf) {
			sb.Append(" [off]");
		}
		Vector3 p = t.localPosition;
		sb.Append(" (").Append(F(p.x)).Append(',').Append(F(p.y));
		if (p.z != 0) {
			sb.Append(',').Append(F(p.z));
		}
		sb.Append(')');
		if (t.localScale != Vector3.one) {
			sb.Append(" scale=").Append(F(t.localScale.x));
		}
		// localEulerAngles lies in 0–360, so a rotation of -90 prints as rot=270.
		if (t.localEulerAngles.z != 0) {
			sb.Append(" rot=").Append(F(t.localEulerAngles.z));
		}
		Details(t.gameObject, sb);
		EngineHost.Print(sb.ToString());
		for (int i = 0; i < t.childCount; i++) {
			Show(t.GetChild(i), depth + 1);
		}
	}

	static void Details(GameObject go, StringBuilder sb)
	{
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null) {
			Name(sb, "sprite", sr.sprite);
			if (sr.color.a < 1) {
				sb.Append(" alpha=").Append(F(sr.color.a));
			}
			Material mat = sr.sharedMaterial;
			// A fully transparent black material colour is left out of the line.
			if (mat != null && mat.color != new Color(0, 0, 0, 0)) {
				sb.Append(" color=").Append(C(mat.color));
			}
		}
		Image img = go.GetComponent<Image>();
		if (img != null) {
			Name(sb, "sprite", img.sprite);
			if (img.color.a < 1) {
				sb.Append(" alpha=").Append(F(img.color.a));
			}
			if (img.fillAmount < 1) {
				sb.Append(" fill=").Append(F(img.fillAmount));
			}
		}
		RawImage raw = go.GetComponent<RawImage>();
		if (raw != null && raw.texture != null) {
			sb.Append(" texture=").Append(raw.texture.width).Append('x').Append(raw.texture.height);
		}
		Text text = go.GetComponent<Text>();
		if (text != null) {
			sb.Append(" text=\"").Append(text.text).Append('"');
		}
		TextMesh mesh = go.GetComponent<TextMesh>();
		if (mesh != null) {
			sb.Append(" text=\"").Append(mesh.text).Append('"');
		}
		Button button = go.GetComponent<Button>();
		if (button != null && !button.enabled) {
			sb.Append(" [button off]");
		}
		Animator anim = go.GetComponent<Animator>();
		if (anim != null && anim.CurrentState != null) {
			sb.Append(" anim=").Append(anim.CurrentState);
		}
		ParticleSystem ps = go.GetComponent<ParticleSystem>();
		if (ps != null && ps.isPlaying) {
			sb.Append(" [particles playing]");
		}
		RenderTexturePainter painter = go.GetComponent<RenderTexturePainter>();
		if (painter != null && painter.renderTexture != null) {
			sb.Append(" painted=").Append(Painted(painter.renderTexture));
		}
	}

	/// <summary>
	/// Non-transparent pixels of a render texture, read back as Unity would.
	/// </summary>
	static int Painted(RenderTexture rt)
	{
		// The previous active render texture is restored after ReadPixels, and the temporary copy
		// is destroyed before returning.
		RenderTexture old = RenderTexture.active;
		RenderTexture.active = rt;
		Texture2D tex = new Texture2D(rt.width, rt.height);
		tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		RenderTexture.active = old;
		int count = 0;
		foreach (Color c in tex.GetPixels()) {
			if (c.a > 0) {
				count++;
			}
		}
		UnityEngine.Object.DestroyImmediate(tex);
		return count;
	}

	static void Name(StringBuilder sb, string what, UnityEngine.Object o)
	{
		if (o != null) {
			sb.Append(' ').Append(what).Append('=').Append(o.name);
		}
	}

	static string F(float f)
	{
		// 3.14159 prints "3.14" and 2.0 prints "2", always with a dot.
		return Math.Round(f, 2).ToString(CultureInfo.InvariantCulture);
	}

	static string C(Color c)
	{
		return "(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + ")";
	}

	static void Prefs()
	{
		// Prints "[prefs] none" for an empty store; otherwise prints one line per key.
		if (EngineHost.Prefs().Count == 0) {
			EngineHost.Print("[prefs] none");
		}
		foreach (System.Collections.Generic.KeyValuePair<string, object> kv in EngineHost.Prefs()) {
			EngineHost.Print("[prefs] " + kv.Key + " = " + kv.Value);
		}
	}
}
