/*
 * Runs the player's per-frame upkeep and the movement and action helpers that the player states
 * share. LateUpdate clamps energy and health, counts timers and input buffers down by
 * FPStage.deltaTime, drives the hit-flash material, runs per-character effects and oxygen, and
 * calls base.LateUpdate last. The Apply*Forces methods read the input struct that
 * GetInputFromPlayer1 fills and change groundVel (on a surface) or velocity (airborne or in
 * water). The Action_ methods set jump velocity and state, or spawn stage objects parented to this
 * player. They share one set of fields, so the order in which the states call them decides what
 * each one sees.
 */
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	void LateUpdate()
	{
		// Energy is kept within 0..100, but health only gets a floor of zero here, so any cap on
		// health has to come from elsewhere.
		if(energy < 0.0f)
			energy = 0.0f;
		else if(energy > 100.0f)
			energy = 100.0f;
		if(health < 0.0f)
			health = 0.0f;
		// Each countdown only runs while positive, so a timer can end slightly below zero; the
		// checks below test for <= 0 and not for == 0.
		if(invincibilityTime > 0.0f)
			invincibilityTime -= FPStage.deltaTime;
		if(guardTime > 0.0f)
			guardTime -= FPStage.deltaTime;
		if(barTimer > 0.0f)
			barTimer -= FPStage.deltaTime;
		if(crystalBonusTimer > 0.0f)
			crystalBonusTimer -= FPStage.deltaTime;
		// isTalking is cleared only on a frame where voiceTimer is already at or below zero, one
		// frame after the countdown ends.
		if(voiceTimer > 0.0f)
			voiceTimer -= FPStage.deltaTime;
		else
			isTalking = false;
		if(crystalBonusTimer <= 0.0f && crystalBonus > 0)
			crystalBonus = 0;
		if(healthRegenTimer > 0.0f)
			healthRegenTimer -= FPStage.deltaTime;
		// Regeneration is paused during the KO and KO-recover states.
		if(state != State_KO && state != State_KO_Recover)
		{
			if(IsPowerupActive(FPPowerup.REGENERATION, FPPowerup.STORY_MODE) || potions[FPSaveManager.POTION_REGENERATION] > 0)
			{
				// A heal needs both the cooldown to be spent and the stage clock on a multiple of
				// 10 seconds. The cooldown is 0.25 * 60 * 20 = 300, long enough that the same
				// second cannot trigger a second heal.
				if(healthRegenTimer <= 0.0f && FPStage.currentStage.seconds % 10 == 0)
				{
					healthRegenTimer = 0.25f * 60.0f * 20.0f;

					// Each regeneration potion adds 0.25 and the powerup adds 0.5. For example,
					// two potions plus the powerup heal 0.5 + 0.5 = 1.0.
					float healValue = potions[FPSaveManager.POTION_REGENERATION] * 0.25f;
					if(IsPowerupActive(FPPowerup.REGENERATION, FPPowerup.STORY_MODE))
						healValue += 0.5f;
					health += healValue;

					// Hearts spawn around (50, -32) with ±24 jitter, coordinates that do not
					// include the player's position.
					FPStage.CreateStageObject(Heart.classID, 50.0f + Random.Range(-24.0f, 24.0f), -32.0f + Random.Range(-24.0f, 24.0f));
					FPStage.CreateStageObject(Heart.classID, 50.0f + Random.Range(-24.0f, 24.0f), -32.0f + Random.Range(-24.0f, 24.0f));
				}
			}
		}
		// A button prompt clears itself once it has been shown for 2.0 units of deltaTime, and the
		// timer stays at zero while no prompt is set.
		if(buttonPromptAction != string.Empty)
		{
			buttonPromptTimer += FPStage.deltaTime;
			if(buttonPromptTimer >= 2.0f)
				buttonPromptAction = string.Empty;
		}
		else
			buttonPromptTimer = 0.0f;
		// Each buffer is decremented before a fresh press resets it to 3, so a press on this frame
		// keeps its full 3.0 window for the states to read.
		if(jumpBuffer > 0.0f)
			jumpBuffer -= FPStage.deltaTime;
		if(input.jumpPress)
			jumpBuffer = 3.0f;
		if(specialAttackBuffer > 0.0f)
			specialAttackBuffer -= FPStage.deltaTime;
		if(input.specialPress)
			specialAttackBuffer = 3.0f;
		if(guardBuffer > 0.0f)
			guardBuffer -= FPStage.deltaTime;
		if(input.guardPress)
			guardBuffer = 3.0f;
		if(guardEffectFlag && guardTime <= 0.0f)
			guardEffectFlag = false;
		// idleTimer counts up only while it is negative, so it returns to zero and stops.
		if(idleTimer < 0.0f)
			idleTimer += FPStage.deltaTime;
		if(bonusBarTimer > 0.0f)
			SpeedGateBonus();
		if(childAnimator != null && hideChildObject)
			childAnimator.gameObject.SetActive(false);
		// On the first flashing frame the hit material is applied straight away. After that it
		// cycles on flashTime mod 7.5: below 2.5 gives the hit material, above 5 gives the second
		// hit material, and the rest gives the default. For example, 6.0 gives the second hit
		// material and 4.0 gives the default.
		if(flashTime > 0.0f)
		{
			flashTime -= FPStage.deltaTime;
			if(!flashing)
			{
				render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
				flashing = true;
			}
			else
			{
				if(flashTime % 7.5f < 2.5f)
					render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
				else if(flashTime % 7.5f > 5.0f)
					render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
				else
					render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			}
		}
		else if(flashing)
		{
			render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			flashing = false;
		}
		switch(characterID)
		{
		case FPCharacterID.LILAC:
			// During the cyclone the child sprite tilts by 20 - 0.5 * genericTimer, reaching 0 at
			// genericTimer 40 and going negative after that.
			if(state == State_Lilac_Cyclone)
				childSprite.angle = 20.0f - (0.5f * genericTimer);
			else
				childSprite.angle = 0.0f;
			break;
		case FPCharacterID.CAROL:
			break;
		case FPCharacterID.BIKECAROL:
			{
				// Both engine loops restart whenever they have stopped, except during the jump
				// disc throw.
				if(!audioChannel[CHANNEL_BIKEIDLE].isPlaying && state != State_Carol_JumpDiscThrow)
				{
					audioChannel[CHANNEL_BIKEIDLE].loop = true;
					audioChannel[CHANNEL_BIKEIDLE].Play();
				}
				if(!audioChannel[CHANNEL_BIKEMOVE].isPlaying && state != State_Carol_JumpDiscThrow)
				{
					audioChannel[CHANNEL_BIKEMOVE].loop = true;
					audioChannel[CHANNEL_BIKEMOVE].Play();
				}
				// On the ground the target is the surface speed. On ladders and walls it is the
				// full speed magnitude, because motion there is mostly vertical. Otherwise it is
				// the horizontal speed only.
				float rpmTarget;
				if(onGround)
					rpmTarget = Mathf.Abs(groundVel);
				else if(state == State_LadderClimb || state == State_Carol_Wall)
					rpmTarget = Mathf.Abs(Mathf.Sqrt(Mathf.Pow(velocity.x, 2) + Mathf.Pow(velocity.y, 2)));
				else
					rpmTarget = Mathf.Abs(velocity.x);
				// rpm moves a fixed 0.25 per frame, not scaled by deltaTime, so it can overshoot a
				// target by up to 0.25 and jitter around it.
				if(rpm > rpmTarget)
					rpm -= 0.25f;
				else if(rpm < rpmTarget)
					rpm += 0.25f;
				// Pitch is 1 + rpm * 0.1. Idle volume fades linearly to zero at rpm 20, and move
				// volume is rpm * 0.2. For example, rpm 10 gives pitch 2, idle 0.5 and move 2.0
				// before both volumes are scaled by volumeSfx * 3.
				audioChannel[CHANNEL_BIKEIDLE].pitch = (rpm * 0.1f) + 1.0f;
				audioChannel[CHANNEL_BIKEIDLE].volume = 1.0f - Mathf.Min(rpm * 0.05f, 1.0f);
				audioChannel[CHANNEL_BIKEIDLE].volume *= FPSaveManager.volumeSfx * 3.0f;
				audioChannel[CHANNEL_BIKEMOVE].pitch = (rpm * 0.1f) + 1.0f;
				audioChannel[CHANNEL_BIKEMOVE].volume = Mathf.Max((rpm * 0.2f), 0.0f);
				audioChannel[CHANNEL_BIKEMOVE].volume *= FPSaveManager.volumeSfx * 3.0f;
				bikeExhaustTimer += FPStage.deltaTime;
				// An exhaust puff spawns each time the timer passes 4, and the timer then restarts
				// from zero.
				if(bikeExhaustTimer > 4.0f)
				{
					bikeExhaustTimer = 0.0f;
					if(direction == FPDirection.FACING_RIGHT)
					{
						// The spawn point is (effectSpawnX, effectSpawnY) rotated by the player
						// angle. Facing left mirrors the X term, and the puff drifts at 1.5 along
						// the angle, away from the facing side.
						Dust spawnObject = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnX - Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnY, position.y + Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnX + Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnY);
						spawnObject.parentObject = this;
						spawnObject.xOffset = 0.0f;
						spawnObject.yOffset = 0.0f;
						spawnObject.velocity = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle) * -1.5f, Mathf.Sin(Mathf.Deg2Rad * angle) * -1.5f);
						spawnObject.scale = new Vector3(0.5f, 0.5f, 1.0f);
					}
					else if(direction == FPDirection.FACING_LEFT)
					{
						Dust spawnObject = (Dust)FPStage.CreateStageObject(Dust.classID, position.x - Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnX - Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnY, position.y - Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnX + Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnY);
						spawnObject.parentObject = this;
						spawnObject.xOffset = 0.0f;
						spawnObject.yOffset = 0.0f;
						spawnObject.velocity = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle) * 1.5f, Mathf.Sin(Mathf.Deg2Rad * angle) * 1.5f);
						spawnObject.scale = new Vector3(0.5f, 0.5f, 1.0f);
					}
				}
			}
			break;
		case FPCharacterID.MILLA:
			// Milla's deceleration is put back to 0.110625 whenever it is zero outside her shield
			// states.
			if(deceleration == 0.0f && state != State_Milla_Shield && state != State_Milla_ShieldRelease)
				deceleration = 0.110625f;
			// While the "Spring" animation plays, Milla's energy is held full.
			if(currentAnimation == "Spring" && energy < 100.0f)
				energy = 100.0f;
			break;
		case FPCharacterID.NEERA:
			// While Neera moves faster than 14 on the ground, an IceFloor spawns every frame. It
			// is placed 32 units along the surface normal into the ground: at angle 0 that is (x,
			// y - 32).
			if(onGround && Mathf.Abs(groundVel) > 14.0f)
			{
				IceFloor spawnIce = (IceFloor)FPStage.CreateStageObject(IceFloor.classID, position.x + Mathf.Sin(Mathf.Deg2Rad * angle) * 32.0f, position.y + Mathf.Cos(Mathf.Deg2Rad * angle) * -32.0f);
				spawnIce.angle = angle;
				spawnIce.parentSpeed = Mathf.Abs(groundVel);
				spawnIce.genericTimer = 0.0f;
			}
			break;
		}
		// Oxygen drains only while a water surface is targeted and the water shield is absent. One
		// level is lost per 0.25 * 60 * 12 = 180 units of deltaTime, and oxygenLevel has no floor
		// here.
		if(targetWaterSurface != null && shieldID != SHIELD_WATER)
		{
			oxygenTimer += FPStage.deltaTime;
			if(oxygenTimer >= 0.25f * 60 * 12)
			{
				oxygenTimer = 0;
				oxygenLevel--;
			}
		}
		else if(oxygenLevel < 10 || oxygenTimer > 0.0f)
		{
			oxygenLevel = 10;
			oxygenTimer = 0;
		}
		// The base update runs after all the clamping and timers above, so it sees this frame's
		// adjusted values.
		base.LateUpdate();
	}
	public void GetInputFromPlayer1()
	{
		// Analog axes become digital directions through joystickThreshold, and a value exactly at
		// the threshold counts as not pressed.
		float hor = InputControl.GetAxis(Controls.axes.horizontal, false);
		float ver = InputControl.GetAxis(Controls.axes.vertical, false);
		// The mirror lens powerup swaps left and right. Up and down are never swapped.
		if(IsPowerupActive(FPPowerup.MIRROR_LENS))
		{
			if(hor > InputControl.joystickThreshold)
				input.left = true;
			else
				input.left = false;
			if(hor < -InputControl.joystickThreshold)
				input.right = true;
			else
				input.right = false;
		}
		else
		{
			if(hor > InputControl.joystickThreshold)
				input.right = true;
			else
				input.right = false;
			if(hor < -InputControl.joystickThreshold)
				input.left = true;
			else
				input.left = false;
		}
		if(ver > InputControl.joystickThreshold)
			input.up = true;
		else
			input.up = false;
		if(ver < -InputControl.joystickThreshold)
			input.down = true;
		else
			input.down = false;
		input.jumpPress = InputControl.GetButtonDown(Controls.buttons.jump, false);
		input.jumpHold = InputControl.GetButton(Controls.buttons.jump, false);
		input.attackPress = InputControl.GetButtonDown(Controls.buttons.attack, false);
		input.attackHold = InputControl.GetButton(Controls.buttons.attack, false);
		input.specialPress = InputControl.GetButtonDown(Controls.buttons.special, false);
		input.specialHold = InputControl.GetButton(Controls.buttons.special, false);
		input.guardPress = InputControl.GetButtonDown(Controls.buttons.guard, false);
		input.guardHold = InputControl.GetButton(Controls.buttons.guard, false);
		// Confirm also accepts pause, and cancel also accepts Escape. Escape uses GetKey, so
		// cancel stays true for as long as the key is held, not only on the frame it is pressed.
		input.confirm = input.jumpPress | InputControl.GetButtonDown(Controls.buttons.pause, false);
		input.cancel = input.attackPress | Input.GetKey(KeyCode.Escape);
	}
	/// <summary>
	/// Does nothing when the requested animation is already current, so callers must clear
	/// currentAnimation to restart the same clip, as Action_Jump does. Any real change resets the
	/// animator speed to 1 and disables the attack hitbox.
	/// </summary>
	public void SetPlayerAnimation(string aniName, float aniPos = 0.0f, float aniChildPos = 0.0f)
	{
		if(currentAnimation != aniName)
		{
			currentAnimation = aniName;
			animator.speed = 1.0f;
			hbAttack.enabled = false;
			// An aniPos of 0 means no start position and calls the plain Play overload.
			if(aniPos == 0.0f)
				animator.Play(aniName);
			else
				animator.Play(aniName, -1, aniPos);
			if(childAnimator != null)
			{
				childAnimator.gameObject.SetActive(true);
				// The child animator is shown only if it has a state with the same name on layer
				// 0, and is hidden otherwise.
				if(childAnimator.HasState(0, Animator.StringToHash(aniName)))
				{
					childAnimator.speed = 1.0f;
					if(aniChildPos == 0.0f)
						childAnimator.Play(aniName);
					else
						childAnimator.Play(aniName, -1, aniChildPos);
				}
				else
					childAnimator.gameObject.SetActive(false);
			}
		}
	}
	public void SetChildAnimatorSpeed(float newSpeed)
	{
		if(childAnimator != null)
			childAnimator.speed = newSpeed;
	}
	protected void ApplyGroundForces()
	{
		// While inputLock is active, directional input is ignored and only the slope force
		// applies, at 0.1875 * sin(groundAngle).
		if(inputLock > 0.0f)
		{
			inputLock -= FPStage.deltaTime;
			groundVel += (Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.1875f) * FPStage.deltaTime;
		}
		else
		{
			if(input.left)
			{
				if(groundVel > -topSpeed * speedMultiplier)
				{
					if(groundVel > 0.0f)
					{
						// A skid starts only on the floor quadrant when moving faster than
						// skidThreshold against the input. The sound plays only when skidTimer was
						// below 1, so holding the skid does not retrigger it.
						if(quadrant == 0 && groundVel > skidThreshold) // Only kick up dust when on ground, because it looks weird when you skid up walls or ceilings
						{
							if(skidTimer < 1.0f)
								Action_PlaySoundUninterruptable(sfxSkid);
							skidTimer = 16.0f;
						}
						// Once the reverse speed is under skidDeceleration, velocity snaps to the
						// opposite sign and the skid ends. Otherwise skidDeceleration per
						// deltaTime is taken off.
						if(groundVel < skidDeceleration)
						{
							groundVel = -skidDeceleration;
							skidTimer = 0;
						}
						else
							groundVel -= skidDeceleration * FPStage.deltaTime;
					}
					else
					{
						groundVel -= acceleration * speedMultiplier * FPStage.deltaTime;
						skidTimer = 0;
						// Below speed 3 on the floor, a further 8x acceleration is applied, giving
						// a quick start from standstill.
						if(quadrant == 0 && groundVel > -3.0f)
							groundVel -= acceleration * 8 * FPStage.deltaTime;
					}
				}
				// Facing only turns when no skid is active, so the player keeps facing forward
				// while skidding.
				if(skidTimer == 0 && !directionLock)
					direction = FPDirection.FACING_LEFT;
			}
			if(input.right)
			{
				if(groundVel < topSpeed * speedMultiplier)
				{
					if(groundVel < 0.0f)
					{
						if(quadrant == 0 && groundVel < -skidThreshold) // Only kick up dust when on ground, because it looks weird when you skid up walls or ceilings
						{
							if(skidTimer < 1.0f)
								Action_PlaySoundUninterruptable(sfxSkid);
							skidTimer = 16.0f;
						}
						if(groundVel > -skidDeceleration)
						{
							groundVel = skidDeceleration;
							skidTimer = 0;
						}
						else
							groundVel += skidDeceleration * FPStage.deltaTime;
					}
					else
					{
						groundVel += acceleration * speedMultiplier * FPStage.deltaTime;
						skidTimer = 0;
						if(quadrant == 0 && groundVel < 3.0f)
							groundVel += acceleration * 8 * FPStage.deltaTime;
					}
				}
				if(skidTimer == 0 && !directionLock)
					direction = FPDirection.FACING_RIGHT;
			}
			// Slope force is sin(groundAngle) times 0.234375 at or past top speed and 0.115722
			// below it. For example, a 30° slope below top speed adds -0.0579 per unit of
			// deltaTime. Speed is then clamped to ±24.
			if(groundVel > 0.0f)
			{
				// Slope force changes when up against top speed
				if(groundVel >= topSpeed * speedMultiplier)
					groundVel += (Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f) * FPStage.deltaTime;
				else
					groundVel += (Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f) * FPStage.deltaTime;
				if(groundVel > 24.0f) // Terminal Velocity
					groundVel = 24.0f;
			}
			else
			{
				// Same here
				if(groundVel <= -topSpeed * speedMultiplier)
					groundVel += (Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f) * FPStage.deltaTime;
				else
					groundVel += (Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f) * FPStage.deltaTime;
				if(groundVel < -24.0f) // Terminal Velocity
					groundVel = -24.0f;
			}
			if(!input.left && !input.right && state != State_Carol_Roll)
			{
				// Standing still (|groundVel| < 3) on a steep slope between 45 and 90 or 270 and
				// 315 degrees locks input for 0.5 * 60 = 30 units, letting the player slide.
				if(groundAngle > 270 && groundAngle < 315)
				{
					if(groundVel > -3 && groundVel < 3)
						inputLock = 0.5f * 60;
				}
				else if(groundAngle > 45 && groundAngle < 90)
				{
					if(groundVel > -3 && groundVel < 3)
						inputLock = 0.5f * 60;
				}
				// On the floor quadrant, friction is 4x deceleration, plus another 2x at speeds of
				// 3 or less. The result is clamped so it cannot cross zero.
				if(quadrant == 0) // ground deceleration
				{
					if(groundVel > 0.0f)
					{
						groundVel -= deceleration * 4 * FPStage.deltaTime;
						if(groundVel <= 3) // Bit extra when very slow to keep eyesore small
							groundVel -= deceleration * 2 * FPStage.deltaTime;
						if(groundVel < 0.0f)
							groundVel = 0.0f;
					}
					else
					{
						groundVel += deceleration * 4 * FPStage.deltaTime;
						if(groundVel >= -3) // Bit extra when very slow to keep eyesore small
							groundVel += deceleration * 2 * FPStage.deltaTime;
						if(groundVel > 0.0f)
							groundVel = 0.0f;
					}
				}
				else // ceiling and slope deceleration
				{
					// On other quadrants, friction is 1x deceleration, again clamped at zero.
					if(groundVel > 0.0f)
					{
						groundVel -= deceleration * FPStage.deltaTime;
						if(groundVel < 0.0f)
							groundVel = 0.0f;
					}
					else
					{
						groundVel += deceleration * FPStage.deltaTime;
						if(groundVel > 0.0f)
							groundVel = 0.0f;
					}
				}
			}
			// The cyclone only detaches between 120 and 240 degrees, so it clings to steeper walls
			// than normal movement. Normal movement detaches between 90 and 270 degrees.
			if(state == State_Lilac_Cyclone) // Check to see if you fall off the surface
			{
				if(groundAngle <= 240.0f && groundAngle >= 120.0f && Mathf.Abs(groundVel) < 0.75f)
				{
					// Detaching turns groundVel along the surface into an x/y velocity and resets
					// the angle to flat.
					velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
					velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
					groundAngle = 0.0f;
					onGround = false;
				}
			}
			else if(groundAngle <= 270.0f && groundAngle >= 90.0f && Mathf.Abs(groundVel) < 0.75f)
			{
				velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
				velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
				groundAngle = 0.0f;
				onGround = false;
			}
		}
	}
	protected void ApplyAirForces()
	{
		// While rising slowly (0 < vy < 6) at more than 3 horizontally, drag removes 1/32 of
		// velocity.x per unit of deltaTime.
		if(airDrag && velocity.y < 6.0f && velocity.y > 0.0f) // Air drag
		{
			if(Mathf.Abs(velocity.x) > 3.0f)
				velocity.x -= (velocity.x - (velocity.x * 0.96875f)) * FPStage.deltaTime;
		}
		// Acceleration is added only while under top speed in that direction, with an extra 2x
		// below speed 3. Facing can still turn while already at top speed.
		if(velocity.x > -topSpeed * speedMultiplier)
		{
			if(input.left)
			{
				velocity.x -= airAceleration * FPStage.deltaTime;
				if(velocity.x > -3.0f)
					velocity.x -= airAceleration * 2 * FPStage.deltaTime;
				if(!directionLock)
					direction = FPDirection.FACING_LEFT;
			}
		}
		else if(input.left && !directionLock)
			direction = FPDirection.FACING_LEFT;
		if(velocity.x < topSpeed * speedMultiplier)
		{
			if(input.right)
			{
				velocity.x += airAceleration * FPStage.deltaTime;
				if(velocity.x < 3.0f)
					velocity.x += airAceleration * 2 * FPStage.deltaTime;
				if(!directionLock)
					direction = FPDirection.FACING_RIGHT;
			}
		}
		else if(input.right && !directionLock)
			direction = FPDirection.FACING_RIGHT;
	}
	protected void ApplyGravityForce()
	{
		// Gravity is skipped during hitstun, but the fall speed is still capped at -24.
		if(hitStun <= 0)
			velocity.y += gravityStrength * FPStage.deltaTime;
		if(velocity.y < -24.0f) // Terminal Velocity
			velocity.y = -24.0f;
		// Being airborne resets the quadrant to the floor and eases the sprite back upright.
		quadrant = 0;
		RotatePlayerUpright();
	}
	protected void ApplyWaterForces()
	{
		// Swimming clears jumpAbilityFlag every frame it runs.
		jumpAbilityFlag = false;
		// Down sinks at 0.5 per unit, down to -4. Up or jump rises at 0.5 toward 4, and a faster
		// rise is eased back to 4 at 0.3.
		if(input.down)
		{
			velocity.y -= 0.5f * FPStage.deltaTime;
			if(velocity.y < -4.0f)
				velocity.y = -4.0f;
		}
		else if(input.up || input.jumpHold)
		{
			if(velocity.y <= 4.0f)
			{
				velocity.y += 0.5f * FPStage.deltaTime;
				if(velocity.y > 4.0f)
					velocity.y = 4.0f;
			}
			else
			{
				velocity.y -= 0.3f * FPStage.deltaTime;
				if(velocity.y < 4.0f)
					velocity.y = 4.0f;
			}
		}
		else
		{
			// With no vertical input, upward motion decays by 0.3 and sinking builds by 0.05,
			// capped at -3.
			if(velocity.y > 0.0f)
				velocity.y -= 0.3f * FPStage.deltaTime;
			else
				velocity.y -= 0.05f * FPStage.deltaTime;
			if(velocity.y < -3.0f)
				velocity.y = -3.0f;
		}
	}
	protected void RotatePlayerUpright()
	{
		// Angles below 180 rotate down toward 0 and all others rotate up toward 360, at 6 per
		// unit. The result is 0 or 360, both of which are upright.
		if(angle < 180)
		{
			if(angle > 0)
				angle -= 6.0f * FPStage.deltaTime;
			if(angle < 0)
				angle = 0;
		}
		else
		{
			if(angle < 360)
				angle += 6.0f * FPStage.deltaTime;
			if(angle > 360)
				angle = 360;
		}
	}
	void SpeedGateBonus()
	{
		// bonusBarTimer drains at one fifth of the frame rate while this runs.
		bonusBarTimer -= FPStage.deltaTime * 0.2f;
		float distance = Mathf.Sqrt(Mathf.Pow(bonusPosition.x - position.x, 2) + Mathf.Pow(bonusPosition.y - position.y, 2));
		// A new tag is dropped each time the player gets more than 100 units from the last drop
		// point. Each tag waits 2 units longer than the previous one: the third tag gets
		// returnDelay 4.
		if(Mathf.Abs(distance) > 100)
		{
			SpeedGateTag tempTag = (SpeedGateTag)FPStage.CreateStageObject(SpeedGateTag.classID, position.x, position.y);
			tempTag.parentObject = this;
			tempTag.spriteRenderer = tempTag.GetComponent<SpriteRenderer>();
			tempTag.returnDelay = bonusTags * 2.0f;
			bonusTags++;
			bonusPosition.x = position.x;
			bonusPosition.y = position.y;
		}
	}
	/// <summary>
	/// Linear scan of the powerups array. This overload and the two below return true if any entry
	/// matches any of the arguments.
	/// </summary>
	public bool IsPowerupActive(FPPowerup p)
	{
		if(powerups.Length > 0)
		{
			for(int i = 0; i < powerups.Length; i++)
			{
				if(powerups[i] == p)
					return true;
			}
		}
		return false;
	}
	public bool IsPowerupActive(FPPowerup p, FPPowerup q)
	{
		if(powerups.Length > 0)
		{
			for(int i = 0; i < powerups.Length; i++)
			{
				if(powerups[i] == p || powerups[i] == q)
					return true;
			}
		}
		return false;
	}
	public bool IsPowerupActive(FPPowerup p, FPPowerup q, FPPowerup r)
	{
		if(powerups.Length > 0)
		{
			for(int i = 0; i < powerups.Length; i++)
			{
				if(powerups[i] == p || powerups[i] == q || powerups[i] == r)
					return true;
			}
		}
		return false;
	}

