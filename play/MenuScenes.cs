using UnityEngine;

/// <summary>
/// The "MainMenu" scene: the common objects, a sparkle template for the menus' sparkles, and the menu
/// spawner, which opens menuList[FPSaveManager.menuToLoad]. The chain runs splash → title → version notes
/// → difficulty → stage select → the stage. The main menu and the continue screen are not in this code:
/// the main menu entries (2 and 3) open the difficulty menu, the first menu that leads on to a stage, and
/// the continue entry (1) opens the title screen.
/// </summary>
public static class MenuScenes
{
	public static void MainMenu()
	{
		Common.Core(FPTransitionTypes.FADE_IN);

		// The template of the sparkles the splash and title screens create.
		GameObject sparkle = Build.Object("Sparkle");
		Build.Sprite<Sparkle>(sparkle);
		Build.Done(sparkle);

		AudioClip bgmMenu = Build.Clip("Menu BGM", 120);
		MenuSplashScreen splash = Menus.Splash();
		MenuTitleScreen title = Menus.Title(bgmMenu);
		MenuVersionNotes notes = Menus.VersionNotes();
		MenuDifficulty difficulty = Menus.Difficulty();
		MenuStageSelect stageSelect = Menus.StageSelect();
		splash.nextMenu = title.gameObject;
		title.nextMenu = notes.gameObject;
		notes.nextMenu = difficulty.gameObject;
		difficulty.nextMenu = stageSelect.gameObject;
		difficulty.sourceMenu = title.gameObject;
		stageSelect.sourceMenu = difficulty.gameObject;

		GameObject spawnerObject = Build.Object("Menu Spawner");
		MenuSpawner spawner = spawnerObject.AddComponent<MenuSpawner>();
		// By FPSaveManager.MENU_BOOTUP, MENU_CONTINUE, MENU_MAIN and MENU_MAIN_NOMUSIC.
		spawner.menuList = new[] { splash.gameObject, title.gameObject, difficulty.gameObject, difficulty.gameObject };
		spawner.menuMusicList = new[] { null, null, bgmMenu, null };
		Build.Done(spawnerObject);
	}
}
