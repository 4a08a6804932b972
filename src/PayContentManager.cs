/*
 * Stores level progress, a rate-us flag and purchase unlocks in PlayerPrefs, reached through a
 * lazily created singleton. Setting progress also records a one-shot level in UnlockLevel and
 * updates flags on DataManager. Owning the full version also counts as owning all content, and
 * either one unlocks every icon. Otherwise an icon stays unlocked for 24 hours after UnlockIcon
 * stores its minute timestamp.
 */
using UnityEngine;
using System;

public class PayContentManager
{

	private static PayContentManager _instance;
	public static string full_version = "all";
	public static string all_content = "content";
	public static int currentLv = 1;
	public const int MAX_LEVEL = 6;

	public static PayContentManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PayContentManager ();
			}
			return _instance;
		}
	}
	#region Level Complete
	const string RATE_US = "rate_us";
	const string GAME_NAME = "GNIPJP";
	string LEVEL_PROGRESS
	{
		get
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append (GAME_NAME);
			stringBuilder.Append ("LevelProgress");
			return stringBuilder.ToString();
		}
	}

	static int _unlockLevel = 1;
	/// <summary>
	/// One-shot read: returns the last level saved by SetLevelProgress, or 1 if it is above
	/// MAX_LEVEL, then resets the stored value to 1, so a second read gives 1.
	/// </summary>
	public static int UnlockLevel {
		get {
			int tmp = _unlockLevel;
			tmp = tmp > MAX_LEVEL ? 1 : tmp;
			_unlockLevel = 1;
			return tmp;
		}
	}

	public int GetLevelProgress ()
	{
		int value = PlayerPrefs.GetInt (LEVEL_PROGRESS, 1);
		// Progress below 7 counts as still being in the first round of levels.
		DataManager.Instance.IsFirstRound = value < 7;
		return value;
	}

	public void SetLevelProgress (int value)
	{
		int currentProgress = GetLevelProgress ();
		// Progress only goes up, except that 1 is always written so progress can go back to the
		// start.
		if (currentProgress < value || value == 1) {
			if (value == 7) {
				DataManager.Instance.NeedShowRateUs = true;
			}
			_unlockLevel = value;
			PlayerPrefs.SetInt (LEVEL_PROGRESS, value);
			PlayerPrefs.Save ();
		}
	}

	public void ResetLevelProgress ()
	{
		PlayerPrefs.SetInt (LEVEL_PROGRESS, 1);
		PlayerPrefs.Save ();
		currentLv = 1;
	}

	public int HaveClickRateUs ()
	{
		return PlayerPrefs.GetInt (RATE_US, 0);
	}

	public void SetClickRateUs ()
	{
		PlayerPrefs.SetInt (RATE_US, 1);
	}

	#endregion

	#region In-App

	public bool GetUnlockFullVersion ()
	{
		if (PlayerPrefs.GetInt (PayContentManager.full_version, 0) == 1) {
			return true;
		}
		return false;
	}

	public void SaveUnlockFullVersion ()
	{
		PlayerPrefs.SetInt (PayContentManager.full_version, 1);
		PlayerPrefs.Save ();
	}

	public bool GetUnlockAllContent ()
	{
		if (PlayerPrefs.GetInt (PayContentManager.full_version, 0) == 1) {
			return true;
		} else if (PlayerPrefs.GetInt (PayContentManager.all_content, 0) == 1) {
			return true;
		} 
		return false;
	}

	public void SaveUnlockAllContent ()
	{
		PlayerPrefs.SetInt (PayContentManager.all_content, 1);
		PlayerPrefs.Save ();
	}

	public bool CheckIconIsLock (string icon)
	{
		if (PlayerPrefs.GetInt (PayContentManager.full_version, 0) == 1) {
			return false;
		} else if (PlayerPrefs.GetInt (PayContentManager.all_content, 0) == 1) {
			return false;
		} 

		if (!String.IsNullOrEmpty (icon)) {
			// Ticks are 100 ns, so scaling by 1e-7 and then dividing by 60 gives whole minutes.
			int currentTime = (int)(DateTime.Now.Ticks * 1e-7f / 60f);
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append (GAME_NAME);
			stringBuilder.Append (icon);
			// A missing key defaults to two days ago, so an icon that was never unlocked is
			// locked.
			int buyTime = PlayerPrefs.GetInt (stringBuilder.ToString(), currentTime - 60 * 24 * 2);
			// An unlock lasts 1440 minutes: an icon unlocked at minute 1000 stays open until
			// minute 2439.
			if (currentTime - buyTime < 60 * 24) {
				return false;
			}
		}
		return true;
	}

	public void UnlockIcon (string icon)
	{
		if (!String.IsNullOrEmpty (icon)) {
			int currentTime = (int)(DateTime.Now.Ticks * 1e-7f / 60f);
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder ();
			stringBuilder.Append (GAME_NAME);
			stringBuilder.Append (icon);
			PlayerPrefs.SetInt (stringBuilder.ToString (), currentTime);
			PlayerPrefs.Save ();
		}
	}

	#endregion
}
