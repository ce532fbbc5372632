using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The stage gimmicks: each placed in play/'s running stage as its scene file would hold it, with
/// the real player put on it and keys fed.
/// </summary>
public class GimmickTests
{
	// The player stands at the spawn point, (160, -568), on the low ground whose top is y = -600.
	const float X = 160, Y = -568, Ground = -600;

	// The stage of play/ once its title card has ended and the player has control.
	static FPPlayer Playing()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// A gimmick at (x, y) with a sprite renderer and an animator, its fields set, then shown.
	static T Place<T>(float x, float y, Action<T> set) where T : Component
	{
		T gimmick = Build.Sprite<T>(Build.Object(typeof(T).Name, x, y));
		set(gimmick);
		Build.Done(gimmick.gameObject);
		return gimmick;
	}

	// Makes the gimmick terrain: a box collider of that size with the terrain tag.
	static void Terrain(Component gimmick, float width, float height, string tag = "Terrain Solid")
	{
		gimmick.gameObject.tag = tag;
		gimmick.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
	}

	static void InState(FPObjectState expected, FPPlayer player)
	{
		Assert.Equal(expected.Method.Name, player.state.Method.Name);
	}

	[Fact]
	public void WaterSlowsThePlayerAndAJumpInItSwims()
	{
		FPPlayer player = Playing();
		FPWaterSquare water = Place<FPWaterSquare>(X, Ground, w =>
		{
			w.hbTouch = Build.Box(-200, 300, 200, 0);
			w.sfxSplash = Build.Clip("Splash");
		});
		Game.Run(2);
		Assert.Same(water, player.targetWaterSurface);
		Assert.Equal(6f, player.topSpeed);

		Game.Press(KeyCode.Z);
		InState(player.State_Swimming, player);
		// Holding up swims up at no more than 4.
		Game.Run(30, KeyCode.UpArrow);
		InState(player.State_Swimming, player);
		Assert.Equal(4f, player.velocity.y);
	}

	[Fact]
	public void SwimmingOutOfTheWaterLaunchesThePlayerWithLandPhysics()
	{
		FPPlayer player = Playing();
		Place<FPWaterSquare>(X, Ground, w =>
		{
			w.hbTouch = Build.Box(-200, 80, 200, 0);
			w.sfxSplash = Build.Clip("Splash");
		});
		Game.Run(2);
		Game.Press(KeyCode.Z);
		Game.Until(() => player.targetWaterSurface == null, 60, KeyCode.UpArrow);
		InState(player.State_InAir, player);
		Assert.Equal(9f, player.velocity.y);
		Assert.Equal(10.5f, player.jumpStrength);
	}

	[Fact]
	public void UpOnALadderClimbsIt()
	{
		FPPlayer player = Playing();
		Place<FPLadderTrigger>(X + 8, Ground, l => l.ladderDimensions = Build.Box(-16, 300, 16, 0));
		Game.Run(20, KeyCode.UpArrow);
		InState(player.State_LadderClimb, player);
		// Snapped to the ladder's middle, climbing at climbingSpeed.
		Assert.Equal(X + 8, player.position.x);
		Assert.True(player.position.y > Y + 40, "climbed to " + player.position.y);
		Assert.Equal(3f, player.velocity.y);
	}

	[Fact]
	public void ALaddersTopLeadsOntoTheFloorAboveAndDownFromIt()
	{
		// The stage's one-way platform (x 1050 to 1350, top -424) is the floor above this ladder.
		FPPlayer player = Playing();
		player.position = new Vector2(1100, Y);
		Place<FPLadderTrigger>(1100, Ground, l => l.ladderDimensions = Build.Box(-16, 176, 16, 0));
		Game.Until(() => player.state == player.State_LadderTop, 120, KeyCode.UpArrow);
		Game.Run(30);
		InState(player.State_Ground, player);
		Assert.Equal("Platform", player.colliderGround.name);
		Assert.Equal(-424f + player.halfHeight, player.position.y, 1);

		// Down on the strip above the ladder climbs back down through the platform.
		Game.Run(20, KeyCode.DownArrow);
		InState(player.State_LadderClimb, player);
		Assert.True(player.position.y < -424f - 30, "at " + player.position.y);
	}

