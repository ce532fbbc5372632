using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Damage, knockouts and lives: hits as a hazard deals them (healthDamage, knockback, damage type)
/// to the real player in play/'s running stage, the KO and its revive, regeneration and the lives bonus.
/// </summary>
public class DamageTests : IDisposable
{
	public void Dispose()
	{
		FPSaveManager.powerups = new FPPowerup[3];
	}

	static FPPlayer Playing(FPPowerup powerup = FPPowerup.NONE)
	{
		FPSaveManager.powerups = new[] { powerup, FPPowerup.NONE, FPPowerup.NONE };
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// What a hazard sets on the player it touches, from the right.
	static void Hit(FPPlayer player, float damage, int damageType = -1)
	{
		player.healthDamage = damage;
		player.hurtKnockbackX = -3;
		player.hurtKnockbackY = 2;
		player.damageType = damageType;
	}

	static void InState(string state, FPPlayer player)
	{
		Assert.Equal(state, player.state.Method.Name);
	}

	static int Count(int classID)
	{
		int n = 0;
		FPBaseObject obj = null;
		while (FPStage.ForEach(classID, ref obj)) n++;
		return n;
	}

	static FPPlayer KnockedOut(FPPowerup powerup, int lives)
	{
		FPPlayer player = Playing(powerup);
		player.lives = lives;
		player.health = 0;
		Hit(player, 1);
		Game.Run(1);
		InState("State_KO", player);
		return player;
	}

	// ---- Hits ----

	// A hit costs its damage (twice with double damage) and stuns for 20 ticks; only a hit taken with
	// no health left knocks out.
	[Theory]
	[InlineData(FPPowerup.NONE, 7f, 2f, 5f, "State_Hurt")]
	[InlineData(FPPowerup.DOUBLE_DAMAGE, 7f, 2f, 3f, "State_Hurt")]
	[InlineData(FPPowerup.NONE, 1f, 2f, 0f, "State_Hurt")]
	[InlineData(FPPowerup.NONE, 0f, 1f, 0f, "State_KO")]
	public void HitCostsHealthAndStunsOrKnocksOutWithNoHealthLeft(FPPowerup powerup, float health, float damage, float after, string state)
	{
		FPPlayer player = Playing(powerup);
		player.health = health;
		Hit(player, damage);
		Game.Run(1);
		Assert.Equal(after, player.health);
		InState(state, player);
		if (state != "State_Hurt") return;
		Assert.True(player.invincibilityTime > 55, "invincible for " + player.invincibilityTime);
		Game.Run(25);
		Assert.NotEqual("State_Hurt", player.state.Method.Name);
	}

	// A guard (Space) blocks, with a flash, for its first 25 ticks; later, or with NO_GUARDING, the hit hurts.
	[Theory]
	[InlineData(FPPowerup.NONE, 5, 7f, "State_Guard")]
	[InlineData(FPPowerup.NONE, 30, 5f, "State_Hurt")]
	[InlineData(FPPowerup.NO_GUARDING, 5, 5f, "State_Hurt")]
	public void GuardBlocksHitsOnlyAtItsStart(FPPowerup powerup, int frames, float health, string state)
	{
		FPPlayer player = Playing(powerup);
		Game.Run(1, KeyCode.Space);
		InState("State_Guard", player);
		Game.Run(frames - 1);
		int flashes = Count(GuardFlash.classID);
		Hit(player, 2);
		Game.Run(1);
		Assert.Equal(health, player.health);
		InState(state, player);
		if (state == "State_Guard") Assert.Equal(flashes + 1, Count(GuardFlash.classID));
	}

	// Invincibility ignores a hit; easy guarding turns it into a guard.
	[Theory]
	[InlineData(FPPowerup.NONE, 30f, "State_Ground")]
	[InlineData(FPPowerup.EASY_GUARDING, 0f, "State_Guard")]
	public void InvincibilityOrEasyGuardingTurnsAHitAway(FPPowerup powerup, float invincibility, string state)
	{
		FPPlayer player = Playing(powerup);
		player.invincibilityTime = invincibility;
		Hit(player, 2);
		Game.Run(1);
		Assert.Equal(7f, player.health);
		InState(state, player);
	}

	// A shield takes the hit for one shield point, or none when the hit is of its own element.
	[Theory]
	[InlineData(2, 0, 1)]
	[InlineData(1, 0, 0)]
	[InlineData(2, 1, 2)]
	public void ShieldTakesTheHitInsteadOfHealth(int shieldHealth, int damageType, int after)
	{
		FPPlayer player = Playing();
		player.shieldID = 1;
		player.shieldHealth = shieldHealth;
		Hit(player, 2, damageType);
		Game.Run(1);
		Assert.Equal(7f, player.health);
		Assert.Equal(after, player.shieldHealth);
		Assert.NotEqual("State_Hurt", player.state.Method.Name);
		Assert.True(player.invincibilityTime > 25, "invincible for " + player.invincibilityTime);
	}

	// ---- Knockout and revive ----

	// The KO falls at quarter speed; then eight presses revive for a life, with health from the revival
	// potion or item.
	[Theory]
	[InlineData(FPPowerup.NONE, 0, 0f)]
	[InlineData(FPPowerup.STRONG_REVIVALS, 0, 4f)]
	[InlineData(FPPowerup.NONE, 4, 2f)]
	public void KnockedOutPlayerRevivesAfterEightPresses(FPPowerup powerup, int potions, float health)
	{
		FPPlayer player = KnockedOut(powerup, 3);
		player.potions = new int[8];
		player.potions[1] = potions;
		Game.Run(2);
		Assert.Equal(0.25f, FPStage.deltaTime);
		Game.Until(() => player.buttonPromptAction == "Revive", 200);
		Game.Run(1);
		Assert.Equal("Revive", Game.Find<FPHudMaster>().buttonPrompt.GetComponentInChildren<TextMesh>().text);
		for (int i = 0; i < 7; i++) Game.Press(KeyCode.Z);
		InState("State_KO", player);
		Game.Press(KeyCode.Z);
		InState("State_KO_Recover", player);
		Assert.Equal(2, player.lives);
		Assert.Equal(health, player.health);
		Assert.True(player.invincibilityTime > 230, "invincible for " + player.invincibilityTime);
		Game.Until(() => player.state == player.State_Ground, 120);
	}

	[Fact]
	public void WithNoRevivalsThereIsNoPromptAndPressesDoNothing()
	{
		FPPlayer player = KnockedOut(FPPowerup.NO_REVIVALS, 3);
		Game.Run(100);
		for (int i = 0; i < 8; i++) Game.Press(KeyCode.Z);
		Assert.Equal("", player.buttonPromptAction);
		InState("State_KO", player);
		Assert.Equal(3, player.lives);
	}

	[Fact]
	public void KnockoutOnTheLastLifeStopsTheClockFadesTheMusicAndShowsGameOver()
	{
		FPPlayer player = KnockedOut(FPPowerup.NONE, 0);
		Assert.False(FPStage.timeEnabled);
		Game.Until(() => GameObject.Find("Hud Game Over(Clone)") != null, 300);
		Assert.Equal("", player.buttonPromptAction);
		AudioSource music = Game.Find<FPAudio>().GetComponentsInChildren<AudioSource>()[0];
		Assert.True(music.volume < FPSaveManager.volumeMusic);
	}

	[Fact]
	public void FallingBelowTheStageKnocksOutWithoutARevive()
	{
		FPPlayer player = Playing();
		player.position = new Vector2(160, -900);
		Game.Run(1);
		InState("State_KO", player);
		Game.Run(100);
		Assert.Equal("", player.buttonPromptAction);
	}

	// Out of view below the stage the KO plays out, and the stage starts again with a life less.
	[Fact]
	public void FallingKnockoutRestartsTheStageWithALifeLess()
	{
		FPPlayer player = Playing();
		int lives = player.lives;
		player.position = new Vector2(160, -900);
		Game.Until(() => Game.Player != null && Game.Player != player, 600);
		Assert.Equal(lives - 1, Game.Player.lives);
	}

	// ---- Regeneration ----

	// On every tenth second the regeneration item heals half a point and each regeneration potion a
	// quarter, with two hearts; then not again that second.
	[Theory]
	[InlineData(FPPowerup.NONE, 0, 0f)]
	[InlineData(FPPowerup.REGENERATION, 0, 0.5f)]
	[InlineData(FPPowerup.NONE, 2, 0.5f)]
	[InlineData(FPPowerup.REGENERATION, 4, 1.5f)]
	public void RegenerationHealsOnEveryTenthSecond(FPPowerup powerup, int potions, float heal)
	{
		FPPlayer player = Playing();
		player.powerups = new[] { powerup };
		player.potions = new int[8];
		player.potions[3] = potions;
		player.health = 3;
		FPStage.timeEnabled = false;
		FPStage.currentStage.seconds = 10;
		int hearts = Count(Heart.classID);
		Game.Run(1);
		Assert.Equal(3 + heal, player.health);
		Assert.Equal(hearts + (heal > 0 ? 2 : 0), Count(Heart.classID));
		Game.Run(60);
		Assert.Equal(3 + heal, player.health);
	}

	// ---- Lives ----

	// The results pay 50 crystals for each life past the one the stock items start from.
	[Theory]
	[InlineData(FPPowerup.NONE, 3, "100")]
	[InlineData(FPPowerup.NONE, 0, "000")]
	[InlineData(FPPowerup.EXTRA_STOCK, 3, "050")]
	[InlineData(FPPowerup.MINUS_STOCK, 3, "150")]
	[InlineData(FPPowerup.STOCK_DRAIN, 0, "050")]
	public void SpareLivesEarnFiftyCrystalsEachAtTheResults(FPPowerup powerup, int lives, string bonus)
	{
		FPPlayer player = Playing(powerup);
		player.lives = lives;
		player.position = new Vector2(2990, -408);
		Game.Until(() => Game.Find<FPResultsMenu>() != null, 3);
		Game.Run(1);
		// The lives bonus digits come after the results menu's three core and four crystal digits.
		FPHudDigit[] digits = Game.Find<FPResultsMenu>().GetComponentsInChildren<FPHudDigit>();
		Assert.Equal(bonus, string.Concat(digits.Skip(7).Take(3).Select(d => d.digitValue)));
	}
}
