using System;
using UnityEngine;

/// <summary>
/// The arena scenes, as their scene files would hold them. "ArenaMenu": the MenuSpawner opening the arena menu
/// (FPSaveManager.menuToLoad 0) with its challenge select and item viewer. Scenes.Challenge: an arena floor
/// between two walls, the player, the HUD and an ArenaSpawner whose challenges (FPSaveManager.currentArenaChallenge,
/// as the challenge select sets it) are rounds of enemies beamed in, ending in the results menu. HomeRunScene: the
/// home run challenge (ArenaHomeRun), ending in the victory menu.
/// Menu coordinates run right from x 0 and down from y 0 over 640 by 360.
/// </summary>
public static class ArenaScenes
{
	static readonly int PowerupCount = Enum.GetValues(typeof(FPPowerup)).Length;

	// The challenges of the select, in list order; challenge i is ArenaSpawner.challenges[i] (challengeSpawnID)
	// and keeps its record in FPSaveManager.challengeRecord[1 + i] (challengeID).
	static readonly string[] challengeNames = { "Beam Brawl", "Double Trouble", "Rival Team-Up" };
	static readonly string[] challengeDescriptions = {
		"One mantis is beamed into the arena. Defeat it to win.",
		"Two rounds: a mantis, then two at once. Defeat them all to win.",
		"Your rivals join you against a mantis. Defeat it to win."
	};
	static readonly int[] challengeRewards = { 100, 200, 150 };
	// -1: always open; else the FPSaveManager.arenaUnlock flag that opens it (nothing here sets one).
	static readonly int[] challengeUnlock = { -1, -1, -1 };

	// The home run challenge's scene (ArenaHomeRun): Scenes.Load builds it with HomeRun().
	public const string HomeRunScene = "HomeRun";

	// Floor and size of the challenge arena.
	public const float Width = 1280;
	public const float Height = 720;
	public const float Ground = -600;

	// ---- ArenaMenu ----

	public static FPStage ArenaMenu()
	{
		FPStage stage = Common.Core(FPTransitionTypes.FADE_IN);

		MenuArena arena = ArenaMenuPrefab();
		MenuArenaChallengeSelect challengeSelect = ChallengeSelectPrefab(arena);
		arena.challengeMenu = challengeSelect;
		arena.itemMenu = ItemSelectPrefab(arena);

		// menuToLoad picks the menu: MENU_ARENA (0) the arena menu, MENU_ARENA_CHALLENGE (1) the challenge select.
		GameObject go = Build.Object("Menu Spawner");
		MenuSpawner spawner = go.AddComponent<MenuSpawner>();
		spawner.menuList = new[] { arena.gameObject, challengeSelect.gameObject };
		spawner.menuMusicList = new[] { Build.Clip("Arena Menu BGM", 120), null };
		Build.Done(go);
		return stage;
	}