	// Down with jump on a ladder lets go: the player drops in the air state (Milla has no air move on jump to
	// change the state).
	[Fact]
	public void DownAndJumpOnALadderLetsGo()
	{
		Game.Start(Scenes.Stage, FPCharacterID.MILLA);
		Game.Until(() => FPStage.timeEnabled);
		FPPlayer player = Game.Player;
		Place<FPLadderTrigger>(X + 8, Ground, l => l.ladderDimensions = Build.Box(-16, 300, 16, 0));
		Game.Run(20, KeyCode.UpArrow);
		InState(player.State_LadderClimb, player);
		Game.Run(1, KeyCode.DownArrow, KeyCode.Z);
		InState(player.State_InAir, player);
		Game.Until(() => player.onGround, 60);
		Assert.Equal(Y, player.position.y, 1);
	}

	// Climbing down onto a free-movement ladder from its top lets the player move sideways on it.
	[Fact]
	public void ClimbingDownOntoAFreeLadderFromItsTopLetsThePlayerMoveSideways()
	{
		// The stage's one-way platform (x 1050 to 1350, top -424) is the floor above this ladder.
		FPPlayer player = Playing();
		player.position = new Vector2(1100, -424 + player.halfHeight);
		Place<FPLadderTrigger>(1100, Ground, l =>
		{
			l.ladderDimensions = Build.Box(-16, 176, 16, 0);
			l.allowXMovement = true;
		});
		Game.Run(10);
		Game.Run(20, KeyCode.DownArrow);
		InState(player.State_LadderClimb, player);
		Game.Run(10, KeyCode.RightArrow);
		Assert.Equal(1116f, player.position.x);
	}

	[Fact]
	public void JumpingOntoABarHangsFromItAndJumpLetsGo()
	{
		FPPlayer player = Playing();
		FPBarTrigger bar = Place<FPBarTrigger>(X, Y + 100, b =>
		{
			b.barDimensions = Build.Box(-64, 8, 64, -40);
			b.sfxBar = Build.Clip("Bar");
		});
		Game.Until(() => player.state == player.State_Hanging, 90, KeyCode.Z);
		Game.Run(10);
		InState(player.State_Hanging, player);
		Assert.Equal(new Vector2(X, Y + 100 - 32), player.position);

		Game.Press(KeyCode.Z);
		InState(player.State_InAir, player);
		Assert.True(player.velocity.y > 0);
		Assert.Null(player.targetGimmick);
		// barTimer keeps the player from grabbing the bar again at once.
		Game.Run(5);
		Assert.NotEqual(player.State_Hanging, player.state);
	}

	[Fact]
	public void ShimmyingAlongASlidingBarStopsAtItsEnd()
	{
		FPPlayer player = Playing();
		FPBarTrigger bar = Place<FPBarTrigger>(X, Y + 100, b =>
		{
			b.barDimensions = Build.Box(-100, 8, 100, -40);
			b.allowSliding = true;
			b.sfxBar = Build.Clip("Bar");
		});
		Game.Until(() => player.state == player.State_Hanging, 90, KeyCode.Z);
		Game.Run(60, KeyCode.RightArrow);
		InState(player.State_Hanging, player);
		Assert.Equal("Hanging", player.currentAnimation);
		Assert.True(player.hangingRightEdge);
		Assert.Equal(X + 80, player.position.x, 0);
	}

	[Fact]
	public void SpeedGateFillsTheBonusBarPlaysItsJingleAndShrinksAway()
	{
		FPPlayer player = Playing();
		GameObject orb = Build.Object("Speed Gate Orb");
		orb.AddComponent<SpriteRenderer>();
		orb.AddComponent<FPChildSprite>();
		Build.Prefab(orb);
		SpeedGate gate = Place<SpeedGate>(X + 40, Y, g =>
		{
			g.gateWidth = 32;
			g.gateHeight = 64;
			g.childOrbs = new[] { orb.GetComponent<FPChildSprite>(), orb.GetComponent<FPChildSprite>(), orb.GetComponent<FPChildSprite>() };
			g.orbSprites = Build.BlankSprites(3);
			g.flashSprite = Build.BlankSprite();
			g.hbTouch = Build.Box(-16, 64, 16, -64);
			g.sfxGate = Build.Clip("Gate");
			g.bgmSpeedGate = Build.Clip("SpeedGate", 5);
		});
		Game.Until(() => player.bonusBarTimer > 0, 60, KeyCode.RightArrow);
		// Full, less this frame's drain.
		Assert.Equal(100f, player.bonusBarTimer, 0);
		Assert.Equal(9, FPAudio.currentJingle);
		FPChildSprite[] orbs = gate.childOrbs;
		Game.Run(45);
		Assert.False(gate.gameObject.activeSelf);
		Assert.All(orbs, o => Assert.True(o == null));
	}

