using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The items and the crystal rule they rest on (FPSaveManager.AddCrystal): each collected or
/// broken by the real player in play/'s running stage. Items the stage does not place are added as its
/// scene file would hold them.
/// </summary>
public class ItemTests
{
	// The player stands at the spawn point, (160, -568), on the low ground whose top is y = -600; the
	// stage's first crystal is at (300, -560), its petal at (520, -560), its item box at (640, -584) and
	// its chest at (800, -584).
	const float X = 160, Y = -568;

	// The stage of play/ once its title card has ended and the player has control.
	static FPPlayer Playing(FPCharacterID character = FPCharacterID.LILAC)
	{
		Game.Start(Scenes.Stage, character);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// An object at (x, y) with a sprite renderer and an animator, its fields set, then shown.
	static T Place<T>(float x, float y, Action<T> set) where T : Component
	{
		T item = Build.Sprite<T>(Build.Object(typeof(T).Name, x, y));
		set(item);
		Build.Done(item.gameObject);
		return item;
	}

	// The live pooled or placed objects of a class.
	static int Count(int classID)
	{
		int n = 0;
		FPBaseObject obj = null;
		while (FPStage.ForEach(classID, ref obj)) n++;
		return n;
	}

	// An item box on the ground right beside the player, as the stage's own is built.
	static ItemBox Box(FPItemBoxTypes type, bool isShield = false)
	{
		return Place<ItemBox>(X + 40, Y - 16, b =>
		{
			b.itemType = type;
			b.isShield = isShield;
			b.sfxShield = new AudioClip[5];
			for (int i = 0; i < 5; i++) b.sfxShield[i] = Build.Clip("Shield " + i);
			b.bgmPowerup = Build.Clip("Invincibility", 20);
			b.debrisSprites = Build.BlankSprite(8, 8);
		});
	}

	// A child object of a placed item, shown with it.
	static GameObject Part(Component parent, string name, float x = 0, float y = 0)
	{
		GameObject go = Build.Object(name, 0, 0, parent.transform);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();
		return Build.Done(go);
	}

	// Turns right and attacks.
	static void Attack()
	{
		Game.Run(1, KeyCode.RightArrow);
		Game.Press(KeyCode.X, 10);
	}

	[Fact]
	public void TouchingACrystalCollectsIt()
	{
		FPPlayer player = Playing();
		player.energy = 50;
		player.position = new Vector2(300, Y);
		Game.Run(2);
		Assert.Equal(99, player.crystals);
		Assert.Equal(1, player.totalCrystals);
		// Five frames' worth of energy, besides the two frames' own recovery.
		Assert.Equal(50 + 7 * player.energyRecoverRate, player.energy, 3);
		Game.Run(30);
		Assert.Equal(4, Count(ItemCrystal.classID));
	}

	// An earth shield pulls a crystal in from a distance; without it the crystal waits to be touched.
	[Theory]
	[InlineData(1, 99)]
	[InlineData(0, 100)]
	public void AnEarthShieldDrawsCrystalsIn(int shieldID, int crystals)
	{
		FPPlayer player = Playing();
		player.shieldID = shieldID;
		player.shieldHealth = 1;
		player.position = new Vector2(240, Y);
		Game.Run(30);
		Assert.Equal(crystals, player.crystals);
	}

	// The last crystal toward an extra life gives one, up to nine, and refills the count.
	[Theory]
	[InlineData(2, 3)]
	[InlineData(9, 9)]
	public void TheLastCrystalTowardAnExtraLifeGivesOne(int lives, int expected)
	{
		FPPlayer player = Playing();
		player.crystals = 1;
		player.lives = lives;
		player.position = new Vector2(300, Y);
		Game.Run(2);
		Assert.Equal(expected, player.lives);
		Assert.Equal(player.extraLifeCost, player.crystals);
		Assert.Equal(2, Count(InvincibilityStar.classID));
	}

	[Fact]
	public void EveryTwentiethCrystalUnderAFireShieldReleasesAPetal()
	{
		FPPlayer player = Playing();
		player.shieldID = 3;
		player.shieldHealth = 1;
		player.crystalsToPetalDrop = 19;
		int petals = Count(ItemPetal.classID);
		player.position = new Vector2(300, Y);
		Game.Run(2);
		Assert.Equal(petals + 1, Count(ItemPetal.classID));
		Assert.Equal(0, player.crystalsToPetalDrop);
	}

	// A petal heals half a point, or gives a crystal at full health or under one-hit KO.
	[Theory]
	[InlineData(3f, false, 3.5f, 100)]
	[InlineData(7f, false, 7f, 99)]
	[InlineData(3f, true, 3f, 99)]
	public void APetalHealsOrGivesACrystal(float health, bool oneHitKO, float healthAfter, int crystals)
	{
		FPPlayer player = Playing();
		player.health = health;
		if (oneHitKO) player.powerups = new[] { FPPowerup.ONE_HIT_KO };
		ItemPetal petal = Game.Find<ItemPetal>();
		player.position = new Vector2(520, Y);
		Game.Until(() => !petal.gameObject.activeSelf, 300);
		Assert.Equal(healthAfter, player.health);
		Assert.Equal(crystals, player.crystals);
	}

	[Fact]
	public void NoPetalsTurnsAPetalIntoACrystal()
	{
		FPPlayer player = Playing();
		player.powerups = new[] { FPPowerup.NO_PETALS };
		ItemPetal petal = Game.Find<ItemPetal>();
		Game.Run(2);
		Assert.False(petal.gameObject.activeSelf);
		player.position = new Vector2(520, Y);
		Game.Run(2);
		Assert.Equal(99, player.crystals);
	}

	[Fact]
	public void TouchingACoreCollectsIt()
	{
		FPPlayer player = Playing();
		FPStage.CreateStageObject(ItemCore.classID, X, Y);
		Game.Run(2);
		Assert.Equal(1, player.cores);
	}

	// The stage's item box of crystals, broken by an attack: the crystals fly out, land and draw
	// themselves to the player.
	[Fact]
	public void AttackingTheItemBoxReleasesItsCrystals()
	{
		FPPlayer player = Playing();
		ItemBox box = Game.Find<ItemBox>();
		player.position = new Vector2(600, Y);
		Attack();
		Assert.False(box.GetComponent<BoxCollider2D>().enabled);
		Game.Until(() => player.crystals == 93, 300);
	}

	// The powerups change what a box holds before it is broken; a shield box takes the first charm's
	// shield.
	[Theory]
	[InlineData(FPItemBoxTypes.BOX_CRYSTALS, false, FPPowerup.ITEMS_TO_BOMBS, FPItemBoxTypes.BOX_BOMB)]
	[InlineData(FPItemBoxTypes.BOX_CRYSTALRING, false, FPPowerup.ITEMS_TO_BOMBS, FPItemBoxTypes.BOX_CRYSTALRING)]
	[InlineData(FPItemBoxTypes.BOX_PETALS, false, FPPowerup.NO_PETALS, FPItemBoxTypes.BOX_CRYSTALS)]
	[InlineData(FPItemBoxTypes.BOX_CRYSTALS, false, FPPowerup.MORE_PETALS, FPItemBoxTypes.BOX_PETALS)]
	[InlineData(FPItemBoxTypes.BOX_CRATE, false, FPPowerup.MORE_PETALS, FPItemBoxTypes.BOX_CRATE_PETALS)]
	[InlineData(FPItemBoxTypes.BOX_WOODSHIELD, true, FPPowerup.FIRE_CHARM, FPItemBoxTypes.BOX_FIRESHIELD)]
	[InlineData(FPItemBoxTypes.BOX_WOODSHIELD, false, FPPowerup.FIRE_CHARM, FPItemBoxTypes.BOX_WOODSHIELD)]
	public void PowerupsConvertWhatABoxHolds(FPItemBoxTypes type, bool isShield, FPPowerup powerup, FPItemBoxTypes expected)
	{
		FPPlayer player = Playing();
		player.powerups = new[] { powerup };
		ItemBox box = Place<ItemBox>(X + 200, Y - 16, b => { b.itemType = type; b.isShield = isShield; });
		Game.Run(2);
		Assert.Equal(expected, box.itemType);
	}

	// A crystal ring box sends out a ring that turns the enemy shots it passes over into crystals.
	[Fact]
	public void ACrystalRingTurnsEnemyShotsIntoCrystals()
	{
		FPPlayer player = Playing();
		Box(FPItemBoxTypes.BOX_CRYSTALRING);
		ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, X + 40, Y + 80);
		shot.faction = "Enemy";
		Attack();
		Game.Until(() => player.crystals == 99, 60);
		Assert.False(shot.gameObject.activeSelf);
	}

