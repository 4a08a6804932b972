/*
 * Runs the party-decoration scene. The player picks a room area, the view zooms to it, and picking
 * a style loads a sprite into that part's SpriteRenderer. The decorated hierarchy is kept in
 * DataManager across scene loads, so a return visit reuses it instead of the scene's own copy.
 * Saving first zooms out and, on the first save, tours three areas before recording level progress
 * 4 and loading the map. The current type and style are static and survive scene changes;
 * ChooseFirstType and the save path reset the style.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;

public class PartyDecorateSceneManager : NormalSceneManager
{
    public enum PartyDecorateType
    {
        None = -1,
        MainPart_Ballon,
        MainPart_Pillow,
        MainPart_Toy,
        Food_TableCloth,
        Food_Streamer,
        Food_Objects,
        UpStair_Flag,
        UpStair_Top,
        UpStair_Ballon,
    }

    /// <summary>
    /// Indexed by PartyDecorateType value. MainPart_Ballon is 0, so each enum value maps to the
    /// string at its position, and None has no entry.
    /// </summary>
    public static readonly string[] PARTY_DEC_ORDER = new string[]
    {
        "mp_bl","mpz_plw","mp_ty","food_tab","food_st","food_pl","up_flg","up_st","up_bl"
    };

    public Transform MainPart;
    public Transform FoodTable;
    public Transform Upstair;

    public Transform ZoomPositions;
    private Transform _mpPos;
    private Transform _foodPos;
    private Transform _upPos;

    public static PartyDecorateSceneManager Instance;

    private Transform _viewZone;
    /// <summary>
    /// Zoom-in scale and the duration in seconds of every view tween.
    /// </summary>
    private const float MAX_ZOOM_SIZE = 1.3f;
    private const float ZOOM_TIME = 0.5f;
    private bool _isZoomIn = false;

    private Dictionary<PartyDecorateType, SpriteRenderer> _changeParts =
                new Dictionary<PartyDecorateType, SpriteRenderer>();

    public static PartyDecorateType CurrentType
    {
        get
        {
            return _currentType;
        }
    }

    private static PartyDecorateType _currentType = PartyDecorateType.None;

    /// <summary>
    /// Seconds each toured area stays on screen. _viewProgress is the enum value of the next area
    /// to show.
    /// </summary>
    private const int SHOW_TIME = 2;
    private int _viewProgress = 0;
    private bool _isShowing = false;

    public static string CurrentSubType
    {
        get
        {
            return _currentSubType;
        }
    }

    private static string _currentSubType = string.Empty;

    public static string CurrentTypeString
    {
        get
        {
            if (_currentType != PartyDecorateType.None)
            {
                return PARTY_DEC_ORDER[(int)_currentType];
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// _needShowArea is cleared after the first tour so later saves skip it. A _step of 3 makes the
    /// tour visit 0, 3 and 6, one type per area group.
    /// </summary>
    private bool _needShowArea = true;
    private int _step = 3;

    protected override void Awake()
    {
        DataManager.Instance.CurrentModuleType = ModuleType.kPartyDecoration;
        base.Awake();

        InitBG();

        Instance = this;
        InitTrans();
        InitPart();
    }

    private void InitBG()
    {
        Transform trans = DataManager.Instance.PartyDecoration;
        if (trans != null)
        {
            // DestroyImmediate removes the scene's own copy now rather than at end of frame, so
            // later lookups by the name PartyDecoration find only the kept hierarchy.
            DestroyImmediate(_transform.Find("PartyDecoration").gameObject);
            trans.SetParent(_transform);
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.gameObject.SetActive(true);
            MainPart = trans.Find("sofa");
            FoodTable = trans.Find("foodtable");
            Upstair = trans.Find("upstairs");
        }
        else
        {
            // First visit: the scene's copy becomes a hidden DontDestroyOnLoad original, and a
            // clone named PartyDecoration takes its place in the scene to be decorated.
            DataManager.Instance.OriginPartyDec =
                _transform.Find("PartyDecoration");
            DataManager.Instance.OriginPartyDec.name =
                "PartyDecorationOrigin";
            DataManager.Instance.PartyDecoration
                = Instantiate(DataManager.Instance.OriginPartyDec);
            trans = DataManager.Instance.PartyDecoration;
            trans.name = "PartyDecoration";
            MainPart = trans.Find("sofa");
            FoodTable = trans.Find("foodtable");
            Upstair = trans.Find("upstairs");
            trans.SetParent(DataManager.Instance.OriginPartyDec.parent);
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            DataManager.Instance.OriginPartyDec.SetParent(null);
            DataManager.Instance.OriginPartyDec.gameObject.SetActive(false);
            DontDestroyOnLoad(DataManager.Instance.OriginPartyDec);
        }
    }

    protected override void addListener()
    {
        base.addListener();
        EventManager.AddListener("Events.ViewEvents.ResetPartyDecoration", resetPartyDecoration);
        EventManager.AddListener<bool>("Events.ViewEvents.ZoomOutViewZone", ZoomViewZone);
        EventManager.AddListener("Events.ViewEvents.SaveDecoration", SaveDecoration);
    }

    protected override void removeListener()
    {
        base.removeListener();
        EventManager.RemoveListener("Events.ViewEvents.ResetPartyDecoration", resetPartyDecoration);
        EventManager.RemoveListener<bool>("Events.ViewEvents.ZoomOutViewZone", ZoomViewZone);
        EventManager.RemoveListener("Events.ViewEvents.SaveDecoration", SaveDecoration);
    }

    protected override void ShowBeginAnim()
    {
        ShowTalkingAnim("dora_m3_letsdeco", 0, null, null);
    }

    private void InitTrans()
    {
        _mpPos = ZoomPositions.Find("Bottom/MPPos");
        _foodPos = ZoomPositions.Find("TopLeft/FoodPos");
        _upPos = ZoomPositions.Find("TopRight/UPPos");

        // Three parents up from Bottom/MPPos is ZoomPositions' parent, so _viewZone is the
        // PartyDecoration sibling of ZoomPositions, found after InitBG has replaced or created it.
        _viewZone = _mpPos.parent.parent.parent.Find("PartyDecoration");
    }

    private void InitPart()
    {
        _changeParts.Add(PartyDecorateType.MainPart_Ballon,
            MainPart.Find("mp_bl").GetComponent<SpriteRenderer>());
        _changeParts.Add(PartyDecorateType.MainPart_Pillow,
             MainPart.Find("mpz_plw").GetComponent<SpriteRenderer>());
        _changeParts.Add(PartyDecorateType.MainPart_Toy,
             MainPart.Find("mp_ty").GetComponent<SpriteRenderer>());

        // Upstairs child names use an upstair_ prefix rather than the up_ strings in
        // PARTY_DEC_ORDER.
        _changeParts.Add(PartyDecorateType.UpStair_Ballon,
            Upstair.Find("upstair_bl").GetComponent<SpriteRenderer>());
        _changeParts.Add(PartyDecorateType.UpStair_Flag,
             Upstair.Find("upstair_flg").GetComponent<SpriteRenderer>());
        _changeParts.Add(PartyDecorateType.UpStair_Top,
             Upstair.Find("upstair_st").GetComponent<SpriteRenderer>());

        _changeParts.Add(PartyDecorateType.Food_Objects,
            FoodTable.Find("food_pl").GetComponent<SpriteRenderer>());
        _changeParts.Add(PartyDecorateType.Food_Streamer,
            FoodTable.Find("food_st").GetComponent<SpriteRenderer>());
        _changeParts.Add(PartyDecorateType.Food_TableCloth,
               FoodTable.Find("food_tab").GetComponent<SpriteRenderer>());
    }

    protected override void ChooseFirstType(string typeName)
    {
        _currentType = GetTypeByString(typeName);
        // Clearing the style means the first style picked in a newly chosen area always loads,
        // even if it matches the last one.
        _currentSubType = string.Empty;
        Logger.Log("FirstType:" + typeName);
        ZoomViewZone(true);
    }

    protected override void ChooseSecondType(string typeName)
    {
        ChangeSpriteType type = GetChangeSpriteType(_currentType);

        // Picking the style just picked for this part does nothing, avoiding a reload.
        if (_currentSubType == typeName)
        {
            return;
        }

        Logger.Log("SecondType:" + typeName);

        _currentSubType = typeName;

        // The callback reads _currentType when it runs and takes the sprite, by the name it
        // receives, from AllSprites for this type.
        loadRes(type, CurrentTypeString, _currentSubType, null, delegate(string resName)
        {
            _changeParts[_currentType].sprite
                        = DataManager.Instance.AllSprites[type][resName];
        });
    }

    protected override bool UnloadRes(ChangeSpriteType type,
                                  string resName = "")
    {
        // Returns false when nothing was ever loaded for this type, and true otherwise.
        if (DataManager.Instance.AllSprites.ContainsKey(type) == false)
        {
            return false;
        }

        Dictionary<string, Sprite> dic = DataManager.Instance.AllSprites[type];
        List<string> keys = new List<string>();
        // An empty name unloads every sprite of the type; a given name keeps only that sprite and
        // unloads the rest.
        if (string.IsNullOrEmpty(resName))
        {
            foreach (KeyValuePair<string, Sprite> item in dic)
            {
                Destroy(item.Value.texture);
                Destroy(item.Value);
            }
            dic.Clear();
        }
        else
        {
            foreach (KeyValuePair<string, Sprite> item in dic)
            {
                if (item.Key.CompareTo(resName) != 0)
                {
                    // Keys are gathered here and removed after the loop, because a Dictionary
                    // cannot be changed while it is being enumerated.
                    keys.Add(item.Key);

                    Destroy(item.Value.texture);
                    Destroy(item.Value);
                }
            }
        }

        for (int i = 0, count = keys.Count; i < count; i++)
        {
            dic.Remove(keys[i]);
        }
        //residual assets
        Resources.UnloadUnusedAssets();

        return true;
    }

    private void ZoomViewZone(bool isZoomIn)
    {
        ZoomViewZone(isZoomIn, null);
    }

    private void ZoomViewZone(bool isZoomIn, System.Action cb)
    {
        _isZoomIn = isZoomIn;

        if (isZoomIn)
        {
            // The callback fires when the scale tween ends; both tweens last ZOOM_TIME. For None
            // the zone scales but does not move.
            _viewZone.DOScale(MAX_ZOOM_SIZE, ZOOM_TIME).OnComplete(delegate
            {
                if (cb != null)
                {
                    cb();
                }
            });

            switch (_currentType)
            {
                case PartyDecorateType.MainPart_Ballon:
                case PartyDecorateType.MainPart_Pillow:
                case PartyDecorateType.MainPart_Toy:
                    _viewZone.DOMove(_mpPos.position, ZOOM_TIME);
                    break;
                case PartyDecorateType.Food_TableCloth:
                case PartyDecorateType.Food_Streamer:
                case PartyDecorateType.Food_Objects:
                    // Food and upstairs areas also tell the UI to move the second panel: true for
                    // food, false for upstairs.
                    EventManager.TriggerEvent("Events.UIEvents.Move2ndPanel", true);
                    _viewZone.DOMove(_foodPos.position, ZOOM_TIME);
                    break;
                case PartyDecorateType.UpStair_Flag:
                case PartyDecorateType.UpStair_Top:
                case PartyDecorateType.UpStair_Ballon:
                    EventManager.TriggerEvent("Events.UIEvents.Move2ndPanel", false);
                    _viewZone.DOMove(_upPos.position, ZOOM_TIME);
                    break;
            }
        }
        else
        {
            _viewZone.DOScale(1f, ZOOM_TIME).OnComplete(delegate
            {
                if (cb != null)
                {
                    cb();
                }
            });
            _viewZone.DOLocalMove(Vector3.zero, ZOOM_TIME);
        }
    }

    private void SaveDecoration()
    {
        // Records progress 4, clears the style and stores the decorated root (the parent of sofa)
        // for the next visit before loading the map.
        System.Action saveAndNext = delegate
        {
            PayContentManager.Instance.SetLevelProgress(4);
            _currentSubType = string.Empty;
            DataManager.Instance.PartyDecoration = MainPart.parent;
            LoadingManager.Loading(Scenes.Map);
        };

        // A save made while the tour is running goes straight to the map.
        if (_isShowing)
        {
            saveAndNext();
            return;
        }
        // A first save made while zoomed in zooms out, then ShowArea visits types 0, 3 and 6, each
        // zoomed for two seconds. At 9 it waits two more seconds, clears _isShowing and
        // _needShowArea and calls back here. This now reaches saveAndNext, because the last
        // zoom-out left _isZoomIn false.
        _viewProgress = 0;
        if (_isZoomIn)
        {
            ZoomViewZone(false, delegate { PreShowArea(); });
        }
        else if (_needShowArea)
        {
            PreShowArea();
        }
        else
        {
            saveAndNext();
        }
    }

    private void PreShowArea()
    {
        _isShowing = true;
        EventManager.TriggerEvent("Events.UIEvents.HideUI");
        StartCoroutine(ShowArea());
    }

    private IEnumerator ShowArea()
    {
        if (_viewProgress > 6)
        {
            yield return new WaitForSeconds(SHOW_TIME);
            _isShowing = false;
            _needShowArea = false;
            SaveDecoration();
            yield break;
        }
        // Overwrites _currentType so that ZoomViewZone picks this area.
        _currentType = (PartyDecorateType)_viewProgress;
        ZoomViewZone(true);
        yield return new WaitForSeconds(SHOW_TIME);
        // The next step starts only once the zoom-out scale tween finishes.
        ZoomViewZone(false, delegate { _viewProgress += _step; StartCoroutine(ShowArea()); });
    }

    private void resetPartyDecoration()
    {
        _currentSubType = string.Empty;
        // _currentType must not be None here, since None has no entry in _changeParts.
        _changeParts[_currentType].sprite = null;
        ChangeSpriteType type = GetChangeSpriteType(_currentType);
        UnloadRes(type, string.Empty);
    }

    private ChangeSpriteType GetChangeSpriteType(PartyDecorateType type)
    {
        // Offsets the enum value by 12: MainPart_Ballon (0) gives 12 and UpStair_Ballon (8) gives
        // 20.
        int index = (int)type;
        index += 12;
        return (ChangeSpriteType)index;
    }

    private PartyDecorateType GetTypeByString(string type)
    {
        // Checks the string against PARTY_DEC_ORDER in order; a string that matches none gives
        // None.
        if (type.CompareTo(PARTY_DEC_ORDER[0]) == 0)
        {
            return PartyDecorateType.MainPart_Ballon;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[1]) == 0)
        {
            return PartyDecorateType.MainPart_Pillow;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[2]) == 0)
        {
            return PartyDecorateType.MainPart_Toy;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[3]) == 0)
        {
            return PartyDecorateType.Food_TableCloth;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[4]) == 0)
        {
            return PartyDecorateType.Food_Streamer;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[5]) == 0)
        {
            return PartyDecorateType.Food_Objects;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[6]) == 0)
        {
            return PartyDecorateType.UpStair_Flag;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[7]) == 0)
        {
            return PartyDecorateType.UpStair_Top;
        }
        else if (type.CompareTo(PARTY_DEC_ORDER[8]) == 0)
        {
            return PartyDecorateType.UpStair_Ballon;
        }
        return PartyDecorateType.None;
    }
}