	[Fact]
	public void SpringLaunchesThePlayerWhoStepsOnIt()
	{
		FPPlayer player = Playing();
		Place<Spring>(X + 60, Ground + 6, s =>
		{
			Terrain(s, 32, 12);
			s.springStrength = 16;
			s.sfxLauncher = Build.Clip("Spring");
			s.springFrames = Build.BlankSprites(6);
		});
		Game.Until(() => player.velocity.y > 0, 60, KeyCode.RightArrow);
		InState(player.State_InAir, player);
		Assert.Equal(16f, player.velocity.y);
		Assert.Equal("Spring", player.currentAnimation);
	}

	[Fact]
	public void SideSpringThrowsARunnerBackAndLocksTheInput()
	{
		// At 90 degrees the spring faces left; the player walks into its face.
		FPPlayer player = Playing();
		Place<Spring>(X + 60, Ground + 32, s =>
		{
			Terrain(s, 16, 64);
			s.angle = 90;
			s.springStrength = 12;
			s.sfxLauncher = Build.Clip("Spring");
			s.springFrames = Build.BlankSprites(6);
		});
		Game.Until(() => player.groundVel < 0, 60, KeyCode.RightArrow);
		Assert.Equal(-12f, player.groundVel);
		Assert.Equal(16f, player.inputLock);
		Assert.Equal(FPDirection.FACING_LEFT, player.direction);
		// Right is still held, yet the player runs left.
		Game.Run(10, KeyCode.RightArrow);
		Assert.True(player.position.x < X, "at " + player.position.x);
	}

	// A flip platform facing right turns over (0 to 180) once its rider steps off, and back over to 360 when the
	// next rider steps off.
	[Fact]
	public void AFlipPlatformFacingRightTurnsOverAndBackAgain()
	{
		FPPlayer player = Playing();
		FlipPlatform platform = Place<FlipPlatform>(X + 200, Y + 60, p =>
		{
			Terrain(p, 96, 16, "Terrain Platform");
			p.direction = FPDirection.FACING_RIGHT;
			p.inactiveSprite = Build.BlankSprite(96, 16);
			p.activeSprite = Build.BlankSprite(96, 16);
		});
		Game.Run(1);
		foreach (float angle in new[] { 180f, 360f })
		{
			player.position = platform.position + new Vector2(0, 60);
			Game.Until(() => player.colliderGround == platform.GetComponent<Collider2D>(), 60);
			player.position = new Vector2(X, Y);
			Game.Run(90);
			Assert.Equal(angle, platform.angle);
			Assert.Equal("Terrain Platform", platform.tag);
		}
	}

	[Fact]
	public void MovingPlatformCarriesItsRider()
	{
		FPPlayer player = Playing();
		FPMovingPlatform platform = Place<FPMovingPlatform>(X, Y + 100, p =>
		{
			Terrain(p, 96, 16);
			p.platformType = FPPlatformTypes.LINEAR;
			p.platformSpeed = 2;
			p.amplitudeX = 100;
		});
		Game.Run(1);
		player.position = platform.position + new Vector2(0, 60);
		Game.Until(() => player.colliderGround == platform.GetComponent<Collider2D>(), 30);
		float offset = player.position.x - platform.position.x;
		float start = platform.position.x;
		Game.Run(30);
		Assert.Equal(platform.GetComponent<Collider2D>(), player.colliderGround);
		Assert.True(Mathf.Abs(platform.position.x - start) > 20, "the platform stood still");
		Assert.Equal(offset, player.position.x - platform.position.x, 1);
	}

