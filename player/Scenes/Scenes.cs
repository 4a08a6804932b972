using UnityEngine;

/// <summary>
/// What the engine would find in the build settings and in Resources: a builder for each build
/// index ((int)Scenes + 1; 0 is the launch scene) and for each prefab path the scripts load.
/// </summary>
public static class GameScenes
{
	public static void Register()
	{
		EngineHost.RegisterScene(0, "Launch", LaunchScene.Build);
		EngineHost.RegisterScene(1, "Home", HomeScene.Build);
		EngineHost.RegisterScene(2, "Story", StoryScene.Build);
		EngineHost.RegisterScene(3, "Map", MapScene.Build);
		EngineHost.RegisterScene(4, "MakeUp", MakeUpScene.Build);
		EngineHost.RegisterScene(5, "DressUp", DressUpScene.Build);
		EngineHost.RegisterScene(6, "ParyDecoration", PartyDecorationScene.Build);
		EngineHost.RegisterScene(7, "PillowDesign", PillowDesignScene.Build);
		EngineHost.RegisterScene(8, "PillowFight", PillowFightScene.Build);
		EngineHost.RegisterScene(9, "FacePaintFriends", FacePaintScene.Build);

		EngineHost.RegisterPrefab("Loading", LoadingPrefab.Build);
		EngineHost.RegisterPrefab("Confirm", PopUps.Confirm);
		EngineHost.RegisterPrefab("RateUs", PopUps.RateUs);
		EngineHost.RegisterPrefab("BackToMap", PopUps.BackToMap);
		EngineHost.RegisterPrefab("VideoCheck", PopUps.VideoCheck);
		EngineHost.RegisterPrefab("IAP", PopUps.IAP);
		EngineHost.RegisterPrefab("TakePhoto", PopUps.TakePhoto);
		EngineHost.RegisterPrefab("LoadingMask", PopUps.LoadingMask);
		EngineHost.RegisterPrefab("IconParticle", PopUps.IconParticle);
	}
}
