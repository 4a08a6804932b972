/*
 * Runs the map screen's menu. Button 0 folds and unfolds the others with tweens; the rest toggle
 * sound, reset saved data, open the rating and store screens, or return home. Expanded positions
 * are computed once in InitTrans and reused whenever the menu opens. OnClick turns a touched map
 * node into a scene load, only for levels the player has reached, and waits out the selection
 * sound first. _isShowing guards the fold animation so a press during the tweens is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using System.Collections;

public class MapUIManager : UIManager
{
    /// <summary>
    /// Order matters: index 0 is the menu toggle, 1 sound, 2 reset, 3 rate, 4 store and 5 home, as
    /// wired in addListener. InitTrans also places a button at index 6 if the list has one.
    /// </summary>
    public List<Button> _buttons;
    /// <summary>
    /// True while the fold tweens run; _isShow records whether the menu is open.
    /// </summary>
    private bool _isShowing = false;
    private bool _isShow = false;
    private Dictionary<Button, Vector3> _originPos = new Dictionary<Button, Vector3>();

    protected override void Awake()
    {
        base.Awake();

        InitTrans();
        SetSoundImg();
    }

    protected override void addListener()
    {
        onButtonClick(_buttons[0], HandleBtns, "none");
        onButtonClick(_buttons[1], Sound);
        onButtonClick(_buttons[2], Reset);
        onButtonClick(_buttons[3], RateUs);
        onButtonClick(_buttons[4], Store);
        onButtonClick(_buttons[5], Home);
    }

    protected override void removeListener()
    {
        removeButtonClick(_buttons[0], HandleBtns);
        removeButtonClick(_buttons[1], Sound);
        removeButtonClick(_buttons[2], Reset);
        removeButtonClick(_buttons[3], RateUs);
        removeButtonClick(_buttons[4], Store);
        removeButtonClick(_buttons[5], Home);
    }

    private void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        string name = evt.pointerOnObject.name;
        int lp = PayContentManager.Instance.GetLevelProgress();
        int progress = GetLevelByName(name);
        // Unknown names map to level 0, which always passes this check; LoadScene then matches no
        // case and loads nothing.
        if (progress > lp)
        {
            return;
        }

        evt.pointerOnObject.GetComponent<Animator>().Play("Anim");

        StringBuilder sb = new StringBuilder();
        sb.Append("UI/Select/");
        sb.Append(name);
        string description = sb.ToString();
        // The float returned by PlayOneShot becomes the wait in seconds before the scene load.
        StartCoroutine(LoadScene(SoundManager.PlayOneShot(description), name));
    }

    private IEnumerator LoadScene(float delay, string name)
    {
        yield return new WaitForSeconds(delay);

        switch (name)
        {
            case "MakeUp":
                LoadingManager.Loading(Scenes.MakeUp);
                break;
            case "DressUp":
                LoadingManager.Loading(Scenes.DressUp);
                break;
            case "PartyDecoration":
                LoadingManager.Loading(Scenes.ParyDecoration);
                break;
            case "PillowDesign":
                LoadingManager.Loading(Scenes.PillowDesign);
                break;
            case "PillowFight":
                LoadingManager.Loading(Scenes.PillowFight);
                break;
            case "FacePaint":
                LoadingManager.Loading(Scenes.FacePaintFriends);
                break;
        }
    }

    private void InitTrans()
    {
        // localPos carries over between iterations, so x stays at button 0's value for indices 0
        // to 4 while y steps down 120 per index. With button 0 at y = 0, button 4 sits at y =
        // -480, button 5 at (180, 0) and button 6 at (60, -600).
        Vector3 localPos = _buttons[0]
            .transform.localPosition;
        for (int i = 0; i < _buttons.Count; i++)
        {
            if (i == 5)
            {
                localPos.x =
                 180f;
                localPos.y =
                     _buttons[0].transform.localPosition.y;
            }
            else if (i == 6)
            {
                localPos.x = 60f;
                localPos.y = _buttons[0].transform.localPosition.y
                    - (i - 1) * 120;
            }
            else
            {
                localPos.y = _buttons[0].transform.localPosition.y - i * 120;
            }

            // Vector3 is a struct, so each entry stores its own copy of localPos.
            _originPos.Add(_buttons[i], localPos);
        }
    }

    private void Home()
    {
        LoadingManager.Loading(Scenes.Home);
    }

    private void HandleBtns()
    {
        if (_isShowing)
        {
            return;
        }
        _isShow = !_isShow;

        if (_isShow)
        {
            SoundManager.PlayOneShot("UI/menu_open");
        }
        else
        {
            SoundManager.PlayOneShot("UI/menu_close");
        }

        if (_isShow)
        {
            // Only indices 1 to Count-2 are activated here and deactivated on close; the last
            // button's active state is left as it is.
            for (int i = 1; i < _buttons.Count - 1; i++)
            {
                _buttons[i].gameObject.SetActive(_isShow);
            }
        }

        _isShowing = true;
        int count = 0;
        // Buttons 1 to Count-1 tween, so Count-1 completions mean every tween has finished.
        for (int i = 1; i < _buttons.Count; i++)
        {
            if (i == _buttons.Count - 1)
            {
                // On close the last button moves to button 1's position as read now, which is its
                // open spot, rather than to button 0.
                _buttons[i].transform.DOLocalMove(_isShow ? _originPos[_buttons[i]] :
                  _buttons[1].transform.localPosition, 0.3f).OnComplete(delegate
                  {
                      count++;
                      // Every callback shares count, so only the final completion clears
                      // _isShowing and, when closing, hides the buttons after they have folded in.
                      if (count == _buttons.Count - 1)
                      {
                          _isShowing = false;

                          if (!_isShow)
                          {
                              for (int j = 1; j < _buttons.Count - 1; j++)
                              {
                                  _buttons[j].gameObject.SetActive(_isShow);
                              }
                          }
                      }
                  });
            }
            else
            {
                _buttons[i].transform.DOLocalMove(_isShow ? _originPos[_buttons[i]] :
                    _buttons[0].transform.localPosition, 0.3f).OnComplete(delegate
                    {
                        count++;
                        if (count == _buttons.Count - 1)
                        {
                            _isShowing = false;

                            if (!_isShow)
                            {
                                for (int j = 1; j < _buttons.Count - 1; j++)
                                {
                                    _buttons[j].gameObject.SetActive(_isShow);
                                }
                            }
                        }
                    });
            }
        }
    }

    private void Reset()
    {
        // Data is reset and Home is loaded only from the confirm callback.
        ConfirmPopUp.ShowConfirm("Are you sure you want to reset this game?",
  ConfirmPopUp.ConfirmType.confirmandcancel, delegate
  {
      DataManager.Instance.ResetData();
      LoadingManager.Loading(Scenes.Home);
  });
    }

    private void RateUs()
    {
        RateUsManager.Show();
    }

    private void Store()
    {
        IAPManager.Show();
    }

    private void Sound()
    {
        SoundManager.Instance.IsMute = !SoundManager.Instance.IsMute;
        SetSoundImg();
    }

    private void SetSoundImg()
    {
        if (SoundManager.Instance.IsMute)
        {
            // The Off and On children hold the sprites to copy; when muted, the Off sprite is
            // shown.
            _buttons[1].GetComponent<Image>().sprite = _buttons[1].transform.Find("Off")
                .GetComponent<Image>().sprite;
        }
        else
        {
            _buttons[1].GetComponent<Image>().sprite = _buttons[1].transform.Find("On")
                .GetComponent<Image>().sprite;
        }
    }

    /// <summary>
    /// Levels 1 to 6 match the node names that LoadScene handles; any other name gives 0.
    /// </summary>
    private int GetLevelByName(string name)
    {
        switch (name)
        {
            case "MakeUp":
                return 1;
            case "DressUp":
                return 2;
            case "PartyDecoration":
                return 3;
            case "PillowDesign":
                return 4;
            case "PillowFight":
                return 5;
            case "FacePaint":
                return 6;
            default:
                return 0;
        }
    }
}
