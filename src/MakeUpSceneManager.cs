/*
 * Drives the make-up scene. A first choice picks a category by its name in MAKE_UP_ORDER, and a
 * second choice picks a variant within that category. Categories before hair are painted onto
 * RenderTexturePainter canvases with a MakeupTool, so their variant sprites are loaded from
 * streaming assets into a static per-category cache, which is trimmed to the sprites in use once
 * the loads finish. Hair, headwear, earrings and necklace instead swap character sprites through
 * loadRes and ChangeSprite and play matching particles. Static getters expose the current type,
 * subtype, tool sprite and cached textures, and event listeners reset canvases or sprite swaps,
 * toggle the eye animation and save the character before leaving for the map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MakeUpSceneManager : NormalSceneManager
{
    /// <summary>
    /// Number of sprites a lip variant loads (upper and lower); the load counter in
    /// ChooseSecondType waits for this many callbacks before trimming the cache.
    /// </summary>
    private const int LIPS_PART_COUNT = 2;
    /// <summary>
    /// Eyeshadow loads the open-eye sprite and its closed-eye partner, so two callbacks must arrive
    /// before the cache is trimmed.
    /// </summary>
    private const int EYESHADOW_PART_COUNT = 2;

    /// <summary>
    /// Values double as indices into MAKE_UP_ORDER and into Tools, so their order must stay in step
    /// with both; values below hair are painted with a tool, and hair and above swap sprites.
    /// </summary>
    public enum MakeUpType
    {
        None = -1,
        eyeshadow = 0,
        brow = 1,
        eyeliners = 2,
        eyelash = 3,
        blusher = 4,
        lips = 5,
        hair = 6,
        headwear = 7,
        earrings = 8,
        necklace = 9,
    };

    /// <summary>
    /// Category names indexed by MakeUpType; they are matched against incoming type strings by
    /// GetTypeByString, used as folder names in asset paths and passed as names to ChangeSprite.
    /// </summary>
    public static readonly string[] MAKE_UP_ORDER = new string[]
    {
        "eyeshadow",
        "brow",
        "eyeliners",
        "eyelash",
        "blusher",
        "lips",
        "hair",
        "headwear",
        "earrings",
        "necklace"
    };

    /// <summary>
    /// Hair variant suffixes (the text after the first underscore of the subtype) for which the
    /// right earring is hidden; CheckNeedHideRightEarring checks them by exact match.
    /// </summary>
    public static readonly string[] NEED_HIDE_RIGHT_EARRING = new string[]
    {
        "3","4","7","8","10","11","13","14","17","20","22","23"
    };

    public static MakeUpSceneManager Instance;

    /// <summary>
    /// Set true only when eyeshadow is the chosen first type; it is static, so it is shared with
    /// other code rather than tied to one instance.
    /// </summary>
    public static bool NeedCloseEye = false;

    /// <summary>
    /// Indexed by (int)MakeUpType, so entries 0 to 5 must be the tools for eyeshadow through lips
    /// in enum order; InitCanvas fills in their canvases.
    /// </summary>
    public List<MakeupTool> Tools;
    
    /// <summary>
    /// Filled by InitParticles with keys hair through necklace only; earrings holds two systems
    /// (left, right), the others one each.
    /// </summary>
    private Dictionary<MakeUpType, List<ParticleSystem>> _particles = new Dictionary<MakeUpType, List<ParticleSystem>>();

    /// <summary>
    /// Static, so the chosen type outlives this component and the static getters can read it
    /// without an instance.
    /// </summary>
    private static MakeUpType _currentType = MakeUpType.None;
    public static MakeUpType CurrentType { get { return _currentType; } }
        
    /// <summary>
    /// Maps the current type to its MAKE_UP_ORDER name, or an empty string when nothing is chosen;
    /// used to build asset folder paths.
    /// </summary>
    public static string CurrentTypeString
    {
        get
        {
            if (_currentType == MakeUpType.None)
            {
                return String.Empty;
            }
            else
            {
                return MAKE_UP_ORDER[(int)_currentType];
            }
        }
    }

    /// <summary>
    /// Variant key chosen by ChooseSecondType; most paths split it at the underscore and expect
    /// exactly two parts.
    /// </summary>
    private static string _currentSubType = String.Empty;
    public static string CurrentSubType { get { return _currentSubType; } }

    /// <summary>
    /// Tool sprite loaded asynchronously from streaming assets; it stays null until the load
    /// completes and is destroyed together with its texture before being replaced.
    /// </summary>
    private static Sprite _makeUpTool;

    public static Sprite GetToolSprite()
    {
        return _makeUpTool;
    }

    /// <summary>
    /// Builds the upper and lower lip keys from the subtype, e.g. 'lip_3' gives 'lip_up_3' and
    /// 'lip_down_3', and returns the cached textures found for them in that order. A subtype
    /// without exactly one underscore logs an error and yields an empty list, and a key still
    /// loading is left out.
    /// </summary>
    public static List<Texture> GetlipsSprites()
    {
        string[] splitedString = _currentSubType.Split('_');

        List<Texture> sprites = new List<Texture>();

        if (splitedString.Length != 2)
        {
            Logger.Error("type:" + _currentSubType + " is not right");
            return sprites;
        }

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(splitedString[0]);
        stringBuilder.Append("_up_");
        stringBuilder.Append(splitedString[1]);

        string up = stringBuilder.ToString();

        stringBuilder.Length = 0;
        stringBuilder.Append(splitedString[0]);
        stringBuilder.Append("_down_");
        stringBuilder.Append(splitedString[1]);

        string down = stringBuilder.ToString();

        if(_makeUpSprite[MakeUpType.lips].ContainsKey(up))
        {
            sprites.Add(_makeUpSprite[_currentType][up].texture);
        }
        if (_makeUpSprite[MakeUpType.lips].ContainsKey(down))
        {
            sprites.Add(_makeUpSprite[_currentType][down].texture);
        }

        return sprites;
    }

    /// <summary>
    /// Returns the open-eye texture keyed by the subtype itself and the closed-eye one keyed with
    /// '_c_' inserted, e.g. 'shadow_2' and 'shadow_c_2'; missing keys are skipped, so the list may
    /// hold zero, one or two textures.
    /// </summary>
    public static List<Texture> GetEyeShadowSprite()
    {
        string[] splitedString = _currentSubType.Split('_');

        List<Texture> sprites = new List<Texture>();

        if (splitedString.Length != 2)
        {
            Logger.Error("type:" + _currentSubType + " is not right");
            return sprites;
        }

        StringBuilder stringBuilder = new StringBuilder();
        string origin = _currentSubType;
        stringBuilder.Append(splitedString[0]);
        stringBuilder.Append("_c_");
        stringBuilder.Append(splitedString[1]);

        string close = stringBuilder.ToString();
        if (_makeUpSprite[MakeUpType.eyeshadow].ContainsKey(origin))
        {
            sprites.Add(_makeUpSprite[_currentType][origin].texture);
        }
        if (_makeUpSprite[MakeUpType.eyeshadow].ContainsKey(close))
        {
            sprites.Add(_makeUpSprite[_currentType][close].texture);
        }

        return sprites;
    }

    /// <summary>
    /// Per-category cache of loaded variant sprites; ChooseSecondType adds entries as loads finish,
    /// and RemoveUnusedSprite destroys all but the ones in use.
    /// </summary>
    private static Dictionary<MakeUpType, Dictionary<string, Sprite>> _makeUpSprite = new Dictionary<MakeUpType, Dictionary<string, Sprite>>();
    public static Sprite GetMakeUpSprite()
    {
        return GetMakeUpSprite(_currentType, _currentSubType);
    }

    /// <summary>
    /// Returns null when the category has no cache yet or the key has not finished loading, so
    /// callers must handle a missing sprite.
    /// </summary>
    public static Sprite GetMakeUpSprite(MakeUpType majorType, string subYype)
    {
        if(_makeUpSprite.ContainsKey(majorType) && _makeUpSprite[majorType].ContainsKey(subYype))
        {
            return _makeUpSprite[majorType][subYype];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// True for eyeshadow through lips (0 to 5), the painted categories; it is also true for None
    /// (-1), since that value is below hair too.
    /// </summary>
    public static bool CheckHaveTool()
    {
        return (int)_currentType < (int)MakeUpType.hair;
    }

    /// <summary>
    /// Sets the module type before base.Awake runs, then publishes Instance and wires the tool
    /// canvases and particles.
    /// </summary>
    protected override void Awake()
    {
        DataManager.Instance.CurrentModuleType = ModuleType.kMakeUp;
        base.Awake();
        Instance = this;
        InitCanvas();
        InitParticles();
    }

    /// <summary>
    /// Each listener added here must have a matching removal with the same name and signature in
    /// removeListener, pair by pair.
    /// </summary>
    protected override void addListener()
    {
        base.addListener();
        EventManager.AddListener("Events.ViewEvents.ResetRenderTexturePainter", ResetCanvas);
        EventManager.AddListener("Events.ViewEvents.ResetCharacterMakeUp", ResetChangeSpriteMakeUp);
        EventManager.AddListener<bool>("Events.ViewEvents.SetDoraEyeState", SetDoraEyeState);
        EventManager.AddListener("Events.ViewEvents.SaveMainCharacter", SaveMainCharacter);
        EventManager.AddListener<RenderTexturePainter, RenderTexturePainter>("Events.ViewEvents.GetCurrentRenderTexturePainter", GetCurrentRenderTexturePainter);
    }

    protected override void removeListener()
    {
        base.removeListener();
        EventManager.RemoveListener("Events.ViewEvents.ResetRenderTexturePainter", ResetCanvas);
        EventManager.RemoveListener("Events.ViewEvents.ResetCharacterMakeUp", ResetChangeSpriteMakeUp);
        EventManager.RemoveListener<bool>("Events.ViewEvents.SetDoraEyeState", SetDoraEyeState);
        EventManager.RemoveListener("Events.ViewEvents.SaveMainCharacter", SaveMainCharacter);
        EventManager.RemoveListener<RenderTexturePainter, RenderTexturePainter>("Events.ViewEvents.GetCurrentRenderTexturePainter", GetCurrentRenderTexturePainter);
    }

    private void InitCanvas()
    {
        // Points each painted tool at the canvas it draws on, found under the character's face
        // hierarchy; a wrong path makes Find return null and the GetComponent call throw.
        Tools[(int)MakeUpType.blusher].PainterCanvas = CurrentCharacter.Find("root/body/face/face/face/blusherCanvas").GetComponent<RenderTexturePainter>();

        Tools[(int)MakeUpType.brow].PainterCanvas = CurrentCharacter.Find("root/body/face/brow/brow/browCanvas").GetComponent<RenderTexturePainter>();

        Tools[(int)MakeUpType.eyelash].PainterCanvas = CurrentCharacter.Find("root/body/face/lash/lash/eyelashCanvas").GetComponent<RenderTexturePainter>();

        Tools[(int)MakeUpType.eyeliners].PainterCanvas = CurrentCharacter.Find("root/body/face/lash/lash/eyelinersCanvas").GetComponent<RenderTexturePainter>();

        // Eyeshadow and lips have a second canvas, the closed-eye layer and the lower lip;
        // ChooseSecondType copies both canvases into the current painters.
        Tools[(int)MakeUpType.eyeshadow].PainterCanvas = CurrentCharacter.Find("root/body/face/lash/eyeShadowCanvas").GetComponent<RenderTexturePainter>();
        Tools[(int)MakeUpType.eyeshadow].PainterCanvas2 = CurrentCharacter.Find("root/body/face/lash/eye_c/eyeCloseCanvas").GetComponent<RenderTexturePainter>();

        Tools[(int)MakeUpType.lips].PainterCanvas = CurrentCharacter.Find(@"root/body/face/mouth_u/mouth_u/mouth_u/upperlipCanvas").GetComponent<RenderTexturePainter>();
        Tools[(int)MakeUpType.lips].PainterCanvas2 = CurrentCharacter.Find(@"root/body/face/mouth_d/mouth_d/mouth_d/lowerlipCanvas").GetComponent<RenderTexturePainter>();
    }

    /// <summary>
    /// Walks MAKE_UP_ORDER from hair to its end, finding 'Particles/&lt;name&gt;' under this
    /// object; for earrings it finds 'Particles/earrings/left' and then rewrites the same builder
    /// to '.../right'.
    /// </summary>
    private void InitParticles()
    {
        List<ParticleSystem> l;
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = (int)MakeUpType.hair; i < MAKE_UP_ORDER.Length; i++)
        {
            l = new List<ParticleSystem>();

            stringBuilder.Length = 0;
            stringBuilder.Append("Particles/");
            stringBuilder.Append(MAKE_UP_ORDER[i]);
            if (i == (int)MakeUpType.earrings)
            {
                stringBuilder.Append("/left");
                l.Add(_transform.Find(stringBuilder.ToString()).GetComponent<ParticleSystem>());
                // Replace edits the builder in place and returns it, so the assignment keeps the
                // same builder.
                stringBuilder = stringBuilder.Replace("left", "right");
                l.Add(_transform.Find(stringBuilder.ToString()).GetComponent<ParticleSystem>());
            }
            else
            {
                l.Add(_transform.Find(stringBuilder.ToString()).GetComponent<ParticleSystem>());
            }

            // Add throws on a duplicate key, so this must run only once per instance.
            _particles.Add((MakeUpType)i, l);
        }
    }

    /// <summary>
    /// InitBrow runs after base.Start and relies on the brow tool found under MakeUpUIManager.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        InitBrow();
    }

    protected override void ShowBeginAnim()
    {
        ShowTalkingAnim("dora_m1_heymakeup", 0);
    }

    /// <summary>
    /// If the character's brow object is visible, hides it and has the brow tool draw the default
    /// brow instead, so brows start out as painted canvas content; the brow is reached from the
    /// '_head' part three parents up.
    /// </summary>
    private void InitBrow()
    {
        Transform brow = DataManager.Instance.PartsTransform["_head"].parent.parent.parent.Find("brow/brow/brow");
        if (brow.gameObject.activeSelf)
        {
            brow.gameObject.SetActive(false);
            MakeUpUIManager.Instance.transform.Find("AnchorRight/tool/browtool").GetComponent<MakeupTool>().DrawDefaultBrow();
        }
    }

    /// <summary>
    /// Records the category and whether the eyes close for it; for painted categories other than
    /// lips, it destroys the previous tool sprite and starts loading
    /// '&lt;prefix&gt;/tool/&lt;type&gt;tool.png'. Lips load their tool per colour in
    /// ChooseSecondType.
    /// </summary>
    protected override void ChooseFirstType(string type)
    {
        _currentType = GetTypeByString(type);
        NeedCloseEye = _currentType == MakeUpType.eyeshadow;
        if (CheckHaveTool() && _currentType != MakeUpType.lips)
        {
            if (_makeUpTool != null)
            {
                GameObject.Destroy(_makeUpTool.texture);
                GameObject.Destroy(_makeUpTool);
                _makeUpTool = null;
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(DataManager.getModulePrefix());
            stringBuilder.Append("/tool/");
            stringBuilder.Append(type);
            stringBuilder.Append("tool.png");
            // The sprite arrives in a callback, so GetToolSprite returns null until the load
            // completes.
            ResourcesLoader.Instance.loadStreamingAssets<Sprite>(stringBuilder.ToString(),
                (obj) =>
                {
                    _makeUpTool = obj as Sprite;
                });
        }
    }

    /// <summary>
    /// Picking the same variant again does nothing; ResetChangeSpriteMakeUp clears the subtype so
    /// that a reset variant can be chosen anew.
    /// </summary>
    protected override void ChooseSecondType(string type)
    {
        if (_currentSubType == type)
        {
            return;
        }
        _currentSubType = type;
        if (CheckHaveTool())
        {
            // Records which canvases ResetCanvas should clear; ResetCanvas checks each one for
            // null.
            _renderTexturePainter1 = Tools[(int)_currentType].PainterCanvas;
            _renderTexturePainter2 = Tools[(int)_currentType].PainterCanvas2;

            if (!_makeUpSprite.ContainsKey(_currentType))
            {
                Dictionary<string, Sprite> dict = new Dictionary<string, Sprite>();
                _makeUpSprite.Add(_currentType, dict);
            }

            // Loads one sprite and caches it under resName for the type chosen when the load
            // started. The callback runs even when loading fails, so the part counters still
            // advance.
            MakeUpType loadType = _currentType;
            Action<string, string, Action> loadMakeUpTexture = (path, resName, cb) =>
            {
                ResourcesLoader.Instance.loadStreamingAssets<Sprite>(path,
                    (obj) =>
                    {
                        if (obj != null && !_makeUpSprite[loadType].ContainsKey(resName))
                        {
                            obj.name = type;
                            _makeUpSprite[loadType].Add(resName, obj as Sprite);
                        }
                        if (cb != null)
                        {
                            cb();
                        }
                    });
            };

            // Loads only when the variant is not cached; a cached variant needs no reload, so the
            // cache is not trimmed either.
            if (!_makeUpSprite[_currentType].ContainsKey(type))
            {
                StringBuilder stringBuilder = new StringBuilder();
                if (_currentType == MakeUpType.lips)
                {
                    // The lip subtype must have exactly one underscore, because the tool sprite
                    // path and both lip halves are derived from its two parts.
                    string[] splitedString = type.Split('_');

                    if (splitedString.Length != 2)
                    {
                        Logger.Error("type:" + type + " is not right");
                        return;
                    }

                    stringBuilder.Append(DataManager.getModulePrefix());
                    stringBuilder.Append("/tool/");
                    stringBuilder.Append(type);
                    stringBuilder.Append("tool.png");
                    // Each lip colour has its own tool sprite. The old one is destroyed only after
                    // the new one arrives, so the UI never shows a destroyed sprite; the event
                    // tells the UI to refresh while lips are still the chosen type.
                    ResourcesLoader.Instance.loadStreamingAssets<Sprite>(stringBuilder.ToString(),
                        (obj) =>
                        {
                            Sprite oldSprite = _makeUpTool;
                            _makeUpTool = obj as Sprite;
                            if (oldSprite != null)
                            {
                                GameObject.Destroy(oldSprite.texture);
                                GameObject.Destroy(oldSprite);
                            }
                            if (_currentType == MakeUpType.lips)
                            {
                                EventManager.TriggerEvent("Events.UIEvents.SetMakeUpToolSprite");
                            }
                        });


                    // Builders rather than strings, because the counter callback closes over them
                    // before they are filled; both are complete before the second load starts,
                    // which is the only point where the counter can reach two.
                    StringBuilder resName = new StringBuilder();
                    StringBuilder resName2 = new StringBuilder();
                    int loadedCount = 0;
                    Action loadCb = () =>
                    {
                        loadedCount++;
                        if (loadedCount == LIPS_PART_COUNT)
                        {
                            RemoveUnusedSprite(loadType, resName.ToString(), resName2.ToString());
                        }
                    };

                    // Path example: with subtype 'lip_3', this loads '<prefix>/lips/lip_up_3.png'
                    // cached as 'lip_up_3', then the '_down_' twin; the counter trims the cache
                    // after the second callback.
                    stringBuilder.Length = 0;
                    stringBuilder.Append(DataManager.getModulePrefix());
                    stringBuilder.Append("/");
                    stringBuilder.Append(CurrentTypeString);
                    stringBuilder.Append("/");
                    resName.Append(splitedString[0]);
                    resName.Append("_up_");
                    resName.Append(splitedString[1]);
                    stringBuilder.Append(resName);
                    stringBuilder.Append(".png");
                    loadMakeUpTexture(stringBuilder.ToString(), resName.ToString(), loadCb);

                    stringBuilder.Length = 0;
                    stringBuilder.Append(DataManager.getModulePrefix());
                    stringBuilder.Append("/");
                    stringBuilder.Append(CurrentTypeString);
                    stringBuilder.Append("/");
                    resName2.Append(splitedString[0]);
                    resName2.Append("_down_");
                    resName2.Append(splitedString[1]);
                    stringBuilder.Append(resName2);
                    stringBuilder.Append(".png");
                    loadMakeUpTexture(stringBuilder.ToString(), resName2.ToString(), loadCb);
                }
                else if (_currentType == MakeUpType.eyeshadow)
                {
                    // The open-eye sprite is keyed by the subtype itself and requested before the
                    // split, then its closed-eye twin with '_c_' inserted is requested; trimming
                    // keeps both keys.
                    int loadedCount = 0;
                    StringBuilder resName = new StringBuilder();
                    Action loadCb = () =>
                    {
                        loadedCount++;
                        if (loadedCount == EYESHADOW_PART_COUNT)
                        {
                            RemoveUnusedSprite(loadType, type, resName.ToString());
                        }
                    };

                    stringBuilder.Append(DataManager.getModulePrefix());
                    stringBuilder.Append("/");
                    stringBuilder.Append(CurrentTypeString);
                    stringBuilder.Append("/");
                    stringBuilder.Append(type);
                    stringBuilder.Append(".png");
                    loadMakeUpTexture(stringBuilder.ToString(), type, loadCb);

                    string[] splitedString = type.Split('_');

                    if (splitedString.Length != 2)
                    {
                        Logger.Error("type:" + type + " is not right");
                        return;
                    }

                    stringBuilder.Length = 0;
                    stringBuilder.Append(DataManager.getModulePrefix());
                    stringBuilder.Append("/");
                    stringBuilder.Append(CurrentTypeString);
                    stringBuilder.Append("/");
                    resName.Append(splitedString[0]);
                    resName.Append("_c_");
                    resName.Append(splitedString[1]);
                    stringBuilder.Append(resName);
                    stringBuilder.Append(".png");
                    loadMakeUpTexture(stringBuilder.ToString(), resName.ToString(), loadCb);
                }
                else
                {
                    // Brow, eyeliners, eyelash and blusher load one sprite and trim right after
                    // that load, keeping only this variant.
                    Action loadCb = () =>
                    {
                        RemoveUnusedSprite(loadType, type);
                    };

                    stringBuilder.Append(DataManager.getModulePrefix());
                    stringBuilder.Append("/");
                    stringBuilder.Append(CurrentTypeString);
                    stringBuilder.Append("/");
                    stringBuilder.Append(type);
                    stringBuilder.Append(".png");
                    loadMakeUpTexture(stringBuilder.ToString(), type, loadCb);
                }
            }
        }
        else
        {
            // Sprite-swap categories: parts are the hair or earring part names (null for headwear
            // and necklace), and loadRes is asked for the underscore-free subtype, e.g. 'hair_7'
            // becomes 'hair7'.
            string[] parts = GetCurrentParts();

            ChangeSpriteType csType = GetChangeSpriteType(_currentType);
            string subType = _currentSubType.Replace("_", string.Empty);

            loadRes(csType, CurrentTypeString, subType, parts, (resName) =>
            {
                StringBuilder stringBuilder = new StringBuilder();
                if (_currentType == MakeUpType.headwear)
                {
                    stringBuilder.Append(MAKE_UP_ORDER[7]);
                    DataManager.Instance.CheckIsBigHeadWear(_currentSubType.Substring(_currentSubType.IndexOf("_") + 1));
                }
                else if (_currentType == MakeUpType.necklace)
                {
                    stringBuilder.Append(MAKE_UP_ORDER[9]);
                }
                else
                {
                    if (_currentType == MakeUpType.earrings)
                    {
                        stringBuilder.Append(MAKE_UP_ORDER[8]);
                    }
                    stringBuilder.Append(resName.Replace(subType, string.Empty));
                }
                ChangeSprite(stringBuilder.ToString(), true, csType, resName);
                // The current type here is hair through necklace, and every one of these has a
                // particle list, so this lookup finds an entry.
                for (int i = 0; i < _particles[_currentType].Count; i++)
                {
                    _particles[_currentType][i].Play();
                }

                // A custom hair turns off the head mesh and decides from the hair suffix whether
                // the right earring stays visible; e.g. 'hair_7' gives '7', which is in
                // NEED_HIDE_RIGHT_EARRING, so the earring is hidden.
                if (_currentType == MakeUpType.hair)
                {
                    DataManager.IsDefaultHair = false;
                    DataManager.Instance.PartsTransform["_head"].parent.GetComponent<MeshRenderer>().enabled = false;

                    _needHideRightEarring = CheckNeedHideRightEarring(_currentSubType.Substring(_currentSubType.IndexOf("_") + 1));
                    HandleRightEarring(!_needHideRightEarring);
                }
                else if (_currentType == MakeUpType.earrings)
                {
                    HandleRightEarring(!_needHideRightEarring);
                }
                else if (_currentType == MakeUpType.headwear)
                {
                    DataManager.Instance.CheckNeedHideHeadWear();
                }
            });
        }
    }

    /// <summary>
    /// Converts by offset: eyeshadow to hair shift up by one (0 to 1, 6 to 7), and headwear to
    /// necklace shift down by three (7 to 4, 8 to 5, 9 to 6); None becomes 0.
    /// </summary>
    private ChangeSpriteType GetChangeSpriteType(MakeUpType type)
    {
        int result = (int)type;
        if (result > (int)MakeUpType.hair)
        {
            result -= 3;
        }
        else
        {
            result += 1;
        }

        return (ChangeSpriteType)result;
    }

    /// <summary>
    /// Destroys every cached sprite of the current type together with its texture, then empties
    /// that cache.
    /// </summary>
    private void RemoveUnusedSprite()
    {
        if (_makeUpSprite.ContainsKey(_currentType))
        {
            foreach (KeyValuePair<string, Sprite> i in _makeUpSprite[_currentType])
            {
                GameObject.DestroyImmediate(i.Value.texture);
                GameObject.DestroyImmediate(i.Value);
            }
            _makeUpSprite[_currentType].Clear();
        }
    }

    /// <summary>
    /// Destroys and drops cached sprites of the given type except the one or two keys in use.
    /// Keys are collected first and removed after the loop, because removing them inside the
    /// foreach would break enumeration.
    /// </summary>
    private void RemoveUnusedSprite(MakeUpType makeUpType, string usingType, string usingType2 = null)
    {
        List<string> needToRemove = new List<string>();

        foreach (KeyValuePair<string, Sprite> i in _makeUpSprite[makeUpType])
        {
            Action remove = () =>
            {
                needToRemove.Add(i.Key);
                GameObject.DestroyImmediate(i.Value.texture);
                GameObject.DestroyImmediate(i.Value);
            };

            // Lips and eyeshadow keep two keys (up and down, or open and closed); other types keep
            // one.
            if (makeUpType == MakeUpType.lips || makeUpType == MakeUpType.eyeshadow)
            {
                if(i.Key.CompareTo(usingType) != 0 && i.Key.CompareTo(usingType2) != 0)
                {
                    remove();
                }
            }
            else
            {
                if (i.Key.CompareTo(usingType) != 0)
                {
                    remove();
                }
            }
        }

        for (int i = 0; i < needToRemove.Count; i++)
        {
            _makeUpSprite[makeUpType].Remove(needToRemove[i]);
        }

        // Asks Unity to free assets that are no longer referenced now that sprites have been
        // destroyed; the call is asynchronous.
        Resources.UnloadUnusedAssets();
    }
    
    /// <summary>
    /// Undoes the current sprite-swap choice: headwear and necklace clear one named sprite, and
    /// hair and earrings clear each part (prefixed with 'earrings' for earrings). Hair also
    /// restores the default head mesh and shows the right earring again if the hair had hidden it.
    /// </summary>
    private void ResetChangeSpriteMakeUp()
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (_currentType == MakeUpType.headwear)
        {
            stringBuilder.Append(MAKE_UP_ORDER[7]);
            ChangeSprite(stringBuilder.ToString(), false, ChangeSpriteType.None, String.Empty);
        }
        else if (_currentType == MakeUpType.necklace)
        {
            stringBuilder.Append(MAKE_UP_ORDER[9]);
            ChangeSprite(stringBuilder.ToString(), false, ChangeSpriteType.None, String.Empty);
        }
        else
        {
            string[] parts = GetCurrentParts();

            for (int i = 0; i < parts.Length; i++)
            {
                stringBuilder.Length = 0;
                if (_currentType == MakeUpType.earrings)
                {
                    stringBuilder.Append(MAKE_UP_ORDER[8]);
                }
                stringBuilder.Append(parts[i]);
                ChangeSprite(stringBuilder.ToString(), false, ChangeSpriteType.None, String.Empty);
            }
        }

        if (_currentType == MakeUpType.hair)
        {
            DataManager.IsDefaultHair = true;
            DataManager.Instance.PartsTransform["_head"].parent.GetComponent<MeshRenderer>().enabled = true;
            if (_needHideRightEarring)
            {
                HandleRightEarring(true);
                _needHideRightEarring = false;
            }  
        }

        // Clearing the subtype after unloading lets ChooseSecondType accept the same variant again
        // instead of returning early.
        UnloadRes(GetChangeSpriteType(_currentType), string.Empty);
        _currentSubType = string.Empty;
    }

    /// <summary>
    /// Shows or hides the 'earrings_r' part, which must exist in PartsTransform.
    /// </summary>
    private void HandleRightEarring(bool isShow)
    {
        DataManager.Instance.PartsTransform["earrings_r"].gameObject.SetActive(isShow);
    }

    private RenderTexturePainter _renderTexturePainter1;
    private RenderTexturePainter _renderTexturePainter2;
    /// <summary>
    /// Remembers whether the chosen hair hides the right earring, so earring changes and hair
    /// resets can reapply or undo it.
    /// </summary>
    private bool _needHideRightEarring = false;
    private MakeupTool _currentTool;

    /// <summary>
    /// Event handler that lets other code pick which canvases ResetCanvas clears; it replaces
    /// whatever ChooseSecondType set.
    /// </summary>
    private void GetCurrentRenderTexturePainter(RenderTexturePainter painter1, RenderTexturePainter painter2)
    {
        _renderTexturePainter1 = painter1;
        _renderTexturePainter2 = painter2;
    }

    /// <summary>
    /// Clears the painter canvases of the tool on screen; either may be null.
    /// </summary>
    private void ResetCanvas()
    {
        if (_renderTexturePainter1 != null)
        {
            _renderTexturePainter1.ResetCanvas();
        }
        if (_renderTexturePainter2 != null)
        {
            _renderTexturePainter2.ResetCanvas();
        }
    }

    private bool CheckNeedHideRightEarring(string type)
    {       
        for (int i = 0; i < NEED_HIDE_RIGHT_EARRING.Length; i++)
        {
            if(NEED_HIDE_RIGHT_EARRING[i].CompareTo(type) == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Part names for the multi-part sprite swaps; any other type returns null.
    /// </summary>
    private string[] GetCurrentParts()
    {
        switch(_currentType)
        {
            case MakeUpType.hair:
               return DataManager.HAIR_PART;
            case MakeUpType.earrings:
               return DataManager.EARRING_PART;
            default:
                return null;
        }
    }

    /// <summary>
    /// Exact match against the MAKE_UP_ORDER entries; an unknown name yields None.
    /// </summary>
    private MakeUpType GetTypeByString(string type)
    {
        if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.eyeshadow]) == 0)
        {
            return MakeUpType.eyeshadow;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.brow]) == 0)
        {
            return MakeUpType.brow;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.eyeliners]) == 0)
        {
            return MakeUpType.eyeliners;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.eyelash]) == 0)
        {
            return MakeUpType.eyelash;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.blusher]) == 0)
        {
            return MakeUpType.blusher;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.lips]) == 0)
        {
            return MakeUpType.lips;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.hair]) == 0)
        {
            return MakeUpType.hair;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.headwear]) == 0)
        {
            return MakeUpType.headwear;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.earrings]) == 0)
        {
            return MakeUpType.earrings;
        }
        else if (type.CompareTo(MakeUpSceneManager.MAKE_UP_ORDER[(int)MakeUpType.necklace]) == 0)
        {
            return MakeUpType.necklace;
        }
        else
        {
            return MakeUpType.None;
        }
    }

    /// <summary>
    /// Drives the character Animator's 'CloseEye' bool; the character must have an Animator.
    /// </summary>
    private void SetDoraEyeState(bool isClose)
    {
        Animator anim = CurrentCharacter.GetComponent<Animator>();
        anim.SetBool("CloseEye", isClose);
    }

    /// <summary>
    /// Stores the edited character as the main one when it differs, records level progress 2, then
    /// loads the map scene.
    /// </summary>
    private void SaveMainCharacter()
    {
        if (CurrentCharacter != DataManager.Instance.MainCharacter)
        {
            DataManager.Instance.MainCharacter = CurrentCharacter;
        }
        PayContentManager.Instance.SetLevelProgress(2);
        LoadingManager.Loading(Scenes.Map);
    }
}