	// Six buttons in two columns (0-2, 3-5): arena battles, boss battles, exit; home run, races, items. The four
	// category buttons show "completed/unlocked"; exit and items show the description box beside them.
	static MenuArena ArenaMenuPrefab()
	{
		GameObject go = Build.Object("Arena Menu");
		MenuArena menu = go.AddComponent<MenuArena>();
		Transform root = go.transform;

		string[] captions = { "Battle Challenges", "Boss Battles", "Exit", "Home Run", "Races", "Items" };
		menu.pfTextBox = Build.SpriteObject("Text Box", -300, 1000, root, 240, 64);
		menu.description = Build.Text("Description", menu.pfTextBox.transform,
			"Fight waves of enemies<br>in the arena.",
			"Fight the bosses again.",
			"Leave the arena.",
			"Launch yourself as far<br>as you can.",
			"Race against the clock.",
			"View the items<br>you have collected.");
		menu.description.transform.localPosition = new Vector3(-100, 16, -1);

		menu.pfButtons = new GameObject[captions.Length];
		menu.shadow = new SpriteRenderer[captions.Length];
		menu.xOffsetRegular = new float[captions.Length];
		menu.xOffsetSelected = new float[captions.Length];
		MenuText[] labels = new MenuText[captions.Length];
		for (int i = 0; i < captions.Length; i++)
		{
			// Buttons slide in from the left of the screen to their column.
			float x = i < 3 ? 140 : 380;
			menu.xOffsetRegular[i] = x;
			menu.xOffsetSelected[i] = x + 16;
			GameObject button = Build.Object("Button " + captions[i], -200, -100 - (i % 3) * 64, root);
			button.AddComponent<SpriteRenderer>();
			MenuText caption = Build.Text("Caption", button.transform, captions[i]);
			caption.transform.localPosition = new Vector3(-80, 8, -1);
			caption.GetComponent<TextMesh>().text = captions[i];
			// Exit and items have no progress.
			if (i != 2 && i != 5)
			{
				labels[i] = Build.Text("Progress", button.transform, "");
				labels[i].transform.localPosition = new Vector3(60, -12, -1);
			}
			menu.shadow[i] = Build.SpriteObject("Shadow", 0, 0, button.transform, 200, 48).GetComponent<SpriteRenderer>();
			menu.shadow[i].transform.localPosition = new Vector3(4, -4, 1);
			menu.shadow[i].enabled = false;
			menu.pfButtons[i] = Build.Done(button);
		}
		menu.labelArenaBattle = labels[0];
		menu.labelBossBattle = labels[1];
		menu.labelHomeRun = labels[3];
		menu.labelRace = labels[4];

		menu.menuSpritesRegular = Build.BlankSprites(captions.Length);
		menu.menuSpritesSelected = Build.BlankSprites(captions.Length);

		// Unlock requirements of each category's challenges (-1: always open, else an arenaUnlock flag): the
		// challenge select's battles and the home run (HomeRun()); no boss battle or race scenes here.
		menu.arenaUnlockRequirement = new int[challengeNames.Length];
		for (int i = 0; i < challengeNames.Length; i++) menu.arenaUnlockRequirement[i] = challengeUnlock[i];
		menu.bossUnlockRequirement = new int[0];
		menu.homeRunUnlockRequirement = new[] { -1 };
		menu.raceUnlockRequirement = new int[0];

		return Build.Prefab(menu);
	}

