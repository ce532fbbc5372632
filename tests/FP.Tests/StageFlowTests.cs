using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The stage flow: the player's arrival and loadout, the title card, the time limit,
/// the pause menu's choices (return to the checkpoint among them), and the endings (star card, fake star card, goal line) with the
/// results menu, all in play/'s running stage.
/// </summary>
public class StageFlowTests : IDisposable
{
	// The player spawns at (160, -568) on the low ground; the high ground's top is y = -440, its
	// checkpoint (type RIGHT) at x 2400 and the star card at (3000, -400).
	const float HighY = -408;

	// The loadout and the records are static: every test leaves them empty.
	public void Dispose()
	{
		FPSaveManager.powerups = new FPPowerup[3];
		FPSaveManager.activePotions = new int[8];
		FPSaveManager.timeRecord = new int[30];
		FPSaveManager.challengeRecord = new int[99];
		FPSaveManager.collectedPowerups = new bool[50];
	}

	static FPPlayer Playing(FPPowerup powerup = FPPowerup.NONE)
	{
		FPSaveManager.powerups = new[] { powerup, FPPowerup.NONE, FPPowerup.NONE };
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// Pauses, takes the moves in the pause menu and confirms with Z (Return is the pause key there).
	static void Choose(params KeyCode[] moves)
	{
		Game.Press(KeyCode.Return, 10);
		foreach (KeyCode move in moves) Game.Press(move, 5);
		Game.Press(KeyCode.Z, 5);
	}

	// Waits for the stage to load again, with a new player.
	static FPPlayer Reloaded(FPPlayer old)
	{
		Game.Until(() => Game.Player != null && Game.Player != old, 300);
		Game.Run(10);
		return Game.Player;
	}

	static AudioSource Channel(int i)
	{
		return Game.Find<FPAudio>().GetComponentsInChildren<AudioSource>()[i];
	}

	static void InState(string state, FPPlayer player)
	{
		Assert.Equal(state, player.state.Method.Name);
	}

	static FPHudMaster Hud()
	{
		return Game.Find<FPHudMaster>();
	}

	// Stops the clock at that time, then puts the player on the star card.
	static FPResultsMenu ClearAt(FPPlayer player, int hundredths)
	{
		FPStage.timeEnabled = false;
		FPStage.currentStage.minutes = (byte)(hundredths / 6000);
		FPStage.currentStage.seconds = (byte)(hundredths / 100 % 60);
		FPStage.currentStage.milliSeconds = (byte)(hundredths % 100);
		player.position = new Vector2(2990, HighY);
		Game.Until(() => Game.Find<FPResultsMenu>() != null, 3);
		Game.Run(1);
		return Game.Find<FPResultsMenu>();
	}

	// The digits the results menu adds under itself, in the order its Start makes them: cores (3),
	// crystals (4), lives bonus (3), item icons (2), item bonus (4), total (4).
	static string Digits(FPResultsMenu menu, int first, int count)
	{
		return string.Concat(menu.GetComponentsInChildren<FPHudDigit>().Skip(first).Take(count).Select(d => d.digitValue));
	}

	// A goal line of three blocks on the high ground at x 2600, for challenge 5.
	static ItemGoalLine GoalLine(int reward)
	{
		GameObject go = Build.Object("Goal Line", 2600, HighY);
		ItemGoalLine goal = go.AddComponent<ItemGoalLine>();
		goal.hbTouch = new FPHitBox { left = -8, top = 96, right = 8, bottom = -32, enabled = true };
		goal.challengeID = 5;
		goal.rewardCrystals = reward;
		goal.stageHud = Hud();
		goal.resultsMenu = global::Hud.ResultsMenu();
		goal.sfxVictory = Build.Clip("Victory");
		goal.blocks = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject block = Build.Object("Block", 2600, HighY - 32 + i * 48, go.transform);
			goal.blocks[i] = block.AddComponent<SpriteRenderer>();
			Build.Done(block);
		}
		goal.blockFrames = Build.BlankSprites(2);
		goal.debrisSprite = Build.BlankSprite(8, 8);
		Build.Done(go);
		return goal;
	}

