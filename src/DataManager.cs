/*
 * A lazily created singleton that survives scene loads and holds state shared between scenes. It
 * keeps a sprite cache keyed by ChangeSpriteType and resource name, a map from part keys to the
 * character's child transforms, the current module, and the character and party decoration carried
 * from scene to scene. SaveData detaches, hides and keeps those two objects across loads, and
 * ResetData puts the stored originals back. InitCharParts must run on a character before anything
 * indexes PartsTransform, HandleHeadWear included. The two head-wear checks each set a flag, and
 * CheckNeedHideHeadWear reads both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class DataManager : MonoBehaviour
{

	/// <summary>
	/// Filled by NormalSceneManager.loadRes and emptied by UnloadRes. The inner key is the resource
	/// name, the file name without ".png".
	/// </summary>
	public Dictionary<ChangeSpriteType,Dictionary<string,Sprite>> AllSprites = new Dictionary<ChangeSpriteType,  Dictionary<string, Sprite>>();
	/// <summary>
	/// Rebuilt from scratch by InitCharParts. A path that is not found is stored as null rather
	/// than left out.
	/// </summary>
	public Dictionary<string, Transform> PartsTransform = new Dictionary<string, Transform>();
	/// <summary>
	/// Every entry still alive is destroyed and the list cleared in ResetData, but only when
	/// OriginCharacter is set.
	/// </summary>
	public List<Transform> Duplication = new List<Transform>();
	/// <summary>
	/// Suffix lists for items made of several pieces. Each entry is appended to a sub type name to
	/// build one file name per piece.
	/// </summary>
	public static readonly string[] HAIR_PART = new string[]{"_f", "_b"};
	public static readonly string[] EARRING_PART = new string[]{"_l", "_r"};
	public static readonly string[] CLOTH_PART = new string[]{"_arm_l", "_arm_r", "_body"};
	public static readonly string[] PANTS_PART = new string[]{"_belt", "_calf_l", "_calf_r", "_hip", "_leg_l", "_leg_r"};
	public static readonly string[] SHOES_PART = new string[]{"_l", "_r"};
	public static readonly string[] DRESS_PART = new string[]{"_arm_l", "_arm_r", "_body", "_calf_l", "_calf_r", "_forearm_l", "_forearm_r", "_head_h", "_head", "_hip", "_leg_l", "_leg_r"};

	public Texture PillowTexture;
	public const float DORA_SCALE 		= 1f;
	public const float AMY_SCALE		= 1.02f;
	public const float JASMINE_SCALE 	= 1.05f;
	public const float NICKI_SCALE 		= 0.92f;
	/// <summary>
	/// Read by ChangeSprite and HideSprite to decide whether the head meshes stay visible.
	/// </summary>
	public static bool IsDefaultHair 	= true;
	public const int FPS=60;

	public const int SCENE_COUNT = 6;
	public bool IsFirstRound = false;
	public bool NeedShowRateUs = false;
	public int OpenedScneneCount = 0;
	public ModuleType CurrentModuleType = ModuleType.kNone;
	public Transform OriginCharacter;
	public Transform OriginPartyDec;
	public Transform MainCharacter;
	public Transform PartyDecoration;

	private static DataManager _instance;

	public static DataManager Instance 
	{
		get 
		{
			// Runs only on the first access. The component is created on a new persistent object
			// and the logger mask is set: everything in the editor, only logs and exceptions
			// elsewhere.
			if (_instance == null)
			{
				GameObject obj = new GameObject("DataManager");
				_instance = obj.AddComponent<DataManager>();
				DontDestroyOnLoad(obj);
				if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
				{
					Logger.State = Logger.Mask.All;
				}
				else
				{
					Logger.State = Logger.Mask.Log | Logger.Mask.Exception;
				}
				// The first access needs a loaded scene with an object named "Canvas". For
				// example, a canvas local scale of 0.01 gives a ScaleFactor of 1.
				Transform canvas = GameObject.Find("Canvas").transform;
                _instance.ScaleFactor = canvas.localScale * 100;
			}
			
			return _instance;
		}
	}

    public bool HaveClickRateUs
    {
        get
        {
            // Only a state of exactly 1 counts as clicked.
            int state = PayContentManager.Instance.HaveClickRateUs();
            return state == 1;
        }
    }

	/// <summary>
	/// Puts back the kept originals: every duplicate and the current character/decoration (unless
	/// it already is the original) are destroyed, and the references point again at the originals,
	/// the decoration at a fresh copy of its original. Nothing changes when no original was stored.
	/// </summary>
	public void ResetData()
	{

		if(OriginCharacter != null)
		{
			for(int i=0;i<Duplication.Count;i++)
			{
				if(Duplication[i] != null)
					Destroy(Duplication[i].gameObject);
			}
			Duplication.Clear();
			// The original is not destroyed here, because it becomes the current character again
			// on the next line.
			if(MainCharacter != null && MainCharacter != OriginCharacter)
			{
				Destroy(MainCharacter.gameObject);
			}
			MainCharacter = OriginCharacter;
		}

		if(OriginPartyDec != null)
		{
			if(PartyDecoration != null)
			{
				Destroy(PartyDecoration.gameObject);
			}
			// A scene decorates the kept room itself, so it gets a copy and the original stays as it
			// was.
			PartyDecoration = Instantiate(OriginPartyDec);
			PartyDecoration.name = "PartyDecoration";
		}
		if(PillowTexture != null)
		{
			Destroy(PillowTexture);
			PillowTexture = null;
		}
		OpenedScneneCount = 0;
		// Progress restarts at level 1 along with the scene count above.
		PayContentManager.Instance.SetLevelProgress(1);

	}

	public static void SaveData()
	{
		SaveMainCharacter();
		SavePartyDecoration();
    }

	private static void SaveMainCharacter()
	{
		if(Instance.MainCharacter != null)
		{
			Instance.MainCharacter.gameObject.SetActive(false);
			// Unparenting comes first because DontDestroyOnLoad only keeps root objects.
			// Deactivating keeps the object out of view in the scenes that follow.
			Instance.MainCharacter.SetParent(null);
			DontDestroyOnLoad(Instance.MainCharacter);
		}
	
	}

	private static void SavePartyDecoration()
	{
		if(Instance.PartyDecoration != null)
		{
			Instance.PartyDecoration.gameObject.SetActive(false);
			Instance.PartyDecoration.SetParent(null);
			DontDestroyOnLoad(Instance.PartyDecoration);
		}
	}

	/// <summary>
	/// Uses the current module. The overload below turns it into a folder name.
	/// </summary>
	public static string getModulePrefix()
	{
		return getModulePrefix( Instance.CurrentModuleType);
	}

	public static string getModulePrefix (ModuleType type)
	{
		switch(type)
		{
		case ModuleType.kMain:
			return "Main";
		case ModuleType.kMakeUp:
			return "MakeUp";
		case ModuleType.kDressUp:
			return "DressUp";
		case ModuleType.kPartyDecoration:
			return "PartyDecoration";
		case ModuleType.kPillowDesign:
			return "PillowDesign";
		// The sleep module maps to the "FacePaint" folder. kNone and any unlisted value give an
		// empty string.
		case ModuleType.kSleep:
			return "FacePaint";
		default:
			return string.Empty;
		}
	}


	public bool IsBigHeadWear = false;
	public bool IsDressWithHat = false;
	public static readonly string[] HEADWEARING_TOO_BIG = new string[]{"4", "8", "9", "10", "11", "12"};
	public static readonly string[] DRESS_WITH_HAT = new string[]{"1", "2", "3", "7", "8", "9"};

	/// <summary>
	/// The flag is set to whether the id is listed, so a miss clears a flag left by an earlier
	/// call.
	/// </summary>
	public void CheckIsBigHeadWear(string type)
	{
		for(int i = 0; i < HEADWEARING_TOO_BIG.Length; i++)
		{
			if(HEADWEARING_TOO_BIG[i].CompareTo(type) == 0)
			{
				IsBigHeadWear = true;
				return;
			}
		}
		IsBigHeadWear = false;
	}

	public void CheckIsDressWithHat(string type)
	{
		for(int i = 0; i < DRESS_WITH_HAT.Length; i++)
		{
			if(DRESS_WITH_HAT[i].CompareTo(type) == 0)
			{
				IsDressWithHat = true;
				return;
			}
		}
		IsDressWithHat = false;
	}

	/// <summary>
	/// Both flags must hold: id "8" in both checks hides the head wear, while "10" for the dress
	/// does not. This only ever hides it; showing it again is left to HandleHeadWear(true).
	/// </summary>
	public void CheckNeedHideHeadWear()
	{
		if(IsBigHeadWear && IsDressWithHat)
		{
			HandleHeadWear(false);
		}
	}

	public void HandleHeadWear(bool isShow)
	{
		// Throws KeyNotFoundException if InitCharParts has not filled the map, and
		// NullReferenceException if the head-wear path was not found.
		PartsTransform["headwear"].gameObject.SetActive(isShow);
	}

	/// <summary>
	/// Set once, on first access to Instance.
	/// </summary>
	public Vector3 ScaleFactor;

	public void InitCharParts()
	{
		InitCharParts(MainCharacter);
	}

	public void InitCharParts(Transform character)
	{
		try
		{
			// Clearing first means Add never meets a duplicate key. An exception such as a null
			// character is only logged, which leaves the map empty or partly filled.
			PartsTransform.Clear();
			PartsTransform.Add("_f", character.Find("root/body/face/hair2/hair2/frontHair"));
			PartsTransform.Add("_b", character.Find("root/body/face/hair3/hair3/hair3/rearHair"));
			PartsTransform.Add("earrings_l", character.Find("root/body/face/face/face/earringLeft"));
			PartsTransform.Add("earrings_r", character.Find("root/body/face/face/face/earringRight"));
			PartsTransform.Add("_head", character.Find("root/body/face/hair1/hair1/frontHead"));
			PartsTransform.Add("_head_h", character.Find("root/body/face/hair3/hair3/hair3/rearHead"));
			PartsTransform.Add("_arm_l", character.Find("root/body/arm_l/top_arm_l/top_arm_l/armLeft"));
			PartsTransform.Add("_arm_r", character.Find("root/body/arm_r/top_arm_r/top_arm_r/armRight"));
			PartsTransform.Add("_forearm_l", character.Find("root/body/arm_l/forearm_l/forearm_l/forearm_l/forearmLeft"));
			PartsTransform.Add("_forearm_r", character.Find("root/body/arm_r/forearm_r/forearm_r/forearm_r/forearmRight"));
			PartsTransform.Add("_body", character.Find("root/body/top_body/top_body/body"));
			PartsTransform.Add("_belt", character.Find("root/hip/bottom_hip_p/bottom_hip_p/belt"));
			PartsTransform.Add("_hip", character.Find("root/hip/bottom_hip/bottom_hip/hip"));
			PartsTransform.Add("_leg_l", character.Find("root/hip/leg_l/bottom_leg_l/bottom_leg_l/legLeft"));
			PartsTransform.Add("_leg_r", character.Find("root/hip/leg_r/bottom_leg_r/bottom_leg_r/legRight"));
			PartsTransform.Add("_calf_l", character.Find("root/hip/leg_l/foreleg_l/foreleg_l/foreleg_l/calfLeft"));
			PartsTransform.Add("_calf_r", character.Find("root/hip/leg_r/foreleg_r/foreleg_r/foreleg_r/calfRight"));
			PartsTransform.Add("shoes_l", character.Find("root/hip/leg_l/foreleg_l/foot_l/slipper_l/slipper_l/shoesLeft"));
			PartsTransform.Add("shoes_r", character.Find("root/hip/leg_r/foreleg_r/foot_r/slipper_r/slipper_r/shoesRight"));
			PartsTransform.Add("headwear", character.Find("root/body/face/headwear_11/headwear_11/headwear"));
			PartsTransform.Add("necklace", character.Find("root/body/body/necklace"));
		}catch(Exception e)
		{
			Logger.Error(e.Message);
		}

	}

}