	// The battle challenges: a list on the left (a label per unlocked challenge, a highlight on the chosen one),
	// its description, reward and record on the right, then Start / Back.
	static MenuArenaChallengeSelect ChallengeSelectPrefab(MenuArena arena)
	{
		GameObject go = Build.Object("Challenge Select");
		MenuArenaChallengeSelect menu = go.AddComponent<MenuArenaChallengeSelect>();
		Transform root = go.transform;

		menu.challengeListPanel = Build.Done(Build.Object("Challenge List", 40, -60, root));
		menu.highlight = Build.SpriteObject("Highlight", 0, 0, menu.challengeListPanel.transform, 240, 32);
		menu.highlight.transform.localPosition = new Vector3(100, -20, 1);

		menu.infoPanel = Build.SpriteObject("Info Panel", 0, 0, root, 280, 240);
		menu.infoPanel.transform.localPosition = new Vector3(460, -160, 1);
		menu.textDescription = Build.Text("Description", menu.infoPanel.transform, challengeDescriptions);
		menu.textDescription.transform.localPosition = new Vector3(-120, 100, -1);
		menu.textReward = Build.Text("Reward", menu.infoPanel.transform);
		menu.textReward.transform.localPosition = new Vector3(-120, -40, -1);
		menu.textRecord = Build.Text("Record", menu.infoPanel.transform);
		menu.textRecord.transform.localPosition = new Vector3(-120, -80, -1);

		string[] captions = { "Start", "Back" };
		menu.pfButtons = new GameObject[captions.Length];
		menu.xOffsetRegular = new float[captions.Length];
		menu.xOffsetSelected = new float[captions.Length];
		for (int i = 0; i < captions.Length; i++)
		{
			menu.xOffsetRegular[i] = 460;
			menu.xOffsetSelected[i] = 476;
			GameObject button = Build.Object("Button " + captions[i], 760, -310 - i * 32, root);
			button.AddComponent<SpriteRenderer>();
			MenuText caption = Build.Text("Caption", button.transform, captions[i]);
			caption.transform.localPosition = new Vector3(-40, 6, -1);
			caption.GetComponent<TextMesh>().text = captions[i];
			menu.pfButtons[i] = Build.Done(button);
		}
		menu.menuSpritesRegular = Build.BlankSprites(captions.Length);
		menu.menuSpritesSelected = Build.BlankSprites(captions.Length);
		menu.pfTextBox = Build.SpriteObject("Text Box", -300, 1000, root, 200, 32);

		GameObject label = Build.Object("Challenge Label");
		label.AddComponent<MeshRenderer>();
		label.AddComponent<TextMesh>();
		MenuText labelText = label.AddComponent<MenuText>();
		labelText.paragraph = new[] { "" };
		menu.pfChallengeLabel = Build.Prefab(labelText);
		menu.challengeNames = Build.Text("Challenge Names", root, challengeNames);

		menu.challengeRewards = (int[])challengeRewards.Clone();
		menu.challengeUnlockRequirement = new int[challengeNames.Length];
		menu.challengeScene = new string[challengeNames.Length];
		menu.challengeSpawnID = new int[challengeNames.Length];
		for (int i = 0; i < challengeNames.Length; i++)
		{
			menu.challengeUnlockRequirement[i] = challengeUnlock[i];
			menu.challengeScene[i] = Scenes.Challenge;
			menu.challengeSpawnID[i] = i;
		}
		menu.arenaMenu = arena;

		return Build.Prefab(menu);
	}

