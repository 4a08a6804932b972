using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Build index 3, "Map": the six activity areas (MapSceneManager's Animators and Materials, each
/// tappable, with "xuanze", "Tips" and an unlock particle) and MapUIManager's side menu.
/// </summary>
public static class MapScene
{
	static readonly string[] Areas = { "MakeUp", "DressUp", "PartyDecoration", "PillowDesign", "PillowFight", "FacePaint" };

	public static void Build()
	{
		SpriteLayerInputManager taps = B.Add<SpriteLayerInputManager>(B.Camera().gameObject);
		GameObject scene = B.Obj("Map");
		MapSceneManager manager = B.Add<MapSceneManager>(scene);
		manager.BGMusic = B.Clip("map_music", 30);
		manager.Animators = new List<Animator>();
		manager.Materials = new List<Material>();
		Character.Build(scene.transform);
		for (int i = 0; i < Areas.Length; i++) {
			GameObject area = B.Obj(Areas[i], scene.transform, i % 2 == 0 ? -1.9f : 1.9f, 3 - 2.5f * (i / 2));
			Material material = new Material(Shader.Find("Sprites/Default"));
			material.name = Areas[i];
			SpriteRenderer sr = B.Add<SpriteRenderer>(area);
			sr.sprite = B.Sprite("map_" + Areas[i]);
			sr.material = material;
			B.Box(area, 3, 2);
			Animator animator = B.Add<Animator>(area);
			animator.SetState("Anim", 1, "Normal");
			B.Obj("xuanze", area.transform, 1, 0.8f).SetActive(false);
			B.Obj("Tips", area.transform, 0, 1).SetActive(false);
			B.Add<ParticleSystem>(B.Obj("particle", area.transform));
			manager.Animators.Add(animator);
			manager.Materials.Add(material);
		}

		Transform ui = B.Canvas("Canvas").transform;
		MapUIManager menu = B.Add<MapUIManager>(ui.gameObject);
		taps.receivers = new GameObject[] { ui.gameObject };
		Transform corner = B.Obj("AnchorTopLeft", ui, -384, 568).transform;
		menu._buttons = new List<Button>();
		foreach (string name in new string[] { "Menu", "Sound", "Reset", "RateUs", "Store", "Home" }) {
			Button b = B.Button(name, corner, 80, name == "Home" ? -200 : -80);
			b.gameObject.SetActive(name == "Menu" || name == "Home");
			menu._buttons.Add(b);
		}
		HomeScene.SoundIcons(menu._buttons[1]);
	}
}
