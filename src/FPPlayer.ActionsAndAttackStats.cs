/*
 * Spawns player projectiles and effects, adjusts movement and water physics, routes sound and
 * voice clips to audio channels, sets per-attack combat stats, and runs the init and ground
 * states. Each AttackStats_ method overwrites the base power, hitstun, enemy invulnerability time,
 * knockback and sound id, then calls AttackModifier last so the multipliers scale the power it
 * just set. State_Init and State_Ground are assigned to the state field and run once per update;
 * State_Ground chooses jumping, looking up, crouching or a movement animation, then hands off to
 * the character's ground moves, or switches to State_InAir when not grounded.
 */
using UnityEngine;
#pragma warning disable 0219

public partial class FPPlayer
{
	/// <summary>
	/// Fires a projectile at speed 16 along the player's angle, then adds a screen shake, a random
	/// sparkle and two mirrored sparks; at angle 0 the velocity is (0, 16), at angle 90 it is (-16,
	/// 0).
	/// </summary>
	public void Action_NeeraFreezeRay (RuntimeAnimatorController projectileAnimator)
	{
		ProjectileBasic newProjectile = (ProjectileBasic)FPStage.CreateStageObject (ProjectileBasic.classID, position.x, position.y);
		// 0.017453292 is pi/180, converting the angle in degrees to radians for Mathf.Sin and
		// Mathf.Cos.
		newProjectile.velocity.x = (Mathf.Sin (0.017453292f * angle) * -16f);
		newProjectile.velocity.y = (Mathf.Cos (0.017453292f * angle) * 16f);
		newProjectile.animatorController = projectileAnimator;
		newProjectile.animator = newProjectile.GetComponent<Animator> ();
		newProjectile.animator.runtimeAnimatorController = newProjectile.animatorController;
		newProjectile.direction = direction;
		newProjectile.angle = angle;
		newProjectile.explodeType = FPExplodeType.WHITEBURST;
		newProjectile.sfxExplode = null;
		newProjectile.parentObject = this;
		newProjectile.faction = faction;
		newProjectile.GetComponent<SpriteRenderer>().sortingOrder = 1;
		
		Action_ScreenShake (4f);
		FPStage.CreateStageObject (Sparkle.classID, position.x + Random.Range (-60f, 60f), position.y + Random.Range (-60f, 60f));
		
		// The two sparks are mirror images, because the second reuses sparkDist with sparkRange
		// negated. Example at angle 0 with sparkRange -40 and sparkDist 20: the first spark spawns
		// near (x-43.5, y+19.7) with velocity (-3.5, 19.7), and the second near (x+43.5, y+19.7)
		// with velocity (3.5, 19.7).
		float sparkRange = Random.Range (-60f, -30f);
		float sparkDist = Random.Range (10f, 30f);
		float sparkRangeX = Mathf.Sin (0.017453292f * (angle - sparkRange*0.25f)) * -sparkDist;
		float sparkRangeY = Mathf.Cos (0.017453292f * (angle - sparkRange*0.25f)) * sparkDist;
		
		Spark newSpark = (Spark)FPStage.CreateStageObject (Spark.classID, position.x + (Mathf.Cos (0.017453292f * angle) * sparkRange) + sparkRangeX, position.y + (Mathf.Sin (0.017453292f * angle) * sparkRange) + sparkRangeY);
		newSpark.velocity.x = sparkRangeX;
		newSpark.velocity.y = sparkRangeY;
		
		newSpark.scale.x = 0.5f;
		newSpark.scale.y = 0.5f;
		
		sparkRange *= -1;
		sparkRangeX = Mathf.Sin (0.017453292f * (angle - sparkRange*0.25f)) * -sparkDist;
		sparkRangeY = Mathf.Cos (0.017453292f * (angle - sparkRange*0.25f)) * sparkDist;
		
		Spark newSpark2 = (Spark)FPStage.CreateStageObject (Spark.classID, position.x + (Mathf.Cos (0.017453292f * angle) * sparkRange) + sparkRangeX, position.y + (Mathf.Sin (0.017453292f * angle) * sparkRange) + sparkRangeY);
		newSpark2.velocity.x = sparkRangeX;
		newSpark2.velocity.y = sparkRangeY;
		
		newSpark2.scale.x = 0.5f;
		newSpark2.scale.y = 0.5f;
		
		// Each shot costs 6 energy; unlike the freeze and slam moves, this one does not empty the
		// meter.
		energy -= 6;
		
		// Stun is only set when none is running, so firing never shortens an existing stun; the
		// length comes from whichever AttackStats method ran last.
		if (hitStun <= 0) { hitStun = attackHitstun; }
	}
	
