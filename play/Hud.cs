using System;
using UnityEngine;

/// <summary>
/// The stage's HUD and the menus a stage opens: the stage HUD placed in the scene, and the pause, results and
/// victory menu prefabs that FPStage, the star card and the arena instantiate, with every prefab and sprite
/// their code reads. HUD coordinates run right from x 0 and down from y 0 over 640 by 360.
/// </summary>
public static class Hud
{
	static readonly int PowerupCount = Enum.GetValues(typeof(FPPowerup)).Length;
	static readonly int CharacterCount = Enum.GetValues(typeof(FPCharacterID)).Length;

	// FPHudMaster named "Stage HUD". Placed after the player spawn point, as its Start finds "Player 1".
	public static FPHudMaster StageHud()
	{
		GameObject go = Build.Object("Stage HUD");
		FPHudMaster hud = go.AddComponent<FPHudMaster>();
		hud.pfHudBase = Piece("Hud Base", 0, 0);
		hud.pfHudDigit = Digit("Hud Digit", 10, 0, 0).gameObject;

		hud.pfHudEnergyBar = Piece("Hud Energy Bar", 40, -16);
		// Frames 0-1 blink below full energy, 2-6 run once it is full.
		hud.pfHudEnergyIcon = Digit("Hud Energy Icon", 7, 24, -16).gameObject;

		hud.pfHudCrystal = Piece("Hud Crystal", 360, -31);
		hud.pfHudCrystalBar = Piece("Hud Crystal Bar", 352, -46);
		hud.pfHudCrystalIcon = Piece("Hud Crystal Icon", 335, -31);

		// Three blink frames for each character: Lilac, Carol, Milla, Neera.
		hud.pfHudLifeIcon = Digit("Hud Life Icon", 12, 290, -31).gameObject;
		// A petal holds 0 to 10 tenths of a point of health.
		hud.pfHudLifePetal = Digit("Hud Life Petal", 11, 0, 0).gameObject;
		// One frame for each shield element, 5 for none.
		hud.pfHudShield = Digit("Hud Shield", 6, 0, 0).gameObject;
		hud.pfHudBike = Digit("Hud Bike", 1, 270, -31).gameObject;

		hud.pfHudTimer = Piece("Hud Timer", 555, -31);
		hud.pfHudTimeLimit = Piece("Hud Time Limit", 114, -62);
		hud.pfHudTimeLimitDigit = Digit("Hud Time Limit Digit", 10, 0, 0).gameObject;
		hud.pfBigHand = Piece("Hud Big Hand", 485, -31);
		hud.pfLittleHand = Piece("Hud Little Hand", 485, -31);

		hud.pfHudBonusBar = Piece("Hud Bonus Bar", 336, -336);
		hud.pfHudBonusIcon = Piece("Hud Bonus Icon", 320, -336);
		// Oxygen runs from 10 down to 0.
		hud.pfHudWaterMeter = Digit("Hud Water Meter", 11, 320, -120).gameObject;

		// Shown (and eased to the middle of the view) only when the last life is lost.
		GameObject gameOver = Build.Object("Hud Game Over", -320, -180);
		gameOver.AddComponent<MeshRenderer>();
		gameOver.AddComponent<TextMesh>().text = "GAME OVER";
		Build.Prefab(gameOver);
		gameOver.SetActive(false);
		hud.pfHudGameOver = gameOver;

		hud.pfText = TextPrefab("Hud Button Label");
		// The key cap (frame 0) or the pad button (frame 1) of a prompt.
		hud.pfButton = Digit("Hud Button", 2, 0, 0);
		GameObject prompt = Build.Object("Hud Button Prompt", 0, 800);
		prompt.AddComponent<MeshRenderer>();
		prompt.AddComponent<TextMesh>();
		hud.pfButtonPrompt = Build.Prefab(prompt);

		Build.Done(go);

		// The star cards of the scene end the stage through this HUD.
		foreach (ItemStarCard card in UnityEngine.Object.FindObjectsOfType<ItemStarCard>())
		{
			if (card.stageHud == null)
				card.stageHud = hud;
		}
		foreach (ItemFakeStarCard card in UnityEngine.Object.FindObjectsOfType<ItemFakeStarCard>())
		{
			if (card.stageHud == null)
				card.stageHud = hud;
		}
		return hud;
	}

