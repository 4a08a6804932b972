/*
 * Builds a two-level icon picker on a Unity canvas. Awake finds the panels and template buttons by
 * child path, and Start raises the event that addListener binds to generateSelectPanel, which
 * fills the first panel from the current module's atlas. Picking a first-level icon swaps the two
 * panels with DOTween and raises ChooseFirstType. Second-level buttons are pooled and may be
 * locked; LockClick and UnlockAll both clear the lock and rebind the click to secondSelectClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class NormalUIManager : UIManager {

	protected Transform _templateBtn1;
	protected Transform _templateBtn2;
	protected Transform _1stSelectPanel;
	protected Transform _2ndSelectPanel;
	/// <summary>
	/// Button clones for each panel, reused across rebuilds; entries beyond the current sprite
	/// count are hidden, not destroyed.
	/// </summary>
	protected List<Transform> _1stSelectBtns = new List<Transform>();
	protected List<Transform> _2ndSelectBtns = new List<Transform>();
	protected Button _backTo1stPanelBtn;
	protected Button _takePhotoBtn;
	protected Button _storeBtn;
	protected Button _mapBtn;
	protected Button _doneBtn;
    protected Image _mask;
    Transform _panelShowPos;
	protected Transform _donePos;
    /// <summary>
    /// Taken from the second template's Icon on the first second-panel build; the template's own
    /// image is then cleared, so only clones show it.
    /// </summary>
    protected Material _uiMaterial;
	protected string[] _iconOrder;

	/// <summary>
	/// Each value is the numeric prefix of atlas sprite names: "1_..." sprites feed the first panel
	/// and "2_..." sprites the second.
	/// </summary>
	protected enum SelectType{
		FirstPanel = 1,
		SecondPanel = 2,
	}

	/// <summary>
	/// Panels and templates are required paths, while the other buttons and the mask stay null when
	/// missing. ShowUI, firstSelectClick and backToFirstSelect use _doneBtn and _donePos without
	/// checks.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		_1stSelectPanel = _transform.Find ("AnchorLeft/1stSelectPanel");
		_2ndSelectPanel = _transform.Find ("AnchorLeft/2ndSelectPanel");
		_templateBtn1 = _1stSelectPanel.Find ("Viewport/Content/TemplateBtn");
        _templateBtn2 = _2ndSelectPanel.Find("Viewport/Content/TemplateBtn");
        _panelShowPos= _1stSelectPanel.parent.Find("ShowPos");
        Transform temp = _2ndSelectPanel.Find ("BackBtn");
		if (temp != null) {
			_backTo1stPanelBtn = temp.GetComponent<Button> ();
		}
		temp = _transform.Find ("AnchorTopLeft/TakePhoto");
		if (temp != null) {
			_takePhotoBtn = temp.GetComponent<Button> ();
		}
		temp = _transform.Find ("AnchorTopRight/Done");
		if (temp != null) {
			_doneBtn = temp.GetComponent<Button> ();
			_donePos = _doneBtn.transform.parent.Find ("DonePos");
		}
		temp = _transform.Find ("AnchorTopRight/Store");
		if (temp != null) {
			_storeBtn = temp.GetComponent<Button> ();
		}
		temp = _transform.Find ("AnchorTopRight/Map");
		if (temp != null) {
			_mapBtn = temp.GetComponent<Button> ();
		}
		temp = _transform.Find ("Mask");
		if (temp != null) {
			_mask = temp.GetComponent<Image> ();
		}
		
	}

	protected override void Start ()
	{
		// The first panel is built only if addListener has already registered generateSelectPanel
		// for this event.
		EventManager.TriggerEvent("Events.UIEvents.GenerateSelectPanel");
	}
	//add listener to UI buttonclick and Eventlistener
	protected override void addListener ()
	{
		onButtonClick (_backTo1stPanelBtn, backToFirstSelect, string.Empty);
		onButtonClick (_takePhotoBtn, takePhoto, string.Empty);
		onButtonClick (_doneBtn, done, string.Empty);
		onButtonClick (_storeBtn, goToStore, string.Empty);
		onButtonClick (_mapBtn, backToMap, string.Empty);
		EventManager.AddListener ("Events.UIEvents.GenerateSelectPanel", generateSelectPanel);
		EventManager.AddListener<bool> ("Events.UIEvents.HandleMask", HandleMask);
		EventManager.AddListener ("Events.UIEvents.ShowUI", ShowUI);
		EventManager.AddListener ("Events.UIEvents.UnlockAll", UnlockAll);
	}
	//remove listener to UI buttonclick and Eventlistener
	protected override void removeListener ()
	{
		base.removeListener ();
		removeButtonClick (_backTo1stPanelBtn, backToFirstSelect);
		removeButtonClick (_takePhotoBtn, takePhoto);
		removeButtonClick (_doneBtn, done);
		removeButtonClick (_storeBtn, goToStore);
		removeButtonClick (_mapBtn, backToMap);
		EventManager.RemoveListener ("Events.UIEvents.GenerateSelectPanel", generateSelectPanel);
		EventManager.RemoveListener<bool> ("Events.UIEvents.HandleMask", HandleMask);
		EventManager.RemoveListener ("Events.UIEvents.ShowUI", ShowUI);
		EventManager.RemoveListener ("Events.UIEvents.UnlockAll", UnlockAll);
	}

    /// <summary>
    /// Shows the UI.be accessed by eventlistener
    /// </summary>
	protected virtual void ShowUI()
    {
        // Both tweens last 0.5 s with an overshoot ease, and ShowDora is raised only once the done
        // button arrives.
        _1stSelectPanel.DOLocalMove(_panelShowPos.localPosition, 0.5f).SetEase(Ease.OutBack);
        _doneBtn.transform.DOLocalMove(_donePos.localPosition, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
			EventManager.TriggerEvent("Events.ViewEvents.ShowDora");
        });
    }

    /// <summary>
    /// Unlock All the 2ndpanel icons.be accessed by eventlistener
    /// </summary>
	protected virtual void UnlockAll()
    {
        // Tests the lock child's own activeSelf, so pooled buttons that are hidden but still carry
        // a lock are unlocked too.
        for (int i = 0; i < _2ndSelectBtns.Count; i++)
        {
            if (_2ndSelectBtns[i].Find("lock").gameObject.activeSelf == true)
            {
				PayContentManager.Instance.UnlockIcon (_2ndSelectBtns[i].name);
                _2ndSelectBtns[i].Find("lock").gameObject.SetActive(false);
                _2ndSelectBtns[i].GetComponent<UIButton>().SetCallBack(secondSelectClick);

                Transform par = Instantiate(Resources.Load<Transform>("IconParticle"));
                par.transform.SetParent(_2ndSelectBtns[i]);
                par.transform.localScale = Vector3.one;
                par.transform.localPosition = Vector3.zero;
				Destroy (par.gameObject, 3);
            }
        }
    }

    /// <summary>
    /// show or hide the mask when do something.be accessed by eventlistener
    /// </summary>
    private void HandleMask(bool isShow)
    {
        // Does nothing without a Mask child. Showing activates the mask before the 0.2 s fade to
        // 0.7 so the fade is seen; hiding fades to 0 and deactivates only on completion.
        if (_mask != null)
        {
            float from;
            float to;
            if (isShow)
            {
                from = 0;
                to = 0.7f;
                _mask.gameObject.SetActive(true);
            }
            else
            {
                from = 0.7f;
                to = 0;
            }
            var col = _mask.color;
            col.a = from;
            _mask.DOFade(to, 0.2f).OnComplete(() => {
                _mask.gameObject.SetActive(isShow);
            });
        }
    }

    /// <summary>
    /// generates the select panel. only load the first panel.
    /// </summary>
	private void generateSelectPanel()
	{
		generateSelectPanel (SelectType.FirstPanel, DataManager.Instance.CurrentModuleType, string.Empty);
	}

    /// <summary>
    /// generates the panel based on SelectType. the second param may be nagetive, which is used to find the selected Icon on second panel
    /// </summary>
    /// <param name="sType">Select type.</param>
    /// <param name="mType">Module type.</param>
    /// <param name="typeName">Type name.</param>
    protected virtual void generateSelectPanel (SelectType sType, ModuleType mType, string typeName)
	{
		// First-panel sprites are reordered by _iconOrder, which also drops unmatched ones.
		// Second-panel sprites are filtered by typeName and kept in atlas order.
		List<Sprite> sprites;
		if (sType == SelectType.FirstPanel) {
			sprites = getSelectBtnSprite (sType, mType, string.Empty);
			sortUIIconByType (sprites);
		} else {
			sprites = getSelectBtnSprite (sType, mType, typeName);
		}

		int index = 0;
		List<Transform> btns;
		Transform template;
		if (sType == SelectType.FirstPanel) {
			btns = _1stSelectBtns;
			template = _templateBtn1;
		} else {
			btns = _2ndSelectBtns;
			template = _templateBtn2;
            if (_uiMaterial == null)
            {
                Image temp = template.Find("Icon").GetComponent<Image>();
                _uiMaterial = temp.material;
                temp.material = null;
            }
		}
		for (; index < sprites.Count; index++) {
			Transform temp;
			// Pooled buttons are reused in order; the template is cloned under the same parent and
			// at its local position only when the pool is shorter than the sprite list.
			if (index >= btns.Count) {
				temp = Instantiate (template);
				temp.SetParent (template.parent);
				temp.localScale = Vector3.one;
				temp.localPosition = template.localPosition;
				btns.Add (temp);
			} else {
				temp = btns [index];
			}
			temp.gameObject.SetActive(true);
			// The name is the sprite name after its first underscore, so "2_hat_red" becomes
			// "hat_red". It is the key given to CheckIconIsLock and UnlockIcon and matched by
			// LockClick.
			temp.name = sprites[index].name.Substring(sprites[index].name.IndexOf('_') + 1);
			Transform subtemp = temp.Find ("Icon");
			// A reused button starts from identity rotation and unit scale; SetNativeSize then
			// sizes the image to its new sprite.
			subtemp.localRotation = Quaternion.identity;
			subtemp.GetComponent<Image> ().sprite = sprites [index];
			subtemp.localScale = Vector3.one;

			if (sType == SelectType.SecondPanel)
            {
                subtemp.GetComponent<Image>().material = _uiMaterial;
            }
			subtemp.GetComponent<Image>().SetNativeSize(); 
			if (sType == SelectType.FirstPanel) {
				temp.GetComponent<UIButton> ().SetCallBack (firstSelectClick);
			} else {
				bool isLock = PayContentManager.Instance.CheckIconIsLock (temp.name);
				// Only odd indices can show a lock. If icons 0 to 3 are all locked, buttons 1 and
				// 3 route to LockClick, while 0 and 2 stay open.
				if (isLock&&index%2 != 0) {
					temp.GetComponent<UIButton> ().SetCallBack (LockClick);
					temp.Find ("lock").gameObject.SetActive (true);
				} else {
					temp.GetComponent<UIButton> ().SetCallBack (secondSelectClick);
					temp.Find ("lock").gameObject.SetActive (false);
				}
			}

		}
		// Content height is rows × (template height + spacing). The second panel counts one extra
		// row: 4 sprites with 100-unit rows and 10 spacing give 440 for the first panel and 550
		// for the second.
		RectTransform tempRect = template.parent.GetComponent<RectTransform>();
		if (tempRect) {
			Vector2 tempVec = tempRect.sizeDelta;
			if (sType == SelectType.SecondPanel)
				index++;
			tempVec.y = index * (template.GetComponent<RectTransform> ().rect.height + tempRect.GetComponent<VerticalLayoutGroup>().spacing);
			tempRect.sizeDelta = tempVec;
			if (sType == SelectType.SecondPanel)
            {
				// The second panel's content is placed one content-height up and then tweened to y
				// 0 over 1 s, so the list slides into view.
				Vector2 anc = tempRect.anchoredPosition;
                anc.y = tempVec.y;
                tempRect.anchoredPosition = anc;
				anc.y = 0;
				tempRect.DOAnchorPos(anc,1);
            }
		}
		// When the content RectTransform was found, this undoes the extra row, so hiding starts at
		// the first pooled button without a sprite.
		if (sType == SelectType.SecondPanel)
			index--;
		for (; index < btns.Count; index++) {
			btns[index].gameObject.SetActive(false);
		}
	}
	
    /// <summary>
    /// Gets the select button sprite. 
    /// </summary>
    /// <returns>The select button sprite.</returns>
    /// <param name="sType">S type.</param>
    /// <param name="moduleType">Module type.</param>
    /// <param name="typeName">Type name.</param>
    protected virtual List<Sprite> getSelectBtnSprite(SelectType sType,ModuleType moduleType, string typeName)
	{
		// SecondPanel gives the prefix "2_". A non-empty typeName must also appear somewhere in
		// the name, not only right after the prefix.
		Object[] objs = ResourcesManager.Instance.getAtlasResource (moduleType);
		List<Sprite> sprites = new List<Sprite> ();
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		sb.Append ((int)sType);
		sb.Append ("_");
		for(int i = 0; i < objs.Length; i++)
		{
			if (objs [i].name.StartsWith (sb.ToString ())) {
				if (string.IsNullOrEmpty (typeName)) {
					sprites.Add(objs[i] as Sprite);
				} else if (objs [i].name.Contains (typeName)) {
					sprites.Add (objs[i] as Sprite);
				}
			}
		}
		return sprites;
	}

    /// <summary>
    /// Sorts the UI icon by type which based on _iconOrder
    /// </summary>
    protected void sortUIIconByType (List<Sprite> sprites)
	{
		// Each _iconOrder entry, in order, moves the first sprite whose name contains it into the
		// result, and unmatched sprites are discarded. For example, {"hat","shoe"} with
		// {"1_shoe","1_hat","1_bag"} gives {"1_hat","1_shoe"}. _iconOrder must be set before the
		// first build.
		List<Sprite> tempSprites = new List<Sprite> ();
		for(int i = 0; i < _iconOrder.Length; i++){
			for (int j = 0; j < sprites.Count;j++) {
				if(sprites[j].name.Contains(_iconOrder[i])){
					tempSprites.Add (sprites [j]);
					// Removing the match keeps a later entry from picking the same sprite.
					sprites.RemoveAt (j);
					break;
				}
			}
		}
		sprites.Clear ();
		sprites.AddRange (tempSprites);
	}

    /// <summary>
    /// Firsts the select clicked.
    /// </summary>
	protected virtual void firstSelectClick(string name)
	{
		// Swaps the panels, moves the done button to local x 60 and sends the chosen name with
		// ChooseFirstType.
		switchAnim (_1stSelectPanel, _2ndSelectPanel);
		_doneBtn.transform.DOLocalMoveX (60, 0.5f);
		EventManager.TriggerEvent ("Events.ViewEvents.ChooseFirstType", name);
	}

    /// <summary>
    /// Seconds the select clicked.
    /// </summary>
	protected virtual void secondSelectClick(string name)
	{
        CheckPlaySound();
        EventManager.TriggerEvent ("Events.ViewEvents.ChooseSecondType", name);
	}

    /// <summary>
    /// check whether child has clicked
    /// </summary>
    protected virtual void LockClick(string name)
    {
        // The unlock runs only when VideoCheck invokes the callback. It then handles the first
        // button whose name matches exactly, as UnlockAll does.
        VideoCheck.ShowCheck(name, () =>
        {
            for (int i = 0; i < _2ndSelectBtns.Count; i++)
            {
                if (_2ndSelectBtns[i].name.CompareTo(name) == 0)
                {
					PayContentManager.Instance.UnlockIcon (name);
                    _2ndSelectBtns[i].Find("lock").gameObject.SetActive(false);
                    _2ndSelectBtns[i].GetComponent<UIButton>().SetCallBack(secondSelectClick);

                    Transform par = Instantiate(Resources.Load<Transform>("IconParticle"));
                    par.transform.SetParent(_2ndSelectBtns[i]);
                    par.transform.localScale = Vector3.one;
                    par.transform.localPosition = Vector3.zero;
				    Destroy (par.gameObject, 3);
                    break;
                }
            }
        });
    }

    /// <summary>
    /// Backs to first select panel.
    /// </summary>
	protected virtual void backToFirstSelect()
	{
		// Reverses firstSelectClick: the panels swap back and the done button returns to _donePos.
		switchAnim (_2ndSelectPanel, _1stSelectPanel);
		_doneBtn.transform.DOLocalMove (_donePos.localPosition, 0.5f);
	}

    /// <summary>
    /// Switchs the anim for dotween.
    /// </summary>
    protected void switchAnim(Transform t1, Transform t2)
	{
		
		// Both world positions are read before either tween starts, so the two transforms trade
		// places over 0.3 s.
		Vector3 ori = t1.position;
		Vector3 opp = t2.position;
		t1.DOMove (opp, 0.3f);
		t2.DOMove (ori, 0.3f);
	}

    /// <summary>
    /// Switchs the anim.
    /// </summary>
    /// <param name="t1">T1.</param>
    /// <param name="t2">T2.</param>
    /// <param name="action">Action.</param>
    protected void switchAnim(Transform t1, Transform t2, UnityAction action)
	{
		Vector3 ori = t1.position;
		Vector3 opp = t2.position;
		t1.DOMove (opp, 0.3f);
		t2.DOMove (ori, 0.3f).OnComplete(()=>{
			if(action!=null)
				action();
		});
	}

    /// <summary>
    /// Accessible for button event.
    /// </summary>
	protected virtual void takePhoto()
	{
        TakePhoto.Show();
    }

    /// <summary>
    /// Accessible for button event.
    /// </summary>
    protected virtual void backToMap()
	{
		BackToMap.Show();
	}

    /// <summary>
    /// Accessible for button event.
    /// </summary>
    protected virtual void goToStore()
	{
        IAPManager.Show();
    }

    /// <summary>
    /// Accessible for button event.
    /// </summary>
    protected virtual void done()
	{
        LoadingManager.Loading(Scenes.Map);
	}
}
