// Stand-in for the RenderTexturePainter painting plug-in: a canvas of pixels painted on the CPU at the screen points it is given.
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType
    {
        Scribble = 0,
        Brush = 1
    }

    public PaintType paintType = PaintType.Scribble;
    public Texture sourceTexture;
    public Texture penTex;
    public Shader paintShader;
    public Shader scribbleShader;
    public string sortingLayerName = "Default";
    public int sortingOrder;
    public bool useSourceTexSize = true;
    public int canvasWidth = 512;
    public int canvasHeight = 512;
    // The colour of an empty canvas.
    public Color canvasColor = new Color(1f, 1f, 1f, 0f);
    public float brushScale = 1f;
    public bool isAutoInit = true;
    public bool isAutoDestroy = true;
    public bool isErase;

    public bool isInited { get; private set; }
    public RenderTexture renderTexture { get; private set; }
    public Material canvasMat { get; private set; }

    // The last stamped canvas point of the stroke, so that a stroke is joined up between Drawing calls.
    private bool m_HasLast;
    private Vector2 m_Last;

    // Builds the canvas: a copy of the source (Brush mode or an erase painter) or empty (Scribble: strokes reveal the source).
    public void Init()
    {
        if (useSourceTexSize && sourceTexture != null)
        {
            canvasWidth = sourceTexture.width;
            canvasHeight = sourceTexture.height;
        }
        if (renderTexture == null || renderTexture.width != canvasWidth || renderTexture.height != canvasHeight)
        {
            renderTexture = new RenderTexture(canvasWidth, canvasHeight, 0);
            renderTexture.name = name;
        }
        if (canvasMat == null)
        {
            canvasMat = CreateMat(paintType == PaintType.Scribble ? scribbleShader : paintShader, canvasColor, BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha, 1f, 0f);
        }
        canvasMat.SetTexture("_SourceTex", sourceTexture);
        canvasMat.SetTexture("_RenderTex", renderTexture);
        Color[] px = renderTexture.pixels;
        for (int y = 0; y < canvasHeight; y++)
        {
            for (int x = 0; x < canvasWidth; x++)
            {
                px[y * canvasWidth + x] = paintType == PaintType.Brush || isErase ? Source(x, y) : canvasColor;
            }
        }
        m_HasLast = false;
        isInited = true;
    }

    public void ResetCanvas()
    {
        if (renderTexture == null)
        {
            return;
        }
        Color[] px = renderTexture.pixels;
        for (int i = 0; i < px.Length; i++)
        {
            px[i] = canvasColor;
        }
    }

    public void EndDraw()
    {
        m_HasLast = false;
    }

    // One pen stamp at the screen point, joined to the previous stamp of the stroke.
    public void Drawing(Vector3 screenPos, Camera camera = null)
    {
        Vector2 p = CanvasPoint(screenPos, camera);
        int penW, penH;
        PenSize(out penW, out penH);
        if (m_HasLast)
        {
            float step = Math.Max(1f, Math.Min(penW, penH) / 4f);
            int n = (int)Math.Ceiling((p - m_Last).magnitude / step);
            for (int i = 1; i <= n; i++)
            {
                Stamp(m_Last + (p - m_Last) * ((float)i / n), penW, penH);
            }
        }
        else
        {
            Stamp(p, penW, penH);
        }
        m_Last = p;
        m_HasLast = true;
    }

    // Blends `pen` into the canvas, pixel for pixel, centred on the canvas point under the screen point.
    public void ClickDraw(Vector3 screenPos, Camera camera, Texture pen, Material drawMat)
    {
        Vector2 c = CanvasPoint(screenPos, camera);
        BlendMode src = (BlendMode)drawMat.GetInt("_SrcBlend");
        BlendMode dst = (BlendMode)drawMat.GetInt("_DstBlend");
        float alpha = drawMat.GetFloat("_Alpha");
        float cutoff = drawMat.GetFloat("_Cutoff");
        int x0 = (int)Math.Round(c.x - pen.width / 2f);
        int y0 = (int)Math.Round(c.y - pen.height / 2f);
        Color[] px = renderTexture.pixels;
        int w = renderTexture.width;
        for (int j = 0; j < pen.height; j++)
        {
            for (int i = 0; i < pen.width; i++)
            {
                int x = x0 + i;
                int y = y0 + j;
                if (x < 0 || y < 0 || x >= w || y >= renderTexture.height)
                {
                    continue;
                }
                Color s = pen.pixels[j * pen.width + i];
                s.a *= alpha;
                if (s.a < cutoff)
                {
                    continue;
                }
                Color d = px[y * w + x];
                float fs = Factor(src, s), fd = Factor(dst, s);
                px[y * w + x] = new Color(s.r * fs + d.r * fd, s.g * fs + d.g * fd, s.b * fs + d.b * fd,
                    Math.Min(1f, s.a * (src == BlendMode.SrcAlpha ? 1f : fs) + d.a * fd));
            }
        }
    }

    public void InitDraw(Vector3 screenPos, Camera camera, Texture pen, Material drawMat)
    {
        ClickDraw(screenPos, camera, pen, drawMat);
    }

    // The blend modes, alpha and cutoff are kept as material properties for ClickDraw.
    public static Material CreateMat(Shader shader, Color color, BlendMode bmSrc, BlendMode bmDst, float alpha, float cutoff)
    {
        Material mat = new Material(shader);
        mat.color = color;
        mat.SetInt("_SrcBlend", (int)bmSrc);
        mat.SetInt("_DstBlend", (int)bmDst);
        mat.SetFloat("_Alpha", alpha);
        mat.SetFloat("_Cutoff", cutoff);
        return mat;
    }

    private static float Factor(BlendMode mode, Color s)
    {
        switch (mode)
        {
            case BlendMode.Zero:
                return 0f;
            case BlendMode.SrcAlpha:
                return s.a;
            case BlendMode.OneMinusSrcAlpha:
                return 1f - s.a;
            default:
                return 1f;
        }
    }

    // The canvas lies centred on this transform, 100 pixels a local unit (so scaled and turned with it).
    private Vector2 CanvasPoint(Vector3 screenPos, Camera camera)
    {
        Camera cam = camera != null ? camera : Camera.main;
        Vector3 p = transform.InverseTransformPoint(cam.ScreenToWorldPoint(screenPos));
        return new Vector2(p.x * 100f + renderTexture.width / 2f, p.y * 100f + renderTexture.height / 2f);
    }

    // Without a pen texture the pen is a round brush 32 pixels wide.
    private void PenSize(out int w, out int h)
    {
        w = Math.Max(1, (int)Math.Round((penTex != null ? penTex.width : 32) * brushScale));
        h = Math.Max(1, (int)Math.Round((penTex != null ? penTex.height : 32) * brushScale));
    }

    private float PenAlpha(int i, int j, int w, int h)
    {
        if (penTex == null)
        {
            float dx = (i + 0.5f) / w - 0.5f, dy = (j + 0.5f) / h - 0.5f;
            return dx * dx + dy * dy <= 0.25f ? 1f : 0f;
        }
        return penTex.pixels[(j * penTex.height / h) * penTex.width + i * penTex.width / w].a;
    }

    private Color Source(int x, int y)
    {
        if (sourceTexture == null)
        {
            return canvasColor;
        }
        int sx = x * sourceTexture.width / renderTexture.width;
        int sy = y * sourceTexture.height / renderTexture.height;
        return sourceTexture.pixels[sy * sourceTexture.width + sx];
    }

    // Scribble reveals the source under the pen, an erase painter clears it, Brush lays the pen's colour.
    private void Stamp(Vector2 centre, int w, int h)
    {
        Color[] px = renderTexture.pixels;
        int cw = renderTexture.width;
        int x0 = (int)Math.Round(centre.x - w / 2f);
        int y0 = (int)Math.Round(centre.y - h / 2f);
        for (int j = 0; j < h; j++)
        {
            for (int i = 0; i < w; i++)
            {
                int x = x0 + i;
                int y = y0 + j;
                float a = PenAlpha(i, j, w, h);
                if (a <= 0f || x < 0 || y < 0 || x >= cw || y >= renderTexture.height)
                {
                    continue;
                }
                Color d = px[y * cw + x];
                Color s;
                if (isErase)
                {
                    s = new Color(d.r, d.g, d.b, 0f);
                }
                else if (paintType == PaintType.Scribble)
                {
                    s = Source(x, y);
                }
                else
                {
                    s = penTex != null ? penTex.pixels[(j * penTex.height / h) * penTex.width + i * penTex.width / w] : Color.white;
                    s.a = 1f;
                }
                px[y * cw + x] = new Color(d.r + (s.r - d.r) * a, d.g + (s.g - d.g) * a, d.b + (s.b - d.b) * a, d.a + (s.a - d.a) * a);
            }
        }
    }
}
