using UnityEngine;
using Xunit;

/// <summary>
/// The characters' move sets on the stage of play/: running, jumping, looking and
/// crouching, the guard, Lilac's, Carol's, the bike's, Milla's and Neera's moves, and the victory and
/// item-get poses, driven by the game's keys (arrows, Z jump, X attack, C special, Space guard).
/// </summary>
public class MoveTests
{
	// The stage with the title card over, the character standing at the spawn point facing right.
	static FPPlayer Play(FPCharacterID character)
	{
		Game.Start(Scenes.Stage, character);
		Game.Until(() => FPStage.timeEnabled);
		Game.Run(1, KeyCode.RightArrow);
		Game.Until(() => Game.Player.groundVel == 0, 60);
		return Game.Player;
	}

	static string State(FPPlayer player)
	{
		return player.state.Method.Name;
	}

	static int Count<T>() where T : FPBaseObject
	{
		int n = 0;
		FPBaseObject obj = null;
		int classID = (int)typeof(T).GetField("classID").GetValue(null);
		while (FPStage.ForEach(classID, ref obj)) n++;
		return n;
	}

	// Running builds ground speed, jumping leaves the ground at jumpStrength and lands again.
	[Fact]
	public void RunningAndJumping()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		float start = player.position.x;
		Game.Run(30, KeyCode.RightArrow);
		Assert.True(player.groundVel > 5, "groundVel " + player.groundVel);
		Assert.True(player.position.x > start + 100);
		Assert.Equal("Walking", player.currentAnimation);

