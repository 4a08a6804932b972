/*
 * Tween helpers that snap a Transform to a start local position and move it linearly to an end
 * position. Shorter overloads fill in a 0.3 s duration or no callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class Utils
{
	public Utils ()
	{

	}

    public static void MoveAnim(Transform trans,Vector3 pos1,Vector3 pos2)
    {
        MoveAnim(trans, pos1, pos2, 0.3f);
    }

    public static void MoveAnim(Transform trans, Vector3 pos1, Vector3 pos2, float time)
    {
        MoveAnim(trans,pos1,pos2,time,null);
    }

    public static void MoveAnim(Transform trans, Vector3 pos1, Vector3 pos2, Action cb)
    {
        MoveAnim(trans, pos1, pos2, 0.3f, cb);
    }

    /// <summary>
    /// A null transform returns at once. Setting pos1 first means the tween always starts from
    /// there, whatever the current position; cb runs on completion if given.
    /// </summary>
    public static void MoveAnim(Transform trans,Vector3 pos1,Vector3 pos2,float time,Action cb)
    {
        if (trans == null)
        {
            return;
        }
        trans.localPosition = pos1;
        trans.DOLocalMove(pos2, time).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (cb != null)
            {
                cb();
            }
        });
    }
}
