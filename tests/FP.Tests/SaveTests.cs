/*
 * Tests the save manager against a simulated engine: settings written with SavePrefs, progress
 * written to a slot file, and how a fresh run reads both back. NextRun stands in for restarting
 * the game, resetting the engine over the same data folder and loading the main menu. Its loading
 * work raises the values the tests then check. The save manager's fields are static and shared by
 * every test, so each test writes straight into them and Dispose puts empty arrays back
 * afterwards. The last theory checks GetItemBonus for a few item, second-slot and potion
 * combinations.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// FPSaveManager: the settings kept in PlayerPrefs, the progress file of a save slot and what it may hold,
/// and the item bonus rules.
/// </summary>
public class SaveTests : IDisposable
{
	// A type the save file must not hold.
	[Serializable]
	class Intruder
	{
		public int value = 1;
	}

	// The progress and loadout are static: every test leaves them empty.
	public void Dispose()
	{
		// New arrays are assigned rather than cleared, because some tests swap in their own arrays
		// and those must not leak into the next test.
		FPSaveManager.timeRecord = new int[30];
		FPSaveManager.challengeRecord = new int[99];
		FPSaveManager.totalCrystals = 0;
		FPSaveManager.collectedPowerups = new bool[50];
		FPSaveManager.arenaUnlock = new bool[30];
		FPSaveManager.powerups = new FPPowerup[3];
		FPSaveManager.activePotions = new int[8];
	}

	static string SlotFile(int slot)
	{
		// Slot 1, for example, maps to persistentDataPath + "/1.sav".
		return Application.persistentDataPath + "/" + slot + ".sav";
	}

	// The next run of the game: a fresh engine over the same data folder, the main menu loaded and its
	// first frame run (exceptions are left for the test to look at).
	static void NextRun()
	{
		EngineHost.Reset();
		// Clearing this first means any non-null value after the run was set by this run's main
		// menu, which the binder test relies on.
		FPSaveManager.currentSave = null;
		Scenes.Install();
		SceneManager.LoadScene("MainMenu");
		EngineHost.RunFrame();
	}

	static void SetSettings(float sfx, float music, float voices, int size, int filter, int zoom, int fps)
	{
		FPSaveManager.volumeSfx = sfx;
		FPSaveManager.volumeMusic = music;
		FPSaveManager.volumeVoices = voices;
		FPSaveManager.screenSize = size;
		FPSaveManager.screenFiltering = filter;
		FPSaveManager.autoZoom = zoom;
		FPSaveManager.targetFPS = fps;
	}

	static object[] Settings()
	{
		// The values are boxed in SetSettings' parameter order, so one array literal can be
		// compared against all seven at once.
		return new object[] { FPSaveManager.volumeSfx, FPSaveManager.volumeMusic, FPSaveManager.volumeVoices,
			FPSaveManager.screenSize, FPSaveManager.screenFiltering, FPSaveManager.autoZoom, FPSaveManager.targetFPS };
	}

	[Fact]
	public void WithNothingSavedTheSettingsAreTheDefaults()
	{
		SetSettings(0.1f, 0.1f, 0.1f, 4, 1, 3, 60);
		Game.Start("MainMenu");
		// The values set before Start are replaced, so with no prefs saved the startup applies its
		// own defaults.
		Assert.Equal(new object[] { 0.5f, 0.5f, 1f, 2, 0, 1, 300 }, Settings());
		Assert.Equal(1280, Screen.width);
	}

	[Fact]
	public void SavedSettingsAreReadBackAndAppliedByTheNextRun()
	{
		Game.Start("MainMenu");
		SetSettings(0.3f, 0.1f, 0.4f, 1, 1, 3, 60);
		FPSaveManager.SavePrefs();
		// The in-memory values are put back to the defaults, so only the saved prefs can restore
		// 0.3, 0.1 and so on.
		SetSettings(0.5f, 0.5f, 1f, 2, 0, 1, 300);

		NextRun();
		Assert.Empty(EngineHost.exceptions);
		Assert.Equal(new object[] { 0.3f, 0.1f, 0.4f, 1, 1, 3, 60 }, Settings());
		// In both tests the width is 640 times screenSize: 1 gives 640 here and 2 gives 1280
		// above.
		Assert.Equal(640, Screen.width);
		Assert.Equal(60, Application.targetFrameRate);
		Game.Run(1);
		// The first audio channel takes the saved music volume, 0.1, compared to three decimals.
		Assert.Equal(0.1f, Game.Find<FPAudio>().GetComponentsInChildren<AudioSource>()[0].volume, 3);
	}

	[Fact]
	public void SavedProgressIsLoadedByTheNextRunAndShownAsTheBestTime()
	{
		Game.Start("MainMenu");
		FPSaveManager.timeRecord[1] = 12345;
		FPSaveManager.challengeRecord[3] = 999;
		FPSaveManager.totalCrystals = 321;
		FPSaveManager.collectedPowerups[5] = true;
		FPSaveManager.arenaUnlock[2] = true;
		FPSaveManager.SaveToFile(FPSaveManager.fileSlot);
		Assert.True(File.Exists(SlotFile(FPSaveManager.fileSlot)));
		// The records are wiped after saving, so the loaded file is the only way they can come
		// back.
		FPSaveManager.timeRecord = new int[30];
		FPSaveManager.challengeRecord = new int[99];
		FPSaveManager.totalCrystals = 0;
		FPSaveManager.collectedPowerups = new bool[50];
		FPSaveManager.arenaUnlock = new bool[30];

		FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
		NextRun();
		Assert.Empty(EngineHost.exceptions);
		Assert.Equal(12345, FPSaveManager.timeRecord[1]);
		Assert.Equal(999, FPSaveManager.challengeRecord[3]);
		Assert.Equal(321, FPSaveManager.totalCrystals);
		Assert.True(FPSaveManager.collectedPowerups[5]);
		Assert.True(FPSaveManager.arenaUnlock[2]);

		// Stage select shows 2 minutes, 3 seconds and 45 hundredths.
		Game.Press(KeyCode.Z, 20);
		MenuStageSelect menu = Game.Find<MenuStageSelect>();
		string[] digits = menu.GetComponentsInChildren<SpriteRenderer>()
			.Where(r => r.enabled && r.sprite != null && r.sprite.name.StartsWith("Time Digit"))
			.Select(r => r.sprite.name.Substring(11)).ToArray();
		// 12345 hundredths gives 12345 / 6000 = 2 minutes, 123 % 60 = 3 seconds and 45 hundredths,
		// shown as two digits each.
		Assert.Equal(new[] { "0", "2", "0", "3", "4", "5" }, digits);
		Assert.Null(GameObject.Find("Blank Time Record"));
	}

	[Fact]
	public void AnEmptySlotLoadsNothing()
	{
		Game.Start("MainMenu");
		FPSaveManager.timeRecord[1] = 500;
		// The file goes to slot 2 while the next run reads slot 1, so the in-memory 7 must
		// survive.
		FPSaveManager.SaveToFile(2);
		FPSaveManager.timeRecord[1] = 7;

		// Slot 1 is read, and it has no file.
		NextRun();
		Assert.Empty(EngineHost.exceptions);
		Assert.Equal(7, FPSaveManager.timeRecord[1]);
	}

	[Fact]
	public void SaveDataBinderRefusesAnUnexpectedType()
	{
		Game.Start("MainMenu");
		using (FileStream file = File.Create(SlotFile(FPSaveManager.fileSlot)))
			new BinaryFormatter().Serialize(file, new Intruder());
		FPSaveManager.timeRecord[1] = 7;

		NextRun();
		// The refusal surfaces as exactly one exception, and the records keep their values.
		Exception refused = Assert.Single(EngineHost.exceptions);
		Assert.IsType<SerializationException>(refused);
		Assert.Contains("Unexpected type", refused.Message);
		Assert.Equal(7, FPSaveManager.timeRecord[1]);
		// The save manager still owns the run.
		Assert.NotNull(FPSaveManager.currentSave);
	}

	[Theory]
	[InlineData(FPPowerup.DOUBLE_DAMAGE, FPPowerup.NONE, 0, 0.25f)]
	[InlineData(FPPowerup.NO_PETALS, FPPowerup.ONE_HIT_KO, 0, 0f)]
	[InlineData(FPPowerup.BOTTLE_BOOSTER, FPPowerup.NONE, 3, 0.14f)]
	[InlineData(FPPowerup.BOTTLE_BOOSTER, FPPowerup.NONE, 11, 0f)]
	public void ItemBonusesFollowTheirRules(FPPowerup item, FPPowerup equipped, int potions, float bonus)
	{
		// The item under test takes the first slot and the case's second item the next one, while
		// potion slot 3 holds the case's count.
		FPSaveManager.powerups = new[] { item, equipped, FPPowerup.NONE };
		FPSaveManager.activePotions = new int[8];
		FPSaveManager.activePotions[3] = potions;
		Assert.Equal(bonus, FPSaveManager.GetItemBonus(item), 4);
	}
}
