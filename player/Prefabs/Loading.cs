using UnityEngine;
using B = Build;

/// <summary>
/// Resources "Loading": LoadingManager on a canvas, its bar at "Base/Canvas/Bar".
/// </summary>
public static class LoadingPrefab
{
	public static GameObject Build()
	{
		GameObject root = B.Canvas("Loading");
		B.Add<LoadingManager>(root);
		GameObject bar = B.UI("Canvas", B.UI("Base", root.transform).transform, 0, -400);
		B.UI("Bar", bar.transform);
		return root;
	}
}