	// The item viewer: the collected potions in a row (the empty slot always), the equipped items under the
	// potion bottle, the chosen item's name, bonus and description. Cancel goes back to the arena menu.
	static MenuItemSelect ItemSelectPrefab(MenuArena arena)
	{
		GameObject go = Build.Object("Item Select");
		MenuItemSelect menu = go.AddComponent<MenuItemSelect>();
		Transform root = go.transform;

		GameObject icon = Build.Object("Powerup Icon");
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		FPHudDigit digit = icon.AddComponent<FPHudDigit>();
		digit.digitFrames = Build.BlankSprites(PowerupCount);
		iconRenderer.sprite = digit.digitFrames[0];
		menu.pfPowerupIcon = Build.Prefab(digit);
		menu.pfItemSlot = Build.Prefab(SpritePrefab("Item Slot", 40, 40));
		menu.pfEquipSlot = Build.Prefab(SpritePrefab("Equip Slot", 40, 40));

		menu.itemWindow = Build.SpriteObject("Item Window", 320, -100, root, 480, 96);
		menu.itemCursor = Build.SpriteObject("Item Cursor", 0, 0, root, 44, 44);
		GameObject cursor = Build.Object("Cursor", 0, 0, root);
		menu.menuCursor = Build.Sprite<MenuCursor>(cursor);
		Build.Done(cursor);
		menu.sourceMenu = arena.gameObject;

		menu.ItemName = Build.Text("Item Name", root);
		menu.ItemName.transform.position = new Vector3(100, -180, -1);
		menu.ItemBonus = Build.Text("Item Bonus", root);
		menu.ItemBonus.transform.position = new Vector3(100, -200, -1);
		menu.ItemDescription = Build.Text("Item Description", root);
		menu.ItemDescription.transform.position = new Vector3(100, -220, -1);

		// The categories; the empty slot (NONE) is always in the potion row, the rest as collected.
		menu.loadFromFile = true;
		menu.potionList = new[] { FPPowerup.NONE, FPPowerup.EXTRA_STOCK, FPPowerup.STRONG_REVIVALS, FPPowerup.CHEAPER_STOCKS,
			FPPowerup.REGENERATION, FPPowerup.ATTACK_UP, FPPowerup.STRONG_SHIELDS, FPPowerup.SPEED_UP, FPPowerup.JUMP_UP };
		menu.potions = new bool[menu.potionList.Length];
		menu.potions[0] = true;
		menu.amuletList = new[] { FPPowerup.NONE, FPPowerup.EASY_GUARDING, FPPowerup.MAX_LIFE_UP, FPPowerup.MORE_PETALS,
			FPPowerup.MIRROR_LENS, FPPowerup.PAYBACK_RING, FPPowerup.GEM_BOOSTER, FPPowerup.BOTTLE_BOOSTER };
		menu.amulets = new bool[menu.amuletList.Length];
		menu.amulets[0] = true;
		menu.charmList = new[] { FPPowerup.NONE, FPPowerup.WOOD_CHARM, FPPowerup.EARTH_CHARM, FPPowerup.WATER_CHARM,
			FPPowerup.FIRE_CHARM, FPPowerup.METAL_CHARM };
		menu.charms = new bool[menu.charmList.Length];
		menu.charms[0] = true;
		menu.stoneList = new[] { FPPowerup.NONE, FPPowerup.MINUS_STOCK, FPPowerup.PRICY_STOCKS, FPPowerup.MAX_LIFE_DOWN,
			FPPowerup.DOUBLE_DAMAGE, FPPowerup.NO_REVIVALS, FPPowerup.NO_GUARDING, FPPowerup.ONE_HIT_KO, FPPowerup.ITEMS_TO_BOMBS };
		menu.stones = new bool[menu.stoneList.Length];
		menu.stones[0] = true;

		// The bottle's ten cells, bottom to top, each with its highlight; sprite 0 is the empty cell, i + 1 potion i.
		menu.bottle = Build.Done(Build.Object("Bottle", 560, -300, root));
		menu.potionSlot = new SpriteRenderer[10];
		menu.potionHighlight = new SpriteRenderer[10];
		for (int i = 0; i < 10; i++)
		{
			GameObject cell = Build.SpriteObject("Potion Slot", 0, 0, menu.bottle.transform, 16, 8);
			cell.transform.localPosition = new Vector3(0, i * 8, 0);
			menu.potionSlot[i] = cell.GetComponent<SpriteRenderer>();
			GameObject highlight = Build.SpriteObject("Potion Highlight", 0, 0, menu.bottle.transform, 16, 8);
			highlight.transform.localPosition = new Vector3(0, i * 8, -1);
			menu.potionHighlight[i] = highlight.GetComponent<SpriteRenderer>();
		}
		menu.marble = Build.SpriteObject("Marble", 0, 0, menu.bottle.transform, 8, 8);
		menu.marble.transform.localPosition = new Vector3(0, 88, 0);
		int potionSprites = FPSaveManager.activePotions.Length + 1;
		menu.spriteBottom = Build.BlankSprites(potionSprites);
		menu.spriteMiddle = Build.BlankSprites(potionSprites);
		menu.spriteTop = Build.BlankSprites(potionSprites);
		menu.activePotions = new int[FPSaveManager.activePotions.Length];
		menu.powerups = new FPPowerup[3];

		return Build.Prefab(menu);
	}

	// ---- Challenge ----

	public static FPStage Challenge()
	{
		FPStage stage = Common.Core(FPTransitionTypes.TITLECARD);
		stage.stageID = 0;
		stage.stageName = "Arena";
		stage.targetTimeInSeconds = 60;
		stage.playerList = Players.Prefabs();

		Common.Playfield(Width, Height);

		// The floor between two walls.
		Build.Solid("Floor", 0, Ground - 200, Width, Ground);
		Build.Solid("Left Wall", 0, Ground, 64, 0);
		Build.Solid("Right Wall", Width - 64, Ground, Width, 0);

		PlayerSpawnPoint spawn = Common.SpawnPoint(200, Ground + 32, "Arena Theme");
		FPHudMaster hud = Common.StageHud();

		ArenaCameraFlash flash = CrowdFlashes();
		Spawner(spawn, hud, flash);

		Effects.Templates();
		stage.pauseMenu = Hud.PauseMenu();
		return stage;
	}