	/// <summary>
	/// Spawns the freeze projectile 32 units ahead and 8 units along the perpendicular, both
	/// rotated by the player's angle; at angle 0 that is (x-32, y+8) facing left or (x+32, y+8)
	/// facing right.
	/// </summary>
	public void Action_NeeraFreeze (AudioClip sound)
	{
		NeeraFreeze freeze;
		if (direction == FPDirection.FACING_LEFT)
		{
			freeze = (NeeraFreeze)FPStage.CreateStageObject (NeeraFreeze.classID, position.x - (Mathf.Cos (0.017453292f * angle) * 32) + (Mathf.Sin (0.017453292f * angle) * 8), position.y + (Mathf.Cos (0.017453292f * angle) * 8) - (Mathf.Sin (0.017453292f * angle) * 32));
			freeze.velocity.x = (Mathf.Cos (0.017453292f * angle) * -8);
			freeze.velocity.y = (Mathf.Sin (0.017453292f * angle) * -8);
			// Half of the player's horizontal speed is added only when it points the way the shot
			// travels, so moving backwards never slows the shot; facing right at velocity.x 6
			// gives a speed of 8 + 3 = 11.
			freeze.velocity.x += Mathf.Min (0, velocity.x * 0.5f);
		}
		else
		{
			freeze = (NeeraFreeze)FPStage.CreateStageObject (NeeraFreeze.classID, position.x + (Mathf.Cos (0.017453292f * angle) * 32) + (Mathf.Sin (0.017453292f * angle) * 8), position.y + (Mathf.Cos (0.017453292f * angle) * 8) + (Mathf.Sin (0.017453292f * angle) * 32));
			freeze.velocity.x = (Mathf.Cos (0.017453292f * angle) * 8);
			freeze.velocity.y = (Mathf.Sin (0.017453292f * angle) * 8);
			freeze.velocity.x += Mathf.Max (0, velocity.x * 0.5f);
		}
		freeze.direction = direction;
		freeze.angle = angle;
		freeze.gravityStrength = 0f;
		freeze.explodeTimer = 120;
		freeze.parentObject = this;
		freeze.faction = faction;
		
		// Uses up the whole energy meter and plays the clip on the channel that Action_StopSound
		// does not stop.
		energy = 0;
		Action_PlaySoundUninterruptable (sound);
	}
	