	static int Count(int classID)
	{
		int n = 0;
		FPBaseObject obj = null;
		while (FPStage.ForEach(classID, ref obj)) n++;
		return n;
	}

	// ---- Arrival ----

	[Theory]
	[InlineData(FPCharacterID.LILAC, 3)]
	[InlineData(FPCharacterID.CAROL, 5)]
	public void SpawnPointBringsTheSavedCharacterInWithItsLoadoutAndMusic(FPCharacterID character, int channels)
	{
		FPSaveManager.powerups = new[] { FPPowerup.EXTRA_STOCK, FPPowerup.NONE, FPPowerup.NONE };
		Game.Start(Scenes.Stage, character);
		Game.Run(1);
		FPPlayer player = Game.Player;
		Assert.Equal(character, player.characterID);
		Assert.Equal(FPSaveManager.powerups, player.powerups);
		Assert.Equal(new Vector2(160, -568), player.position);
		Assert.Equal(channels, player.audioChannel.Length);
		Assert.Equal("Stage Theme " + character, Channel(0).clip.name);
		Assert.True(Channel(0).isPlaying);
		Assert.Same(player, FPCamera.stageCamera.targetPlayer);
	}

	// With debugging on, the spawn point brings its own character and loadout; without a theme for that
	// character the stage music plays on.
	[Fact]
	public void DebugSpawnPointBringsItsOwnCharacterAndLoadout()
	{
		Game.Start(Scenes.Stage);
		SceneManager.LoadScene(Scenes.Stage);
		PlayerSpawnPoint spawn = Game.Find<PlayerSpawnPoint>();
		spawn.enableDebug = true;
		spawn.character = FPCharacterID.NEERA;
		spawn.characterMusic[(int)FPCharacterID.NEERA] = null;
		spawn.powerups = new[] { FPPowerup.EXTRA_STOCK };
		spawn.potions = new int[8];
		Game.Run(2);
		Assert.Equal(FPCharacterID.NEERA, Game.Player.characterID);
		Assert.Equal(spawn.powerups, Game.Player.powerups);
		Assert.Equal(3, Game.Player.lives);
		Assert.Equal("Stage BGM", Channel(0).clip.name);
	}

	// Lilac's prefab: 2 lives, 7 of 7 health, a life every 100 crystals.
	[Theory]
	[InlineData(FPPowerup.EXTRA_STOCK, "3 7/7 100/100 False")]
	[InlineData(FPPowerup.MINUS_STOCK, "1 7/7 100/100 False")]
	[InlineData(FPPowerup.STOCK_DRAIN, "0 7/7 100/100 False")]
	[InlineData(FPPowerup.ONE_HIT_KO, "2 0/7 100/100 False")]
	[InlineData(FPPowerup.CHEAPER_STOCKS, "2 7/7 50/50 False")]
	[InlineData(FPPowerup.EXPENSIVE_STOCKS, "2 7/7 200/200 False")]
	[InlineData(FPPowerup.POWERUP_START, "2 7/7 100/100 True")]
	public void LoadoutSetsTheStartingLivesHealthLifeCostAndItem(FPPowerup powerup, string stats)
	{
		FPPlayer p = Playing(powerup);
		Assert.Equal(stats, $"{p.lives} {p.health}/{p.healthMax} {p.crystals}/{p.extraLifeCost} {p.hasSpecialItem}");
	}

