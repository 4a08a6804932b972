/*
 * Applies makeup and face paint as the user drags a tool over one or two painter canvases.
 * OnDragToolBegin picks a mode (lips, eye shadow, blusher, or plain makeup/face paint) from the
 * current module and makeup type, initialises the canvases from scene sprites when needed, and
 * creates temporary scribble painters over them. OnDragTool draws at the drag point on each event,
 * and OnDragToolEnd merges the stroke into the real canvases and destroys the temporaries. The
 * temporary-painter fields and mode flags are the state these three calls share, so they expect to
 * run in that order. DrawDefaultBrow and DrawCustomBrow redraw the brow canvas outside a drag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System;
using DG.Tweening;

public class MakeupTool : BaseTool {
    public RenderTexturePainter PainterCanvas;
    public RenderTexturePainter PainterCanvas2;
    public Texture2D penTex;
    public Texture2D eraseTex;
    [HideInInspector]
    public Color CanvasColor;

    /// <summary>
    /// Temporary painters live from OnDragToolBegin to OnDragToolEnd, and the canvas each one
    /// overlays depends on the mode. For lips, _tempCanvas covers PainterCanvas and _tempCanvas2
    /// covers PainterCanvas2. For blusher, _tempCanvas covers PainterCanvas. For eye shadow,
    /// _tempCanvas covers PainterCanvas2 while _tempCanvas2 and _tempCanvas3 cover PainterCanvas.
    /// Otherwise, _tempCanvas is the colour layer and _tempCanvas2 the erase layer over
    /// PainterCanvas.
    /// </summary>
    private RenderTexturePainter _tempCanvas;
    private RenderTexturePainter _tempCanvas2;

    private RenderTexturePainter _tempCanvas3; //专门用于眼影粉底擦除

    /// <summary>
    /// Brow texture used by DrawDefaultBrow; when it is null that method does nothing.
    /// </summary>
    public Texture2D _srcTex;

    /// <summary>
    /// Mode flags set in OnDragToolBegin and read by OnDragTool and OnDragToolEnd, so that all
    /// three calls follow the same path.
    /// </summary>
    private bool _isLips;
    private bool _isEyeShadow;
    private bool _isBlusher;
    private bool _isFacePaint;

    public RawImage Img;

    public float PenScale = 1.0f;
    private void OnEnable()
    {
        // Announces both canvases on each enable, so listeners of this event get the current
        // painters.
        EventManager.TriggerEvent<RenderTexturePainter, RenderTexturePainter>("Events.ViewEvents.GetCurrentRenderTexturePainter", PainterCanvas, PainterCanvas2);
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        BaseTool.currentTool = this;

        // In the makeup module the mode comes from MakeUpSceneManager.CurrentType, and the sleep
        // module turns on face painting. The three makeup flags are assigned only in the first
        // branch.
        if (DataManager.Instance.CurrentModuleType == ModuleType.kMakeUp)
        {
            _isLips = MakeUpSceneManager.CurrentType == MakeUpSceneManager.MakeUpType.lips;
            _isEyeShadow = MakeUpSceneManager.CurrentType == MakeUpSceneManager.MakeUpType.eyeshadow;
            _isBlusher = MakeUpSceneManager.CurrentType == MakeUpSceneManager.MakeUpType.blusher;
        }
        else if (DataManager.Instance.CurrentModuleType == ModuleType.kSleep)
        {
            _isFacePaint = true;
        }
        if (_isEyeShadow)
        {
            List<Texture> eyeShadow = MakeUpSceneManager.GetEyeShadowSprite();
            // Eye shadow needs two textures, one per canvas. With fewer it logs and returns
            // without creating temporary painters or invoking m_OnToolStart.
            if (eyeShadow.Count < 2)
            {
                Logger.Error("No" + MakeUpSceneManager.CurrentSubType + " sprite found!");
                return;
            }
            if (!PainterCanvas.isInited)
            {
                PainterCanvas.sourceTexture = eyeShadow[0];
                // A brush-type canvas gets a new texture of the sprite's size in place of the
                // sprite, so the sprite is not its starting image; the sprite still reaches the
                // temporary painter below.
                if (PainterCanvas.paintType == RenderTexturePainter.PaintType.Brush)
                {
                    Texture2D tex = new Texture2D(PainterCanvas.sourceTexture.width, PainterCanvas.sourceTexture.height, TextureFormat.ARGB32, false);
                    PainterCanvas.sourceTexture = tex;
                }
                PainterCanvas.Init();
            }
            // The base canvas stays hidden during the drag, while its temporary colour layer and
            // erase layer show the stroke; they are merged back into it in OnDragToolEnd.
            PainterCanvas.gameObject.SetActive(false);
            _tempCanvas2 = CreateTempPainter(PainterCanvas, eyeShadow[0]);//对应粉底的临时画布
            _tempCanvas3 = CreateErasePainter(PainterCanvas); //对应粉底

            if (!PainterCanvas2.isInited)
            {
                PainterCanvas2.sourceTexture = eyeShadow[1];
                PainterCanvas2.Init();
            }
            // PainterCanvas2 stays visible, because each drag event stamps this temporary painter
            // onto it directly.
            _tempCanvas = CreateTempPainter(PainterCanvas2, eyeShadow[1]);
        }
        else if (_isLips)
        {
            List<Texture> lips = MakeUpSceneManager.GetlipsSprites();
            if (lips.Count < 2)
            {
                Logger.Error("No" + MakeUpSceneManager.CurrentSubType + " sprite found!");
                return;
            }
            // Both lip canvases are initialised together, depending only on the first one's state.
            if(!PainterCanvas.isInited)
            {
                PainterCanvas.sourceTexture = lips[0];
                PainterCanvas2.sourceTexture = lips[1];
                PainterCanvas.Init();
                PainterCanvas2.Init();
            }
            // Neither lip canvas is hidden, because OnDragTool stamps each temporary painter onto
            // its canvas on every event.
            _tempCanvas = CreateTempPainter(PainterCanvas, lips[0]);
            _tempCanvas2 = CreateTempPainter(PainterCanvas2, lips[1]);
        }
        else if (_isBlusher)
        {
            if (!PainterCanvas.isInited)
            {
                PainterCanvas.sourceTexture = MakeUpSceneManager.GetMakeUpSprite().texture;
                if (PainterCanvas.paintType == RenderTexturePainter.PaintType.Brush)
                {
                    Texture2D tex = new Texture2D(PainterCanvas.sourceTexture.width, PainterCanvas.sourceTexture.height, TextureFormat.ARGB32, false);
                    PainterCanvas.sourceTexture = tex;
                }
                PainterCanvas.Init();
            }
            _tempCanvas = CreateTempPainter(PainterCanvas, MakeUpSceneManager.GetMakeUpSprite().texture);
        }
        else
        {
            if (!PainterCanvas.isInited)
            {
                if (_isFacePaint)
                {
                    PainterCanvas.sourceTexture = FacePaintSceneManager.GetPaintSprite();
                }
                else
                {
                    PainterCanvas.sourceTexture = MakeUpSceneManager.GetMakeUpSprite().texture;
                }
                if (PainterCanvas.paintType == RenderTexturePainter.PaintType.Brush)
                {
                    Texture2D tex = new Texture2D(PainterCanvas.sourceTexture.width, PainterCanvas.sourceTexture.height, TextureFormat.ARGB32, false);
                    PainterCanvas.sourceTexture = tex;
                }
                PainterCanvas.Init();
            }
            PainterCanvas.gameObject.SetActive(false);
            if (_isFacePaint)
            {
                
                // Face paint passes CanvasColor on as the temporary painter's canvasColor; makeup
                // leaves the painter's own value.
                _tempCanvas = CreateTempPainter(PainterCanvas, FacePaintSceneManager.GetPaintSprite(),CanvasColor);
            }
            else
            {
                _tempCanvas = CreateTempPainter(PainterCanvas,MakeUpSceneManager.GetMakeUpSprite().texture);
            }
            
            // Erase layer: a snapshot of the current canvas in erase mode, drawn along the same
            // stroke as the colour layer.
            _tempCanvas2 = CreateErasePainter(PainterCanvas);
        }
        m_OnToolStart.Invoke();
    }
    /// <summary>
    /// 创建画框
    /// </summary>
    RenderTexturePainter CreatePainter(RenderTexturePainter sourcePainer,string name = "")
    {
        GameObject obj = new GameObject(string.IsNullOrEmpty(name) ? "temp paint canvas" : name);
        RenderTexturePainter painter = obj.AddComponent<RenderTexturePainter>();
        painter.sortingLayerName = sourcePainer.sortingLayerName;
        painter.sortingOrder = sourcePainer.sortingOrder;
        painter.useSourceTexSize = false;
        painter.canvasWidth = sourcePainer.canvasWidth;
        painter.canvasHeight = sourcePainer.canvasHeight;
        painter.paintShader = sourcePainer.paintShader;
        painter.scribbleShader = sourcePainer.scribbleShader;
        painter.paintType = RenderTexturePainter.PaintType.Scribble;
        painter.penTex = penTex != null ? penTex : sourcePainer.penTex;
        painter.brushScale = PenScale;
        painter.isAutoInit = false;
        painter.isAutoDestroy = true;
        painter.transform.parent = sourcePainer.transform.parent;
        painter.transform.localPosition = sourcePainer.transform.localPosition + new Vector3(0.0f, 0.0f, -0.001f);
        painter.transform.localScale = sourcePainer.transform.localScale;
        painter.transform.localRotation = sourcePainer.transform.localRotation;
        return painter;
    }

    /// <summary>
    /// Starts from a snapshot of the canvas's current render texture, read with bind, ReadPixels,
    /// Apply and unbind.
    /// </summary>
    RenderTexturePainter CreateTempPainter(RenderTexturePainter srcCanvas)
    {
        RenderTexturePainter painter = CreatePainter(srcCanvas);
        Texture2D rTex = new Texture2D(srcCanvas.renderTexture.width, srcCanvas.renderTexture.height, TextureFormat.ARGB32, false);
        RenderTexture.active = srcCanvas.renderTexture;
        rTex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        rTex.Apply();
        RenderTexture.active = null;
        painter.sourceTexture = rTex;
        painter.Init();
        return painter;
    }

    /// <summary>
    /// Starts from the given texture instead of the canvas's current content.
    /// </summary>
    RenderTexturePainter CreateTempPainter(RenderTexturePainter srcCanvas,Texture tex)
    {
        RenderTexturePainter painter = CreatePainter(srcCanvas);
        painter.sourceTexture = tex;
        painter.Init();
        return painter;
    }

    RenderTexturePainter CreateTempPainter(RenderTexturePainter srcCanvas, Texture tex,Color color)
    {
        RenderTexturePainter painter = CreatePainter(srcCanvas);
        painter.sourceTexture = tex;
        painter.canvasColor = color;
        painter.Init();
        return painter;
    }

    /// <summary>
    /// 创建擦除的图
    /// </summary>
    protected virtual RenderTexturePainter CreateErasePainter(RenderTexturePainter sourcePainer)
    {
        RenderTexturePainter painter = CreatePainter(sourcePainer,"Erase Canvas");

        Texture2D rTex = new Texture2D(sourcePainer.renderTexture.width, sourcePainer.renderTexture.height, TextureFormat.ARGB32, false);
        RenderTexture.active = sourcePainer.renderTexture;
        rTex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        rTex.Apply();
        RenderTexture.active = null;

        if(Img!=null)
        {
            Img.texture = rTex;
        }

        painter.sourceTexture = rTex;
        painter.isErase = true;
        painter.Init();
        return painter;
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        // Shows the child named toolImg, when present, on every drag event.
        if(transform.Find("toolImg")!=null)
        {
            transform.Find("toolImg").gameObject.SetActive(true);
        }
        // OnDragToolBegin returned before making the temporary painters, so there is nothing to paint.
        if (_tempCanvas == null)
        {
            return;
        }
                    
        Transform target = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
        // Lips and blusher paint straight into the real canvas. Each event draws at the drag point
        // on the temporary painter, stamps its render texture onto the canvas with its own
        // material, and then resets it, so the next event stamps only the new stroke.
        if (_isLips || _isBlusher)
        {
            _tempCanvas.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
            PainterCanvas.ClickDraw(Camera.main.WorldToScreenPoint(_tempCanvas.transform.position), Camera.main, _tempCanvas.renderTexture, _tempCanvas.canvasMat);
            _tempCanvas.ResetCanvas();
            if (_isLips)
            {
                _tempCanvas2.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
                PainterCanvas2.ClickDraw(Camera.main.WorldToScreenPoint(_tempCanvas2.transform.position), Camera.main, _tempCanvas2.renderTexture, _tempCanvas2.canvasMat);
                _tempCanvas2.ResetCanvas();
            }
        }
        else if (_isEyeShadow)
        {
            // For eye shadow all three temporary painters draw at the same point. Only _tempCanvas
            // is stamped onto PainterCanvas2 and reset on each event; _tempCanvas2 and
            // _tempCanvas3 keep the whole stroke for the merge at drag end.
            _tempCanvas2.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
            _tempCanvas3.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
            _tempCanvas.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
            PainterCanvas2.ClickDraw(Camera.main.WorldToScreenPoint(_tempCanvas.transform.position), Camera.main, _tempCanvas.renderTexture, _tempCanvas.canvasMat);
            _tempCanvas.ResetCanvas();
        }
        else
        {
            // Other modes only accumulate the stroke on the colour and erase layers; PainterCanvas
            // is updated once, at drag end.
            _tempCanvas.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
            _tempCanvas2.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        // Returning here also skips m_OnToolEnd, matching the m_OnToolStart call skipped at drag
        // start.
        if (_tempCanvas == null)
        {
            return;
        }

        // The strokes are already on the real canvases, so only EndDraw and destroying the
        // temporaries remain.
        if (_isLips || _isBlusher)
        {
            _tempCanvas.EndDraw();
            DestroyImmediate(_tempCanvas.gameObject);
            _tempCanvas = null;
            if (_isLips && _tempCanvas2 !=null)
            {
                _tempCanvas2.EndDraw();
                DestroyImmediate(_tempCanvas2.gameObject);
                _tempCanvas2 = null;
            }
        }
        else if (_isEyeShadow)
        {
            EventManager.TriggerEvent("Events.ViewEvents.SetDoraEyeState", false);
            _tempCanvas.EndDraw();
            DestroyImmediate(_tempCanvas.gameObject);
            _tempCanvas = null;
            // PainterCanvas is shown and reset, then rebuilt from the erase layer through a
            // transparent erase material that takes the snapshot as _SourceTex and the erase
            // layer's render texture as _RenderTex. Only after that is the colour layer stamped on
            // top.
            Material eraseMat = RenderTexturePainter.CreateMat(PainterCanvas2.scribbleShader, new Color(1, 1, 1, 0), BlendMode.One, BlendMode.Zero, 1, 0);
            RenderTexturePainter srcPainter = PainterCanvas;
            srcPainter.gameObject.SetActive(true);
            eraseMat.SetTexture("_SourceTex", _tempCanvas3.sourceTexture);
            eraseMat.SetTexture("_RenderTex", _tempCanvas3.renderTexture);
            srcPainter.ResetCanvas();
            srcPainter.ClickDraw(Camera.main.WorldToScreenPoint(_tempCanvas3.transform.position), Camera.main, _tempCanvas3.renderTexture, eraseMat);
            DestroyImmediate(eraseMat);
            srcPainter.ClickDraw(Camera.main.WorldToScreenPoint(_tempCanvas2.transform.position), Camera.main, _tempCanvas2.renderTexture, _tempCanvas2.canvasMat);
            DestroyImmediate(_tempCanvas2.gameObject);
            // The snapshot is destroyed separately because it was created in CreateErasePainter,
            // not by the painter.
            DestroyImmediate(_tempCanvas3.sourceTexture);
            DestroyImmediate(_tempCanvas3.gameObject);
        }
        else
        {
            // Same merge as for eye shadow, with _tempCanvas2 as the erase layer and _tempCanvas
            // as the colour layer.
            Material eraseMat = RenderTexturePainter.CreateMat(PainterCanvas.scribbleShader, new Color(1, 1, 1, 0), BlendMode.One, BlendMode.Zero, 1, 0);
            RenderTexturePainter srcPainter = PainterCanvas;
            srcPainter.gameObject.SetActive(true);
            eraseMat.SetTexture("_SourceTex", _tempCanvas2.sourceTexture);
            eraseMat.SetTexture("_RenderTex", _tempCanvas2.renderTexture);
            srcPainter.ResetCanvas();
            srcPainter.ClickDraw(Camera.main.WorldToScreenPoint(_tempCanvas2.transform.position), Camera.main, _tempCanvas2.renderTexture, eraseMat);
            DestroyImmediate(eraseMat);
            srcPainter.ClickDraw(Camera.main.WorldToScreenPoint(_tempCanvas.transform.position), Camera.main, _tempCanvas.renderTexture, _tempCanvas.canvasMat);
            DestroyImmediate(_tempCanvas.gameObject);
            DestroyImmediate(_tempCanvas2.sourceTexture);
            DestroyImmediate(_tempCanvas2.gameObject);
            if (_isFacePaint) {
                //绘画的订阅语音
                EventManager.TriggerEvent("Events.SoundEvents.CheckPlaySound");
            }
        }
        m_OnToolEnd.Invoke();
    }

    /// <summary>
    /// Resets PainterCanvas, initialises it again with _srcTex as its source, and draws _srcTex
    /// once with an alpha-blended material built from the Painter/Paint Shader, at the screen
    /// position of the sibling named brow.
    /// </summary>
    public void DrawDefaultBrow()
    {
        if(_srcTex == null)
        {
            return;
        }
        
        PainterCanvas.ResetCanvas();
        Shader paintShader = Shader.Find("Painter/Paint Shader");
        PainterCanvas.sourceTexture = _srcTex;
        PainterCanvas.Init();
        Material mat = RenderTexturePainter.CreateMat(paintShader, new Color(1, 1, 1, 0), BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha, 1.0f, 0.02f);
        mat.SetTexture("_MainTex", _srcTex);
        PainterCanvas.InitDraw(Camera.main.WorldToScreenPoint(PainterCanvas.transform.parent.Find("brow").position), Camera.main, _srcTex, mat);
        // The material is created for this single draw and destroyed right after it.
        DestroyImmediate(mat);
    }

    /// <summary>
    /// Stamps the canvas's own render texture onto itself, using its own canvas material at its own
    /// screen position.
    /// </summary>
    public void DrawCustomBrow()
    {
        PainterCanvas.ClickDraw(Camera.main.WorldToScreenPoint(PainterCanvas.transform.position), Camera.main, PainterCanvas.renderTexture, PainterCanvas.canvasMat);

    }
}
