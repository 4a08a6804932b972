/*
 * Drives the pillow-fight scene's in-game UI through string-named events: scores and time, the
 * level banner, the 3-2-1-GO countdown, and the result, pause and back-to-map overlays. ShowUI
 * shows an instruction pop-up whose callback fires PreStart. PreStart slides the clock and score
 * panels in and then runs ShowLevel. The banner's fade-out starts the countdown, and GO fires the
 * view-side BeginCountDown event. _isPause is shared by Pause, ResumeGame and CountDown so that a
 * pause breaks the countdown chain.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PillowFightUIManager : NormalUIManager {
    /// <summary>
    /// Pausing becomes possible only once PreStart's score-panel tween has completed.
    /// </summary>
    public bool CanPause{ get{ return _showScoreBoard; } }
	public Text LeftTime;
	public Button Resume;
	public Transform CountDownTrans;
	public Transform Mask;
	public Text NPCScore;
	public Text PlayerScore;
	public Text Level;
	public Transform PopUp;
	public static PillowFightUIManager Instance;

	private Button _backToMap;
	private Button _confirm;
	private Button _cancel;
	private Button _close;
	private Transform _win;
	private Transform _lose;
	/// <summary>
	/// Counting starts here, so the display runs 3, 2, 1, then GO at 0.
	/// </summary>
	private const int COUNT_DOWN = 3;
	private Transform _clockPos;
	private Transform _scorePos;
	private int _leftTime;
	private bool _isPause;
	private bool _showScoreBoard;

	/// <summary>
	/// Does not call base.Awake; it sets _gameObject and _transform itself, which InitTrans needs
	/// because it searches under _transform.
	/// </summary>
	protected override void Awake () {
		_gameObject = gameObject;
		_transform = transform;
		Instance = this;
		InitTrans ();
		_isPause = false;
	}

	protected override void addListener()
	{
		EventManager.AddListener<int,int>("Events.UIEvents.SetScore",SetScore);
		EventManager.AddListener<int>("Events.UIEvents.SetTime",SetLeftTime);
		EventManager.AddListener("Events.UIEvents.ShowLevel",ShowLevel);
		EventManager.AddListener ("Events.UIEvents.BeginCountDown",BeginCountDown);
		EventManager.AddListener ("Events.UIEvents.Pause",Pause);
		EventManager.AddListener<bool>("Events.UIEvents.ShowPopUp",ShowPopUp);
		EventManager.AddListener ("Events.UIEvents.PreStart",PreStart);
		EventManager.AddListener<bool>("Events.UIEvents.HandleMask",HandleMask);
		EventManager.AddListener ("Events.UIEvents.ShowUI", ShowUI);
		onButtonClick (_confirm, Confirm);
		onButtonClick (_takePhotoBtn, takePhoto);
		onButtonClick (_cancel, Cancel);
		onButtonClick (_doneBtn, done);
		onButtonClick (_close, Close);
		onButtonClick (Resume, ResumeGame);
		onButtonClick (_backToMap, GoToMap);
	}

	protected override void removeListener()
	{
		EventManager.RemoveListener<int,int>("Events.UIEvents.SetScore",SetScore);
		EventManager.RemoveListener<int>("Events.UIEvents.SetTime",SetLeftTime);
		EventManager.RemoveListener("Events.UIEvents.ShowLevel",ShowLevel);
		EventManager.RemoveListener ("Events.UIEvents.BeginCountDown",BeginCountDown);
		EventManager.RemoveListener ("Events.UIEvents.Pause",Pause);
		EventManager.RemoveListener<bool>("Events.UIEvents.ShowPopUp",ShowPopUp);
		EventManager.RemoveListener ("Events.UIEvents.PreStart",PreStart);
		EventManager.RemoveListener<bool>("Events.UIEvents.HandleMask",HandleMask);
		EventManager.RemoveListener ("Events.UIEvents.ShowUI", ShowUI);
		removeButtonClick (_confirm, Confirm);
		removeButtonClick (_takePhotoBtn, takePhoto);
		removeButtonClick (_cancel, Cancel);
		removeButtonClick (_storeBtn, IAPPurchase);
		removeButtonClick (_doneBtn, done);
		removeButtonClick (_close, Close);
		removeButtonClick (Resume, ResumeGame);
		removeButtonClick (_backToMap, GoToMap);
	}

	protected override void ShowUI()
	{
		ConfirmPopUp.ShowConfirm ("You four are playing pillow fight.Get more scores and win the game!", ConfirmPopUp.ConfirmType.onlyText, 
			() => { EventManager.TriggerEvent("Events.UIEvents.PreStart"); });
	}

	/// <summary>
	/// After the base handling, reports level progress to PayContentManager with the value 6.
	/// </summary>
	protected override void done()
	{
		base.done();

		PayContentManager.Instance.SetLevelProgress (6);
	}

    /// <summary>
    /// Pauses the view before the photo pop-up opens, and resumes the game from its callback.
    /// </summary>
    protected override void takePhoto()
    {
		EventManager.TriggerEvent ("Events.ViewEvents.Pause");
        TakePhoto.Show(()=>ResumeGame());
    }

	private void InitTrans()
	{
		// The targets are sibling "Pos" objects next to the clock and score panels; PreStart
		// tweens the panels to them.
		_clockPos = LeftTime.transform.parent.parent.Find ("Pos");
		_scorePos = NPCScore.transform.parent.parent.Find ("Pos");
		_takePhotoBtn = _transform.Find ("AnchorTopLeft/TakePhoto").GetComponent<Button>();
		_doneBtn = _transform.Find ("AnchorTopRight/Done").GetComponent<Button>();
		_donePos = _doneBtn.transform.parent.Find ("DonePos");
		_backToMap = _transform.Find ("AnchorTopRight/Map").GetComponent<Button>();
		_mask = Mask.GetComponent<Image> ();
		_confirm = PopUp.Find ("Confirm").GetComponent<Button>();
		_cancel = PopUp.Find ("Cancel").GetComponent<Button>();
		_close = PopUp.Find ("Close").GetComponent<Button>();
		_close = PopUp.Find ("Close").GetComponent<Button>();
		_win = PopUp.Find ("Win");
		_lose = PopUp.Find ("Lose");
	}

	private void PreStart()
	{
		// Keeps a repeated PreStart from replaying the slide-in and level banner once the board is
		// shown.
		if (_showScoreBoard)
        {
            return;
        }

		LeftTime.transform.parent.DOLocalMove (_clockPos.localPosition, 0.5f);
		NPCScore.transform.parent.DOLocalMove (_scorePos.localPosition, 0.5f).OnComplete(()=>
		{
            // Set only when the score panel's tween completes, which is also what enables
            // CanPause.
            _showScoreBoard = true;
			ShowLevel();
		});
	}

	private void HandleMask(bool isShow)
	{
		// Fades the mask alpha between 0 and 0.7 over 0.2 s. When hiding, it is deactivated only
		// after the fade, so it stays visible while it fades.
		if (_mask != null) {
            
			float startAlpha;
			float endAlpha;

			if (isShow) {
				startAlpha = 0f;
				endAlpha = 0.7f;
				_mask.gameObject.SetActive (true);
			} else {
				startAlpha = 0.7f;
				endAlpha = 0f;
			}
				
			Color originColor = _mask.color;
			originColor.a = startAlpha;
			_mask.color = originColor;
			_mask.DOFade (endAlpha, 0.2f).OnComplete (()=>_mask.gameObject.SetActive (isShow));

		}
	}

    private void ShowLevel()
    {
        var levelText = new System.Text.StringBuilder();

        SoundManager.PlayOneShot("InGame/Ready", false);

        levelText.Append("level");

        // CurrentLevel is zero-based, so level 0 is shown as "level1".
        levelText.Append(PillowFightSceneManager.Instance.CurrentLevel + 1);

        // The Done button slides in only when CurrentLevel is 1, which is shown as "level2".
        if (PillowFightSceneManager.Instance.CurrentLevel == 1)
        {
            _doneBtn.transform.DOLocalMove(_donePos.localPosition, 0.5f).SetEase(Ease.OutBack);
        }

        Level.text = levelText.ToString();

        // Position and alpha are reset because the previous run left the banner moved up by 300
        // and fully faded.
        Level.transform.localPosition = Vector3.zero;

        var levelColor = Level.color;
        levelColor.a = 1f;
        Level.color = levelColor;
        Level.transform.parent.gameObject.SetActive(true);

        Level.transform.DOLocalMove(new Vector3(0f, 300f), 1f).SetDelay(0.5f);

        // The countdown starts only when this fade completes, 1.5 s after the banner appears.
        // Pause kills the tweens on Level, so pausing during the banner means this callback never
        // runs.
        Level.DOFade(0f, 1f).SetDelay(0.5f).OnComplete(() =>
        {
            Level.transform.parent.gameObject.SetActive(false);
            BeginCountDown();
        });

    }

	private void Confirm()
	{
		HidePopUp (()=>EventManager.TriggerEvent ("Events.ViewEvents.Replay"));
	}

	private void Cancel()
	{
		Close ();
	}

	private void IAPPurchase()
	{
		IAPManager.Show ();
	}

	private void Close()
	{
		LoadingManager.Loading (Scenes.Map);
	}

	private void BeginCountDown()
	{
		_leftTime = COUNT_DOWN;
		CountDown ();
	}

	private void CountDown()
    {
        // Stops the chain once the count has gone past GO or the game is paused. Pause also kills
        // the running tweens, so no pending callback comes back in here.
        if (_leftTime < 0 || _isPause)
        {
            return;
        }

        if (!CountDownTrans.gameObject.activeSelf) {
            CountDownTrans.gameObject.SetActive (true);
        }
        var display = CountDownTrans.GetComponentInChildren<Text> ();

		// At 0 it shows GO, scales it from 0 to 2 in 0.3 s, then hides it and tells the view the
		// countdown has finished.
		if (_leftTime == 0) {

            SoundManager.PlayOneShot("InGame/GO");
            
            display.text = "GO!";
            CountDownTrans.localScale = Vector3.zero;
			var color = display.color;
			color.a = 1f;
			display.color = color;
			CountDownTrans.DOScale(2f, 0.3f).OnComplete (() =>{ 
				CountDownTrans.gameObject.SetActive (false); 
				EventManager.TriggerEvent ("Events.ViewEvents.BeginCountDown");
			});
		} else {
            
			// Each digit plays the clip "InGame/" plus the number, for example InGame/3. It then
			// shrinks from scale 2 to 1 and fades out over 0.75 s before the count drops by one
			// and the method calls itself.
			var recordPath = new System.Text.StringBuilder ();
			recordPath.Append ("InGame/");
			display.text = _leftTime.ToString ();
			recordPath.Append (_leftTime);
			SoundManager.PlayOneShot (recordPath.ToString());

			Vector3 originScale = Vector3.one * 2f;
			CountDownTrans.localScale = originScale;
			var color = display.color;
			color.a = 1f;
			display.color = color;

			CountDownTrans.DOScale (Vector3.one, 0.75f);
			display.DOFade (0f, 0.75f).OnComplete (() => {

				_leftTime --;
				CountDown ();
			});
		}
	}

	/// <summary>
	/// Only one of the Win and Lose children is left active. The mask fades to 0.6, and the pop-up
	/// scales in after a 0.2 s delay.
	/// </summary>
	private void ShowPopUp(bool isWin)
	{
		Image img = Mask.GetComponent<Image> ();
		PopUp.gameObject.SetActive (true);
		PopUp.localScale = Vector3.zero;
		_win.gameObject.SetActive (isWin);
        if (isWin)
        {
            SoundManager.PlayOneShot("InGame/gamewin");
        }
		_lose.gameObject.SetActive (!isWin);
		var originColor = img.color;
		originColor.a = 0f;
		img.color = originColor;
		Mask.gameObject.SetActive (true);
		img.DOFade (0.6f, 0.25f);
		PopUp.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBack).SetDelay (0.2f);
	}

	/// <summary>
	/// Undoes ShowPopUp in reverse order: the pop-up shrinks, then the mask fades, and only after
	/// that are both deactivated and the action run.
	/// </summary>
	private void HidePopUp(System.Action action)
	{
		Image img = Mask.GetComponent<Image> ();
		PopUp.DOScale (Vector3.zero, 0.3f).SetEase (Ease.OutBack).SetDelay (0.2f).OnComplete (() =>
			img.DOFade (0f, 0.3f).OnComplete(()=>{
				PopUp.gameObject.SetActive (false);
				Mask.gameObject.SetActive (false);
                action?.Invoke();
			}));
	}

	/// <summary>
	/// Sets the mask straight to 0.6 alpha with no tween. _showScoreBoard is left alone, so
	/// CanPause stays true.
	/// </summary>
	private void Pause()
	{
		_isPause = true;
		CountDownTrans.DOKill ();
		CountDownTrans.GetComponentInChildren<Text> ().DOKill ();
		CountDownTrans.gameObject.SetActive (false);
		Level.DOKill ();
		Level.transform.parent.gameObject.SetActive (false);
		Image img = Mask.GetComponent<Image> ();
		Color originColor = img.color;
		originColor.a = 0.6f;
		img.color = originColor;
		Mask.gameObject.SetActive (true);
		Resume.gameObject.SetActive (true);
	}

	/// <summary>
	/// Clears _isPause, hides the overlay and tells the view to resume. Countdown tweens that Pause
	/// killed are not restarted here.
	/// </summary>
	private void ResumeGame()
	{
		_isPause = false;
		Mask.gameObject.SetActive (false);
		Resume.gameObject.SetActive (false);
		EventManager.TriggerEvent ("Events.ViewEvents.Resume");
	}

	private void GoToMap()
	{
		EventManager.TriggerEvent ("Events.ViewEvents.Pause");
		BackToMap.Show (()=>ResumeGame ());
	}

	private void SetScore(int npcScore, int playerScore)
	{
		NPCScore.text = npcScore.ToString ();
		PlayerScore.text = playerScore.ToString ();
	}

	private void SetLeftTime(int leftTime)
	{
		LeftTime.text = leftTime.ToString ();
	}
}
