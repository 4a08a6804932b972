/*
 * Adapts the shared selection UI to the party decoration scene. Choosing a first-level type
 * switches to the second panel, slides the done button aside and raises view events. A separate
 * Move2ndPanel event records in _needMove where the second panel should go. That move is applied
 * once the panel switch finishes, and undone before returning to the first panel. Done raises a
 * save event.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Altanor;

public class PartyDecorateUIManager : NormalUIManager
{
    public static PartyDecorateUIManager Instance;

    public Transform BackBtnTablePos;
    public Transform BackBtnUpstairPos;
    /// <summary>
    /// Back button's local position taken in Awake, put back whenever the second panel returns to
    /// ShowPos.
    /// </summary>
    private Vector3 _originPos;

    public Transform TablePos;
    public Transform ShowPos;

    /// <summary>
    /// 0 means no pending move, 1 means move toward TablePos, and 2 means move to ShowPos.
    /// </summary>
    private int _needMove;

	protected override void Awake()
	{
        base.Awake();
        Instance = this;
        _iconOrder = PartyDecorateSceneManager.PARTY_DEC_ORDER;
        _originPos = _backTo1stPanelBtn.transform.localPosition;
	}

    protected override void addListener()
    {
        base.addListener();
        EventManager.AddListener<bool>("Events.UIEvents.Move2ndPanel", NeedMove2ndPanel);
        EventManager.AddListener("Events.UIEvents.HideUI", HideUI);
    }

    protected override void removeListener()
    {
        base.removeListener();
        EventManager.RemoveListener<bool>("Events.UIEvents.Move2ndPanel", NeedMove2ndPanel);
        EventManager.RemoveListener("Events.UIEvents.HideUI", HideUI);
    }

    protected override void takePhoto()
    {
        TakePhoto.Show(() =>
        {
            // Runs as the TakePhoto callback and changes only the z of ScenesView, leaving x and y
            // as they were.
            var ScenesView = GameObject.FindGameObjectWithTag("ScenesView");
            var temp = ScenesView.transform.localPosition;
            temp.z = 1f;
            ScenesView.transform.localPosition = temp;
        });
    }

    //第一个panel里面的选项
    protected override void firstSelectClick(string name)
    {
        switchAnim(_1stSelectPanel, _2ndSelectPanel, () =>
        {
            PreMove2ndPanel();
        });
        // Slides the done button to x 60 while the second panel is shown; backToFirstSelect moves
        // it back to _donePos.
        _doneBtn.transform.DOLocalMoveX(60f, 0.5f);
        EventManager.TriggerEvent<string>("Events.ViewEvents.ChooseFirstType", name);
        generateSelectPanel(SelectType.SecondPanel, ModuleType.kPartyDecoration, name);
    }

    protected override void generateSelectPanel(SelectType sType, ModuleType mType, string typeName)
    {
        base.generateSelectPanel(sType, mType, typeName);
        if (sType == SelectType.SecondPanel)
        {
            _templateBtn2.GetComponent<UIButton>().SetCallBack((string objName) =>
            {
                EventManager.TriggerEvent("Events.ViewEvents.ResetPartyDecoration");
            });
        }
    }

    //返回第一个panel
    protected override void backToFirstSelect()
    {
        // If the panel was shifted, the base return waits until the slide back to ShowPos
        // completes. The flag is then cleared so the next panel starts unshifted.
        if (_needMove != 0)
        {
            Move2ndPanel(0, () =>
            {
                base.backToFirstSelect();
            });
            _needMove = 0;
        }
        else
        {
            base.backToFirstSelect();
        }
        _doneBtn.transform.DOLocalMove(_donePos.localPosition, 0.5f);
        EventManager.TriggerEvent<bool>("Events.ViewEvents.ZoomOutViewZone", false);
    }

    private void PreMove2ndPanel()
    {
        // Called after the switch animation, so for example a stored 1 slides the new panel to
        // TablePos, while 0 leaves it in place.
        if (_needMove > 0)
        {
            Move2ndPanel(_needMove);
        }
    }

    private void NeedMove2ndPanel(bool isMoveToRight)
    {
        _needMove = isMoveToRight ? 1 : 2;
    }

    private void HideUI()
    {
        _takePhotoBtn.transform.gameObject.SetActive(false);
        _1stSelectPanel.parent.gameObject.SetActive(false);
        _storeBtn.gameObject.SetActive(false);
        _mapBtn.gameObject.SetActive(false);
        // The done button takes the spot of the now hidden map button.
        _doneBtn.transform.localPosition = _mapBtn.transform.localPosition;
    }

    private void Move2ndPanel(int moveWay)
    {
        Move2ndPanel(moveWay, null);
    }

    private void Move2ndPanel(int moveWay, Action action)
    {
        // Every value other than 1, including 0 and 2, goes to ShowPos, and action is invoked only
        // on that branch.
        if (moveWay == 1)
        {
            _2ndSelectPanel.DOMove(TablePos.position, 0.3f).OnComplete(() => {
                _backTo1stPanelBtn.transform.localPosition = BackBtnTablePos.localPosition;
            });
        }
        else
        {
            _2ndSelectPanel.DOMove(ShowPos.position, 0.3f).OnComplete(() => {
                _backTo1stPanelBtn.transform.localPosition = _originPos;
                if (action != null)
                {
                    action();
                }
            });
        }
    }

    protected override void done()
    {
        EventManager.TriggerEvent("Events.ViewEvents.SaveDecoration");
    }
}
