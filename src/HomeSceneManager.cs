/*
 * Plays the home-screen intro and keeps the characters idling. On ShowGirls it plays the title
 * clip, shows the particles and tweens four characters to their marker transforms, and each starts
 * a breathing animation when it arrives. When the last tween finishes, it starts a repeating
 * coroutine and fires ShowPlay for the UI.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class HomeSceneManager : ScenesManager
{
	private Transform _doraPos, _dora;
	private Transform _amyPos, _amy;
	private Transform _jasminePos, _jasmine;
	private Transform _nickiPos, _nicki;
	private Transform _particles;
	public AudioClip TitleClip;
	private int _currentIndex;
	private List<Transform> _NPCs = new List<Transform>();

	protected override void Awake ()
	{
		base.Awake ();
		_dora = _transform.Find ("Character/dora");
		_doraPos = _dora.parent.Find ("DoraPos");
		_amy = _dora.parent.Find ("amy");
		_amyPos = _dora.parent.Find ("AmyPos");
		_jasmine = _dora.parent.Find("jasmine");
		_jasminePos = _dora.parent.Find ("JasminePos");
		_nicki = _dora.parent.Find ("nicki");
		_nickiPos = _dora.parent.Find ("NickiPos");
		_particles = _transform.Find ("particle");
		// The idle order is dora, amy, nicki, jasmine, which is not the order in which the tweens
		// start.
		_NPCs.Add (_dora);
		_NPCs.Add (_amy);
		_NPCs.Add (_nicki);
		_NPCs.Add (_jasmine);
	}

	protected override void addListener ()
	{
		EventManager.AddListener ("Events.ViewEvents.ShowGirls", this.ShowGirls);
		EventManager.AddListener ("Events.SoundEvents.PlayTitleClip", this.PlayTitleClip);
	}

	protected override void removeListener ()
	{
		EventManager.RemoveListener ("Events.ViewEvents.ShowGirls", this.ShowGirls);
		EventManager.RemoveListener ("Events.SoundEvents.PlayTitleClip", this.PlayTitleClip);

	}

	private void ShowParticles ()
	{
		_particles.gameObject.SetActive (true);
	}

	private void PlayTitleClip ()
	{
		SoundManager.PlayOneShot (TitleClip, true);
	}

	private void ShowGirls ()
	{
		PlayTitleClip ();
		ShowParticles ();
		_dora.DOLocalMove (_doraPos.localPosition, 0.5f).OnComplete (() => {
			_dora.GetComponentInChildren<Animator> ().Play ("dora_home_breath");
		});
		_amy.DOLocalMove (_amyPos.localPosition, 0.5f).OnComplete (() => {
			_amy.GetComponentInChildren<Animator> ().Play ("amy_home_breath");
		});
		_jasmine.DOLocalMove (_jasminePos.localPosition, 0.5f).OnComplete (() => {
			_jasmine.GetComponentInChildren<Animator> ().Play ("jasmine_home_breath");
		});
		_nicki.DOLocalMove (_nickiPos.localPosition, 0.5f).OnComplete (() => {
			_nicki.GetComponentInChildren<Animator> ().Play ("nicki_home_breath");
			// Started only from nicki's tween callback, so the idle loop and the play button begin
			// once that move ends.
			StartCoroutine(ShowAnims());
			EventManager.TriggerEvent("Events.UIEvents.ShowPlay");
		});
	}

	IEnumerator ShowAnims(){
		// Random.Range with ints excludes the upper bound, so the wait is 3 or 4 whole seconds.
		yield return new WaitForSeconds (Random.Range (3, 5));
		StringBuilder sb = new StringBuilder ();
		Transform trans = _NPCs [_currentIndex];
		sb.Append (trans.name);
		sb.Append ("_home");
		// The clip name is the character's object name plus "_home", for example "amy_home".
		trans.GetComponentInChildren<Animator> ().Play (sb.ToString ());
		_currentIndex++;
		_currentIndex = _currentIndex >= _NPCs.Count ? 0 : _currentIndex;
		// Each run starts the next one, so the loop continues for as long as this component runs
		// coroutines.
		StartCoroutine (ShowAnims ());
	}

}