	// A shield box gives its shield and two shield points half a second after it is broken.
	[Fact]
	public void BreakingAShieldBoxGivesItsShield()
	{
		FPPlayer player = Playing();
		Box(FPItemBoxTypes.BOX_EARTHSHIELD);
		Attack();
		Assert.Equal(1, Count(ShieldOrb.classID));
		Game.Until(() => player.shieldHealth == 2, 40);
		Assert.Equal(1, player.shieldID);
	}

	[Fact]
	public void BreakingAnInvincibilityBoxMakesThePlayerInvincible()
	{
		FPPlayer player = Playing();
		Box(FPItemBoxTypes.BOX_INVINCIBILITY);
		Attack();
		Assert.True(player.invincibilityTime > 1100, "invincible for " + player.invincibilityTime);
		Assert.Equal(2, Count(InvincibilityStar.classID));
	}

	// A box broken by a plain explosion has no player to give its shield or invincibility to: it opens
	// and is spent all the same, and the player gets nothing.
	[Theory]
	[InlineData(FPItemBoxTypes.BOX_EARTHSHIELD)]
	[InlineData(FPItemBoxTypes.BOX_INVINCIBILITY)]
	public void ABoxBrokenByAnExplosionIsSpentWithoutAPlayer(FPItemBoxTypes type)
	{
		FPPlayer player = Playing();
		ItemBox box = Box(type);
		Game.Run(2);
		FPStage.CreateStageObject(Explosion.classID, box.position.x, box.position.y);
		Game.Run(60);
		Assert.Equal(FPActivationMode.ALWAYS_ACTIVE, box.activationMode);
		Assert.Equal(0, player.shieldHealth);
		Assert.True(player.invincibilityTime <= 0, "invincible for " + player.invincibilityTime);
	}

