using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The builder toolkit of the scene and prefab files: objects, UI, components, inspector values and
/// blank placeholder assets.
/// </summary>
public static class Build
{
	/// <summary>
	/// A world object at local (x, y) under parent.
	/// </summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		Place(go, parent, x, y);
		return go;
	}

	/// <summary>
	/// A UI object (RectTransform + Image) at local (x, y) pixels under parent.
	/// </summary>
	public static GameObject UI(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.AddComponent<Image>();
		Place(go, parent, x, y);
		return go;
	}

	/// <summary>
	/// A UI object with one graphic of type T (Text, RawImage...) instead of an Image.
	/// </summary>
	public static T Graphic<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		Place(go, parent, x, y);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A UI object with a Button.
	/// </summary>
	public static Button Button(string name, Transform parent = null, float x = 0, float y = 0)
	{
		return UI(name, parent, x, y).AddComponent<Button>();
	}

	/// <summary>
	/// A root UI canvas: Canvas component, scale 0.01 (100 px a world unit).
	/// </summary>
	public static GameObject Canvas(string name)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.AddComponent<UnityEngine.Canvas>();
		go.transform.localScale = Vector3.one * 0.01f;
		return go;
	}

	/// <summary>
	/// The main camera, tagged MainCamera, 10 units in front of the scene.
	/// </summary>
	public static Camera Camera(string name = "Main Camera")
	{
		GameObject go = Obj(name);
		go.tag = "MainCamera";
		go.transform.localPosition = new Vector3(0, 0, -10);
		return go.AddComponent<UnityEngine.Camera>();
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Sets an inspector value: a public or private field or property, base classes included.
	/// </summary>
	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			FieldInfo f = t.GetField(field, flags);
			if (f != null) {
				f.SetValue(target, value);
				return;
			}
			PropertyInfo p = t.GetProperty(field, flags);
			if (p != null && p.CanWrite) {
				p.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}

	/// <summary>
	/// A blank 4x4 one-colour sprite named name.
	/// </summary>
	public static Sprite Sprite(string name)
	{
		Texture2D tex = new Texture2D(4, 4);
		tex.name = name;
		UnityEngine.Sprite s = UnityEngine.Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100);
		s.name = name;
		return s;
	}

	/// <summary>
	/// A silent clip named name, length seconds long (8 kHz mono).
	/// </summary>
	public static AudioClip Clip(string name, float length)
	{
		return AudioClip.Create(name, (int)(length * 8000), 1, 8000, false);
	}

	public static BoxCollider2D Box(GameObject go, float w, float h)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		return box;
	}

	static void Place(GameObject go, Transform parent, float x, float y)
	{
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0);
	}
}
