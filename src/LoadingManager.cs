/*
 * Shows a loading screen while a scene loads asynchronously, then fires per-scene events and
 * enters a module once the bar fills. Loading replaces any existing loader unless the same scene
 * is already loading, and instantiates a fresh one. Setting SceneNeedLoad on it starts the
 * loadScene coroutine. Update advances the bar toward the async progress in 0.02 steps and pauses
 * once at 0.8. When the bar reaches 1, Update hides the loader, triggers events, runs _complete
 * and destroys it. The static Instance is shared across calls and cleared before each destroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
	public static string preSceneName;
	AsyncOperation _ao;
	static LoadingManager Instance;
	Scenes _sceneNeedLoad;

	Image _bar;

	float _currentProgress;

	Canvas _loadingCanvas;

	System.Action _complete;

	const float WAIT_TIME = 0.5f;
	int _waitting = 0;
	float _elapseTime = 0;
	
	public static Scenes CurrentScenes
	{
		// Reads through Instance without a null check, so it needs a live loader.
		get{return Instance.SceneNeedLoad;}
	}
	
	Scenes SceneNeedLoad		
	{
		// Assigning starts the load at once. The coroutine belongs to this loader and stops when
		// it is deactivated or destroyed.
		set{
			_sceneNeedLoad = value;
			StartCoroutine(loadScene());
		}

		get{return _sceneNeedLoad;}
	}
	
	public static void Loading(Scenes scene, System.Action cb)
	{
		// Recorded before the early return, so a repeated request for the same scene still
		// overwrites it.
		preSceneName = SceneManager.GetActiveScene().name;

		if (Instance != null && CurrentScenes == scene)
		{
			return;
		}
		
		if (Instance != null)
		{
			GameObject loading = Instance.gameObject;
			Instance = null;
			Destroy(loading);
		}
		
		Object original = ResourcesLoader.loadResources("Loading");
		GameObject obj = Instantiate(original) as GameObject;
		Instance = obj.transform.GetComponent<LoadingManager>();
		Instance.SceneNeedLoad = scene;

		// _complete can be set after SceneNeedLoad because only Update calls it, once the bar
		// reaches 1.
		Instance._complete = delegate() {
			bool condition = false;
			string moduleName;
			switch (scene) {
			case Scenes.Home:
				moduleName = "dailycare1.0_home";
				condition = !PluginManager.Instance.IsAdRemovedByIAP;
				break;
			case Scenes.Map:
				moduleName = "dailycare1.0_map";
				// Arriving at Map from Story leaves condition false.
				if (preSceneName != "Story") {
					condition = !PluginManager.Instance.IsAdRemovedByIAP;
				}
				break;
			case Scenes.Story:
				moduleName = "dailycare1.0_core_story_comic";
				break;
			case Scenes.MakeUp:
				moduleName = "dailycare1.0_core_makeup";
				break;
			case Scenes.DressUp:
				moduleName = "dailycare1.0_core_dressup";
				break;
			case Scenes.ParyDecoration:
				moduleName = "dailycare1.0_core_decoration_party";
				break;
			case Scenes.PillowDesign:
				moduleName = "dailycare1.0_core_diy_pillow";
				break;
			case Scenes.PillowFight:
				moduleName = "dailycare1.0_minigame_pillowfight";
				break;
			case Scenes.FacePaintFriends:
				moduleName = "dailycare1.0_noncore_nightfacepaint";
				break;
			default:
				// Unlisted scenes enter a module with an empty name and condition false.
				moduleName = string.Empty;
				break;
			}
			// if need show crosspromo ad
			ModuleManager.Instance.EnterModule(moduleName, condition);

			if(cb != null)
			{
				cb();
			}
		};
	}

	public static void LoadingWithNoLoadingUI (Scenes scene)
	{
		Object original = ResourcesLoader.loadResources("Loading");
		GameObject obj = Instantiate(original) as GameObject;
		obj.transform.Find("Base").gameObject.SetActive(false);
		Instance = obj.transform.GetComponent<LoadingManager>();
		Instance.SceneNeedLoad = scene;

		// No bar is shown. The coroutine checks every frame until Home is active, then enters the
		// home module, before the full bar deactivates the loader and so stops the coroutine.
		Instance.StartCoroutine(Instance.ShowCrosspromoADs());
	}

	IEnumerator ShowCrosspromoADs()
	{
		// Polls once per frame, by name, until the active scene is Home.
		while(SceneManager.GetActiveScene().name.CompareTo("Home") != 0)
		{
			yield return null;
		}
		ModuleManager.Instance.EnterModule("dailycare1.0_home", true);
	}

	public static void Loading(Scenes scene)
	{
		DataManager.SaveData();
		Loading(scene, null);
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_bar = transform.Find("Base/Canvas/Bar").GetComponent<Image>();
		_bar.fillAmount = 0;
		_loadingCanvas = GetComponent<Canvas>();
		_loadingCanvas.worldCamera = Camera.main;
	}
	
	IEnumerator loadScene()
	{
		// The build index is the enum value plus one. For example, Home (0) loads index 1 and
		// FacePaintFriends (8) loads index 9.
		_ao = SceneManager.LoadSceneAsync((int)_sceneNeedLoad + 1);
		// Counts openings of scenes after Map (MakeUp onward) outside the first round. The Map
		// branch of Update reads this count for the rate prompt.
		if (_sceneNeedLoad > Scenes.Map && !DataManager.Instance.IsFirstRound) {
			DataManager.Instance.OpenedScneneCount ++;
		}
		while(!_ao.isDone){
			yield return new WaitForSeconds (WAIT_TIME);
		}
		
		Resources.UnloadUnusedAssets();
	}

	void Update ()
	{
		// _waitting is 0 before the pause, 1 while pausing at 80%, and 2 after. In state 1 the bar
		// holds still until just over WAIT_TIME (0.5 s) has passed.
		if (_waitting == 1) {
			_elapseTime += Time.deltaTime;
			if (_elapseTime > WAIT_TIME) {
				_waitting = 2;
			}
		}

		else if (_ao != null) {
			_currentProgress = _ao.progress;
			// The bar moves at most 0.02 per frame and only while below progress. At 60 fps a full
			// bar takes at least about 50 frames plus the 0.5 s pause.
			if(_bar.fillAmount < _currentProgress)
			{
				_bar.fillAmount += 0.02f;
				
				if(_bar.fillAmount >= 0.8f && _waitting == 0)
				{
					_waitting = 1;
					_elapseTime = 0;
				}
				
				// Deactivating before the events stops this loader's coroutines, including
				// loadScene.
				if(_bar.fillAmount >= 1)
				{
					gameObject.SetActive(false);
					EventManager.TriggerEvent("Events.ViewEvents.ShowTalkingAnim");
					switch (_sceneNeedLoad) {
					case Scenes.Story:
						EventManager.TriggerEvent("Events.UIEvents.ShowComic");
						break;
					case Scenes.Home:
						EventManager.TriggerEvent("Events.UIEvents.BeginShow");
						break;
					case Scenes.Map:
						EventManager.TriggerEvent("Events.ViewEvents.ShowUnlockParticle");
						if (DataManager.Instance.HaveClickRateUs == false) {
							// For example, a count of 6 shows the prompt and resets the count to
							// 0. A flagged request with a count of 3 shows it, clears the flag and
							// leaves the count at 3.
							if (DataManager.Instance.OpenedScneneCount >= 6 || DataManager.Instance.NeedShowRateUs) {
								RateUsManager.Show();
								if(DataManager.Instance.NeedShowRateUs){
									DataManager.Instance.NeedShowRateUs = false;
								}
								if (DataManager.Instance.OpenedScneneCount >= 6)
								{
									DataManager.Instance.OpenedScneneCount = 0;//重置0
								}
							}
						}
						break;
					}
					if(_complete != null)
					{
						_complete();
					}
					
					// Clearing Instance means CurrentScenes and later Loading calls no longer
					// point at this destroyed loader.
					Instance = null;
					Destroy(gameObject);
				}
			}
		}
		
		// The main camera can change with the new scene, so the canvas is re-bound on any frame
		// where its camera is null.
		if(_loadingCanvas.worldCamera == null)
		{
			_loadingCanvas.worldCamera = Camera.main;
		}
	}

}
