using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The arena as play/ArenaScenes builds it: the arena menu with its challenge select
/// and item viewer, the challenge scene's rounds of mantises and its crowd, the home run and the victory
/// menu. (The arena menu's exit and the item viewer's way back are in ProgressAndExitTests.)
/// </summary>
public class ArenaTests : IDisposable
{
	// The arena progress is static: every test leaves it empty.
	public void Dispose()
	{
		FPSaveManager.challengeRecord = new int[99];
		FPSaveManager.collectedPowerups = new bool[50];
		FPSaveManager.currentArenaChallenge = 0;
		FPSaveManager.activePotions = new int[8];
	}

	static string[] Texts()
	{
		return UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => t.text).ToArray();
	}

	static void Keys(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys) Game.Press(key, 3);
	}

	// The arena menu scene once its menu has come in.
	static void ArenaMenu()
	{
		Game.Start("ArenaMenu");
		Game.Run(30);
	}

	// The challenge select, opened from the arena menu's first button.
	static MenuArenaChallengeSelect ChallengeSelect()
	{
		ArenaMenu();
		Game.Press(KeyCode.Return, 10);
		return Game.Find<MenuArenaChallengeSelect>();
	}

	// The challenge scene of that challenge (as the challenge select sets it) once the clock runs.
	static FPPlayer Challenge(int challenge)
	{
		FPSaveManager.currentArenaChallenge = challenge;
		Game.Start(Scenes.Challenge);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// Waits for each mantis of the round to be beamed in, then knocks it out with attacks from beside it.
	static void ClearRound(FPPlayer player, int enemies)
	{
		Game.Until(() => UnityEngine.Object.FindObjectsOfType<Mantis>().Length == enemies, 300);
		foreach (Mantis mantis in UnityEngine.Object.FindObjectsOfType<Mantis>())
		{
			for (int i = 0; i < 10 && mantis.health > 0; i++)
			{
				player.position = new Vector2(mantis.position.x - 30, mantis.position.y);
				Game.Run(1, KeyCode.RightArrow);
				Game.Press(KeyCode.X, 12);
			}
			Assert.True(mantis.health <= 0);
		}
	}

	static AudioSource Channel(int i)
	{
		return GameObject.Find("Stage Audio").GetComponentsInChildren<AudioSource>()[i];
	}

	// ---- Arena menu ----

	// Each category shows its completed and unlocked challenges; confirm on the battles opens their select.
	[Fact]
	public void ArenaMenuCountsTheChallengesAndOpensTheBattleSelect()
	{
		FPSaveManager.challengeRecord[2] = 4500;
		ArenaMenu();
		MenuArena menu = Game.Find<MenuArena>();
		Assert.Equal("1/3", menu.labelArenaBattle.textMesh.text);
		Assert.Equal("0/1", menu.labelHomeRun.textMesh.text);
		Assert.Equal("0/0", menu.labelBossBattle.textMesh.text);

		Game.Press(KeyCode.Return, 2);
		Assert.NotNull(Game.Find<MenuArenaChallengeSelect>());
		Assert.Null(Game.Find<MenuArena>());
	}

	// ---- Challenge select ----

	// The list shows every open challenge; Start on the chosen one wipes into its scene with its spawn ID.
	[Fact]
	public void ChallengeSelectStartWipesIntoTheChosenChallenge()
	{
		FPStage.checkpointEnabled = true;
		MenuArenaChallengeSelect menu = ChallengeSelect();
		Assert.Contains("Beam Brawl", Texts());
		Assert.Contains("Double Trouble", Texts());
		Assert.Contains("Rival Team-Up", Texts());
		// The list runs from the last challenge down: up wraps round to the first.
		Assert.Equal("150", menu.textReward.textMesh.text);
		Keys(KeyCode.UpArrow);
		Assert.Equal("100", menu.textReward.textMesh.text);

		Keys(KeyCode.Return, KeyCode.Return);
		Assert.False(FPStage.checkpointEnabled);
		Game.Until(() => Game.Scene == Scenes.Challenge, 200);
		Assert.Equal(0, FPSaveManager.currentArenaChallenge);
	}

	// A cleared challenge shows its record time and pays a quarter of its reward.
	[Theory]
	[InlineData(0, "200", "--'--\"--")]
	[InlineData(6123, "50", "01'01\"23")]
	public void ChallengeSelectShowsTheRewardAndRecord(int record, string reward, string time)
	{
		FPSaveManager.challengeRecord[2] = record;
		MenuArenaChallengeSelect menu = ChallengeSelect();
		Keys(KeyCode.DownArrow);
		Assert.Equal(reward, menu.textReward.textMesh.text);
		Assert.Equal(time, menu.textRecord.textMesh.text);
		Assert.StartsWith("Two rounds", menu.textDescription.textMesh.text);
	}

	// Cancel in the list, or Back in the options, goes back to the arena menu; cancel in the options only
	// back to the list.
	[Theory]
	[InlineData(new[] { KeyCode.Escape }, true)]
	[InlineData(new[] { KeyCode.Return, KeyCode.DownArrow, KeyCode.Return }, true)]
	[InlineData(new[] { KeyCode.Return, KeyCode.Escape }, false)]
	public void ChallengeSelectBackAndCancel(KeyCode[] keys, bool arenaMenu)
	{
		ChallengeSelect();
		Keys(keys);
		Assert.Equal(arenaMenu, Game.Find<MenuArena>() != null);
		Assert.Equal(!arenaMenu, Game.Find<MenuArenaChallengeSelect>() != null);
		Game.Run(60);
		Assert.Equal("ArenaMenu", Game.Scene);
	}

	// ---- Item viewer ----

	// The viewer lists the empty slot and the collected potions; left and right step through them with
	// each one's name, bonus and description.
	[Fact]
	public void ItemViewerStepsThroughTheCollectedItems()
	{
		Game.Start("ArenaMenu");
		FPSaveManager.collectedPowerups[(int)FPPowerup.EXTRA_STOCK] = true;
		FPSaveManager.collectedPowerups[(int)FPPowerup.SPEED_UP] = true;
		Game.Run(30);
		Keys(KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
		MenuItemSelect menu = Game.Find<MenuItemSelect>();
		Assert.Equal("Select this to leave the slot empty.", menu.ItemDescription.textMesh.text);

		Keys(KeyCode.RightArrow);
		Assert.Equal(FPSaveManager.GetItemName(FPPowerup.EXTRA_STOCK), menu.ItemName.textMesh.text);
		Assert.Equal(FPStage.WrapText(FPSaveManager.GetPotionDescription(FPPowerup.EXTRA_STOCK), 40), menu.ItemDescription.textMesh.text);
		Keys(KeyCode.RightArrow);
		Assert.Equal(FPSaveManager.GetItemName(FPPowerup.SPEED_UP), menu.ItemName.textMesh.text);
		// Past the last item it wraps round to the empty slot, and left from there to the last.
		Keys(KeyCode.RightArrow);
		Assert.Equal("Bonus: None", menu.ItemBonus.textMesh.text);
		Assert.Equal("Select this to leave the slot empty.", menu.ItemDescription.textMesh.text);
		Keys(KeyCode.LeftArrow);
		Assert.Equal(FPSaveManager.GetItemName(FPPowerup.SPEED_UP), menu.ItemName.textMesh.text);
	}

	// More potions than the bottle's ten cells: the viewer fills the ten cells, bottom to top, and works as usual.
	[Fact]
	public void ItemViewerFillsTheBottleWhenMorePotionsThanCellsAreHeld()
	{
		Game.Start("ArenaMenu");
		FPSaveManager.activePotions[3] = 11;
		Game.Run(30);
		Keys(KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
		MenuItemSelect menu = Game.Find<MenuItemSelect>();
		Assert.Same(menu.spriteBottom[4], menu.potionSlot[0].sprite);
		Assert.Same(menu.spriteMiddle[4], menu.potionSlot[8].sprite);
		Assert.Same(menu.spriteTop[4], menu.potionSlot[9].sprite);
		Assert.Equal("Select this to leave the slot empty.", menu.ItemDescription.textMesh.text);
	}

	// ---- Battle challenge ----

	// The round is beamed in; once its mantis is knocked out the challenge ends in the results with the
	// reward, in full the first time and a quarter after, the 1-up jingle, then the player's victory pose.
	[Theory]
	[InlineData(0, 100)]
	[InlineData(3000, 25)]
	public void ClearingTheLastRoundOpensTheResultsWithTheReward(int record, int reward)
	{
		FPSaveManager.challengeRecord[1] = record;
		FPPlayer player = Challenge(0);
		Game.Run(2);
		Assert.Contains("Round 1/1", Texts());
		Game.Until(() => UnityEngine.Object.FindObjectsOfType<ArenaTeleportBeam>().Length == 1, 10);
		ClearRound(player, 1);

		Game.Until(() => Game.Find<FPResultsMenu>() != null, 120);
		FPResultsMenu results = Game.Find<FPResultsMenu>();
		Assert.True(results.challengeMode);
		Assert.Equal(1, results.challengeID);
		Assert.Equal(reward, player.totalCrystals);
		Assert.False(FPStage.timeEnabled);
		Assert.Equal("1up Jingle", Channel(4).clip.name);
		Assert.DoesNotContain("Round 1/1", Texts());
		Game.Until(() => player.state.Method.Name == "State_Victory", 70);
	}

	// A cleared round that is not the last brings the next one and makes the crowd cheer (+100).
	[Fact]
	public void ClearedRoundBringsTheNextAndExcitesTheCrowd()
	{
		FPPlayer player = Challenge(1);
		ArenaCameraFlash crowd = Game.Find<ArenaCameraFlash>();
		ClearRound(player, 1);
		float cheer = 0;
		for (int i = 0; i < 200 && !Texts().Contains("Round 2/2"); i++)
		{
			float before = crowd.crowdExcitementLevel;
			Game.Run(1);
			cheer = Mathf.Max(cheer, crowd.crowdExcitementLevel - before);
		}
		Assert.Contains("Round 2/2", Texts());
		Assert.True(cheer >= 99, "cheer " + cheer);
		Assert.Null(Game.Find<FPResultsMenu>());

		ClearRound(player, 2);
		Game.Until(() => Game.Find<FPResultsMenu>() != null, 120);
		Assert.Equal(200, player.totalCrystals);
	}

	// The team-up (spawnAllies) brings in the rivals other than the player's character, Carol and Neera, on the
	// player's side: they wake with the clock and beat the round's mantis while the player stands back.
	[Fact]
	public void TeamUpBringsTheOtherRivalsWhoBeatTheMantis()
	{
		FPPlayer player = Challenge(2);
		PlayerBoss[] rivals = Game.Find<ArenaSpawner>().bossPlayers;
		Game.Until(() => Game.Find<Mantis>() != null, 120);
		Assert.False(rivals[0].gameObject.activeSelf);
		Assert.True(rivals[1].gameObject.activeSelf && rivals[1].bossActivated);
		Assert.True(rivals[3].gameObject.activeSelf && rivals[3].bossActivated);
		Mantis mantis = Game.Find<Mantis>();
		Game.Until(() => mantis.health <= 0, 600);
		Game.Until(() => Game.Find<FPResultsMenu>() != null, 200);
		Assert.Equal(new Vector2(200, ArenaScenes.Ground + 32), player.position);
	}

	// ---- Crowd flashes ----

	// Camera flashes pop up in the stands and shrink away; when the clock stops the crowd cheers and they
	// come thicker and the crowd gets louder.
	[Fact]
	public void CrowdFlashesComeThickerWhenTheCrowdCheers()
	{
		Challenge(0);
		AudioSource crowd = GameObject.Find("CrowdAudioSource").GetComponent<AudioSource>();
		Func<int> flashes = () => UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "Camera Flash(Clone)");
		int calm = 0, cheering = 0;
		for (int i = 0; i < 60; i++)
		{
			Game.Run(1);
			calm += flashes();
		}
		Assert.True(calm > 0);
		float calmVolume = crowd.volume;

		FPStage.timeEnabled = false;
		Game.Run(1);
		Assert.True(Game.Find<ArenaCameraFlash>().crowdExcitementLevel >= 199);
		for (int i = 0; i < 60; i++)
		{
			Game.Run(1);
			cheering += flashes();
		}
		Assert.True(cheering > 2 * calm, calm + " then " + cheering);
		Assert.True(crowd.volume > calmVolume);
		Assert.True(crowd.isPlaying);
	}

	// ---- Home run ----

	// Three rounds: the player drops into the launcher and is batted across the field, scoring for the
	// gongs the flight knocks down and lands; then the field is wiped back for the next round. After the
	// last, the total and the record show beside the new-record mark, and the victory menu opens; the total
	// is the new record, kept in the save file.
	[Fact]
	public void HomeRunRoundsScoreTheGongsAndEndInTheVictoryMenu()
	{
		Game.Start(ArenaScenes.HomeRunScene);
		ArenaHomeRun homeRun = Game.Find<ArenaHomeRun>();
		Game.Until(() => Game.Find<ZLBaseballFlyer>() != null, 60);
		ZLBaseballFlyer flyer = Game.Find<ZLBaseballFlyer>();
		FPPlayer player = Game.Player;
		Vector2 start = player.position;
		for (int round = 0; round < 3; round++)
		{
			Game.Until(() => Texts().Contains("Round " + (round + 1) + "/3"), 2);
			// Batted while the arrow points low, the flight passes through the gongs.
			Game.Until(() => flyer.state.Method.Name == "State_Target" && player.inputMethod != null
				&& flyer.arrow.transform.localEulerAngles.z < 20, 400);
			Game.Press(KeyCode.X);
			Game.Until(() => flyer.state.Method.Name == "State_Flying", 40);
			Game.Until(() => player.state.Method.Name == "State_Victory", 400);
			Assert.True(homeRun.score[round] > 0);
			Assert.Contains(homeRun.score[round].ToString(), Texts());
			if (round < 2)
			{
				Game.Until(() => homeRun.currentRound == round + 1, 300);
				Assert.Equal(start.x, player.position.x);
				Assert.All(UnityEngine.Object.FindObjectsOfType<ItemGong>(), g => Assert.Equal("State_Default", g.state.Method.Name));
			}
		}
		Game.Until(() => Game.Find<FPVictoryMenu>() != null, 400);
		Assert.Equal(homeRun.score.Sum().ToString(), homeRun.hudVictory.text);
		Assert.Equal("0", homeRun.hudRecord.text);
		Assert.True(homeRun.hudNewRecord.activeSelf);
		FPSaveManager.challengeRecord = new int[99];
		FPSaveManager.LoadFromFile(FPSaveManager.fileSlot);
		Assert.Equal(homeRun.score.Sum(), FPSaveManager.challengeRecord[71]);
		Assert.Equal("1up Jingle", Channel(4).clip.name);
	}

	// ---- Victory menu ----

	// Confirm wipes to the arena menu after a challenge, else to the main menu's difficulty screen.
	[Theory]
	[InlineData(true, "ArenaMenu", 0)]
	[InlineData(false, "MainMenu", 2)]
	public void VictoryMenuLeavesForTheArenaOrTheMainMenu(bool challengeMode, string scene, int menuToLoad)
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		UnityEngine.Object.Instantiate(Hud.VictoryMenu(challengeMode));
		Game.Run(10);
		Game.Press(KeyCode.Z);
		Assert.Equal(Scenes.Stage, Game.Scene);
		Game.Until(() => Game.Scene == scene, 200);
		Assert.Equal(menuToLoad, FPSaveManager.menuToLoad);
	}
}
