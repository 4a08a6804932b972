/*
 * Runs the dress-up scene. A chosen category and item pick sprite resources to load onto the
 * current character, and each category plays its own particle bursts. ChooseFirstType sets the
 * static current category and ChooseSecondType then loads an item for it, so they must be called
 * in that order. Both rely on each DressUpType value equalling its index in DRESS_UP_ORDER. A
 * dress is kept exclusive with tops and pants through _isDressOn, and hat conflicts between a
 * dress and big headwear are settled through flags on DataManager. Reset and save requests arrive
 * as events registered in addListener.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DressUpSceneManager : NormalSceneManager
{
	/// <summary>
	/// Set in Awake; holds the most recently awakened manager.
	/// </summary>
	public static DressUpSceneManager Instance = null;

	/// <summary>
	/// True once a dress has been chosen; picking a top or pants while it is set strips the dress
	/// first.
	/// </summary>
	private bool _isDressOn = false;

	/// <summary>
	/// Intro characters and their target spots, looked up by child name under BeginAnim in Awake;
	/// they are null when BeginAnim is missing.
	/// </summary>
	protected Transform Jasmine = null;
	protected Transform Nicki = null;
	protected Transform JasminePos = null;
	protected Transform NickiPos = null;

	/// <summary>
	/// Index i names the category whose DressUpType value is i, so this order must match the enum;
	/// the strings are also folder names under Particles/ and the only names GetTypeByString
	/// accepts.
	/// </summary>
	public static readonly string[] DRESS_UP_ORDER = new string[]
	{
		"cloth",
		"pants",
		"dress",
		"shoes",
		"headwear",
		"earrings",
		"necklace"
	};

	/// <summary>
	/// Static, so the selection is shared by all instances; it is None until ChooseFirstType maps a
	/// known name.
	/// </summary>
	private static DressUpType _currentType = DressUpType.None;

	/// <summary>
	/// Item name with underscores removed, e.g. "dress_3" becomes "dress3".
	/// </summary>
	private static string _currentSubType = string.Empty;

	public static DressUpType CurrentType
	{
		get
		{
			return _currentType;
		}
	}

	public static string CurrentSubType
	{
		get
		{
			return _currentSubType;
		}
	}

	public static string CurrentTypeString
	{
		get
		{
			if (_currentType != DressUpType.None)
			{
				// Works because each enum value equals its array index, e.g. shoes (3) gives
				// "shoes".
				return DRESS_UP_ORDER[(int)_currentType];
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// One list per category, filled once by InitParticles; shoes and earrings hold two systems,
	/// the others one.
	/// </summary>
	private Dictionary<DressUpType, List<ParticleSystem>> _particles = new Dictionary<DressUpType, List<ParticleSystem>>();

	public enum DressUpType
	{
		None = -1,
		cloth = 0,
		pants = 1,
		dress = 2,
		shoes = 3,
		headwear = 4,
		earrings = 5,
		necklace = 6
	}

	protected override void Awake()
	{
		DataManager.Instance.CurrentModuleType = ModuleType.kDressUp;
		base.Awake();
		Instance = this;

		if (null != BeginAnim)
		{
			Jasmine = BeginAnim.Find("jasmine");
			Nicki = BeginAnim.Find("nicki");
			JasminePos = BeginAnim.Find("JasminePos");
			NickiPos = BeginAnim.Find("NickiPos");
		}

		InitParticles();
	}

	/// <summary>
	/// Builds paths like "Particles/necklace" relative to _transform, so every such child must
	/// exist with a ParticleSystem or Find returns null and GetComponent throws.
	/// </summary>
	private void InitParticles()
	{
		List<ParticleSystem> v;
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < DRESS_UP_ORDER.Length; i++)
		{
			v = new List<ParticleSystem>();
			sb.Length = 0;
			sb.Append("Particles/");
			sb.Append(DRESS_UP_ORDER[i]);

			if (i == 3 || i == 5)//鞋子or耳环 左右边两个粒子
			{
				sb.Append("/left");
				v.Add(_transform.Find(sb.ToString()).GetComponent<ParticleSystem>());
				// Replace edits the builder in place, turning "Particles/shoes/left" into
				// "Particles/shoes/right".
				sb.Replace("left", "right");
				v.Add(_transform.Find(sb.ToString()).GetComponent<ParticleSystem>());
			}
			else
			{
				v.Add(_transform.Find(sb.ToString()).GetComponent<ParticleSystem>());
			}
				
			// Dictionary.Add throws on a duplicate key, so this may run only once per instance.
			_particles.Add((DressUpType)i, v);
		}
	}

	protected override void addListener()
	{
		base.addListener();
		// Each listener added here must be removed with the same name and handler in
		// removeListener, or the handler stays registered.
		EventManager.AddListener<bool>("Events.ViewEvents.ResetCharacterDressUp", PreResetParts);
		EventManager.AddListener("Events.ViewEvents.SaveMainCharacter", SaveMainCharacter);
	}

	protected override void removeListener()
	{
		base.removeListener();
		EventManager.RemoveListener<bool>("Events.ViewEvents.ResetCharacterDressUp", PreResetParts);
		EventManager.RemoveListener("Events.ViewEvents.SaveMainCharacter", SaveMainCharacter);
	}

	protected override void ShowBeginAnim()
	{
		// The first callback slides Jasmine in after 3 s and Nicki after 4 s, each over 1 s,
		// starting their animations as they begin moving; the second slides them out to x = 10 and
		// x = -10 and deactivates them.
		ShowTalkingAnim("dora_m2_whichoneshould", 0f,()=>
		{
			Jasmine.DOLocalMove(JasminePos.localPosition, 1f).SetDelay(3f).OnStart(()=>
			{
				Jasmine.GetComponent<Animator>().Play("jasmine_m2_show");
			});
			Nicki.DOLocalMove(NickiPos.localPosition, 1f).SetDelay(4f).OnStart(()=> 
			{
				Nicki.GetComponent<Animator>().Play("nicki_home_breath");
			});
		},()=>
		{
			Jasmine.DOLocalMove(new Vector3(10f, Jasmine.localPosition.y, 0f), 1f).OnComplete(()=>
			{
				Jasmine.gameObject.SetActive(false);
			});
			Nicki.DOLocalMove(new Vector3(-10f, Nicki.localPosition.y, 0f), 1f).OnComplete(()=> 
			{
				Nicki.gameObject.SetActive(false);
			});
		});
	}

	protected override void ShowDora()
	{
		base.ShowDora();
		StartCoroutine(ShowDressAnim());
	}

	/// <summary>
	/// Waits a random 5 to 9 seconds (integer Random.Range excludes its upper bound), plays
	/// dora_dressup_1 or dora_dressup_2, then starts a new copy of itself, so the loop goes on
	/// until the coroutines stop or the object is destroyed.
	/// </summary>
	IEnumerator ShowDressAnim()
	{
		yield return new WaitForSeconds(Random.Range(5,10));
		var animator = CurrentCharacter.GetComponent<Animator>();
		var sb = new StringBuilder();
		sb.Append("dora_dressup_");
		sb.Append(Random.Range(1,3));
		animator.Play(sb.ToString());
		StartCoroutine(ShowDressAnim());
	}

	protected override void ChooseFirstType(string typeName)
	{
		// An unknown name sets None, after which CurrentTypeString is empty and GetCurrentParts
		// returns null.
		_currentType = GetTypeByString(typeName);
		Logger.Log("FirstType:" + typeName);
	}

	protected override void ChooseSecondType(string typeName)
	{
		string newSubtype = typeName.Replace("_", string.Empty);
		// Choosing the same item again does nothing, so nothing is reloaded and no particles play.
		if (_currentSubType == newSubtype)
			return;

		Logger.Log("SecondType:" + newSubtype);
		_currentSubType = newSubtype;

		// A dress hides the belt, marks the dress as worn and passes DataManager the subtype with
		// the category removed, e.g. "dress3" gives "3".
		if (_currentType == DressUpType.dress)
		{
			HideSprite("_belt");
			_isDressOn = true;
			DataManager.Instance.CheckIsDressWithHat(_currentSubType.Replace(CurrentTypeString, string.Empty));
		}
		else if (_currentType == DressUpType.cloth || _currentType == DressUpType.pants)
		{
			// A top or pants replaces a worn dress, so the dress parts are cleared by passing them
			// as forced parts.
			if (_isDressOn)
			{
				_isDressOn = false;
				ResetCharacterDressUp(false, DataManager.DRESS_PART);
			}
		}

		string[] parts = GetCurrentParts();
		// The cast relies on ChangeSpriteType sharing DressUpType's numbering.
		ChangeSpriteType type = (ChangeSpriteType)_currentType;
		loadRes(type, CurrentTypeString, _currentSubType, parts, (resName) =>
		{
			var sb = new StringBuilder();
			if (_currentType == DressUpType.headwear)
			{
				sb.Append(DRESS_UP_ORDER[4]);
				DataManager.Instance.CheckIsBigHeadWear(_currentSubType.Replace(CurrentTypeString, string.Empty));
			}
			else if (_currentType == DressUpType.necklace)
			{
				sb.Append(DRESS_UP_ORDER[6]);
			}
			else
			{
				if (_currentType == DressUpType.shoes)
				{
					sb.Append(DRESS_UP_ORDER[3]);
				}
				else if (_currentType == DressUpType.earrings)
				{
					sb.Append(MakeUpSceneManager.MAKE_UP_ORDER[8]);
				}
				sb.Append(resName.Replace(_currentSubType, string.Empty));
			}

			ChangeSprite(sb.ToString(), true, type, resName);
			// Plays every particle system registered for the category, two for shoes and earrings.
			for (int i = 0; i < _particles[_currentType].Count; i++)
			{
				_particles[_currentType][i].Play();
			}

			// Headwear and dress both affect whether a hat must be hidden, so DataManager checks
			// again after either loads.
			if (_currentType == DressUpType.headwear || _currentType == DressUpType.dress)
			{
				DataManager.Instance.CheckNeedHideHeadWear();
			}
		});
	}

	/// <summary>
	/// Handles the reset event; the UI sends true, which also clears the subtype so the same item
	/// can be chosen again.
	/// </summary>
	private void PreResetParts(bool resetSubType)
	{
		ResetCharacterDressUp(resetSubType, null);
	}

	/// <summary>
	/// A non-null forceparts means a dress is being taken off for a top or pants. The dress parts
	/// and belt are cleared, its hat undone as on a dress reset, and the dress resources unloaded,
	/// whatever the current category.
	/// </summary>
	private void ResetCharacterDressUp(bool resetSubType, string[] forceparts = null)
	{
		if (resetSubType)
		{
			_currentSubType = string.Empty;
		}

		var sb = new StringBuilder();
		// Headwear and necklace clear one sprite named after the category; the other categories
		// clear each part, with the same prefixes ChooseSecondType uses.
		if (_currentType == DressUpType.headwear)
		{
			sb.Append(DRESS_UP_ORDER[4]);
			ChangeSprite(sb.ToString(), false, ChangeSpriteType.None, string.Empty);
			// Removing big headwear clears its flag and, when a dress with a hat is worn, calls
			// HandleHeadWear(true).
			if (DataManager.Instance.IsBigHeadWear)
			{
				DataManager.Instance.IsBigHeadWear = false;
				if (DataManager.Instance.IsDressWithHat)
				{
					DataManager.Instance.HandleHeadWear(true);
				}
			}
		}
		else if (_currentType == DressUpType.necklace)
		{
			sb.Append(DRESS_UP_ORDER[6]);
			ChangeSprite(sb.ToString(), false, ChangeSpriteType.None, string.Empty);
		}
		else
		{
			string[] arr = null;
			if (forceparts == null)
			{
				arr = GetCurrentParts();
			}
			else
			{
				arr = forceparts;
			}
			for (int i = 0; i < arr.Length; i++)
			{
				sb.Length = 0;
				if (_currentType == DressUpType.shoes)
				{
					sb.Append(DRESS_UP_ORDER[3]);
				}
				else if (_currentType == DressUpType.earrings)
				{
					sb.Append(MakeUpSceneManager.MAKE_UP_ORDER[8]);
				}
				sb.Append(arr[i]);
				ChangeSprite(sb.ToString(), false, ChangeSpriteType.None, string.Empty);
			}

			if (_currentType == DressUpType.dress || forceparts != null)
			{
				ChangeSprite("_belt", false, ChangeSpriteType.None, string.Empty);
				if (DataManager.Instance.IsDressWithHat)
				{
					DataManager.Instance.IsDressWithHat = false;
					if (DataManager.Instance.IsBigHeadWear)
					{
						DataManager.Instance.HandleHeadWear(true);
					}
				}
			}
		}

		// When forced, the category is cloth or pants, so the dress type is named for UnloadRes
		// rather than the current one.
		if (forceparts != null)
		{
			ChangeSprite("_belt", false, ChangeSpriteType.None, string.Empty);
			UnloadRes(ChangeSpriteType.dress, string.Empty);
		}
		else
		{
			UnloadRes((ChangeSpriteType)_currentType, string.Empty);
		}
	}

	/// <summary>
	/// Returns null for headwear, necklace and None.
	/// </summary>
	private string[] GetCurrentParts()
	{
		switch (_currentType)
		{
			case DressUpType.cloth:
				return DataManager.CLOTH_PART;
			case DressUpType.pants:
				return DataManager.PANTS_PART;
			case DressUpType.dress:
				return DataManager.DRESS_PART;
			case DressUpType.shoes:
				return DataManager.SHOES_PART;
			case DressUpType.earrings:
				return DataManager.EARRING_PART;
		}

		return null;
	}

	/// <summary>
	/// Compares with culture-sensitive CompareTo against each DRESS_UP_ORDER entry; any other name
	/// gives None.
	/// </summary>
	private DressUpType GetTypeByString(string type)
	{
		if (type.CompareTo(DRESS_UP_ORDER[0]) == 0)
		{
			return DressUpType.cloth;
		}
		else if(type.CompareTo(DRESS_UP_ORDER[1]) == 0) 
		{
			return DressUpType.pants;
		}
		else if(type.CompareTo(DRESS_UP_ORDER[2]) == 0) 
		{
			return DressUpType.dress;
		}
		else if(type.CompareTo(DRESS_UP_ORDER[3]) == 0) 
		{
			return DressUpType.shoes;
		}
		else if(type.CompareTo(DRESS_UP_ORDER[4]) == 0) 
		{
			return DressUpType.headwear;
		}
		else if(type.CompareTo(DRESS_UP_ORDER[5]) == 0) 
		{
			return DressUpType.earrings;
		}
		else if(type.CompareTo(DRESS_UP_ORDER[6]) == 0) 
		{
			return DressUpType.necklace;
		}
		else
		{
			return DressUpType.None;
		}
	}

	/// <summary>
	/// Handles the save event from the UI's done button: stores the character on DataManager,
	/// records level progress 3 and loads the map scene.
	/// </summary>
	private void SaveMainCharacter()
	{
		DataManager.Instance.MainCharacter = CurrentCharacter;
		PayContentManager.Instance.SetLevelProgress(3);
		LoadingManager.Loading(Scenes.Map);
	}
}
