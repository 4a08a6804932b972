/*
 * Builds the dress-up selection panels. The first panel lists category icons sorted with
 * _iconOrder, which is set to DRESS_UP_ORDER; the second lists items of the clicked category. Both
 * panels reuse pooled button copies and resize the scroll content. Headwear, earrings and necklace
 * icons come from the make-up atlas and share a material taken from the first template. Clicks go
 * to base handlers, LockClick, or events that DressUpSceneManager listens for.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class DressUpUIManager : NormalUIManager
{
	public static DressUpUIManager Instance = null;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		_iconOrder = DressUpSceneManager.DRESS_UP_ORDER;
	}

	protected override void addListener()
	{
		base.addListener();
	}

	protected override void removeListener()
	{
		base.removeListener();
	}

	protected override void firstSelectClick(string name)
	{
		base.firstSelectClick(name);
		generateSelectPanel(SelectType.SecondPanel, ModuleType.kDressUp, name);
	}

	/// <summary>
	/// Buttons are reused by index from the pool, and new ones are cloned from the template only
	/// when the pool runs short; leftover buttons are hidden at the end.
	/// </summary>
	protected override void generateSelectPanel (SelectType sType, ModuleType mType, string typeName)
	{
		List<Sprite> sprites;
		if (sType == SelectType.FirstPanel)
		{
			sprites = getSelectBtnSprite(sType, mType, string.Empty);
			sortUIIconByType(sprites);
		}
		else
		{
			sprites = getSelectBtnSprite(sType, mType, typeName);
		}
		int i = 0;
		List<Transform> _templateBtns;
		Transform _templateBtn;
		if (sType == SelectType.FirstPanel)
		{
			_templateBtns = _1stSelectBtns;
			_templateBtn = _templateBtn1;

			// The first template's material is captured once into _uiMaterial and removed from the
			// template, so icons get it only when they are make-up atlas items.
			if (_uiMaterial == null)
			{
				Image img = _templateBtn.Find("Icon").GetComponent<Image>();
				_uiMaterial = img.material;
				img.material = null;
			}
		}
		else
		{
			_templateBtns = _2ndSelectBtns;
			_templateBtn = _templateBtn2;
			_templateBtn.Find("Icon").GetComponent<Image>().material = null;
		}

		for (; i < sprites.Count; i++)
		{
			Transform tg;
			if (i >= _templateBtns.Count)
			{
				tg = GameObject.Instantiate(_templateBtn);
				tg.SetParent(_templateBtn.parent);
				tg.localScale = Vector3.one;
                tg.localPosition = _templateBtn.localPosition;
				_templateBtns.Add(tg);
			}
			else
			{
				tg = _templateBtns[i];
			}
			tg.gameObject.SetActive(true);
			// Name is the sprite name after its first underscore, e.g. "x_shoes3" becomes
			// "shoes3"; with no underscore IndexOf gives -1 and the whole name is kept.
			tg.name = sprites[i].name.Substring(sprites[i].name.IndexOf("_") + 1);
			var icon = tg.Find("Icon");
			icon.localRotation = Quaternion.identity;
			icon.GetComponent<Image>().sprite = sprites[i];
			// Second-panel icons also have the material cleared otherwise, since a pooled button
			// keeps whatever was set last.
			if (sType == SelectType.FirstPanel && CheckIsMakeUpAltas(tg.name))
			{
				icon.GetComponent<Image>().material = _uiMaterial;
			}
			else if (sType == SelectType.SecondPanel)
			{
				if (CheckIsMakeUpAltas(tg.name))
				{
					icon.GetComponent<Image>().material = _uiMaterial;
				}
				else
				{
					icon.GetComponent<Image>().material = null;
				}
			}
			icon.GetComponent<Image>().SetNativeSize();
			icon.localScale = Vector3.one;

			if (sType == SelectType.FirstPanel)
			{
				tg.GetComponent<UIButton>().SetCallBack(firstSelectClick);
			}
			else
			{
				bool isLocked = PayContentManager.Instance.CheckIconIsLock(tg.name);
				// A locked item shows the lock and routes to LockClick only at odd indices; at
				// even indices it stays selectable.
				if (isLocked && i % 2 != 0)
				{
					tg.GetComponent<UIButton>().SetCallBack(LockClick);
					tg.Find("lock").gameObject.SetActive(true);
				}
				else
				{
					tg.GetComponent<UIButton>().SetCallBack(secondSelectClick);
					tg.Find("lock").gameObject.SetActive(false);
				}
			}
		}

		//计算滑动区域 详细参考ScrollRect
		var rt = _templateBtn.parent.GetComponent<RectTransform>();
		if (rt)
		{
			Vector2 sizeDelta = rt.sizeDelta;

			// The second panel counts one extra row, e.g. 5 items with height 100 and spacing 10
			// give 6 × 110 = 660; its content then starts shifted up by that height and slides to
			// y = 0 over one second.
			if(sType == SelectType.SecondPanel)
				i++;
			
			sizeDelta.y = i * (_templateBtn.GetComponent<RectTransform>().rect.height + rt.GetComponent<VerticalLayoutGroup>().spacing);

			rt.sizeDelta = sizeDelta;
			if (sType == SelectType.SecondPanel)
			{
				Vector2 pos = rt.anchoredPosition;
				pos.y = sizeDelta.y;
				rt.anchoredPosition = pos;
				pos.y = 0;
				rt.DOAnchorPos(pos, 1f);
			}
		}

		// Steps back from the extra row counted above, so hiding starts at the first unused
		// button.
		if (sType == SelectType.SecondPanel)
			i--;
		
		for (; i < _templateBtns.Count; i++)
		{
			_templateBtns[i].gameObject.SetActive(false);
		}

		InitReset(sType);
	}

	/// <summary>
	/// The second-panel template's callback raises the reset event with true, so the scene manager
	/// also clears the subtype.
	/// </summary>
	private void InitReset(SelectType sType)
	{
		if (sType == SelectType.SecondPanel)
		{
			_templateBtn2.GetComponent<UIButton>().SetCallBack((arg) =>
			{
				EventManager.TriggerEvent<bool>("Events.ViewEvents.ResetCharacterDressUp", true);
			});
		}
	}

	protected override void secondSelectClick(string name) 
	{
		base.secondSelectClick(name);
	}

	/// <summary>
	/// Item sprites for headwear, earrings and necklace come from the make-up module. The first
	/// panel also gets make-up atlas sprites whose names start with the panel number and an
	/// underscore and contain one of those three names.
	/// </summary>
	protected override List<Sprite> getSelectBtnSprite(SelectType sType, ModuleType moduleType, string typeName)
	{
		List<Sprite> allsprites;
		if (sType != SelectType.FirstPanel && sType == SelectType.SecondPanel && CheckIsMakeUpAltas(typeName))
		{
			allsprites = base.getSelectBtnSprite(sType, ModuleType.kMakeUp, typeName);
		}
		else
		{
			allsprites = base.getSelectBtnSprite(sType, moduleType, typeName);
		}

		if (sType == SelectType.FirstPanel)
		{
			var tg = ResourcesManager.Instance.getAtlasResource(ModuleType.kMakeUp);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append((int)sType);
			sb.Append("_");
			foreach (var t in tg)
			{
				if (t.name.StartsWith(sb.ToString()) && CheckIsMakeUpAltas(t.name))
				{
					allsprites.Add(t as Sprite);
				}
			}
		}

		return allsprites;
	}

	protected override void done()
	{
		// Raises the event that DressUpSceneManager handles by saving the character and loading
		// the map.
		EventManager.TriggerEvent("Events.ViewEvents.SaveMainCharacter");
	}

	/// <summary>
	/// True when the name contains headwear, earrings or necklace, the categories taken from the
	/// make-up atlas.
	/// </summary>
	private bool CheckIsMakeUpAltas(string resName)
	{
		if (resName.Contains(DressUpSceneManager.DRESS_UP_ORDER[4])
		    || resName.Contains(DressUpSceneManager.DRESS_UP_ORDER[5])
		    || resName.Contains(DressUpSceneManager.DRESS_UP_ORDER[6]))
		{
			return true;
		}
		return false;
	}
}
