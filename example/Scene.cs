using UnityEngine;

/// The launcher's scene, as Unity loads it: one GameObject holding Request and Launcher with their inspector
/// values, run by the Unity stand-in's frame loop until Application.Quit.
public class Scene
{
	static void Main()
	{
		GameObject launcherObject = new GameObject("Launcher");
		launcherObject.AddComponent<Request>();	// defaultSite: production

		Launcher launcher = launcherObject.AddComponent<Launcher>();
		launcher.version = "1.0.0";
		launcher.loaderBgs = new Texture2D[] { new Texture2D(800, 600) };	// blank placeholder art
		launcher.loaderBgs[0].name = "installer_s1";
		launcher.skin = new GUISkin();
		launcher.dralatoButtonRect = new Rect(300, 150, 200, 100);

		Player.Run();
	}
}
