/*
 * Builds the face-paint scene's two selection panels, for face-paint designs and for pens, and
 * moves the pen tool and side panels in step with scene events. Start fills both panels through
 * generateSelectPanel, and each button gets a lock or a select callback from PayContentManager.
 * Clicks, and unlocks through video or UnlockAll, turn into ChooseFirstType and ChooseSecondType
 * events for the view. The _isShowPen and _isShowSideBar flags are set by event handlers and
 * cleared by done or backToFirstSelect, so later pen and panel moves depend on them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class FacePaintUIManager : NormalUIManager
{
	public static FacePaintUIManager Instance;
	private const int AUDIO_COUNT = 5;
	public Transform PanelPos, PanelPos2;
	public Transform Pen;
	private Transform _penPos;
	private Vector3 _originPenPos;
	private bool _isShowPen = false;
	private bool _isPenPulse = false;
	private bool _isShowSideBar = false;

	protected override void Awake ()
	{
		base.Awake();
		Instance = this;
		_iconOrder = FacePaintSceneManager.FACE_PAINT_ORDER;
		// Captured before any tween moves the pen, so done and backToFirstSelect can always return
		// it to its scene position.
		_originPenPos = Pen.localPosition;
		InitTrans();
	}

	protected override void ShowUI(){
		_doneBtn.transform.DOLocalMove(_donePos.localPosition, 0.5f).SetEase(Ease.OutBack);
	}

	private void InitTrans(){
		_penPos = Pen.parent.Find ("PenPos");
	}

	protected override void addListener(){
		base.addListener();
		EventManager.AddListener("Events.UIEvents.ShowSideBar", this.ShowSideBar);
		EventManager.AddListener<Sprite>("Events.UIEvents.SetPenSprite", this.SetPenSprite);
		EventManager.AddListener<RenderTexturePainter,RenderTexturePainter>("Events.UIEvents.SetRenderTexturePainter", this.SetRenderTexturePainter);
		EventManager.AddListener<Color>("Events.UIEvents.SetCanvasColor", this.SetCanvasColor);
		EventManager.AddListener("Events.SoundEvents.CheckPlaySound", this.CheckPlaySound);
	}

	protected override void removeListener(){
		base.removeListener();
		EventManager.RemoveListener("Events.UIEvents.ShowSideBar", this.ShowSideBar);
		EventManager.RemoveListener<Sprite>("Events.UIEvents.SetPenSprite", this.SetPenSprite);
		EventManager.RemoveListener<RenderTexturePainter,RenderTexturePainter>("Events.UIEvents.SetRenderTexturePainter", this.SetRenderTexturePainter);
		EventManager.RemoveListener<Color>("Events.UIEvents.SetCanvasColor", this.SetCanvasColor);
		EventManager.RemoveListener("Events.SoundEvents.CheckPlaySound", this.CheckPlaySound);
	}

	protected override void Start ()
	{
		// Both panels are filled up front. The second call also starts that panel's slide-in and
		// leaves _templateBtn2 active as the reset button.
		generateSelectPanel(SelectType.FirstPanel,ModuleType.kSleep,"facepaint");
		generateSelectPanel(SelectType.SecondPanel,ModuleType.kSleep,"pen");
	}
		
	protected override void generateSelectPanel (SelectType sType,ModuleType mType,string typeName)
	{
		// The sprite lookup always passes SelectType.SecondPanel, whichever panel is being filled.
		List<Sprite> sprites = getSelectBtnSprite(SelectType.SecondPanel,mType,typeName);

		// Existing buttons in btns are reused by index, and new ones are cloned only when there
		// are more sprites than buttons.
		List<Transform> btns;
		Transform template;
		if (sType == SelectType.FirstPanel) {
			btns = _1stSelectBtns;
			template = _templateBtn1;
		} else {
			btns = _2ndSelectBtns;
			template = _templateBtn2;
			// Runs only on the first pen-panel build. The template icon's material is kept for the
			// cloned pen icons and removed from the template, which stays visible as the reset
			// button.
			if (_uiMaterial == null) {
				Image img = template.Find ("Icon").GetComponent<Image> ();
				_uiMaterial = img.material;
				img.material = null;
			}
		}

		int i = 0;
		for (; i < sprites.Count; i++) {
			Transform item;
			if (i >= btns.Count) {
				item = Instantiate (template) as Transform;
				item.SetParent(template.parent);
				item.localScale = Vector3.one;
				item.localPosition = template.localPosition;
				btns.Add (item);
			} else {
				item = btns[i];
			}
			item.gameObject.SetActive (true);
			// The part after the first underscore becomes the button name and the key for lock
			// checks. For example, "facepaint_star" becomes "star". A name with no underscore
			// stays whole, because IndexOf returns -1.
			item.name = sprites [i].name.Substring(sprites[i].name.IndexOf("_")+1);
			Transform icon = item.Find ("Icon");
			icon.localRotation = Quaternion.identity;
			icon.GetComponent<Image> ().sprite = sprites [i];
			if(sType == SelectType.SecondPanel){
				icon.GetComponent<Image>().material = _uiMaterial;
			}
			icon.localScale = Vector3.one;
			icon.GetComponent<Image> ().SetNativeSize ();

			if (sType == SelectType.FirstPanel) {
				bool isUnlock = PayContentManager.Instance.CheckIconIsLock (item.name);
				// A button shows a lock only when CheckIconIsLock returns true and its index is
				// odd (1, 3, 5…). Even-indexed buttons are always selectable.
				if (isUnlock && i % 2 != 0) { // create locker
					item.GetComponent<UIButton>().SetCallBack(LockClick);
					item.Find ("lock").gameObject.SetActive (true);
				} else {
					item.GetComponent<UIButton>().SetCallBack(firstSelectClick);
					item.Find ("lock").gameObject.SetActive (false);
				}
			} else {
				bool isUnlock = PayContentManager.Instance.CheckIconIsLock (item.name);
				if (isUnlock && i % 2 != 0) { // create locker
					item.GetComponent<UIButton>().SetCallBack(LockClick);
					item.Find ("lock").gameObject.SetActive (true);
				} else {
					item.GetComponent<UIButton>().SetCallBack(secondSelectClick);
					item.Find ("lock").gameObject.SetActive (false);
				}
			}
		}
		RectTransform scroll = template.parent.GetComponent<RectTransform>();
		if (scroll) {
			Vector2 scrollSize = scroll.sizeDelta;
			if (sType == SelectType.SecondPanel) {
				// The pen panel holds one more row, the visible reset button. For example, 4
				// sprites with a 100-high row and 10 spacing give a height of 440 for the first
				// panel and 550 for the pen panel.
				i += 1;
			}
			scrollSize.y = i * (template.GetComponent<RectTransform>().rect.height + scroll.GetComponent<VerticalLayoutGroup>().spacing);
			scroll.sizeDelta = scrollSize;
			if (sType == SelectType.SecondPanel) {
				Vector2 pos = scroll.anchoredPosition;
				// The content starts pushed up by its full height and tweens to 0 over one second,
				// so the list slides into view.
				pos.y = scrollSize.y;
				scroll.anchoredPosition = pos;
				pos.y = 0;
				scroll.DOAnchorPos (pos,1);
			}
		}
		if (sType == SelectType.SecondPanel) {
			// Undoes the extra row so that hiding starts right after the last button that was
			// filled.
			i -=1;
		}
		// Buttons left over from a longer earlier build are hidden, not destroyed, so they can be
		// reused later.
		for (; i < btns.Count; i++) {
			btns [i].gameObject.SetActive (false);
		}
		if (sType == SelectType.FirstPanel) {
			_templateBtn2.gameObject.SetActive (false);
		} else {
			_templateBtn2.gameObject.SetActive (true);
			_templateBtn2.GetComponent<UIButton>().SetCallBack((string objName)=>{
				EventManager.TriggerEvent("Events.ViewEvents.ResetFacePaint");
			});
		}
	}

	protected override void UnlockAll(){
		// Each button that still shows a lock is unlocked in PayContentManager and rebound to its
		// panel's select callback. It also gets a particle effect that is destroyed after 3
		// seconds.
		for (int i = 0; i < _1stSelectBtns.Count; i++) {
			if(_1stSelectBtns[i].Find("lock").gameObject.activeSelf){
				PayContentManager.Instance.UnlockIcon(_1stSelectBtns[i].name);
				_1stSelectBtns[i].Find("lock").gameObject.SetActive(false);
				_1stSelectBtns[i].GetComponent<UIButton>().SetCallBack(firstSelectClick);
				Transform iconParticle = Instantiate(Resources.Load<Transform>("IconParticle"));
				iconParticle.transform.SetParent(_1stSelectBtns[i]);
				iconParticle.transform.localScale = Vector3.one;
				iconParticle.transform.localPosition = Vector3.zero;
				Destroy(iconParticle.gameObject,3);
			}
		}
		for (int i = 0; i < _2ndSelectBtns.Count; i++) {
			if(_2ndSelectBtns[i].Find("lock").gameObject.activeSelf){
				PayContentManager.Instance.UnlockIcon(_2ndSelectBtns[i].name);
				_2ndSelectBtns[i].Find("lock").gameObject.SetActive(false);
				_2ndSelectBtns[i].GetComponent<UIButton>().SetCallBack(secondSelectClick);
				Transform iconParticle = Instantiate(Resources.Load<Transform>("IconParticle"));
				iconParticle.transform.SetParent(_2ndSelectBtns[i]);
				iconParticle.transform.localScale = Vector3.one;
				iconParticle.transform.localPosition = Vector3.zero;
				Destroy(iconParticle.gameObject,3);
			}
		}
	}

	protected override void firstSelectClick (string name)
	{
		base.firstSelectClick (name);
		if (FacePaintSceneManager.CurrentType == FacePaintSceneManager.FacePaintType.kPaintType) {
			_backTo1stPanelBtn.gameObject.SetActive (false);
		} else {
			_backTo1stPanelBtn.gameObject.SetActive (true);
		}
		EventManager.TriggerEvent<string> ("Events.ViewEvents.ChooseFirstType", "facepaint");
		// Each ChooseSecondType is sent after its ChooseFirstType. The chosen design is applied
		// first, then the pen type is selected with "pen_3" as the default.
		EventManager.TriggerEvent<string> ("Events.ViewEvents.ChooseSecondType", name);
		EventManager.TriggerEvent<string> ("Events.ViewEvents.ChooseFirstType", "pen");
		EventManager.TriggerEvent<string> ("Events.ViewEvents.ChooseSecondType", "pen_3");
		ScrollAnim (_templateBtn2);
	}
		
	protected override void LockClick(string name){
		// The unlock runs only when VideoCheck calls back. The first-panel list is searched first,
		// and the search returns on the first name match, so at most one button is unlocked.
		VideoCheck.ShowCheck(name,()=>{
			for(int i=0;i<_1stSelectBtns.Count;i++){
				if(_1stSelectBtns[i].name.CompareTo(name)==0){
					PayContentManager.Instance.UnlockIcon(name);
					_1stSelectBtns[i].Find("lock").gameObject.SetActive(false);
					_1stSelectBtns[i].GetComponent<UIButton>().SetCallBack(firstSelectClick);
					Transform iconParticle = Instantiate(Resources.Load<Transform>("IconParticle"));
					iconParticle.transform.SetParent(_1stSelectBtns[i]);
					iconParticle.transform.localScale = Vector3.one;
					iconParticle.transform.localPosition = Vector3.zero;
					Destroy(iconParticle.gameObject,3);
					return;
				}
			}
			for (int i = 0; i < _2ndSelectBtns.Count; i++) {
				if(_2ndSelectBtns[i].name.CompareTo(name)==0){
					PayContentManager.Instance.UnlockIcon(name);
					_2ndSelectBtns [i].Find ("lock").gameObject.SetActive(false);
					_2ndSelectBtns [i].GetComponent<UIButton>().SetCallBack(secondSelectClick);
					Transform iconParticle = Instantiate(Resources.Load<Transform>("IconParticle"));
					iconParticle.transform.SetParent(_2ndSelectBtns[i]);
					iconParticle.transform.localScale = Vector3.one;
					iconParticle.transform.localPosition = Vector3.zero;
					Destroy(iconParticle.gameObject,3);
					return;
				}
			}
		});
	}

	protected override void CheckPlaySound ()
	{
		if (_clickTimes == 0) {
			// Random.Range with int arguments excludes the upper bound, so the clip number is 1 to
			// AUDIO_COUNT, which is 1 to 5.
			int clip = Random.Range (1, AUDIO_COUNT + 1);
			EventManager.TriggerEvent<int> ("Events.SoundEvents.PlayRandomWhisper", clip);
		}
		_clickTimes++;
		// _clickTimes cycles 0, 1, 2, so a whisper plays on every third call, starting with the
		// first.
		_clickTimes = _clickTimes == 3 ? 0 : _clickTimes;
	}

	private void ScrollAnim(Transform trans){
		RectTransform scroll = trans.parent.GetComponent<RectTransform> ();
		if (scroll) {
			Vector2 pos = scroll.anchoredPosition;
			// The parent of trans is moved to a fixed offset and tweened to 0 over one second, the
			// same slide-in used when the panel is built.
			pos.y = 1188;
			scroll.anchoredPosition = pos;
			pos.y = 0;
			scroll.DOAnchorPos (pos,1);
		}
	}

	protected override void secondSelectClick (string name)
	{
		EventManager.TriggerEvent<string>("Events.ViewEvents.ChooseFirstType", "pen");
		EventManager.TriggerEvent<string>("Events.ViewEvents.ChooseSecondType", name);
	}

	protected override void done(){
		// When the side bar is open, the first press closes it: both panels move to PanelPos2, the
		// pen returns and the view zooms out. Only a press with the side bar closed saves progress
		// and leaves for the map.
		if (_isShowSideBar) {
			_isShowSideBar = false;
			_1stSelectPanel.DOLocalMove (PanelPos2.localPosition, 0.5f);
			_2ndSelectPanel.DOLocalMove (PanelPos2.localPosition, 0.5f);
			_isShowPen = false;
			Pen.DOLocalMove (_originPenPos, 0.5f);
			EventManager.TriggerEvent ("Events.ViewEvents.ZoomOut");
		} else {
			PayContentManager.Instance.SetLevelProgress (7);
			LoadingManager.Loading(Scenes.Map);
		}
	}

	protected override void backToFirstSelect ()
	{
		base.backToFirstSelect ();
		// Clearing the flag makes the next SetPenSprite move the pen back out.
		_isShowPen = false;
		Pen.DOLocalMove (_originPenPos, 0.5f);
		ScrollAnim (_templateBtn1);
	}

	private void ShowSideBar(){
		_isShowSideBar = true;
		_1stSelectPanel.DOLocalMove (PanelPos.localPosition, 0.5f);
	}

	private void SetPenSprite(Sprite sprite){
		// The pen moves out only on the first sprite after it was hidden. The sprite itself is
		// replaced on every call.
		if (!_isShowPen) {
			_isShowPen = true;
			Pen.gameObject.SetActive(true);
			Pen.DOLocalMove (_penPos.localPosition, 0.5f).OnComplete(()=>{
				// The pulse scale comes from the scale when the first move finishes. The loop never
				// ends, so it is started once and a later show does not stack another.
				if (!_isPenPulse) {
					_isPenPulse = true;
					Pen.DOScale(Pen.localScale.x+0.06f,0.5f).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.Linear);
				}
			});
		}
		Pen.Find("toolImg").GetComponent<Image>().sprite = sprite;
	}

	private void SetRenderTexturePainter(RenderTexturePainter painter1, RenderTexturePainter painter2){
		// The painters are handed to the MakeupTool on the pen, which is assumed to exist there.
		MakeupTool tool = Pen.transform.GetComponent<MakeupTool>();
		tool.PainterCanvas = painter1;
		tool.PainterCanvas2 = painter2;
	}

	private void SetCanvasColor(Color color){
		MakeupTool tool = Pen.transform.GetComponent<MakeupTool>();
		tool.CanvasColor = color;
	}
}