	// The FPPauseMenu prefab for FPStage.pauseMenu: seven buttons in two columns with their captions and
	// yes/no question texts, the player's stage info, portrait, items and potion bottle.
	public static GameObject PauseMenu()
	{
		GameObject go = Build.Object("Pause Menu", 320, -180);
		FPPauseMenu menu = go.AddComponent<FPPauseMenu>();
		Transform root = go.transform;

		menu.cursor = MenuCursorAt(root);

		string[] captions = { "Resume", "Settings", "Return to checkpoint", "Guide", "Restart", "Camera", "Quit" };
		// During the question buttons 0, 2 and 4 show the question, yes and no.
		string[] question = { "Are you sure?", "", "Yes", "", "No", "", "" };
		menu.pfButtons = new GameObject[captions.Length];
		menu.pfText = new MenuText[captions.Length];
		for (int i = 0; i < captions.Length; i++)
		{
			// Buttons slide in from the left, two to a row.
			GameObject button = Build.Object("Button " + captions[i], -200, -110 - (i / 2) * 44, root);
			button.AddComponent<SpriteRenderer>();
			menu.pfText[i] = Build.Text("Caption", button.transform, captions[i], question[i]);
			menu.pfText[i].transform.position = new Vector3(-176, button.transform.position.y, -1);
			menu.pfButtons[i] = Build.Done(button);
		}
		menu.xOffsetRegular = -200;
		menu.xOffsetSelected = -184;

		// Regular and selected sprites of the seven buttons, then OK (7), cancel (8) and blank (9).
		menu.menuSpritesRegular = Build.BlankSprites(10);
		menu.menuSpritesSelected = Build.BlankSprites(10);
		menu.lockSprite = Build.BlankSprite();
		// Small, medium and large.
		menu.textBoxSprites = Build.BlankSprites(3);
		menu.pfTextBox = Build.SpriteObject("Text Box", 500, -110, root);

		menu.pfPlayerInfo = Build.Text("Player Info", root);
		menu.pfPlayerInfo.transform.position = new Vector3(420, -40, 0);
		menu.pfCharacterPortrait = SceneDigit("Portrait", CharacterCount, 560, -300, root);

		// One box and one icon per powerup slot of the save.
		menu.pfItemBox = new GameObject[3];
		menu.itemIcon = new FPHudDigit[3];
		for (int i = 0; i < menu.pfItemBox.Length; i++)
		{
			menu.pfItemBox[i] = Build.SpriteObject("Item Box", 400 + i * 40, -300, root);
			menu.itemIcon[i] = Digit("Item Icon", PowerupCount, 0, 0);
		}

		// Ten slots of the potion bottle; sprite 0 is the empty slot, i + 1 potion i.
		menu.potionSlot = new SpriteRenderer[10];
		for (int i = 0; i < menu.potionSlot.Length; i++)
		{
			menu.potionSlot[i] = Build.SpriteObject("Potion Slot", 600, -330 + i * 8, root).GetComponent<SpriteRenderer>();
		}
		int potionSprites = FPSaveManager.activePotions.Length + 1;
		menu.spriteBottom = Build.BlankSprites(potionSprites);
		menu.spriteMiddle = Build.BlankSprites(potionSprites);
		menu.spriteTop = Build.BlankSprites(potionSprites);

		menu.settingsMenu = Menus.Settings();
		menu.guideMenu = Menus.Instructions();
		menu.cameraMenu = Menus.Photo();

		return Build.Prefab(go);
	}

	// The FPResultsMenu prefab the star card, the goal line and the arena instantiate: the fourteen panels
	// of objectList in the order of its PF_ constants, sliding in from the right by one view width.
	public static FPResultsMenu ResultsMenu()
	{
		GameObject go = Build.Object("Results Menu");
		FPResultsMenu menu = go.AddComponent<FPResultsMenu>();
		Transform root = go.transform;
		const float x = 640;

		menu.objectList = new GameObject[14];
		menu.objectList[FPResultsMenu.PF_HEADER] = Build.SpriteObject("Header", x + 320, -60, root);
		menu.objectList[FPResultsMenu.PF_TIMETEXT] = Label("Time Text", "TIME", x + 160, -110, root);
		menu.objectList[FPResultsMenu.PF_TIMEPANEL] = Build.SpriteObject("Time Panel", x + 360, -110, root);
		menu.objectList[FPResultsMenu.PF_NEWTIMERECORD] = Build.SpriteObject("New Time Record", x + 520, -110, root);
		menu.objectList[FPResultsMenu.PF_GEMSTEXT] = Label("Gems Text", "CRYSTALS", x + 160, -160, root);
		menu.objectList[FPResultsMenu.PF_GEMSPANEL] = Build.SpriteObject("Gems Panel", x + 360, -160, root);
		menu.objectList[FPResultsMenu.PF_LIVESPANEL] = Build.SpriteObject("Lives Panel", x + 160, -200, root);
		menu.objectList[FPResultsMenu.PF_LIVESBONUS] = Build.SpriteObject("Lives Bonus", x + 400, -200, root);
		menu.objectList[FPResultsMenu.PF_ITEMPANELA] = Build.SpriteObject("Item Panel A", x + 140, -240, root);
		menu.objectList[FPResultsMenu.PF_ITEMPANELB] = Build.SpriteObject("Item Panel B", x + 180, -240, root);
		menu.objectList[FPResultsMenu.PF_ITEMPANELC] = Build.SpriteObject("Item Panel C", x + 220, -240, root);
		menu.objectList[FPResultsMenu.PF_ITEMBONUS] = Build.SpriteObject("Item Bonus", x + 400, -240, root);
		menu.objectList[FPResultsMenu.PF_TOTALTEXT] = Label("Total Text", "TOTAL", x + 160, -280, root);
		menu.objectList[FPResultsMenu.PF_TOTALPANEL] = Build.SpriteObject("Total Panel", x + 360, -280, root);

		menu.pfHudDigit = Digit("Results Digit", 10, 0, 0).gameObject;
		menu.pfHudPowerup = Digit("Results Powerup", PowerupCount, 0, 0).gameObject;

		// Stage clear and challenge clear (the arena and the goal line set challengeMode on their copy).
		menu.headerSprite = Build.BlankSprites(2);

		menu.cursor = MenuCursorAt(root);
		menu.pfButtons = new[] { Build.SpriteObject("Button Continue", -200, -320, root) };
		menu.pfTextBox = Build.SpriteObject("Text Box", -100, -320, root);
		Label("Continue", "Continue", 0, 0, menu.pfTextBox.transform);
		menu.menuSpritesRegular = Build.BlankSprites(1);
		menu.menuSpritesSelected = Build.BlankSprites(1);
		menu.xOffsetRegular = -80;
		menu.xOffsetSelected = -64;

		return Build.Prefab(menu);
	}