	// A bomb box arms when touched and blows up a second later, leaving three crystals.
	[Fact]
	public void TouchingABombBoxSetsItOff()
	{
		FPPlayer player = Playing();
		int crystals = Count(ItemCrystal.classID);
		Place<ItemBox>(X + 30, Y - 16, b => b.itemType = FPItemBoxTypes.BOX_BOMB);
		Game.Run(30);
		Assert.Equal(0, Count(BigExplosion.classID));
		Game.Until(() => Count(BigExplosion.classID) == 1, 60);
		Assert.Equal(crystals + 3, Count(ItemCrystal.classID));
	}

	[Fact]
	public void AttackingAFloatingBoxReleasesItsPetals()
	{
		Playing();
		int petals = Count(ItemPetal.classID);
		Place<ItemFloatingBox>(X + 40, Y, b =>
		{
			b.itemType = FPItemFloatingBoxTypes.BOX_PETALS;
			b.debrisSprites = Build.BlankSprite(8, 8);
		});
		Attack();
		Assert.Equal(petals + 7, Count(ItemPetal.classID));
	}

	// The stage's chest holds a powerup: up beside it opens it, the player holds the item up, its
	// name shows and the powerup is collected for good.
	[Fact]
	public void UpBesideTheChestOpensItAndGivesItsPowerup()
	{
		FPPlayer player = Playing();
		player.position = new Vector2(760, Y);
		Game.Run(10, KeyCode.UpArrow);
		Assert.Equal(nameof(player.State_ItemGet), player.state.Method.Name);
		Game.Run(90);
		Assert.True(player.collectedPowerups[(int)FPPowerup.EXTRA_STOCK]);
		Assert.True(FPStage.currentStage.collectedItems[0]);
		Assert.Equal(FPSaveManager.GetItemName(FPPowerup.EXTRA_STOCK), Game.Find<ItemLabel>().itemName);
	}

	[Fact]
	public void AChestOfCrystalsScattersFifty()
	{
		FPPlayer player = Playing();
		Place<ItemChest>(X + 60, Y - 16, c => c.contents = FPItemChestContent.CRYSTALS);
		Game.Run(10, KeyCode.UpArrow);
		Game.Until(() => player.crystals == 50, 400);
	}

