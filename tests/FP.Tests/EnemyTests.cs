using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies and stage bosses in play/'s running stage: its mantis, a pooled enemy shot, a
/// Herald placed on the high ground as a boss stage would hold it, and a cannon that fires through its clip's
/// event. The rival player bosses are in BossTests and ArenaTests.
/// </summary>
public class EnemyTests
{
	// The stage of play/ once its title card has ended and the player has control.
	static FPPlayer Playing()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// The player on the high ground near the mantis (2150, -408) until the stage wakes it.
	static Mantis AtTheMantis(FPPlayer player)
	{
		player.position = new Vector2(2080, StageScene.HighGround + 32);
		Game.Until(() => Game.Find<Mantis>() != null, 120);
		return Game.Find<Mantis>();
	}

	static int Count(int classID)
	{
		int n = 0;
		FPBaseObject obj = null;
		while (FPStage.ForEach(classID, ref obj)) n++;
		return n;
	}

	static GameObject Part(string name, Transform parent)
	{
		GameObject go = Build.Object(name, parent.position.x, parent.position.y, parent);
		go.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();
		return Build.Done(go);
	}

	// A Herald standing on the high ground at x with its torso, ball, weak point, crosshair, boss HUD and theme.
	static Herald PlaceHerald(float x, float health)
	{
		GameObject go = Build.Object("Herald", x, StageScene.HighGround + 64);
		Herald herald = Build.Sprite<Herald>(go);
		go.GetComponent<SpriteRenderer>().sprite = Build.BlankSprite(64, 128);
		herald.faction = "Enemy";
		herald.health = health;
		herald.halfWidth = 24;
		herald.halfHeight = 64;
		herald.hbBlock = Build.Box(-24, 48, 24, -64);
		herald.walkRange = Build.Box(-400, 0, 400, 0);
		herald.runSpeed = 6;
		herald.jumpPower = 12;
		herald.baseballThrowSpeed = 10;
		herald.projectileAnimator = Build.Controller("Baseball");
		herald.childTorso = Part("Torso", go.transform);
		herald.childBaseball = Part("Baseball", go.transform);
		GameObject weakpoint = Part("Weak Point", go.transform);
		weakpoint.SetActive(false);
		herald.childWeakpoint = weakpoint.AddComponent<BossWeakpoint>();
		herald.childWeakpoint.faction = "Enemy";
		herald.childWeakpoint.hbWeakpoint = Build.Box(-24, 64, 24, -64);
		Build.Done(weakpoint);
		herald.crosshair = new[] { Part("Crosshair", go.transform), Part("Ring A", go.transform), Part("Ring B", go.transform) };
		GameObject explosion = Build.Object("Boss Explosion");
		explosion.AddComponent<SpriteRenderer>();
		herald.deathExplosion = Build.Prefab(explosion);
		herald.bgmBoss = Build.Clip("Herald Theme", 60);
		herald.sfxExplode = new[] { Build.Clip("Explode1"), Build.Clip("Explode2"), Build.Clip("Explode3") };
		herald.debrisSprites = Build.BlankSprites(4);
		Hud.BossHud(go, herald, health, 4);
		Build.Done(go);
		return herald;
	}

	// Presses attack beside the enemy, facing it, until it has no health left.
	static void AttackUntilDefeated(FPPlayer player, FPBase360Enemy enemy, float dy)
	{
		AttackUntil(player, enemy, () => enemy.health <= 0, dy);
	}

	static void AttackUntilDefeated(FPPlayer player, FPBaseEnemy enemy, float dy)
	{
		AttackUntil(player, enemy, () => enemy.health <= 0, dy);
	}

	static void AttackUntil(FPPlayer player, FPBaseObject enemy, System.Func<bool> defeated, float dy)
	{
		for (int i = 0; i < 20 && !defeated(); i++)
		{
			player.position = new Vector2(enemy.position.x - 30, enemy.position.y + dy);
			Game.Run(1, KeyCode.RightArrow);
			Game.Press(KeyCode.X, 12);
		}
		Assert.True(defeated());
	}

