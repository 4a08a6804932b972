/*
 * Runs a timed pillow-fight round: NPCs pop up from random hiding spots in waves, and each one is
 * either hit by the player's tapped pillow or throws a pillow back, scoring for that side. Events
 * drive it: BeginCountDown starts the frame-counted timer and the first wave, and each NPC ends in
 * PillowHit, whose CheckNPCDone spawns the next wave once the whole wave is finished. Tweens and
 * coroutines carry the wave number and quit when it is stale, while _pause holds them and blocks
 * taps. Beating the NPC score advances the level up to MAX_LEVEL.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PillowFightSceneManager : ScenesManager
{
    /// <summary>
    /// 在这个关卡下的npc
    /// </summary>
    public List<Transform> NPCs;
    /// <summary>
    /// Holds children Pos1 to Pos7, each with begin and end children, which InitTrans reads into
    /// _position.
    /// </summary>
    public Transform HidePos;
	/// <summary>
	/// Template for the player's thrown pillow: InitPillow gives it an image and clones it once per
	/// NPC, and only the clones are thrown.
	/// </summary>
	public Transform PlayerPillow;

    /// <summary>
    /// 羽毛效果
    /// </summary>
    public ParticleSystem FeatherParticle;

    public static PillowFightSceneManager Instance;


	/// <summary>
	/// Round length in seconds for levels 0 to 2 and for levels 3 to 4; ResetGame pairs them with
	/// 600 and 900 frame ticks, which is the seconds times 60.
	/// </summary>
	const int GAME_TIME_LOWER = 10;
	const int GAME_TIME_UPPER = 15;
	/// <summary>
	/// Copied from Application.targetFrameRate (60) in Awake; Update divides the remaining ticks by
	/// it to get seconds.
	/// </summary>
	int FPS;
	public const int MAX_LEVEL = 5;
	/// <summary>
	/// Number of hiding spots; GetNPCPos draws from 1 to level+3, so only the last level (4)
	/// reaches spot 7.
	/// </summary>
	const int HIDE_POS_COUNT = 7;

	/// <summary>
	/// NPCs per wave, indexed by _currentLevel from 0 to MAX_LEVEL-1.
	/// </summary>
	readonly int[] NPC_COUNT = 
	{
		1,1,2,2,3
	};

	public int CurrentLevel
	{
		get{return _currentLevel;}
	}
	int _currentLevel;
	/// <summary>
	/// Counts the NPCs of the current wave that have finished PillowHit; CheckNPCDone compares it
	/// with NPC_COUNT.
	/// </summary>
	int _npcDone;
	/// <summary>
	/// Each Update removes one tick, so a round lasts _totalTick frames, not a fixed number of
	/// seconds.
	/// </summary>
	int _totalTick;
	int _leftTick;
	/// <summary>
	/// True while a round runs; it also keeps PreCountDown from spawning an extra wave when
	/// resuming from a pause.
	/// </summary>
	bool _shouldTick;
	bool _pause;
	int _leftTime;
	int _npcScore;
	int _playerScore;

	/// <summary>
	/// Maps hiding spot 1 to 7 to its [begin, end] transforms; the three dictionaries below are
	/// keyed by NPC name, so NPC GameObject names must be amy, jasmine or nicki.
	/// </summary>
	Dictionary<int,List<Transform>> _position = new Dictionary<int, List<Transform>> ();
	Dictionary<string,Transform> _playerPillow = new Dictionary<string, Transform> ();
	/// <summary>
	/// The pillow bone inside each NPC rig, read only for its world pose; _npcPillows holds the
	/// separate sprite that is actually thrown from that pose.
	/// </summary>
	Dictionary<string,Transform> _npcAnimPillow = new Dictionary<string, Transform> ();
	Dictionary<string,Transform> _npcPillows = new Dictionary<string, Transform> ();
	/// <summary>
	///记录不同波数玩家对npc的点击状态 
	/// </summary>
	Dictionary<string,bool> _canAttack = new Dictionary<string, bool> ();
	/// <summary>
	/// Incremented once per wave; tweens and coroutines capture it and stop when it has moved on.
	/// </summary>
	int _currentWave;
	/// <summary>
	/// Set by TimeUp and cleared by PreCountDown; it stops new waves, NPC throws and scoring after
	/// the round ends.
	/// </summary>
	bool _timeUp;

    /// <summary>
    /// Order matters: InitTrans fills _npcPillows before InitPillow reads amy's sprite from it, and
    /// FPS is read only after the frame rate is set.
    /// </summary>
    protected override void Awake()
    {
        DataManager.Instance.CurrentModuleType = ModuleType.kPillowFight;
        base.Awake();
        InitBG();
        Instance = this;
        InitTrans();
		InitPillow ();
        Application.targetFrameRate = 60;
		_totalTick = 600;
		FPS = Application.targetFrameRate;
    }

    private void ShowBeginAnim()
    {
        ShowTalkingAnim("dora_m5_woops", 0f);
    }

    /// <summary>
    /// Shows the talking character and the speech bubble at scale zero, turns the input mask on,
    /// and slides the character to TalkingDoraPos; only then are the clip and begin callback run
    /// and ShowWords started. Without a TalkingDora it only logs an error.
    /// </summary>
    protected override void ShowTalkingAnim(string anim, float delay, Action begin = null, Action done = null)
    {
        if (TalkingDora == null)
        {
            Logger.Error("This is no dora is speaking");
            return;
        }
        TalkingDora.gameObject.SetActive(true);
        Sentence.transform.parent.localScale = Vector3.zero;
        Sentence.transform.parent.gameObject.SetActive(true);
        OriginPos = TalkingDora.localPosition;
        EventManager.TriggerEvent<bool>(Events.UIEvents.HandleMask, true);
        TalkingDora.DOLocalMove(TalkingDoraPos.localPosition, 1.0f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            TalkingDora.GetComponent<Animator>().Play(anim);
            if (begin != null)
            {
                begin();
            }
            StartCoroutine(ShowWords(delay, done));
        });
    }

    private IEnumerator ShowWords(float delay, Action done)
    {
        yield return new WaitForSeconds(0.75f);
        SoundManager.PlayOneShot(Sentence1, false);
        Sentence.text = "Woops, hey!";
        Sentence.transform.localPosition = new Vector3(1.3f, 1.0f, -0.2f);
        Sentence.transform.parent.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        Sentence.transform.parent.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutBack).SetDelay(1.5f);

        var animator = TalkingDora.GetComponent<Animator>();
        var hash = Animator.StringToHash("dora_m5_watchout");
        while (true)
        {
            var info = animator.GetCurrentAnimatorStateInfo(0);
            if (info.shortNameHash != hash)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                break;
            }
        }
        SoundManager.PlayOneShot(Sentence2, false);
        Sentence.text = "Watch out,\nit's my turn";
        Sentence.transform.localPosition = new Vector3(1.3f, 1.1f, -0.2f);
        Sentence.transform.parent.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        StartCoroutine(HandleAnim(delay, done));
    }
    
    /// <summary>
    /// A party decoration carried by DataManager replaces the scene's own PartyDecoration child and
    /// is reset to the local origin at unit scale.
    /// </summary>
    private void InitBG()
    {
        var temp = DataManager.Instance.PartyDecoration;
        if (temp != null)
        {
            Destroy(_transform.Find("PartyDecoration").gameObject);
            temp.SetParent(_transform);
            temp.localPosition = Vector3.zero;
            temp.localScale = Vector3.one;
            temp.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Gives the template either the stored pillow texture (RawImage) or amy's pillow sprite and
	/// material (Image). The component is added before cloning, so each of the three clones carries
	/// the same look.
	/// </summary>
	private void InitPillow()
	{
		if (DataManager.Instance.PillowTexture != null) {
			var rawImage = PlayerPillow.gameObject.AddComponent<RawImage> ();
			rawImage.texture = DataManager.Instance.PillowTexture;
		}
		else 
		{
			var image = PlayerPillow.gameObject.AddComponent<Image> ();
			var source = _npcPillows["amy"].GetComponent<SpriteRenderer> ();
			image.sprite = source.sprite;
			image.material = source.material;

		}
		Action<string> act = (npcName) =>
		{
			var pillow = Instantiate(PlayerPillow);
			pillow.gameObject.SetActive(false);
			pillow.SetParent(PlayerPillow.parent);
			pillow.localPosition = Vector3.zero;
			pillow.localScale = Vector3.one;
			_playerPillow.Add(npcName,pillow);
		};
		act ("amy");
		act ("jasmine");
		act ("nicki");
	}

	protected override void addListener ()
	{
		EventManager.AddListener (Events.ViewEvents.BeginCountDown, PreCountDown);
		EventManager.AddListener (Events.ViewEvents.Replay,Replay);
		EventManager.AddListener (Events.ViewEvents.Resume, Resume);
		EventManager.AddListener (Events.ViewEvents.Pause, Pause);
		EventManager.AddListener (Events.ViewEvents.ShowTalkingAnim, ShowBeginAnim);
	}

	protected override void removeListener ()
	{
		EventManager.RemoveListener (Events.ViewEvents.BeginCountDown, PreCountDown);
		EventManager.RemoveListener (Events.ViewEvents.Replay,Replay);
		EventManager.RemoveListener (Events.ViewEvents.Resume, Resume);
		EventManager.RemoveListener (Events.ViewEvents.Pause, Pause);
		EventManager.RemoveListener (Events.ViewEvents.ShowTalkingAnim, ShowBeginAnim);
	}

	protected override void Start ()
	{
		ResetGame ();
	}

	/// <summary>
	/// Builds _position from HidePos/PosN/begin and PosN/end for N = 1 to 7, then finds each NPC's
	/// thrown pillow beside NPCs[0] and the pillow bone inside NPCs[0], [1] and [2]; the rig paths
	/// differ per character.
	/// </summary>
	private void InitTrans()
	{
		var sb = new StringBuilder ();
		for (int i = 1; i <= HIDE_POS_COUNT; i++) 
		{
			var list = new List<Transform> ();
			sb.Length = 0;
			sb.Append ("Pos");
			sb.Append (i);
			sb.Append ("/begin");
			list.Add (HidePos.Find (sb.ToString ()));
			sb.Length = 0;
			sb.Append ("Pos");
			sb.Append (i);
			sb.Append ("/end");
			list.Add (HidePos.Find (sb.ToString ()));
			_position.Add (i,list);
		}
		_npcPillows.Add ("amy",NPCs[0].parent.Find("amy_pillow"));
		_npcPillows.Add ("jasmine",NPCs[0].parent.Find("jasmine_pillow"));
		_npcPillows.Add ("nicki",NPCs[0].parent.Find("nicki_pillow"));

		_npcAnimPillow.Add ("amy", NPCs [0].Find ("amy/root/pillow/pillow/pillow"));
		_npcAnimPillow.Add ("jasmine", NPCs [1].Find ("jasmine/root/pillow/pillow/pillow"));
		_npcAnimPillow.Add ("nicki", NPCs [2].Find ("nicki/root/bone/body/pillow1/pillow/pillow"));
	}

	/// <summary>
	/// Restarts from level 0; ticking starts again only when PreCountDown runs.
	/// </summary>
	private void Replay()
	{
		_currentLevel = 0;
		StartGame ();
	}

	/// <summary>
	/// Only asks the UI to start its countdown; the pause is cleared in PreCountDown.
	/// </summary>
	private void Resume()
	{
		EventManager.TriggerEvent (Events.UIEvents.BeginCountDown);
	}

	private void StartGame ()
	{
		ResetGame ();
		EventManager.TriggerEvent (Events.UIEvents.ShowLevel);
	}

	/// <summary>
	/// Parks every NPC at (1000,1000), the spot the code uses to hide them, and hides all thrown
	/// pillows. It sets the timer by level (levels 0 to 2 get 600 ticks and 10 s, levels 3 to 4 get
	/// 900 and 15 s), then sends the zeroed score and time to the UI.
	/// </summary>
	private void ResetGame()
	{
		for (int i = 0; i < NPCs.Count; i++) 
		{
			NPCs [i].localPosition = new Vector3 (1000, 1000);
		}
		foreach (var item in _npcPillows) 
		{
			item.Value.gameObject.SetActive (false);
		}
		foreach (var item in _playerPillow) 
		{
			item.Value.gameObject.SetActive (false);
		}
		if (_currentLevel <= 2) 
		{
			_totalTick = 600;
			_leftTime = GAME_TIME_LOWER;
		} 
		else 
		{
			_totalTick = 900;
			_leftTime = GAME_TIME_UPPER;
		}
		_leftTick = _totalTick;
		_npcScore = 0;
		_playerScore = 0;
		_currentWave = 0;
		EventManager.TriggerEvent(Events.UIEvents.SetScore,_npcScore,_playerScore);
		EventManager.TriggerEvent(Events.UIEvents.SetTime,_leftTime);
	}

	/// <summary>
	/// Serves both round start and resume: it clears a pause and re-enables the NPC animators, and
	/// only when no round is ticking does it start one and spawn the first wave.
	/// </summary>
	private void PreCountDown()
	{
		if (_pause) 
		{
			_pause = false;
			for (int i = 0; i < NPCs.Count; i++) 
			{
				NPCs[i].GetComponentInChildren<Animator>().enabled = true;
			}
		}
		if (_shouldTick)
		{
			return;
		} 
		else 
		{
			_timeUp = false;
			_shouldTick = true;
			PreShowNPC ();
		}
	}

	/// <summary>
	/// Example at 60 FPS with 600 ticks: after the first frame, 599/60 rounds up to 10, which
	/// equals _leftTime, so nothing is sent; at 540 ticks it becomes 9 and SetTime(9) is sent. Once
	/// _leftTick is 0, TimeUp runs on the next frame.
	/// </summary>
	private void Update()
	{
		if (_shouldTick) 
		{
			if (_pause) 
			{
				return;
			}
			if (_leftTick==0) 
			{
				TimeUp ();
				return;
			} 
			else 
			{
				_leftTick--;
				var sec = Mathf.CeilToInt (_leftTick / (float)FPS);
				if (sec != _leftTime) 
				{
					_leftTime = sec;
					EventManager.TriggerEvent (Events.UIEvents.SetTime, _leftTime);
				}
			}
		}
	}

	/// <summary>
	/// The player passes only with strictly more hits, so a tie loses. On the last level (index 4)
	/// it records progress and shows the winning popup; otherwise it advances the level and resets,
	/// and since _shouldTick is now false the new round waits for BeginCountDown.
	/// </summary>
	private void TimeUp()
	{
		_timeUp = true;
		_shouldTick = false;
        if (_npcScore < _playerScore)
        {
			if (_currentLevel == MAX_LEVEL-1) 
			{
				PayContentManager.Instance.SetLevelProgress (6);
				EventManager.TriggerEvent (Events.UIEvents.ShowPopUp, true);
			}
			else
			{
				_currentLevel++;
				SoundManager.PlayOneShot ("UI/congratulations",false);
				StartGame ();
			}
        }
		else
		{
			EventManager.TriggerEvent (Events.UIEvents.ShowPopUp, false);
		}
    }


	/// <summary>
	/// Starts a wave by picking NPC_COUNT[level] distinct NPCs and as many distinct spots, then
	/// making each picked NPC clickable. Once time is up it does nothing, which ends the chain of
	/// waves.
	/// </summary>
	private void PreShowNPC()
	{
		if (_timeUp)
		{
			return;
		}
		var npcAppear = GetNPC ();
		var npcPos = GetNPCPos ();
		_currentWave++;
		_canAttack.Clear();
		_npcDone = 0;
		for (int i = 0; i < npcAppear.Count; i++) 
		{
			var npc = NPCs [npcAppear [i]];
			_canAttack.Add (npc.name,true);
			// npcAppear and npcPos have the same length, so NPC i takes spot i.
			var beginTrans = _position [npcPos [i]] [0];
			var showTrans = _position [npcPos [i]] [1];
			ShowNPC (npc, beginTrans, showTrans,_currentWave);
		}
	}

	/// <summary>
	/// Places the NPC at its spot's begin transform with the per-character scale and slides it to
	/// the end transform over 0.2 s after a random 0 to 1 s delay. If a newer wave has begun by
	/// then, the finished tween only parks the NPC; otherwise the ready clip
	/// &lt;name&gt;_pillowfight_3 plays and DealNPC starts.
	/// </summary>
	private void ShowNPC(Transform npc, Transform beginTrans, Transform showTrans,int wave)
	{
		npc.localPosition = beginTrans.localPosition;
		npc.localScale = beginTrans.localScale*GetNPCScale (npc.name);
		npc.DOLocalMove (showTrans.localPosition, 0.2f).SetDelay(UnityEngine.Random.Range(0,1.0f)).OnStart(()=>
			{
				if (_currentWave == wave) 
				{
					npc.localPosition = Vector3.zero;
				}
				
			}).OnComplete (() => 
			{
				if (_currentWave != wave) 
				{
					npc.localPosition = new Vector3 (1000, 1000);
					return;
				} 
				var name = new StringBuilder ();
				name.Append (npc.name);
				name.Append ("_pillowfight_3");
				var anim = npc.GetComponentInChildren<Animator> ();
				anim.Play (name.ToString ());
				StartCoroutine (DealNPC (npc,wave));
			});
	}

	/// <summary>
	/// Gives the player 1.5 s to hit the NPC. If the wave is still current and the NPC's _canAttack
	/// entry is still true, the NPC attacks: clearing the entry locks out a late tap, and 0.3 s
	/// after the throw clip the loose pillow takes the rig pillow's world pose at z -5 and flies to
	/// (0,0,-5), growing to scale 3 over 0.5 s. Feathers start at 0.4 s, just before PillowHit
	/// scores for the NPC.
	/// </summary>
	private IEnumerator DealNPC(Transform npc,int wave)
	{

		if (wave != _currentWave)
		{
			yield break;
		}
		// These loops hold the coroutine while _pause is set, but only at these checkpoints.
		while (_pause) 
		{
			yield return null;
		}
		yield return new WaitForSeconds (1.5f);
		if (wave != _currentWave)
		{
			yield break;
		}
		while (_pause) 
		{
			yield return null;
		}
		if (!_canAttack.ContainsKey (npc.name)) 
		{
			Logger.Error ("npc:" + npc.name);
			yield break;
		}
		if (!_canAttack [npc.name]) {
			yield break;
		}
		Logger.Log ("npc:" + npc.name + " attack");
		_canAttack [npc.name] = false;
		var sb = new StringBuilder ();
		sb.Append (npc.name);
		sb.Append ("_pillowfight_1");
		var anim = npc.GetComponentInChildren<Animator> ();
		anim.Play (sb.ToString ());
		yield return new WaitForSeconds (0.3f);
		if (_timeUp)
		{
			yield break;
		}
		while (_pause) 
		{
			yield return null;
		}
		var pillow = _npcPillows [npc.name];
		pillow.position = _npcAnimPillow [npc.name].position;
		pillow.rotation = _npcAnimPillow [npc.name].rotation;
		var localPos = pillow.localPosition;
		localPos.z = -5;
		pillow.localPosition = localPos;
		pillow.localScale = _npcAnimPillow [npc.name].lossyScale * 1.5f;
		pillow.gameObject.SetActive (true);
		float hitTime = 0.5f;
		pillow.DOScale (3, hitTime).SetEase(Ease.InExpo);
		pillow.DOLocalRotate (new Vector3 (0, 0, UnityEngine.Random.Range (-90f, 90f)), hitTime).SetEase(Ease.Linear);
		pillow.DOLocalMove (new Vector3 (0, 0, -5), hitTime).SetEase (Ease.InExpo).OnComplete(() =>{
			StartCoroutine (PillowHit (pillow, npc,false));
		});
		yield return new WaitForSeconds (0.4f);
		ShowFeatherParticle ();

	}

	/// <summary>
	/// Takes the tapped sprite's parent as the NPC, and counts only the first tap per NPC per wave
	/// while the round ticks unpaused. The NPC's player pillow starts at (0,0,-5) and scale 3, then
	/// over 0.3 s shrinks to the NPC's x scale while moving to 16 times that scale above the NPC.
	/// After that the hit clip &lt;name&gt;_pillowfight_2 plays and PillowHit scores for the
	/// player.
	/// </summary>
	private void OnClick(SpriteLayerInputManager.TouchEvent evt)
	{
		Logger.Log (evt.pointerOnObject.name);
		if (!_shouldTick || _pause) 
		{
			return;
		}
		var npc = evt.pointerOnObject.transform.parent;
		if (!_canAttack.ContainsKey (npc.name)) 
		{
			Logger.Log ("not contain");
			return;
		}
		if (!_canAttack [npc.name])
		{
			Logger.Log ("can't click");
			return;
		}
		// Clearing the entry here also makes DealNPC skip this NPC's throw.
		_canAttack [npc.name] = false;
		var sb = new StringBuilder ();
		sb.Append (npc.name);
		sb.Append ("_pillowfight_2");
		float time = 0.3f;
		var playerPillow = _playerPillow [npc.name];
		playerPillow.localPosition = new Vector3 (0, 0, -5);
		playerPillow.localScale = Vector3.one * 3;
		playerPillow.localRotation = Quaternion.identity;
		var xOffset = 16 * npc.localScale.x;
		playerPillow.DOMove (npc.position + new Vector3(0,xOffset, 0), time).SetEase(Ease.InExpo).OnStart(()=>
			{
				playerPillow.gameObject.SetActive(true);
			});
		playerPillow.DOLocalRotate (new Vector3 (0, 0, UnityEngine.Random.Range (-90f, 90f)), time);
		playerPillow.DOScale (npc.localScale.x,time).SetEase(Ease.InExpo).OnComplete(()=>
		{
			var anim = npc.GetComponentInChildren<Animator> ();
			anim.Play (sb.ToString ());
			StartCoroutine (PillowHit (playerPillow, npc,true));
		});

	}

	/// <summary>
	/// Shared end of every throw, ignored once time is up. When the NPC threw, it plays
	/// &lt;name&gt;_home. The pillow drops 2.5 units and hides over 0.3 s, and the score updates.
	/// After 1.5 s (NPC hit) or 0.8 s (player hit) the NPC is parked and, once no pause holds it,
	/// counted as done.
	/// </summary>
	private IEnumerator PillowHit(Transform pillow,Transform npc,bool isHitNPC)
	{
		if (_timeUp)
		{
			yield break;
		}
		if (!isHitNPC) 
		{
			var sb = new StringBuilder ();
			sb.Append (npc.name);
			sb.Append ("_home");
			var anim = npc.GetComponentInChildren<Animator> ();
			anim.Play (sb.ToString ());
		}
		pillow.DOLocalMoveY (pillow.localPosition.y - 2.5f, 0.3f).OnComplete (() => 
			{
				pillow.gameObject.SetActive (false);
			});
		Hit (isHitNPC);
		if (isHitNPC) 
		{
			yield return new WaitForSeconds (1.5f);
		} 
		else 
		{
			yield return new WaitForSeconds (0.8f);
		}		
		npc.localPosition = new Vector3 (1000, 1000);
		while (_pause) 
		{
			yield return null;
		}
		CheckNPCDone ();

	}

	/// <summary>
	/// SetScore sends the NPC score first, then the player's; only a hit on the player shakes the
	/// scene.
	/// </summary>
	private void Hit(bool isHitNPC)
	{
		if (isHitNPC) 
		{
			_playerScore++;
			SoundManager.PlayOneShot ("InGame/npchit", false);
		} 
		else 
		{
			_npcScore++;
			Shake ();
			SoundManager.PlayOneShot ("InGame/playerhit",false);
		}
		EventManager.TriggerEvent (Events.UIEvents.SetScore, _npcScore, _playerScore);
	}

	/// <summary>
	/// Example: on level 2, NPC_COUNT is 2, so the second NPC to finish starts the next wave.
	/// </summary>
	private void CheckNPCDone()
	{
		_npcDone++;
		if (_npcDone == NPC_COUNT[_currentLevel]) 
		{
			PreShowNPC ();
		}
	}

	/// <summary>
	/// Shakes the scene root for 0.2 s at strength 0.4, with GAME_TIME_LOWER (10) as vibrato and 90
	/// as randomness, then sets its local position back to zero.
	/// </summary>
	private void Shake()
	{
		_transform.DOShakePosition (0.2f, 0.4f, GAME_TIME_LOWER, 90, false, true).OnComplete (()=>
			{
				_transform.localPosition = Vector3.zero;
			});
	}

	/// <summary>
	/// Leaves the particle system alone while it is still playing, so close hits share one burst.
	/// </summary>
	private void ShowFeatherParticle()
    {
        if (!FeatherParticle.isPlaying)
        {
            FeatherParticle.Play();
        }
    }
		
	/// <summary>
	/// Draws random NPC indices until NPC_COUNT[level] distinct ones are found, so NPCs must hold
	/// at least that many entries or the loop does not end.
	/// </summary>
	private List<int> GetNPC()
	{
		var list = new List<int> ();
		while (true) 
		{
			var r = UnityEngine.Random.Range (0, NPCs.Count);
			if (!list.Contains (r)) 
			{
				list.Add (r);
				if (list.Count == NPC_COUNT [_currentLevel]) 
				{
					break;
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Draws distinct spot keys from 1 to level+3: level 0 picks 1 of spots 1 to 3, and level 4
	/// picks 3 of spots 1 to 7. Keys start at 1 to match _position.
	/// </summary>
	private List<int> GetNPCPos()
	{
		var list = new List<int> ();
		int index = _currentLevel+ 3;
		while (true) 
		{
			var r = UnityEngine.Random.Range (1, index+1);
			if (!list.Contains (r)) 
			{
				list.Add (r);
				if (list.Count == NPC_COUNT [_currentLevel]) 
				{
					break;
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Per-character size factor applied on top of the spot's scale; any other name gets 1.
	/// </summary>
	private float GetNPCScale(string npcName)
	{
		if (npcName.CompareTo ("amy") == 0) 
		{
			return 1.02f;
		}
		else if (npcName.CompareTo ("jasmine") == 0) 
		{
			return 1.05f;
		}
		if (npcName.CompareTo ("nicki") == 0) 
		{
			return 0.92f;
		}
		return 1.0f;
	}

	private void Pause()
	{
		OnApplicationPause (true);
	}



	/// <summary>
	/// Unity also calls this when the app loses or regains focus. Only the pausing case acts, and
	/// only when the UI allows it: _pause stops the timer and taps and holds coroutines, the NPC
	/// animators freeze, and PreCountDown undoes both.
	/// </summary>
	void OnApplicationPause(bool flag)
	{
        if (!PillowFightUIManager.Instance.CanPause)
        {
            return;
        }
        if (flag)
		{
			_pause = true;
			for (int i = 0; i < NPCs.Count; i++) 
			{
				NPCs[i].GetComponentInChildren<Animator>().enabled = false;
			}
			EventManager.TriggerEvent (Events.UIEvents.Pause);
		}
	}

}
