/*
 * A pop-up that, once the base confirm handling has run, loads the Map scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BackToMap : PopUpUIManager
{
    public static void Show()
    {
        Show("BackToMap", null);
    }

	public static void Show(System.Action cb)
	{
		Show("BackToMap", cb);
	}

    protected override void Confrim()
    {
        base.Confrim();

        LoadingManager.Loading (Scenes.Map);
    }
}
