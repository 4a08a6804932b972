/*
 * Screenshot pop-up. On Start it runs an optional pre-callback, then a coroutine captures the
 * screen. The coroutine shows a logo, optionally moves the tagged ScenesView in z, and captures
 * the screen at end of frame into a texture. It encodes the texture as JPG and writes it to disk.
 * It then restores the view, flashes in the pop-up and runs the optional after-callback. Share
 * buttons pass the written file path to the share plugin, while Save passes the raw bytes after a
 * permission request. The static callbacks and _needMoveViewPanel carry settings from the static
 * Show calls to the next instance.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.IO;

public class TakePhoto : PopUpUIManager
{
	/// <summary>
	/// Static so Show can set it before an instance exists. It is reset to true after each capture.
	/// </summary>
	static bool _needMoveViewPanel = true;

	Transform _logo;
	Button _faceBook;
	Button _contact;
	Button _save;
	Button _twitter;
	RawImage _photo;
	Rect _rect;

	static System.Action _preCallBack;
	static System.Action _afterCallBack;

	byte[] _photoBytes;
	string _photoPath;

	public static void Show()
	{
		Show (null);
	}

	public static void Show(System.Action cb)
	{
		PopUpUIManager.Show("TakePhoto", cb);
	}

	/// <summary>
	/// cb1 runs just before the capture and cb2 just after, each at most once. The flag only takes
	/// effect if it is set before the capture coroutine reads it.
	/// </summary>
	public static void Show(System.Action cb1, System.Action cb2, bool needMoveViewPanel = true)
	{
		_preCallBack = cb1;
		_afterCallBack = cb2;

		Show();

		_needMoveViewPanel = needMoveViewPanel;
	}

	protected override void Awake ()
	{
		_transform = transform;
		_gameObject = gameObject;
		
		CloseBtn = _transform.Find("PopUp/Close").GetComponent<Button>();

		_faceBook = _transform.Find("PopUp/Facebook").GetComponent<Button>();
		_contact = _transform.Find("PopUp/Contact").GetComponent<Button>();
		_save = _transform.Find("PopUp/Save").GetComponent<Button>();
		_twitter = _transform.Find("PopUp/Twitter").GetComponent<Button>();
		_photo = _transform.Find("PopUp/Mask/Photo").GetComponent<RawImage>();

		_logo = _transform.Find ("Logo");

		Mask = _transform.Find("Mask").GetComponent<Image>();
		PopUp = _transform.Find("PopUp");
	}

	protected override void Start ()
	{
		// Cleared after use so a later Show without callbacks does not run it again.
		if (_preCallBack != null) {
			_preCallBack();
			_preCallBack = null;
		}

		StartCoroutine (TakingPhoto ());
	}

	IEnumerator TakingPhoto ()
	{

		SoundManager.PlayOneShot ("UI/button_camera");

		_logo.gameObject.SetActive (true);

		GameObject go = GameObject.FindGameObjectWithTag ("ScenesView");
		Vector3 pos = go.transform.localPosition;

		// The view is moved to z -1 for the capture and set to z 0 afterwards.
		if (_needMoveViewPanel) {
			pos.z = -1;
			go.transform.localPosition = pos;
		}

		// Waiting for end of frame lets the logo and moved view render before ReadPixels reads the
		// frame.
		yield return new WaitForEndOfFrame ();

		_rect = new Rect (0, 0, Screen.width, Screen.height);
		// The texture is RGB24 with no mipmaps. A 1920x1080 screen, for example, gives a 1920x1080
		// texture and an aspect ratio of about 1.78.
		Texture2D tex = new Texture2D ((int)_rect.width, (int)_rect.height, TextureFormat.RGB24, false);

		tex.ReadPixels (_rect, 0, 0, false);
		tex.Apply ();

		_photo.texture = tex;
		_photo.GetComponent<AspectRatioFitter> ().aspectRatio = _rect.width / _rect.height;

		_photoBytes = tex.EncodeToJPG (90); //图片保存为JPG 90 
		_photoPath = SaveToLocal();

		_logo.gameObject.SetActive (false);

		if (_needMoveViewPanel) {
			pos.z = 0;
			go.transform.localPosition = pos;
		}

		// Reset so the next capture moves the view unless its Show call asks otherwise.
		_needMoveViewPanel = true;

		ShowUI ();

		if (_afterCallBack != null) {
			_afterCallBack ();
			_afterCallBack = null;
		}
	}

	void ShowUI ()
	{
		// The mask starts opaque white and fades out like a flash. Only then does the pop-up scale
		// in and the mask turn 60% black.
		Color c = Color.white;
		c.a = 1;
		Mask.color = c;
		Mask.gameObject.SetActive (true);
		Mask.DOFade (0, 0.5f).OnComplete (delegate() {
			PopUp.gameObject.SetActive (true);
			PopUp.localScale = Vector3.zero;
			c = Color.black;
			c.a = 0.6f;
			Mask.color = c;
			PopUp.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
		});
	}
	
	protected override void addListener()
	{
		onButtonClick(CloseBtn, Close, string.Empty);
		
		onButtonClick(_faceBook, FaceBook, string.Empty);
		onButtonClick(_contact, Contact, string.Empty);
		onButtonClick(_save, Save, string.Empty);
		onButtonClick(_twitter, Twitter, string.Empty);
		
		// Plugin events are subscribed only on Android and iOS. removeListener checks the same
		// condition, so each add has a matching remove.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
		
			PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
			PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
			
			PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
		}
	}
	
	protected override void removeListener()
	{
		removeButtonClick(CloseBtn, Close);
		
		removeButtonClick(_faceBook, FaceBook);
		removeButtonClick(_contact, Contact);
		removeButtonClick(_save, Save);
		removeButtonClick(_twitter, Twitter);
		
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;

			PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
			PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
			PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
		}
	}
	
	void FaceBook()
	{
		// Share buttons do nothing until SaveToLocal has returned a path.
		if (!string.IsNullOrEmpty(_photoPath))
		{
			PluginManager.Instance.sharePlugin.ShareToFacebook("Great pj party is full of fun!", _photoPath);
		}
	}

	void Contact()
	{
		if (!string.IsNullOrEmpty(_photoPath))
		{
			PluginManager.Instance.sharePlugin.ShareToEmail("PJ Party", "Great pj party is full of fun!", _photoPath);
		}
	}

	void Save()
	{

		// Replaces any earlier permission callback. A granted result saves the bytes, and a denied
		// one shows the failure alert only on iOS.
		PluginManager.Instance.OnPermissionAction = delegate(bool value, string msg) {
			if(value)
			{
				PluginManager.Instance.sharePlugin.SaveImage("Girls_Night_In-PJ_Party", _photoBytes, _photoBytes.Length);
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				OnImageSaveFailed();
			}
		};
		PluginManager.Instance.RequestPermission();
	}
	
	void Twitter()
	{
		if (!string.IsNullOrEmpty(_photoPath))
		{
			PluginManager.Instance.sharePlugin.ShareToTwitter("Great pj party is full of fun!", _photoPath);
		}
	}
	
	void OnShareDidSuccessed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
	}
	
	void OnShareDidFailed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
	}
	
	void OnImageSaveFailed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
	}
	
	void OnImageSaveSuccessed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog("Photo saved in album.");
	}
	
	string SaveToLocal()
	{
		if (_photoBytes != null && _photoBytes.Length > 0)
		{
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
			{
				// In the editor dataPath ends in "Assets" (6 characters), so removing it writes
				// screenshot.jpg into the project root.
				string path = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.jpg";
				File.WriteAllBytes(path, _photoBytes);
				
				return path;
			}
			else
			{
				// Each capture overwrites the same file.
				string path = Application.persistentDataPath + "/screenshot.jpg";

				File.WriteAllBytes(path, _photoBytes);
				
				return path;
			}
		}

		// Null when there are no bytes, which leaves the share buttons inert.
		return null;
	}

	void OnDestroy ()
	{
		// Destroys the Texture2D created in TakingPhoto along with the pop-up.
		GameObject.Destroy (_photo.texture);
		_photoBytes = null;
	}
}
