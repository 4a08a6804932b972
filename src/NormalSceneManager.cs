/*
 * A base class for scenes that swap item sprites on the character. It registers four event
 * handlers, three of them empty virtual hooks for subclasses. loadRes builds streaming-asset paths
 * for an item's pieces, takes each sprite from DataManager's cache or loads it, and reports each
 * ready one through a callback. After the last load it hides the pieces that got no sprite and
 * unloads cached sprites of other items. ChangeSprite and HideSprite switch a part between its
 * sprite and the mesh underneath through DataManager.PartsTransform, so InitCharParts must have
 * run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;


public class NormalSceneManager : ScenesManager
{
	protected override void addListener ()
	{
		EventManager.AddListener<string> ("Events.ViewEvents.ChooseFirstType", ChooseFirstType);
		EventManager.AddListener<string> ("Events.ViewEvents.ChooseSecondType", ChooseSecondType);
		EventManager.AddListener ("Events.ViewEvents.ShowDora", ShowDora);
		EventManager.AddListener ("Events.ViewEvents.ShowTalkingAnim", ShowBeginAnim );
	}
		
	protected override void removeListener ()
	{
		// The names and handlers must match those in addListener, or the handlers stay attached.
		EventManager.RemoveListener<string> ("Events.ViewEvents.ChooseFirstType",ChooseFirstType);
		EventManager.RemoveListener<string> ("Events.ViewEvents.ChooseSecondType", ChooseSecondType);
		EventManager.RemoveListener ("Events.ViewEvents.ShowDora", ShowDora );
		EventManager.RemoveListener ("Events.ViewEvents.ShowTalkingAnim", ShowBeginAnim );
	}

	protected virtual void ChooseFirstType (string typeName)
	{

	}

	protected virtual void ChooseSecondType (string typeName)
	{

	}

	protected virtual void ShowDora()
	{
		// Tweens the character to its local origin over one second with an overshooting ease.
		if(CurrentCharacter!=null)
            CurrentCharacter.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.OutBack);
	}

	protected virtual void ShowBeginAnim()
	{
	}

	protected void loadRes(ChangeSpriteType type, string mainType, string subType, string[] parts, Action<string> cb)
	{
		List<string> resNeedLoad = new List<string>();
		Dictionary<string, string> resNeedHide = new Dictionary<string, string>();
		StringBuilder sb = new StringBuilder();

		Action<string> packPath = delegate(string partName) {
			sb.Length = 0;
			string uri = Application.streamingAssetsPath;
			sb.Append(uri);
			sb.Append("/");
			string mPrefix;
			// Earrings, head wear and necklaces always come from the MakeUp folder, whatever the
			// current module is.
			if(type == ChangeSpriteType.earrings || type == ChangeSpriteType.headwear || type == ChangeSpriteType.necklace)
			{
				mPrefix = DataManager.getModulePrefix(ModuleType.kMakeUp);
			}
			else
			{
				mPrefix = DataManager.getModulePrefix();
			}

			sb.Append(mPrefix);
			sb.Append("/");
			sb.Append(mainType);
			sb.Append("/");
			sb.Append(subType);
			sb.Append(partName);
			sb.Append(".png");
			// A worked case with module DressUp, mainType "hair", subType "hair3" and part "_f":
			// the path is "DressUp/hair/hair3_f.png", cut at the first occurrence of the prefix.
			// With an empty prefix, IndexOf returns 0 and the full path is kept.
			resNeedLoad.Add( sb.ToString().Substring(sb.ToString().IndexOf(mPrefix)));
			// Every piece starts out marked for hiding and is unmarked once its sprite is ready. A
			// repeated part gives the same path, and Add throws on it.
			resNeedHide.Add(resNeedLoad[resNeedLoad.Count - 1], partName);

		};
		if(parts != null)
		{
			for(int i = 0; i < parts.Length; i++)
			{
				packPath(parts[i]);
			}
		}
		else
		{
			// A null parts array means one file with no suffix, for example
			// "MakeUp/headwear/headwear3.png".
			packPath(string.Empty);
		}

		int loaded = 0;

		// Cached sprites return at once and count as loaded. The finish step (hiding and
		// unloading) sits in the fetch callback, so it runs only when at least one part was
		// fetched, once every part is in.
		Action<string, string> loadSprite = delegate(string path, string resourceName) {
			if(DataManager.Instance.AllSprites.ContainsKey(type) && DataManager.Instance.AllSprites[type].ContainsKey(resourceName))
			{
				Logger.Log("reuse" + resourceName);
				resNeedHide.Remove(path);
				loaded++;
				if(cb != null)
				{
					cb(resourceName);
				}
				return;
			}
			ResourcesLoader.Instance.loadStreamingAssets<Sprite>(path, delegate(UnityEngine.Object obj) {
				if(!DataManager.Instance.AllSprites.ContainsKey(type))
				{
					Dictionary<string, Sprite> t = new Dictionary<string, Sprite>();
					DataManager.Instance.AllSprites.Add(type, t);
				}
				// Another request may have cached the same name while this one was loading. In
				// that case the new copy is destroyed with its texture, and the cached one is
				// kept. A null result leaves the path marked, so that piece is hidden at the end.
				if(obj != null && !DataManager.Instance.AllSprites[type].ContainsKey(resourceName))
				{
					resNeedHide.Remove(path);
					obj.name = resourceName;
					DataManager.Instance.AllSprites[type].Add(resourceName, obj as Sprite);
					if(cb != null)
					{
						cb(resourceName);
					}
				}
				else if(obj != null)
				{
					Destroy((obj as Sprite).texture);
					Destroy(obj);
				}
				loaded++;

				// The count includes cache hits counted earlier, so the finish step runs once, on
				// the last fetch.
				if(loaded == resNeedLoad.Count)
				{
					foreach(KeyValuePair<string, string> kv in resNeedHide)
					{
						HideSprite(kv.Value);
					}
					if(type == ChangeSpriteType.dress)
					{
						// A dress replaces the whole outfit, so every cached cloth and pants
						// sprite is released.
						UnloadRes(ChangeSpriteType.cloth);
						UnloadRes(ChangeSpriteType.pants);
					}
					UnloadRes(type, resourceName);
				}
			});
		};
		for(int i = 0; i < resNeedLoad.Count; i++)
		{
			// The resource name runs from the last occurrence of mainType to the end, minus
			// ".png". For example, "DressUp/hair/hair3_f.png" gives "hair3_f".
			string resourceName = resNeedLoad[i].Substring(resNeedLoad[i].LastIndexOf(mainType));
			resourceName = resourceName.Substring(0, resourceName.Length -4);
			loadSprite(resNeedLoad[i], resourceName);
		}

	}


	protected void ChangeSprite(string part, bool isShow, ChangeSpriteType type = ChangeSpriteType.None, string resName = "")
	{
		Transform t = DataManager.Instance.PartsTransform[part];
		if(!part.Contains("necklace") && !part.Contains("earrings"))
		{
			// Showing a sprite hides the mesh under it. Necklaces, earrings and head parts keep
			// their mesh, except the rear head while the default hair is on.
			if(!part.Contains("head") || (part.Contains("head_h") && DataManager.IsDefaultHair))
			{
				t.parent.GetComponent<MeshRenderer>().enabled = !isShow;
			}
		}
		try
		{
			// If the sprite is not cached, the error is only logged and the old sprite stays, yet
			// the object is still activated below.
			t.GetComponent<SpriteRenderer>().sprite = isShow ? DataManager.Instance.AllSprites[type][resName] : null;
		}catch(Exception e)
		{
			Logger.Error(e.Message);
		}

		t.gameObject.SetActive(isShow);

	}
	protected void HideSprite(string part)
	{
		Transform t = DataManager.Instance.PartsTransform[part];
		// Every key containing "head", head wear included, shows its mesh only while the default
		// hair is on.
		if(part.Contains("head"))
		{
			t.parent.GetComponent<MeshRenderer>().enabled = DataManager.IsDefaultHair;
		}
		else if(!part.Contains("necklace") && !part.Contains("earrings"))
		{
			// When a calf or forearm sprite is hidden, the bare-skin mesh underneath is shown
			// again. Other parts leave their mesh off; necklaces and earrings leave it as it is.
			t.parent.GetComponent<MeshRenderer>().enabled = part.Contains("calf") || part.Contains("forearm");
		}
		t.GetComponent<SpriteRenderer>().sprite = null;
		t.gameObject.SetActive(false);
	}

	protected virtual bool UnloadRes(ChangeSpriteType type, string resName = "")
	{
		if(!DataManager.Instance.AllSprites.ContainsKey(type))
			return false;
		Dictionary<string, Sprite> vessel = DataManager.Instance.AllSprites[type];
		List<string> needRemove = new List<string>();
		// An empty name releases every sprite of the type. A type that was never cached returns
		// false without calling UnloadUnusedAssets.
		if(string.IsNullOrEmpty(resName))
		{
			foreach(KeyValuePair<string, Sprite> kv in vessel)
			{
				Destroy(kv.Value.texture);
				Destroy(kv.Value);
			}
			vessel.Clear();
		}
		else
		{
			// Only the text before the first underscore matters here. For example, "hair3_f" gives
			// "hair3".
			string []resourceNameParts = resName.Split('_');
			foreach(KeyValuePair<string, Sprite> kv in vessel)
			{
				Action act = delegate() {
					needRemove.Add(kv.Key);
					Destroy(kv.Value.texture);
					Destroy(kv.Value);
				};
				if(type == ChangeSpriteType.headwear || type == ChangeSpriteType.necklace)
				{
					// Head wear and necklaces keep only the exact name and release every other
					// cached entry.
					if(!kv.Key.CompareTo(resName).Equals(0))
					{
						act();
					}
				}
				else
				{
					string val = kv.Key.Replace(resourceNameParts[0], string.Empty);
					// A key is kept only if removing the prefix leaves text starting with "_".
					// With prefix "hair3", "hair3_b" is kept, while "hair5_f" and "hair31_f" are
					// released.
					if(!kv.Key.Contains(resourceNameParts[0]) || (kv.Key.Contains(resourceNameParts[0]) && !val.StartsWith("_")))
					{
						act();
					}
				}
			}
			// Keys are removed after the loop, because changing a Dictionary while enumerating it
			// throws.
			for(int i = 0; i < needRemove.Count; i++)
			{
				vessel.Remove(needRemove[i]);
			}
		}
		// Runs after every unload and returns true even when nothing was released.
		Resources.UnloadUnusedAssets();
		return true;
	}



}
