/*
 * Manages one full-screen loading mask, created from a Resources prefab and destroyed after an
 * optional delay.
 */
using UnityEngine;
using System.Collections;

public class LoadingMask : MonoBehaviour
{

	private static LoadingMask _instance;

	public static void Show ()
	{
		_instance = GameObject.Instantiate<LoadingMask> (Resources.Load<LoadingMask> ("LoadingMask"));
	}

	public static void Remove (float delay = 0f)
	{
		if (_instance) {
			_instance.StartCoroutine (_instance.Dispose (delay));
		}
	}

	IEnumerator Dispose (float delay)
	{
		yield return new WaitForSeconds (delay);

		GameObject.Destroy (gameObject);
		// The static is cleared only if no newer Show has replaced it, so a late dispose leaves
		// the newer mask tracked.
		if (_instance == this) {
			_instance = null;
		}
	}
}
