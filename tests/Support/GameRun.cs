using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine booted at build index 0 with its own save folder; what it prints is kept in Lines.
/// </summary>
public class GameRun
{
	public readonly List<string> Lines = new List<string>();
	public readonly string Dir;

	/// <summary>
	/// dir: the save folder of an earlier run, to start again on its saved prefs.
	/// </summary>
	public GameRun(string dir = null)
	{
		Dir = dir ?? Path.Combine(Path.GetTempPath(), "pj-test-" + Guid.NewGuid().ToString("N"));
		EngineHost.Output = Lines.Add;
		FirstStatics();
		Player.Boot(Dir);
	}

	static Dictionary<FieldInfo, object> s_statics;

	/// <summary>
	/// A new game process starts with the scripts' statics at their first values; the tests share one
	/// process, so every settable static of the game is put back (collections as fresh copies).
	/// </summary>
	static void FirstStatics()
	{
		if (s_statics == null) {
			s_statics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(DataManager).Assembly.GetTypes()) {
				if (t.ContainsGenericParameters) {
					continue;
				}
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsLiteral && !f.IsInitOnly) {
						s_statics[f] = Copy(f.GetValue(null));
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> e in s_statics) {
			e.Key.SetValue(null, Copy(e.Value));
		}
	}

	static object Copy(object value)
	{
		return value is ICollection && !(value is Array) ? Activator.CreateInstance(value.GetType(), value) : value;
	}

	public string Output
	{
		get { return string.Join("\n", Lines); }
	}

	public void Run(string script)
	{
		Player.Run(script);
	}

	public GameObject Find(string path)
	{
		return Player.Find(path);
	}

	/// <summary>
	/// How many printed lines hold text.
	/// </summary>
	public int Count(string text)
	{
		return Lines.FindAll(delegate(string l) { return l.Contains(text); }).Count;
	}

	/// <summary>
	/// From the launch to the Home screen with its intro over (Play tappable).
	/// </summary>
	public GameRun Home()
	{
		Run("wait 10");
		return this;
	}

	/// <summary>
	/// Home, then the Map with the level progress an activity's end would have saved.
	/// </summary>
	public GameRun Map(int progress)
	{
		Home();
		PayContentManager.Instance.SetLevelProgress(progress);
		LoadingManager.Loading(Scenes.Map);
		Run("wait 2");
		return this;
	}

	/// <summary>
	/// Loads a scene holding what build makes, as the engine loads a scene: built whole, then awake.
	/// </summary>
	public void Place(Action build)
	{
		EngineHost.RegisterScene(99, "Test", build);
		SceneManager.LoadSceneAsync(99);
		EngineHost.Frame();
	}

	public string Scene
	{
		get { return SceneManager.GetActiveScene().name; }
	}
}
