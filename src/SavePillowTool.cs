using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Captures a centred Width x Height block of the rendered frame into a texture while
/// BeginSavePillow is set, and shares it through DataManager.
/// </summary>
public class SavePillowTool : MonoBehaviour
{

	public static bool BeginSavePillow = false;
	public static int Width = 0;
	public static int Height = 0;
	public RawImage img;

	void OnPostRender()
	{

		if (BeginSavePillow) {
			RenderTexture.active = null;
			// DataManager's texture (the capture of the frame before) is replaced below, so it is freed.
			Destroy (DataManager.Instance.PillowTexture);
			Texture2D pillow = new Texture2D (Width, Height, TextureFormat.ARGB32, false);
			pillow.ReadPixels (new Rect ((Screen.width - Width) / 2, (Screen.height - Height) / 2, Width, Height), 0, 0, false);
			pillow.Apply ();
			DataManager.Instance.PillowTexture = pillow;
			img.texture = pillow;
		}
	}
}