	// Speed and jump items raise the top speed and the jump by a fifth.
	[Theory]
	[InlineData(FPPowerup.NONE, 1f, 1f)]
	[InlineData(FPPowerup.SPEED_UP, 1.2f, 1f)]
	[InlineData(FPPowerup.JUMP_UP, 1f, 1.2f)]
	public void SpeedAndJumpItemsRaiseTopSpeedAndJump(FPPowerup powerup, float run, float jump)
	{
		FPPlayer player = Playing(powerup);
		player.position = new Vector2(20, -568);
		Game.Run(70, KeyCode.RightArrow);
		Assert.InRange(player.groundVel, player.topSpeed * run, player.topSpeed * run + 0.2f);
		Game.Run(1, KeyCode.Z);
		Assert.InRange(player.velocity.y, player.jumpStrength * jump - 0.5f, player.jumpStrength * jump);
	}

	[Fact]
	public void TitleCardHoldsThePlayerThenSaysGoAndGivesTheControls()
	{
		Game.Start(Scenes.Stage);
		Game.Run(30, KeyCode.RightArrow);
		FPPlayer player = Game.Player;
		Assert.Equal(160, player.position.x);
		Assert.Null(player.inputMethod);
		Assert.Equal("Ready", Game.Find<Ready>().GetComponent<SpriteRenderer>().sprite.name);

		Game.Until(() => FPStage.timeEnabled, 200, KeyCode.RightArrow);
		Assert.Equal("Go", Game.Find<Ready>().GetComponent<SpriteRenderer>().sprite.name);
		Game.Run(20, KeyCode.RightArrow);
		Assert.True(player.position.x > 160);
		Game.Until(() => Game.Find<Ready>() == null, 60);
	}

	// ---- Time limit ----

	[Fact]
	public void TimeLimitCountsDownToTheTargetTimeAndThenLapses()
	{
		FPPlayer player = Playing(FPPowerup.TIME_LIMIT);
		FPHudDigit[] limit = Hud().hudTimeLimit;
		// 120 s target: at 1:59.00 one second is left.
		FPStage.timeEnabled = false;
		FPStage.currentStage.minutes = 1;
		FPStage.currentStage.seconds = 59;
		FPStage.currentStage.milliSeconds = 0;
		Game.Run(1);
		Assert.Equal("000100", string.Concat(limit.Select(d => d.digitValue)));
		FPStage.timeEnabled = true;
		Game.Until(() => !player.IsPowerupActive(FPPowerup.TIME_LIMIT), 70);
		Game.Run(1);
		Assert.All(limit, d => Assert.True(d == null));
		Assert.True(FPStage.timeEnabled);
	}

	// ---- Pause menu ----

	[Fact]
	public void PauseMovesTheHudOutOfViewAndResumeBringsItBack()
	{
		Playing();
		Game.Press(KeyCode.Return, 10);
		Assert.Equal(new Vector3(1000, 1000, 0), Hud().transform.position);
		Game.Press(KeyCode.Z, 2);
		Assert.Equal(FPStageState.STATE_RUNNING, FPStage.state);
		Assert.Null(FPStage.pauseMenuObj);
		Assert.Equal(Vector3.zero, Hud().transform.position);
	}

	// The menu shows the game mode and stage, the character, the items, and the potion bottle: a slot per
	// potion (sprite potion + 1), the rest empty bottles (sprite 0) with the bottle booster, else bare.
	[Theory]
	[InlineData(FPPowerup.BOTTLE_BOOSTER, true)]
	[InlineData(FPPowerup.NONE, false)]
	public void PauseMenuShowsTheStageCharacterItemsAndPotions(FPPowerup second, bool emptyBottles)
	{
		FPSaveManager.activePotions[1] = 1;
		FPSaveManager.activePotions[3] = 2;
		FPSaveManager.powerups = new[] { FPPowerup.EXTRA_STOCK, second, FPPowerup.NONE };
		Game.Start(Scenes.Stage, FPCharacterID.MILLA);
		Game.Until(() => FPStage.timeEnabled);
		Game.Press(KeyCode.Return, 5);
		FPPauseMenu menu = Game.Find<FPPauseMenu>();
		Assert.Equal(FPSaveManager.gameMode + "\nCrystal Way", menu.pfPlayerInfo.textMesh.text);
		Assert.Equal((int)FPCharacterID.MILLA, menu.pfCharacterPortrait.digitValue);
		Assert.Equal(new[] { (int)FPPowerup.EXTRA_STOCK, (int)second, 0 }, menu.itemIcon.Select(i => i.digitValue));
		Sprite[] shown = menu.potionSlot.Select(slot => slot.sprite).ToArray();
		Assert.Equal(new[] { menu.spriteBottom[2], menu.spriteMiddle[4], menu.spriteMiddle[4] }, shown.Take(3));
		Assert.Equal(emptyBottles ? menu.spriteMiddle[0] : null, shown[3]);
		Assert.Equal(emptyBottles ? menu.spriteTop[0] : null, shown[9]);
	}