	// The crowd in the stands behind the floor, with the camera flashes that grow with its excitement.
	static ArenaCameraFlash CrowdFlashes()
	{
		GameObject back = Build.SpriteObject("Crowd Back", Width / 2, -300, null, (int)Width, 120);
		GameObject front = Build.SpriteObject("Crowd Front", Width / 2, -420, null, (int)Width, 120);

		GameObject go = Build.Object("Camera Flashes", Width / 2, -360);
		ArenaCameraFlash flash = go.AddComponent<ArenaCameraFlash>();
		flash.layerReference = new[] { back, front };
		flash.offset = new[] { -300f, -420f };
		flash.height = new[] { 60f, 60f };
		flash.pfFlash = Build.Prefab(SpritePrefab("Camera Flash", 8, 8));
		flash.sfxCrowd = Build.Clip("Crowd", 10);
		Build.Done(go);
		return flash;
	}

	// The spawner's box covers the floor between the walls. Challenge 0: one round of one mantis; challenge 1:
	// a round of one, then a round of two; challenge 2: one mantis, with the rivals other than the player's
	// character on the player's side. The enemies wait in the scene, never active, under the spawner.
	static ArenaSpawner Spawner(PlayerSpawnPoint spawn, FPHudMaster hud, ArenaCameraFlash flash)
	{
		GameObject go = Build.Object("Arena Spawner", Width / 2, Ground + 120);
		ArenaSpawner spawner = go.AddComponent<ArenaSpawner>();
		spawner.arenaWidth = Width / 2 - 64;
		spawner.arenaHeight = 240;
		spawner.useGlobalChallengeID = true;

		ArenaSpawnList first = new ArenaSpawnList();
		first.challengeID = 1;
		first.rewardCrystals = challengeRewards[0];
		first.spawnAtStart = new FPBaseObject[0];
		first.roundObjectList = new[] { Round(Enemy("Mantis", 800, go.transform)) };
		first.spawnDelay = new[] { 30f };

		ArenaSpawnList second = new ArenaSpawnList();
		second.challengeID = 2;
		second.rewardCrystals = challengeRewards[1];
		second.spawnAtStart = new FPBaseObject[0];
		second.roundObjectList = new[] {
			Round(Enemy("Mantis", 700, go.transform)),
			Round(Enemy("Mantis", 560, go.transform), Enemy("Mantis", 960, go.transform))
		};
		second.spawnDelay = new[] { 30f, 30f };

		ArenaSpawnList teamUp = new ArenaSpawnList();
		teamUp.challengeID = 3;
		teamUp.rewardCrystals = challengeRewards[2];
		teamUp.spawnAllies = true;
		teamUp.spawnAtStart = new FPBaseObject[0];
		teamUp.roundObjectList = new[] { Round(Enemy("Mantis", 900, go.transform)) };
		teamUp.spawnDelay = new[] { 30f };
		spawner.challenges = new[] { first, second, teamUp };

		// "Round 1/2": paragraph 0 comes before the count.
		GameObject round = Build.Object("Hud Round", 320, -60);
		round.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(120, 24);
		Build.Text("Round Text", round.transform, "Round ");
		spawner.hudRound = Build.Prefab(round);

		spawner.stageHud = hud;
		spawner.resultsMenu = Hud.ResultsMenu();
		spawner.sfxSpawn = Build.Clip("Teleport", 0.5f);
		spawner.cameraFlashRef = flash;
		spawner.spawnPoint = spawn;

		// The rivals (Lilac, Carol, Milla, Neera) of challenges with allies. Carol and Neera fight (Fighter); Lilac
		// and Milla have no rival class in this code (the damage checks name PlayerBossLilac and PlayerBossMilla,
		// which it lacks), so theirs stay switched off.
		PlayerBossCarol carol = Fighter(Rival<PlayerBossCarol>("Rival Carol", FPCharacterID.CAROL, go.transform), 760, Clips.PlayerBossCarol());
		carol.sfxPounce = Build.Clip("Pounce", 0.3f);
		carol.sfxWallCling = Build.Clip("WallCling", 0.3f);
		carol.sfxRolling = Build.Clip("Rolling", 0.3f);
		carol.sfxJumpDiscThrow = Build.Clip("JumpDiscThrow", 0.3f);
		carol.sfxJumpDiscWarp = Build.Clip("JumpDiscWarp", 0.3f);
		carol.sfxJumpDiscBurst = Build.Clip("JumpDiscBurst", 0.3f);
		carol.walkRange = Build.Box(-640, 0, 400, 0);
		carol.pursuitRange = 48;
		Build.Done(carol.gameObject);
		PlayerBossNeera neera = Fighter(Rival<PlayerBossNeera>("Rival Neera", FPCharacterID.NEERA, go.transform), 1040,
			Players.Prefabs()[(int)FPCharacterID.NEERA].GetComponent<Animator>().runtimeAnimatorController);
		neera.sfxSlam = Build.Clip("Slam", 0.3f);
		neera.walkRange = Build.Box(-920, 0, 120, 0);
		neera.pursuitRange = 48;
		neera.jumpPoints = new FPBaseObject[0];
		Build.Done(neera.gameObject);
		spawner.bossPlayers = new PlayerBoss[] {
			Rival<PlayerBoss>("Rival Lilac", FPCharacterID.LILAC, go.transform),
			carol,
			Rival<PlayerBoss>("Rival Milla", FPCharacterID.MILLA, go.transform),
			neera
		};

		Build.Done(go);
		return spawner;
	}