	// A rider's weight speeds the pulley up (weightForce 3): it reaches the top of its arc (its pivot's x) in
	// about 45 ticks rather than the 90 it takes at platformSpeed 1.
	[Fact]
	public void PulleyPlatformSpeedsUpUnderItsRider()
	{
		FPPlayer player = Playing();
		PulleyPlatform pulley = Place<PulleyPlatform>(X, Y + 100, p =>
		{
			Terrain(p, 96, 16);
			p.amplitudeX = 64;
			p.amplitudeY = 32;
			p.platformSpeed = 1;
			p.pulleySpeed = 1;
			p.weightForce = 3;
		});
		Game.Run(1);
		player.position = pulley.position + new Vector2(0, 40);
		Game.Until(() => pulley.position.x <= X, 60);
		Assert.Equal(pulley.GetComponent<Collider2D>(), player.colliderGround);
	}

	// A train with a starting offset starts its first run from there too, and is gone after travelling its distance.
	[Fact]
	public void TrainStartsItsFirstRunAtItsOffset()
	{
		Playing();
		MovingTrain train = Place<MovingTrain>(X + 500, Y + 100, t =>
		{
			t.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			t.triggerStartX = X - 100;
			t.triggerEndX = X + 100;
			t.startingXOffset = 100;
			t.distanceToTravel = 400;
		});
		Game.Until(() => train.position.x > 0, 10);
		Assert.Equal(X + 600, train.position.x);
		Game.Run(21);
		Assert.Equal(-999f, train.position.x);
	}

	// Standing still in a flat conveyor that pushes 2 a tick, the player is carried 60 in 30 ticks.
	[Fact]
	public void ConveyorCarriesThePlayerStandingInIt()
	{
		FPPlayer player = Playing();
		Place<FPConveyor>(X, Ground, c =>
		{
			c.hbTouch = Build.Box(-300, 16, 300, 0);
			c.pushSpeed = 2;
		});
		Game.Run(30);
		Assert.Equal(X + 30 * 2, player.position.x, 0);
	}

	// An arm placed turned by 90 degrees swings 15 either way of straight up.
	[Fact]
	public void PendulumCannonArmSwingsAboutTheAngleItIsPlacedAt()
	{
		Playing();
		ZLEnterprise arm = Place<ZLEnterprise>(X, Y + 300, e =>
		{
			e.transform.localRotation = Quaternion.Euler(0, 0, 90);
			e.type = ZLEnterpriseType.PENDULUM;
			e.rotationSpeed = 3;
		});
		Game.Run(30);
		Assert.InRange(arm.angle, 75f, 105f);
	}

	[Fact]
	public void PipeTunnelCarriesThePlayerRoundItsCurveAndShootsItOut()
	{
		// Entered from the left 100 below the centre, a quarter circle up, out of the mouth 100 right of it.
		FPPlayer player = Playing();
		player.position = new Vector2(X, Y + 200);
		PipeTunnel pipe = Place<PipeTunnel>(X + 100, Y + 300, p =>
		{
			p.hbPipeEntry = Build.Box(-120, -80, -80, -120);
			p.hbPipeExit = Build.Box(80, 40, 120, 0);
			p.entryAngle = 0;
			p.exitAngle = 270;
			p.curveLength = 90;
			p.curveRadius = 100;
			p.sfxEntry = Build.Clip("PipeEntry");
			p.sfxExit = Build.Clip("PipeExit");
		});
		Game.Run(3);
		InState(player.State_Ball, player);
		Game.Until(() => player.state != player.State_Ball, 60);
		InState(player.State_InAir, player);
		Assert.Equal(18f, player.velocity.y);
		Assert.Equal(pipe.position.x + 100, player.position.x, 0);
		Assert.True(player.position.y > pipe.position.y + 40);
	}

	[Fact]
	public void PushingABlockMovesIt()
	{
		FPPlayer player = Playing();
		FPPushBlock block = Place<FPPushBlock>(X + 70, Ground + 32, b =>
		{
			Terrain(b, 64, 64);
			b.halfWidth = 32;
			b.halfHeight = 32;
			b.sfxPush = Build.Clip("Push");
			b.sfxSlam = Build.Clip("Slam");
		});
		Game.Run(60, KeyCode.RightArrow);
		Assert.True(block.position.x > X + 100, "block at " + block.position.x);
		Assert.Equal("Pushing", player.currentAnimation);
		// The player stays against the block's left side.
		Assert.Equal(block.position.x - 32 - player.halfWidth, player.position.x, 0);
	}

