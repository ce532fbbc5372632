using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A rival boss (PlayerBossNeera on PlayerBoss) placed in the stage beside the player: it wakes, is hurt,
/// frozen and knocked out by the player's attacks.
/// </summary>
public class BossTests
{
	// Neera as a boss, placed on the low ground at x the way a scene would hold her: the player's physics, hit
	// boxes and sounds, and the box a player must enter to wake her.
	static PlayerBossNeera Boss(float x, float health = 100)
	{
		GameObject go = Build.Object("Boss Neera", x, StageScene.LowGround + 32);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>().runtimeAnimatorController = Build.Controller("Boss Neera");
		PlayerBossNeera boss = go.AddComponent<PlayerBossNeera>();
		boss.characterID = FPCharacterID.NEERA;
		boss.faction = "Enemy";
		boss.health = boss.healthMax = health;
		boss.topSpeed = 6;
		boss.acceleration = 0.1f;
		boss.deceleration = 0.1f;
		boss.airAceleration = 0.2f;
		boss.skidDeceleration = 0.5f;
		boss.gravityStrength = -0.375f;
		boss.jumpStrength = 10.5f;
		boss.hbTouch = Build.Box(-12, 28, 12, -32);
		boss.hbHurt = Build.Box(-12, 28, 12, -32);
		boss.hbAttack = new FPHitBox();
		boss.powerups = new FPPowerup[0];
		boss.potions = new int[8];
		boss.sfxJump = Build.Clip("Jump");
		boss.sfxKO = Build.Clip("KO");
		boss.sfxSlam = Build.Clip("Slam");
		boss.vaStart = new[] { Build.Clip("Start") };
		boss.vaHit = new[] { Build.Clip("Hit") };
		boss.vaKO = Build.Clip("Voice KO");
		boss.bossActivation = new Vector2(160, 100);
		boss.pursuitRange = 48;
		boss.jumpPoints = new FPBaseObject[0];
		Build.Done(go);
		return boss;
	}

	// The stage is running and the boss, awake, has come within reach in front of the player.
	static PlayerBossNeera AwakeBossInReach(float health = 100)
	{
		PlayerBossNeera boss = Boss(300, health);
		Game.Until(() => FPStage.timeEnabled);
		Game.Until(() => boss.position.x - Game.Player.position.x < 40, 120);
		return boss;
	}

	[Fact]
	public void BossWithThePlayerInItsBoxWakesOnlyOnceTheStageTimeRuns()
	{
		Game.Start(Scenes.Stage);
		PlayerBossNeera boss = Boss(300);
		Game.Run(30);
		Assert.False(FPStage.timeEnabled);
		Assert.False(boss.bossActivated);

		Game.Until(() => FPStage.timeEnabled);
		Game.Run(1);
		Assert.True(boss.bossActivated);
		Assert.Equal("State_Running", boss.state.Method.Name);
	}

	[Fact]
	public void BossSleepsUntilThePlayerWalksIntoItsBox()
	{
		Game.Start(Scenes.Stage);
		PlayerBossNeera boss = Boss(560);
		Game.Until(() => FPStage.timeEnabled);
		Game.Run(30);
		Assert.False(boss.bossActivated);

		Game.Until(() => boss.bossActivated, 120, KeyCode.RightArrow);
		Assert.True(Game.Player.position.x > boss.position.x - boss.bossActivation.x);
	}

	[Fact]
	public void PlayerAttackHurtsTheBossAndFlashesIt()
	{
		Game.Start(Scenes.Stage);
		PlayerBossNeera boss = AwakeBossInReach();
		Game.Press(KeyCode.X, 0);
		Game.Until(() => boss.health < 100, 20);
		Assert.True(boss.flashTime > 0);
		Assert.Same(FPResources.material[FPResources.MATERIAL_PLAYERHIT], boss.GetComponent<Renderer>().material);
	}

	[Fact]
	public void FreezeShotFreezesTheBossInAnIceBlock()
	{
		Game.Start(Scenes.Stage, FPCharacterID.NEERA);
		PlayerBossNeera boss = Boss(300);
		Game.Until(() => FPStage.timeEnabled);
		Game.Press(KeyCode.C, 0);
		Game.Until(() => boss.frozen, 60);
		Assert.True(boss.state == boss.State_Frozen);
		Assert.Equal(100, boss.health);
		Assert.NotNull(boss.iceBlock);
		Assert.Equal(0, boss.animator.speed);
	}

	// Her boss HUD (on her, targeting her) slides in as she wakes, and its petals follow her health as the
	// player hurts her.
	[Fact]
	public void BossHudSlidesInAsTheBossWakesAndFollowsItsHealth()
	{
		Game.Start(Scenes.Stage);
		PlayerBossNeera boss = Boss(300);
		FPBossHud hud = Hud.BossHud(boss.gameObject, null, 100, 4);
		hud.targetPlayerBoss = boss;
		Game.Until(() => FPStage.timeEnabled);
		Game.Until(() => hud.state == FPBossHud.STATE_NORMAL, 60);
		Assert.Equal(320, hud.pfHudBase.transform.position.x);
		Game.Until(() => boss.position.x - Game.Player.position.x < 40, 120);
		Game.Press(KeyCode.X, 0);
		Game.Until(() => boss.health < 100, 20);
		Game.Run(30);
		// 97 of 100 left: the last of four petals (25 each, 5 a fill) shows 4.
		Assert.Equal(97, boss.health);
		FPHudDigit[] petals = Object.FindObjectsOfType<FPHudDigit>().Where(d => d.name == "Boss Hud Petal(Clone)").ToArray();
		Assert.Equal(new[] { 5, 5, 5, 4 }, petals.Select(p => p.digitValue));
	}

	// A jump disc thrown by the boss hangs, then flies back to the boss and bursts there.
	[Fact]
	public void JumpDiscThrownByTheBossFliesBackToIt()
	{
		Game.Start(Scenes.Stage);
		PlayerBossNeera boss = Boss(560);
		Game.Until(() => FPStage.timeEnabled);
		CarolJumpDisc disc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, boss.position.x - 100, boss.position.y + 64);
		disc.parentBoss = boss;
		disc.faction = boss.faction;
		Game.Until(() => disc.state == disc.State_Return, 90);
		Game.Until(() => !disc.gameObject.activeSelf, 60);
		Assert.True(Vector2.Distance(disc.position, boss.position) < 24);
	}

	[Fact]
	public void BossIsKnockedOutWhenAHitTakesItsHealthToZero()
	{
		Game.Start(Scenes.Stage);
		PlayerBossNeera boss = AwakeBossInReach(2);
		Game.Press(KeyCode.X, 0);
		Game.Until(() => boss.state == boss.State_KO, 20);
		Assert.Equal(0, boss.health);
	}
}
