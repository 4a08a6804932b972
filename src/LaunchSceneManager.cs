/*
 * Runs the launch screen. It sets the in-app purchase product IDs for the platform in Awake: iOS
 * values by default, replaced on Android by the Google Play or Amazon values chosen from the
 * store's platform code. The network-check callback starts launch, which waits before entering the
 * module and loading Home without the loading UI.
 */
using UnityEngine;
using System.Collections;

public class LaunchSceneManager : MonoBehaviour {

	[Header("ios iap id")]
	public string ios_full_version = string.Empty;
	public string ios_all_content = string.Empty;
	[Header("google play iap id")]
	public string gp_full_version = string.Empty;
	public string gp_all_content = string.Empty;
	[Header("amazon iap id")]
	public string amazon_full_version = string.Empty;
	public string amazon_all_content = string.Empty;

	void Awake () {
		// Nothing moves past this screen until PluginManager calls back from its network check.
		PluginManager.Instance.AddNetworkCheckCallBack (delegate(string obj) {
			StartCoroutine (launch ());
		});

		PayContentManager.full_version = ios_full_version;
		PayContentManager.all_content = ios_all_content;

		if (Application.platform == RuntimePlatform.Android) {
			int platformCode = AndroidHelper.getIapManagerAndroidObject ().GetStatic<int> ("platformCode");
			if (platformCode == 32) { // google play
				PayContentManager.full_version = gp_full_version;
				PayContentManager.all_content = gp_all_content;
			} else { // amazon
				PayContentManager.full_version = amazon_full_version;
				PayContentManager.all_content = amazon_all_content;
			}
		}
	}

	IEnumerator launch(){

		if(!PayContentManager.Instance.GetUnlockAllContent()){
			// An extra second is added when not all content is unlocked, for 6 seconds in total
			// instead of 5.
			yield return new WaitForSeconds (1);
		}

		yield return new WaitForSeconds(5);
		// The second argument is true unless ads were removed by a purchase.
		ModuleManager.Instance.EnterModule ("dailycare1.0_studio", !PluginManager.Instance.IsAdRemovedByIAP);
		LoadingManager.LoadingWithNoLoadingUI(Scenes.Home);
	}
}
