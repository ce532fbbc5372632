using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The save at the end of a stage, the checkpoint, the arena menu's exit and the
/// item viewer's way back.
/// </summary>
public class ProgressAndExitTests : IDisposable
{
	// The progress is static: every test leaves it empty.
	public void Dispose()
	{
		FPSaveManager.timeRecord = new int[30];
		FPSaveManager.totalCrystals = 0;
		FPSaveManager.collectedPowerups = new bool[50];
	}

	static void Ready()
	{
		Game.Until(() => FPStage.timeEnabled);
	}

	[Fact]
	public void ClearedStageSavesItsRecordAndChestItemForTheNextRun()
	{
		Game.Start(Scenes.Stage);
		Ready();
		// Break the item box in the way, open the chest behind it, then take the star card.
		Game.Run(90, KeyCode.RightArrow);
		Game.Press(KeyCode.X, 20);
		Game.Run(40, KeyCode.RightArrow);
		Game.Until(() => Game.Player.collectedPowerups[(int)FPPowerup.EXTRA_STOCK], 120, KeyCode.UpArrow);
		Game.Player.position = new Vector2(2900, StageScene.HighGround + 32);
		Game.Until(() => Game.Find<FPResultsMenu>() != null, 120, KeyCode.RightArrow);
		for (int i = 0; i < 1500 && Game.Scene == Scenes.Stage; i++) Game.Run(1, i % 20 == 0 ? KeyCode.Return : KeyCode.None);
		Assert.Equal("MainMenu", Game.Scene);
		Assert.True(File.Exists(Application.persistentDataPath + "/" + FPSaveManager.fileSlot + ".sav"));
		int record = FPSaveManager.timeRecord[1];
		Assert.True(record > 0);
		Dispose();

		// The next run: a fresh engine over the same data folder; its save manager reads the slot as it wakes.
		EngineHost.Reset();
		FPSaveManager.currentSave = null;
		Scenes.Install();
		SceneManager.LoadScene("MainMenu");
		Game.Run(1);
		Assert.Equal(record, FPSaveManager.timeRecord[1]);
		Assert.True(FPSaveManager.collectedPowerups[(int)FPPowerup.EXTRA_STOCK]);
	}

	// The checkpoint (x 2400) records only when passed going right; a knockout then restarts there with the lives
	// and crystals the player had, one life less. Not passed, the restart is at the spawn, with them too.
	[Theory]
	[InlineData(KeyCode.RightArrow, true)]
	[InlineData(KeyCode.LeftArrow, false)]
	public void KnockoutAfterPassingTheCheckpointRestartsThereKeepingLivesAndCrystals(KeyCode walk, bool recorded)
	{
		Game.Start(Scenes.Stage);
		Ready();
		FPPlayer player = Game.Player;
		int lives = player.lives;
		player.totalCrystals = 30;
		player.crystals = 40;
		player.position = new Vector2(walk == KeyCode.RightArrow ? 2300 : 2500, StageScene.HighGround + 32);
		Game.Run(2);
		Game.Until(() => Mathf.Abs(player.position.x - 2400) > 40 && (player.position.x > 2400) == (walk == KeyCode.RightArrow)
			&& Mathf.Abs(player.position.x - 2400) < 100, 120, walk);
		Assert.Equal(recorded, FPStage.checkpointEnabled);

		player.health = 0;
		player.healthDamage = 1;
		Game.Until(() => Game.Player != null && Game.Player != player, 600);
		Game.Run(20);
		Assert.Equal(recorded ? 2400 : 160, Game.Player.position.x, 0);
		Assert.Equal(lives - 1, Game.Player.lives);
		Assert.Equal(30, Game.Player.totalCrystals);
		Assert.Equal(40, Game.Player.crystals);
	}

	// Cancel first moves to the exit button; a second cancel, or confirm there, leaves the arena menu for the
	// main menu's first menu.
	[Theory]
	[InlineData(KeyCode.Escape)]
	[InlineData(KeyCode.Return)]
	public void ArenaMenuExitsFromItsExitButton(KeyCode key)
	{
		Game.Start("ArenaMenu");
		Game.Run(30);
		Game.Press(KeyCode.Escape, 12);
		Assert.NotNull(Game.Find<MenuArena>());
		Game.Press(key, 1);
		Assert.Null(Game.Find<MenuArena>());
		Assert.Null(Game.Find<MenuItemSelect>());
		Assert.Null(Game.Find<MenuArenaChallengeSelect>());
		Game.Until(() => Game.Find<MenuDifficulty>() != null, 200);
	}

	[Fact]
	public void ItemViewerGoesBackToTheArenaMenu()
	{
		Game.Start("ArenaMenu");
		Game.Run(30);
		foreach (KeyCode key in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return })
			Game.Press(key, 2);
		Assert.NotNull(Game.Find<MenuItemSelect>());
		Assert.Null(Game.Find<MenuArena>());

		Game.Run(20);
		Game.Press(KeyCode.Escape, 2);
		Assert.Null(Game.Find<MenuItemSelect>());
		Assert.NotNull(Game.Find<MenuArena>());
	}
}