	static AudioSource Music()
	{
		return GameObject.Find("Stage Audio").GetComponentsInChildren<AudioSource>()[0];
	}

	// ---- Regular enemies ----

	// A hit takes its attack power off the mantis; the knockout flings it, and where it comes down it
	// bursts into debris and an explosion and leaves a core.
	[Fact]
	public void AttacksWearDownTheMantisAndItsKnockoutLeavesACore()
	{
		FPPlayer player = Playing();
		Mantis mantis = AtTheMantis(player);
		player.position = new Vector2(mantis.position.x - 30, mantis.position.y);
		Game.Run(1, KeyCode.RightArrow);
		Game.Until(() => mantis.health < 5, 10, KeyCode.X);
		Assert.Equal(5 - player.attackPower, mantis.health);

		AttackUntilDefeated(player, mantis, 0);
		Assert.Equal("State_Death", mantis.state.Method.Name);
		Assert.Equal(0, Count(ItemCore.classID));
		Game.Until(() => !mantis.gameObject.activeSelf, 120);
		Assert.Equal(1, Count(ItemCore.classID));
		Assert.True(Count(Debris.classID) >= 4);
		Assert.Equal(1, Count(Explosion.classID));
	}

	// Standing in front of the mantis, the player is caught by its punch and knocked away from it.
	[Fact]
	public void MantisPunchHurtsThePlayerInFrontOfIt()
	{
		FPPlayer player = Playing();
		Mantis mantis = AtTheMantis(player);
		player.position = new Vector2(mantis.position.x + 30, mantis.position.y);
		Game.Until(() => mantis.state.Method.Name == "State_Punch", 90);
		Game.Until(() => player.health < player.healthMax, 40);
		Assert.Equal("State_Hurt", player.state.Method.Name);
		Assert.Equal(Mathf.Sign(player.position.x - mantis.position.x), Mathf.Sign(player.velocity.x));
	}