	public void Action_NeeraSlam (RuntimeAnimatorController projectileAnimator)
	{
		// The spawn point is 40 units ahead of the player and 12 below, rotated by the player's
		// angle.
		float x = 40;
		float y = -12;
		// Four ice walls fan out. The launch angle for wall i is i * 15 + 25 degrees, and
		// horizontal speed drops 8, 6, 4, 2 while vertical speed
		// alternates between 9 and 12.
		for (int i = 0; i < 4; i++)
		{
			float velX, velY;
			if (onGround)
			{
				velX = (Mathf.Cos (0.017453292f * (i * 15f + 25f))) * (8 - i * 2);
				velY = (Mathf.Sin (0.017453292f * (i * 15f + 25f))) * (9 + (i % 2) * 3);
			}
			else
			{
				velX = (Mathf.Cos (0.017453292f * (i * 15f + 25f))) * (8 - i * 2);
				// In the air, every wall launches 3 units per frame slower vertically than it does
				// on the ground.
				velY = ((Mathf.Sin (0.017453292f * (i * 15f + 25f))) * (9 + (i % 2) * 3)) - 3;
			}
			ProjectileBasic icewall;
			if (direction == FPDirection.FACING_LEFT)
			{
				icewall = (ProjectileBasic)FPStage.CreateStageObject (ProjectileBasic.classID, position.x - (Mathf.Cos (0.017453292f * angle) * x) + (Mathf.Sin (0.017453292f * angle) * y), position.y + (Mathf.Cos (0.017453292f * angle) * y) - (Mathf.Sin (0.017453292f * angle) * x));
				// Rotates the local (velX, velY) by the player's angle; facing left negates velX
				// so the fan opens the other way.
				icewall.velocity.x = (Mathf.Cos (0.017453292f * angle) * -velX) - (Mathf.Sin (0.017453292f * angle) * velY);
				icewall.velocity.y = (Mathf.Sin (0.017453292f * angle) * -velX) + (Mathf.Cos (0.017453292f * angle) * velY);
				// Probes 16 units further out for terrain with an 8-radius circle, then moves
				// back. On a hit the horizontal speed is reversed and doubled, so walls spawned
				// against a wall fly back: wall 0 at angle 0 goes from about 7.25 to -14.5.
				icewall.position.x -= 16;
				if (FPCollision.CheckTerrainCircle (icewall, 8f))
				{
					icewall.velocity.x *= -2;
				}
				icewall.position.x += 16;
			}
			else
			{
				icewall = (ProjectileBasic)FPStage.CreateStageObject (ProjectileBasic.classID, position.x + (Mathf.Cos (0.017453292f * angle) * x) + (Mathf.Sin (0.017453292f * angle) * y), position.y + (Mathf.Cos (0.017453292f * angle) * y) + (Mathf.Sin (0.017453292f * angle) * x));
				icewall.velocity.x = (Mathf.Cos (0.017453292f * angle) * velX) - (Mathf.Sin (0.017453292f * angle) * velY);
				icewall.velocity.y = (Mathf.Sin (0.017453292f * angle) * velX) + (Mathf.Cos (0.017453292f * angle) * velY);
				icewall.position.x += 16;
				if (FPCollision.CheckTerrainCircle (icewall, 8f))
				{
					icewall.velocity.x *= -2;
				}
				icewall.position.x -= 16;
			}
			icewall.animatorController = projectileAnimator;
			icewall.animator = icewall.GetComponent<Animator> ();
			icewall.animator.runtimeAnimatorController = icewall.animatorController;
			icewall.direction = direction;
			icewall.angle = angle;
			icewall.explodeType = FPExplodeType.ICEWALL;
			icewall.parentObject = this;
			icewall.faction = faction;
			// Waits 8 before the walls can collide, so they can clear the player first.
			icewall.timeBeforeCollisions = 8;
		}
		energy = 0;
	}
	
	/// <summary>
	/// A dashSpeed of 0 acts as a brake that halves both ground and air horizontal speed. Any other
	/// value is added in the facing direction, to groundVel when grounded or to velocity.x when
	/// airborne, so a negative value pushes backwards.
	/// </summary>
	public void Action_ForwardDash (float dashSpeed)
	{
		if (dashSpeed == 0)
		{
			groundVel *= 0.5f;
			velocity.x *= 0.5f;
		}
		else if (direction == FPDirection.FACING_RIGHT)
		{
			if (onGround)
			{
				groundVel += dashSpeed;
			}
			else
			{
				velocity.x += dashSpeed;
			}
		}
		else
		{
			if (onGround)
			{
				groundVel -= dashSpeed;
			}
			else
			{
				velocity.x -= dashSpeed;
			}
		}
	}
	
	public void Action_ScreenShake (float intensity)
	{
		// Taking the maximum keeps a weaker shake request from cutting short a stronger shake that
		// is still running.
		screenShake = Mathf.Max (screenShake, intensity);
	}
	
	/// <summary>
	/// A non-null surface switches to the slower water movement values; null restores the land
	/// values. In both cases air acceleration is twice the ground acceleration, and the surface is
	/// stored last.
	/// </summary>
	public void Action_SetWaterFlag (FPBaseObject surface)
	{
		if (surface != null)
		{
			acceleration = 0.08531250f;
			airAceleration = acceleration * 2;
			topSpeed = 6;
			jumpStrength = 9;
			jumpRelease = 3;
			// Halves vertical speed on entry, so the player enters the water more slowly.
			velocity.y *= 0.5f;
		}
		else
		{
			acceleration = 0.11062500f;
			airAceleration = acceleration * 2;
			topSpeed = 7.5f;
			jumpStrength = 10.5f;
			jumpRelease = 4.5f;
			// Leaving the water while swimming throws the player upward at 9 in the jump animation
			// and clears the jump ability flag.
			if (state == State_Swimming)
			{
				state = State_InAir;
				velocity.y = 9;
				SetPlayerAnimation ("Jumping");
				jumpAbilityFlag = false;
			}
		}
		targetWaterSurface = surface;
	}
	
