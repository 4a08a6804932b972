using UnityEngine;
using B = Build;

/// <summary>
/// Build index 0: LaunchSceneManager with the store ids of the two products.
/// </summary>
public static class LaunchScene
{
	public static void Build()
	{
		B.Camera();
		LaunchSceneManager launch = B.Add<LaunchSceneManager>(B.Obj("LaunchSceneManager"));
		launch.ios_full_version = "com.studio.pjparty.fullversion";
		launch.ios_all_content = "com.studio.pjparty.allcontent";
		launch.gp_full_version = "com.studio.pjparty.gp.fullversion";
		launch.gp_all_content = "com.studio.pjparty.gp.allcontent";
		launch.amazon_full_version = "com.studio.pjparty.amazon.fullversion";
		launch.amazon_all_content = "com.studio.pjparty.amazon.allcontent";
	}
}