	// The FPVictoryMenu prefab of the home run challenge: one button that leaves for the arena menu in
	// challenge mode, else the main menu.
	public static FPVictoryMenu VictoryMenu(bool challengeMode = false)
	{
		GameObject go = Build.Object("Victory Menu");
		FPVictoryMenu menu = go.AddComponent<FPVictoryMenu>();
		Transform root = go.transform;

		menu.challengeMode = challengeMode;
		menu.cursor = MenuCursorAt(root);
		menu.pfButtons = new[] { Build.SpriteObject("Button Continue", -200, -280, root) };
		menu.pfTextBox = Build.SpriteObject("Text Box", -100, -280, root);
		Label("Continue", "Continue", 0, 0, menu.pfTextBox.transform);
		menu.menuSpritesRegular = Build.BlankSprites(1);
		menu.menuSpritesSelected = Build.BlankSprites(1);
		menu.xOffsetRegular = -80;
		menu.xOffsetSelected = -64;

		return Build.Prefab(menu);
	}

	// An FPBossHud on a boss object being built: its health bar and petals for targetBoss.
	public static FPBossHud BossHud(GameObject boss, FPBase360Enemy targetBoss, float maxHealth, int maxPetals)
	{
		FPBossHud bossHud = boss.AddComponent<FPBossHud>();
		bossHud.pfHudBase = Piece("Boss Hud Base", 0, 0);
		// A boss petal shows 6 fills.
		bossHud.pfHudLifePetal = Digit("Boss Hud Petal", 6, 0, 0).gameObject;
		bossHud.targetBoss = targetBoss;
		bossHud.maxHealth = maxHealth;
		bossHud.maxPetals = maxPetals;
		return bossHud;
	}

	// A HUD graphic prefab: a blank sprite at (x, y).
	static GameObject Piece(string name, float x, float y)
	{
		GameObject go = Build.Object(name, x, y);
		go.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();
		return Build.Prefab(go);
	}

	// An FPHudDigit prefab with that many blank frames.
	static FPHudDigit Digit(string name, int frames, float x, float y)
	{
		GameObject go = Build.Object(name, x, y);
		FPHudDigit digit = AddDigit(go, frames);
		return Build.Prefab(digit);
	}

	// An FPHudDigit placed under parent (part of a prefab being built).
	static FPHudDigit SceneDigit(string name, int frames, float x, float y, Transform parent)
	{
		GameObject go = Build.Object(name, x, y, parent);
		FPHudDigit digit = AddDigit(go, frames);
		Build.Done(go);
		return digit;
	}

	static FPHudDigit AddDigit(GameObject go, int frames)
	{
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		FPHudDigit digit = go.AddComponent<FPHudDigit>();
		digit.digitFrames = Build.BlankSprites(frames);
		spriteRenderer.sprite = digit.digitFrames[0];
		return digit;
	}

	// A TextMesh showing text under parent.
	static GameObject Label(string name, string text, float x, float y, Transform parent)
	{
		GameObject go = Build.Object(name, x, y, parent);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>().text = text;
		return Build.Done(go);
	}

	// A MenuText prefab with its TextMesh.
	static MenuText TextPrefab(string name)
	{
		GameObject go = Build.Object(name);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>();
		MenuText text = go.AddComponent<MenuText>();
		text.paragraph = new[] { "" };
		return Build.Prefab(text);
	}

	// The menu cursor under parent, with its animator.
	static MenuCursor MenuCursorAt(Transform parent)
	{
		GameObject go = Build.Object("Cursor", 0, 0, parent);
		MenuCursor cursor = Build.Sprite<MenuCursor>(go);
		Build.Done(go);
		return cursor;
	}
}