	/// <summary>
	/// Runs only with at least one of the five elemental charms active. It adds 2 shield health,
	/// capped at the truncated healthMax, spawns an orb 60 units above the player, and picks the
	/// shield type from the equipped charms.
	/// </summary>
	private void Action_SpawnShieldOrb ()
	{
		if (IsPowerupActive (FPPowerup.WOOD_CHARM, FPPowerup.EARTH_CHARM, FPPowerup.WATER_CHARM)
		    || IsPowerupActive (FPPowerup.FIRE_CHARM, FPPowerup.METAL_CHARM))
		{
			shieldHealth = Mathf.Min (shieldHealth + 2, (int)healthMax);
			
			ShieldOrb orb = (ShieldOrb)FPStage.CreateStageObject (ShieldOrb.classID, position.x, position.y + 60);
			orb.spawnLocation = this;
			orb.parentObject = this;
			
			// Every slot is scanned, so if several charms are equipped, the last one in the
			// powerups array decides shieldID and the orb animation.
			for (int i = 0; i < powerups.Length; i++)
			{
				switch (powerups[i])
				{
				case FPPowerup.WOOD_CHARM:
					shieldID = SHIELD_WOOD;
					orb.animator.Play ("Wood", 0, 0f);
					break;
				case FPPowerup.EARTH_CHARM:
					shieldID = SHIELD_EARTH;
					orb.animator.Play ("Earth", 0, 0f);
					break;
				case FPPowerup.WATER_CHARM:
					shieldID = SHIELD_WATER;
					orb.animator.Play ("Water", 0, 0f);
					break;
				case FPPowerup.FIRE_CHARM:
					shieldID = SHIELD_FIRE;
					orb.animator.Play ("Fire", 0, 0f);
					break;
				case FPPowerup.METAL_CHARM:
					shieldID = SHIELD_METAL;
					orb.animator.Play ("Metal", 0, 0f);
					break;
				}
			}
		}
	}
	
	public void Action_PlaySound (AudioClip sfxClip)
	{
		if (sfxClip == null)
			return;
		if (this == null)
			return;
		// Attack sounds share CHANNEL_ATTACKSFX, which Action_StopSound silences;
		// Action_PlaySoundUninterruptable uses CHANNEL_SFX, which no method here stops.
		audioChannel[CHANNEL_ATTACKSFX].PlayOneShot (sfxClip);
	}
	
	public void Action_PlaySoundUninterruptable (AudioClip sfxClip)
	{
		if (sfxClip == null)
			return;
		if (this == null)
			return;
		audioChannel[CHANNEL_SFX].PlayOneShot (sfxClip);
	}
	
	public void Action_PlaySoundCarolAttack ()
	{
		AudioClip[] sfxArray = new AudioClip[] {sfxCarolAttack1,sfxCarolAttack2,sfxCarolAttack3};
		// The int overload of Random.Range excludes its upper bound, so id is 0, 1 or 2.
		int id = Random.Range (0, sfxArray.Length);
		if (sfxArray[id] == null)
			return;
		if (this == null)
			return;
		audioChannel[CHANNEL_ATTACKSFX].PlayOneShot (sfxArray[id]);
	}
	
	public void Action_StopSound ()
	{
		audioChannel[CHANNEL_ATTACKSFX].Stop ();
	}
	
	public void Action_PlayVoice (AudioClip voiceClip)
	{
		// Voice lines are skipped while isTalking is set.
		if (isTalking || voiceClip == null)
			return;
		if (this == null)
			return;
		// The voice channel is stopped before each new line, so voice clips never overlap.
		audioChannel[CHANNEL_VOICE].Stop ();
		audioChannel[CHANNEL_VOICE].PlayOneShot (voiceClip);
	}
	
	public void Action_PlayVoiceArray (string voiceArray)
	{
		if (isTalking || voiceArray == null)
			return;
		if (this == null)
			return;
		audioChannel[CHANNEL_VOICE].Stop ();
		// The channel has already been stopped at this point, so an unrecognised key leaves the
		// voice channel silent. Each known key plays a random clip from its array.
		switch (voiceArray)
		{
		case "Attack":
			int rndClip = Random.Range (0, vaAttack.Length);
			audioChannel[CHANNEL_VOICE].PlayOneShot (vaAttack[rndClip]);
			break;
		case "HardAttack":
			rndClip = Random.Range (0, vaHardAttack.Length);
			audioChannel[CHANNEL_VOICE].PlayOneShot (vaHardAttack[rndClip]);
			break;
		case "SpecialA":
			rndClip = Random.Range (0, vaSpecialA.Length);
			audioChannel[CHANNEL_VOICE].PlayOneShot (vaSpecialA[rndClip]);
			break;
		case "SpecialB":
			rndClip = Random.Range (0, vaSpecialB.Length);
			audioChannel[CHANNEL_VOICE].PlayOneShot (vaSpecialB[rndClip]);
			break;
		case "Clear":
			rndClip = Random.Range (0, vaClear.Length);
			audioChannel[CHANNEL_VOICE].PlayOneShot (vaClear[rndClip]);
			break;
		case "ItemGet":
			rndClip = Random.Range (0, vaItemGet.Length);
			audioChannel[CHANNEL_VOICE].PlayOneShot (vaItemGet[rndClip]);
			break;
		}
	}
	