	static ArenaRoundSpawnList Round(params FPBaseObject[] enemies)
	{
		ArenaRoundSpawnList round = new ArenaRoundSpawnList();
		round.objectList = enemies;
		round.bossBattle = false;
		return round;
	}

	// A mantis standing on the floor at x, pacing 100 units either side; hidden until the spawner beams it in.
	static Mantis Enemy(string name, float x, Transform parent)
	{
		GameObject go = Build.Object(name, x, Ground + 32, parent);
		Mantis mantis = Build.Sprite<Mantis>(go);
		go.GetComponent<SpriteRenderer>().sprite = Build.BlankSprite();
		mantis.activationMode = FPActivationMode.NEVER_ACTIVE;
		mantis.faction = "Enemy";
		mantis.health = 5;
		mantis.halfWidth = 16;
		mantis.halfHeight = 32;
		mantis.hbWeakpoint = Build.Box(-20, 28, 20, -32);
		mantis.hbAttack = Build.Box(-56, 16, -8, -16);
		mantis.walkRange = Build.Box(-100, 0, 100, 0);
		mantis.maxWalkSpeed = 1.5f;
		mantis.moveDirection = 1;
		mantis.sfxWalk = Build.Clip("MantisWalk", 0.2f);
		mantis.sfxKO = Build.Clip("MantisKO");
		mantis.sfxExplode = Build.Clip("MantisExplode");
		mantis.debrisSprites = Build.BlankSprites(4);
		// Its GameObject stays active, as placed; the stage keeps it hidden while it is never active.
		Build.Done(go);
		return mantis;
	}

	// A rival as placed in the scene, switched off: its object stays inactive, so it never starts (Fighter and
	// Build.Done make it one that fights).
	static T Rival<T>(string name, FPCharacterID character, Transform parent) where T : PlayerBoss
	{
		GameObject go = Build.Object(name, Width / 2, Ground + 32, parent);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>().runtimeAnimatorController = Build.Controller(name);
		T rival = go.AddComponent<T>();
		rival.characterID = character;
		rival.activationMode = FPActivationMode.NEVER_ACTIVE;
		return rival;
	}

