/*
 * Erases marks from a set of painter canvases as the user scrubs over them with a drag. When the
 * drag starts, each initialised canvas is copied into a temporary erase-mode scribble painter
 * placed over it, and the original is hidden. Each drag event draws at the drag point on every
 * temporary painter. When the drag ends, each original is shown again, reset, and redrawn from its
 * temporary painter through a transparent erase material, and then the temporary objects are
 * destroyed. A shower particle effect plays from drag start until the drag tween finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using DG.Tweening;

public class MakeupCleanTool : BaseTool
{
    [Space]
    [Header("Scribble Clean Tool")]
    public ParticleSystem showerParticle;

    /// <summary>
    /// 多个画布
    /// </summary>
    public RenderTexturePainter[] painterCanvas;

    public Texture2D penTex;
    /// <summary>
    /// 画笔大小
    /// </summary>
    public float penScale = 1.0f;

    /// <summary>
    /// Kept index-aligned with painterCanvas: entry i is the temporary painter for canvas i, or
    /// null when that canvas was not initialised, because OnDragToolEnd pairs the two lists by
    /// index.
    /// </summary>
    List<RenderTexturePainter> m_tempPainterCanvas = new List<RenderTexturePainter>();

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if(showerParticle)
        {
            showerParticle.Play();
        }
        m_tempPainterCanvas.Clear();
        foreach (var item in painterCanvas)
        {
            if (item.isInited)
            {
                m_tempPainterCanvas.Add(CreateTempPainter(item));
            }
            else
            {
                // The null placeholder keeps the indexes aligned; canvas i is still hidden below
                // and shown again at drag end.
                m_tempPainterCanvas.Add(null);
            }
            item.gameObject.SetActive(false);
        }
        m_OnToolStart.Invoke();
    }

    /// <summary>
    /// 创建画框
    /// </summary>
    protected virtual RenderTexturePainter CreateTempPainter(RenderTexturePainter sourcePainer)
    {
        GameObject obj = new GameObject("temp paint canvas");
        RenderTexturePainter painter = obj.AddComponent<RenderTexturePainter>();
        painter.sortingLayerName = sourcePainer.sortingLayerName;
        painter.sortingOrder = sourcePainer.sortingOrder;
        painter.useSourceTexSize = false;
        painter.canvasWidth = sourcePainer.canvasWidth;
        painter.canvasHeight = sourcePainer.canvasHeight;
        painter.paintShader = sourcePainer.paintShader;
        painter.scribbleShader = sourcePainer.scribbleShader;
        painter.paintType = RenderTexturePainter.PaintType.Scribble;


        // ReadPixels copies from the active render texture, so the source canvas's target is
        // bound, read into a new ARGB32 texture of the same size, applied, and then unbound so
        // later rendering is not left pointing at it.
        Texture2D rTex = new Texture2D(sourcePainer.renderTexture.width, sourcePainer.renderTexture.height, TextureFormat.ARGB32, false);
        RenderTexture.active = sourcePainer.renderTexture;
        rTex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        rTex.Apply();
        RenderTexture.active = null;
        painter.sourceTexture = rTex;
        painter.penTex = penTex != null ? penTex : sourcePainer.penTex;
        painter.brushScale = penScale;
        painter.isAutoInit = false;
        painter.isAutoDestroy = true;
        painter.isErase = true;
        painter.transform.parent = sourcePainer.transform.parent;
        // Same parent, rotation and scale as the source, shifted -0.001 on local z so the
        // temporary canvas does not sit at exactly the source's depth.
        painter.transform.localPosition = sourcePainer.transform.localPosition + new Vector3(0.0f, 0.0f, -0.001f);
        painter.transform.localScale = sourcePainer.transform.localScale;
        painter.transform.localRotation = sourcePainer.transform.localRotation;
        painter.Init();
        return painter;
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        //填充画布
        Transform target = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
        foreach (var item in m_tempPainterCanvas)
        {
            if (item != null)
            {
                // The drag point (triggerPos when set, otherwise the drag target) is converted to
                // screen space with the main camera on every event.
                item.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
            }
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        // One erase material serves every canvas: the first canvas's scribble shader, transparent
        // white, and One and Zero blend modes. Its two textures are set again for each canvas, and
        // it is destroyed once the loop is done.
        Material eraseMat = RenderTexturePainter.CreateMat(painterCanvas[0].scribbleShader, new Color(1, 1, 1, 0), BlendMode.One, BlendMode.Zero, 1, 0);
        for (int i = 0; i < m_tempPainterCanvas.Count; i++)
        {
            RenderTexturePainter srcPainter = painterCanvas[i];
            srcPainter.gameObject.SetActive(true);

            RenderTexturePainter painter = m_tempPainterCanvas[i];
            if (painter != null)
            {
                eraseMat.SetTexture("_SourceTex", painter.sourceTexture);
                eraseMat.SetTexture("_RenderTex", painter.renderTexture);
                srcPainter.ResetCanvas();
                srcPainter.ClickDraw(Camera.main.WorldToScreenPoint(painter.transform.position), Camera.main, painter.renderTexture, eraseMat);

                // The snapshot texture was created in CreateTempPainter, so it is destroyed here
                // together with the temporary object.
                DestroyImmediate(painter.sourceTexture);
                DestroyImmediate(painter.gameObject);
            }
        }

        m_tempPainterCanvas.Clear();

        m_OnToolEnd.Invoke();
        DestroyImmediate(eraseMat);
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if(showerParticle)
        {
            showerParticle.Stop();
        }
    }

    public override void ResetStatus()
    {

    }

    public override void InitStatus()
    {

    }
}
