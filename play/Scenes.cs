using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds each scene's objects when SceneManager.sceneLoaded names it, as Unity would load them from the scene
/// file, and registers the assets the game loads by name with Resources.Load.
/// </summary>
public static class Scenes
{
	public const string Stage = "Stage";
	public const string Challenge = "Challenge";

	public static void Install()
	{
		foreach (string name in new[] { "MatDefault", "MatFlash", "MatPlayerHit", "MatPlayerHit2", "MatLowFlash", "MatAdd" })
		{
			Material material = new Material();
			material.name = name;
			Resources.Register(name, material);
		}
		Resources.Register("Carol Animator", Build.Controller("Carol Animator"));
		Resources.Register("Carol Bike Animator", Build.Controller("Carol Bike Animator"));
		Resources.Register("BigWave", Build.Controller("BigWave"));
		Resources.Register("IceBlockDebris", Build.BlankSprite());
		foreach (string name in new[] { "IceBlock", "IceBlockBack", "Rune" })
		{
			GameObject go = Build.Object(name);
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<FPChildSprite>();
			Build.Prefab(go);
			Resources.Register(name, go.GetComponent<FPChildSprite>());
		}
		SceneManager.sceneLoaded += (scene, mode) => Load(scene.name);
	}

	public static void Load(string name)
	{
		switch (name)
		{
			case "MainMenu": MenuScenes.MainMenu(); break;
			case "ArenaMenu": ArenaScenes.ArenaMenu(); break;
			case Stage: StageScene.Build(); break;
			case Challenge: ArenaScenes.Challenge(); break;
			case ArenaScenes.HomeRunScene: ArenaScenes.HomeRun(); break;
		}
	}
}