	// A rival that fights at x: the character's clips (attack boxes through Players.ClipCurves), the player's
	// physics, hit boxes and voices, on the player's side unless the challenge makes it hostile, waking when the
	// player is anywhere in the arena. Once active it registers and hides until the spawner activates it; its
	// boss HUD waits switched off for a hostile challenge. The caller sets the subclass's fields, then Build.Done.
	static T Fighter<T>(T rival, float x, RuntimeAnimatorController clips) where T : PlayerBoss
	{
		GameObject go = rival.gameObject;
		go.transform.position = new Vector3(x, Ground + 32, 0);
		go.GetComponent<Animator>().runtimeAnimatorController = clips;
		go.AddComponent<Players.ClipCurves>();
		FPPlayer character = Players.Prefabs()[(int)rival.characterID];
		rival.faction = "Player";
		rival.direction = FPDirection.FACING_LEFT;
		rival.health = rival.healthMax = 40;
		rival.topSpeed = 6;
		rival.acceleration = 0.1f;
		rival.deceleration = 0.1f;
		rival.airAceleration = 0.2f;
		rival.skidDeceleration = 0.5f;
		rival.gravityStrength = -0.375f;
		rival.jumpStrength = 10.5f;
		rival.jumpRelease = 4.5f;
		rival.hbTouch = Build.Box(-12, 28, 12, -32);
		rival.hbHurt = Build.Box(-12, 28, 12, -32);
		rival.hbAttack = new FPHitBox();
		rival.powerups = new FPPowerup[0];
		rival.potions = new int[8];
		rival.sfxJump = character.sfxJump;
		rival.sfxHurt = character.sfxHurt;
		rival.sfxKO = character.sfxKO;
		rival.sfxCarolAttack1 = character.sfxCarolAttack1;
		rival.sfxCarolAttack2 = character.sfxCarolAttack2;
		rival.sfxCarolAttack3 = character.sfxCarolAttack3;
		rival.vaStart = character.vaStart;
		rival.vaHit = character.vaHit;
		rival.vaKO = character.vaKO;
		rival.vaClear = character.vaClear;
		rival.bossActivation = new Vector2(Width, Height);
		FPBossHud bossHud = Hud.BossHud(go, null, rival.healthMax, 4);
		bossHud.targetPlayerBoss = rival;
		bossHud.enabled = false;
		return rival;
	}

	// ---- Home run ----

	// The home run field: a long floor with gongs hanging over it; the launcher hovers by the start, under the
	// player. Three rounds: the player drops into the launcher, aims, is batted across the field (jump: out of it),
	// and scores for each gong the flight knocks down and lands; then the field resets. After the last round the
	// total and the record show, and the victory menu goes back to the arena menu.
	public const float HomeRunWidth = 6400;
	public const float HomeRunHeight = 1440;

