/*
 * Runs the home screen's UI. BeginShow moves the title and bottom image into place. When the title
 * arrives, the ShowGirls event fires and escape handling is turned on. ShowPlay then fades in the
 * buttons, and the play button starts pulsing and is enabled only after its fade. Buttons handle
 * mute, rating, store and an external policy page, and Play leads to the Story scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class HomeUIManager : UIManager
{
	private Transform _bottomPos, _topPos;
	private Transform _logo, _bottomImg;
	private Button _play, _sound, _rateUs, _store, _private;
	private bool _loadingComplete;
	private ParticleSystem _playPS;

	protected override void Awake ()
	{
		base.Awake ();
		_bottomPos = _transform.Find ("AnchorBottom/Pos");
		_topPos = _transform.Find ("AnchorTop/Pos");
		_logo = _topPos.parent.Find ("Title");
		_bottomImg = _bottomPos.parent.Find ("BottomImg");
		_play = _transform.Find ("AnchorCenter/Play").GetComponent<Button> ();
		_sound = _transform.Find ("AnchorTopRight/Sound").GetComponent<Button> ();
		_rateUs = _transform.Find ("AnchorBottomLeft/RateUs").GetComponent<Button> ();
		_store = _transform.Find ("AnchorBottomLeft/Store").GetComponent<Button> ();
		_private = _transform.Find ("AnchorTopLeft/PrivatePolicy").GetComponent<Button> ();
		_playPS = _play.transform.GetComponentInChildren<ParticleSystem> ();
		// Called in Awake so that the mute icon matches the saved state before any click.
		SetSoundImg ();
	}

	protected override void addListener ()
	{
		base.addListener ();
		EventManager.AddListener ("Events.UIEvents.BeginShow", this.ShowBeginAnim);
		EventManager.AddListener ("Events.UIEvents.ShowPlay", this.ShowPlay);
		// The play button gets a click sound path, and the other buttons pass an empty string.
		onButtonClick (_play, this.Play, "UI/button_play");
		onButtonClick (_sound, this.Sound, string.Empty);
		onButtonClick (_rateUs, this.RateUs, string.Empty);
		onButtonClick (_store, this.Store, string.Empty);
		onButtonClick (_private, this.Private, string.Empty);
		onButtonClick(_logo.GetComponent<Button>(),this.PlayTitleClip,string.Empty);
	}

	protected override void removeListener ()
	{
		base.removeListener ();
		EventManager.RemoveListener ("Events.UIEvents.BeginShow", this.ShowBeginAnim);
		EventManager.RemoveListener ("Events.UIEvents.ShowPlay", this.ShowPlay);
		removeButtonClick (_play, this.Play);
		removeButtonClick (_sound, this.Sound);
		removeButtonClick (_rateUs, this.RateUs);
		removeButtonClick (_store, this.Store);
		removeButtonClick (_private, this.Private);
		removeButtonClick(_logo.GetComponent<Button>(),this.PlayTitleClip);
	}

	private void ShowBeginAnim ()
	{
		_bottomImg.DOLocalMove (_bottomPos.localPosition, 0.5f);
		_logo.DOLocalMove (_topPos.localPosition, 0.5f).OnComplete (() => {
			EventManager.TriggerEvent ("Events.ViewEvents.ShowGirls");
			// Set only after the intro finishes, so Update ignores escape during the opening
			// animation.
			_loadingComplete = true;
		});
	}

	private void ShowPlay ()
	{
		_play.GetComponent<Image> ().DOFade (1, 1).OnComplete (()=>{
			_play.transform.DOScale (1.3f, 1).SetLoops (-1, LoopType.Yoyo);
			_play.enabled = true;
		});
		_sound.GetComponent<Image> ().DOFade (1, 1);
		_rateUs.GetComponent<Image> ().DOFade (1, 1);
		_store.GetComponent<Image> ().DOFade (1, 1);
		_private.GetComponent<Image> ().DOFade (1, 1);
	}

	private void Play ()
	{
		// While the particle effect is playing, further taps are ignored, so repeated taps do not
		// start a second scene load.
		if (_playPS.isPlaying) {
			return;
		}
		_playPS.Play ();
		StartCoroutine (LoadStory ());
	}

	/// <summary>
	/// Load Game Scene
	/// </summary>
	private IEnumerator LoadStory ()
	{
		// Waits 0.6 seconds so the particle burst is seen before the scene changes.
		yield return new WaitForSeconds (0.6f);
		LoadingManager.Loading (Scenes.Story);
	}

	/// <summary>
	/// Mute check
	/// </summary>
	private void Sound ()
	{
		SoundManager.Instance.IsMute = !SoundManager.Instance.IsMute;
		SetSoundImg ();
	}

	private void SetSoundImg ()
	{
		if (SoundManager.Instance.IsMute) {
			// The button's sprite is copied from its hidden "Off" or "On" child image.
			_sound.transform.GetComponent<Image> ().sprite = _sound.transform.Find ("Off").GetComponent<Image> ().sprite;
		} else {
			_sound.transform.GetComponent<Image> ().sprite = _sound.transform.Find ("On").GetComponent<Image> ().sprite;
		}
	}

	private void RateUs ()
	{
		RateUsManager.Show ();
	}

	private void Store ()
	{
		IAPManager.Show ();
	}

	private void Private ()
	{
		Application.OpenURL ("http://www.studio.example/privacy/");
	}

	private void PlayTitleClip(){
		EventManager.TriggerEvent ("Events.SoundEvents.PlayTitleClip");
	}

	void Update(){
		if(_loadingComplete && Input.GetKeyDown(KeyCode.Escape)){
			// Checking Opened stops repeated escape presses from stacking confirm dialogs.
			// Quitting happens only on confirm.
			if(!ConfirmPopUp.Opened){
				ConfirmPopUp.ShowConfirm("Are you sure you want to quit this game?",ConfirmPopUp.ConfirmType.confirmandcancel,()=>{
					PluginManager.Instance.QuitGame();
				},null);
			}
		}
	}
}
