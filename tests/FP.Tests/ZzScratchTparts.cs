using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchTparts
{
	readonly ITestOutputHelper o;
	public ZzScratchTparts(ITestOutputHelper o) { this.o = o; }

	static FPHitBox Box(float left, float top, float right, float bottom)
	{
		FPHitBox box = new FPHitBox();
		box.left = left; box.top = top; box.right = right; box.bottom = bottom; box.enabled = true;
		return box;
	}

	static PlayerBossNeera Boss(float x)
	{
		GameObject go = Build.Object("Boss Neera", x, StageScene.LowGround + 32);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>().runtimeAnimatorController = Build.Controller("Boss Neera");
		PlayerBossNeera boss = go.AddComponent<PlayerBossNeera>();
		boss.characterID = FPCharacterID.NEERA;
		boss.faction = "Enemy";
		boss.health = boss.healthMax = 100;
		boss.topSpeed = 6; boss.acceleration = 0.1f; boss.deceleration = 0.1f; boss.airAceleration = 0.2f;
		boss.skidDeceleration = 0.5f; boss.gravityStrength = -0.375f; boss.jumpStrength = 10.5f;
		boss.hbTouch = Box(-12, 28, 12, -32);
		boss.hbHurt = Box(-12, 28, 12, -32);
		boss.hbAttack = new FPHitBox();
		boss.powerups = new FPPowerup[0];
		boss.potions = new int[8];
		boss.sfxJump = Build.Clip("Jump"); boss.sfxKO = Build.Clip("KO"); boss.sfxSlam = Build.Clip("Slam");
		boss.vaStart = new[] { Build.Clip("Start") }; boss.vaKO = Build.Clip("VaKO");
		boss.vaHit = new[] { Build.Clip("Hit") };
		boss.bossActivation = new Vector2(160, 100);
		boss.pursuitRange = 48;
		boss.jumpPoints = new FPBaseObject[0];
		Build.Done(go);
		return boss;
	}

	[Fact]
	public void BossWake()
	{
		Game.Start(Scenes.Stage);
		PlayerBossNeera boss = Boss(300);
		Game.Run(30);
		o.WriteLine("boss " + boss.gameObject.activeSelf + " " + boss.state?.Method.Name + " act " + boss.bossActivated + " time " + FPStage.timeEnabled);
		Game.Until(() => FPStage.timeEnabled);
		Game.Run(1);
		o.WriteLine("boss " + boss.gameObject.activeSelf + " " + boss.state?.Method.Name + " act " + boss.bossActivated + " time " + FPStage.timeEnabled + " p " + Game.Player.position + " b " + boss.position);
		for (int i = 0; i < 60; i++) { Game.Run(1, i %10 < 3 ? KeyCode.X : KeyCode.None); o.WriteLine(i + " boss " + boss.state?.Method.Name + " h " + boss.health + " flash " + boss.flashTime + " mat " + boss.GetComponent<Renderer>().material?.name + " p " + Game.Player.position + Game.Player.state.Method.Name + Game.Player.direction+ " ph " + Game.Player.health + " b " + boss.position); }
	}
}