	public static FPStage HomeRun()
	{
		FPStage stage = Common.Core(FPTransitionTypes.TITLECARD);
		stage.stageID = 0;
		stage.stageName = "Home Run";
		stage.playerList = Players.Prefabs();

		Common.Playfield(HomeRunWidth, HomeRunHeight);

		float ground = -HomeRunHeight + 120;
		Build.Solid("Floor", 0, ground - 200, HomeRunWidth, ground);
		Build.Solid("Left Wall", 0, ground, 64, 0);
		Build.Solid("Right Wall", HomeRunWidth - 64, ground, HomeRunWidth, 0);

		// The launcher hovers over the floor by the start; the player starts above it and drops into it.
		Common.SpawnPoint(400, ground + 280, "Home Run Theme");
		FPHudMaster hud = Common.StageHud();
		ArenaCameraFlash flash = CrowdFlashes();

		// The bat waits behind the launcher; the arrow (hidden until a player is caught) shows the aim.
		GameObject bat = Build.SpriteObject("Bat", 200, ground + 160, null, 200, 24);
		GameObject flyerObject = Build.Object("Baseball Flyer", 400, ground + 160);
		ZLBaseballFlyer flyer = Build.Sprite<ZLBaseballFlyer>(flyerObject);
		flyer.characterSprites = Build.BlankSprites(5);
		flyerObject.GetComponent<SpriteRenderer>().sprite = flyer.characterSprites[0];
		flyer.direction = FPDirection.FACING_RIGHT;
		flyer.halfWidth = 24;
		flyer.halfHeight = 32;
		flyer.hbTouch = Build.Box(-24, 32, 24, -32);
		flyer.hbAttack = Build.Box(-40, 40, 40, -40);
		flyer.hbAttack.enabled = false;
		flyer.targetBat = bat;
		GameObject arrow = Build.SpriteObject("Arrow", 0, 0, flyerObject.transform, 64, 8);
		arrow.transform.localPosition = new Vector3(0, 0, -1);
		arrow.SetActive(false);
		flyer.arrow = arrow;
		flyer.sfxBat = Build.Clip("Bat", 0.5f);
		flyer.sfxHitWall = Build.Clip("HitWall", 0.5f);
		Build.Done(flyerObject);

		GameObject go = Build.Object("Home Run", 320, -180);
		ArenaHomeRun homeRun = go.AddComponent<ArenaHomeRun>();
		homeRun.challengeID = 71;
		homeRun.score = new int[3];
		homeRun.baseballFlyer = flyer;
		homeRun.stageHud = hud;
		homeRun.cameraFlashRef = flash;
		homeRun.victoryMenu = Hud.VictoryMenu(true);

		// A score box per round, spread across the top of the screen.
		GameObject score = Build.Object("Hud Score", 320, -80);
		score.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(64, 24);
		Build.Text("Score Text", score.transform, "");
		homeRun.pfScore = Build.Prefab(score);
		GameObject round = Build.Object("Hud Round", 320, -40);
		round.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(120, 24);
		Build.Text("Round Text", round.transform, "Round ");
		homeRun.hudRound = Build.Prefab(round);

		// The total slides in from the right when the last round ends, beside the record.
		GameObject victory = Build.Object("Hud Total", 800, -180, go.transform);
		victory.AddComponent<MeshRenderer>();
		homeRun.hudVictory = victory.AddComponent<TextMesh>();
		GameObject record = Build.Object("Hud Record", 344, -220, go.transform);
		record.AddComponent<MeshRenderer>();
		homeRun.hudRecord = record.AddComponent<TextMesh>();
		Build.Done(record);
		homeRun.hudNewRecord = Build.SpriteObject("Hud New Record", 440, -180, go.transform, 64, 16);
		homeRun.hudNewRecord.SetActive(false);
		Build.Done(go);

		// The gongs: one hit from the flight knocks one down (a tenth of its points), landing gives the rest.
		for (int i = 0; i < 16; i++)
		{
			float x = 1200 + i * 300;
			Gong(x, ground + 48 + (i % 4) * 160, 100, homeRun);
		}

		Effects.Templates();
		stage.pauseMenu = Hud.PauseMenu();
		return stage;
	}

	static ItemGong Gong(float x, float y, int points, ArenaHomeRun homeRun)
	{
		GameObject go = Build.Object("Gong", x, y);
		ItemGong gong = Build.Sprite<ItemGong>(go);
		go.GetComponent<SpriteRenderer>().sprite = Build.BlankSprite(48, 48);
		gong.faction = "Enemy";
		gong.health = 20;
		gong.hbWeakpoint = Build.Box(-24, 24, 24, -24);
		gong.homeRunParent = homeRun;
		gong.pointsToGive = points;
		gong.sfxKO = Build.Clip("GongKO");
		gong.sfxExplode = Build.Clip("GongExplode");
		Build.Done(go);
		return gong;
	}

	// ---- pieces ----

	// A blank sprite object to be made a prefab.
	static GameObject SpritePrefab(string name, int width, int height)
	{
		GameObject go = Build.Object(name);
		go.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(width, height);
		return go;
	}
}