	[Fact]
	public void BuzzSawHurtsThePlayerOnceUntilTheInvincibilityEnds()
	{
		FPPlayer player = Playing();
		Place<SABuzzSaw>(X, Y, s => s.hbTouch = Build.Box(-24, 24, 24, -24));
		Game.Until(() => player.state == player.State_Hurt, 10);
		float health = player.health;
		Assert.True(health < 7);
		Game.Run(20);
		Assert.Equal(health, player.health);
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void DragonBoostBreaksABreakableUnlessItOnlyBreaksScripted(bool scriptedBreakOnly, bool breaks)
	{
		FPPlayer player = Playing();
		FPBreakable block = Place<FPBreakable>(X + 120, Y, b =>
		{
			b.scriptedBreakOnly = scriptedBreakOnly;
			b.hbSolid = Build.Box(-24, 24, 24, -24);
			b.sfxBreak = Build.Clip("Break");
			b.debrisSprites = Build.BlankSprites(4);
		});
		// Turned towards it, the player charges and boosts.
		Game.Run(1, KeyCode.RightArrow);
		// Counted on the frame it breaks, before any debris falls out of view.
		for (int i = 0; i < 60 && block.gameObject.activeSelf; i++)
			Game.Run(1, KeyCode.C);
		Assert.Equal(breaks, !block.gameObject.activeSelf);
		Assert.Equal(breaks ? 4 : 0, UnityEngine.Object.FindObjectsOfType<Debris>().Length);
	}

	// A water surface whose buffer covers the stage (3264 / 8 cells) runs with the view at the stage's right end.
	[Fact]
	public void WaterSurfaceSizedToTheStageRunsAtItsRightEnd()
	{
		FPPlayer player = Playing();
		FPWaterSurface water = Place<FPWaterSurface>(X, Ground - 200, w =>
		{
			w.gameObject.AddComponent<MeshFilter>();
			w.bufferSize = 3264 / 8;
			w.sfxSplash = Build.Clip("Splash");
		});
		player.position = new Vector2(3100, -408);
		Game.Run(30);
		Assert.Equal(3264, FPCamera.stageCamera.right);
		Assert.Equal(2944, water.transform.position.x);
	}

	[Fact]
	public void ObjectSpawnerReleasesOneWaitingObjectEachDelay()
	{
		Playing();
		ParentActivator[] waiting = new ParentActivator[2];
		for (int i = 0; i < 2; i++)
			waiting[i] = Place<ParentActivator>(X + 60 * i, Y, o => o.activationMode = FPActivationMode.NEVER_ACTIVE);
		Place<ObjectSpawner>(X, Y, s =>
		{
			s.spawnDelay = 30;
			s.objectList = waiting;
		});
		Game.Run(3);
		Assert.All(waiting, o => Assert.False(o.gameObject.activeSelf));
		Game.Run(30);
		Assert.True(waiting[0].gameObject.activeSelf);
		Assert.False(waiting[1].gameObject.activeSelf);
		Game.Run(30);
		Assert.True(waiting[1].gameObject.activeSelf);
	}

	// A rider who drops into the coaster on the slope starts it, and its motor drives it up onto the high
	// ground.
	[Fact]
	public void CoasterWithARiderClimbsTheSlope()
	{
		FPPlayer player = Playing();
		player.position = new Vector2(1700, StageScene.HighGround + 40);
		Game.Run(30);
		FPBaseObject car = Place<FPBaseObject>(1500, -530, c => { });
		ZLCoaster coaster = Place<ZLCoaster>(1560, -520, c =>
		{
			c.halfWidth = 16;
			c.halfHeight = 16;
			c.coasterCars = new[] { car };
			c.direction = FPDirection.FACING_RIGHT;
		});
		Game.Until(() => coaster.gameObject.activeSelf, 5);
		player.position = new Vector2(1560, -470);
		player.onGround = false;
		player.state = player.State_InAir;
		Game.Until(() => player.state == player.State_Ball, 20);
		Game.Until(() => coaster.position.x > 1900, 120);
		Assert.Equal(StageScene.HighGround + 16, coaster.position.y);
	}
}
