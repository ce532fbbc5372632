/*
 * Drives the game's start-up, main menu chain, pause submenus, transitions and cursor with key
 * presses, then checks both the scene and the static state in FPSaveManager, Controls and FPStage.
 * Each test starts a scene with Game.Start and steps frames with Game.Run, Game.Press and
 * Game.Until, then inspects objects found by type. The helpers build on each other: Paused reaches
 * the pause menu, Open confirms an entry from there, and FromSettings chains both to reach a
 * settings submenu. Dispose runs after every test and resets the loadout and the key bindings,
 * which later tests rely on starting from the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Start-up, the main menu chain, the settings, guide and photo menus the pause menu opens, the screen
/// transitions and the menu cursor, driven by keys as a player would.
/// </summary>
public class MenuTests : IDisposable
{
	// The bindings and the loadout are static: every test leaves the defaults behind.
	public void Dispose()
	{
		// Replaces any loadout a test picked with three default-valued slots.
		FPSaveManager.powerups = new FPPowerup[3];
		// The saved controls file is deleted before Controls.load, so load finds no saved file and
		// keeps the defaults; loading first would bring back a test's rebinding.
		string file = Application.persistentDataPath + "/Controls.txt";
		if (File.Exists(file)) File.Delete(file);
		Controls.load();
	}

	// The "MainMenu" scene opening menuList[menuToLoad], as it does when a stage or the game over sends
	// the player back.
	static void MainMenu(int menuToLoad, FPCharacterID character = FPCharacterID.LILAC)
	{
		Game.Start("MainMenu", character);
		// A plain start already opens the boot menu, as the MENU_BOOTUP row of the spawner test
		// shows, so no reload is needed.
		if (menuToLoad == FPSaveManager.MENU_BOOTUP) return;
		// menuToLoad is set before the scene reloads so the new scene reads it; the one extra
		// frame lets the load finish before the test looks.
		FPSaveManager.menuToLoad = menuToLoad;
		SceneManager.LoadScene("MainMenu");
		Game.Run(1);
	}

	// The stage of play/ paused once its title card has ended.
	static void Paused()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		// Held for 10 frames so the pause menu is open before the next press.
		Game.Press(KeyCode.Return, 10);
	}

	// The pause menu entry reached by these moves, confirmed with Z (Return is the pause key there).
	static T Open<T>(params KeyCode[] moves) where T : UnityEngine.Object
	{
		// Each move is held 5 frames, and Z 15, so the new menu exists by the time Game.Find looks
		// for it.
		foreach (KeyCode move in moves) Game.Press(move, 5);
		Game.Press(KeyCode.Z, 15);
		T menu = Game.Find<T>();
		Assert.NotNull(menu);
		return menu;
	}

	// The pause menu's Settings (right of Resume), then the entry that many rows below Controls.
	static T FromSettings<T>(int downs) where T : UnityEngine.Object
	{
		Paused();
		Open<MenuSettings>(KeyCode.RightArrow);
		// For example, downs = 2 gives two Down presses, which the SettingsOpensItsSubmenus theory
		// maps to the display menu.
		return Open<T>(Enumerable.Repeat(KeyCode.DownArrow, downs).ToArray());
	}

	/// <summary>
	/// Index into the audio sources under FPAudio, in hierarchy order; the tests treat 0 as the
	/// music channel, shown by its "Menu BGM" clip, and 2 as the one that takes the SFX volume.
	/// </summary>
	static AudioSource Channel(int i)
	{
		return Game.Find<FPAudio>().GetComponentsInChildren<AudioSource>()[i];
	}

	/// <summary>
	/// Texts of every active TextMesh, used to check what a menu shows without knowing which object
	/// shows it.
	/// </summary>
	static string[] Texts()
	{
		return UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => t.text).ToArray();
	}

	/// <summary>
	/// Compares the exact type, so a subclass doesn't count; it takes a Type so theories can pass
	/// the menu as data.
	/// </summary>
	static bool Exists(Type type)
	{
		return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Any(b => b.GetType() == type);
	}

	/// <summary>
	/// Checks only the base layer (0) of the animator.
	/// </summary>
	static bool Playing(Animator animator, string state)
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	// ---- Start-up ----

	[Theory]
	[InlineData(3, 1920, false)]
	[InlineData(4, 1280, true)]
	public void SaveManagerAppliesTheSavedSettingsAndOutlivesSceneLoads(int size, int width, bool fullScreen)
	{
		Game.Start("MainMenu");
		FPSaveManager first = FPSaveManager.currentSave;
		Assert.False(UnityEngine.Cursor.visible);
		// Set after the first manager has already loaded, so only the next scene's copy can apply
		// them: size 3 should give a 1920-wide window and size 4 a 1280-wide full screen.
		PlayerPrefs.SetInt("Screen Size", size);
		PlayerPrefs.SetFloat("Volume Music", 0.2f);

		// The next scene brings its own copy: it reads the settings, then gives way to the first.
		SceneManager.LoadScene("MainMenu");
		Game.Run(1);
		// The same instance, and only one, remains, so the second copy read the settings and then
		// removed itself.
		Assert.Same(first, Game.Find<FPSaveManager>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<FPSaveManager>());
		Assert.Equal(0.2f, FPSaveManager.volumeMusic);
		Assert.Equal(width, Screen.width);
		Assert.Equal(fullScreen, Screen.fullScreen);
	}

	[Theory]
	[InlineData(FPSaveManager.MENU_BOOTUP, typeof(MenuSplashScreen), null)]
	[InlineData(FPSaveManager.MENU_CONTINUE, typeof(MenuTitleScreen), null)]
	[InlineData(FPSaveManager.MENU_MAIN, typeof(MenuDifficulty), "Menu BGM")]
	[InlineData(FPSaveManager.MENU_MAIN_NOMUSIC, typeof(MenuDifficulty), null)]
	public void SpawnerOpensTheMenuAndMusicThatMenuToLoadNames(int menuToLoad, Type menu, string music)
	{
		MainMenu(menuToLoad);
		Assert.True(Exists(menu));
		// A menu that starts no music leaves channel 0 with no clip or an idle one, which is shown
		// here as null.
		Assert.Equal(music, Channel(0).clip != null ? Channel(0).clip.name : null);
		Assert.Equal(music != null, Channel(0).isPlaying);
	}

	// ---- The main menu chain ----

	[Fact]
	public void SplashHandsOverToTheTitleOnItsOwn()
	{
		MainMenu(FPSaveManager.MENU_BOOTUP);
		// The splash is still up after 600 frames; the title must then follow within 300 more.
		Game.Run(600);
		Assert.NotNull(Game.Find<MenuSplashScreen>());
		Game.Until(() => Game.Find<MenuTitleScreen>() != null, 300);
		Assert.Null(Game.Find<MenuSplashScreen>());
	}

	[Fact]
	public void ConfirmSkipsTheSplashToItsShine()
	{
		MainMenu(FPSaveManager.MENU_BOOTUP);
		// With Z the title arrives within 220 frames, well before the 600 the splash lasts on its
		// own.
		Game.Press(KeyCode.Z, 10);
		Game.Until(() => Game.Find<MenuTitleScreen>() != null, 220);
	}

	[Fact]
	public void TitleShowsThePauseKeyAndStartsTheMenuMusicThenTheNextMenu()
	{
		MainMenu(FPSaveManager.MENU_CONTINUE);
		// The title shows the pause binding's key name.
		Assert.Contains("Return", Texts());
		// The title stays for the 50 held frames and gives way within 20 more; by then the menu
		// music is on channel 0.
		Game.Press(KeyCode.Return, 50);
		Assert.NotNull(Game.Find<MenuTitleScreen>());
		Game.Until(() => Game.Find<MenuVersionNotes>() != null, 20);
		Assert.Null(Game.Find<MenuTitleScreen>());
		Assert.Equal("Menu BGM", Channel(0).clip.name);
	}

	[Fact]
	public void VersionNotesPlayTheCursorsSelectThenOpenTheDifficultyMenu()
	{
		MainMenu(FPSaveManager.MENU_CONTINUE);
		Game.Press(KeyCode.Return);
		Game.Until(() => Game.Find<MenuVersionNotes>() != null, 80);
		Animator cursor = Game.Find<MenuVersionNotes>().cursor.GetComponent<Animator>();
		// X also confirms here: the cursor plays its select animation first, and the difficulty
		// menu comes up to 20 frames later.
		Game.Press(KeyCode.X, 10);
		Assert.True(Playing(cursor, "Cursor_Select"));
		Assert.Null(Game.Find<MenuDifficulty>());
		Game.Until(() => Game.Find<MenuDifficulty>() != null, 20);
		// The notes are checked one frame later, after the difficulty menu has appeared.
		Game.Run(1);
		Assert.Null(Game.Find<MenuVersionNotes>());
	}

	[Theory]
	[InlineData(KeyCode.UpArrow, FPPowerup.EXTRA_STOCK, FPPowerup.STRONG_REVIVALS)]
	[InlineData(KeyCode.None, FPPowerup.NONE, FPPowerup.NONE)]
	[InlineData(KeyCode.DownArrow, FPPowerup.MINUS_STOCK, FPPowerup.MAX_LIFE_DOWN)]
	public void DifficultyGivesItsStartingItemsAndOpensStageSelect(KeyCode move, FPPowerup first, FPPowerup second)
	{
		MainMenu(FPSaveManager.MENU_MAIN);
		// The slots are seeded with other items so the assert shows that the choice overwrites
		// them. With KeyCode.None the cursor stays on its starting row, which leaves NONE, NONE;
		// Up gives EXTRA_STOCK and STRONG_REVIVALS.
		FPSaveManager.powerups = new FPPowerup[] { FPPowerup.GEM_BOOSTER, FPPowerup.GEM_BOOSTER, FPPowerup.NONE };
		Game.Press(move, 5);
		Game.Press(KeyCode.Z, 5);
		Assert.Equal(new[] { first, second }, FPSaveManager.powerups.Take(2));
		Game.Until(() => Game.Find<MenuStageSelect>() != null, 20);
		Game.Run(40);
		Assert.Null(Game.Find<MenuDifficulty>());
	}

	// A down pressed while the difficulty menu is still leaving moves the stage select to Back.
	[Fact]
	public void DownPressedWhileTwoMenusAreAliveIsNotLost()
	{
		MainMenu(FPSaveManager.MENU_MAIN);
		Game.Press(KeyCode.Z);
		Game.Until(() => Game.Find<MenuStageSelect>() != null, 20);
		// At this point the difficulty menu is still alive next to the new stage select.
		Assert.NotNull(Game.Find<MenuDifficulty>());
		// The down is held for 40 frames across the overlap. Z then lands on Back, which returns
		// to the difficulty menu.
		Game.Press(KeyCode.DownArrow, 40);
		Game.Press(KeyCode.Z, 2);
		Assert.Null(Game.Find<MenuStageSelect>());
		Assert.NotNull(Game.Find<MenuDifficulty>());
	}

	[Fact]
	public void CustomItemsArePickedFromThePanel()
	{
		MainMenu(FPSaveManager.MENU_MAIN);
		// Custom Items, then its first slot, then two items right in the panel.
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.Z, 5);
		Game.Press(KeyCode.Z, 5);
		Game.Press(KeyCode.RightArrow, 5);
		Game.Press(KeyCode.RightArrow, 5);
		// The panel shows the name of the item under its cursor.
		Assert.Contains("Cheaper Stocks", Texts());
		Game.Press(KeyCode.Z, 5);
		// Down past the second slot to Start.
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.Z, 5);
		Assert.Equal(new[] { FPPowerup.CHEAPER_STOCKS, FPPowerup.NONE }, FPSaveManager.powerups.Take(2));
		Game.Until(() => Game.Find<MenuStageSelect>() != null, 20);
	}

	[Fact]
	public void DifficultyCancelMovesToBackAndASecondLeavesForTheTitle()
	{
		MainMenu(FPSaveManager.MENU_MAIN);
		// The first X only moves the cursor to Back; the second X, on Back, leaves for the title.
		Game.Press(KeyCode.X, 15);
		Assert.Null(Game.Find<MenuTitleScreen>());
		Game.Press(KeyCode.X, 2);
		Assert.NotNull(Game.Find<MenuTitleScreen>());
		Assert.Null(Game.Find<MenuDifficulty>());
	}

	[Fact]
	public void HiddenCustomItemsAreSteppedOver()
	{
		MainMenu(FPSaveManager.MENU_MAIN);
		// Set after the menu opens; with Custom Items hidden, the second Down lands on Back.
		Game.Find<MenuDifficulty>().disableCustomItems = true;
		// Normal, Hard, then past Custom Items to Back.
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.Z, 2);
		Assert.NotNull(Game.Find<MenuTitleScreen>());
	}

	[Fact]
	public void StageSelectShowsTheLoadoutThenWipesIntoTheStage()
	{
		MainMenu(FPSaveManager.MENU_MAIN, FPCharacterID.MILLA);
		Game.Press(KeyCode.UpArrow, 5);
		Game.Press(KeyCode.Z, 20);
		MenuStageSelect menu = Game.Find<MenuStageSelect>();
		// The portrait's digit value holds the character ID.
		Assert.Equal((int)FPCharacterID.MILLA, menu.pfCharacterPortrait.digitValue);
		// Up picked the row whose first item is Extra Stock, and the loadout panel shows it.
		Assert.Equal("Extra Stock", menu.pfText[0].textMesh.text);

		// The first 30 frames lock the menu; then Start turns the checkpoint off and wipes to the stage.
		FPStage.checkpointEnabled = true;
		Game.Press(KeyCode.Z, 5);
		Assert.True(FPStage.checkpointEnabled);
		Game.Run(20);
		Game.Press(KeyCode.Z);
		Assert.False(FPStage.checkpointEnabled);
		// Waits both for the scene change and for the player to be spawned, so the character and
		// powerups can be read from it.
		Game.Until(() => Game.Scene == Scenes.Stage && Game.Player != null, 120);
		Assert.Equal(FPCharacterID.MILLA, Game.Player.characterID);
		Assert.Equal(FPPowerup.EXTRA_STOCK, Game.Player.powerups[0]);
	}

	[Fact]
	public void StageSelectCancelMovesToBackAndASecondGoesBackToTheDifficultyMenu()
	{
		MainMenu(FPSaveManager.MENU_MAIN);
		// Z is held 60 frames so the stage select is past its 30-frame lock and the difficulty
		// menu is gone.
		Game.Press(KeyCode.Z, 60);
		Game.Press(KeyCode.X, 15);
		Assert.Null(Game.Find<MenuDifficulty>());
		Game.Press(KeyCode.X, 2);
		Assert.NotNull(Game.Find<MenuDifficulty>());
		Assert.Null(Game.Find<MenuStageSelect>());
	}

	// ---- The menus the pause menu opens ----

	[Theory]
	[InlineData(0, typeof(MenuControls))]
	[InlineData(1, typeof(MenuAudio))]
	[InlineData(2, typeof(MenuDisplay))]
	public void SettingsOpensItsSubmenus(int downs, Type submenu)
	{
		Paused();
		Open<MenuSettings>(KeyCode.RightArrow);
		for (int i = 0; i < downs; i++) Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.Z, 15);
		// The chosen submenu takes the place of the settings menu.
		Assert.True(Exists(submenu));
		Assert.Null(Game.Find<MenuSettings>());
	}

	[Fact]
	public void SettingsBackSavesThePreferencesAndShowsThePauseMenuAgain()
	{
		Paused();
		Open<MenuSettings>(KeyCode.RightArrow);
		string prefs = Application.persistentDataPath + "/playerprefs.txt";
		// No prefs file exists yet, so the file checked at the end comes from leaving the settings
		// menu.
		Assert.False(File.Exists(prefs));
		Game.Press(KeyCode.X, 15);
		Assert.NotNull(Game.Find<MenuSettings>());
		Game.Press(KeyCode.X, 2);
		Assert.Null(Game.Find<MenuSettings>());
		Assert.True(FPStage.pauseMenuObj.activeSelf);
		Assert.True(File.Exists(prefs));
	}

	[Fact]
	public void ControlsDefaultPutsBackTheDefaultKeys()
	{
		FromSettings<MenuControls>(0);
		// Up's first input becomes I, then Left wraps to OK, two down is Default, two up is OK again.
		Game.Press(KeyCode.Z, 15);
		Game.Press(KeyCode.I, 15);
		Assert.Contains("I", Texts());
		Game.Press(KeyCode.LeftArrow, 15);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.Z, 5);
		Assert.DoesNotContain("I", Texts());
		Game.Press(KeyCode.UpArrow, 5);
		Game.Press(KeyCode.UpArrow, 5);
		Game.Press(KeyCode.Z, 2);
		Assert.NotNull(Game.Find<MenuSettings>());
		Assert.Equal("UpArrow", Controls.buttons.up.primaryInput.ToString());
	}

	[Fact]
	public void AudioMenuChangesTheVolumesAtOnceAndBackReturnsToItsSettingsEntry()
	{
		FromSettings<MenuAudio>(1);
		// One Left lowers SFX to 0.45; it is applied to channel 2 at once and shown as 90%.
		Game.Press(KeyCode.LeftArrow, 2);
		Assert.Equal(0.45f, FPSaveManager.volumeSfx, 3);
		Assert.Equal(0.45f, Channel(2).volume, 3);
		Assert.Contains("90%", Texts());
		// Music is at its top already; voices go down by tenths.
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.RightArrow, 5);
		Assert.Equal(0.5f, FPSaveManager.volumeMusic, 3);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.LeftArrow, 5);
		Assert.Equal(0.9f, FPSaveManager.volumeVoices, 3);

		Game.Press(KeyCode.X, 15);
		Game.Press(KeyCode.X, 2);
		Assert.Null(Game.Find<MenuAudio>());
		// Back returns to the settings row the submenu was opened from: 1 is Audio, and 2 is
		// Display in the next test.
		Assert.Equal(1, Game.Find<MenuSettings>().menuSelection);
		Assert.Equal(0.45f, PlayerPrefs.GetFloat("Volume SFX", 0), 3);
	}

	[Fact]
	public void DisplayMenuAppliesFilterWindowSizeAndFrameRate()
	{
		FromSettings<MenuDisplay>(2);
		RenderTexture target = FPCamera.stageCamera.renderTarget;
		// The stage camera's target starts with point filtering; filtering 1 switches it away from
		// Point.
		Assert.Equal(FilterMode.Point, target.filterMode);
		Game.Press(KeyCode.RightArrow, 5);
		Assert.Equal(1, FPSaveManager.screenFiltering);
		Assert.NotEqual(FilterMode.Point, target.filterMode);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.RightArrow, 5);
		// Right on the size row gives a 1920-wide screen, saved as Screen Size 3, which matches
		// the size 3 row of the start-up test.
		Assert.Equal(1920, Screen.width);
		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.DownArrow, 5);
		// The frame rate row is two below size; Left sets 60 and the menu shows "60 FPS".
		Game.Press(KeyCode.LeftArrow, 5);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Contains("60 FPS", Texts());

		Game.Press(KeyCode.X, 15);
		Game.Press(KeyCode.X, 2);
		Assert.Equal(2, Game.Find<MenuSettings>().menuSelection);
		Assert.Equal(3, PlayerPrefs.GetInt("Screen Size", 0));
	}

	[Fact]
	public void GuideShowsTheKeysAndCharacterAndTurnsPagesUntilLeft()
	{
		Paused();
		// The guide is one row below Settings.
		Open<MenuInstructions>(KeyCode.RightArrow, KeyCode.DownArrow);
		// The guide lists the current bindings by key name, and only the playing character's
		// moves.
		Assert.Contains("UpArrow", Texts());
		Assert.Contains("Space", Texts());
		Assert.NotNull(GameObject.Find("Lilac Moves"));
		Assert.Null(GameObject.Find("Carol Moves"));
		Assert.Contains("Page 1/3", Texts());
		// Paging stops at both ends.
		Game.Press(KeyCode.LeftArrow, 5);
		Assert.Contains("Page 1/3", Texts());
		// Three Rights from page 1 still end on 3/3.
		for (int i = 0; i < 3; i++) Game.Press(KeyCode.RightArrow, 5);
		Assert.Contains("Page 3/3", Texts());

		// Z on the last page closes the guide and shows the pause menu again.
		Game.Press(KeyCode.Z, 2);
		Assert.Null(Game.Find<MenuInstructions>());
		Assert.True(FPStage.pauseMenuObj.activeSelf);
	}

	[Fact]
	public void PhotoModePosesTheFrozenPlayerCapturesAndRestoresOnExit()
	{
		Paused();
		Open<MenuPhoto>(KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		FPPlayer player = Game.Player;
		SpriteRenderer sprite = player.GetComponent<SpriteRenderer>();
		Sprite saved = sprite.sprite;
		// The player's animator is off while posing, so the sprite can be set directly.
		Assert.False(player.animator.enabled);
		Game.Press(KeyCode.Z, 5);
		Assert.Equal("LILAC Ground Pose 0", sprite.sprite.name);

		Game.Press(KeyCode.DownArrow, 5);
		Game.Press(KeyCode.Z, 15);
		// The first capture goes into the current file slot's album folder as screen_0.
		string shot = Application.dataPath + "/album/file" + FPSaveManager.fileSlot + "/screen_0.ppm";
		Assert.True(File.Exists(shot));
		byte[] bytes = File.ReadAllBytes(shot);
		// A binary PPM header of 15 ASCII bytes, then 3 bytes per pixel: 15 + 640 × 360 × 3 =
		// 691,215 bytes.
		Assert.Equal("P6\n640 360\n255\n", Encoding.ASCII.GetString(bytes, 0, 15));
		Assert.Equal(15 + 640 * 360 * 3, bytes.Length);

		Game.Press(KeyCode.X, 15);
		Game.Press(KeyCode.Z, 2);
		Assert.Null(Game.Find<MenuPhoto>());
		// Leaving puts back the exact sprite saved before posing and turns the animator on again.
		Assert.Same(saved, sprite.sprite);
		Assert.True(player.animator.enabled);
		Assert.True(FPStage.pauseMenuObj.activeSelf);
	}

	[Fact]
	public void PhotoCaptureIsLockedWhenTheAlbumHoldsSixty()
	{
		string folder = Application.dataPath + "/album/file" + FPSaveManager.fileSlot;
		Paused();
		Directory.CreateDirectory(folder);
		// Sixty empty files, screen_0 to screen_59, fill the album before the photo menu opens.
		for (int i = 0; i < 60; i++) File.WriteAllText(folder + "/screen_" + i + ".ppm", "");
		MenuPhoto photo = Open<MenuPhoto>(KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		Game.Press(KeyCode.DownArrow, 5);
		Assert.Equal("Locked", photo.pfButtons[1].GetComponent<SpriteRenderer>().sprite.name);
		Game.Press(KeyCode.Z, 15);
		// Z on the locked button adds no file, so the count stays at 60.
		Assert.Equal(60, Directory.GetFiles(folder).Length);
	}

	// ---- Transitions, cursor, game over ----

	[Fact]
	public void FadeInHoldsThePlayerThenGivesBackTheControls()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		FPPlayer player = Game.Player;
		FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.transitionType = FPTransitionTypes.FADE_IN;
		// A slow speed keeps the fade running long enough for the 8 frames of held Right.
		transition.transitionSpeed = 0.05f;
		transition.BeginTransition();
		float x = player.position.x;
		Game.Run(8, KeyCode.RightArrow);
		// While fading the player has no input method, so the held Right does not move it.
		Assert.Null(player.inputMethod);
		Assert.Equal(x, player.position.x, 1);
		Game.Until(() => !transition.enabled, 40);
		// After the fade the player has invincibility time, and Right moves it again.
		Assert.True(player.invincibilityTime > 0);
		Game.Run(20, KeyCode.RightArrow);
		Assert.True(player.position.x > x);
	}

	[Theory]
	[InlineData(FPTransitionTypes.LOCAL_WIPE, false)]
	[InlineData(FPTransitionTypes.FADE_OUT, true)]
	public void FadeOutsLoadTheirSceneAndLocalWipesEndWithoutOne(FPTransitionTypes type, bool loads)
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.transitionType = type;
		// The fade out runs slowly and the local wipe fast, so both end within the 80 frames run.
		transition.transitionSpeed = type == FPTransitionTypes.FADE_OUT ? 0.05f : 48;
		// The pseudo-scene "Quit" quits instead.
		transition.sceneToLoad = "Quit";
		transition.BeginTransition();
		Game.Run(80);
		// The fade out reaches its scene, here a quit request, and stays enabled; the local wipe
		// disables itself without loading anything.
		Assert.Equal(loads, Application.quitRequested);
		Assert.Equal(loads, transition.enabled);
	}

	[Fact]
	public void CursorPlaysItsSelectForItsTimeThenItsIdle()
	{
		MenuAudio audio = FromSettings<MenuAudio>(1);
		Animator cursor = audio.cursor.GetComponent<Animator>();
		// The Left is held one frame. The select animation lasts past 17 more frames and is back
		// to idle by 20, at normal speed.
		Game.Press(KeyCode.LeftArrow);
		Assert.True(Playing(cursor, "Cursor_Select"));
		Game.Run(17);
		Assert.True(Playing(cursor, "Cursor_Select"));
		Game.Run(3);
		Assert.True(Playing(cursor, "Cursor"));
		Assert.Equal(1, cursor.speed);
	}

	[Fact]
	public void KnockoutOnTheLastLifeGoesToTheContinueScreen()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		FPPlayer player = Game.Player;
		// Zero lives and zero health with one point of damage pending make this the last knockout.
		player.lives = 0;
		player.health = 0;
		player.healthDamage = 1;
		Game.Until(() => Game.Scene == "MainMenu", 600);
		// The game over sends the player back with MENU_CONTINUE, which opens the title one frame
		// after the load.
		Assert.Equal(FPSaveManager.MENU_CONTINUE, FPSaveManager.menuToLoad);
		Game.Run(1);
		Assert.NotNull(Game.Find<MenuTitleScreen>());
	}
}
