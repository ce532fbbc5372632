using UnityEngine;

/// <summary>
/// The stage scene (Scenes.Stage), as its scene file would hold it. Stage coordinates run from y = 0 at the
/// top down to -720; the playfield is 3264 wide. From left to right: the spawn point on flat ground, a row of
/// crystals and a petal, an item box, a chest, a spring under a one-way platform, a slope up to higher
/// ground, an enemy, the checkpoint, the star card and a wall.
/// </summary>
public static class StageScene
{
	public const float Width = 3264;
	public const float Height = 720;
	// Top of the low ground (left of the slope) and of the high ground (right of it).
	public const float LowGround = -600;
	public const float HighGround = -440;

	public static FPStage Build()
	{
		FPStage stage = Common.Core(FPTransitionTypes.TITLECARD);
		stage.stageID = 1;
		stage.stageName = "Crystal Way";
		stage.targetTimeInSeconds = 120;
		stage.playerList = Players.Prefabs();

		// Falling below the playfield is a KO.
		Common.Playfield(Width, Height).enableFallingKO = true;

		Terrain();
		Items(stage);

		// The enemy: a mantis pacing 100 units either side of where it stands.
		Mantis mantis = Sprite<Mantis>("Mantis", 2150, HighGround + 32);
		mantis.faction = "Enemy";
		mantis.health = 5;
		mantis.halfWidth = 16;
		mantis.halfHeight = 32;
		mantis.hbWeakpoint = global::Build.Box(-20, 28, 20, -32);
		// The art faces left (scale.x 1 when facing left), so the punch reaches out to the left.
		mantis.hbAttack = global::Build.Box(-56, 16, -8, -16);
		mantis.walkRange = global::Build.Box(-100, 0, 100, 0);
		mantis.maxWalkSpeed = 1.5f;
		mantis.moveDirection = 1;
		mantis.sfxWalk = global::Build.Clip("MantisWalk", 0.2f);
		mantis.sfxKO = global::Build.Clip("MantisKO");
		mantis.sfxExplode = global::Build.Clip("MantisExplode");
		mantis.debrisSprites = global::Build.BlankSprites(4);
		global::Build.Done(mantis.gameObject);

		// The checkpoint, passed going right.
		GameObject go = global::Build.Object("Checkpoint", 2400, HighGround + 32);
		go.AddComponent<SpriteRenderer>().sprite = global::Build.BlankSprite(16, 64);
		FPCheckpoint checkpoint = go.AddComponent<FPCheckpoint>();
		checkpoint.checkpointType = FPCheckpointType.RIGHT;
		checkpoint.hbTouch = global::Build.Box(-8, 96, 8, -64);
		checkpoint.sfxCheckpoint = global::Build.Clip("Checkpoint");
		global::Build.Done(go);

		// The player, as the main menu's character choice (FPSaveManager.character) says.
		// The HUD gives the star card its stageHud; the pool templates come after it.
		Common.SpawnPoint(160, LowGround + 32, "Stage Theme");
		Common.StageHud();
		Effects.Templates();
		stage.pauseMenu = Hud.PauseMenu();
		return stage;
	}

	static void Terrain()
	{
		// Low ground, then a slope rising 160 over 400, then high ground up to the wall.
		global::Build.Solid("Ground A", 0, LowGround - 200, 1400, LowGround);
		GameObject go = global::Build.Object("Slope", 1400, LowGround);
		go.tag = "Terrain Solid";
		go.AddComponent<PolygonCollider2D>().points = new[] {
			new Vector2(0, -200), new Vector2(400, -200), new Vector2(400, HighGround - LowGround), new Vector2(0, 0) };
		global::Build.Done(go);
		global::Build.Solid("Ground B", 1800, LowGround - 200, Width, HighGround);
		global::Build.Solid("Wall", Width - 64, HighGround, Width, -40);

		// A one-way platform from above the spring to above the slope: sprung through from below, landed on
		// from above.
		go = global::Build.Object("Platform", 1320, -432);
		go.tag = "Terrain Platform";
		go.AddComponent<BoxCollider2D>().size = new Vector2(560, 16);
		global::Build.Done(go);
	}