	public void Action_StopVoice ()
	{
		audioChannel[CHANNEL_VOICE].Stop ();
	}
	
	/// <summary>
	/// Multiplies the attackPower just set by a stat method, so calling it twice would compound the
	/// multipliers. The ATTACK_UP powerup (x1.2) takes priority over potions; potions are used only
	/// without it, at 4% each, so 3 potions give x1.12. PAYBACK_RING at 0 lives stacks on top: base
	/// 5 with both gives 5 x 1.2 x 1.25 = 7.5.
	/// </summary>
	private void AttackModifier ()
	{
		if (IsPowerupActive (FPPowerup.ATTACK_UP))
		{
			attackPower *= 1.2f;
		}
		else if (potions[FPSaveManager.POTION_ATTACK_UP] > 0)
		{
			attackPower *= 1 + (potions[FPSaveManager.POTION_ATTACK_UP] * 0.04f);
		}
		if (IsPowerupActive (FPPowerup.PAYBACK_RING) && lives <= 0)
		{
			attackPower *= 1.25f;
		}
	}
	
	private void AttackStats_Idle ()
	{
		// The only stat set with no knockback in either axis.
		attackPower = 2;
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		attackKnockback.x = 0;
		attackKnockback.y = 0;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_HairWhip ()
	{
		attackPower = 3;
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		// Horizontal knockback is 1.5 times the previous horizontal speed, with a floor of 4.5,
		// and is mirrored when facing left. A previous speed of -6 gives 9, which becomes -9
		// facing left; a speed of 2 gives 3, so the floor of 4.5 is used.
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_Cyclone ()
	{
		attackPower = 2;
		attackHitstun = 3;
		attackEnemyInvTime = 6f;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 1.5f);
		// A grounded cyclone adds no vertical knockback; in the air it passes on half the previous
		// vertical speed.
		if (onGround)
		{
			attackKnockback.y = 0;
		}
		else
		{
			attackKnockback.y = prevVelocity.y * 0.5f;
		}
		attackSfx = 4;
		AttackModifier ();
	}
	
	private void AttackStats_Dragonboost ()
	{
		attackPower = 5;
		attackHitstun = 4;
		attackEnemyInvTime = 6f;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 6;
		AttackModifier ();
	}
	
	private void AttackStats_Divekick ()
	{
		attackPower = 2;
		attackHitstun = 4;
		attackEnemyInvTime = 6f;
		// Knockback comes straight from the previous velocity with its sign kept: half the
		// horizontal speed and all of the vertical speed, with no minimum.
		attackKnockback.x = prevVelocity.x * 0.5f;
		attackKnockback.y = prevVelocity.y;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_Blink ()
	{
		// High power with no hitstun and a long invulnerability time. Horizontal knockback uses
		// only 0.375 of the previous speed, so a speed of 16 gives 6, and anything below 12 falls
		// to the 4.5 floor.
		attackPower = 8;
		attackHitstun = 0;
		attackEnemyInvTime = 10f;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 0.375f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 5;
		AttackModifier ();
	}
	
	protected void AttackStats_CarolPunch ()
	{
		attackPower = 3;
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_CarolAttackUp ()
	{
		attackPower = 5;
		attackHitstun = 4;
		attackEnemyInvTime = 20;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		// Adds a fixed 2 on top of half the previous vertical speed.
		attackKnockback.y = prevVelocity.y * 0.5f + 2;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_CarolAttackDown ()
	{
		attackPower = 5;
		attackHitstun = 5;
		attackEnemyInvTime = 20;
		// The +3 is added before the floor is applied: at rest this gives 3, so the floor of 4.5
		// is used, while a previous speed of 4 gives 9.
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f) + 3, 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 7;
		AttackModifier ();
	}
	
	protected void AttackStats_CarolRoll ()
	{
		attackPower = 2;
		attackHitstun = 3;
		attackEnemyInvTime = 6f;
		// Rolling uses a higher knockback floor of 6.
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 6f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 7;
		AttackModifier ();
	}
	
	private void AttackStats_MillaGroundAttack ()
	{
		attackPower = 4;
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_MillaAirAttack ()
	{
		attackPower = 2;
		attackHitstun = 2;
		// A very short enemy invulnerability time of 2.
		attackEnemyInvTime = 2;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 7;
		AttackModifier ();
	}
	
	private void AttackStats_NeeraNeutral ()
	{
		attackPower = 4;
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_NeeraForward ()
	{
		attackPower = 6;
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		// Forward has the highest horizontal knockback floor here, 7.
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x * 1.5f), 7);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = prevVelocity.y * 0.5f;
		attackSfx = 5;
		AttackModifier ();
	}
	
	private void AttackStats_NeeraUp ()
	{
		attackPower = 3;
		attackHitstun = 3;
		attackEnemyInvTime = 4;
		// Uses the previous horizontal speed unscaled, and adds 7 upward to half the previous
		// vertical speed.
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = (prevVelocity.y * 0.5f) + 7;
		attackSfx = 4;
		AttackModifier ();
	}
	
	private void AttackStats_NeeraDown ()
	{
		// The strongest base power here, with vertical knockback shifted 10 downward.
		attackPower = 10;
		attackHitstun = 5;
		attackEnemyInvTime = 10f;
		attackKnockback.x = Mathf.Max (Mathf.Abs (prevVelocity.x), 4.5f);
		if (direction == FPDirection.FACING_LEFT)
		{
			attackKnockback.x = -attackKnockback.x;
		}
		attackKnockback.y = (prevVelocity.y * 0.5f) - 10;
		attackSfx = 6;
		AttackModifier ();
	}
	
	
	//States
	public void State_Init ()
	{
		// While initialising, only the object named "Player 1" is pinned to the checkpoint
		// position.
		if (name == "Player 1") {
			position = FPStage.checkpointPos;
		}
		
		// After genericTimer passes 8 in stage time, the timer is reset and the player drops into
		// the air state.
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 8.0f)
		{
			genericTimer = 0;
			state = State_InAir;
		}
	}

	/// <summary>
	/// Ground state, run once per update while in contact with the ground.
	/// </summary>
	public void State_Ground ()
	{
		// pushTimer grows only while a direction is held and ground speed stays under 0.25; it
		// drives the Pushing animation once it reaches 2.0.
		if (input.left || input.right)
		{
			if (Mathf.Abs (groundVel) < 0.25f)
			{
				pushTimer += FPStage.deltaTime;
			}
			else
			{
				pushTimer = 0;
			}
		}
		else
		{
			pushTimer = 0;
		}
		ApplyGroundForces ();
		if (!airDrag)
		{
			airDrag = true;
		}
		if (onGround)
		{
			// Slopes within 5 degrees of level are flattened to angle 0.
			if ((groundAngle > 5) && (groundAngle < 355)) { angle = groundAngle; }
			else { angle = 0; }

			jumpReleaseFlag = false;
			jumpAbilityFlag = false;

			// A buffered jump triggers only if jump is still held when the player lands.
			if (input.jumpPress || (jumpBuffer > 0 && input.jumpHold))
			{
				SetPlayerAnimation ("Jumping");
				Action_Jump ();
			}
			else if (input.up && (groundVel == 0) && (currentAnimation != "Sit" && currentAnimation != "Sit_Loop"))
			{
				SetPlayerAnimation ("LookUp");
				genericTimer = 0;

				state = State_LookUp;
				idleTimer = 0;
			}
			else if (input.down && !input.left && !input.right && Mathf.Abs (groundVel) <= 3 && (currentAnimation != "Sit" && currentAnimation != "Sit_Loop"))
			{
				// Crouching needs down with no horizontal input, a ground speed of 3 or less, and
				// the player not sitting.
				SetPlayerAnimation ("Crouching");
				genericTimer = 0;
				
				state = State_Crouching;
				idleTimer = 0;
			}
			else
			{
				if (pushTimer >= 2.0f)
				{
					SetPlayerAnimation ("Pushing");
					idleTimer = 0;
				}
				else if (skidTimer > 0)
				{
					skidTimer -= FPStage.deltaTime;
					SetPlayerAnimation ("Skidding");
					// While skidding, dust spawns on frames where skidTimer modulo 2.5 is above 1:
					// at 4.0 the remainder is 1.5, so dust spawns, while at 3.4 it is 0.9, so none
					// does.
					if (Mathf.Repeat (skidTimer, 2.5f) > 1.0f)
					{
						Dust dust = (Dust)FPStage.CreateStageObject (Dust.classID, position.x, position.y);
						dust.parentObject = this;
						dust.xOffset = 0;
						dust.yOffset = -32;
						dust.velocity = new Vector2 (0, 0);
						dust.scale = new Vector3 (1, 1, 1);
					}
				}
				else if (groundVel == 0)
				{
					// Standing still resets the walk/run switch point to topSpeed.
					runThreshold = topSpeed;
					if (animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose1") || animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose2") || animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose3") || animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose4"))
					{
						// Once an idle pose has played through, the player returns to Idle; for
						// Lilac the child animator's idle loop also restarts.
						if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1)
						{
							SetPlayerAnimation ("Idle");
							if (childAnimator != null && characterID == FPCharacterID.LILAC)
							{
								childAnimator.Play ("Idle_Loop", -1, 0);
							}
						}
					}
					else if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose1") && !animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose2") && !animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose3") && !animator.GetCurrentAnimatorStateInfo (0).IsName ("IdlePose4"))
					{
						if (currentAnimation != "Sit" && currentAnimation != "Sit_Loop")
						{
							// A negative idleTimer holds the fight stance; Milla enters it through
							// FightStance_In, while the other characters go straight to
							// FightStance.
							if (idleTimer < 0)
							{
								if (currentAnimation != "FightStance" && currentAnimation != "FightStance_In" && characterID == FPCharacterID.MILLA)
								{
									SetPlayerAnimation ("FightStance_In");
								}
								else if ((currentAnimation == "FightStance_In" && animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) || currentAnimation != "FightStance_In")
								{
									SetPlayerAnimation ("FightStance");
								}
							}
							else if (currentAnimation == "FightStance" && idleTimer >= 0 && animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1)
							{
								if (characterID != FPCharacterID.MILLA)
								{
									SetPlayerAnimation ("Idle");
								}
								else
								{
									SetPlayerAnimation ("FightStance_Out");
								}
							}
							else if (currentAnimation == "FightStance_Out" && animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1)
							{
								SetPlayerAnimation ("Idle");
							}
							else if (currentAnimation != "FightStance" && currentAnimation != "FightStance_Out")
							{
								// idleTimer only counts up while the player is in plain Idle.
								SetPlayerAnimation ("Idle");
								idleTimer += FPStage.deltaTime;
								
								if (childAnimator != null)
								{
									if (childAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle_Loop"))
									{
										if (!childAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle"))
										{
											// Keeps the child idle loop in step with the main
											// animator's normalized time, plus 0.025.
											childAnimator.Play ("Idle_Loop", -1, (animator.GetCurrentAnimatorStateInfo (0).normalizedTime + 0.025f));
										}
									}
								}
							}
						}
					}

					// After more than 600 of idle time the next pose in the cycle plays. Past
					// idlePoses, odd counts map to pose 1 and even counts to pose 3, so with 4
					// poses the fifth is IdlePose1 and the sixth IdlePose3. With stage time
					// disabled, only pose 1 is used.
					if (idleTimer > 600)
					{
						idleTimer = 0;
						nextIdlePose++;
						int pose = nextIdlePose;

						if (pose > idlePoses)
						{
							if (pose % 2 == 1) { pose = 1; }
							else { pose = 3; }
						}
						if (!FPStage.timeEnabled) { pose = 1; }
						
						SetPlayerAnimation ("IdlePose" + pose);
						if (childAnimator != null) { childAnimator.Play ("IdlePose" + pose); }
					}
					
					if (!mustRotate)
					{
						// Unless mustRotate is set, a standing angle within 3 degrees of level
						// snaps to 0.
						if (angle < 3.0f || angle > 357.0f) angle = 0;
					}
				}
				else
				{
					// Moving clears positive idle time but keeps a negative fight-stance value,
					// and restarts the pose cycle.
					idleTimer = Mathf.Min (idleTimer, 0);
					nextIdlePose = 0;
					
					if (currentAnimation == "Blink")
					{
						animator.speed = 1;
						// Blink holds its animation until 60% has played before switching to
						// Running.
						if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.6f)
						{
							SetPlayerAnimation ("Running");
						}
					}
					else if (groundVel > 0)
					{
						// Lilac holding the opposite direction while sliding the other way
						// moonwalks; other characters turn to face the input instead.
						if (direction == FPDirection.FACING_LEFT && input.right && !input.left && characterID == FPCharacterID.LILAC)
						{
							SetPlayerAnimation ("Moonwalk");
							animator.speed = 1 + ((groundVel - topSpeed) * 0.125f);
							runThreshold = topSpeed - 1;
						}
						else if (direction == FPDirection.FACING_LEFT && input.right && !input.left)
						{
							direction = FPDirection.FACING_RIGHT;
						}
						else if (characterID == FPCharacterID.BIKECAROL && input.down)
						{
							SetPlayerAnimation ("Crouching");
						}
						else if (groundVel > 14)
						{
							SetPlayerAnimation ("TopSpeed");
						}
						else if (groundVel < runThreshold)
						{
							SetPlayerAnimation ("Walking");
							
							if (characterID != FPCharacterID.BIKECAROL)
							{
								// Walk animation speed is 1 + groundVel/4, so a ground speed of 4
								// plays it at double speed.
								animator.speed = 1 + (groundVel * 0.25f);
							}
							runThreshold = topSpeed;
						}
						else
						{
							SetPlayerAnimation ("Running");
							
							if (characterID != FPCharacterID.BIKECAROL)
							{
								// Run animation speed is 1 + (speed - topSpeed)/8, so a speed of
								// 11.5 with topSpeed 7.5 plays at 1.5.
								animator.speed = 1 + ((groundVel - topSpeed) * 0.125f);
							}
							runThreshold = topSpeed - 1;
						}
					}
					else
					{
						if (direction == FPDirection.FACING_RIGHT && input.left && !input.right && characterID == FPCharacterID.LILAC)
						{
							SetPlayerAnimation ("Moonwalk");
							animator.speed = 1 + ((-groundVel - topSpeed) * 0.125f);
							runThreshold = topSpeed - 1;
						}
						else if (direction == FPDirection.FACING_RIGHT && input.left && !input.right)
						{
							direction = FPDirection.FACING_LEFT;
						}
						else if (characterID == FPCharacterID.BIKECAROL && input.down)
						{
							SetPlayerAnimation ("Crouching");
						}
						else if (groundVel < -14)
						{
							SetPlayerAnimation ("TopSpeed");
						}
						else if (groundVel > -runThreshold)
						{
							SetPlayerAnimation ("Walking");
							
							if (characterID != FPCharacterID.BIKECAROL)
							{
								animator.speed = 1 + (groundVel * -0.25f);
							}
							runThreshold = topSpeed;
						}
						else
						{
							SetPlayerAnimation ("Running");
							
							if (characterID != FPCharacterID.BIKECAROL)
							{
								animator.speed = 1 + ((-groundVel - topSpeed) * 0.125f);
							}
							runThreshold = topSpeed - 1;
						}
					}
				}

				// Character-specific ground moves run after the animation choice, but not on a
				// frame where a jump, look-up or crouch was started.
				switch (characterID)
				{
				case FPCharacterID.LILAC:
					Action_Lilac_GroundMoves ();
					break;
				case FPCharacterID.CAROL:
					Action_Carol_GroundMoves ();
					break;
				case FPCharacterID.BIKECAROL:
					Action_Carol_GroundMoves ();
					break;
				case FPCharacterID.MILLA:
					Action_Milla_GroundMoves ();
					break;
				case FPCharacterID.NEERA:
					Action_Neera_GroundMoves ();
					break;
				}
			}
		}
		else
		{
			// On losing the ground, the skid and push timers are cleared, the state changes, and
			// gravity is applied this frame so there is no gap without it.
			skidTimer = 0;
			pushTimer = 0;
			
			state = State_InAir;
			ApplyGravityForce ();
		}
		// The child animator's speed is copied from the main animator every frame.
		SetChildAnimatorSpeed (animator.speed);

		// The shield orb spawns once, on the first grounded frame where idleTimer is at least -30;
		// charmActivated is never reset here.
		if (idleTimer >= -30 && !charmActivated)
		{
			charmActivated = true;
			Action_SpawnShieldOrb ();
		}
	}
}