		Game.Run(1, KeyCode.Z);
		Assert.Equal("State_InAir", State(player));
		Assert.False(player.onGround);
		Assert.Equal(player.jumpStrength, player.velocity.y);
		Game.Until(() => player.onGround, 120, KeyCode.Z);
		Game.Run(1);
		Assert.Equal("State_Ground", State(player));
	}

	// Letting go of jump caps the rise at jumpRelease; holding it keeps the full jump.
	[Fact]
	public void ReleasingJumpEarlyCutsTheJumpShort()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		Game.Run(5, KeyCode.Z);
		Assert.True(player.velocity.y > player.jumpRelease);
		Game.Run(1);
		Assert.Equal(player.jumpRelease, player.velocity.y);
	}

	// Up and down while standing look up and crouch; the camera follows only after 15 and 60 ticks.
	[Theory]
	[InlineData(KeyCode.UpArrow, "State_LookUp", 15, 1)]
	[InlineData(KeyCode.DownArrow, "State_Crouching", 60, -1)]
	public void LookingUpAndCrouchingMoveTheCameraAfterAWhile(KeyCode key, string state, int ticks, int sign)
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		Game.Run(ticks - 2, key);
		Assert.Equal(state, State(player));
		Assert.True(Mathf.Abs(FPCamera.stageCamera.lookY) < 1, "lookY " + FPCamera.stageCamera.lookY);
		Game.Run(20, key);
		Assert.True(FPCamera.stageCamera.lookY * sign > 30, "lookY " + FPCamera.stageCamera.lookY);
		Game.Run(1);
		Assert.Equal("State_Ground", State(player));
	}

	// Turning round at speed skids, kicking up dust, before running the other way.
	[Fact]
	public void TurningAtSpeedSkids()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		Game.Run(40, KeyCode.RightArrow);
		Game.Run(1, KeyCode.LeftArrow);
		Assert.Equal("Skidding", player.currentAnimation);
		Game.Until(() => Count<Dust>() > 0, 20, KeyCode.LeftArrow);
		Assert.Equal("Skidding", player.currentAnimation);
		Assert.Equal(FPDirection.FACING_RIGHT, player.direction);
		Game.Until(() => player.groundVel < 0, 60, KeyCode.LeftArrow);
		Assert.Equal(FPDirection.FACING_LEFT, player.direction);
	}

	// Standing still for 600 ticks plays an idle pose.
	[Fact]
	public void StandingStillPlaysAnIdlePose()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		Game.Until(() => player.currentAnimation == "Idle", 200);
		Game.Run(500);
		Assert.Equal("Idle", player.currentAnimation);
		Game.Until(() => player.currentAnimation == "IdlePose1", 150);
	}

	// Running up the slope tilts the runner with the ground, up onto the high ground.
	[Fact]
	public void RunningUpTheSlopeFollowsIt()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		player.position = new Vector2(1300, StageScene.LowGround + 32);
		Game.Until(() => player.position.x > 1500, 120, KeyCode.RightArrow);
		float slope = Mathf.Atan2(StageScene.HighGround - StageScene.LowGround, 400) * Mathf.Rad2Deg;
		Assert.True(player.onGround);
		Assert.Equal(slope, player.groundAngle, 1);
		Assert.Equal(slope, player.angle, 1);
		Assert.True(player.position.y > StageScene.LowGround + 32 + 30);
		Game.Until(() => player.position.x > 1900, 120, KeyCode.RightArrow);
		Assert.Equal(0, player.groundAngle);
		Assert.Equal(StageScene.HighGround + 32, player.position.y, 1);
	}

	// The guard gives 40 ticks of guard time and a flash.
	[Fact]
	public void GuardPressStartsTheGuard()
	{
		FPPlayer player = Play(FPCharacterID.CAROL);
		Game.Run(1, KeyCode.Space);
		Assert.Equal("State_Guard", State(player));
		Assert.Equal("Guard", player.currentAnimation);
		Assert.Equal(39, player.guardTime);
		Assert.Equal(1, Count<GuardFlash>());
		Game.Until(() => State(player) == "State_Ground", 60);
	}

	// Special held at full energy charges the Dragon Boost, which launches with a flame and drains
	// energy.
	[Fact]
	public void LilacDragonBoost()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		Game.Run(1, KeyCode.C);
		Assert.Equal("State_Lilac_DragonBoostPt1", State(player));
		Game.Until(() => State(player) == "State_Lilac_DragonBoostPt2", 40);
		Assert.Equal(1, Count<BoostFlame>());
		Assert.Equal("AttackStats_Dragonboost", player.attackStats.Method.Name);
		Game.Run(10);
		Assert.True(player.groundVel >= 15);
		Assert.Equal(5, player.attackPower);
		Assert.True(player.energy < 100 - 3.4f * 8 + 0.4f * 10, "energy " + player.energy);
	}

	// Lilac's attacks: the hair whip, the uppercut (up), the Cyclone (down while running), the dive
	// kick (down in the air) and the Cyclone double jump.
	[Theory]
	[InlineData("whip", "State_Lilac_HairWhip", "AttackStats_HairWhip", 3)]
	[InlineData("uppercut", "State_Lilac_Uppercut", "AttackStats_HairWhip", 3)]
	[InlineData("cyclone", "State_Lilac_Cyclone", "AttackStats_Cyclone", 2)]
	[InlineData("divekick", "State_Lilac_DivekickPt2", "AttackStats_Divekick", 2)]
	[InlineData("double jump", "State_Lilac_Cyclone", "AttackStats_Cyclone", 2)]
	public void LilacAttacks(string move, string state, string stats, float power)
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		switch (move)
		{
			case "whip":
				Game.Run(1, KeyCode.X);
				break;
			case "uppercut":
				Game.Run(3, KeyCode.UpArrow);
				Game.Run(1, KeyCode.UpArrow, KeyCode.X);
				break;
			case "cyclone":
				Game.Run(20, KeyCode.RightArrow);
				Game.Run(1, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.X);
				break;
			case "divekick":
				Game.Run(10, KeyCode.Z);
				Game.Run(1, KeyCode.Z, KeyCode.DownArrow, KeyCode.X);
				Assert.Equal("State_Lilac_DivekickPt1", State(player));
				Game.Until(() => State(player) == state, 30, KeyCode.Z);
				Assert.True(player.velocity.x >= 3 && player.velocity.y < 0);
				break;
			case "double jump":
				Game.Run(10, KeyCode.Z);
				Game.Run(1);
				Game.Run(1, KeyCode.Z);
				Assert.True(player.jumpAbilityFlag);
				break;
		}
		Game.Run(1);
		Assert.Equal(state, State(player));
		Assert.Equal(stats, player.attackStats.Method.Name);
		Assert.Equal(power, player.attackPower);
	}

	// Guard held until the guard ends with guardTime between 20 and 10 blinks forward 32 faster.
	[Fact]
	public void LilacBlinkDash()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		Game.Until(() => State(player) == "State_Lilac_Blink", 40, KeyCode.Space);
		Game.Run(1);
		Assert.True(player.groundVel > 30);
		Assert.True(player.superArmor);
		Assert.Equal("AttackStats_Blink", player.attackStats.Method.Name);
	}

	// With the special item, a second special press while charging spreads the wings: a faster boost
	// with fireballs.
	[Fact]
	public void LilacWingsBoost()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		player.hasSpecialItem = true;
		Game.Run(1, KeyCode.C);
		Game.Run(1);
		Game.Run(1, KeyCode.C);
		Assert.Equal("Wings", player.currentAnimation);
		Game.Until(() => State(player) == "State_Lilac_DragonBoostPt2", 60);
		Game.Run(1);
		Assert.Equal("Wings_Loop", player.currentAnimation);
		Assert.Equal(24, player.groundVel);
		Assert.True(Count<BoostFireball>() > 0);
	}

	// The specials need full energy: a press at 99 starts nothing.
	[Theory]
	[InlineData(FPCharacterID.LILAC)]
	[InlineData(FPCharacterID.CAROL)]
	[InlineData(FPCharacterID.NEERA)]
	public void SpecialsNeedFullEnergy(FPCharacterID character)
	{
		FPPlayer player = Play(character);
		player.energy = 99;
		Game.Press(KeyCode.C, 20);
		Assert.Equal("State_Ground", State(player));
		Assert.Equal(0, Count<BoostFlame>() + Count<CarolJumpDisc>() + Count<NeeraFreeze>());
	}

	// Special at full energy throws the jump disc (using the energy up); special again warps Carol
	// to it.
	[Fact]
	public void CarolJumpDiscThrowAndWarp()
	{
		FPPlayer player = Play(FPCharacterID.CAROL);
		Game.Run(1, KeyCode.C);
		Assert.Equal("State_Carol_JumpDiscThrow", State(player));
		Game.Until(() => Count<CarolJumpDisc>() == 1, 30);
		CarolJumpDisc disc = Game.Find<CarolJumpDisc>();
		Assert.Same(player, disc.parentObject);
		Assert.True(disc.velocity.x > 0);
		Assert.True(player.energy < 1);

		Game.Until(() => State(player) == "State_Ground", 40);
		float target = disc.position.x;
		Game.Run(1, KeyCode.C);
		Assert.Equal("State_Carol_JumpDiscWarp", State(player));
		Assert.Equal(1, Count<CarolSpin>());
		Game.Until(() => State(player) == "State_InAir", 40);
		Assert.True(player.position.x > target - 40, "at " + player.position.x + ", disc at " + target + " now " + disc.position.x + " " + disc.state.Method.Name);
	}

	// Carol's other moves: the punch, the pounce from a crouch, the roll when ducking at a run.
	[Theory]
	[InlineData("punch", "State_Carol_Punch")]
	[InlineData("pounce", "State_InAir")]
	[InlineData("roll", "State_Carol_Roll")]
	public void CarolMoves(string move, string state)
	{
		FPPlayer player = Play(FPCharacterID.CAROL);
		switch (move)
		{
			case "punch":
				Game.Run(1, KeyCode.X);
				Game.Run(8);
				Assert.Equal("AttackStats_CarolPunch", player.attackStats.Method.Name);
				Assert.Equal(3, player.attackPower);
				break;
			case "pounce":
				Game.Run(5, KeyCode.DownArrow);
				Game.Run(1, KeyCode.DownArrow, KeyCode.Z);
				Assert.Equal("Pounce", player.currentAnimation);
				Assert.True(player.velocity.x >= 12);
				break;
			case "roll":
				Game.Run(30, KeyCode.RightArrow);
				Game.Run(2, KeyCode.RightArrow, KeyCode.DownArrow);
				Assert.Equal("AttackStats_CarolRoll", player.attackStats.Method.Name);
				break;
		}
		Assert.Equal(state, State(player));
	}

	// Jumping against a wall while pushing into it clings to it; jump then kicks off it.
	[Fact]
	public void CarolWallClingAndWallJump()
	{
		FPPlayer player = Play(FPCharacterID.CAROL);
		player.position = new Vector2(StageScene.Width - 150, StageScene.HighGround + 32);
		Game.Until(() => player.colliderWall != null, 120, KeyCode.RightArrow);
		Game.Run(1, KeyCode.RightArrow, KeyCode.Z);
		Game.Until(() => State(player) == "State_Carol_Wall", 30, KeyCode.RightArrow, KeyCode.Z);
		Assert.Equal("Wall", player.currentAnimation);
		Game.Run(1, KeyCode.RightArrow);
		Game.Run(1, KeyCode.RightArrow, KeyCode.Z);
		Assert.Equal("State_InAir", State(player));
		Assert.Equal(-5, player.velocity.x);
	}

	// The bike's special throws the bike as a disc and Carol goes on foot (stats and animator
	// of Carol); guard then warps her onto it and she rides again.
	[Fact]
	public void BikeThrowAndRemount()
	{
		FPPlayer player = Play(FPCharacterID.BIKECAROL);
		Assert.True(player.audioChannel[3].isPlaying && player.audioChannel[4].isPlaying);
		Game.Run(1, KeyCode.C);
		Game.Until(() => Count<CarolJumpDisc>() == 1, 30, KeyCode.Space);
		Assert.Equal(FPCharacterID.CAROL, player.characterID);
		Assert.Same(FPResources.animator[0], player.animator.runtimeAnimatorController);
		Assert.True(Game.Find<CarolJumpDisc>().animator.GetCurrentAnimatorStateInfo(0).IsName("Bike"));
		Assert.True(player.hasSpecialItem);
		Assert.Equal(Game.Player.jumpStrength, Players.Prefabs()[(int)FPCharacterID.CAROL].jumpStrength);

		Game.Until(() => State(player) == "State_Carol_JumpDiscWarp", 40, KeyCode.Space);
		Game.Until(() => State(player) != "State_Carol_JumpDiscWarp", 40);
		Assert.Equal(FPCharacterID.BIKECAROL, player.characterID);
		Assert.Same(FPResources.animator[1], player.animator.runtimeAnimatorController);
		Assert.Equal(0, Count<CarolJumpDisc>());
	}

	// Guard on the bike is a boost to speed 12 with sparks behind.
	[Fact]
	public void BikeGuardBoosts()
	{
		FPPlayer player = Play(FPCharacterID.BIKECAROL);
		Game.Run(1, KeyCode.Space);
		Assert.Equal("State_Guard", State(player));
		Assert.True(player.groundVel > 11, "groundVel " + player.groundVel);
		Assert.Equal(3, Count<Spark>());
	}

	// Special held raises Milla's shield in front of her; letting go fires it, the one shot of the
	// release (replaying the aim clip fires no other).
	[Fact]
	public void MillaShieldAndShot()
	{
		FPPlayer player = Play(FPCharacterID.MILLA);
		Game.Run(10, KeyCode.C);
		Assert.Equal("State_Milla_Shield", State(player));
		MillaShield shield = Game.Find<MillaShield>();
		Assert.Same(player, shield.parentObject);
		Assert.Equal(player.position.x + shield.holdDistance, shield.position.x, 1);
		Game.Run(1);
		Assert.Equal("State_Milla_ShieldRelease", State(player));
		Game.Run(10);
		Assert.Equal(1, Count<MillaShield>());
		Assert.True(shield.position.x > player.position.x + shield.holdDistance + 50);
	}

	// Guard spawns the master cube, whose energy turns the next attack into the super shield.
	[Fact]
	public void MillaCubeGivesTheSuperShield()
	{
		FPPlayer player = Play(FPCharacterID.MILLA);
		Game.Run(1, KeyCode.Space);
		Assert.Equal(1, Count<MillaMasterCube>());
		Assert.Equal(100, player.millaCubeEnergy);
		Game.Until(() => State(player) == "State_Ground", 60);
		Game.Run(1, KeyCode.X);
		MillaShield shield = Game.Find<MillaShield>();
		Assert.True(shield.superShield);
		Assert.Equal(10, shield.attackPower);
		Assert.Equal(0, player.millaCubeEnergy);
	}

	// Milla's other moves: jump held while falling floats on energy, attack from a crouch digs.
	[Fact]
	public void MillaFloatsOnEnergy()
	{
		FPPlayer player = Play(FPCharacterID.MILLA);
		Game.Until(() => State(player) == "State_Milla_Float", 60, KeyCode.Z);
		float energy = player.energy;
		Assert.True(energy < 96, "energy " + energy);
		Game.Run(10, KeyCode.Z);
		Assert.True(player.velocity.y > 0);
		Assert.Equal(energy - 10 * (0.9f - player.energyRecoverRate), player.energy, 1);
		Game.Until(() => player.onGround, 200);
		Game.Run(1);
		Assert.Equal(100, player.energy);
	}

	[Fact]
	public void MillaDigsFromACrouch()
	{
		FPPlayer player = Play(FPCharacterID.MILLA);
		Game.Run(5, KeyCode.DownArrow);
		Game.Run(1, KeyCode.DownArrow, KeyCode.X);
		Assert.Equal("State_Milla_Dig", State(player));
		Game.Run(2, KeyCode.DownArrow);
		Assert.Equal("Digging", player.currentAnimation);
	}

	// Special at full energy plays the freeze, whose clip (not the state) fires the freeze shot of her
	// faction; it uses all energy.
	[Fact]
	public void NeeraFreezeShot()
	{
		FPPlayer player = Play(FPCharacterID.NEERA);
		Game.Run(1, KeyCode.C);
		Assert.Equal("State_Neera_Freeze", State(player));
		Assert.Equal(0, Count<NeeraFreeze>());
		Game.Until(() => Count<NeeraFreeze>() == 1, 30);
		NeeraFreeze freeze = Game.Find<NeeraFreeze>();
		Assert.Same(player, freeze.parentObject);
		Assert.Equal(player.faction, freeze.faction);
		Assert.Equal(8, freeze.velocity.x);
		Assert.True(freeze.position.x > player.position.x);
		Assert.Equal(0, player.energy);
	}

	// Neera's specials up and down: the freeze rays (6 energy each) and four ice walls.
	[Theory]
	[InlineData(KeyCode.UpArrow, "SpecialUp")]
	[InlineData(KeyCode.DownArrow, "SpecialDown")]
	public void NeeraSpecialsUpAndDown(KeyCode aim, string animation)
	{
		FPPlayer player = Play(FPCharacterID.NEERA);
		Game.Run(2, aim);
		Game.Run(1, aim, KeyCode.C);
		Assert.Equal(animation, player.currentAnimation);
		Game.Run(20, aim);
		int walls = 0, rays = 0;
		foreach (ProjectileBasic shot in Object.FindObjectsOfType<ProjectileBasic>())
		{
			if (shot.explodeType == FPExplodeType.ICEWALL) walls++;
			else if (shot.velocity.y > 0) rays++;
		}
		if (aim == KeyCode.UpArrow)
		{
			Assert.True(rays >= 3, rays + " rays");
			Assert.True(player.energy < 100 - 6 * rays + 0.4f * 21);
		}
		else
		{
			Assert.Equal(4, walls);
			Assert.True(player.energy < 10);
		}
	}

	// Holding attack loops Neera's neutral attack, which shoots ice; jump in the air is her double jump.
	[Fact]
	public void NeeraHeldAttackShoots()
	{
		FPPlayer player = Play(FPCharacterID.NEERA);
		Game.Until(() => State(player) == "State_Neera_AttackNeutralPt2", 40, KeyCode.X);
		Game.Run(30, KeyCode.X);
		Assert.True(Count<ProjectileBasic>() >= 1);
		Assert.Equal("AttackStats_NeeraNeutral", player.attackStats.Method.Name);
	}

	// Attack from a held crouch, once the crouch clip has led into its loop, is her crouch attack, which
	// shoots on while held.
	[Fact]
	public void NeeraAttacksFromAHeldCrouch()
	{
		FPPlayer player = Play(FPCharacterID.NEERA);
		Game.Run(40, KeyCode.DownArrow);
		Game.Run(1, KeyCode.DownArrow, KeyCode.X);
		Assert.Equal("CrouchAttack", player.currentAnimation);
		Game.Until(() => player.currentAnimation == "CrouchAttack_Loop", 60, KeyCode.DownArrow, KeyCode.X);
		Game.Until(() => Count<ProjectileBasic>() > 0, 30, KeyCode.DownArrow, KeyCode.X);
	}

	[Fact]
	public void NeeraDoubleJump()
	{
		FPPlayer player = Play(FPCharacterID.NEERA);
		Game.Run(20, KeyCode.Z);
		Game.Run(1);
		Game.Run(1, KeyCode.Z);
		Assert.Equal("DoubleJump", player.currentAnimation);
		Assert.Equal(player.jumpStrength, player.velocity.y);
		Assert.Equal(1, Count<WhiteBurst>());
		Game.Run(1);
		Game.Run(1, KeyCode.Z);
		Assert.True(player.velocity.y < player.jumpStrength);
	}

	// Touching the star card ends the stage in the victory pose with a voice line.
	[Fact]
	public void StarCardGivesTheVictoryPose()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		player.position = new Vector2(2900, StageScene.HighGround + 32);
		Game.Until(() => State(player) == "State_Victory", 60, KeyCode.RightArrow);
		Game.Run(2);
		Assert.Equal("Victory", player.currentAnimation);
		Assert.Equal(0, player.groundVel);
		Assert.True(player.audioChannel[0].isPlaying);
	}

	// The bike is dropped as a disc in the victory pose, and Carol stands on foot.
	[Fact]
	public void BikeIsDroppedAtVictory()
	{
		FPPlayer player = Play(FPCharacterID.BIKECAROL);
		player.position = new Vector2(2900, StageScene.HighGround + 32);
		Game.Until(() => State(player) == "State_Victory", 60, KeyCode.RightArrow);
		Game.Run(1);
		Assert.Equal(FPCharacterID.CAROL, player.characterID);
		Assert.True(Game.Find<CarolJumpDisc>().animator.GetCurrentAnimatorStateInfo(0).IsName("Bike"));
		Assert.Equal(1, Count<CarolJumpDisc>());
	}

	// Opening the chest holds the item up.
	[Fact]
	public void ChestGivesTheItemGetPose()
	{
		FPPlayer player = Play(FPCharacterID.LILAC);
		player.position = new Vector2(730, StageScene.LowGround + 32);
		Game.Until(() => player.colliderWall != null, 60, KeyCode.RightArrow);
		Game.Until(() => State(player) == "State_ItemGet", 3, KeyCode.UpArrow);
		Game.Run(35);
		Assert.Equal("ItemGet", player.currentAnimation);
		Game.Until(() => State(player) == "State_Ground", 100);
	}
}
