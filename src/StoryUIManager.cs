/*
 * Plays a five-panel comic intro. Each ShowComic event starts a coroutine that slides the next
 * comic to its target and plays its narration clip. The coroutine then chains itself, waiting out
 * the previous clip's length between panels. The skip button scales in once two panels have shown,
 * and both skipping and the end of the sequence load the Map scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class StoryUIManager : UIManager 
{
	/// <summary>
	/// One clip per comic; Show reads indices 0 through 4, so the list needs at least COMIC_COUNT
	/// entries.
	/// </summary>
	public List<AudioClip> _story;

    private List<Transform> _comics = new List<Transform>();
    private List<Transform> _pos = new List<Transform>();
    private const int COMIC_COUNT = 5;

	private Button _skip;

	private int _step;

    protected override void Awake()
    {
        base.Awake();
        
        InitTrans();

		_skip = _transform.Find ("AnchorTopRight/Skip").GetComponent<Button>();
		_skip.transform.localScale = Vector3.zero;
    }

	protected override void addListener()
	{
		onButtonClick(_skip, Done);
		EventManager.AddListener("Events.UIEvents.ShowComic", ShowComic);
	}

	protected override void removeListener()
	{
		removeButtonClick(_skip, Done);
		EventManager.RemoveListener("Events.UIEvents.ShowComic", ShowComic);
	}

    private void InitTrans()
    {
        var recordPath = new System.Text.StringBuilder();
        // Finds Comic1 to Comic5 and Pos/Pos1 to Pos/Pos5, so list index 0 holds the first comic
        // and its target.
        for (int i = 1; i <= COMIC_COUNT; i++)
        {
            recordPath.Length = 0;
            recordPath.Append("Comic");
            recordPath.Append(i);
            _comics.Add(_transform.Find(recordPath.ToString()));
            recordPath.Length = 0;
            recordPath.Append("Pos/Pos");
            recordPath.Append(i);
            _pos.Add(_transform.Find(recordPath.ToString()));
        }
    }

    private void ShowComic()
    {
        StartCoroutine(Show());
    }

    private IEnumerator Show()
    {
		if (_step == 2) {
			_skip.transform.DOScale(1f, 0.5f).SetEase (Ease.OutBack);
		}
	        
		// After the fifth panel's callback, _step is 5. The coroutine waits for the last clip's
		// length and then loads the map.
		if (_step >= COMIC_COUNT) {
			yield return new WaitForSeconds (_story [COMIC_COUNT - 1].length);
			Done ();
	    }
	    else
	    {
			if (_step != 0) 
			{
				if (_story [_step - 1] != null) 
				{
					yield return new WaitForSeconds (_story [_step - 1].length);
				} 
				else 
				{
					yield return new WaitForSeconds (1f);
				}
			}
	        
			_comics [_step].DOLocalMove(_pos[_step].localPosition, 1f).OnComplete (() => {
				SoundManager.PlayOneShot (_story [_step]);
				_step++;
				if (_step == 2) {
					_skip.transform.DOScale(1f, 0.5f).SetEase (Ease.OutBack);
				}
				StartCoroutine (Show ());
			});
	    }
    }

	private void Done()
	{
        LoadingManager.Loading(Scenes.Map, ()=>{});
	}
}