	// More than ten potions fill the bottle's ten slots; the rest are not drawn.
	[Fact]
	public void PauseMenuFillsTheBottleWhenMoreThanTenPotionsAreCarried()
	{
		FPSaveManager.activePotions[1] = 8;
		FPSaveManager.activePotions[3] = 5;
		Playing();
		Game.Press(KeyCode.Return, 5);
		FPPauseMenu menu = Game.Find<FPPauseMenu>();
		Sprite[] shown = menu.potionSlot.Select(slot => slot.sprite).ToArray();
		Assert.Equal(menu.spriteBottom[2], shown[0]);
		Assert.Equal(menu.spriteMiddle[4], shown[8]);
		Assert.Equal(menu.spriteTop[4], shown[9]);
	}

	// Return to checkpoint is locked without a checkpoint, and while knocked out.
	[Theory]
	[InlineData(false, false)]
	[InlineData(true, true)]
	public void ReturnToCheckpointIsLockedWithoutACheckpointOrWhenKnockedOut(bool checkpoint, bool knockedOut)
	{
		FPPlayer player = Playing();
		FPStage.checkpointEnabled = checkpoint;
		if (knockedOut)
		{
			player.health = 0;
			player.healthDamage = 1;
			Game.Run(2);
		}
		Choose(KeyCode.DownArrow);
		FPPauseMenu menu = Game.Find<FPPauseMenu>();
		Assert.Same(menu.lockSprite, menu.pfButtons[2].GetComponent<SpriteRenderer>().sprite);
		// No question: the other buttons stay.
		Assert.True(menu.pfButtons[1].activeSelf);
		Game.Run(60);
		Assert.Same(player, Game.Player);
	}

	[Fact]
	public void ReturnToCheckpointStartsAgainAtTheCheckpointWithTheRunSoFar()
	{
		FPPlayer player = Playing();
		player.totalCrystals = 30;
		player.position = new Vector2(2380, HighY);
		Game.Run(20, KeyCode.RightArrow);
		Assert.True(FPStage.checkpointEnabled);
		Assert.Equal(new Vector2(2400, HighY), FPStage.checkpointPos);
		player.crystals = 40;
		player.totalCrystals = 35;

		Choose(KeyCode.DownArrow);
		Game.Press(KeyCode.Z);
		player = Reloaded(player);
		Assert.Equal(2400, player.position.x, 0);
		Assert.Equal(40, player.crystals);
		Assert.Equal(30, player.totalCrystals);
	}

	// A knockout before any checkpoint restarts at the spawn, which then stands as the checkpoint: returning there
	// brings back what the player held at the spawn, not the totals an earlier run's checkpoint left.
	[Fact]
	public void ReturnToCheckpointAfterAnEarlyKnockoutBringsBackTheSpawnsTotals()
	{
		FPStage.checkpointTotalCrystals = 13;
		FPStage.checkpointCores = 1;
		FPPlayer player = Playing();
		player.totalCrystals = 30;
		player.health = 0;
		player.healthDamage = 1;
		Game.Until(() => Game.Player != null && Game.Player != player, 600);
		player = Game.Player;
		Game.Until(() => FPStage.timeEnabled);

		Choose(KeyCode.DownArrow);
		Game.Press(KeyCode.Z);
		player = Reloaded(player);
		Assert.Equal(160, player.position.x, 0);
		Assert.Equal(0, player.cores);
		Assert.Equal(0, player.totalCrystals);
	}

