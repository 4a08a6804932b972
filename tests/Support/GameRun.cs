using System;
using System.Collections.Generic;
using System.IO;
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
		Player.Boot(Dir);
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
