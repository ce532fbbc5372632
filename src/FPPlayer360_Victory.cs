/*
 * Runs once per update as the active state for the player: a victory pose, an item-pickup pose,
 * and the Lilac move set. Action_Lilac_GroundMoves and Action_Lilac_AirMoves read this tick's
 * input and point this.state at one of the State_Lilac_* handlers. Each of those handlers then
 * runs every tick until its animation or timer ends, and hands control back to State_Ground,
 * State_InAir or State_Crouching. genericTimer is the one counter all these states share, so each
 * move that uses it sets it to 0 (or another start value) when it switches state. nextAttack
 * carries the three-hit strings from one state to the next, and jumpAbilityFlag blocks a second
 * airborne cyclone or uppercut until a handler clears it.
 */
using System;
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	public void State_Victory()
	{
		// Horizontal input is cleared every tick so the player cannot walk out of the pose, and
		// invincibility never drops below 30 while this state runs.
		this.input.left = false;
		this.input.right = false;
		this.angle = 0f;
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 30f);
		// A rider on the bike dismounts. The bike leaves as a disc object launched upward at 6,
		// and every movement stat and sound is copied from swapCharacter so the player carries on
		// as Carol on foot. characterID is overwritten here, so later ticks skip this block unless
		// swapCharacter was itself the bike.
		if (this.characterID == FPCharacterID.BIKECAROL)
		{
			CarolJumpDisc carolJumpDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, this.position.x, this.position.y);
			carolJumpDisc.animator.Play("Bike");
			carolJumpDisc.hangTime = 80f;
			carolJumpDisc.parentObject = this;
			carolJumpDisc.velocity.x = 0f;
			carolJumpDisc.velocity.y = 6f;
			carolJumpDisc.faction = this.faction;
			this.energy = 0f;
			this.Action_PlaySoundUninterruptable(this.sfxBoostCharge);
			this.audioChannel[CHANNEL_BIKEIDLE].Stop();
			this.audioChannel[CHANNEL_BIKEMOVE].Stop();
			this.characterID = this.swapCharacter.characterID;
			this.topSpeed = this.swapCharacter.topSpeed;
			this.acceleration = this.swapCharacter.acceleration;
			this.deceleration = this.swapCharacter.deceleration;
			this.airAceleration = this.swapCharacter.airAceleration;
			this.skidDeceleration = this.swapCharacter.skidDeceleration;
			this.skidThreshold = this.swapCharacter.skidThreshold;
			this.gravityStrength = this.swapCharacter.gravityStrength;
			this.jumpStrength = this.swapCharacter.jumpStrength;
			this.jumpRelease = this.swapCharacter.jumpRelease;
			this.climbingSpeed = this.swapCharacter.climbingSpeed;
			this.sfxJump = this.swapCharacter.sfxJump;
			this.sfxSkid = this.swapCharacter.sfxSkid;
			this.sfxIdle = this.swapCharacter.sfxIdle;
			this.sfxMove = this.swapCharacter.sfxMove;
			// The swap chain moves one link forward, so a later swap uses the record the old swap
			// pointed to.
			this.swapCharacter = this.swapCharacter.swapCharacter;
			this.animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
			this.hasSpecialItem = true;
			this.hasSwitchedAnimators = true;
			// childSprite is checked for null before its own childSprite renderer is switched back
			// on.
			if (this.childSprite != null)
			{
				this.childSprite.childSprite.enabled = true;
			}
		}
		if (this.onGround)
		{
			this.direction = FPDirection.FACING_RIGHT;
			// Because of the name check, the animation is set and the voice line plays only on the
			// first grounded tick, not on every tick.
			if (this.currentAnimation != "Victory")
			{
				this.SetPlayerAnimation("Victory", 0f, 0f);
				if (this.characterID != FPCharacterID.MILLA)
				{
					// The int overload of Random.Range excludes its upper bound, so any index from
					// 0 to Length-1 can be picked.
					this.Action_PlayVoice(this.vaClear[UnityEngine.Random.Range(0, this.vaClear.Length)]);
				}
			}
			// Ground speed is set to zero before ground physics, so the player stands still in the
			// pose.
			this.groundVel = 0f;
			this.ApplyGroundForces();
			// Only the player the stage camera follows moves the view, so other players leave the
			// camera alone.
			if (FPCamera.stageCamera.targetPlayer == this)
			{
				FPCamera.stageCamera.lookOffsetY = 60f;
			}
		}
		else
		{
			// While airborne, the player keeps falling under normal air physics and gravity, and
			// takes the victory pose on the first grounded tick.
			this.SetPlayerAnimation("Jumping", 0f, 0f);
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
	}

	/// <summary>
	/// A fixed timeline on genericTimer. Idle up to 30, then the ItemGet pose and sound once, a
	/// voice line between 60 and 70, and a return to State_Ground after 110. The timer also
	/// advances in the air.
	/// </summary>
	public void State_ItemGet()
	{
		this.input.left = false;
		this.input.right = false;
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 5f);
		if (FPCamera.stageCamera.targetPlayer == this)
		{
			FPCamera.stageCamera.lookOffsetY = 60f;
		}
		if (this.onGround)
		{
			if (this.genericTimer <= 30f)
			{
				this.SetPlayerAnimation("Idle", 0f, 0f);
			}
			else if (this.genericTimer > 30f && this.currentAnimation != "ItemGet")
			{
				// The currentAnimation check limits the pose, the sound and the turn to face right
				// to one play per pickup.
				this.SetPlayerAnimation("ItemGet", 0f, 0f);
				FPAudio.PlaySfx(FPAudio.SFX_ITEMGET);
				this.direction = FPDirection.FACING_RIGHT;
			}
			this.groundVel = 0f;
			this.ApplyGroundForces();
		}
		else
		{
			this.SetPlayerAnimation("Jumping", 0f, 0f);
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
		// Trace with deltaTime 1 from 0: Idle through 30, pose at 31, voice at 61 with the timer
		// jumping to 71, back to the ground state once the timer passes 110.
		this.genericTimer += FPStage.deltaTime;
		if (this.genericTimer > 110f)
		{
			// Resetting the timer here matters because the ground state and later moves reuse
			// genericTimer.
			this.genericTimer = 0f;
			this.state = new FPObjectState(this.State_Ground);
		}
		else if (this.genericTimer > 60f && this.genericTimer < 70f)
		{
			// Adding 10 moves the timer past 70, so the voice plays only once, and it also cuts
			// the remaining wait by 10.
			this.genericTimer += 10f;
			this.Action_PlayVoiceArray("ItemGet");
		}
	}
	
	/// <summary>
	/// The checks run in sequence, not as one chain, so a later match can overwrite a state set
	/// earlier in the same call. For example, pressing attack on the tick a boost starts replaces
	/// the boost with an attack.
	/// </summary>
	public void Action_Lilac_GroundMoves()
	{
		// boostCount is set back to zero on the ground. Each air boost adds one to it.
		this.boostCount = 0;
		// new FPObjectState(...) makes a delegate, and delegate equality compares target and
		// method, so this tests whether the current handler is that method. A boost needs energy
		// at exactly 100.
		if (this.input.specialHold && this.state != new FPObjectState(this.State_Lilac_DragonBoostPt2) && this.energy == 100f)
		{
			this.genericTimer = 0f;
			// Direction 2 means horizontal. State_Lilac_DragonBoostPt1 can change it to 0 (up) or
			// 1 (down) while charging.
			this.specialAttackDirection = 2;
			this.state = new FPObjectState(this.State_Lilac_DragonBoostPt1);
			this.Action_PlaySoundUninterruptable(this.sfxBoostCharge);
		}
		if (this.input.attackPress && !this.input.down && !this.input.jumpPress)
		{
			this.genericTimer = 0f;
			this.idleTimer = -this.fightStanceTime;
			if (this.input.up)
			{
				this.SetPlayerAnimation("Uppercut", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Uppercut);
				this.Action_StopSound();
				this.Action_PlayVoiceArray("HardAttack");
			}
			else if (this.state != new FPObjectState(this.State_Lilac_HairWhip))
			{
				// Below ground speed 4 the standing hair-whip string plays; faster, the AirAttack
				// string plays. If nextAttack is 2 or 3, that numbered hit plays and nextAttack
				// goes up by one. Any other value restarts at hit one with nextAttack 2. So
				// presses go 1, 2, 3, then back to 1.
				if (Mathf.Abs(this.groundVel) < 4f)
				{
					if (this.nextAttack > 1 && this.nextAttack < 4)
					{
						this.SetPlayerAnimation("HairWhip" + this.nextAttack, 0f, 0f);
						this.nextAttack++;
					}
					else
					{
						this.SetPlayerAnimation("HairWhip1", 0f, 0f);
						this.nextAttack = 2;
					}
				}
				else
				{
					if (this.nextAttack > 1 && this.nextAttack < 4)
					{
						this.SetPlayerAnimation("AirAttack" + this.nextAttack, 0f, 0f);
						this.nextAttack++;
					}
					else
					{
						this.SetPlayerAnimation("AirAttack", 0f, 0f);
						this.nextAttack = 2;
					}
					// The speed formula is 0.7 + |vx| * 0.05 with a floor of 1. It stays at 1
					// until |vx| reaches 6, and at vx 10 it gives 1.2.
					this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
					this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				}
				this.state = new FPObjectState(this.State_Lilac_HairWhip);
				this.combo = false;
				this.Action_StopSound();
			}
		}
		// Down+attack gives a cyclone when ground speed is above 1, or a crouch attack when
		// already crouching. Otherwise it does nothing.
		if (this.input.down && this.input.attackPress)
		{
			if (Mathf.Abs(this.groundVel) > 1f && this.state != new FPObjectState(this.State_Lilac_Cyclone))
			{
				this.genericTimer = 0f;
				this.SetPlayerAnimation("Cyclone", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Cyclone);
				this.attackStats = new FPObjectState(this.AttackStats_Cyclone);
				this.Action_PlaySound(this.sfxCyclone);
				// Setting voiceTimer to 600 means this voice plays again only once voiceTimer is
				// back at or below 0.
				if (this.voiceTimer <= 0f)
				{
					this.voiceTimer = 600f;
					this.Action_PlayVoiceArray("SpecialA");
				}
			}
			else if (this.state == new FPObjectState(this.State_Crouching))
			{
				this.SetPlayerAnimation("CrouchAttack", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_HairWhip);
				this.combo = false;
				this.idleTimer = -this.fightStanceTime;
				this.genericTimer = -20f;
				this.Action_PlayVoiceArray("Attack");
			}
		}
		else
		{
			// A blink needs blinkDashFlag, guard still held, and guardTime above 10 and no more
			// than 20. It adds 32 to ground speed in the facing direction. The early return skips
			// the guard check below.
			if (this.blinkDashFlag && this.guardTime <= 20f && this.guardTime > 10f && this.input.guardHold)
			{
				this.blinkDashFlag = false;
				this.genericTimer = 0f;
				if (this.direction == FPDirection.FACING_LEFT)
				{
					this.groundVel -= 32f;
				}
				else
				{
					this.groundVel += 32f;
				}
				this.state = new FPObjectState(this.State_Lilac_Blink);
				this.Action_PlaySoundUninterruptable(this.sfxLilacBlink);
				return;
			}
			// A guard starts when guardTime has run out and guard is pressed, or held while
			// guardBuffer is still above 0. Below speed 3 the player stops in place; faster,
			// GuardRun keeps the momentum.
			if (this.guardTime <= 0f && (this.input.guardPress || (this.guardBuffer > 0f && this.input.guardHold)))
			{
				if (Mathf.Abs(this.groundVel) < 3f)
				{
					this.SetPlayerAnimation("Guard", 0f, 0f);
					this.idleTimer = Mathf.Min(this.idleTimer, 0f);
					this.groundVel = 0f;
				}
				else
				{
					this.SetPlayerAnimation("GuardRun", 0f, 0f);
					this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
					this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				}
				this.Action_Guard();
				GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
				guardFlash.parentObject = this;
				this.Action_StopSound();
				FPAudio.PlaySfx(FPAudio.SFX_GUARD);
			}
			else if (this.currentAnimation != "Cyclone")
			{
				// When no guard starts and the cyclone is not playing, the child sprite's angle
				// and offsets go back to zero on every call.
				this.childSprite.angle = 0f;
				this.childSprite.xOffset = 0f;
				this.childSprite.yOffset = 0f;
			}
		}
	}
	
	public void Action_Lilac_AirMoves()
	{
		// One if/else-if chain, so at most one move starts per call. Priority order: dive kick,
		// cyclone, boost, attack, then blink or guard. A dive kick cannot restart while its second
		// half is running.
		if (this.input.down && this.input.attackPress && this.state != new FPObjectState(this.State_Lilac_DivekickPt2))
		{
			this.genericTimer = 0f;
			this.state = new FPObjectState(this.State_Lilac_DivekickPt1);
			this.Action_PlaySoundUninterruptable(this.sfxDivekick1);
		}
		else if (this.input.jumpPress && !this.jumpAbilityFlag && this.state != new FPObjectState(this.State_Lilac_Cyclone) && this.targetWaterSurface == null)
		{
			// The air cyclone needs jumpAbilityFlag clear, no cyclone already running, and no
			// target water surface. Holding down zeroes vertical speed instead of adding lift.
			if (this.input.down)
			{
				this.velocity.y = 0f;
			}
			else
			{
				// If the jump's release cut has not happened yet, it happens now: rise is capped
				// at jumpRelease, or at jumpStrength-2 during an uppercut. After that, rise is
				// raised to at least 5. Example with jumpRelease 4: vy 9 becomes 4, then 5; vy 2
				// becomes 5.
				if (this.jumpReleaseFlag)
				{
					this.jumpReleaseFlag = false;
					if (this.velocity.y > this.jumpRelease)
					{
						if (this.state == new FPObjectState(this.State_Lilac_Uppercut))
						{
							this.velocity.y = Mathf.Min(this.velocity.y, this.jumpStrength - 2f);
						}
						else
						{
							this.velocity.y = this.jumpRelease;
						}
					}
				}
				this.velocity.y = Mathf.Max(this.velocity.y, 5f);
			}
			this.genericTimer = 0f;
			this.SetPlayerAnimation("Cyclone", 0f, 0f);
			this.state = new FPObjectState(this.State_Lilac_Cyclone);
			// Setting the flag blocks a second cyclone or air uppercut until a landing handler
			// clears it.
			this.jumpAbilityFlag = true;
			this.attackStats = new FPObjectState(this.AttackStats_Cyclone);
			this.Action_PlaySound(this.sfxCyclone);
			if (this.voiceTimer <= 0f)
			{
				this.voiceTimer = 600f;
				this.Action_PlayVoiceArray("SpecialA");
			}
		}
		else if (this.input.specialHold && this.state != new FPObjectState(this.State_Lilac_DragonBoostPt2) && this.energy == 100f)
		{
			// Speed is cut to half horizontally and a quarter vertically, so the charge starts
			// nearly in place. Each air boost adds one to boostCount.
			this.velocity.x *= 0.5f;
			this.velocity.y *= 0.25f;
			this.genericTimer = 0f;
			this.specialAttackDirection = 2;
			this.boostCount++;
			this.state = new FPObjectState(this.State_Lilac_DragonBoostPt1);
			this.Action_PlaySoundUninterruptable(this.sfxBoostCharge);
		}
		else if (this.input.attackPress && this.state != new FPObjectState(this.State_Lilac_Uppercut))
		{
			// The air uppercut needs up held and jumpAbilityFlag clear. Any other attack press
			// starts the AirAttack string, unless a hair whip is already running.
			if (!this.jumpAbilityFlag && this.input.up)
			{
				this.SetPlayerAnimation("Uppercut", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Uppercut);
				this.angle = 0f;
				this.jumpAbilityFlag = true;
				this.Action_StopSound();
				this.Action_PlayVoiceArray("HardAttack");
			}
			else if (this.state != new FPObjectState(this.State_Lilac_HairWhip))
			{
				this.genericTimer = 0f;
				this.idleTimer = -this.fightStanceTime;
				if (this.nextAttack > 1 && this.nextAttack < 4)
				{
					this.SetPlayerAnimation("AirAttack" + this.nextAttack, 0f, 0f);
					this.nextAttack++;
				}
				else
				{
					this.SetPlayerAnimation("AirAttack", 0f, 0f);
					this.nextAttack = 2;
				}
				// The animation speed uses the same floor-of-1 formula as on the ground, based on
				// horizontal velocity.
				this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.state = new FPObjectState(this.State_Lilac_HairWhip);
				this.combo = false;
				this.Action_StopSound();
			}
		}
		else
		{
			// Same blink window as on the ground, but the 32 is added to velocity.x instead of
			// ground speed.
			if (this.blinkDashFlag && this.guardTime <= 20f && this.guardTime > 10f && this.input.guardHold)
			{
				this.blinkDashFlag = false;
				this.genericTimer = 0f;
				if (this.direction == FPDirection.FACING_LEFT)
				{
					this.velocity.x -= 32f;
				}
				else
				{
					this.velocity.x += 32f;
				}
				this.state = new FPObjectState(this.State_Lilac_Blink);
				this.Action_PlaySoundUninterruptable(this.sfxLilacBlink);
				return;
			}
			if (this.guardTime <= 0f && (this.input.guardPress || (this.guardBuffer > 0f && this.input.guardHold)))
			{
				// In the air the guard keeps its momentum. The only choice is the animation, set
				// by whether |vx| is above 12.
				if (Mathf.Abs(this.velocity.x) > 12f)
				{
					this.SetPlayerAnimation("GuardAirFast", 0f, 0f);
				}
				else
				{
					this.SetPlayerAnimation("GuardAir", 0f, 0f);
				}
				this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.Action_Guard();
				GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
				guardFlash.parentObject = this;
				this.Action_StopSound();
				FPAudio.PlaySfx(FPAudio.SFX_GUARD);
			}
			else if (this.currentAnimation != "Cyclone")
			{
				this.childSprite.angle = 0f;
				this.childSprite.xOffset = 0f;
				this.childSprite.yOffset = 0f;
			}
		}
	}
	
	/// <summary>
	/// Runs every tick while a hair whip or air attack plays. It handles buffering the next hit and
	/// ending the move when its animation finishes.
	/// </summary>
	public void State_Lilac_HairWhip()
	{
		if (this.onGround)
		{
			// On the ground, a jump press cancels the strike into a soft jump. The ability flag is
			// cleared on every grounded tick.
			if (this.input.jumpPress)
			{
				this.Action_SoftJump();
			}
			else
			{
				this.ApplyGroundForces();
				this.angle = this.groundAngle;
			}
			this.jumpAbilityFlag = false;
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			this.RotatePlayerUpright();
			// Letting go of jump cuts the rise to jumpRelease once, just as a normal jump does.
			if (!this.input.jumpHold && this.jumpReleaseFlag)
			{
				this.jumpReleaseFlag = false;
				if (this.velocity.y > this.jumpRelease)
				{
					this.velocity.y = this.jumpRelease;
				}
			}
			// In water there is extra upward push of 0.3 per deltaTime, and falling speed is
			// capped at 4.5.
			if (this.targetWaterSurface != null)
			{
				this.ApplyWaterForces();
				this.velocity.y += 0.3f * FPStage.deltaTime;
				if (this.velocity.y < -4.5f)
				{
					this.velocity.y = -4.5f;
				}
			}
		}
		// A press counts only in the second half of layer 0's animation (normalizedTime 0.5 or
		// more). It is stored in combo until the 95% mark.
		if (this.input.attackPress && this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
		{
			this.combo = true;
		}
		// Crouch attacks never chain. The next hit picks uppercut (grounded with up), the standing
		// string (grounded and slower than 4) or the AirAttack string, using the same nextAttack
		// steps as the ground moves.
		if (this.combo && this.currentAnimation != "CrouchAttack" && this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
		{
			this.combo = false;
			if (this.onGround && this.input.up)
			{
				this.SetPlayerAnimation("Uppercut", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Uppercut);
				this.Action_PlayVoiceArray("HardAttack");
			}
			else if (Mathf.Abs(this.groundVel) < 4f && this.onGround)
			{
				if (this.nextAttack > 1 && this.nextAttack < 4)
				{
					this.SetPlayerAnimation("HairWhip" + this.nextAttack, 0f, 0f);
					this.nextAttack++;
				}
				else
				{
					this.SetPlayerAnimation("HairWhip1", 0f, 0f);
					this.nextAttack = 2;
				}
			}
			else
			{
				if (this.nextAttack > 1 && this.nextAttack < 4)
				{
					this.SetPlayerAnimation("AirAttack" + this.nextAttack, 0f, 0f);
					this.nextAttack++;
				}
				else
				{
					this.SetPlayerAnimation("AirAttack", 0f, 0f);
					this.nextAttack = 2;
				}
				this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
			}
		}
		// When the animation ends at normalizedTime 1, a grounded player crouches if down is held
		// and speed is 3 or less, and otherwise returns to ground. An airborne player goes to
		// InAir.
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (this.onGround)
			{
				if (this.input.down && Mathf.Abs(this.groundVel) <= 3f)
				{
					this.state = new FPObjectState(this.State_Crouching);
					this.currentAnimation = string.Empty;
					this.SetPlayerAnimation("Crouching", 1f, 0f);
				}
				else
				{
					this.state = new FPObjectState(this.State_Ground);
				}
			}
			else
			{
				if (this.currentAnimation == "AirAttack" || this.currentAnimation == "AirAttack2" || this.currentAnimation == "AirAttack3")
				{
					// The Jumping values differ depending on whether an air attack or a ground
					// hair whip ended the move.
					this.SetPlayerAnimation("Jumping", 1f, 0.5f);
				}
				else
				{
					this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				}
				this.state = new FPObjectState(this.State_InAir);
			}
		}
		// The hair-whip stats are reassigned every tick, including the tick the state changes.
		this.attackStats = new FPObjectState(this.AttackStats_HairWhip);
	}
	
	/// <summary>
	/// The uppercut rises through its animation. In the air it calls Action_Lilac_AirMoves, so a
	/// dive kick, boost, cyclone, blink or guard can cancel it. That method skips attack presses
	/// while the uppercut runs.
	/// </summary>
	public void State_Lilac_Uppercut()
	{
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			this.RotatePlayerUpright();
			this.Action_Lilac_AirMoves();
			this.groundAngle = 0f;
			// The water push here is 0.1, weaker than the hair whip's 0.3. Falling is capped at
			// 4.5 in the same way.
			if (this.targetWaterSurface != null)
			{
				this.ApplyWaterForces();
				this.velocity.y += 0.1f * FPStage.deltaTime;
				if (this.velocity.y < -4.5f)
				{
					this.velocity.y = -4.5f;
				}
			}
		}
		// When the animation finishes, a grounded player goes to ground and an airborne one goes
		// to InAir with the Jumping animation.
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (this.onGround)
			{
				this.state = new FPObjectState(this.State_Ground);
			}
			else
			{
				this.SetPlayerAnimation("Jumping", 1f, 0.5f);
				this.state = new FPObjectState(this.State_InAir);
			}
		}
		// This runs after Action_Lilac_AirMoves, so it overwrites any attackStats that call set on
		// this tick.
		this.attackStats = new FPObjectState(this.AttackStats_HairWhip);
	}
	
	public void State_Lilac_DivekickPt1()
	{
		// The wind-up uses half gravity, and falling speed is capped at 24.
		this.ApplyAirForces();
		this.velocity.y += this.gravityStrength * FPStage.deltaTime * 0.5f;
		if (this.velocity.y < -24f)
		{
			this.velocity.y = -24f;
		}
		this.quadrant = 0;
		if (this.onGround)
		{
			this.jumpAbilityFlag = false;
		}
		// The wind-up lasts 25 frames. The voice line plays once: adding 10 pushes the timer out
		// of the 10 to 20 window.
		if (this.genericTimer < 25f)
		{
			this.genericTimer += FPStage.deltaTime;
			this.SetPlayerAnimation("Rolling", 0f, 0f);
			if (this.genericTimer >= 10f && this.genericTimer < 20f)
			{
				this.Action_PlayVoiceArray("HardAttack");
				this.genericTimer += 10f;
			}
		}
		else
		{
			// The launch adds 2 forward with a minimum of 3, then adds 5 downward speed. Facing
			// right: vx -1 becomes 3 and vx 5 becomes 7.
			if (this.direction == FPDirection.FACING_LEFT)
			{
				this.velocity.x = Mathf.Min(this.velocity.x - 2f, -3f);
			}
			else
			{
				this.velocity.x = Mathf.Max(this.velocity.x + 2f, 3f);
			}
			this.velocity.y -= 5f;
			this.genericTimer = 0f;
			this.SetPlayerAnimation("Divekick", 0f, 0f);
			this.state = new FPObjectState(this.State_Lilac_DivekickPt2);
			this.attackStats = new FPObjectState(this.AttackStats_Divekick);
			this.Action_PlaySoundUninterruptable(this.sfxDivekick2);
			// The kick keeps its stats: the next state does not set them again.
			return;
		}
		// Idle stats apply during the wind-up, so it does no damage before the kick.
		this.attackStats = new FPObjectState(this.AttackStats_Idle);
	}
	
	/// <summary>
	/// Runs every tick of the dive kick itself until landing or, in water, until vertical speed
	/// slows to -1 or more.
	/// </summary>
	public void State_Lilac_DivekickPt2()
	{
		this.ApplyAirForces();
		this.ApplyGravityForce();
		if (!this.onGround)
		{
			// While hitStun is above 0, the hit animation shows, and the timer is set to hold it
			// for 2 units after the hitstun ends before Divekick plays again.
			if (this.hitStun > 0f)
			{
				this.SetPlayerAnimation("Divekick2", 0f, 0f);
				this.genericTimer = 2f;
				this.idleTimer = -this.fightStanceTime;
			}
			else if (this.genericTimer > 0f)
			{
				this.genericTimer -= FPStage.deltaTime;
			}
			else if (this.genericTimer <= 0f)
			{
				this.SetPlayerAnimation("Divekick", 0f, 0f);
			}
			// An attack press during the kick sets nextAttack to 3, so the next air attack or hair
			// whip starts at hit three.
			if (this.input.attackPress)
			{
				this.nextAttack = 3;
			}
			if (this.targetWaterSurface != null)
			{
				this.ApplyWaterForces();
				if (this.velocity.y >= -1f)
				{
					this.state = new FPObjectState(this.State_Ground);
				}
			}
		}
		else
		{
			// Action_Lilac_AirMoves still runs after this on the landing tick, so its input checks
			// can still replace the ground state.
			this.state = new FPObjectState(this.State_Ground);
		}
		this.Action_Lilac_AirMoves();
	}
	
	/// <summary>
	/// The charge phase. For 30 timer units it takes a direction, can switch to a wing launch, and
	/// then fires the launch on the tick after.
	/// </summary>
	public void State_Lilac_DragonBoostPt1()
	{
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 15f);
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = 0f;
		}
		else
		{
			// In the air each velocity component moves 0.125 per deltaTime toward zero, so the
			// player floats while charging. Facing follows left/right input.
			if (this.velocity.x > 0f)
			{
				this.velocity.x -= 0.125f * FPStage.deltaTime;
			}
			else if (this.velocity.x < 0f)
			{
				this.velocity.x += 0.125f * FPStage.deltaTime;
			}
			if (this.velocity.y > 0f)
			{
				this.velocity.y -= 0.125f * FPStage.deltaTime;
			}
			else if (this.velocity.y < 0f)
			{
				this.velocity.y += 0.125f * FPStage.deltaTime;
			}
			if (this.input.left)
			{
				this.direction = FPDirection.FACING_LEFT;
			}
			else if (this.input.right)
			{
				this.direction = FPDirection.FACING_RIGHT;
			}
		}
		// The direction is latched from the last input pressed: up gives 0, down gives 1, left or
		// right gives 2. With no input, the earlier value stays.
		if (this.genericTimer < 30f)
		{
			this.genericTimer += FPStage.deltaTime;
			if (this.input.up)
			{
				this.specialAttackDirection = 0;
			}
			else if (this.input.down)
			{
				this.specialAttackDirection = 1;
			}
			else if (this.input.left)
			{
				this.specialAttackDirection = 2;
			}
			else if (this.input.right)
			{
				this.specialAttackDirection = 2;
			}
			// useSpecialItem is cleared each tick until Wings starts. With the item, a special
			// press starts Wings and restarts the charge at 0. When Wings finishes, the timer
			// jumps to 90, so the launch fires on the next tick with the flag set.
			if (this.currentAnimation != "Wings")
			{
				this.SetPlayerAnimation("Rolling", 0f, 0f);
				this.useSpecialItem = false;
				if (this.hasSpecialItem && this.input.specialPress)
				{
					this.SetPlayerAnimation("Wings", 0f, 0f);
					this.genericTimer = 0f;
					this.Action_PlaySound(this.sfxPounce);
					this.Action_PlayVoice(this.vaExtra[0]);
				}
			}
			else if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				this.genericTimer = 90f;
				this.useSpecialItem = true;
			}
			// Mathf.Repeat gives the timer modulo 4. With deltaTime 1 from 0, a sparkle appears on
			// one tick in four.
			if (Mathf.Repeat(this.genericTimer, 4f) < 1f)
			{
				FPStage.CreateStageObject(Sparkle.classID, this.position.x + UnityEngine.Random.Range(-24f, 24f), this.position.y + UnityEngine.Random.Range(-24f, 24f));
			}
		}
		else
		{
			// Up launches at (±12, 12) and down at (±12, -12), both leaving the ground. Horizontal
			// sets 18 in the air, or keeps any faster ground speed. Other values leave the
			// velocity as it is.
			if (this.specialAttackDirection != 0)
			{
				if (this.specialAttackDirection != 1)
				{
					if (this.specialAttackDirection == 2)
					{
						if (this.onGround)
						{
							if (this.direction == FPDirection.FACING_LEFT)
							{
								this.groundVel = Mathf.Min(-18f, this.groundVel);
							}
							else
							{
								this.groundVel = Mathf.Max(18f, this.groundVel);
							}
						}
						else if (this.direction == FPDirection.FACING_LEFT)
						{
							this.velocity.x = -18f;
							this.velocity.y = 0f;
						}
						else
						{
							this.velocity.x = 18f;
							this.velocity.y = 0f;
						}
					}
				}
				else
				{
					if (this.direction == FPDirection.FACING_LEFT)
					{
						this.velocity.x = -12f;
					}
					else
					{
						this.velocity.x = 12f;
					}
					this.velocity.y = -12f;
					this.onGround = false;
				}
			}
			else
			{
				if (this.direction == FPDirection.FACING_LEFT)
				{
					this.velocity.x = -12f;
				}
				else
				{
					this.velocity.x = 12f;
				}
				this.velocity.y = 12f;
				this.onGround = false;
			}
			BoostFlame boostFlame = (BoostFlame)FPStage.CreateStageObject(BoostFlame.classID, -100f, -100f);
			boostFlame.parentObject = this;
			boostFlame.spriteRenderer.sprite = boostFlame.defaultSprite;
			this.genericTimer = 0f;
			// With the wings, velocity is multiplied by 1.5, so 18 becomes 27 and 12 becomes 18.
			if (this.useSpecialItem)
			{
				this.velocity.x *= 1.5f;
				this.velocity.y *= 1.5f;
				this.Action_PlaySoundUninterruptable(this.sfxBigBoostLaunch);
			}
			else
			{
				this.Action_PlaySoundUninterruptable(this.sfxBoostLaunch);
			}
			this.state = new FPObjectState(this.State_Lilac_DragonBoostPt2);
			this.attackStats = new FPObjectState(this.AttackStats_Dragonboost);
			this.screenShake = Mathf.Max(this.screenShake, 10f);
			return;
		}
		// Idle stats apply while charging. When facing left, the knockback's x is then mirrored.
		this.attackStats = new FPObjectState(this.AttackStats_Idle);
		if (this.direction == FPDirection.FACING_LEFT)
		{
			this.attackKnockback.x = -this.attackKnockback.x;
		}
	}
	
	/// <summary>
	/// The launch phase lasts 34 timer units, and the timer stops while hitStun is above 0. A
	/// normal boost drains 3.4 energy per deltaTime. The wing boost advances at half rate and
	/// drains 1.7, so it lasts twice as long for the same energy per timer unit.
	/// </summary>
	public void State_Lilac_DragonBoostPt2()
	{
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 15f);
		if (this.useSpecialItem)
		{
			this.screenShake = Mathf.Max(this.screenShake, 10f);
		}
		if (this.genericTimer < 34f)
		{
			if (this.hitStun <= 0f)
			{
				if (!this.useSpecialItem)
				{
					this.SetPlayerAnimation("Dragonboost", 0f, 0f);
					this.energy -= 3.4f * FPStage.deltaTime;
					this.genericTimer += FPStage.deltaTime;
				}
				else
				{
					this.SetPlayerAnimation("Wings_Loop", 0f, 0f);
					this.energy -= 1.7f * FPStage.deltaTime;
					this.genericTimer += 0.5f * FPStage.deltaTime;
				}
				// With deltaTime 1, a fireball pair spawns on each of the first five ticks, while
				// the timer is 0 to 2.0. Each pair's wave offsets are 180 apart. At timer 1,
				// facing right, the x offsets are -14 and -20.
				if (this.useSpecialItem && this.genericTimer < 2.5f)
				{
					BoostFireball boostFireball = (BoostFireball)FPStage.CreateStageObject(BoostFireball.classID, -100f, -100f);
					boostFireball.parentObject = this;
					boostFireball.waveOffset = this.genericTimer * 2f * 20f;
					boostFireball.direction = this.direction;
					BoostFireball boostFireball2 = (BoostFireball)FPStage.CreateStageObject(BoostFireball.classID, -100f, -100f);
					boostFireball2.parentObject = this;
					boostFireball2.waveOffset = 180f + this.genericTimer * 2f * 20f;
					boostFireball2.direction = this.direction;
					if (this.direction == FPDirection.FACING_LEFT)
					{
						boostFireball.xOffset = this.genericTimer * 2f * 15f - 16f;
						boostFireball2.xOffset = this.genericTimer * 2f * 15f - 10f;
					}
					else
					{
						boostFireball.xOffset = this.genericTimer * 2f * -15f + 16f;
						boostFireball2.xOffset = this.genericTimer * 2f * -15f + 10f;
					}
				}
			}
			// On the ground, speed in the facing direction is kept at least 15, or 24 with wings.
			if (this.onGround)
			{
				if (this.direction == FPDirection.FACING_LEFT)
				{
					if (this.useSpecialItem && this.groundVel > -24f)
					{
						this.groundVel = -24f;
					}
					else if (!this.useSpecialItem && this.groundVel > -15f)
					{
						this.groundVel = -15f;
					}
				}
				else if (this.useSpecialItem && this.groundVel < 24f)
				{
					this.groundVel = 24f;
				}
				else if (!this.useSpecialItem && this.groundVel < 15f)
				{
					this.groundVel = 15f;
				}
				// Hitting a wall reverses the previous speed, and the XOR with FACING_RIGHT flips
				// the facing. If vertical speed is zero, specialPress is forced on, so the cancel
				// burst below fires in this same call.
				if (this.colliderWall != null && this.onGroundLastFrame)
				{
					this.groundVel = -this.prevGroundVel;
					this.direction ^= FPDirection.FACING_RIGHT;
					if (this.velocity.y == 0f)
					{
						this.input.specialPress = true;
					}
					this.Action_PlaySoundUninterruptable(this.sfxBoostRebound);
				}
				this.velocity.y = 0f;
				this.angle = this.groundAngle;
			}
			else
			{
				// In the air a wall reflects horizontal speed, and a roof keeps horizontal speed
				// while reflecting vertical speed.
				if (this.colliderWall != null)
				{
					this.velocity.x = -this.prevVelocity.x;
					this.direction ^= FPDirection.FACING_RIGHT;
					if (this.velocity.y == 0f)
					{
						this.input.specialPress = true;
					}
					this.Action_PlaySoundUninterruptable(this.sfxBoostRebound);
				}
				else if (this.colliderRoof != null)
				{
					this.velocity.x = this.prevVelocity.x;
					this.velocity.y = -this.prevVelocity.y;
					this.Action_PlaySoundUninterruptable(this.sfxBoostRebound);
				}
				if (this.velocity.x != 0f && this.state == new FPObjectState(this.State_Lilac_DragonBoostPt2))
				{
					if (this.direction == FPDirection.FACING_RIGHT)
					{
						// Atan2 times 180/π gives the travel angle in degrees. Left-facing adds
						// 180 so the flipped sprite lines up, and Repeat keeps the result in 0 to
						// 360. Right (12,12) gives 45; left (-12,12) gives 315.
						this.angle = Mathf.Atan2(this.velocity.y, this.velocity.x) * 57.29578f;
					}
					else
					{
						this.angle = Mathf.Atan2(this.velocity.y, this.velocity.x) * 57.29578f + 180f;
					}
					this.angle = Mathf.Repeat(this.angle + 360f, 360f);
				}
			}
			// A flame trail spawns on half of the timer units, pushed 9 units away from the
			// direction of travel.
			if (this.hitStun <= 0f && Mathf.Repeat(this.genericTimer, 2f) < 1f)
			{
				BoostFlameTrail boostFlameTrail = (BoostFlameTrail)FPStage.CreateStageObject(BoostFlameTrail.classID, this.position.x + UnityEngine.Random.Range(-24f, 24f), this.position.y + UnityEngine.Random.Range(-24f, 24f));
				boostFlameTrail.parentObject = this;
				boostFlameTrail.spriteRenderer.sprite = boostFlameTrail.defaultSprite;
				if (this.direction == FPDirection.FACING_LEFT)
				{
					boostFlameTrail.velocity.x = this.velocity.x + Mathf.Cos(0.017453292f * this.angle) * 9f;
					boostFlameTrail.velocity.y = this.velocity.y + Mathf.Sin(0.017453292f * this.angle) * 9f;
				}
				else
				{
					boostFlameTrail.velocity.x = this.velocity.x - Mathf.Cos(0.017453292f * this.angle) * 9f;
					boostFlameTrail.velocity.y = this.velocity.y - Mathf.Sin(0.017453292f * this.angle) * 9f;
				}
				boostFlameTrail.angle = this.angle;
			}
		}
		else
		{
			// When the boost ends, a wing boost releases a shockwave, and the player returns to
			// InAir.
			if (this.useSpecialItem)
			{
				this.Action_BoostBreakerShockwave();
			}
			this.genericTimer = 0f;
			this.angle = 0f;
			this.SetPlayerAnimation("Jumping", 0.25f, 0.25f);
			this.state = new FPObjectState(this.State_InAir);
		}
		// The cancel burst works on a real press or one forced by a rebound, and can run on the
		// same tick the boost ends. Energy halves and a guard starts. Normal boost: vy -6 becomes
		// 6.5 and vy 4 becomes 0. Wings: vy -6 becomes 10.5.
		if (this.input.specialPress)
		{
			this.genericTimer = 0f;
			this.onGround = false;
			this.angle = 0f;
			this.energy *= 0.5f;
			this.SetPlayerAnimation("GuardAir", 0f, 0f);
			this.Action_Guard();
			if (this.useSpecialItem)
			{
				if (this.velocity.y <= 0f)
				{
					this.velocity.y = this.velocity.y * 0.25f + 12f;
				}
				else
				{
					this.velocity.y -= 6f;
				}
				this.Action_BoostBreakerShockwave();
			}
			else
			{
				this.velocity.x *= 0.5f;
				if (this.velocity.y <= 0f)
				{
					this.velocity.y = this.velocity.y * 0.25f + 8f;
				}
				else
				{
					this.velocity.y -= 4f;
				}
				this.screenShake = Mathf.Max(this.screenShake, 10f);
				// Four sparks spread out at 45, 135, 225 and 315 degrees, each at speed 20.
				for (int i = 0; i < 4; i++)
				{
					Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, this.position.x, this.position.y);
					spark.velocity.x = Mathf.Cos(0.017453292f * (i * 90f + 45f)) * 20f;
					spark.velocity.y = Mathf.Sin(0.017453292f * (i * 90f + 45f)) * 20f;
				}
				this.Action_PlaySoundUninterruptable(this.sfxBoostExplosion);
			}
			// The explosion gets half the player's knockback, the same enemy invincibility time,
			// and the player's faction.
			BoostExplosion boostExplosion = (BoostExplosion)FPStage.CreateStageObject(BoostExplosion.classID, this.position.x, this.position.y);
			boostExplosion.attackKnockback.x = this.attackKnockback.x * 0.5f;
			boostExplosion.attackKnockback.y = this.attackKnockback.y * 0.5f;
			boostExplosion.attackEnemyInvTime = this.attackEnemyInvTime;
			boostExplosion.parentObject = this;
			boostExplosion.faction = this.faction;
			this.Action_StopVoice();
		}
	}
}
