/*
 * Per-frame state handlers and input-driven actions for the player's character-specific moves: a
 * timed cyclone spin, a short blink dash, and Carol's ground and air move sets with punch combos,
 * guard or boost, wall cling, and the jump-disc throw and warp. Each State_ method is assigned to
 * `state` and runs once per frame: it reads `input`, changes velocity or groundVel, picks an
 * animation, and switches `state` when a timer or the animation's progress runs out. genericTimer,
 * combo, nextAttack and jumpAbilityFlag are shared by all of these states, so each transition
 * resets the ones the next state reads. The throw state spawns a CarolJumpDisc owned by this
 * player; the move handlers later scan for those discs and call Action_Carol_JumpDiscWarp, which
 * marks the disc and moves the player into State_Carol_JumpDiscWarp.
 */
using System;
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	public void State_Lilac_Cyclone()
	{
		// Touching water ends the cyclone at once, even mid-spin, and hands control to swimming
		// with the voice stopped.
		if (targetWaterSurface != null)
		{
			state = State_Swimming;
			Action_StopVoice();
			return;
		}
		if (onGround)
		{
			// A jump press on the ground replaces ground forces for this frame, but ground moves
			// are still checked afterwards in the same frame.
			if (input.jumpPress)
			{
				Action_CycloneJump();
			}
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
			Action_Lilac_GroundMoves();
			// Landing clears jumpAbilityFlag, so the air ability can be used again after the next
			// takeoff.
			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			if (targetWaterSurface != null)
			{
				ApplyWaterForces();
			}
			RotatePlayerUpright();
			Action_Lilac_AirMoves();
		}
		// Fires while genericTimer is in [0,1), [16,17) and so on, giving about one sparkle per 16
		// time units, placed at random in a 64 by 48 box centred on the player.
		if (Mathf.Repeat(genericTimer, 16f) < 1f)
		{
			FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-32f, 32f), position.y + UnityEngine.Random.Range(-24f, 24f));
		}
		if (velocity.x < 0f)
		{
			attackKnockback.x = 0f - attackKnockback.x;
		}
		// Unless down is held, 0.225 is added to the gravity term each frame; holding down leaves
		// gravityStrength alone.
		if (!input.down)
		{
			velocity.y += (gravityStrength + 0.225f) * FPStage.deltaTime;
		}
		else
		{
			velocity.y += gravityStrength * FPStage.deltaTime;
		}
		// Falling speed is clamped at 24 per frame.
		if (velocity.y < -24f)
		{
			velocity.y = -24f;
		}
		// quadrant is forced to 0 every frame, so the spin always uses floor orientation.
		quadrant = 0;
		// Holding up while airborne caps descent at 3, which turns the spin into a slow glide.
		if (!onGround && input.up && velocity.y < -3f)
		{
			velocity.y = -3f;
		}
		// The spin lasts 80 time units. childSprite.angle sweeps from 20 down to 20 - 0.5 * 80 =
		// -20. The main animator slows by 0.01 per unit until it reaches 0.25 (from 1.0 this takes
		// 75 units), and the child animator slows at half that rate. Only the main animator's
		// speed is checked.
		if (genericTimer < 80f)
		{
			genericTimer += FPStage.deltaTime;
			SetPlayerAnimation("Cyclone", 0f, 0f);
			childSprite.angle = 20f - 0.5f * genericTimer;
			if (animator.speed > 0.25f)
			{
				animator.speed -= FPStage.deltaTime * 0.01f;
				childAnimator.speed -= FPStage.deltaTime * 0.005f;
			}
		}
		else
		{
			// When the spin ends, the timer is reset and the player is put in the air state with
			// the jump animation, even if grounded.
			genericTimer = 0f;
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			state = State_InAir;
		}
	}

	/// <summary>
	/// The blink lasts 4 time units, or ends early on wall contact. Super armor is set again on
	/// every frame it runs.
	/// </summary>
	public void State_Lilac_Blink()
	{
		SetPlayerAnimation("Blink", 0f, 0f);
		genericTimer += FPStage.deltaTime;
		superArmor = true;
		if (genericTimer >= 4f || colliderWall != null)
		{
			genericTimer = 0f;
			state = State_InAir;
			Action_StopBlink();
			return;
		}
		FPCamera.stageCamera.AddSlack(32f, 0f);
		// Vertical speed is zeroed every frame, so the blink travels flat; the camera gets 32
		// units of horizontal slack to keep up.
		velocity.y = 0f;
		attackStats = AttackStats_Blink;
	}

	/// <summary>
	/// Removes the blink's burst of speed. If speed in the facing direction is above 8, 32 is taken
	/// off toward the facing-opposite side, then the result is scaled by 0.75. Example: groundVel
	/// 40 facing right gives 8, then 6. A speed of 6 is only scaled, to 4.5. Ground speed is used
	/// when grounded, velocity.x otherwise.
	/// </summary>
	public void Action_StopBlink()
	{
		if (onGround)
		{
			if (direction == FPDirection.FACING_LEFT && groundVel < -8f)
			{
				groundVel += 32f;
			}
			else if (direction == FPDirection.FACING_RIGHT && groundVel > 8f)
			{
				groundVel -= 32f;
			}
			groundVel *= 0.75f;
		}
		else
		{
			if (direction == FPDirection.FACING_LEFT && velocity.x < -8f)
			{
				velocity.x += 32f;
			}
			else if (direction == FPDirection.FACING_RIGHT && velocity.x > 8f)
			{
				velocity.x -= 32f;
			}
			velocity.x *= 0.75f;
		}
		superArmor = false;
	}

	/// <summary>
	/// Runs the grounded move priority chain: item warp (checked on its own), then pounce from
	/// crouch, attack, guard, special, and roll. Only the first matching branch of the else-if
	/// chain runs each frame.
	/// </summary>
	public void Action_Carol_GroundMoves()
	{
		// With the special item and guard held, each disc this player owns that lies within 320
		// units and hasn't been warped to triggers a warp. This path sets useSpecialItem to true;
		// the special-button path further down sets it to false.
		if (hasSpecialItem && input.guardHold)
		{
			FPBaseObject obj = null;
			while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			{
				CarolJumpDisc carolJumpDisc = (CarolJumpDisc)obj;
				// Straight-line (Euclidean) distance between disc and player.
				float discDistance = Mathf.Sqrt(Mathf.Pow(carolJumpDisc.position.x - position.x, 2f) + Mathf.Pow(carolJumpDisc.position.y - position.y, 2f));
				if (carolJumpDisc.parentObject == this && discDistance < 320f && !carolJumpDisc.parentHasWarped)
				{
					Action_Carol_JumpDiscWarp(carolJumpDisc);
					useSpecialItem = true;
					audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[UnityEngine.Random.Range(0, vaSpecialB.Length)]);
				}
			}
		}
		// Crouch plus jump is Carol's pounce. It leaves the ground with at least 12 horizontal
		// speed in the facing direction and at least 2 upward, and sets jumpAbilityFlag so the air
		// jump is already spent.
		if (characterID == FPCharacterID.CAROL && state == State_Crouching && input.jumpPress)
		{
			onGround = false;
			SetPlayerAnimation("Pounce", 0f, 0f);
			if (direction == FPDirection.FACING_RIGHT)
			{
				velocity.x = Mathf.Max(velocity.x, 12f);
			}
			else if (direction == FPDirection.FACING_LEFT)
			{
				velocity.x = Mathf.Min(velocity.x, -12f);
			}
			velocity.y = Mathf.Max(velocity.y, 2f);
			state = State_InAir;
			jumpAbilityFlag = true;
			Action_PlaySoundUninterruptable(sfxPounce);
		}
		else if (input.attackPress)
		{
			animator.speed = 1f;
			if (characterID == FPCharacterID.BIKECAROL && input.down)
			{
				SetPlayerAnimation("WildClaw", 0f, 0f);
				nextAttack = 1;
				idleTimer = 0f - fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
			}
			else if (state != State_Carol_Punch)
			{
				// Crouch attack happens when already crouching, or when standing fully still with
				// down held. genericTimer starts at -20 for that animation.
				if (state == State_Crouching || (onGround && input.down && groundVel == 0f))
				{
					SetPlayerAnimation("CrouchAttack", 0f, 0f);
					genericTimer = -20f;
				}
				else if (input.up)
				{
					SetPlayerAnimation("AttackUp", 0f, 0f);
					nextAttack = 1;
				}
				else if (nextAttack > 1 && nextAttack < 4)
				{
					SetPlayerAnimation("Punch" + nextAttack, 0f, 0f);
					nextAttack++;
				}
				else
				{
					SetPlayerAnimation("Punch1", 0f, 0f);
					nextAttack = 2;
				}
				// A negative idleTimer keeps the player in fight stance for fightStanceTime before
				// idling.
				idleTimer = 0f - fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
			}
		}
		else if (guardTime <= 0f && (input.guardPress || (guardBuffer > 0f && input.guardHold)))
		{
			// For BIKECAROL, guard is a boost. If speed in the facing direction is already at
			// least 12, only the guard sound plays; otherwise speed is raised to 12 and three
			// sparks fly at speed 20. Facing right, they fan at 150, 180 and 210 degrees, behind
			// the player; facing left, at -30, 0 and 30.
			if (characterID == FPCharacterID.BIKECAROL)
			{
				if (direction == FPDirection.FACING_RIGHT)
				{
					if (groundVel >= 12f)
					{
						FPAudio.PlaySfx(FPAudio.SFX_GUARD);
					}
					else
					{
						Action_PlaySoundUninterruptable(sfxBoostLaunch);
						groundVel = Mathf.Max(groundVel, 12f);
						for (int k = 0; k < 3; k++)
						{
							Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
							spark.velocity.x = Mathf.Cos(Mathf.PI / 180f * (float)(k * 30 + 150)) * 20f;
							spark.velocity.y = Mathf.Sin(Mathf.PI / 180f * (float)(k * 30 + 150)) * 20f;
						}
					}
				}
				else if (direction == FPDirection.FACING_LEFT)
				{
					if (groundVel <= -12f)
					{
						FPAudio.PlaySfx(FPAudio.SFX_GUARD);
					}
					else
					{
						Action_PlaySoundUninterruptable(sfxBoostLaunch);
						groundVel = Mathf.Min(groundVel, -12f);
						for (int l = 0; l < 3; l++)
						{
							Spark spark2 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
							spark2.velocity.x = Mathf.Cos(Mathf.PI / 180f * (float)(l * 30 - 30)) * 20f;
							spark2.velocity.y = Mathf.Sin(Mathf.PI / 180f * (float)(l * 30 - 30)) * 20f;
						}
					}
				}
				Action_Guard();
				GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				guardFlash.parentObject = this;
				WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, effectSpawnX, effectSpawnY);
				whiteBurst.scale.x = 0.3f;
				whiteBurst.scale.y = 1.2f;
				// Cooldown is restarted after every bike guard, whether or not the boost fired.
				guardTime = GUARD_TIME;
			}
			else if (state != State_Carol_JumpDiscWarp)
			{
				animator.speed = 1f;
				// Below speed 3 the guard plants the player with groundVel 0. Faster, GuardRun
				// plays at animation speed max(1, 0.7 + |vx| * 0.05); for example, vx 10 gives 1.2
				// and vx 4 gives 1.
				if (Mathf.Abs(groundVel) < 3f)
				{
					SetPlayerAnimation("Guard", 0f, 0f);
					idleTimer = Mathf.Min(idleTimer, 0f);
					groundVel = 0f;
					FPAudio.PlaySfx(FPAudio.SFX_GUARD);
				}
				else
				{
					SetPlayerAnimation("GuardRun", 0f, 0f);
					animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
					if (childAnimator != null)
					{
						childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
					}
					FPAudio.PlaySfx(FPAudio.SFX_GUARD);
				}
				Action_Guard();
				GuardFlash guardFlash2 = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				guardFlash2.parentObject = this;
			}
		}
		else if (input.specialHold)
		{
			// With full energy (at least 100), special starts a throw. The angle comes from the
			// stick: up alone gives 90, up plus a side 45, down alone -90, down plus a side -45,
			// anything else 0. The early return skips the disc warp below; energy is only spent
			// when the disc spawns.
			if (state != State_Carol_JumpDiscThrow && energy >= 100f)
			{
				if (input.up && !input.down)
				{
					if (!input.right && !input.left)
					{
						specialAttackDirection = 90;
					}
					else
					{
						specialAttackDirection = 45;
					}
				}
				else if (input.down && !input.up)
				{
					if (!input.right && !input.left)
					{
						specialAttackDirection = -90;
					}
					else
					{
						specialAttackDirection = -45;
					}
				}
				else
				{
					specialAttackDirection = 0;
				}
				combo = false;
				genericTimer = 0f;
				idleTimer = 0f - fightStanceTime;
				SetPlayerAnimation("Throw", 0f, 0f);
				if (characterID == FPCharacterID.BIKECAROL)
				{
					Action_PlaySoundUninterruptable(sfxBoostCharge);
				}
				state = State_Carol_JumpDiscThrow;
				return;
			}
			// Without enough energy, or already throwing, the special button warps to owned discs
			// instead.
			FPBaseObject obj = null;
			while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			{
				CarolJumpDisc carolJumpDisc = (CarolJumpDisc)obj;
				float discDistance = Mathf.Sqrt(Mathf.Pow(carolJumpDisc.position.x - position.x, 2f) + Mathf.Pow(carolJumpDisc.position.y - position.y, 2f));
				if (carolJumpDisc.parentObject == this && discDistance < 320f && !carolJumpDisc.parentHasWarped)
				{
					Action_Carol_JumpDiscWarp(carolJumpDisc);
					useSpecialItem = false;
					Action_PlaySoundUninterruptable(sfxPounce);
					audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[UnityEngine.Random.Range(0, vaSpecialB.Length)]);
				}
			}
		}
		else if (characterID == FPCharacterID.CAROL && input.down && state != State_Crouching && state != State_Carol_Roll && Mathf.Abs(groundVel) > 3f)
		{
			genericTimer = 0f;
			state = State_Carol_Roll;
			Action_PlaySoundUninterruptable(sfxRolling);
		}
	}

	/// <summary>
	/// Airborne counterpart of the ground chain. The attack check is a separate if, so the wall,
	/// warp, jump, guard and special checks below can also act in the same frame.
	/// </summary>
	public void Action_Carol_AirMoves()
	{
		if (input.attackPress && state != State_Carol_Punch)
		{
			if (characterID == FPCharacterID.BIKECAROL && input.down)
			{
				SetPlayerAnimation("WildClaw", 0f, 0f);
				nextAttack = 1;
			}
			else if (input.down)
			{
				SetPlayerAnimation("AttackDown", 0f, 0f);
				nextAttack = 1;
			}
			else if (input.up)
			{
				SetPlayerAnimation("AttackUp", 0f, 0f);
				nextAttack = 1;
			}
			else if (currentAnimation == "Pounce" || currentAnimation == "Rolling")
			{
				SetPlayerAnimation("WildClaw", 0f, 0f);
				nextAttack = 1;
			}
			else if (nextAttack > 1 && nextAttack < 4)
			{
				SetPlayerAnimation("Punch" + nextAttack, 0f, 0f);
				nextAttack++;
			}
			else
			{
				SetPlayerAnimation("Punch1", 0f, 0f);
				nextAttack = 2;
			}
			idleTimer = 0f - fightStanceTime;
			state = State_Carol_Punch;
			combo = false;
		}
		// Wall cling builds up while airborne, vertical speed is below 4, a direction is held,
		// groundVel is near zero and a wall is touching. Any frame that breaks these conditions
		// resets the timer; once it passes 2, the player clings.
		if (velocity.y < 4f && !onGround && ((input.left || input.right) && Mathf.Abs(groundVel) < 0.25f) && colliderWall != null)
		{
			pushTimer += FPStage.deltaTime;
		}
		else
		{
			pushTimer = 0f;
		}
		if (pushTimer > 2f && state != State_Carol_Punch)
		{
			SetPlayerAnimation("Wall", 0f, 0f);
			state = State_Carol_Wall;
			jumpAbilityFlag = false;
			Action_PlaySoundUninterruptable(sfxWallCling);
		}
		if (hasSpecialItem && input.guardHold)
		{
			FPBaseObject obj = null;
			while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			{
				CarolJumpDisc carolJumpDisc = (CarolJumpDisc)obj;
				float discDistance = Mathf.Sqrt(Mathf.Pow(carolJumpDisc.position.x - position.x, 2f) + Mathf.Pow(carolJumpDisc.position.y - position.y, 2f));
				if (carolJumpDisc.parentObject == this && discDistance < 320f && !carolJumpDisc.parentHasWarped)
				{
					Action_Carol_JumpDiscWarp(carolJumpDisc);
					useSpecialItem = true;
					audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[UnityEngine.Random.Range(0, vaSpecialB.Length)]);
				}
			}
		}
		// One air jump per airborne stretch, and none in water. Carol's pounce adds up to 6 to
		// facing speed, capped at 10, but never lowers it: vx 3 becomes 9, vx 8 becomes 10, vx 12
		// stays 12. BIKECAROL instead uppercuts with at least 8 upward speed.
		if (input.jumpPress && !jumpAbilityFlag && targetWaterSurface == null)
		{
			if (characterID == FPCharacterID.CAROL)
			{
				SetPlayerAnimation("Pounce", 0f, 0f);
				if (direction == FPDirection.FACING_RIGHT)
				{
					velocity.x = Mathf.Max(velocity.x, Mathf.Min(velocity.x + 6f, 10f));
				}
				else if (direction == FPDirection.FACING_LEFT)
				{
					velocity.x = Mathf.Min(velocity.x, Mathf.Max(velocity.x - 6f, -10f));
				}
			}
			else if (characterID == FPCharacterID.BIKECAROL)
			{
				SetPlayerAnimation("AttackUp", 0f, 0f);
				nextAttack = 1;
				idleTimer = 0f - fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
				velocity.y = Mathf.Max(velocity.y, 8f);
			}
			state = State_InAir;
			// Marks the air jump as used until the next landing clears it.
			jumpAbilityFlag = true;
			Action_PlaySoundUninterruptable(sfxPounce);
		}
		else if (guardTime <= 0f && (input.guardPress || (guardBuffer > 0f && input.guardHold)))
		{
			if (state != State_Carol_JumpDiscWarp)
			{
				// The bike on a wall boosts upward to at least 12 instead of forward. Unless
				// NO_GUARDING is active, it sets the guard flash, cooldown and invincibility
				// window directly rather than calling Action_Guard.
				if (characterID == FPCharacterID.BIKECAROL)
				{
					if (state == State_Carol_Wall)
					{
						if (velocity.y < 12f)
						{
							Action_PlaySoundUninterruptable(sfxBoostLaunch);
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_GUARD);
						}
						velocity.y = Mathf.Max(velocity.y, 12f);
						if (!IsPowerupActive(FPPowerup.NO_GUARDING))
						{
							flashTime = GUARD_VULNERABILITY_PERIOD;
							guardTime = GUARD_TIME;
							invincibilityTime = Mathf.Max(invincibilityTime, GUARD_VULNERABILITY_PERIOD);
						}
					}
					else
					{
						if (direction == FPDirection.FACING_RIGHT)
						{
							if (velocity.x >= 12f)
							{
								FPAudio.PlaySfx(FPAudio.SFX_GUARD);
							}
							else
							{
								Action_PlaySoundUninterruptable(sfxBoostLaunch);
								velocity.x = Mathf.Max(velocity.x, 12f);
								for (int k = 0; k < 3; k++)
								{
									Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
									spark.velocity.x = Mathf.Cos(Mathf.PI / 180f * (float)(k * 30 + 150)) * 20f;
									spark.velocity.y = Mathf.Sin(Mathf.PI / 180f * (float)(k * 30 + 150)) * 20f;
								}
							}
						}
						else if (direction == FPDirection.FACING_LEFT)
						{
							if (velocity.x <= -12f)
							{
								FPAudio.PlaySfx(FPAudio.SFX_GUARD);
							}
							else
							{
								Action_PlaySoundUninterruptable(sfxBoostLaunch);
								velocity.x = Mathf.Min(velocity.x, -12f);
								for (int l = 0; l < 3; l++)
								{
									Spark spark2 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
									spark2.velocity.x = Mathf.Cos(Mathf.PI / 180f * (float)(l * 30 - 30)) * 20f;
									spark2.velocity.y = Mathf.Sin(Mathf.PI / 180f * (float)(l * 30 - 30)) * 20f;
								}
							}
						}
						Action_Guard();
					}
					GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
					guardFlash.parentObject = this;
					WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, effectSpawnX, effectSpawnY);
					whiteBurst.scale.x = 0.3f;
					whiteBurst.scale.y = 1.2f;
					guardTime = GUARD_TIME;
				}
				else
				{
					// Non-bike air guard keeps the current velocity and scales animation speed the
					// same way as GuardRun.
					SetPlayerAnimation("GuardAir", 0f, 0f);
					animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
					if (childAnimator != null)
					{
						childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
					}
					FPAudio.PlaySfx(FPAudio.SFX_GUARD);
					Action_Guard();
					GuardFlash guardFlash2 = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
					guardFlash2.parentObject = this;
				}
			}
		}
		else if (input.specialHold)
		{
			// Same throw setup as on the ground: direction from the stick, then the throw state,
			// with an early return.
			if (state != State_Carol_JumpDiscThrow && energy >= 100f)
			{
				if (input.up && !input.down)
				{
					if (!input.right && !input.left)
					{
						specialAttackDirection = 90;
					}
					else
					{
						specialAttackDirection = 45;
					}
				}
				else if (input.down && !input.up)
				{
					if (!input.right && !input.left)
					{
						specialAttackDirection = -90;
					}
					else
					{
						specialAttackDirection = -45;
					}
				}
				else
				{
					specialAttackDirection = 0;
				}
				combo = false;
				genericTimer = 0f;
				idleTimer = 0f - fightStanceTime;
				SetPlayerAnimation("Throw", 0f, 0f);
				if (characterID == FPCharacterID.BIKECAROL)
				{
					Action_PlaySoundUninterruptable(sfxBoostCharge);
				}
				state = State_Carol_JumpDiscThrow;
				return;
			}
			FPBaseObject obj = null;
			while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			{
				CarolJumpDisc carolJumpDisc = (CarolJumpDisc)obj;
				float discDistance = Mathf.Sqrt(Mathf.Pow(carolJumpDisc.position.x - position.x, 2f) + Mathf.Pow(carolJumpDisc.position.y - position.y, 2f));
				if (carolJumpDisc.parentObject == this && discDistance < 320f && !carolJumpDisc.parentHasWarped)
				{
					Action_Carol_JumpDiscWarp(carolJumpDisc);
					useSpecialItem = false;
					Action_PlaySoundUninterruptable(sfxPounce);
					audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[UnityEngine.Random.Range(0, vaSpecialB.Length)]);
				}
			}
		}
	}

	/// <summary>
	/// Enters the warp state aimed one velocity step ahead plus 4 upward. Example: position
	/// (100,50) with velocity (6,-2) gives end (106,52). genericTimer starts at 1 rather than 0.
	/// </summary>
	public void Action_Carol_AddBike()
	{
		state = State_Carol_JumpDiscWarp;
		jumpDiscStart = position;
		jumpDiscEnd = position + velocity + new Vector2(0f, 4f);
		genericTimer = 1f;
		useSpecialItem = true;
	}

	/// <summary>
	/// Puts the disc into its hang state for hangTime and sets parentHasWarped, so the distance
	/// scans skip it from then on. A CarolSpin is spawned at (-100,-100) with this player as
	/// parent. The warp path is recorded from the player to the disc, and the absolute horizontal
	/// speed is stored from groundVel when grounded or from velocity.x in the air.
	/// </summary>
	public void Action_Carol_JumpDiscWarp(CarolJumpDisc discClassRef)
	{
		discClassRef.state = discClassRef.State_Hang;
		discClassRef.genericTimer = discClassRef.hangTime;
		discClassRef.parentHasWarped = true;
		SetPlayerAnimation("Rolling", 0f, 0f);
		CarolSpin carolSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100f, -100f);
		carolSpin.parentObject = this;
		genericTimer = 0f;
		jumpDiscStart = new Vector2(position.x, position.y);
		jumpDiscEnd = new Vector2(discClassRef.position.x, discClassRef.position.y);
		if (onGround)
		{
			storedVelocity = Mathf.Abs(groundVel);
		}
		else
		{
			storedVelocity = Mathf.Abs(velocity.x);
		}
		state = State_Carol_JumpDiscWarp;
	}

	/// <summary>
	/// Physics follow ground or air rules. In the air, releasing jump caps upward speed at
	/// jumpRelease once per jump; in water, 0.3 is added each frame and sinking is capped at 4.5.
	/// </summary>
	public void State_Carol_Punch()
	{
		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}
			if (targetWaterSurface != null)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
				{
					velocity.y = -4.5f;
				}
			}
		}
		// An attack pressed after 1% of the current animation queues a follow-up; the queued move
		// starts once the animation reaches 75%.
		if (input.attackPress && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.01f)
		{
			combo = true;
		}
		if (combo && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f)
		{
			combo = false;
			if (onGround && input.down && Mathf.Abs(groundVel) <= 3f)
			{
				currentAnimation = string.Empty;
				SetPlayerAnimation("CrouchAttack", 0f, 0f);
			}
			else if (input.up)
			{
				SetPlayerAnimation("AttackUp", 0f, 0f);
				nextAttack = 1;
			}
			else if (input.down)
			{
				SetPlayerAnimation("AttackDown", 0f, 0f);
				nextAttack = 1;
			}
			else if (nextAttack > 1 && nextAttack < 4)
			{
				SetPlayerAnimation("Punch" + nextAttack, 0f, 0f);
				nextAttack++;
			}
			else
			{
				SetPlayerAnimation("Punch1", 0f, 0f);
				nextAttack = 2;
			}
		}
		// With nothing queued, reaching the end of the animation returns to crouching (if down is
		// held and speed is at most 3), to the ground state, or to the air state.
		if (!combo && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (onGround)
			{
				if (input.down && Mathf.Abs(groundVel) <= 3f)
				{
					state = State_Crouching;
					SetPlayerAnimation("Crouching_Loop", 0f, 0f);
				}
				else
				{
					state = State_Ground;
				}
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
		}
		// attackStats is picked from the animation every frame; every animation other than
		// AttackUp and AttackDown, including Punch1 to Punch3, CrouchAttack and WildClaw, uses the
		// punch stats.
		if (currentAnimation == "AttackUp")
		{
			attackStats = AttackStats_CarolAttackUp;
		}
		else if (currentAnimation == "AttackDown")
		{
			attackStats = AttackStats_CarolAttackDown;
		}
		else
		{
			attackStats = AttackStats_CarolPunch;
		}
	}

	public void State_Carol_Wall()
	{
		ApplyAirForces();
		ApplyGravityForce();
		RotatePlayerUpright();
		// Air drag is switched on for the whole cling.
		if (!airDrag)
		{
			airDrag = true;
		}
		if (colliderWall != null)
		{
			genericTimer += FPStage.deltaTime;
			// The bike climbs: vertical speed gets +0.7, capped at 12, and a second +0.7 while
			// still negative. Example: -3 goes to -2.3, then -1.6.
			if (characterID == FPCharacterID.BIKECAROL)
			{
				velocity.y = Mathf.Min(velocity.y + 0.7f, 12f);
				if (velocity.y < 0f)
				{
					velocity.y = Mathf.Min(velocity.y + 0.7f, 12f);
				}
			}
			else
			{
				// Carol slides: descent is capped at 4. Dust appears about once per 3 time units,
				// 20 below the player and 16 toward the facing side.
				velocity.y = Mathf.Max(velocity.y, -4f);
				if (Mathf.Repeat(genericTimer, 3f) < 1f)
				{
					Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y - 20f);
					dust.parentObject = this;
					dust.velocity = new Vector2(0f, 0f);
					dust.scale = new Vector3(1f, 1f, 1f);
					if (direction == FPDirection.FACING_LEFT)
					{
						dust.xOffset = -16f;
					}
					else if (direction == FPDirection.FACING_RIGHT)
					{
						dust.xOffset = 16f;
					}
					dust.yOffset = 0f;
				}
			}
			// Wall jump pushes 5 away from the held direction: holding left sets +5, holding right
			// sets -5. Next in priority come landing, letting go of the direction the player faces
			// (which drops off the wall), and attack or guard, which use the air move set.
			if (input.jumpPress)
			{
				Action_Jump();
				if (input.left)
				{
					velocity.x = 5f;
				}
				else if (input.right)
				{
					velocity.x = 0f - 5f;
				}
				genericTimer = 0f;
				state = State_InAir;
				SetPlayerAnimation("Jumping", 0f, 0f);
				audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialA[UnityEngine.Random.Range(0, vaSpecialA.Length)]);
			}
			else if (onGround)
			{
				genericTimer = 0f;
				state = State_Ground;
			}
			else if ((direction == FPDirection.FACING_LEFT && !input.left) || (direction == FPDirection.FACING_RIGHT && !input.right))
			{
				genericTimer = 0f;
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
			else if (input.attackPress || input.guardPress)
			{
				Action_Carol_AirMoves();
			}
		}
		else
		{
			// Losing wall contact drops the player into the air state.
			genericTimer = 0f;
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			state = State_InAir;
		}
	}

	public void State_Carol_JumpDiscThrow()
	{
		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}
			if (targetWaterSurface != null)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
				{
					velocity.y = -4.5f;
				}
			}
		}
		// The disc spawns once, at 30% of the throw animation; combo serves as the "already
		// thrown" flag. No disc spawns for BIKECAROL or during the FromBike animations.
		if ((animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.3f && !combo && characterID != FPCharacterID.BIKECAROL && currentAnimation != "FromBike") && currentAnimation != "FromBikeAir")
		{
			combo = true;
			// Disc velocity is travelSpeed along specialAttackDirection, mirrored when facing
			// left, plus the thrower's velocity; vertical speed is inherited only on the ground.
			// Example: facing right at 45 degrees with vx 4 gives x = 0.707 * travelSpeed + 4.
			CarolJumpDisc carolJumpDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
			carolJumpDisc.parentObject = this;
			carolJumpDisc.faction = faction;
			Vector2 throwerVelocity = default(Vector2);
			throwerVelocity.x = velocity.x;
			throwerVelocity.y = velocity.y;
			if (!onGround)
			{
				throwerVelocity.y = 0f;
			}
			if (direction == FPDirection.FACING_LEFT)
			{
				carolJumpDisc.velocity.x = Mathf.Cos(Mathf.PI / 180f * (float)specialAttackDirection) * carolJumpDisc.travelSpeed * -1f + throwerVelocity.x;
			}
			else
			{
				carolJumpDisc.velocity.x = Mathf.Cos(Mathf.PI / 180f * (float)specialAttackDirection) * carolJumpDisc.travelSpeed + throwerVelocity.x;
			}
			carolJumpDisc.velocity.y = Mathf.Sin(Mathf.PI / 180f * (float)specialAttackDirection) * carolJumpDisc.travelSpeed + throwerVelocity.y;
			energy = 0f;
			Action_PlaySoundUninterruptable(sfxBoostRebound);
		}
		// At the end of the animation the thrown flag is cleared and the next state is picked as
		// in the punch state.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			combo = false;
			if (onGround)
			{
				if (input.down && Mathf.Abs(groundVel) <= 3f)
				{
					state = State_Crouching;
					SetPlayerAnimation("Crouching_Loop", 0f, 0f);
				}
				else
				{
					state = State_Ground;
				}
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
			// BIKECAROL leaves the bike here: movement stats and sounds are copied from
			// swapCharacter, swapCharacter advances to its own swap, the Carol animator is loaded,
			// the special item is returned, and the child sprite's own child is re-enabled.
			if (characterID == FPCharacterID.BIKECAROL)
			{
				characterID = swapCharacter.characterID;
				topSpeed = swapCharacter.topSpeed;
				acceleration = swapCharacter.acceleration;
				deceleration = swapCharacter.deceleration;
				airAceleration = swapCharacter.airAceleration;
				skidDeceleration = swapCharacter.skidDeceleration;
				skidThreshold = swapCharacter.skidThreshold;
				gravityStrength = swapCharacter.gravityStrength;
				jumpStrength = swapCharacter.jumpStrength;
				jumpRelease = swapCharacter.jumpRelease;
				climbingSpeed = swapCharacter.climbingSpeed;
				sfxJump = swapCharacter.sfxJump;
				sfxSkid = swapCharacter.sfxSkid;
				sfxIdle = swapCharacter.sfxIdle;
				sfxMove = swapCharacter.sfxMove;
				swapCharacter = swapCharacter.swapCharacter;
				animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
				hasSpecialItem = true;
				hasSwitchedAnimators = true;
				if (childSprite != null)
				{
					childSprite.childSprite.enabled = true;
				}
			}
		}
	}
}