///////////////////////
// Shared 'Actions'
//////////////////////

	public void Action_Jump()
	{
		// In the air the jump ignores the stored ground angle and always launches straight up.
		if(!onGround)
			groundAngle = 0.0f;
		float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
		float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);
		// The jump vector is rotated into the surface frame. At angle 0 the result is (groundVel,
		// jumpStrength * jumpMultiplier), and at 90 it is (-jumpStrength * jumpMultiplier,
		// groundVel).
		velocity.x = sin * -jumpStrength * jumpMultiplier + cos * groundVel;
		velocity.y = cos * jumpStrength * jumpMultiplier + sin * groundVel;
		// The platform velocity is added and then zeroed, so it is inherited only once.
		velocity.x += currentPlatformVelocity.x;
		velocity.y += currentPlatformVelocity.y;
		currentPlatformVelocity.x = 0.0f;
		currentPlatformVelocity.y = 0.0f;

		onGround = false;
		groundAngle = 0.0f;

		if(targetWaterSurface != null)
		{
			state = State_Swimming;
			SetPlayerAnimation("Swimming");
		}
		else
		{
			state = State_InAir;
			// Clearing currentAnimation forces SetPlayerAnimation to restart "Jumping" even if it
			// is already playing.
			currentAnimation = string.Empty;
			SetPlayerAnimation("Jumping");
		}

		skidTimer = 0;
		pushTimer = 0;
		genericTimer = 0;

		// jumpReleaseFlag arms the cap that Action_SoftJump and Action_CycloneJump apply to
		// velocity.y using jumpRelease.
		jumpReleaseFlag = true;
		Action_PlaySoundUninterruptable(sfxJump);
	}
	public void Action_SoftJump()
	{
		if(jumpReleaseFlag)
		{
			jumpReleaseFlag = false;
			if(velocity.y > jumpRelease)
				velocity.y = jumpRelease;
		}

		float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
		float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);
		// Airborne in water, only velocity.y is set, to jumpStrength without jumpMultiplier, and
		// velocity.x is kept. On the ground this matches Action_Jump. Otherwise the current
		// velocity.x stands in for groundVel.
		if(targetWaterSurface != null && !onGround)
			velocity.y = jumpStrength;
		else if(onGround)
		{
			velocity.x = sin * -jumpStrength * jumpMultiplier + cos * groundVel;
			velocity.y = cos * jumpStrength * jumpMultiplier + sin * groundVel;
		}
		else
		{
			velocity.x = sin * -jumpStrength * jumpMultiplier + cos * velocity.x;
			velocity.y = cos * jumpStrength * jumpMultiplier + sin * velocity.x;
		}

		// During an uppercut the jump keeps at least 3 horizontal speed in the facing direction
		// and plays no jump sound.
		if(currentAnimation == "Uppercut")
		{
			if(direction == FPDirection.FACING_RIGHT)
				velocity.x = Mathf.Max(velocity.x, 3.0f);
			else
				velocity.x = Mathf.Min(velocity.x, -3.0f);
		}
		else
			Action_PlaySoundUninterruptable(sfxJump);

		velocity.x += currentPlatformVelocity.x;
		velocity.y += currentPlatformVelocity.y;
		currentPlatformVelocity.x = 0.0f;
		currentPlatformVelocity.y = 0.0f;

		// Unlike Action_Jump, this changes neither state nor animation, and leaves that to the
		// caller.
		onGround = false;
		groundAngle = 0.0f;

		skidTimer = 0;
		pushTimer = 0;
		genericTimer = 0;
		jumpReleaseFlag = true;
	}
	public void Action_CycloneJump()
	{
		if(jumpReleaseFlag)
		{
			jumpReleaseFlag = false;
			if(velocity.y > jumpRelease)
				velocity.y = jumpRelease;
		}

		float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
		float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);
		// No jumpMultiplier is applied, and height is 0.7x: at angle 0, velocity.y = 0.7 *
		// jumpStrength. The timers and state are not reset here.
		velocity.x = sin * -jumpStrength + cos * groundVel;
		velocity.y = cos * jumpStrength * 0.7f + sin * groundVel; // Slightly reduced jump height

		velocity.x += currentPlatformVelocity.x;
		velocity.y += currentPlatformVelocity.y;
		currentPlatformVelocity.x = 0.0f;
		currentPlatformVelocity.y = 0.0f;

		onGround = false;
		groundAngle = 0.0f;

		Action_PlaySoundUninterruptable(sfxJump);
	}

	public void Action_Guard()
	{
		genericTimer = 0;
		blinkDashFlag = true;
		state = State_Guard;
		// The guard state is entered even under NO_GUARDING, but then no guard window or flash is
		// granted. Max keeps a longer flash that is already running.
		if(!IsPowerupActive(FPPowerup.NO_GUARDING)) // Disables guarding for stages
		{
			flashTime = Mathf.Max(flashTime, GUARD_TIME);
			guardTime = 40.0f;
		}
	}
	public void Action_BoostBreakerShockwave()
	{
		// Screen shake is raised to at least 30, never lowered.
		screenShake = Mathf.Max(screenShake, 30.0f);
		Action_PlaySoundUninterruptable(sfxBigBoostLaunch);
		// Two wave projectiles of the player's faction spawn at the player: one going up at 15
		// with angle 90, and one going down at -15 with angle -90. Neither has an explosion or
		// sound.
		ProjectileBasic spawnProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
		spawnProjectile.velocity.x = 0.0f;
		spawnProjectile.velocity.y = 15.0f;
		spawnProjectile.animatorController = FPResources.animator[FPResources.ANIMATOR_BIGWAVE];
		spawnProjectile.animator = spawnProjectile.GetComponent<Animator>();
		spawnProjectile.animator.runtimeAnimatorController = spawnProjectile.animatorController;
		spawnProjectile.direction = direction;
		spawnProjectile.angle = 90;
		spawnProjectile.explodeType = FPExplodeType.NONE;
		spawnProjectile.sfxExplode = null;
		spawnProjectile.parentObject = this;
		spawnProjectile.faction = faction;
		ProjectileBasic spawnSecondProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
		spawnSecondProjectile.velocity.x = 0.0f;
		spawnSecondProjectile.velocity.y = -15.0f;
		spawnSecondProjectile.animatorController = FPResources.animator[FPResources.ANIMATOR_BIGWAVE];
		spawnSecondProjectile.animator = spawnSecondProjectile.GetComponent<Animator>();
		spawnSecondProjectile.animator.runtimeAnimatorController = spawnSecondProjectile.animatorController;
		spawnSecondProjectile.direction = direction;
		spawnSecondProjectile.angle = -90;
		spawnSecondProjectile.explodeType = FPExplodeType.NONE;
		spawnSecondProjectile.sfxExplode = null;
		spawnSecondProjectile.parentObject = this;
		spawnSecondProjectile.faction = faction;
	}

