/*
 * Runs the pillow-making scene as an event-driven sequence of guided steps, then a free decoration
 * stage, and finally captures the result as a texture. EventManager callbacks (ReachMaxPos,
 * CutCloth, FillCotton, MendCloth) call GoToNextStep, which advances CurrentStep and
 * CurrentSubStep. Their setters run ChangeStep to move cloth, play guide audio and toggle guide
 * lines, then rebroadcast the change. The flow runs clipart then pen for four sides on each of two
 * cloths, cuts each cloth, runs needle, cotton and needle again, and mends seven cracks.
 * ChooseFirstType and ChooseSecondType load sprites and spawn draggable stickers, whose stacking
 * order lives in _all. SavePillow reads the centred pillow area of the screen into
 * DataManager.PillowTexture and loads the map scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PillowDesignSceneManager : NormalSceneManager
{

    /// <summary>
    /// Once _clothComplete reaches this value, the scissor step leads on to the needle step instead
    /// of back to clipart for the next cloth.
    /// </summary>
    private const int CLOTH_COUNT = 2;
    private const int CLOTH_PART_COUNT = 4;
    /// <summary>
    /// Number of sides per cloth. The pen step wraps the side index at this value and then marks
    /// the cloth complete.
    /// </summary>
    private const int POS_COUNT = 4;
    /// <summary>
    /// Number of crack objects, Cloth2/crack/crack1 through crack7, queued by InitTrans. MendCloth
    /// must close each one before the final step.
    /// </summary>
    private const int CRACK_PART = 7;
    //gesture
    private const int GESTURE_COUNT = 4;
    /// <summary>
    /// Number of gesture positions. It matches the eleven entries InitLineOrder builds, because
    /// ShowNextGuide indexes both lists with the same _steps.
    /// </summary>
    private const int GESTURE_POS = 11;
    //stitchTime
    private const float STITCH_TIME = 0.5f;

    /// <summary>
    /// Set in Awake to the latest instance. Being static, it outlives the scene object that set it.
    /// </summary>
    public static PillowDesignSceneManager Instance;

    /// <summary>
    /// Values 0 to 9 index PILLOW_DESIGN_ORDER directly, so this enum and that array must keep the
    /// same order.
    /// </summary>
    public enum PillowDesignType
    {
        None = -1,
        clipart = 0,
        pen,
        scissor,
        cotton,
        needle,
        color,
        type,
        figure,
        word,
        decorate,
    }

    /// <summary>
    /// Names matched against incoming type strings by position. Entry 4 is "pillow_needle",
    /// although the matching enum value is needle.
    /// </summary>
    public static readonly string[] PILLOW_DESIGN_ORDER =
    {
        "clipart",
        "pen",
        "scissor",
        "cotton",
        "pillow_needle",
        "color",
        "type",
        "figure",
        "word",
        "decorate"
    };

    /// <summary>
    /// Static, so the chosen type and sub type keep their values across instances of this manager
    /// until they are changed.
    /// </summary>
    private static PillowDesignType _currentType = PillowDesignType.None;

    private static string _currentSubType = string.Empty;

    public static PillowDesignType CurrentType
    {
        get { return _currentType; }
    }

    public static string CurrentSubType
    {
        get { return _currentSubType; }
    }

    /// <summary>
    /// None (-1) is filtered out first because it would fall outside the array. Every other value
    /// must be a valid index.
    /// </summary>
    public static string CurrentTypeString
    {
        get
        {
            if (_currentType != PillowDesignType.None)
            {
                return PILLOW_DESIGN_ORDER[(int)_currentType];
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Guided construction steps. Oher is set once every crack is mended, and GoToNextStep has no
    /// transition out of it.
    /// </summary>
    public enum DesignStep
    {
        None = -1,
        clipart,
        pen,
        scissor,
        cotton,
        needle,
        Oher,
    }

    private DesignStep _currentStep = DesignStep.None;

    public DesignStep CurrentStep
    {
        get { return _currentStep; }
        // ChangeStep runs before the broadcast, so listeners react after the cloth moves and audio
        // have started. Assigning the same value again repeats both.
        set
        {
            _currentStep = value;
            ChangeStep(_currentStep);
            EventManager.TriggerEvent("Events.ViewEvents.ChangeStep", _currentStep);
        }
    }

    /// <summary>
    /// The four sides, in the order the pen and needle steps visit them. The numeric value doubles
    /// as a side index.
    /// </summary>
    public enum SubStep
    {
        None = -1,
        bottom,
        right,
        top,
        left,
    }

    private SubStep _currentSubStep = SubStep.None;
    public SubStep CurrentSubStep
    {
        get { return _currentSubStep; }
        // Stores the side and broadcasts it. GoToNextStep reads it back to pick the next side.
        set
        {
            _currentSubStep = value;
            ChangeSubStep(_currentSubStep);
            EventManager.TriggerEvent("Events.ViewEvents.ChangeSubStep", _currentSubStep);
        }
    }

    /// <summary>
    /// Sub type names containing any of these substrings turn the highlight shadow off for the type
    /// category; see HaveHighlightShadow.
    /// </summary>
    private readonly string[] FUR_PILLOW = { "3", "5", "12" };

    /// <summary>
    /// Clip rectangle as x, y, width, height. Start multiplies it by the UI manager's localScale
    /// times 100 to get _realSize.
    /// </summary>
    private readonly Vector4 DEFAULT_SIZE = new Vector4(-0.59f, -1.62f, 3.2f, 3.2f);
    /// <summary>
    /// Its parent is the root that every InitTrans lookup searches under.
    /// </summary>
    public Transform HidePos;


    //=======================================================================================
    // Cloth 1
    public List<Transform> Cloth;

    /// <summary>
    /// Counts finished cloths. It also indexes Cloth in ChangeStep, so it doubles as the index of
    /// the cloth being worked on.
    /// </summary>
    private int _clothComplete = 0;
    private int _clothPartDone = 0;

    /// <summary>
    /// Counts cut pieces. The fourth piece calls GoToNextStep first and only then resets the count
    /// to 0 for the next cloth.
    /// </summary>
    public int ClothPartDone
    {
        get { return _clothPartDone; }
        set
        {
            _clothPartDone = value;
            if (_clothPartDone == 4)
            {
                GoToNextStep();
                _clothPartDone = 0;
            }
        }
    }

    /// <summary>
    /// EditSticker points this handler at the selected sticker's collider. OnClickNone disables it.
    /// </summary>
    private RotateScaleHandler _handler;
    //====================================================================================
    // Decorate & Words
    private List<Transform> _decorates = new List<Transform>();
    private List<Transform> _words = new List<Transform>();
    /// <summary>
    /// All live stickers of both kinds, in stacking order with the last entry on top.
    /// UpdateSitckerLayerDepth turns list positions into z values.
    /// </summary>
    private List<Transform> _all = new List<Transform>();
    /// <summary>
    /// How many stickers use each loaded sprite. UnloadRes frees a word or decorate sprite only
    /// when its count is 0.
    /// </summary>
    private Dictionary<Sprite, int> _spriteCount = new Dictionary<Sprite, int>();

    //====================================================================================
    // Stitch
    private Queue<Transform> _crackParts = new Queue<Transform>();
    /// <summary>
    /// The first scissor step resets _steps to 0 so the guide sequence starts over. Later scissor
    /// steps keep the value.
    /// </summary>
    private bool _isFirstTimeUseScissor = true;
    /// <summary>
    /// MendCloth timer state: whether a hold is being timed, and when it started in real seconds.
    /// </summary>
    private bool _isStitching = false;
    private float _currentTime;


    //====================================================================================
    // 动画中的坐标

    private Transform _clothPos;
   

    //=====================================================================================
    // Poist Info
    private Transform _currentGesture;
    /// <summary>
    /// Guide line animators in show order. ShowNextGuide and GoToNextStep index this list with
    /// _steps.
    /// </summary>
    private List<Animator> _lineOrder = new List<Animator>();


    /// <summary>
    /// Set whenever a sticker is spawned. Being static, its value outlives this instance.
    /// </summary>
    public static bool NeedShowGuide = false;

    //===========================================
    private SpriteRenderer _shadow;
    //pillow_penstrings
    private Transform _strings;

    /// <summary>
    /// These renderers and templates are children of Cloth2, found in InitTrans. The two templates
    /// are cloned for each new word or decorate sticker.
    /// </summary>
    private SpriteRenderer _colorRender;
    private SpriteRenderer _typeRender;
    private Transform _wordsTemplate;
    private Transform _decorateTemplate;

    //Audio
    public List<AudioClip> GuideAudio;
    public AudioClip ScissorsAudio, NeedleAudio;

    public Transform EditLine;

    /// <summary>
    /// The sticker being edited, or null. Only this sticker has dragging enabled and the end-drag
    /// handler attached.
    /// </summary>
    private GameObject _currentImg;

    //====================================================================
    //Gesture
    private List<Animator> _guideGesture = new List<Animator>();
    private List<Transform> _gesturePos = new List<Transform>();


    /// <summary>
    /// Clip rectangle scaled to the UI. Start sets it, DoSavePillow overwrites it, and
    /// OnStickerDragEnd uses it as the drop area.
    /// </summary>
    private Vector4 _realSize = Vector4.zero;

    /// <summary>
    /// Index of the next guide line ShowNextGuide will show, so _steps - 1 is the line currently
    /// shown.
    /// </summary>
    private int _steps = 0;

    protected override void Awake()
    {
        // Set before base.Awake runs, so anything base.Awake reads already sees the pillow module.
        DataManager.Instance.CurrentModuleType = ModuleType.kPillowDesign;
        base.Awake();
        Instance = this;
        // Runs in Awake so the references exist before Start and before any event callback.
        InitTrans();
        _handler = GetComponent<RotateScaleHandler>();
    }
    
    protected override void addListener()
    {
        base.addListener();
        EventManager.AddListener("Events.ViewEvents.ReachMaxPos", ReachMaxPos);
        EventManager.AddListener<Transform>("Events.ViewEvents.CutCloth", CutCloth);
        EventManager.AddListener<Transform>("Events.ViewEvents.FillCotton", FillCotton);
        EventManager.AddListener<Transform>("Events.ViewEvents.MendCloth", MendCloth);
        EventManager.AddListener("Events.ViewEvents.ResetPillow", ResetPillow);
        EventManager.AddListener("Events.ViewEvents.ShowNextGuide", ShowNextGuide);
        EventManager.AddListener("Events.ViewEvents.SavePillow", SavePillow);
        //UIEvent
        EventManager.AddListener("Events.UIEvents.PreStart", PreStart);
        //Sound Event
        EventManager.AddListener("Events.SoundEvents.PlayNeedleSound", PlayNeedleSound);
        //LogicEvent
        EventManager.AddListener("Events.ViewEvents.doneDesign", doneDesign);
        Input.multiTouchEnabled = true;
    }

    protected override void removeListener()
    {
        base.removeListener();
        EventManager.RemoveListener("Events.ViewEvents.ReachMaxPos", ReachMaxPos);
        EventManager.RemoveListener<Transform>("Events.ViewEvents.CutCloth", CutCloth);
        EventManager.RemoveListener<Transform>("Events.ViewEvents.FillCotton", FillCotton);
        EventManager.RemoveListener<Transform>("Events.ViewEvents.MendCloth", MendCloth);
        EventManager.RemoveListener("Events.ViewEvents.ResetPillow", ResetPillow);
        EventManager.RemoveListener("Events.ViewEvents.ShowNextGuide", ShowNextGuide);
        EventManager.RemoveListener("Events.ViewEvents.SavePillow", SavePillow);
        //UIEvent
        EventManager.RemoveListener("Events.UIEvents.PreStart", PreStart);
        //Sound Event
        EventManager.RemoveListener("Events.SoundEvents.PlayNeedleSound", PlayNeedleSound);
        //Logic Event
        EventManager.RemoveListener("Events.ViewEvents.doneDesign", doneDesign);
        Input.multiTouchEnabled = false;
    }

    protected override void ShowBeginAnim()
    {
        base.ShowTalkingAnim("dora_m4_whynotmake", 0);
    }

    /// <summary>
    /// 初始化引用，动画关键帧中的坐标
    /// </summary>
    void InitTrans()
    {
        // Any missing child throws here. The catch only logs the message, and every lookup after
        // the failing one is left unset.
        try
        {
            var sb = new StringBuilder();
            // Queues crack1 to crack7 in order, and MendCloth closes them in that same sequence.
            for (int i = 1; i <= CRACK_PART; i++)
            {
                sb.Length = 0;
                sb.Append("Cloth2/crack/crack");
                sb.Append(i);
                _crackParts.Enqueue(HidePos.parent.Find(sb.ToString()));
            }

            _clothPos = HidePos.parent.Find("ClothPos");

            // The crack's parent is crack, whose parent is Cloth2. So _shadow and the renderers
            // found below are children of Cloth2.
            _shadow = _crackParts.Peek().parent.parent.Find("pillow_top").GetComponent<SpriteRenderer>();
            _strings = _shadow.transform.parent.Find("pillow_penstrings");

            _colorRender = _shadow.transform.parent.Find("Color").GetComponent<SpriteRenderer>();
            _typeRender = _shadow.transform.parent.Find("Type").GetComponent<SpriteRenderer>();
            _wordsTemplate = _shadow.transform.parent.Find("Words");
            _decorateTemplate = _shadow.transform.parent.Find("Decorate");

			for (int i = 1; i <= GESTURE_COUNT; i++)
			{
				sb.Length = 0;
				sb.Append("Gesture/Line");
				sb.Append(i);

				_guideGesture.Add(HidePos.parent.Find(sb.ToString()).GetComponent<Animator>());
			}

			// Must follow the gesture loop, because InitLineOrder indexes _guideGesture.
			InitLineOrder();
			
			for (int i = 1; i <= GESTURE_POS; i++)
			{
				sb.Length = 0;
				sb.Append("Gesture/pos/GesturePos");
				sb.Append(i);
				_gesturePos.Add(HidePos.parent.Find(sb.ToString()));
			}
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }

	/// <summary>
	/// Builds an eleven-step guide sequence from the four line animators, in index order
	/// 0,1,3,2,1,0,2,3,1,2,0. Reused animators are moved to each step's gesture position by
	/// ShowNextGuide.
	/// </summary>
	void InitLineOrder()
	{
		_lineOrder.Add(_guideGesture[0]);
		_lineOrder.Add(_guideGesture[1]);
		_lineOrder.Add(_guideGesture[3]);
		_lineOrder.Add(_guideGesture[2]);
		_lineOrder.Add(_guideGesture[1]);
		_lineOrder.Add(_guideGesture[0]);
		_lineOrder.Add(_guideGesture[2]);
		_lineOrder.Add(_guideGesture[3]);
		_lineOrder.Add(_guideGesture[1]);
		_lineOrder.Add(_guideGesture[2]);
		_lineOrder.Add(_guideGesture[0]);
	}

    protected override void Start()
    {
        // Example: a localScale of 0.01 gives a factor of 1, so _realSize equals DEFAULT_SIZE. A
        // scale of 0.02 doubles every component.
        Vector4 scale = PillowDesignUIManager.Instance.transform.localScale * 100f;
        _realSize = new Vector4(DEFAULT_SIZE.x * scale.x, DEFAULT_SIZE.y * scale.y, DEFAULT_SIZE.z * scale.x, DEFAULT_SIZE.w * scale.y);
    }

    private void PreStart()
    {
        SoundManager.PlayOneShot(GuideAudio[0]);
        // SubStep is set before Step so that ChangeStep and step listeners already see the bottom
        // side.
        CurrentSubStep = SubStep.bottom;
        CurrentStep = DesignStep.clipart;
    }

    protected override void ChooseFirstType(string typeName)
    {
        // Only the type changes here; the previous sub type is kept. An unknown name yields None.
        _currentType = GetTypeByString(typeName);
        Logger.Log("FirstType:" + typeName);
    }

    protected override void ChooseSecondType(string typeName)
    {
        ChangeSpriteType changeType = GetChangeSpriteType(_currentType);

        // Re-choosing the same sub type is ignored for color and type. For words and decorate,
        // every pick spawns another sticker.
        if (_currentSubType == typeName && changeType != ChangeSpriteType.Decorate&&changeType!=ChangeSpriteType.Words)
        {
            return;
        }
        _currentSubType = typeName;
        // The callback receives the loaded resource name and reads the sprite from
        // DataManager.Instance.AllSprites under that name.
        loadRes(changeType, CurrentTypeString, CurrentSubType, null, (resName) =>
        {
            switch (_currentType)
            {
                case PillowDesignType.color:
                    _colorRender.sprite = DataManager.Instance.AllSprites[changeType][resName];
                    break;
                case PillowDesignType.type:
                case PillowDesignType.figure:
                    _typeRender.sprite = DataManager.Instance.AllSprites[changeType][resName];
                    // Uses the _currentSubType just stored, so shadow visibility follows this
                    // pick.
                    _shadow.gameObject.SetActive(HaveHighlightShadow());
                    break;
                case PillowDesignType.word:
                    // Clones the template under the same parent with unit scale and position at
                    // the parent's origin.
                    Transform word = GameObject.Instantiate(_wordsTemplate) as Transform;
                    word.parent = _wordsTemplate.parent;
                    word.localScale = Vector3.one;
                    word.localPosition = Vector3.zero;
                    Sprite wp = DataManager.Instance.AllSprites[changeType][resName];
                    // Counting uses per sprite lets UnloadRes keep a sprite loaded while any
                    // sticker still shows it.
                    if (!_spriteCount.ContainsKey(wp))
                    {
                        _spriteCount.Add(wp, 1);
                    }
                    else
                    {
                        _spriteCount[wp]++;
                    }
                    var json = word.GetComponent<SpriteRenderer>();
                    json.sprite = wp;
                    // Reading material gives this renderer its own material instance, so each
                    // sticker carries its own clip rectangle.
                    json.material.SetVector("_ClipRect", _realSize);
                    word.gameObject.SetActive(true);
                    _words.Add(word);
                    _all.Add(word);
                    // AddBoxCollider also selects the new sticker for editing. It was appended
                    // last, so the depth update puts it on top.
                    AddBoxCollider(word.gameObject);
                    UpdateSitckerLayerDepth();
                    NeedShowGuide = true;
                    EventManager.TriggerEvent("Events.UIEvents.HandleRotateAnim", true);
                    break;
                case PillowDesignType.decorate:
                    Transform decorate = GameObject.Instantiate(_decorateTemplate) as Transform;
                    decorate.parent = _decorateTemplate.parent;
                    decorate.localScale = Vector3.one;
                    decorate.localPosition = Vector3.zero;
                    wp = DataManager.Instance.AllSprites[changeType][resName];
                    if (!_spriteCount.ContainsKey(wp))
                    {
                        _spriteCount.Add(wp, 1);
                    }
                    else
                    {
                        _spriteCount[wp]++;
                    }
                    json = decorate.GetComponent<SpriteRenderer>();
                    json.sprite = wp;
                    json.material.SetVector("_ClipRect", _realSize);
                    decorate.gameObject.SetActive(true);
                    _decorates.Add(decorate);
                    _all.Add(decorate);
                    AddBoxCollider(decorate.gameObject);
                    NeedShowGuide = true;
                    UpdateSitckerLayerDepth();
                    EventManager.TriggerEvent("Events.UIEvents.HandleRotateAnim", true);
                    break;
            }
        });
    }
    /// <summary>
    /// Frees the loaded sprites of one category and returns false when that category was never
    /// loaded. An empty name frees everything in the category; a given name selects one of the two
    /// partial paths below.
    /// </summary>
    protected override bool UnloadRes(ChangeSpriteType type, string resName = "")
    {
        if (!DataManager.Instance.AllSprites.ContainsKey(type))
        {
            return false;
        }
        var allSprites = DataManager.Instance.AllSprites[type];
        List<string> needRemove = new List<string>();

        if (string.IsNullOrEmpty(resName))
        {
            if (type == ChangeSpriteType.Decorate || type == ChangeSpriteType.Words)
            {
                var count = _spriteCount;
                var removeCount = new List<Sprite>();
                // Maps the category to a PILLOW_DESIGN_ORDER entry by subtracting 2 from its
                // numeric value. Count entries whose sprite name contains that entry are dropped.
                int index = (int)type - 2;
                foreach (var VARIABLE in count)
                {
                    if (VARIABLE.Key != null)
                    {
                        if (VARIABLE.Key.name.Contains(PILLOW_DESIGN_ORDER[index]))
                        {
                            removeCount.Add(VARIABLE.Key);
                        }
                    }
                }

                // Removal is deferred until after the foreach, because a Dictionary cannot change
                // while it is being enumerated.
                for (int i = 0; i < removeCount.Count; i++)
                {
                    count.Remove(removeCount[i]);
                }
            }
            // Destroys each sprite together with its texture, then empties the category.
            foreach (var c in allSprites)
            {
                Destroy(c.Value.texture);
                Destroy(c.Value);
            }
            allSprites.Clear();
        }
        else
        {
            // For stickers, the name only selects this branch. Every sprite with a use count of 0
            // is freed, not just the named one.
            if (type == ChangeSpriteType.Decorate || type == ChangeSpriteType.Words)
            {
                var count = _spriteCount;
                foreach (var c in allSprites)
                {
                    if (count.ContainsKey(c.Value))
                    {
                        if (count[c.Value] == 0)
                        {
                            needRemove.Add(c.Key);
                            Destroy(c.Value.texture);
                            Destroy(c.Value);
                        }
                    }
                    else
                    {
                        Logger.Warning(c.Key + " is not in the  spriteCount dictionary");
                    }
                }
            }
            else
            {
                // For the other categories, every sprite except the named one is freed, keeping
                // just the current pick.
                foreach (var c in allSprites)
                {
                    if (c.Key.CompareTo(resName) != 0)
                    {
                        needRemove.Add(c.Key);
                        Destroy(c.Value.texture);
                        Destroy(c.Value);
                    }
                }
            }

            for (int i = 0; i < needRemove.Count; i++)
            {
                allSprites.Remove(needRemove[i]);
            }
        }
        // Lets Unity release assets that the destroys above left unreferenced.
        Resources.UnloadUnusedAssets();
        return true;
    }
    private void ChangeStep(DesignStep step)
    {
        switch (step)
        {
            case DesignStep.clipart:
                // On the second cloth, cloth 0 moves aside to ClothPos and Cloth[1] comes to the
                // origin. On the first cloth, only Cloth[0] moves.
                if (_clothComplete == 1)
                {
                    EventManager.TriggerEvent("Events.UIEvents.MoveCloth1Strings", true);
                    Utils.MoveAnim(Cloth[0], Cloth[0].localPosition, _clothPos.localPosition);
                }
                Utils.MoveAnim(Cloth[_clothComplete], Cloth[_clothComplete].localPosition, Vector3.zero, STITCH_TIME, () => { });
                break;
            case DesignStep.scissor:
				_lineOrder[7].gameObject.SetActive(false);
                if (_isFirstTimeUseScissor)
                {
                    _steps = 0;
                    _isFirstTimeUseScissor = false;
                }
                break;
            case DesignStep.needle:
                // Entering from scissor, the sub step is bottom: cloth 0 slides to the origin over
                // 0.3 s and is then hidden. Returning after cotton, the sub step is left, so only
                // guide audio plays.
                if (CurrentSubStep != SubStep.left)
                {
                    EventManager.TriggerEvent("Events.UIEvents.MoveCloth1Strings", false);
                    Utils.MoveAnim(Cloth[0], Cloth[0].localPosition, Vector3.zero, (STITCH_TIME - 0.2f), () => { Cloth[0].gameObject.SetActive(false); });
                }
                else
                {
                    SoundManager.PlayOneShot(GuideAudio[2]);
                }
                break;
            // Entered after the top side is sewn. It shows the first crack and the shadow that
            // FillCotton fades in.
            case DesignStep.cotton:
                SoundManager.PlayOneShot(GuideAudio[1]);
                _lineOrder[10].gameObject.SetActive(false);
                _crackParts.Peek().gameObject.SetActive(true);
                _shadow.gameObject.SetActive(true);
                break;
        }
    }

    private void SavePillow()
    {
        StartCoroutine(DoSavePillow());
    }

    IEnumerator DoSavePillow()
    {
        // Deselects any sticker first, so drag and handler are off during the capture.
        OnClickNone(null);
        for (int i = 0; i < _all.Count; i++)
        {
            Material m = _all[i].GetComponent<SpriteRenderer>().material;
            Vector4 scale = PillowDesignUIManager.Instance.transform.localScale * 100f;
            // Shifts the clip rectangle one unit left before scaling. At factor 1, x goes from
            // -0.59 to -1.59. With no stickers, _realSize stays unchanged.
            _realSize = new Vector4((DEFAULT_SIZE.x - 1f) * scale.x, DEFAULT_SIZE.y * scale.y, DEFAULT_SIZE.z * scale.x, DEFAULT_SIZE.w * scale.y);
            m.SetVector("_ClipRect", _realSize);
        }
        EventManager.TriggerEvent("Events.UIEvents.HandleRotateAnim", false);
        EventManager.TriggerEvent("Events.UIEvents.HandleZoomAnim", false);
        Camera.main.clearFlags = CameraClearFlags.Skybox;
        // Puts Cloth[1] at the origin, replacing any offset doneDesign applied, so the pillow sits
        // where the centred read expects it.
        Cloth[1].localPosition = Vector3.zero;
        SpriteRenderer sr = Cloth[1].Find("pillow_top").GetComponent<SpriteRenderer>();
        _transform.Find("BackGround").gameObject.SetActive(false);
        // ReadPixels needs the frame fully rendered, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        // Converts sprite bounds to pixels at 100 per unit, scaled by screen size over a 768 by
        // 1136 reference. Example: a width of 3.2 on a 1536-pixel screen gives 3.2*100*1536/768 =
        // 640.
        int width = Mathf.FloorToInt((sr.sprite.bounds.max.x - sr.sprite.bounds.min.x) * 100f * Screen.width / 768f);
        int height = Mathf.FloorToInt((sr.sprite.bounds.max.y - sr.sprite.bounds.min.y) * 100f * Screen.height / 1136f);
        Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        // Reads a rectangle of that size centred on the screen into the texture's corner.
        tex.ReadPixels(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height), 0, 0, false);
        tex.Apply();
        DataManager.Instance.PillowTexture = tex;
	
        // The texture is stored in DataManager before level progress is set and the map scene
        // loads.
        PayContentManager.Instance.SetLevelProgress(5);
        LoadingManager.Loading(Scenes.Map);
    }


    private void ChangeSubStep(SubStep step)
    {

    }

    private void ReachMaxPos()
    {
        GoToNextStep();
    }

    private void ShowNextGuide()
    {
        // Only one guide line shows at a time. A call while the current one is still active does
        // nothing.
        if (_currentGesture != null && _currentGesture.gameObject.activeSelf)
        {
            return;
        }
		// The same animator can recur in _lineOrder, so it is repositioned to _gesturePos[_steps]
		// on every use.
		Animator animator = _lineOrder[_steps];
        _currentGesture = animator.transform;
        animator.transform.localPosition = _gesturePos[_steps].localPosition;
        animator.gameObject.SetActive(true);
        _steps++;
    }

    //___________________________________________
    //**************Decorate***********
    private void UnloadSprite(Transform trans)
    {
        Sprite sprite = trans.GetComponentInChildren<SpriteRenderer>().sprite;
        // Decremented before UnloadRes runs, so a sprite whose last sticker this was reaches 0 and
        // is freed.
        _spriteCount[sprite]--;
        Logger.Warning("spriteName:" + sprite.name);
        int index = _all.IndexOf(trans);
        if (index != -1)
        {
            _all.RemoveAt(index);
        }

        // The sticker's own list decides which sprites are released and which list it leaves.
        if (_words.Contains(trans))
        {
            UnloadRes(ChangeSpriteType.Words, sprite.name);
		
            index = _words.IndexOf(trans);
            Destroy(trans.gameObject);
            if (index != -1)
            {
                _words.RemoveAt(index);
            }
        }
        else
        {
            UnloadRes(ChangeSpriteType.Decorate, sprite.name);
            index = _decorates.IndexOf(trans);
            Destroy(trans.gameObject);
            if (index != -1)
            {
                _decorates.RemoveAt(index);
            }
        }
    }

    private void AddBoxCollider(GameObject go)
    {
        // The trigger collider gives the handler and drag something to hit. The begin-drag hook
        // lets any sticker be picked by dragging.
        BoxCollider2D bc = go.AddComponent<BoxCollider2D>();
        bc.isTrigger = true;
        SpriteDrag drager = go.AddComponent<SpriteDrag>();
        drager.dragOffsetZ = 0f;
        drager.dragCheckUGUI = true;
        drager.OnBeginDragAction += OnStickersBeginDrag;
        EditSticker(go);
    }

    private void EditSticker(GameObject go)
    {
        _currentImg = go;
        SpriteDrag drager = _currentImg.GetComponent<SpriteDrag>();
        drager.enabled = true;
        // Removing before adding keeps exactly one end-drag subscription, even when the same
        // sticker is edited again.
        drager.OnEndDragAction -= OnStickerDragEnd;
        _handler.enabled = true;
        Input.multiTouchEnabled = true;
        _handler.col = go.GetComponent<BoxCollider2D>();
        _handler.Reset();
        drager.OnEndDragAction += OnStickerDragEnd;
    }

	/// <summary>
	/// Picks stickers by object name, which Instantiate derives from the Words or Decorate template
	/// names. The picked sticker moves to the end of _all so it sits on top.
	/// </summary>
	private void OnClick(SpriteLayerInputManager.TouchEvent evt)
	{
		Logger.Log(evt.pointerOnObject.name);
		string name = (evt.pointerOnObject.name);
		if (name.Contains("Words") || name.Contains("Decorate"))
		{
			GameObject go = evt.pointerOnObject;
			EditSticker(go);
			if (_all.Contains(go.transform))
			{
				_all.Remove(go.transform);
				_all.Add(go.transform);
			}
			UpdateSitckerLayerDepth();
		}
	}
	
	/// <summary>
	/// The event argument is not read, so DoSavePillow can pass null. The end-drag hook is removed
	/// here, so a deselected sticker is never deleted by a drop.
	/// </summary>
	public void OnClickNone (SpriteLayerInputManager.TouchEvent evt)
	{
		if (_currentImg != null)
		{
			SpriteDrag drager = _currentImg.GetComponent<SpriteDrag>();
			drager.OnEndDragAction -= OnStickerDragEnd;
			drager.enabled = false;
			_currentImg = null;
		}
		_handler.enabled = false;
	}
	
	private void OnStickersBeginDrag(SpriteDrag drag)
	{
		// Dragging an unselected sticker selects it first, then raises it to the top.
		if (drag.gameObject != _currentImg)
		{
			EditSticker(drag.gameObject);
		}
		if (_all.Contains(drag.transform))
		{
			_all.Remove(drag.transform);
			_all.Add(drag.transform);
		}
		UpdateSitckerLayerDepth();  
	}
	
	private void OnStickerDragEnd(SpriteDrag drager)
	{
		BoxCollider2D col = drager.GetComponent<BoxCollider2D>();
		// Builds the collider's world rectangle from its extents around the transform position.
		// Example: extents 0.5 at position (1, 2) give a rect from (0.5, 1.5), sized 1 by 1.
		Rect colwrap = new Rect(-col.bounds.extents.x, -col.bounds.extents.y,col.bounds.size.x,col.bounds.size.y);
		colwrap.x += col.transform.position.x;
		colwrap.y += col.transform.position.y;
		
		Rect selfwrap = new Rect(_realSize.x,_realSize.y,_realSize.z,_realSize.w);
		// A sticker dropped entirely outside the _realSize rectangle is deselected and deleted.
		if (col && !MathUtil.Intersect(ref colwrap,ref selfwrap))
		{
			OnClickNone(null);
			UnloadSprite(drager.transform);
		}
	}
	
	private void UpdateSitckerLayerDepth()
	{
		// Sets z = -i*0.0001 - 0.3. Example: i=0 gives -0.3 and i=2 gives -0.3002, so each later
		// entry gets a slightly smaller z.
		for (int i = 0; i < _all.Count; i++)
		{
			if (_all[i] != null)
			{
				Transform trans = _all[i];
				Vector3 pos = trans.localPosition;
				pos.z = -i * 0.0001f - 0.3f;
				trans.localPosition = pos;
			}
			else
			{
				// A destroyed Transform compares equal to null in Unity. The entry is removed and
				// the pass restarts, so the indices stay consistent.
				_all.RemoveAt(i);
				UpdateSitckerLayerDepth();
				break;
			}
		}
	}
	
	private void GoToNextStep()
	{
		switch (CurrentStep)
		{
			case DesignStep.clipart:
				CurrentStep = DesignStep.pen;
				// Hides the guide line shown for the side just finished.
				if (_steps > 0)
				{
					_lineOrder[_steps - 1].gameObject.SetActive(false);

				}
				break;
			case DesignStep.pen:
				if (_steps > 0)
				{
					_lineOrder[_steps - 1].gameObject.SetActive(false);
				}
				int index = (int)CurrentSubStep;
				index++;
				// Example: left is 3, and 3+1 = 4 equals POS_COUNT, so the index wraps to 0.
				index = index == POS_COUNT ? 0 : index;
				if (index == 0)
				{
					// All four sides are done: the cloth counts as complete and the scissor step
					// starts from the bottom side.
					_clothComplete++;
					SoundManager.PlayOneShot("common/8");
					CurrentSubStep = SubStep.bottom;
					CurrentStep = DesignStep.scissor;
				}
				else
				{
					EventManager.TriggerEvent("Events.UIEvents.MovePen");
					CurrentSubStep = (SubStep)index;
					CurrentStep = DesignStep.clipart;
				}
				break;
			case DesignStep.scissor:

				// Both cloths are cut. The sub step is set before the step, so ChangeStep for
				// needle sees bottom.
				if (_clothComplete == CLOTH_COUNT)
				{
					CurrentSubStep = SubStep.bottom;
					CurrentStep = DesignStep.needle;
				}
				else
				{
					EventManager.TriggerEvent("Events.UIEvents.ResetStrings");
					CurrentStep = DesignStep.clipart;
				}
				
				break;
			case DesignStep.cotton:
				CurrentStep = DesignStep.needle;
				break;
			case DesignStep.needle:
				// After the top side, the step changes to cotton before the sub step becomes left.
				// The later return to needle therefore sees left and only plays audio.
				if (CurrentSubStep == SubStep.top)
				{
					CurrentStep = DesignStep.cotton;
					CurrentSubStep = SubStep.left;
				}
				else
				{
					if (_steps>0)
					{
						_lineOrder[_steps - 1].gameObject.SetActive(false);
					}
					// Advances bottom to right, then right to top.
					index = (int)CurrentSubStep;
					index++;
					CurrentSubStep = (SubStep)index;
				}
				break;
			case DesignStep.Oher:
				break;
		}
	}

    //锁线步骤
    private void CutCloth(Transform trans)
    {
        // Cuts count only during the scissor step. Pieces that are already fully transparent are
        // ignored.
        if (CurrentStep != DesignStep.scissor)
        {
            return;
        }

        SpriteRenderer sr = trans.GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            return;
        }
        if (sr.color.a == 0f)
        {
            return;
        }
        SoundManager.PlayOneShot(ScissorsAudio);

        EventManager.TriggerEvent("Events.UIEvents.PlayClothPiecesParticle");
        Color color = sr.color;
        // Each call removes 0.01 alpha, clamped at 0. Starting from 1, about a hundred calls empty
        // a piece, which is then counted and hidden.
        color.a -= 0.01f;
        color.a = color.a < 0 ? 0 : color.a;
        sr.color = color;

        //判断是否完成
        if (color.a == 0f)
        {
            ClothPartDone++;
            trans.gameObject.SetActive(false);
        }
    }


    //填充棉花
    private void FillCotton(Transform trans)
    {
        // Each cotton piece is hidden once it is used.
        trans.gameObject.SetActive(false);
		
        Color color = _shadow.color;
        // Starting from alpha 0, six fills give 1.002, which passes the check. The strings then
        // hide and the flow returns to needle.
        color.a += 0.167f;
        _shadow.color = color;

        if (color.a >= 1f)
        {
            _strings.gameObject.SetActive(false);
            GoToNextStep();
        }
    }

    /// <summary>
    /// 播放针声
    /// </summary>
    private void PlayNeedleSound()
    {
        SoundManager.PlayOneShot(NeedleAudio);
    }


    /// <summary>
    /// 完成设计，翻面
    /// </summary>
    private void doneDesign()
    {
        // Shifts Cloth[1] one unit along x. DoSavePillow later puts it back at the origin.
        Cloth[1].localPosition = new Vector3(1f, 0f, 0f);
    }

    /// <summary>
    /// 缝裂缝
    /// </summary>
    private void MendCloth(Transform trans)
    {
        //记录完成时间 0.5s
        if (!_isStitching)
        {
            _isStitching = true;
            // Uses real time, so Time.timeScale does not affect the hold.
            _currentTime = Time.realtimeSinceStartup;
        }
        else
        {
            float deltaTime = Time.realtimeSinceStartup;
            // A call at least STITCH_TIME after the first one closes the front crack. Example: a
            // hold starting at 10.0 ignores a call at 10.3 and closes on one at 10.6.
            if (deltaTime - _currentTime >= STITCH_TIME)
            {
                _isStitching = false;
                PlayNeedleSound();
                _crackParts.Dequeue().gameObject.SetActive(false);
                // After the last crack, the flow ends at Oher with the final audio. Otherwise the
                // next crack is shown.
                if (_crackParts.Count == 0)
                {
                    CurrentStep = DesignStep.Oher;
                    SoundManager.PlayOneShot(GuideAudio[3]);
                }
                else
                {
                    _crackParts.Peek().gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// 重置当前任务&&清除当前装饰品
    /// </summary>
    private void ResetPillow()
    {
        // Clears only the category of the current type.
        ChangeSpriteType type = GetChangeSpriteType(_currentType);
        switch (type)
        {
            case ChangeSpriteType.Color:
                _colorRender.sprite = null;
                _shadow.gameObject.SetActive(true);
                break;
            case ChangeSpriteType.Type:
                _typeRender.sprite = null;
                _shadow.gameObject.SetActive(true);
                break;
            case ChangeSpriteType.Words:
                var words = _words;

                for (int i = 0; i < words.Count; i++)
                {
                    _all.Remove(words[i]);
                    Destroy(words[i].gameObject);
                }
                words.Clear();
                EventManager.TriggerEvent("Events.UIEvents.HandleRotateAnim", false);
                EventManager.TriggerEvent("Events.UIEvents.HandleZoomAnim", false);
                break;
            case ChangeSpriteType.Decorate:
                var decorate = _decorates;
                for (int i = 0; i < decorate.Count; i++)
                {
                    _all.Remove(decorate[i]);
                    Destroy(decorate[i].gameObject);
                }
                decorate.Clear();
                EventManager.TriggerEvent("Events.UIEvents.HandleRotateAnim", false);
                EventManager.TriggerEvent("Events.UIEvents.HandleZoomAnim", false);
                break;
        }
        // Called with no name, so every sprite of the category is destroyed. Clearing
        // _currentSubType lets the same sub type be picked again.
        UnloadRes(type);
        _currentSubType = string.Empty;
    }

    private PillowDesignType GetTypeByString(string type)
    {
        // CompareTo returns 0 for equal strings. Checks run in array order, and None is returned
        // when nothing matches.
        if (type.CompareTo(PILLOW_DESIGN_ORDER[0]) == 0)
        {
            return PillowDesignType.clipart;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[1]) == 0)
        {
            return PillowDesignType.pen;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[2]) == 0)
        {
            return PillowDesignType.scissor;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[3]) == 0)
        {
            return PillowDesignType.cotton;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[4]) == 0)
        {
            return PillowDesignType.needle;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[5]) == 0)
        {
            return PillowDesignType.color;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[6]) == 0)
        {
            return PillowDesignType.type;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[7]) == 0)
        {
            return PillowDesignType.figure;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[8]) == 0)
        {
            return PillowDesignType.word;
        }

        if (type.CompareTo(PILLOW_DESIGN_ORDER[9]) == 0)
        {
            return PillowDesignType.decorate;
        }
        return PillowDesignType.None;
    }

    private ChangeSpriteType GetChangeSpriteType(PillowDesignType type)
    {
        // Type and figure share the Type category and _typeRender. Clipart, pen, scissor, cotton,
        // needle and None map to None.
        switch (type)
        {
            case PillowDesignType.color:
                return ChangeSpriteType.Color;
            case PillowDesignType.type:
            case PillowDesignType.figure:
                return ChangeSpriteType.Type;
            case PillowDesignType.word:
                return ChangeSpriteType.Words;
            case PillowDesignType.decorate:
                return ChangeSpriteType.Decorate;
            default:
                return ChangeSpriteType.None;
        }
    }

    private bool HaveHighlightShadow()
    {
        // Uses a substring test, so a sub type "13" contains "3" and also hides the shadow. Figure
        // and all other types always return true.
        if (_currentType == PillowDesignType.type)
        {
            for (int i = 0; i < FUR_PILLOW.Length; i++)
            {
                if (_currentSubType.Contains(FUR_PILLOW[i]))
                {
                    return false;
                }
            }
            return true;
        }
        return true;
    }
}
