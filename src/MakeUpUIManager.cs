/*
 * Drives the make-up screen's UI on top of NormalUIManager. A first-level pick builds the second
 * panel and caches the on-screen tool for that make-up type. A second-level pick, or the
 * SetMakeUpToolSprite event, shows that tool, sets its sprite and slides it in, and going back to
 * the first level slides it out again. A type's _tools entry must be cached before
 * SetMakeUpToolSprite runs for it, so a first-level pick has to come before any tool is shown.
 * Done saves the character through an event, and the photo flow passes callbacks that move the
 * character to a Pos2 marker and back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine.UI;

public class MakeUpUIManager : NormalUIManager
{
    public static MakeUpUIManager Instance;

    /// <summary>
    /// The tool now on screen; null means none is shown, which SetMakeUpToolSprite uses to decide
    /// whether to start the pulse and slide the tool in.
    /// </summary>
    private Transform _currentTool;

    /// <summary>
    /// Tool transforms cached per make-up type, filled lazily by MakeUpFirstSelect so each type is
    /// looked up by path only once.
    /// </summary>
    private Dictionary<MakeUpSceneManager.MakeUpType, Transform> _tools =
        new Dictionary<MakeUpSceneManager.MakeUpType, Transform>();

    private Transform _hideToolPos;

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
        _iconOrder = MakeUpSceneManager.MAKE_UP_ORDER;
        _hideToolPos = _transform.Find("AnchorRight/tool/hidePos");
    }

    protected override void addListener()
    {
        base.addListener();

        EventManager.AddListener("Events.UIEvents.SetMakeUpToolSprite", SetMakeUpToolSprite);
    }

    protected override void removeListener()
    {
        base.removeListener();

        EventManager.RemoveListener("Events.UIEvents.SetMakeUpToolSprite", SetMakeUpToolSprite);
    }

    protected override void firstSelectClick(string name)
    {
        base.firstSelectClick(name);

        MakeUpFirstSelect(name);
    }

    private void MakeUpFirstSelect(string name)
    {
        generateSelectPanel(SelectType.SecondPanel, ModuleType.kMakeUp, name);

        if (MakeUpSceneManager.CheckHaveTool())
        {
            // The path is AnchorRight/tool/, then the type string, then tool, so a type string X
            // gives AnchorRight/tool/Xtool. The key check stops repeat picks from adding the same
            // key twice, which Dictionary.Add would reject with an exception.
            if (_tools.ContainsKey(MakeUpSceneManager.CurrentType) == false)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("AnchorRight/tool/");
                sb.Append(MakeUpSceneManager.CurrentTypeString);
                sb.Append("tool");
                _tools.Add(MakeUpSceneManager.CurrentType,
                    _transform.Find(sb.ToString()));
            }
        }
    }

    protected override void generateSelectPanel(SelectType sType, ModuleType mType, string typeName)
    {
        base.generateSelectPanel(sType, mType, typeName);

        if (sType == SelectType.SecondPanel)
        {
            // cb stays null for any type not listed below, so those types get a null callback on
            // the button.
            System.Action<string> cb = null;

            switch (MakeUpSceneManager.CurrentType)
            {
                case MakeUpSceneManager.MakeUpType.eyeshadow:
                case MakeUpSceneManager.MakeUpType.eyeliners:
                case MakeUpSceneManager.MakeUpType.eyelash:
                case MakeUpSceneManager.MakeUpType.blusher:
                case MakeUpSceneManager.MakeUpType.lips:
                    cb = delegate(string arg)
                    {
                        EventManager.TriggerEvent("Events.ViewEvents.ResetRenderTexturePainter");
                    };
                    break;
                case MakeUpSceneManager.MakeUpType.brow:
                    cb = delegate(string arg)
                    {
                        // _tools is read when the button is pressed, so the brow tool must already
                        // have been cached by MakeUpFirstSelect by then.
                        _tools[MakeUpSceneManager.MakeUpType.brow].GetComponent<MakeupTool>().DrawDefaultBrow();
                    };
                    break;
                case MakeUpSceneManager.MakeUpType.hair:
                case MakeUpSceneManager.MakeUpType.headwear:
                case MakeUpSceneManager.MakeUpType.earrings:
                case MakeUpSceneManager.MakeUpType.necklace:
                    cb = delegate(string arg) { EventManager.TriggerEvent("Events.ViewEvents.ResetCharacterMakeUp"); };
                    break;
            }

            // Replaces whatever callback an earlier second-panel build left on _templateBtn2.
            _templateBtn2.GetComponent<UIButton>().SetCallBack(cb);
        }
    }

    protected override void secondSelectClick(string name)
    {
        base.secondSelectClick(name);

        MakeUpSecondSelect(name);
    }

    protected override void backToFirstSelect()
    {
        base.backToFirstSelect();
        // Hides the tool by sliding it back to the hide position; only after the slide finishes is
        // its pulse stopped and _currentTool cleared, so the next selection slides in again.
        if (MakeUpSceneManager.CheckHaveTool())
        {
            Utils.MoveAnim(_currentTool, Vector3.zero, _hideToolPos.localPosition, delegate
            {
                _currentTool.DOKill();
                _currentTool.gameObject.SetActive(false);
                _currentTool = null;
            });
        }
    }

    protected override void done()
    {
        EventManager.TriggerEvent("Events.ViewEvents.SaveMainCharacter");
    }

    protected override void takePhoto()
    {
        TakePhoto.Show(delegate
        {
            Transform character = MakeUpSceneManager.Instance.CurrentCharacter;
            // Uses the world position of Pos2, found under the character's grandparent; the second
            // callback puts the character back at its local origin.
            character.position = character.parent.parent.Find("Pos2").position;
        }, delegate
        {
            Transform character = MakeUpSceneManager.Instance.CurrentCharacter;
            character.localPosition = Vector3.zero;
        }, true);
    }

    private void MakeUpSecondSelect(string name)
    {
        // Lips never get a tool sprite from a second-level pick.
        if (MakeUpSceneManager.CheckHaveTool())
            if (MakeUpSceneManager.CurrentType != MakeUpSceneManager.MakeUpType.lips)
            {
                SetMakeUpToolSprite();
            }
    }

    private void SetMakeUpToolSprite()
    {
        // Read before _currentTool is replaced, so it records whether a tool was already showing
        // before this call.
        bool isFirstSec = _currentTool == null;
        // Throws if the current type was never cached by MakeUpFirstSelect.
        _currentTool = _tools[MakeUpSceneManager.CurrentType];
        _currentTool.gameObject.SetActive(true);
        // Scale is reset before starting the endless 1.0 to 1.2 yoyo pulse so the pulse always
        // starts from normal size; a tool already shown keeps its pulse.
        if (isFirstSec)
        {
            _currentTool.localScale = Vector3.one;
            _currentTool.DOScale(1.2f, 0.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        Image image = _currentTool.Find("toolImg").GetComponent<Image>();
        image.sprite = MakeUpSceneManager.GetToolSprite();
        // Resizes the image to the new sprite's own pixel size, since tool sprites can differ.
        image.SetNativeSize();
        if (isFirstSec)
        {
            Utils.MoveAnim(_currentTool, _hideToolPos.localPosition, Vector3.zero);
        }
    }
}