///////////////////////
// Character Specific 'Actions'
//////////////////////

	public void Action_MillaCubeSpawn()
	{
		// Energy is refilled on every call, but a cube spawns only while cubeSpawned is false.
		// This method never clears the flag.
		millaCubeEnergy = 100.0f;
		if(!cubeSpawned)
		{
			MillaMasterCube spawnCube = (MillaMasterCube)FPStage.CreateStageObject(MillaMasterCube.classID, position.x, position.y);
			spawnCube.parentObject = this;
			cubeSpawned = true;
		}
		Action_PlaySoundUninterruptable(sfxMillaCubeSpawn);
	}
	public void Action_MillaShieldSpawn()
	{
		genericTimer = 0;
		// The shield spawns off-screen at (-100, -100), and setPos then moves it into place after
		// its fields are set.
		MillaShield spawnShield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
		spawnShield.parentObject = this;
		spawnShield.faction = faction;
		spawnShield.superShield = false;
		spawnShield.attackPower = 2;
		spawnShield.attackEnemyInvTime = 5;
		spawnShield.animator.Play("Spawn", -1, 0.0f);
		spawnShield.setPos();
		Action_PlaySoundUninterruptable(sfxMillaShieldFire);
	}

	public void Action_NeeraProjectile(RuntimeAnimatorController projectileAnimator)
	{
		ProjectileBasic spawnProjectile;
		// The projectile is offset 8 units perpendicular to the facing line, and -8 during
		// "CrouchAttack_Loop". It spawns 32 units ahead.
		float xOffset = 8;
		if(currentAnimation == "CrouchAttack_Loop")
			xOffset = -8;
		if(direction == FPDirection.FACING_LEFT)
		{
			// Facing left at angle 0 this gives a spawn at (x - 32, y + 8) and a velocity of (-20,
			// 0). Facing right gives (x + 32, y + 8) and (20, 0).
			spawnProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
							  position.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + (Mathf.Sin(Mathf.Deg2Rad * angle) * xOffset),
							  position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * xOffset) - (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
			spawnProjectile.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * -20;
			spawnProjectile.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * -20;
		}
		else
		{
			spawnProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
							  position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + (Mathf.Sin(Mathf.Deg2Rad * angle) * xOffset),
							  position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * xOffset) + (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
			spawnProjectile.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 20;
			spawnProjectile.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 20;
		}
		spawnProjectile.animatorController = projectileAnimator;
		spawnProjectile.animator = spawnProjectile.GetComponent<Animator>();
		spawnProjectile.animator.runtimeAnimatorController = spawnProjectile.animatorController;
		spawnProjectile.direction = direction;
		spawnProjectile.angle = angle;
		// Unlike the shockwave, this projectile explodes with a white burst, and it is assigned to
		// the player's faction.
		spawnProjectile.explodeType = FPExplodeType.WHITEBURST;
		spawnProjectile.sfxExplode = null;
		spawnProjectile.parentObject = this;
		spawnProjectile.faction = faction;
	}
}
