/*
 * Checks the rules the scenes depend on by calling the static managers directly: an event key is
 * bound to a single signature, level progress does not drop below its stored value (except down to
 * 1, as after a reset), icons unlock one by one or all at once, sound muting and throttling, atlas
 * caching, and when the rate prompt appears.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the core jobs rest on: the event bus, saved progress and locks, sound, the atlas cache,
/// and the rate prompt.
/// </summary>
public class CoreTestsRules
{
	[Fact]
	public void EventManagerKeepsOneSignatureAKeyAndDropsEmptyKeys()
	{
		GameRun g = new GameRun();
		int hits = 0;
		Action plain = delegate() { hits++; };
		Action<int> withInt = delegate(int v) { hits += v; };
		// The key takes the signature of its first listener: adding an int listener to it, and
		// triggering it with an int, each log one error, so only the plain trigger adds to hits.
		EventManager.AddListener("Test.Key", plain);
		EventManager.AddListener<int>("Test.Key", withInt);
		EventManager.TriggerEvent("Test.Key");
		EventManager.TriggerEvent<int>("Test.Key", 5);
		Assert.Equal(1, hits);
		Assert.Equal(2, g.Count("[error]"));
		EventManager.RemoveListener<int>("Test.Key", withInt);
		EventManager.TriggerEvent("Test.Key");
		Assert.Equal(2, hits);
		// Once its last listener is gone the key is dropped, so an int trigger on it, or a trigger
		// on an unknown key, logs no further error.
		EventManager.RemoveListener("Test.Key", plain);
		EventManager.TriggerEvent<int>("Test.Key", 5);
		EventManager.TriggerEvent("Test.Unknown");
		Assert.Equal(2, hits);
		Assert.Equal(2, g.Count("[error]"));
	}

	[Fact]
	public void ProgressOnlyGrowsAndIconLocksLastADay()
	{
		GameRun g = new GameRun().Home();
		PayContentManager pay = PayContentManager.Instance;
		pay.SetLevelProgress(3);
		pay.SetLevelProgress(2);
		// Setting 2 after 3 keeps 3. UnlockLevel reads 3 on its first read and 1 after that.
		Assert.Equal(3, pay.GetLevelProgress());
		Assert.Equal(3, PayContentManager.UnlockLevel);
		Assert.Equal(1, PayContentManager.UnlockLevel);
		// Reaching 7 sets NeedShowRateUs and clears IsFirstRound while UnlockLevel stays 1; after
		// that, progress 1 is accepted.
		pay.SetLevelProgress(7);
		Assert.True(DataManager.Instance.NeedShowRateUs);
		Assert.Equal(7, pay.GetLevelProgress());
		Assert.False(DataManager.Instance.IsFirstRound);
		Assert.Equal(1, PayContentManager.UnlockLevel);
		pay.SetLevelProgress(1);
		Assert.Equal(1, pay.GetLevelProgress());
		// Icons stay locked until each is unlocked, or until all_content is 1; all_content does
		// not count as the full version.
		Assert.True(pay.CheckIconIsLock("2_pen_2"));
		pay.UnlockIcon("2_pen_2");
		Assert.False(pay.CheckIconIsLock("2_pen_2"));
		Assert.True(pay.CheckIconIsLock("2_pen_3"));
		PlayerPrefs.SetInt(PayContentManager.all_content, 1);
		Assert.False(pay.CheckIconIsLock("2_pen_3"));
		Assert.False(pay.GetUnlockFullVersion());
	}

	[Fact]
	public void SoundSkipsMutedAndRepeatedShotsAndMutesLoops()
	{
		GameRun g = new GameRun().Home();
		// PlayOneShot returns 0.3 for a clip it finds and 0 for a missing one. An immediate repeat
		// of the same clip is dropped, while a repeat 0.4 s later plays.
		Assert.Equal(0.3f, SoundManager.PlayOneShot("UI/pop_up_open"), 3);
		Assert.Equal(0f, SoundManager.PlayOneShot("UI/no_such_clip"));
		SoundManager.PlayOneShot("UI/pop_up_open");
		g.Run("wait 0.1");
		Assert.Equal(1, g.Count("[sound] pop_up_open"));
		g.Run("wait 0.3");
		SoundManager.PlayOneShot("UI/pop_up_open");
		g.Run("wait 0.1");
		Assert.Equal(2, g.Count("[sound] pop_up_open"));
		// When muted, a shot still returns its length and logs its Play line but no [sound] line,
		// and the background music goes to volume 0; setting mute a second time leaves Volume at
		// 0.
		SoundManager.Instance.IsMute = true;
		Assert.Equal(0.3f, SoundManager.PlayOneShot("UI/pop_up_close"), 3);
		g.Run("wait 0.1");
		Assert.Equal(0, g.Count("[sound] pop_up_close"));
		Assert.Equal(1, g.Count("Play:UI/pop_up_close"));
		Assert.Equal(0f, SoundManager.Instance.BGMusic.volume);
		SoundManager.Instance.IsMute = true;
		Assert.Equal(0f, SoundManager.Instance.Volume);

		SoundManager.Instance.IsMute = false;
		// On mute, a continuous loop's own AudioSource drops to volume 0; after a scene change,
		// playing the same loop again logs a second sound line.
		AudioClip loop = ResourcesLoader.loadResources("UI/button_common") as AudioClip;
		SoundManager.PlayContinuous(loop);
		SoundManager.Instance.IsMute = true;
		Assert.Equal(0f, GameObject.Find("button_common").GetComponent<AudioSource>().volume);
		SoundManager.Instance.IsMute = false;
		LoadingManager.Loading(Scenes.Map);
		g.Run("wait 2");
		SoundManager.PlayContinuous(loop);
		Assert.Equal(2, g.Count("[sound] button_common 0.2"));
		SoundManager.StopMusicByGUID("button_common");
		SoundManager.PlayBGMusic(null);
	}

	[Fact]
	public void AtlasIsLoadedOnceUntilUnloaded()
	{
		new GameRun();
		ResourcesManager res = ResourcesManager.Instance;
		// Repeated gets return the same cached array. Unload returns true only while the atlas is
		// loaded, and afterward the three 2_pen_ icons are no longer found.
		UnityEngine.Object[] first = res.getAtlasResource(ModuleType.kSleep);
		UnityEngine.Object[] again = res.getAtlasResource(ModuleType.kSleep);
		Assert.True(first.Length >= 2);
		Assert.Equal(first, again);
		Assert.Equal(3, res.getResourceByType(ResourceType.kUIIcon, "2_pen_").Count);
		Assert.True(res.unloadAtlasResources(ModuleType.kSleep));
		Assert.False(res.unloadAtlasResources(ModuleType.kSleep));
		Assert.Empty(res.getResourceByType(ResourceType.kUIIcon, "2_pen_"));
	}

	[Fact]
	public void RatePromptAfterTheLastLevelThenEverySixActivities()
	{
		GameRun g = new GameRun().Map(6);
		Assert.Null(g.Find("RateUs(Clone)"));
		// Build index 4 is registered as MakeUp with only a camera, so the loop can go back and
		// forth between it and the Map.
		EngineHost.RegisterScene(4, "MakeUp", delegate() { Build.Camera(); });
		// Reaching 7 shows RateUs on the next Map load. After it is closed, it returns on the
		// sixth trip back to the Map in round 0; once confirmed, none of the next six trips shows
		// it.
		PayContentManager.Instance.SetLevelProgress(7);
		LoadingManager.Loading(Scenes.Map);
		g.Run("wait 2");
		Assert.NotNull(g.Find("RateUs(Clone)"));
		g.Run("click RateUs(Clone)/PopUp/Close\nwait 1");
		for (int round = 0; round < 2; round++) {
			for (int i = 1; i <= 6; i++) {
				LoadingManager.Loading(Scenes.MakeUp);
				g.Run("wait 2");
				LoadingManager.Loading(Scenes.Map);
				g.Run("wait 2");
				Assert.Equal(i == 6 && round == 0, g.Find("RateUs(Clone)") != null);
			}
			g.Run("click RateUs(Clone)/PopUp/Confirm\nwait 1");
		}
		Assert.Equal(1, PlayerPrefs.GetInt("rate_us"));
	}
}