	// Fuel gives Carol her bike, anyone else a few seconds of invincibility.
	[Theory]
	[InlineData(FPCharacterID.CAROL, FPCharacterID.BIKECAROL, 0f)]
	[InlineData(FPCharacterID.LILAC, FPCharacterID.LILAC, 240f)]
	public void FuelGivesCarolABikeOrOthersInvincibility(FPCharacterID character, FPCharacterID after, float invincibility)
	{
		FPPlayer player = Playing(character);
		Place<ItemFuel>(X, Y, f => f.sfxCollect = Build.Clip("Fuel"));
		Game.Run(3);
		Assert.Equal(after, player.characterID);
		Assert.True(player.invincibilityTime >= invincibility - 3, "invincible for " + player.invincibilityTime);
	}

	// A blow on the striker's gong sends its meter up; reaching the gong's health opens the case, which
	// gives out crystals in bursts of five. A weak blow (against a tougher gong) leaves it shut.
	[Theory]
	[InlineData(2f, true)]
	[InlineData(20f, false)]
	public void HittingTheStrikersGongHardEnoughOpensIt(float gongHealth, bool opens)
	{
		Playing();
		int crystals = Count(ItemCrystal.classID);
		ItemCrystalStriker striker = Place<ItemCrystalStriker>(X + 60, Y, s =>
		{
			GameObject gong = Build.Object("Gong", X + 60, Y, s.transform);
			gong.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();
			s.gong = gong.AddComponent<BossWeakpoint>();
			s.gong.faction = "Enemy";
			s.gong.health = gongHealth;
			s.gong.hbWeakpoint = Build.Box(-16, 16, 16, -16);
			Build.Done(gong);
			s.meter = Part(s, "Meter", 0, 32);
			s.arrow = Part(s, "Arrow", 0, 32);
			s.leftCase = Part(s, "Left Case", 0, 248);
			s.rightCase = Part(s, "Right Case", 0, 248);
			s.debrisSprites = Build.BlankSprite(8, 8);
		});
		Attack();
		Game.Run(20);
		Assert.Equal(opens, striker.leftCase.transform.localPosition.x < 0);
		if (opens) Game.Until(() => Count(ItemCrystal.classID) >= crystals + 5, 60);
		else Assert.Equal(crystals, Count(ItemCrystal.classID));
	}

	// The large bell never breaks; its first hit lets its crystals and petals fall.
	[Fact]
	public void HittingTheLargeBellReleasesWhatItHolds()
	{
		Playing();
		int crystals = Count(ItemCrystal.classID), petals = Count(ItemPetal.classID);
		LargeBell bell = Place<LargeBell>(X + 40, Y + 120, b =>
		{
			b.faction = "Enemy";
			b.hbWeakpoint = Build.Box(-24, -96, 24, -144);
			b.containsCrystals = true;
			b.containsPetals = true;
			b.sfxHit = Build.Clip("Bell");
		});
		Attack();
		Assert.Equal(crystals + 3, Count(ItemCrystal.classID));
		Assert.Equal(petals + 3, Count(ItemPetal.classID));
		Assert.True(bell.gameObject.activeSelf);
	}

	// A boss beaten where the star card type is registered (play/'s stage places one) drops the card
	// once its death throes end: the monster cube, whose weak point the player strikes.
	[Fact]
	public void ABeatenBossDropsTheStarCard()
	{
		Playing();
		int cards = Count(ItemStarCard.classID);
		Place<MonsterCube>(X + 80, Y, c =>
		{
			c.GetComponent<Animator>().runtimeAnimatorController = Clips.MonsterCube();
			c.faction = "Enemy";
			c.health = 3;
			c.skipIntro = true;
			c.halfWidth = 24;
			c.halfHeight = 32;
			c.hbBlock = Build.Box(-24, 32, 24, -32);
			c.laser = Part(c, "Laser");
			GameObject weakpoint = Build.Object("Weak Point", X + 50, Y, c.transform);
			c.childWeakpoint = weakpoint.AddComponent<BossWeakpoint>();
			c.childWeakpoint.faction = "Enemy";
			c.childWeakpoint.hbWeakpoint = Build.Box(-16, 16, 16, -16);
			Build.Done(weakpoint);
			c.deathExplosion = Build.Prefab(Build.Object("Boss Explosion"));
			c.parts = new Renderer[0];
			for (int i = 0; i < 3; i++) c.sfxExplode[i] = Build.Clip("Explode " + i);
		});
		Game.Run(2);
		Attack();
		Game.Until(() => Count(ItemStarCard.classID) == cards + 1, 400);
	}
}