	static void Items(FPStage stage)
	{
		AudioClip sfxCrystalGet = global::Build.Clip("CrystalGet", 0.3f);
		for (int i = 0; i < 5; i++)
		{
			ItemCrystal crystal = Sprite<ItemCrystal>("Crystal", 300 + i * 40, LowGround + 40);
			crystal.magnetRange = new Vector2(100, 80);
			crystal.sfxCrystalGet = sfxCrystalGet;
			global::Build.Done(crystal.gameObject);
		}

		// A petal gives health, or a crystal when health is full (its pfCrystal).
		ItemCrystal pfCrystal = Sprite<ItemCrystal>("Petal Crystal", 0, 0);
		pfCrystal.magnetRange = new Vector2(100, 80);
		pfCrystal.sfxCrystalGet = sfxCrystalGet;
		global::Build.Prefab(pfCrystal);
		ItemPetal petal = Sprite<ItemPetal>("Petal", 520, LowGround + 40);
		petal.petalFrames = global::Build.BlankSprites(4);
		petal.pfCrystal = pfCrystal;
		petal.magnetRange = new Vector2(100, 80);
		petal.sfxPetalGet1 = global::Build.Clip("PetalGet1", 0.3f);
		petal.sfxPetalGet2 = global::Build.Clip("PetalGet2", 0.3f);
		global::Build.Done(petal.gameObject);

		// An item box of crystals, standing on the ground and blocking the way until it is broken.
		ItemBox box = Sprite<ItemBox>("Item Box", 640, LowGround + 16);
		box.gameObject.tag = "Terrain Solid";
		box.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(32, 32);
		box.GetComponent<Animator>().runtimeAnimatorController.defaultState = "Box_Start";
		box.itemType = FPItemBoxTypes.BOX_CRYSTALS;
		box.sfxItemBoxGet = global::Build.Clip("ItemBoxGet");
		box.sfxGlass = global::Build.Clip("Glass");
		box.sfxShield = new AudioClip[5];
		for (int i = 0; i < 5; i++) box.sfxShield[i] = global::Build.Clip("Shield " + i);
		box.sfxBombActivate = global::Build.Clip("BombActivate");
		box.sfxExplode = global::Build.Clip("BoxExplode");
		box.sfxExplodeChain = new[] { global::Build.Clip("ExplodeChain1"), global::Build.Clip("ExplodeChain2") };
		box.bgmPowerup = global::Build.Clip("Invincibility", 20);
		box.debrisSprites = global::Build.BlankSprite(8, 8);
		global::Build.Done(box.gameObject);

		// A chest holding an item, opened with up while standing beside it; it shows the item's name.
		GameObject text = global::Build.Object("Item Label Text");
		text.AddComponent<MeshRenderer>();
		text.AddComponent<TextMesh>();
		global::Build.Prefab(text);
		GameObject go = global::Build.Object("Item Label");
		ItemLabel label = go.AddComponent<ItemLabel>();
		label.itemText = text;
		label.letterSpawnTime = 6;
		global::Build.Prefab(go);
		go = global::Build.Object("Chest Item");
		go.AddComponent<SpriteRenderer>();
		FPChildSprite item = go.AddComponent<FPChildSprite>();
		global::Build.Prefab(go);

		ItemChest chest = Sprite<ItemChest>("Chest", 800, LowGround + 16);
		chest.gameObject.tag = "Terrain Solid";
		chest.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(48, 32);
		chest.chestType = FPItemChestTypes.CHEST_COMMON;
		chest.contents = FPItemChestContent.POWERUP;
		chest.powerupType = FPPowerup.EXTRA_STOCK;
		chest.item = item;
		chest.itemSprite = global::Build.BlankSprite();
		chest.label = label;
		chest.labelMessage = FPSaveManager.GetItemName(chest.powerupType);
		chest.sfxOpen = global::Build.Clip("ChestOpen");
		chest.debrisSprites = global::Build.BlankSprite(8, 8);
		global::Build.Done(chest.gameObject);
		// The chest's collection is kept for a checkpoint restart.
		stage.itemList = new FPBaseObject[] { chest };

		// A spring, low enough to walk onto, under the one-way platform.
		Spring spring = Sprite<Spring>("Spring", 1000, LowGround + 6);
		spring.gameObject.tag = "Terrain Solid";
		spring.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(32, 12);
		spring.springStrength = 14;
		spring.sfxLauncher = global::Build.Clip("Spring");
		spring.springFrames = global::Build.BlankSprites(6);
		global::Build.Done(spring.gameObject);

		// The star card at the end clears the stage into the results menu.
		ItemStarCard card = Sprite<ItemStarCard>("Star Card", 3000, HighGround + 40);
		card.resultsMenu = Hud.ResultsMenu();
		card.sfxCardGet = global::Build.Clip("CardGet");
		global::Build.Done(card.gameObject);
	}

	// An inactive object with a sprite renderer, an animator and the class (see Build.Sprite).
	static T Sprite<T>(string name, float x, float y) where T : Component
	{
		T obj = global::Build.Sprite<T>(global::Build.Object(name, x, y));
		obj.GetComponent<SpriteRenderer>().sprite = global::Build.BlankSprite();
		return obj;
	}

}
