/*
 * Contract for a view that switches to the page at a given integer index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	//页面基类
	public interface IPage
	{
		void ShowPage(int index);
	}
}
