/*
 * Drives the tool side of the pillow design screen. It moves the tools in the Tools list between
 * marker transforms as the scene raises step and sub-step events, and turns drags on those tools
 * into image fill progress or into further scene events. InitTrans, run from Awake, finds the
 * markers and wires the drag callbacks, so every handler depends on it having completed. The
 * step's integer value picks the tool from Tools, and the sub-step's integer value picks both the
 * marker and the string image. _strings, _stitchStrings and the _alreadyZero latch are shared: the
 * step handlers reset them and the drag callbacks fill them.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class PillowDesignUIManager : NormalUIManager
{
    /// <summary>
    /// Number of ruler and pen markers looked up; ruler content pieces and needle markers use one
    /// fewer.
    /// </summary>
    private const int POS_COUNT = 4;
    /// <summary>
    /// Number of cotton children, named cotton1 to cotton6, that each get the cotton drag callback.
    /// </summary>
    private const int COTTON_COUNT = 6;
    public static PillowDesignUIManager Instance;
    public Transform HidePos;
    public Transform Cloth1Strings;
    public Transform Cloth2Strings;
    public Transform PanelPos;
    private List<Transform> _rulerPos = new List<Transform>();
    private List<Transform> _penPos = new List<Transform>();
    private List<Transform> _needlePos = new List<Transform>();
    private Transform _normalToolPos;
    private Transform _toolPos2;
    private Transform _clothPos;
    /// <summary>
    /// Indexed by position: 0 holds the ruler scroll view, 1 the pen drag, 2 and 4 drags with begin
    /// and end animator callbacks, and 3 the parent of the cotton drags. The DesignStep value also
    /// indexes this list.
    /// </summary>
    public List<Transform> Tools;
    /// <summary>
    /// The four string images of whichever cloth FindSubStrings last pointed at, indexed by
    /// sub-step. They belong to Cloth1Strings at start and to Cloth2Strings after ResetStrings.
    /// </summary>
    private List<Transform> _strings = new List<Transform>();                   //颜色变化的图片
    /// <summary>
    /// Three stitch images, indexed by sub-step, that OnStitch fills while it empties the matching
    /// entry of _strings.
    /// </summary>
    private List<Transform> _stitchStrings = new List<Transform>();
    /// <summary>
    /// Scale each tool had at setup. ToolMove restores it before and after every move and throws
    /// for any tool that is missing here.
    /// </summary>
    private Dictionary<Transform, Vector3> _toolOriginScale = new Dictionary<Transform, Vector3>();
    public LayerMask RayMask;
    //ruler
    private UGUIDrag _rulerDrag;
    private Transform _rulerDragBeginPos;
    private Transform _rulerContentBeginPos;
    private List<Transform> _rulerContent = new List<Transform>();
    //手势动画
    private Transform _zoomGesture;
    private Transform _rotateGesture;

    private UGUIDrag _penDrag;
    private UGUIDrag _needleDrag;
    /// <summary>
    /// Latches true once a pen or stitch fill reaches exactly 1, after which those drags are
    /// ignored. The step and sub-step handlers clear it when the next tool arrives.
    /// </summary>
    private bool _alreadyZero;
    /// <summary>
    /// False until the first done() call; every later call saves instead.
    /// </summary>
    private bool _isDesignDone;
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        _iconOrder = PillowDesignSceneManager.PILLOW_DESIGN_ORDER;
        // Must run before any event handler, since the handlers read the markers and drags it
        // stores.
        InitTrans();
        // Stays hidden until ChangeStep reaches the Oher step.
        _doneBtn.gameObject.SetActive(false);
    }
    protected override void ShowUI()
    {
        EventManager.TriggerEvent("Events.UIEvents.PreStart");
    }

    private void InitTrans()
    {
        // Any missing tool index or failed lookup throws here, the rest of setup is skipped, and
        // only the message is logged. Find returning null is stored as is and only fails later,
        // when that entry is used.
        try
        {
            // With no tools, _rulerDrag stays null and the loop below throws on
            // _rulerDrag.transform.
            if (Tools != null && Tools.Count > 0)
            {
                _rulerDrag = Tools[0].Find("Scroll View/Viewport/Content/head").GetComponent<UGUIDrag>();
                _rulerDragBeginPos = _rulerDrag.transform.parent.Find("BeginPos");
                _rulerContentBeginPos = _rulerDrag.transform.parent.Find("ContentPos");
                _penDrag = Tools[1].GetComponent<UGUIDrag>();
                _penDrag.OnDragAction += OnDragPen;
            }
            StringBuilder sb = new StringBuilder();
            // For i from 1 to 4 this builds names such as PenPos/Pos3. Content and NeedlePos names
            // stop at 3, so _needlePos and _rulerContent hold three entries while the ruler and
            // pen lists hold four.
            for (int i = 1; i <= POS_COUNT; i++)
            {
                // Setting Length to 0 clears the builder, so each name starts fresh.
                sb.Length = 0;
                sb.Append("RulerPos/Pos");
                sb.Append(i);
                _rulerPos.Add(HidePos.parent.Find(sb.ToString()));

                sb.Length = 0;
                sb.Append("PenPos/Pos");
                sb.Append(i);
                _penPos.Add(HidePos.parent.Find(sb.ToString()));

                if (i != 4)
                {
                    sb.Length = 0;
                    sb.Append("content");
                    sb.Append(i);
                    _rulerContent.Add(_rulerDrag.transform.parent.Find(sb.ToString()));
                    sb.Length = 0;
                    sb.Append("NeedlePos/Pos");
                    sb.Append(i);
                    _needlePos.Add(HidePos.parent.Find(sb.ToString()));
                }
            }
            // The remaining markers are found relative to the first pen marker's grandparent.
            _normalToolPos = _penPos[0].parent.parent.Find("ToolPos");
            _toolPos2 = _normalToolPos.parent.Find("ToolPos2");
            _clothPos = _toolPos2.parent.Find("ClothPos");
            // Tools[2] gets no fill progress; its drag only reports overlaps, and its animator is
            // toggled at the start and end of each drag.
            Tools[2].GetComponent<UGUIDrag>().OnBeginDragAction += OnBeginDrag;
            Tools[2].GetComponent<UGUIDrag>().OnDragAction += OnDragScissor;
            Tools[2].GetComponent<UGUIDrag>().OnEndDragAction += OnEndDrag;
            // The needle's per-drag callback is not set here; ChangeStep adds OnStitch or
            // OnFinalStitch depending on the sub-step.
            _needleDrag = Tools[4].GetComponent<UGUIDrag>();
            _needleDrag.OnBeginDragAction += OnBeginDrag;
            _needleDrag.OnEndDragAction += OnEndDrag;


            _zoomGesture = Cloth1Strings.parent.Find("Zoom");
            _rotateGesture = Cloth1Strings.parent.Find("Rotate");
            for (int i = 1; i <= COTTON_COUNT; i++)
            {
                sb.Length = 0;
                sb.Append("cotton");
                sb.Append(i);
                // All six cotton drags share one callback.
                Tools[3].Find(sb.ToString()).GetComponent<UGUIDrag>().OnDragAction += OnDragCotton;
            }
            FindSubStrings(Cloth1Strings);
            _stitchStrings.Add(Cloth1Strings.parent.Find("StitchStrings/string1"));
            _stitchStrings.Add(Cloth1Strings.parent.Find("StitchStrings/string2"));
            _stitchStrings.Add(Cloth1Strings.parent.Find("StitchStrings/string3"));
            //记录各工具的缩放比例
            for (int i = 0; i < Tools.Count; i++)
            {
                // Dictionary.Add throws on a repeated tool, which lands in the catch and leaves
                // the later tools unrecorded.
                _toolOriginScale.Add(Tools[i], Tools[i].localScale);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }
    protected override void addListener()
    {
        base.addListener();
        // Each listener added here has a matching removal in removeListener with the same event
        // name and type, so a change to one must be mirrored in the other.
        EventManager.AddListener<PillowDesignSceneManager.DesignStep>("Events.ViewEvents.ChangeStep", ChangeStep);
        EventManager.AddListener<PillowDesignSceneManager.SubStep>("Events.ViewEvents.ChangeSubStep", ChangeSubStep);
        EventManager.AddListener("Events.UIEvents.ResetStrings", ResetStrings);
        EventManager.AddListener("Events.UIEvents.MovePen", MovePen);
        EventManager.AddListener("Events.UIEvents.PlayClothPiecesParticle", PlayClothPiecesParticle);
        EventManager.AddListener<bool>("Events.UIEvents.HandleZoomAnim", HandleZoomAnim);
        EventManager.AddListener<bool>("Events.UIEvents.HandleRotateAnim", HandleRotateAnim);
        EventManager.AddListener<bool>("Events.UIEvents.MoveCloth1Strings", MoveCloth1Strings);
    }
    protected override void removeListener()
    {
        base.removeListener();
        EventManager.RemoveListener<PillowDesignSceneManager.DesignStep>("Events.ViewEvents.ChangeStep", ChangeStep);
        EventManager.RemoveListener<PillowDesignSceneManager.SubStep>("Events.ViewEvents.ChangeSubStep", ChangeSubStep);
        EventManager.RemoveListener("Events.UIEvents.ResetStrings", ResetStrings);
        EventManager.RemoveListener("Events.UIEvents.MovePen", MovePen);
        EventManager.RemoveListener("Events.UIEvents.PlayClothPiecesParticle", PlayClothPiecesParticle);
        EventManager.RemoveListener<bool>("Events.UIEvents.HandleZoomAnim", HandleZoomAnim);
        EventManager.RemoveListener<bool>("Events.UIEvents.HandleRotateAnim", HandleRotateAnim);
        EventManager.RemoveListener<bool>("Events.UIEvents.MoveCloth1Strings", MoveCloth1Strings);
    }
    //一级菜单 选择前后左右
    protected override void firstSelectClick(string name)
    {
        base.firstSelectClick(name);
        // Picking an entry in the first menu opens the second panel under the kPillowDesign module
        // for that name.
        generateSelectPanel(SelectType.SecondPanel, ModuleType.kPillowDesign, name);
    }
    //二级菜单，不需要重写
    protected override void secondSelectClick(string name)
    {
        base.secondSelectClick(name);
    }
    //生成面板
    protected override void generateSelectPanel(SelectType sType, ModuleType mType, string typeName)
    {
        base.generateSelectPanel(sType, mType, typeName);
        // Only the second panel's template button is rewired, so that it asks the scene to reset
        // the pillow.
        if (sType == SelectType.SecondPanel)
        {
            /*第二个面板上创建重置按钮*/
            _templateBtn2.GetComponent<UIButton>().SetCallBack((name) =>
            {
                EventManager.TriggerEvent("Events.ViewEvents.ResetPillow");
            });
        }
    }
    //设计完成
    protected override void done()
    {
        // Works as a two-stage button. The first press slides the first panel to PanelPos and
        // raises doneDesign; every later press raises SavePillow.
        if (_isDesignDone)
        {
            EventManager.TriggerEvent("Events.ViewEvents.SavePillow");
        }
        else
        {
            _isDesignDone = true;
            _1stSelectPanel.DOLocalMove(PanelPos.localPosition, 0.3f);
            EventManager.TriggerEvent("Events.ViewEvents.doneDesign");
        }
    }
    protected override void takePhoto()
    {
        // The first callback hides the containers of the done button, the first panel and the
        // photo button, and the second callback shows the same three again.
        TakePhoto.Show(()=> {
            _doneBtn.transform.parent.gameObject.SetActive(false);
            _1stSelectPanel.parent.gameObject.SetActive(false);
            _takePhotoBtn.transform.parent.gameObject.SetActive(false);

        },()=> {

            _doneBtn.transform.parent.gameObject.SetActive(true);
            _1stSelectPanel.parent.gameObject.SetActive(true);
            _takePhotoBtn.transform.parent.gameObject.SetActive(true);
        }, false);
    }

    //********************工具功能相关方法********************
    private void FindSubStrings(Transform trans)
    {
        // Clearing first keeps the list at exactly four entries, so sub-step indexes 0 to 3 stay
        // valid after a switch of cloth.
        _strings.Clear();
        _strings.Add(trans.Find("string1"));
        _strings.Add(trans.Find("string2"));
        _strings.Add(trans.Find("string3"));
        _strings.Add(trans.Find("string4"));
    }
    private void ChangeStep(PillowDesignSceneManager.DesignStep step)
    {
        // index picks the tool in Tools from the step's integer value, and posIndex picks the
        // marker from the current sub-step.
        int index = (int)step;
        int posIndex = (int)PillowDesignSceneManager.Instance.CurrentSubStep;
        switch (step)
        {
            case PillowDesignSceneManager.DesignStep.clipart:
                // Tools[2] is hidden and the ruler pieces are slid back before the ruler tool is
                // brought in.
                ToolMove(Tools[2], HidePos);
                ResetClipart(); //重置组合工具
                // The drag is enabled, its origin recorded and the next guide shown only after the
                // tool arrives, so drag distances are measured from the marker.
                ToolMove(Tools[index], _rulerPos[posIndex], 0.5f, new UnityAction(()=> {
                    _rulerDrag.enabled = true;
                    _rulerDrag.SetOriginPos();
                    EventManager.TriggerEvent("Events.ViewEvents.ShowNextGuide");
                }));
                break;
            case PillowDesignSceneManager.DesignStep.pen:
                // The pen goes to the marker for the current sub-step. Bottom and top restrict the
                // pen to horizontal drags, and the other sub-steps restrict it to vertical ones.
                ToolMove(Tools[index], _penPos[posIndex], 0.3f, new UnityAction(()=> {
                    _rulerDrag.enabled = false;
                    // Clearing the latch lets OnDragPen fill the next string.
                    _alreadyZero = false;
                    _penDrag.SetOriginPos();
                    EventManager.TriggerEvent("Events.ViewEvents.ShowNextGuide");
                    switch (PillowDesignSceneManager.Instance.CurrentSubStep)
                    {
                        case PillowDesignSceneManager.SubStep.bottom:
                        case PillowDesignSceneManager.SubStep.top:
                            _penDrag.IsHorizontalOnly = true;
                            _penDrag.IsVerticalOnly = false;
                            break;
                        default:
                            _penDrag.IsHorizontalOnly = false;
                            _penDrag.IsVerticalOnly = true;
                            break;
                    }
                }));
                break;
            case PillowDesignSceneManager.DesignStep.scissor:
                // Hiding Tools[0] and Tools[1] clears them away before the tool chosen by index
                // moves to ToolPos2.
                ToolMove(Tools[0], HidePos);    //造型工具
                ToolMove(Tools[1], HidePos);    //铅笔
                ResetClipart();
                //设置工具的位置
                ToolMove(Tools[index], _toolPos2);
                break;
            case PillowDesignSceneManager.DesignStep.cotton:
                ToolMove(Tools[4], HidePos);
                // After the move, the needle drag's origin is recorded.
                ToolMove(Tools[index], _toolPos2, 0.5f, new UnityAction(() => {
                    _needleDrag.SetOriginPos();
                }));
                break;
            case PillowDesignSceneManager.DesignStep.needle:
                // The left sub-step switches the needle to free dragging. Cloth2's strings and the
                // stitch images are hidden, and OnStitch is swapped for OnFinalStitch, which
                // reports overlaps instead of filling images.
                if (PillowDesignSceneManager.Instance.CurrentSubStep == PillowDesignSceneManager.SubStep.left)
                {
                    Cloth2Strings.gameObject.SetActive(false);
                    _stitchStrings[0].parent.gameObject.SetActive(false);
                    _needleDrag.OnDragAction -= OnStitch;
                    _needleDrag.OnDragAction += OnFinalStitch;
                    // No axis, distance or area limits apply, and the needle returns when
                    // released.
                    ToolMove(Tools[index], _toolPos2, 0.5f, new UnityAction(() => {
                        _needleDrag.IsHorizontalOnly = false;
                        _needleDrag.IsVerticalOnly = false;
                        _needleDrag.needDistanceRestrict = false;
                        _needleDrag.needAreaRestrict = false;
                        _needleDrag.releaseAutoBack = true;
                    }));
                }
                else
                {
                    ToolMove(Tools[2], HidePos);
                    // Other sub-steps add OnStitch and send the needle to the sub-step's marker.
                    // _needlePos has three entries, so posIndex must be 0 to 2 here.
                    _needleDrag.OnDragAction += OnStitch;
                    ToolMove(Tools[index], _needlePos[posIndex], 0.5f, new UnityAction(() => {
                        _alreadyZero = false;
                        _needleDrag.SetOriginPos();
                        EventManager.TriggerEvent("Events.ViewEvents.ShowNextGuide");
                    }));
                }
                break;
            case PillowDesignSceneManager.DesignStep.Oher:
                ToolMove(Tools[4], HidePos);
                Cloth1Strings.gameObject.SetActive(false);
                Cloth2Strings.gameObject.SetActive(false);
                _stitchStrings[0].parent.gameObject.SetActive(false);
                // The final step hides the needle and all string images and reveals the done
                // button.
                _doneBtn.gameObject.SetActive(true);
                break;
        }
    }
    private void ChangeSubStep(PillowDesignSceneManager.SubStep step)
    {
        // index is the sub-step just left, one below the new one.
        int index = (int)step - 1;
        switch (PillowDesignSceneManager.Instance.CurrentStep)
        {
            case PillowDesignSceneManager.DesignStep.pen:
                // In the pen step the finished string is filled fully, and an index of -1 wraps to
                // the last string; for example, new sub-step 0 gives index 3.
                index = index < 0 ? _strings.Count - 1 : index;
                _strings[index].GetComponent<Image>().fillAmount = 1;
                break;
            case PillowDesignSceneManager.DesignStep.needle:
                // No wrap is applied in the needle step, so index must be 0 or more and the marker
                // index at most 2, which allows step values 1 and 2. For example, step 2 moves the
                // needle to _needlePos[2], empties _strings[1] and fills _stitchStrings[1].
                ToolMove(Tools[4], _needlePos[(int)step], 0.2f, new UnityAction(() => {
                    _alreadyZero = false;
                    _needleDrag.SetOriginPos();
                    _strings[index].GetComponent<Image>().fillAmount = 0;
                    _stitchStrings[index].GetComponent<Image>().fillAmount = 1;
                    EventManager.TriggerEvent("Events.ViewEvents.ShowNextGuide");
                    switch (PillowDesignSceneManager.Instance.CurrentSubStep)
                    {
                        case PillowDesignSceneManager.SubStep.bottom:
                        case PillowDesignSceneManager.SubStep.top:
                            _needleDrag.IsHorizontalOnly = true;
                            _needleDrag.IsVerticalOnly = false;
                            break;
                        default:
                            _needleDrag.IsHorizontalOnly = false;
                            _needleDrag.IsVerticalOnly = true;
                            break;
                    }
                }));
                break;
        }
    }
    //切完布条，放下铅笔
    private void MovePen()
    {
        // Uses a plain DOTween move instead of ToolMove, so the tool stays active and its scale
        // and running tweens are left untouched.
        Tools[1].DOLocalMove(_normalToolPos.localPosition, 0.3f);
    } 
    //粘贴布条的时候，播放碎布片的动画
    private void PlayClothPiecesParticle()
    {
        // Takes the first particle system under Tools[2]. Playing it only when stopped keeps
        // repeated triggers from restarting it.
        ParticleSystem particle = Tools[2].GetComponentInChildren<ParticleSystem>();
        if (!particle.isPlaying)
        {
            particle.Play();
        }
    }
    //开启/关闭图片放大缩小的提示
    private void HandleZoomAnim(bool isShow)
    {
        // The hint is shown only while the static NeedShowGuide is true. Any hide request also
        // clears that flag, so later show requests are ignored while it stays false.
        if (isShow&& PillowDesignSceneManager.NeedShowGuide)
        {
            _zoomGesture.gameObject.SetActive(isShow);
        }
        else
        {
            _zoomGesture.gameObject.SetActive(false);
            PillowDesignSceneManager.NeedShowGuide = false;
        }
    }
    //开启/关闭图片旋转缩小的提示
    private void HandleRotateAnim(bool isShow)
    {
        // Hiding the rotate hint immediately asks for the zoom hint. RotateScaleHandler raises
        // this event with false on every frame it rotates, so the zoom hint follows the first
        // rotation.
        _rotateGesture.gameObject.SetActive(isShow);
        if (!isShow)
        {
            HandleZoomAnim(true);
        }
    }
    //移动Cloth1中的缝线组
    private void MoveCloth1Strings(bool isMoveAway)
    {
        if (isMoveAway)
        {
            // Moving away slides the strings to ClothPos. Moving back returns them to the local
            // origin and deactivates them in the callback passed to MoveAnim.
            Utils.MoveAnim(Cloth1Strings, Cloth1Strings.localPosition, _clothPos.localPosition);
        }
        else
        {
            Utils.MoveAnim(Cloth1Strings, Cloth1Strings.localPosition, Vector3.zero,()=> {
                Cloth1Strings.gameObject.SetActive(false);
            });
        }
    }


    //工具移动
    private void ToolMove(Transform trans, Transform target, float time = 0.5f, UnityAction action = null)
    {
        // A new move ends the tool's earlier tweens and pulse, and starts from its own scale.
        trans.DOKill();
        trans.localScale = _toolOriginScale[trans];
        if (!trans.gameObject.activeSelf)
        {
            trans.gameObject.SetActive(true);
        }
        // Start and end are both localPosition values, so the target's local coordinates are used
        // directly as the tool's.
        Utils.MoveAnim(trans, trans.localPosition, target.localPosition, time,()=> {
            // Reaching HidePos deactivates the tool at its own scale, e.g. 1.
            if (target == HidePos)
            {
                trans.gameObject.SetActive(false);
                trans.localScale = _toolOriginScale[trans];
                // Any animator left on by a drag is switched off along with the hidden tool.
                if (trans.GetComponent<Animator>() != null)
                {
                    trans.GetComponent<Animator>().enabled = false;
                }
            }
            else
            {
                // Any other target starts an endless pulse of +0.06 in scale; the next move ends it.
                trans.DOScale(trans.localScale.x + 0.06f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }
            // The caller's action runs after the hide or the pulse has been set up.
            if (action != null)
            {
                action();
            }
        });

        // Rotation runs alongside the move over the same time, using the target's world-space
        // angles as the tool's local rotation.
        trans.DOLocalRotateQuaternion(Quaternion.Euler(target.eulerAngles), time);
    }
    private void ResetClipart()
    {
        // Slides the ruler head back to BeginPos and every content piece back to ContentPos over
        // 0.2 seconds.
        Utils.MoveAnim(_rulerDrag.transform, _rulerDrag.transform.localPosition, _rulerDragBeginPos.localPosition, 0.2f);
        for (int i = 0; i < _rulerContent.Count; i++)
        {
            Utils.MoveAnim(_rulerContent[i].transform, _rulerContent[i].transform.localPosition, _rulerContentBeginPos.localPosition, 0.2f);
        }
    }
    private void ResetStrings()
    {
        // Later pen, stitch and sub-step fills act on Cloth2's four strings instead of Cloth1's.
        FindSubStrings(Cloth2Strings);
    }

    //拖动铅笔画线 横竖
    private void OnDragPen(UGUIDrag drag, PointerEventData eventData)
    {
        // Once HasReachedMax is set or the latch is set, this string is no longer filled.
        if (drag.HasReachedMax || _alreadyZero)
        {
            return;
        }
        float dis = drag.GetDistenceFromOrigin();
        // Progress is the distance from the origin divided by the drag's full distance, and it
        // never goes down. With dragDistance 200, dragging to 150 fills 0.75, and dragging back to
        // 100 keeps 0.75.
        float final = dis / drag.dragDistance;
        int index = (int)PillowDesignSceneManager.Instance.CurrentSubStep;
        var f = _strings[index].GetComponent<Image>();
        final = final < f.fillAmount ? f.fillAmount : final;
        // Reaching exactly 1 latches the string as finished until the next step or sub-step clears
        // the flag.
        if (final == 1)
        {
            _alreadyZero = true;
        }
        f.fillAmount = final;
    }

    //开始拖工具，播放手柄的Animator
    private void OnBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Registered only for Tools[2] and the needle, so the animator, if present, runs only
        // while the drag lasts.
        if (drag.transform.GetComponent<Animator>() != null)
        {
            drag.transform.GetComponent<Animator>().enabled = true;
        }
    }
    //拖动剪刀
    private void OnDragScissor(UGUIDrag drag, PointerEventData eventData)
    {
        // Collects every collider in RayMask at the tool's world position with depth between -100
        // and 100. It raises CutCloth once per hit, on each drag event.
        var cols = Physics2D.OverlapPointAll(drag.transform.position, RayMask, -100, 100);
        if (cols.Length > 0)
        {
            foreach (var col in cols)
            {
                EventManager.TriggerEvent("Events.ViewEvents.CutCloth", col.transform);
            }
        }
    }
    //组合工具(棉花)
    private void OnDragCotton(UGUIDrag drag, PointerEventData eventData)
    {
        // Raises FillCotton once per overlapping collider, each time with the dragged cotton's
        // transform, so two overlaps send the same transform twice.
        var cols = Physics2D.OverlapPointAll(drag.transform.position, RayMask, -100, 100);
        if (cols.Length > 0)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                EventManager.TriggerEvent("Events.ViewEvents.FillCotton", drag.transform);
            }
        }
    }
    //缝线
    private void OnStitch(UGUIDrag drag, PointerEventData eventData)
    {
        if (drag.HasReachedMax || _alreadyZero)
        {
            return;
        }
        // Uses the same non-decreasing progress as OnDragPen, applied to the stitch image of the
        // current sub-step. _stitchStrings has three entries, so the sub-step must be 0 to 2.
        float dis = drag.GetDistenceFromOrigin();
        float final = dis / drag.dragDistance;
        //index指代的是缝线的小图标
        int index = (int)PillowDesignSceneManager.Instance.CurrentSubStep;
        var f = _stitchStrings[index].GetComponent<Image>();
        final = final < f.fillAmount ? f.fillAmount : final;
        // The needle sound is requested on every accepted drag event.
        EventManager.TriggerEvent("Events.SoundEvents.PlayNeedleSound");
        if (final == 1)
        {
            _alreadyZero = true;
        }
        f.fillAmount = final;
        // The matching string image empties as the stitch fills; for example, progress 0.3 gives a
        // stitch fill of 0.3 and a string fill of 0.7. Sub-step 2 uses fill origin 0, and the
        // others use origin 1.
        f = _strings[index].GetComponent<Image>();
        if (index == 2)
        {
            f.fillOrigin = 0;
        }
        else
        {
            f.fillOrigin = 1;
        }
        f.fillAmount = 1 - final;
    }

    //拖动最后一根针
    private void OnFinalStitch(UGUIDrag drag, PointerEventData eventData)
    {
        // Hit-tests at the drag's triggerPos instead of the tool's own position, and raises
        // MendCloth for every collider found.
        var cols = Physics2D.OverlapPointAll(drag.triggerPos.position, RayMask, -100, 100);
        if (cols.Length > 0)
        {
            foreach (var col in cols)
            {
                EventManager.TriggerEvent("Events.ViewEvents.MendCloth", col.transform);
            }
        }
    }

    //拖动结束的时候，隐藏工具的Animator
    private void OnEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Switches the animator off again when the drag ends.
        if (drag.transform.GetComponent<Animator>() != null)
        {
            drag.transform.GetComponent<Animator>().enabled = false;
        }
    }
}
