/*
 * Plays background music, looping effects and one-shot effects through a lazily created instance
 * whose GameObject persists across scene loads. Each sound gets its own AudioSource: the music on
 * the manager's object, loops and one-shots on new GameObjects named after the clip, tracked by
 * clip name so a clip already playing is not started twice. Volume applies to every tracked
 * source, and muting writes the choice to the PlayerPrefs key 'audio', which Instance reads back
 * on creation. Looping sounds are stopped by clip name, directly or through the
 * 'Events.SoundEvents.StopContinuousSound' event the instance subscribes to in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    /// <summary>
    /// Upper level for all playback; unmuting restores exactly this value.
    /// </summary>
    private const float MAX_VOLUME = 0.2f;
    private GameObject _gameObject;

    private static SoundManager _instance;
    private AudioSource _bgMusic;

    /// <summary>
    /// Keyed by clip name; an entry exists from the moment a one-shot is scheduled until its
    /// playback ends, which is what blocks overlapping plays of the same clip.
    /// </summary>
    private Dictionary<string, AudioSource> _oneShot = new Dictionary<string, AudioSource>();

    /// <summary>
    /// Keyed by clip name; an entry whose GameObject was destroyed by a scene load reads as null
    /// and is replaced by the next PlayContinuous.
    /// </summary>
    private Dictionary<string, AudioSource> _continuousShot = new Dictionary<string, AudioSource>();

    [Range(0, 1)]
    private float _volume = MAX_VOLUME;

    public AudioSource BGMusic {
        get {
            // Created on first use on the manager's own object, so the music survives scene loads
            // along with it.
            if (_bgMusic == null) {
                _bgMusic = _gameObject.AddComponent<AudioSource>();
                _bgMusic.loop = true;
                _bgMusic.volume = _volume;
            }
            return _bgMusic;
        }
    }

    /// <summary>
    /// Setting Volume leaves _isMute unchanged; it updates only existing sources, and
    /// PlayContinuous and PlayOneShot skip playback entirely below 0.01.
    /// </summary>
    public float Volume {
        get { return _volume; }
        set {
            _volume = value;
            if (_bgMusic != null) {
                _bgMusic.volume = _volume;
            }
            foreach (var item in _oneShot) {
                if (item.Value != null) {
                    item.Value.volume = _volume;
                }
            }
            foreach (var item in _continuousShot) {
                if (item.Value != null) {
                    item.Value.volume = _volume;
                }
            }
        }
    }

    private bool _isMute;
    public bool IsMute {
        get { return _isMute; }
        set {
            _isMute = value;
            // PlayerPrefs holds -1 for muted and 1 for unmuted; 0, what GetInt returns for an
            // unset key, means no choice saved.
            if (_isMute) {
                Volume = 0;
                PlayerPrefs.SetInt("audio", -1);
            }
            else {
                Volume = MAX_VOLUME;
                PlayerPrefs.SetInt("audio", 1);
            }
        }
    }

    public static SoundManager Instance {
        get {
            if (_instance == null) {
                var obj = new GameObject("SoundManager");
                // AddComponent runs Awake at once, so _gameObject is set and the event subscribed
                // before the instance is first used.
                _instance = obj.AddComponent<SoundManager>();
                var audio = PlayerPrefs.GetInt("audio");
                // A stored 1 gives volume 0.2 unmuted, -1 gives volume 0 muted, and a missing key
                // takes the else branch with the same result as 1.
                if (audio != 0) {
                    _instance._volume = (audio == 1) ? MAX_VOLUME : 0;
                    _instance._isMute = (audio == 1) ? false : true;
                }
                else {
                    _instance._volume = MAX_VOLUME;
                    _instance._isMute = false;
                }
                DontDestroyOnLoad(obj);
            }
            return _instance;
        }
    }

    private void Awake() {
        _gameObject = this.gameObject;
        addListener();
    }


    public static void PlayBGMusic(AudioClip clip) {
        // Compares by clip name only; a null clip stops the music.
        if (Instance.BGMusic.clip != null && clip != null && Instance.BGMusic.clip.name.CompareTo(clip.name) == 0) {
            return;
        }
        Instance.PlayLoopMusic(clip, Instance.BGMusic);
    }

    public static void StopBGMusic() {
        if (Instance.BGMusic == null) {
            return;
        }
        Instance.BGMusic.Stop();
    }

    public static void ResumeBGMusic() {
        if (Instance.BGMusic == null) {
            return;
        }
        Instance.BGMusic.Play();
    }

    public static void PlayContinuous(AudioClip clip) {
        if (clip == null) {
            return;
        }
        if (Instance.Volume < 0.01f) {
            return;
        }
        // One loop per clip name; a repeat call is ignored until StopContinuousSound removes it or
        // a scene change destroys it.
        if (Instance._continuousShot.ContainsKey(clip.name) && Instance._continuousShot[clip.name] != null) {
            return;
        }
        var go = new GameObject(clip.name);
        var source = go.AddComponent<AudioSource>();
        Instance._continuousShot[clip.name] = source;
        source.loop = true;
        source.clip = clip;
        source.volume = Instance.Volume;
        source.Play();
    }

    // The only sound ids SoundManager keeps are the clip names of its looping sounds.
    public static void StopMusicByGUID(string guid) {
        Instance.StopContinuousSound(guid);
    }

    /// <summary>
    /// Loads the clip by path on every call, then plays it through the AudioClip overload.
    /// </summary>
    public static float PlayOneShot(string path, bool needDontDestroy = false, float delay = 0) {
        Logger.Log("Play:" + path);
        var clip = ResourcesLoader.loadResources(path) as AudioClip;
        PlayOneShot(clip, needDontDestroy, delay);

        // Returns the clip length in seconds so callers can time what follows, or 0 when the clip
        // did not load; the length is returned even when playback was skipped.
        if (clip != null) {
            return clip.length;
        }
        else {
            return 0;
        }
    }

    public static void PlayOneShot(AudioClip clip, bool needDontDestroy = false, float delay = 0) {
        if (clip == null) {
            return;
        }
        if (Instance.Volume < 0.01f) {
            return;
        }
        // A clip already scheduled or playing is skipped, even when asked for with a different
        // delay.
        if (Instance._oneShot.ContainsKey(clip.name)) {
            return;
        }
        Instance.StartCoroutine(Instance.RealPlayOneShot(clip,needDontDestroy,delay));
    }

    private IEnumerator RealPlayOneShot(AudioClip clip, bool needDontDestroy = false, float delay = 0) {
        var go = new GameObject(clip.name);
        if (needDontDestroy) {
            DontDestroyOnLoad(go);
        }
        var source = go.AddComponent<AudioSource>();
        // Registered before the delay so repeat requests during the wait are refused by
        // PlayOneShot.
        Instance._oneShot.Add(clip.name, source);
        source.clip = clip;
        source.volume = Instance.Volume;
        yield return new WaitForSeconds(delay);
        // The source can be gone after the wait when a scene load destroyed its object, which
        // happens if needDontDestroy was false.
        if (source != null) {
            source.Play();
        }
        if (source != null) {
            yield return new WaitForSeconds(source.clip.length);
        }

        // The entry is removed after the clip's length, or at once when the source was destroyed,
        // freeing the name for the next play.
        if (Instance._oneShot[clip.name] != null) {
            Destroy(Instance._oneShot[clip.name].gameObject);
        }
        Instance._oneShot.Remove(clip.name);
    }

    private void PlayLoopMusic(AudioClip clip, AudioSource source) {
        source.clip = clip;
        source.Play();
    }

    private void OnDestroy() {
        removeListener();
    }
    private void addListener() {
        EventManager.AddListener<string>("Events.SoundEvents.StopContinuousSound", StopContinuousSound);
    }

    private void removeListener() {
        EventManager.RemoveListener<string>("Events.SoundEvents.StopContinuousSound", StopContinuousSound);
    }

    /// <summary>
    /// Reached both through StopMusicByGUID and through the event; the entry is removed even when
    /// its object was already destroyed.
    /// </summary>
    private void StopContinuousSound(string name) {
        if (!_continuousShot.ContainsKey(name)) {
            return;
        }
        if (_continuousShot[name] != null) {
            _continuousShot[name].Stop();
            Destroy(Instance._continuousShot[name].gameObject);
        }
        Instance._continuousShot.Remove(name);
    }
}