	// An enemy shot flying at the player hurts and bursts; one of the player's own side flies through.
	[Theory]
	[InlineData("Enemy", true)]
	[InlineData("Player", false)]
	public void EnemyShotHurtsThePlayerAndBursts(string faction, bool hurts)
	{
		FPPlayer player = Playing();
		ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, player.position.x - 80, player.position.y);
		shot.faction = faction;
		shot.velocity = new Vector2(16, 0);
		Game.Run(8);
		Assert.Equal(hurts, player.health < player.healthMax);
		Assert.Equal(hurts, !shot.gameObject.activeSelf);
		Assert.Equal(hurts, Count(WhiteBurst.classID) == 1);
	}

	// A zombie trooper drops acid as it jumps and spits more where it lands; its own acid does not hurt it.
	// A shot that does not burst on a hit passes through the mantis, knocking it out, and still bursts
	// where it comes down on the ground behind it.
	[Fact]
	public void PiercingShotPassesThroughTheMantisAndBurstsOnTheGround()
	{
		FPPlayer player = Playing();
		Mantis mantis = AtTheMantis(player);
		ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, mantis.position.x - 100, mantis.position.y);
		shot.faction = "Player";
		shot.destroyOnHit = false;
		shot.velocity = new Vector2(16, 0);
		Game.Until(() => !shot.gameObject.activeSelf, 30);
		Assert.True(mantis.health <= 0);
		Assert.True(shot.position.x > mantis.position.x - 20, "burst at " + shot.position.x);
		Assert.InRange(shot.position.y, StageScene.HighGround, StageScene.HighGround + 12);
	}

	[Fact]
	public void ZombieTrooperIsNotHurtByItsOwnAcid()
	{
		Playing();
		GameObject go = Build.Object("ZombieTrooper", 600, StageScene.LowGround + 32);
		ZombieTrooper trooper = Build.Sprite<ZombieTrooper>(go);
		trooper.faction = "Enemy";
		trooper.health = 10;
		trooper.halfWidth = 16;
		trooper.halfHeight = 32;
		trooper.hbWeakpoint = Build.Box(-16, 28, 16, -32);
		trooper.jumpDelay = 10;
		trooper.jumpVelocity = new Vector2(2, 8);
		trooper.sfxRoar = new[] { Build.Clip("Roar") };
		Build.Done(go);
		Game.Until(() => trooper.state?.Method.Name == "State_Land" || trooper.health < 10, 120);
		Assert.Equal(10, trooper.health);
		Assert.True(Count(AcidBall.classID) > 2);
	}

	// A freeze shot of the player's side, dropped on the enemy as Neera's freeze would reach it.
	static void Freeze(FPPlayer player, FPBaseObject enemy)
	{
		NeeraFreeze freeze = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID, enemy.position.x, enemy.position.y);
		freeze.faction = player.faction;
		Game.Run(2);
	}

	// A torch-juggling fire hopper frozen (it drops its torches) and then knocked out: the knockout runs its
	// death and the hopper bursts where it lands.
	[Fact]
	public void AFrozenFireHopperCanStillBeKnockedOut()
	{
		FPPlayer player = Playing();
		GameObject go = Build.Object("FireHopper", 600, StageScene.LowGround + 24);
		FireHopper hopper = Build.Sprite<FireHopper>(go);
		hopper.faction = "Enemy";
		hopper.health = 3;
		hopper.halfWidth = 16;
		hopper.halfHeight = 24;
		hopper.hbWeakpoint = Build.Box(-16, 24, 16, -24);
		hopper.hbGround = Build.Box(-16, -16, 16, -24);
		hopper.torch = new FPChildSprite[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject torch = Build.Object("Torch");
			torch.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();
			hopper.torch[i] = Build.Prefab(torch.AddComponent<FPChildSprite>());
		}
		hopper.debrisSprites = Build.BlankSprites(4);
		Build.Done(go);
		Game.Run(2);

		Freeze(player, hopper);
		Assert.Equal("State_Frozen", hopper.state.Method.Name);
		Game.Run(20);
		Freeze(player, hopper);
		Game.Run(20);
		AttackUntilDefeated(player, hopper, 0);
		Assert.Equal("State_Death", hopper.state.Method.Name);
		Game.Until(() => !hopper.gameObject.activeSelf, 120);
	}

	// A mace swinger frozen (its ball flies off) and then knocked out: the knockout runs its death and it
	// bursts into debris.
	[Fact]
	public void AFrozenMacerCanStillBeKnockedOut()
	{
		FPPlayer player = Playing();
		GameObject go = Build.Object("Macer", 600, StageScene.LowGround + 32);
		Macer macer = Build.Sprite<Macer>(go);
		macer.faction = "Enemy";
		macer.health = 3;
		macer.hbWeakpoint = Build.Box(-16, 32, 16, -32);
		macer.chainSprites = new FPChildSprite[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject link = Build.Object("Chain");
			link.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(4, 4);
			macer.chainSprites[i] = Build.Prefab(link.AddComponent<FPChildSprite>());
		}
		GameObject ball = Build.Object("Spike Ball");
		ball.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();
		macer.spikeballSprite = Build.Prefab(ball.AddComponent<MacerBall>());
		macer.spikeballSprite.hbBlock = Build.Box(-16, 16, 16, -16);
		macer.debrisSprites = Build.BlankSprites(4);
		Build.Done(go);
		Game.Run(2);

		Freeze(player, macer);
		Assert.Equal("State_Frozen", macer.state.Method.Name);
		Game.Run(20);
		Freeze(player, macer);
		Game.Run(20);
		AttackUntilDefeated(player, macer, 0);
		Assert.Equal("State_Death", macer.state.Method.Name);
		Game.Until(() => !macer.gameObject.activeSelf, 120);
	}

	// The cannon's moves act through its clips (Clips.ASCannon): after its delay it charges, and each time its
	// fire clip plays the clip's event shoots a laser along the cannon's aim; a burst of two replays it once.
	[Fact]
	public void CannonShootsALaserEachTimeItsFireClipPlays()
	{
		FPPlayer player = Playing();
		GameObject go = Build.Object("ASCannon", player.position.x + 240, player.position.y);
		ASCannon cannon = Build.Sprite<ASCannon>(go);
		go.GetComponent<Animator>().runtimeAnimatorController = Clips.ASCannon();
		cannon.angle = 180;
		cannon.delay = 10;
		cannon.numberOfShots = 2;
		cannon.laserSpawnLocation = Part("Muzzle", go.transform).transform;
		cannon.sfxCannon = Build.Clip("Cannon");
		Build.Done(go);
		Game.Until(() => Count(ASCannonLaser.classID) == 1, 80);
		Assert.True(go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("AS_shipcannon_fire"));
		Game.Until(() => Count(ASCannonLaser.classID) == 2, 40);
		FPBaseObject laser = null;
		while (FPStage.ForEach(ASCannonLaser.classID, ref laser)) Assert.True(laser.velocity.x < 0);
	}

	// A laser the cannon fires left (angle 180) knocks the player on along the shot, away from the cannon.
	[Fact]
	public void CannonLaserKnocksThePlayerAlongTheShot()
	{
		FPPlayer player = Playing();
		ASCannonLaser laser = (ASCannonLaser)FPStage.CreateStageObject(ASCannonLaser.classID, player.position.x + 60, player.position.y);
		laser.angle = 180;
		laser.velocity = new Vector2(-laser.speed, 0);
		Game.Until(() => player.health < player.healthMax, 30);
		Assert.Equal("State_Hurt", player.state.Method.Name);
		Assert.True(player.velocity.x < 0);
	}

	// A drake fly knocked out in the air falls to the ground, where it bursts and leaves a core.
	[Fact]
	public void DrakeFlyKnockedOutFallsAndLeavesACore()
	{
		FPPlayer player = Playing();
		GameObject go = Build.Object("DrakeFly", player.position.x + 30, player.position.y);
		DrakeFly drake = Build.Sprite<DrakeFly>(go);
		drake.faction = "Enemy";
		drake.health = 1;
		drake.hbWeakpoint = Build.Box(-16, 16, 16, -16);
		drake.body = new FPChildSprite[0];
		drake.projectileAnimator = Build.Controller("DrakeFlyShot");
		drake.sfxKO = Build.Clip("KO");
		drake.sfxExplode = Build.Clip("Explode");
		drake.debrisSprites = Build.BlankSprites(4);
		Build.Done(go);
		Game.Run(1, KeyCode.RightArrow);
		Game.Until(() => drake.health <= 0, 30, KeyCode.X);
		Game.Until(() => !drake.gameObject.activeSelf, 120);
		Assert.Equal(1, Count(ItemCore.classID));
		Assert.Equal(1, Count(Explosion.classID));
	}

	// ---- Stage bosses ----

	// The Herald sleeps until the player comes within 400; then its HUD moves in, it drops in and lands
	// with its theme. Its defeat slows the game, stops the music, and after the explosions leaves the
	// star card where it fell.
	[Fact]
	public void HeraldWakesWhenThePlayerComesNearAndItsDefeatDropsTheStarCard()
	{
		FPPlayer player = Playing();
		Herald herald = PlaceHerald(2700, 6);
		FPBossHud hud = herald.GetComponent<FPBossHud>();
		player.position = new Vector2(2250, StageScene.HighGround + 32);
		Game.Run(30);
		Assert.Equal("State_Default", herald.state.Method.Name);
		Assert.Equal(FPBossHud.STATE_HIDDEN, hud.state);

		player.position = new Vector2(2350, StageScene.HighGround + 32);
		Game.Run(2);
		Assert.NotEqual(FPBossHud.STATE_HIDDEN, hud.state);
		Game.Until(() => Music().clip == herald.bgmBoss && Music().isPlaying, 120);

		AttackUntilDefeated(player, herald, -32);
		Assert.Equal("State_Death", herald.state.Method.Name);
		Assert.False(Music().isPlaying);
		Assert.Equal(0.25f, FPStage.deltaTime);

		Game.Until(() => !herald.gameObject.activeSelf, 600);
		Assert.Contains(Object.FindObjectsOfType<ItemStarCard>(), card => Mathf.Abs(card.position.x - herald.position.x) < 1);
		Assert.Equal(1f, FPStage.deltaTime);
	}
}
