using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The items (J45-J55) and the crystal rule they rest on (FPSaveManager.AddCrystal): each collected or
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
		player.position = new Vector2(300, Y);
		Game.Run(2);
		Assert.Equal(99, player.crystals);
		Assert.Equal(1, player.totalCrystals);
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
}