	[Fact]
	public void RestartStartsTheStageOverFromTheBeginning()
	{
		FPPlayer player = Playing();
		FPStage.checkpointEnabled = true;
		FPStage.checkpointPos = new Vector2(2400, HighY);
		Choose(KeyCode.DownArrow, KeyCode.DownArrow);
		Game.Press(KeyCode.Z);
		Assert.False(FPStage.checkpointEnabled);
		player = Reloaded(player);
		Assert.Equal(160, player.position.x, 0);
	}

	[Fact]
	public void QuitWipesToTheMainMenusDifficultyScreen()
	{
		Playing();
		Choose(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		Game.Press(KeyCode.Z);
		Game.Until(() => Game.Scene == "MainMenu", 200);
		Game.Run(2);
		Assert.Equal(FPSaveManager.MENU_MAIN, FPSaveManager.menuToLoad);
		Assert.NotNull(Game.Find<MenuDifficulty>());
	}

	// The question's No (below Yes) or a cancel goes back to the menu.
	[Theory]
	[InlineData(KeyCode.DownArrow, KeyCode.Z)]
	[InlineData(KeyCode.X, KeyCode.None)]
	public void NoOrCancelAtTheQuestionGoesBackToTheMenu(KeyCode first, KeyCode second)
	{
		Playing();
		Choose(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
		FPPauseMenu menu = Game.Find<FPPauseMenu>();
		Assert.False(menu.pfButtons[1].activeSelf);
		Game.Press(first, 5);
		Game.Press(second, 5);
		Assert.True(menu.pfButtons[1].activeSelf);
		Game.Run(60);
		Assert.Equal(Scenes.Stage, Game.Scene);
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);
	}

	// ---- Endings ----

	[Fact]
	public void StarCardStopsTheClockAndOpensTheResultsInVictory()
	{
		FPPlayer player = Playing();
		player.position = new Vector2(2990, HighY);
		Game.Run(2);
		Assert.False(FPStage.timeEnabled);
		Assert.NotNull(Game.Find<FPResultsMenu>());
		InState("State_Victory", player);
		Assert.Equal("bgmResults Lilac", Channel(0).clip.name);
		Assert.Equal("Stage Complete", Channel(4).clip.name);
		Game.Until(() => Hud().transform.position.y == 80, 80);
	}

	[Fact]
	public void KnockedOutPlayerDoesNotTakeTheStarCard()
	{
		FPPlayer player = Playing();
		player.position = new Vector2(2990, HighY);
		player.state = player.State_KO;
		Game.Run(5);
		InState("State_KO", player);
		Assert.Null(Game.Find<FPResultsMenu>());
	}

	// The tally adds the lives bonus (50 for the one spare life) and the items' bonus to the crystals; the
	// item panels show only with items. The stage time becomes the record.
	[Theory]
	[InlineData(FPPowerup.NONE, "0220", false)]
	[InlineData(FPPowerup.DOUBLE_DAMAGE, "0275", true)]
	public void ResultsTallyTheCrystalsWithTheBonusesAndRecordTheTime(FPPowerup powerup, string total, bool items)
	{
		FPPlayer player = Playing(powerup);
		player.totalCrystals = 170;
		FPResultsMenu menu = ClearAt(player, 8345);
		Assert.Equal(items, menu.objectList[FPResultsMenu.PF_ITEMBONUS].GetComponent<SpriteRenderer>().enabled);
		Game.Until(() => FPSaveManager.timeRecord[1] == 8345, 100);
		Game.Until(() => Digits(menu, 16, 4) == total, 600);
		Game.Run(30);
		Assert.Equal(total, Digits(menu, 16, 4));
	}

	// A time no better than the record, or of a second or less, is no record.
	[Theory]
	[InlineData(5000, 8345)]
	[InlineData(0, 90)]
	public void SlowOrSubSecondTimesAreNoRecord(int record, int hundredths)
	{
		FPPlayer player = Playing();
		FPSaveManager.timeRecord[1] = record;
		FPResultsMenu menu = ClearAt(player, hundredths);
		Game.Run(90);
		Assert.Equal(record, FPSaveManager.timeRecord[1]);
		Assert.False(menu.objectList[FPResultsMenu.PF_NEWTIMERECORD].GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void FakeStarCardFakesTheVictoryThenVanishesAndGivesTheStageBack()
	{
		FPPlayer player = Playing();
		ItemFakeStarCard card = (ItemFakeStarCard)FPStage.CreateStageObject(ItemFakeStarCard.classID, 220, -560);
		Game.Run(20, KeyCode.RightArrow);
		InState("State_Victory", player);
		Assert.False(FPStage.timeEnabled);
		Assert.Equal(2, Hud().state);

		Game.Until(() => card.position.x == -999, 150);
		Game.Until(() => player.state == player.State_Ball, 150);
		Game.Until(() => FPStage.timeEnabled, 200);
		InState("State_Ground", player);
		Assert.Equal(1, Hud().state);
		Assert.Null(Game.Find<FPResultsMenu>());
		Game.Run(30, KeyCode.RightArrow);
		Assert.True(player.position.x > 240);
	}

	[Fact]
	public void FakeStarCardIsARealOneForTheListedCharacters()
	{
		Playing();
		ItemFakeStarCard card = (ItemFakeStarCard)FPStage.CreateStageObject(ItemFakeStarCard.classID, 600, -560);
		card.replaceWithRealCard = new[] { FPCharacterID.LILAC };
		int cards = Count(ItemStarCard.classID);
		Game.Run(2);
		Assert.False(card.gameObject.activeSelf);
		Assert.Equal(cards + 1, Count(ItemStarCard.classID));
	}

	// A goal line pays its reward in full the first time, a quarter after, and draws in the cores that
	// enemies dropped, from any distance.
	[Theory]
	[InlineData(0, 40)]
	[InlineData(3000, 10)]
	public void GoalLineEndsTheChallengeWithItsReward(int record, int reward)
	{
		FPPlayer player = Playing();
		FPSaveManager.challengeRecord[5] = record;
		ItemGoalLine goal = GoalLine(40);
		ItemCore core = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, 2200, HighY);
		core.state = core.State_Released;
		player.position = new Vector2(2590, HighY);
		Game.Run(3);
		FPResultsMenu menu = Game.Find<FPResultsMenu>();
		Assert.True(menu.challengeMode);
		Assert.Equal(5, menu.challengeID);
		Assert.Equal(reward, player.totalCrystals);
		InState("State_Victory", player);
		Assert.Equal("1up Jingle", Channel(4).clip.name);
		Game.Until(() => goal.blocks.All(b => b.sprite == null), 60);
		Assert.True(Count(Glass.classID) >= 6);
		Game.Until(() => player.cores == 1, 200);
	}

	[Fact]
	public void ChallengeResultsRecordTheChallengeTimeAndLeaveForTheArenaMenu()
	{
		FPPlayer player = Playing();
		GoalLine(40);
		Game.Run(1);
		FPStage.currentStage.seconds = 30;
		player.position = new Vector2(2590, HighY);
		Game.Run(3);
		int time = FPStage.currentStage.seconds * 100 + FPStage.currentStage.milliSeconds;
		Game.Until(() => FPSaveManager.challengeRecord[5] == time, 100);
		Game.Run(500);
		Game.Press(KeyCode.Z);
		Game.Until(() => Game.Scene == "ArenaMenu", 200);
		Assert.Equal(0, FPSaveManager.menuToLoad);
		Assert.False(FPStage.checkpointEnabled);
	}
}
