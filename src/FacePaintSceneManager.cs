/*
 * Runs a face-painting scene with three sleeping characters. Clicking the rope toggles the main
 * light, clicking the lamp cycles a light animation, and clicking a character while the light is
 * off zooms the content onto that face and passes its paint canvases to the UI through events. A
 * step counter guides the player through rope, lamp and faces with pulsing hand gestures, which
 * are hidden once a face is zoomed. ChooseFirstType and ChooseSecondType receive menu choices; the
 * second loads sprites from streaming assets, and for pens it also broadcasts a colour. Other code
 * reads the loaded textures through static accessors that depend on Instance being set in Awake.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class FacePaintSceneManager : NormalSceneManager {

    #region Const varible define
    /// <summary>
    /// Upper bound for _lightIndex: 0 hides the lamp, and 1 to 6 play the animation states
    /// "guangxiao_1" to "guangxiao_6".
    /// </summary>
    private const int LIGHT_COUNTS = 6;//补光开启的状态
    /// <summary>
    /// Number of GesturePos/PosN children collected in InitTrans; HandleGesture indexes them by
    /// step, up to index 4 at step 2.
    /// </summary>
    private const int GESTURE_POS = 5;
    /// <summary>
    /// Indexed by (int)FacePaintType - 1, so kPaintType maps to "facepaint" and kPen to "pen";
    /// these strings are also the streaming-asset subfolder names.
    /// </summary>
    public static readonly string[] FACE_PAINT_ORDER = new string[] { "facepaint", "pen" };
    #endregion

    /// <summary>
    /// Assigned in Awake; the static accessors below dereference it.
    /// </summary>
    public static FacePaintSceneManager Instance;
    private Transform _content;
    public Transform Character;
    public Transform Lights;
    public Transform LightPos;
    public Transform LightHidePos;
    public Transform LightOff;
    public Transform Rope;
    public Transform RopeShadow;
    /// <summary>
    /// Index 0 is the template gesture; HandleGesture appends clones of it at step 2.
    /// </summary>
    public List<Transform> Gestures;

    /// <summary>
    /// Keys "amy", "jasmine" and "nicki" are shared with _pos and _canvas, and a clicked object's
    /// name is looked up against them.
    /// </summary>
    private Dictionary<string, Transform> _npcs = new Dictionary<string, Transform>();
    private int _lightIndex = 0;
    /// <summary>
    /// Each target's localScale, localPosition and localEulerAngles become the zoom target for
    /// _content.
    /// </summary>
    private Dictionary<string, Transform> _pos = new Dictionary<string, Transform>();
    public List<AudioClip> Audios;

    /// <summary>
    /// Keys pen_1 to pen_8 match the pen sub type names; every colour has alpha 0.
    /// </summary>
    private Dictionary<string, Color> _penColor = new Dictionary<string, Color>();
    //RenderTexturePainter的第一个始终为组件本身
    private Dictionary<string, List<RenderTexturePainter>> _canvas = new Dictionary<string, List<RenderTexturePainter>>();
    private Sprite _penSprite;
    private Sprite _paintSprite;
    private Sprite _shadowSprite;

    #region 状态变量
    public enum FacePaintType {
        None = -1,
        kLight,
        kPaintType,
        kPen
    }
    /// <summary>
    /// Static, so the value is shared by any later instance of this manager, and Awake does not
    /// reset it.
    /// </summary>
    private static FacePaintType _currentType = FacePaintType.None;
    private static string _currentSubType = string.Empty;
    public static FacePaintType CurrentType {
        get { return _currentType; }
    }
    public static string CurrentSubType {
        get { return _currentSubType; }
    }
    /// <summary>
    /// Example: with _currentType kPen (2), this returns FACE_PAINT_ORDER[1], "pen".
    /// </summary>
    public static string CurrentTypeString {
        get {
            if (_currentType != FacePaintType.None) {
                return FACE_PAINT_ORDER[(int)_currentType - 1];
            } else {
                return string.Empty;
            }
        }
    }
    #endregion

    private string _currentNPC;
    private List<Transform> _gesturePos = new List<Transform>();
    private int _currentStep = 0;
    /// <summary>
    /// Any value of 0 or more re-runs HandleGesture(true), even when the value is unchanged; a
    /// negative value hides every gesture. Step 0 points at the rope, 1 at the lamp, 2 at the
    /// faces, and values above 2 show nothing.
    /// </summary>
    private int CurrentStep {
        get { return _currentStep; }
        set {
            _currentStep = value;
            if (_currentStep >= 0) {
                HandleGesture(true);
            } else {
                HandleGesture(false);
            }
        }
    }

    protected override void Awake() {
        DataManager.Instance.CurrentModuleType = ModuleType.kSleep;
        base.Awake();
        Instance = this;
        // Must run before CurrentStep is set and before ShowAnim, because both read the
        // collections filled here.
        InitTrans();
        InitColor();
        ShowAnim(false);
        // Step 0 shows the first gesture at Pos1.
        CurrentStep = 0;
    }

    protected override void addListener() {
        base.addListener();
        EventManager.AddListener("Events.ViewEvents.ZoomOut", ZoomOut);
        EventManager.AddListener("Events.ViewEvents.ResetFacePaint", ResetFacePaint);
        // The int argument is an index into Audios.
        EventManager.AddListener<int>("Events.SoundEvents.PlayRandomWhisper", PlayRandomWhisper);
    }

    protected override void removeListener() {
        base.removeListener();
        EventManager.RemoveListener("Events.ViewEvents.ZoomOut", ZoomOut);
        EventManager.RemoveListener("Events.ViewEvents.ResetFacePaint", ResetFacePaint);
        EventManager.RemoveListener<int>("Events.SoundEvents.PlayRandomWhisper", PlayRandomWhisper);
    }

    protected override void ShowBeginAnim() {
        base.ShowTalkingAnim("dora_m6_shtheyare", 0f, null, null);
    }

    #region Init function
    /// <summary>
    /// Hierarchy paths are fixed. A path that is missing makes Find return null, and the following
    /// GetComponent call then throws at startup.
    /// </summary>
    private void InitTrans() {
        _content = _transform.Find("Content");
        _npcs.Add("amy", Character.Find("amy"));
        _npcs.Add("jasmine", Character.Find("jasmine"));
        _npcs.Add("nicki", Character.Find("nicki"));
        _pos.Add("amy", _transform.Find("AmyPos"));
        _pos.Add("jasmine", _transform.Find("JasminePos"));
        _pos.Add("nicki", _transform.Find("NickiPos"));

        List<RenderTexturePainter> rt = new List<RenderTexturePainter>();
        rt.Add(_npcs["amy"].Find("amy/root/body/face/face/face/PaintCanvas").GetComponent<RenderTexturePainter>());//第一个始终为主画布
        // The shadow canvas is a sibling of PaintCanvas and always sits at index 1.
        rt.Add(rt[0].transform.parent.Find("ShadowCanvas").GetComponent<RenderTexturePainter>());
        _canvas.Add("amy", rt);

        rt = new List<RenderTexturePainter>();
        rt.Add(_npcs["jasmine"].Find("jasmine/root/body/face/face/face/PaintCanvas").GetComponent<RenderTexturePainter>());
        rt.Add(rt[0].transform.parent.Find("ShadowCanvas").GetComponent<RenderTexturePainter>());
        _canvas.Add("jasmine", rt);

        rt = new List<RenderTexturePainter>();
        rt.Add(_npcs["nicki"].Find("nicki/root/bone/body/body2/face/face/face/PaintCanvas").GetComponent<RenderTexturePainter>());
        rt.Add(rt[0].transform.parent.Find("ShadowCanvas").GetComponent<RenderTexturePainter>());
        _canvas.Add("nicki", rt);

        StringBuilder sb = new StringBuilder();
        // Collects Pos1 to Pos5 in order, so _gesturePos[i] holds Pos(i+1).
        for (int i = 1; i <= GESTURE_POS; i++) {
            sb.Length = 0;
            sb.Append("GesturePos/Pos");
            sb.Append(i);
            _gesturePos.Add(_transform.Find(sb.ToString()));
        }
    }

    private void InitColor() {
        _penColor.Add("pen_1", new Color(0.1f, 0.85f, 0.85f, 0f));
        _penColor.Add("pen_2", new Color(0.91f, 0.47f, 0.1f, 0f));
        _penColor.Add("pen_3", new Color(0.44f, 0.44f, 0.44f, 0f));
        _penColor.Add("pen_4", new Color(0.57f, 0.1f, 0.86f, 0f));
        _penColor.Add("pen_5", new Color(0.1f, 0.81f, 0.125f, 0f));
        _penColor.Add("pen_6", new Color(0.84f, 0.88f, 0.09f, 0f));
        _penColor.Add("pen_7", new Color(0.1f, 0.33f, 0.88f, 0f));
        _penColor.Add("pen_8", new Color(0.92f, 0.1f, 0.13f, 0f));
    }
    #endregion

    /// <summary>
    /// An unrecognised name yields None, and CurrentTypeString then returns an empty string.
    /// </summary>
    protected override void ChooseFirstType(string typeName) {
        _currentType = GetTypeByString(typeName);
        Logger.Log("FirstType:" + typeName);
    }

    protected override void ChooseSecondType(string typeName) {
        // Choosing the same sub type again does nothing: no reload and no colour event.
        if (_currentSubType == typeName) {
            return;
        }
        Logger.Log("SecondType:" + typeName);
        _currentSubType = typeName;
        loadRes(_currentType, _currentSubType);
        if (_currentType == FacePaintType.kPen) {
            // Throws KeyNotFoundException if the sub type is not one of the pen_N keys.
            EventManager.TriggerEvent<Color>("Events.UIEvents.SetCanvasColor", _penColor[_currentSubType]);
        }
    }

    /// <summary>
    /// Builds streamingAssetsPath/&lt;prefix&gt;/&lt;folder&gt;/&lt;subType&gt;.png and keeps only
    /// the part from the prefix onward. Example: sub type "a" under kPaintType gives
    /// "&lt;prefix&gt;/facepaint/a.png". The matching "_yy" shadow file is added only if it exists
    /// on disk.
    /// </summary>
    private void loadRes(FacePaintType currentType, string currentSubType) {
        Action<Sprite> Unload = (sprite) => {
            if (sprite != null) {
                Destroy(sprite.texture);
                Destroy(sprite);
                sprite = null;
            }
        };
        // Old face-paint sprites are released before new ones are requested. Unity's == treats
        // destroyed objects as null, so GetPaintSprites skips a shadow that was released here and
        // not replaced.
        if (currentType == FacePaintType.kPaintType) {
            Unload(_paintSprite);
            Unload(_shadowSprite);
        }

        List<string> resourceStringList = new List<string>();
        StringBuilder sb = new StringBuilder();
        Action RefreshBuilder = () => {
            sb.Length = 0;
            sb.Append(Application.streamingAssetsPath);
            sb.Append("/");
            sb.Append(DataManager.getModulePrefix());
            sb.Append("/");
            sb.Append(FACE_PAINT_ORDER[(int)currentType - 1]);
            sb.Append("/");
            sb.Append(currentSubType);
        };
        RefreshBuilder();
        sb.Append(".png");
        // IndexOf finds the first occurrence of the prefix in the full path, which turns the path
        // into one relative to streaming assets.
        resourceStringList.Add(sb.ToString().Substring(sb.ToString().IndexOf(DataManager.getModulePrefix())));
        if (currentType == FacePaintType.kPaintType) {
            RefreshBuilder();
            sb.Append("_yy.png");
            if (File.Exists(sb.ToString())) {
                resourceStringList.Add(sb.ToString().Substring(sb.ToString().IndexOf(DataManager.getModulePrefix())));
            }
        }

        // Runs when the loader finishes. A pen sprite replaces the previous pen sprite and is
        // broadcast to the UI; otherwise a name containing "yy" fills the shadow slot and any
        // other name fills the paint slot.
        Action<string, string> loadSprite = (path, resourceName) => {
            ResourcesLoader.Instance.loadStreamingAssets<Sprite>(path, (UnityEngine.Object obj) => {
                if (obj != null) {
                    obj.name = resourceName;
                    if (currentType == FacePaintType.kPen) {
                        Unload(_penSprite);
                        _penSprite = obj as Sprite;
                        EventManager.TriggerEvent<Sprite>("Events.UIEvents.SetPenSprite", _penSprite);
                    } else {
                        if (resourceName.Contains("yy")) {
                            Unload(_shadowSprite);
                            _shadowSprite = obj as Sprite;
                        } else {
                            Unload(_paintSprite);
                            _paintSprite = obj as Sprite;
                        }
                    }
                }
            });
        };
        for (int i = 0; i < resourceStringList.Count; i++) {
            // Takes the text from the last occurrence of the type folder and drops ".png", so
            // "<prefix>/facepaint/a_yy.png" becomes "facepaint/a_yy". This reads the static type,
            // which matches currentType when called from ChooseSecondType.
            string resourceName = resourceStringList[i].Substring(resourceStringList[i].LastIndexOf(CurrentTypeString));
            resourceName = resourceName.Substring(0, resourceName.Length - 4);
            loadSprite(resourceStringList[i], resourceName);
        }
    }

    /// <summary>
    /// Requires a loaded paint sprite; the shadow texture is added second, and only when one is
    /// present.
    /// </summary>
    public static List<Texture> GetPaintSprites() {
        List<Texture> textureList = new List<Texture>();
        textureList.Add(Instance._paintSprite.texture);
        if (Instance._shadowSprite != null) {
            textureList.Add(Instance._shadowSprite.texture);
        }
        return textureList;
    }

    public static Texture GetPaintSprite() {
        return Instance._paintSprite.texture;
    }

    /// <summary>
    /// Step 2 places Gestures[0] at Pos3 and adds two clones at Pos4 and Pos5. The clones are
    /// appended to Gestures, so the hide paths below also deactivate them.
    /// </summary>
    private void HandleGesture(bool isShow) {
        if (isShow) {
            if (_currentStep > 2) {
                for (int i = 0; i < Gestures.Count; i++) {
                    Gestures[i].gameObject.SetActive(false);
                }
            } else {
                Action<Transform, int> initPos = (Transform trans, int index) => {
                    trans.gameObject.SetActive(isShow);
                    trans.localPosition = _gesturePos[index].localPosition;
                    Transform outerCircle = trans.Find("round");
                    outerCircle.DOKill();
                    outerCircle.localScale = Vector3.one;
                    // DOKill runs first so repeated calls do not stack tweens. The circle then
                    // pulses from scale 1 to 1.5 and back each second, without end.
                    outerCircle.DOScale(outerCircle.localScale * 1.5f, 1f).SetLoops(-1, LoopType.Yoyo);

                    Transform hand = trans.Find("hand/hand");
                    hand.DOKill();
                    hand.localPosition = Vector3.zero;
                    // The hand jumps in place, 0.1 units high, once per second, without end.
                    hand.DOLocalJump(hand.localPosition, 0.1f, 1, 1f).SetLoops(-1);
                };
                if (_currentStep == 2) {
                    initPos(Gestures[0], _currentStep);
                    for (int i = 1; i < 3; i++) {
                        Transform go = Instantiate(Gestures[0]);
                        go.SetParent(Gestures[0].parent);
                        go.localPosition = Vector3.zero;
                        go.localScale = Vector3.one;
                        Gestures.Add(go);
                        initPos(go, _currentStep + i);
                    }
                } else {
                    initPos(Gestures[0], _currentStep);
                }
            }

        } else {
            // Only the circle tweens are killed here before the gestures are deactivated.
            for (int i = 0; i < Gestures.Count; i++) {
                Gestures[i].Find("round").DOKill();
                Gestures[i].gameObject.SetActive(isShow);
            }
        }
    }

    /// <summary>
    /// Plays "&lt;objectName&gt;_sleep_breath" or "&lt;objectName&gt;_awake" on the Animator found
    /// under each character.
    /// </summary>
    private void ShowAnim(bool isSleep) {
        string actionString = string.Empty;
        if (isSleep) {
            actionString = "_sleep_breath";
        } else {
            actionString = "_awake";
        }
        StringBuilder sb = new StringBuilder();
        foreach (var item in _npcs) {
            sb.Length = 0;
            sb.Append(item.Value.name);
            sb.Append(actionString);
            item.Value.GetComponentInChildren<Animator>().Play(sb.ToString());
        }
    }


    private FacePaintType GetTypeByString(string type) {
        if (type.CompareTo(FACE_PAINT_ORDER[0]) == 0) {
            return FacePaintType.kPaintType;
        }
        if (type.CompareTo(FACE_PAINT_ORDER[1]) == 0) {
            return FacePaintType.kPen;
        }
        return FacePaintType.None;
    }


    #region Func Events
    /// <summary>
    /// Starts on; each rope click flips it. ZoomIn refuses to work while it is on.
    /// </summary>
    private bool _isMainLightOn = true;
    private void OnClick(SpriteLayerInputManager.TouchEvent evt) {
        // Clicks are ignored while a character is zoomed, until ZoomOut clears the name.
        if (!string.IsNullOrEmpty(_currentNPC)) {
            return;
        }
        string pointOnName = evt.pointerOnObject.name;
        switch (pointOnName) {
            case "Rope":
                // The guide advances only from step 0; later rope clicks leave the step unchanged.
                if (CurrentStep == 0) {
                    CurrentStep = 1;
                }
                _isMainLightOn = !_isMainLightOn;
                // Moves relative to the current position: on raises the rope by 0.2 and off lowers
                // it by 0.2. Every toggle switches the characters to the sleep animation.
                float y = _isMainLightOn ? 0.2f : -0.2f;
                Rope.DOLocalMoveY(Rope.localPosition.y + y, 0.5f).SetEase(Ease.OutBounce);
                LightOff.gameObject.SetActive(!_isMainLightOn);
                ShowAnim(true);
                break;
            case "light":
                if (CurrentStep == 1) {
                    CurrentStep = 2;
                }
                _lightIndex++;
                // Example: at 6, the increment gives 7, which is above 6, so the index wraps to 0.
                // The lamp then moves to LightHidePos with its Animator disabled; the next click
                // (1) moves it back and enables it again.
                _lightIndex = _lightIndex > LIGHT_COUNTS ? 0 : _lightIndex;
                Animator anim = Lights.GetComponent<Animator>();
                if (_lightIndex == 0) {
                    Lights.transform.localPosition = LightHidePos.localPosition;
                    anim.enabled = false;
                } else {
                    if (!anim.enabled) {
                        Lights.transform.localPosition = LightPos.localPosition;
                        anim.enabled = true;
                    }
                    StringBuilder sb = new StringBuilder();
                    sb.Append("guangxiao_");
                    sb.Append(_lightIndex);
                    Lights.GetComponent<Animator>().Play(sb.ToString());
                }
                break;
            default:
                // Any other clicked object is treated as a possible character; ZoomIn ignores
                // names that are not keys in _npcs.
                ZoomIn(pointOnName);
                break;
        }
    }

    private void ZoomIn(string npcName) {
        if (_isMainLightOn) { //在开灯情况下禁止点击脸部
            return;
        }
        // Gestures are hidden before the name check, so any unknown click with the light off also
        // hides them.
        CurrentStep = -1;
        if (!_npcs.ContainsKey(npcName)) {
            return;
        }
        _currentNPC = npcName;
        //切换画布数量
        EventManager.TriggerEvent<RenderTexturePainter, RenderTexturePainter>("Events.UIEvents.SetRenderTexturePainter", _canvas[npcName][0], _canvas[npcName][1]);
        // Scales first, then moves and rotates together, about 1 s in all. Only after the rotation
        // ends do the sound play, the side bar appear and the rope group hide.
        _content.DOScale(_pos[npcName].localScale, 0.5f).OnComplete(() => {
            _content.DOLocalMove(_pos[npcName].localPosition, 0.5f);
            _content.DOLocalRotate(_pos[npcName].localEulerAngles, 0.5f).OnComplete(() => {
                SoundManager.PlayOneShot(Audios[0], false, 0f);
                EventManager.TriggerEvent("Events.UIEvents.ShowSideBar");
                Rope.parent.gameObject.SetActive(false);
            });
        });
        // Incrementing the id makes any earlier RandomAnim chain stop on its next pass.
        StartCoroutine(RandomAnim(++_randomAnimId));
    }

    private string[] _randAnimName = { "eyes", "mouth", "nose", "face" };
    private int _randomAnimId = 0;
    /// <summary>
    /// Nicki always plays "face"; the others pick eyes, mouth or nose at random, e.g.
    /// "amy_sleep_nose". The next pass follows after 6 to 9 whole seconds, since the integer
    /// Random.Range excludes its maximum.
    /// </summary>
    private IEnumerator RandomAnim(int id) {
        // The loop ends on the first pass after ZoomOut clears _currentNPC, or after a later
        // ZoomIn starts a new loop.
        if (string.IsNullOrEmpty(_currentNPC) || id != _randomAnimId) {
            yield break;
        }
        int animIndex;
        if (_currentNPC.CompareTo("nicki") == 0) {
            animIndex = 3;
        } else {
            animIndex = UnityEngine.Random.Range(0, 3);
        }
        StringBuilder sb = new StringBuilder();
        sb.Append(_currentNPC);
        sb.Append("_sleep_");
        sb.Append(_randAnimName[animIndex]);
        Logger.Log("play:" + sb.ToString());
        _npcs[_currentNPC].GetComponentInChildren<Animator>().Play(sb.ToString());
        yield return new WaitForSeconds(UnityEngine.Random.Range(6, 10));
        // Each pass starts a new coroutine and passes the same id forward, rather than looping
        // inside one coroutine.
        StartCoroutine(RandomAnim(id));
    }

    /// <summary>
    /// CurrentStep is left at -1, so gestures stay hidden after returning. The move runs first;
    /// rotation, scale and showing the rope group start when it ends.
    /// </summary>
    private void ZoomOut() {
        _currentNPC = string.Empty;
        _content.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() => {
            _content.DOLocalRotate(Vector3.zero, 0.5f);
            _content.DOScale(Vector3.one, 0.5f);
            Rope.parent.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Clears both canvases of the zoomed character. With no character zoomed, the empty key makes
    /// the lookup throw KeyNotFoundException.
    /// </summary>
    private void ResetFacePaint() {
        for (int i = 0; i < _canvas[_currentNPC].Count; i++) {
            _canvas[_currentNPC][i].ResetCanvas();
        }
    }

    /// <summary>
    /// The index comes from the event argument and selects a clip from Audios.
    /// </summary>
    private void PlayRandomWhisper(int index) {
        SoundManager.PlayOneShot(Audios[index], false, 0f);
    }
#endregion
}
