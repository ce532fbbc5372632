/*
 * Runs a boss opponent as a state machine: the State_ methods assign the inherited state field to
 * hand control to each other, and most of them call InteractWithObjects for flinch, KO and damage
 * handling. The shared nextAttack counter links the moves. Running and jumping lead to shots and
 * dashes, and a rolling warp chains between the jumpPoints markers before a homing strike that
 * ends in State_Landing. Update chooses the opening state, retargets the nearest player and deals
 * contact damage through hbAttack. LateUpdate removes the ice block whenever the frozen state has
 * been left.
 */
using System;
using UnityEngine;

public class PlayerBossCorazon : PlayerBoss {
	[Header("Boss Settings")]
	// "Retreat" boss animation when beaten
	public bool retreatAnimation;

	// DEBUG
	public bool willFightCarol;
	// DEBUG

	public FPBaseObject[] jumpPoints;
	public AudioClip sfxShoot;
	public AudioClip sfxWarp;
	public AudioClip sfxCling;
	public AudioClip sfxRoll;
	public AudioClip sfxHomingStrike;
	public AudioClip sfxDashCharge;
	public AudioClip sfxDash;

	/// <summary>
	/// Where the current warp leg began; State_Warp interpolates from here toward the target jump
	/// point.
	/// </summary>
	private Vector2 warpStartPoint;
	/// <summary>
	/// Index into jumpPoints of the current warp target, set to the nearest point in
	/// State_WarpStart and then advanced with wraparound in State_WarpCling.
	/// </summary>
	private int targetJumpPoint;
	/// <summary>
	/// Counts chained warp legs; at 2 or more the next cling launches the homing strike and resets
	/// it to 0. Starting at 99 makes the opening warp from State_Default go straight to homing
	/// after its first cling.
	/// </summary>
	private int nextJumpPoint = 99;

	// Functions
	private void Start() {
		// The flinch threshold sits 25 below the starting health and drops another 25 at each
		// flinch, so health 100 flinches at 75, 50 and 25.
		healthToFlinch = health - 25;
		base.Start();

		// The id returned by the stage is kept as both the class id and this object's id.
		PlayerBoss.classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		objectID = classID;

		this.gameObject.SetActive(false);
		position.y += 500;
	}

	private void InteractWithObjects() {
		// Boss health checks
		if (health <= healthToFlinch) {
			// Only one threshold step is taken per call, so a hit from 100 to 40 flinches at 75
			// here and again at 50 on the next call.
			healthToFlinch -= 25;
			invincibility = 60;
			// Hurt is skipped during the warp states so the warp path is not broken off, but the
			// 60 ticks of invincibility still apply.
			if (state != State_WarpStart && state != State_Warp) {
				Action_Hurt();
			}
		}
		// The State_KO check makes this block run only once.
		if (state != State_KO && health <= 0) {
			if (frozen) {
				defrostTimer = 0;
				DestroyIceBlock();
				animator.speed = 1;
				frozen = false;
			}
			Action_PlaySound(sfxKO);
			Action_PlayVoice(vaKO);
			genericTimer = 35f;
			if (bgmBoss != null) {
				FPAudio.StopMusic();
			}
			FPStage.SetGameSpeed(0.25f);
			// Keeps 3/4 of the horizontal speed plus hurtKnockbackX, then forces at least 3 in the
			// knockback direction; velocity.x 1 with knockback -1 gives -0.25, which is raised to
			// -3.
			velocity.x = velocity.x * 0.75f + hurtKnockbackX;
			velocity.y = 8;
			if (velocity.x < 3 && velocity.x > -3) {
				if (hurtKnockbackX > 0) {
					velocity.x = 3;
				} else {
					velocity.x = -3;
				}
			}
			genericTimer = -20f;
			invincibility = 200;
			hitStun = 0;

			state = State_KO;
		}

		// Damage state checks
		switch (DamageCheck()) {
			case DAMAGED:
				flashTime = 2;
				break;

			case KILLED:
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				break;

			case FROZEN:
				state = State_Frozen;
				break;
		}
		cannotBeFrozen = false;
	}

	private void Update() {
		// DEBUG
		if (!willFightCarol && FPCamera.stageCamera.targetPlayer != null) {
			if (FPCamera.stageCamera.targetPlayer.characterID == FPCharacterID.CAROL || FPCamera.stageCamera.targetPlayer.characterID == FPCharacterID.BIKECAROL) {
				if (hasStarCard && FPStage.FindObjectType("ItemStarCard") > -1) {
					FPStage.CreateStageObject(ItemStarCard.classID, start.x, start.y + 80);
					FPStage.CreateStageObject(WhiteBurst.classID, start.x, start.y + 80);
				}
				FPStage.DestroyStageObject(this);
				return;
			}
		}
		// DEBUG

		PlayerBossUpdate();

		// State_Init only picks an animation and hands off: State_Default waits for activation,
		// while State_Running starts moving at once.
		if (state == State_Init) {
			// If player is in air
			if (onGround) {
				SetPlayerAnimation("Idle", 0, 0);
			} else {
				SetPlayerAnimation("Jumping", 1, 0.5f);
			}

			// Wait until boss started before moving
			if (!bossActivated) {
				state = State_Default;
			} else {
				state = State_Running;
			}
		}
		// "Retreat" boss animation check
		else if (retreatAnimation && FPSaveManager.timeRecord[FPStage.currentStage.stageID] > 0 && state == State_KO && genericTimer > 50f) {
			GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			flash.parentObject = null;
			state = State_Retreat;
			genericTimer = 0;
		}

		// Retargets the nearest player within 100000 units every frame.
		targetPlayer = FPStage.FindNearestPlayer(this, 100000);

		if (targetPlayer.state == targetPlayer.State_KO && targetPlayer.genericTimer >= -1f) {
			Action_PlayVoice(vaClear[UnityEngine.Random.Range(0, vaClear.Length - 1)]);
			isTalking = true;
			voiceTimer = 240f;
		}

		if (state != State_Frozen && state != State_KO) {
			// Hit detection for players
			if (onGround) {
				// Contact knockback is half the boss's current speed, taken from groundVel on the
				// ground and from velocity in the air.
				attackKnockback.x = groundVel * 0.5f;
			} else {
				attackKnockback.x = velocity.x * 0.5f;
			}
			attackKnockback.y = velocity.y * 0.5f;
			FPBaseObject nextObject = null;
			while (FPStage.ForEach(FPPlayer.classID, ref nextObject)) {
				FPPlayer player = (FPPlayer)nextObject;
				// Each overlapping player without invincibility takes 0.5 damage and 4 ticks of
				// hit stun. The boss also gets 4 ticks of hit stun, which pauses warp progress in
				// State_Warp.
				if (FPCollision.CheckOOBB(this, hbAttack, nextObject, player.hbTouch) && player.invincibilityTime <= 0) {
					player.hitStun = 4;
					player.hurtKnockbackX = attackKnockback.x;
					player.hurtKnockbackY = attackKnockback.y;
					player.healthDamage += 0.5f;
					player.Action_HitSpark(this);
					hitStun = 4;
				}
			}
		}
	}

	private void LateUpdate() {
		PlayerBossLateUpdate();

		// Unfreeze when state changes
		if (frozen && state != State_Frozen) {
			defrostTimer = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen = false;
		}
	}

	// Current state: Frozen
	public void State_Frozen() {
		// Create ice block
		if (!frozen && freezeTimer > 0) {
			// The ice sprites are made once, on the first frozen tick with freezeTimer positive;
			// the frozen flag blocks repeats.
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;

			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;

			frozen = true;
		}

		// Unfreeze when timer runs out
		if (defrostTimer < 60) {
			defrostTimer += FPStage.deltaTime;
			animator.speed = 0;
		} else {
			defrostTimer = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen = false;
			if (currentAnimation == "Shooting") {
				state = State_Shooting;
			} else {
				state = State_Init;
			}
		}
		// Hit detection
		InteractWithObjects();
	}

	// Boss Moveset
	public void Action_FireBlaster(RuntimeAnimatorController projectileAnimator) {
		ProjectileBasic proj;

		float propellerRange = 10f;
		// Five shots fan out at angle -20, -10, 0, +10 and +20 degrees, each at speed 20.
		for (int i = 0; i < 5; i++) {
			float bulletAngle = angle - 20f + (i * 10f);
			// Flipped
			if (direction == FPDirection.FACING_LEFT) {
				// The muzzle sits 32 units along the boss angle and 10 across it. Facing left
				// mirrors the forward offset and negates the velocity, so at angle 0 a shot spawns
				// at x-32, y+10 and moves at -20.
				proj = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
				position.x - Mathf.Cos(angle * Mathf.Deg2Rad) * 32f + Mathf.Sin(angle * Mathf.Deg2Rad) * propellerRange,
				position.y + Mathf.Cos(angle * Mathf.Deg2Rad) * propellerRange - Mathf.Sin(angle * Mathf.Deg2Rad) * 32f);
				proj.velocity.x = Mathf.Cos(bulletAngle * Mathf.Deg2Rad) * -20;
				proj.velocity.y = Mathf.Sin(bulletAngle * Mathf.Deg2Rad) * -20;
			}
			// Normal
			else {
				proj = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
				position.x + Mathf.Cos(angle * Mathf.Deg2Rad) * 32f + Mathf.Sin(angle * Mathf.Deg2Rad) * propellerRange,
				position.y + Mathf.Cos(angle * Mathf.Deg2Rad) * propellerRange + Mathf.Sin(angle * Mathf.Deg2Rad) * 32f);
				proj.velocity.x = Mathf.Cos(bulletAngle * Mathf.Deg2Rad) * 20;
				proj.velocity.y = Mathf.Sin(bulletAngle * Mathf.Deg2Rad) * 20;
			}
			proj.animatorController = projectileAnimator;
			proj.animator = proj.GetComponent<Animator>();
			proj.animator.runtimeAnimatorController = proj.animatorController;
			proj.direction = direction;
			proj.angle = bulletAngle;
			proj.explodeType = FPExplodeType.WHITEBURST;
			proj.sfxExplode = null;

			// Parent and faction are copied so the shots count as the boss's own.
			proj.parentObject = this;
			proj.faction = faction;
		}
		Action_PlaySound(sfxShoot);
	}

	public void Action_FacePlayer() {
		if (targetPlayer != null) {
			// Direction stays unchanged when the x positions are equal.
			if (position.x > targetPlayer.position.x) {
				direction = FPDirection.FACING_LEFT;
			} else if (position.x < targetPlayer.position.x) {
				direction = FPDirection.FACING_RIGHT;
			}
		}
	}

	private void Action_Dash() {
		// Only switches to State_Dash and shows a 64x64 warning for 100 ticks; the speed boost
		// waits in State_Dash until the charge animation ends.
		state = State_Dash;
		Action_PlaySound(sfxDashCharge);
		Warning w = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		w.parentObject = this;
		w.warningBoxSize.x = 64;
		w.warningBoxSize.y = 64;
		w.top = true;
		w.left = true;
		w.right = true;
		w.bottom = true;
		w.duration = 100;
		w.snapToParent = true;
		w.parentOffset.x = 0;
		w.parentOffset.y = 0;
	}

	private void Action_Warp() {
		// Spawn Carol spin
		CarolSpin spin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
		spin.parentBoss = this;
		// Spawn flash
		GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
		flash.parentObject = null;
		// Each leg starts from the current position, so chained warps run from point to point.
		warpStartPoint = position;
		state = State_Warp;
		Action_PlaySound(sfxWarp);
		Warning w = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		w.parentObject = this;
		w.warningBoxSize.x = 64;
		w.warningBoxSize.y = 64;
		w.top = true;
		w.left = true;
		w.right = true;
		w.bottom = true;
		w.duration = 30;
		w.snapToParent = true;
		w.parentOffset.x = 0;
		w.parentOffset.y = 0;
	}

	// States
	private void State_Default() {
		// The sprite is cleared each tick while waiting; activation needs the target inside the
		// box that bossActivation extends to each side of the boss.
		spriteRenderer.sprite = null;

		// Activate boss if player gets close
		if (!bossActivated && targetPlayer != null && targetPlayer.position.x > position.x - bossActivation.x && targetPlayer.position.x < position.x + bossActivation.x && targetPlayer.position.y > position.y - bossActivation.y && targetPlayer.position.y < position.y + bossActivation.y) {
			// BGM
			if (bgmBoss != null) {
				FPAudio.PlayMusic(bgmBoss);
			}
			// Voice
			Action_PlayVoice(vaStart[UnityEngine.Random.Range(0, vaStart.Length - 1)]);
			isTalking = true;
			voiceTimer = 240;
			// Activate boss
			bossActivated = true;
			// Boss HUD
			FPBossHud bossHUD = GetComponent<FPBossHud>();
			if (bossHUD != null) {
				bossHUD.MoveIn();
			}
			// Warp to first position
			warpStartPoint = position;
			// The first warp heads to jumpPoints[0], because targetJumpPoint starts at 0.
			state = State_Warp;
		}
	}

	private void State_Landing() {
		InteractWithObjects();
		Process360Movement();

		// Land on ground and snap angle
		if (onGround) {
			ApplyGroundForces();
			angle = groundAngle;
		} else {
			ApplyAirForces();
			ApplyGravityForce();
		}

		// Wait until landing animation is complete
		if (currentAnimation == "JumpPad") {
			// Holds the JumpPad pose until it finishes, then switches to FightStance so that the
			// next tick picks an attack.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				SetPlayerAnimation("FightStance", 0, 0);
			}
		} else {
			genericTimer = 0;
			// nextAttack is not advanced here: 0 shoots, while 1 and 2 both dash.
			switch (nextAttack) {
				case 0:
					Action_FacePlayer();
					state = State_Shooting;
					break;

				case 1:
					Action_FacePlayer();
					Action_Dash();
					break;

				case 2:
					Action_FacePlayer();
					Action_Dash();
					break;
			}
		}
	}

	private void State_Dash() {
		SetPlayerAnimation("Dash", 0, 0);
		InteractWithObjects();
		Process360Movement();

		genericTimer += FPStage.deltaTime;

		if (onGround) {
			ApplyGroundForces();
		} else {
			ApplyAirForces();
			// In the air above speed 3, horizontal speed loses 1/32 per tick scaled by deltaTime,
			// so 10 becomes 9.6875.
			if (Mathf.Abs(velocity.x) > 3) {
				velocity.x -= (velocity.x - velocity.x * 0.96875f) * FPStage.deltaTime;
			}
		}

		if (genericTimer > 5) {
			// Wait until initial charge animation is complete
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				SetPlayerAnimation("Dash_Loop", 0, 0);
				genericTimer = 0;

				// Instant boost to velocity
				if (onGround) {
					if (direction == FPDirection.FACING_RIGHT) {
						// Max and Min raise the speed to at least 14 in the facing direction
						// without slowing a boss that is already faster.
						groundVel = Mathf.Max(groundVel, 14);
					} else {
						groundVel = Mathf.Min(groundVel, -14);
					}
				} else {
					if (direction == FPDirection.FACING_RIGHT) {
						velocity.x = Mathf.Max(velocity.x, 14);
					} else {
						velocity.x = Mathf.Min(velocity.x, -14);
					}
				}
				// State_Running keeps the dash going because the animation is now Dash_Loop.
				state = State_Running;
				Action_PlaySound(sfxDash);
			}
		}
	}

	// Normal movement
	private void State_Running() {
		InteractWithObjects();
		Process360Movement();

		// On ground
		if (onGround) {
			ApplyGroundForces();
			angle = groundAngle;
		}
		// In air
		else {
			ApplyAirForces();
			// Gravity if not dashing
			if (currentAnimation != "Dash_Loop") {
				ApplyGravityForce();
			}

			if (currentAnimation == "Walking" ||
			currentAnimation == "Running" ||
			currentAnimation == "TopSpeed" ||
			currentAnimation == "Hit1" ||
			currentAnimation == "Hit2") {
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				animator.speed = 1;
			}
		}

		if (currentAnimation != "Dash_Loop") {
			// Check if flip is needed, walls first
			if (onGround) {
				ApplyGroundAnimation();

				// Every 30 ticks on the ground the boss picks a move, but only on flat ground
				// (angle under 10 or over 350) or on a ceiling (170 to 190); on walls and slopes
				// it keeps running.
				genericTimer += FPStage.deltaTime;
				if (genericTimer >= 30) {
					// Flip on flat ground
					if (groundAngle < 10 || groundAngle > 350) {
						input.left = false;
						input.right = false;
						onGround = false;
						genericTimer = 0;

						// Use dash
						if (nextAttack == 1) {
							Action_FacePlayer();
							Action_Dash();
							nextAttack++;
						}
						// Jump off
						else {
							velocity.y = 10;
							state = State_Jumping;
							Action_PlaySound(sfxJump);
						}
						return;
					}
					// Flip on ceiling
					else if (groundAngle < 190 && groundAngle > 170) {
						input.left = false;
						input.right = false;
						// On a ceiling the boss reverses, drops off at -10, and starts the timer
						// at -30, so the attack check in State_Jumping needs 50 ticks.
						direction ^= FPDirection.FACING_RIGHT;
						onGround = false;
						velocity.y = -10;
						genericTimer = -30;
						state = State_Jumping;
						Action_PlaySound(sfxJump);
						return;
					}
				}
			}
		} else {
			// Dust effect
			genericTimer += FPStage.deltaTime;
			// Repeat(timer, 3) > 1 spawns dust on about two of every three ticks, scattered up to
			// 20 units around the boss.
			if (Mathf.Repeat(genericTimer, 3) > 1) {
				FPStage.CreateStageObject(Dust.classID, position.x + UnityEngine.Random.Range(-20f, 20f), position.y + 16 + UnityEngine.Random.Range(-20f, 20f));
			}

			// Dash movement
			if (direction == FPDirection.FACING_RIGHT) {
				groundVel = Mathf.Max(groundVel, 14);
			} else {
				groundVel = Mathf.Min(groundVel, -14);
			}

			// After 60 ticks the animation changes away from Dash_Loop, which ends the dash and
			// returns to normal running.
			if (genericTimer > 60) {
				genericTimer = 0;

				if (onGround) {
					SetPlayerAnimation("TopSpeed", 0, 0);
				} else {
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				}
			}
		}

		// Turn on wall collision
		if (colliderWall != null) {
			if (onGround) {
				groundVel = -groundVel;
			} else {
				velocity.x = -prevVelocity.x;
			}
			direction ^= FPDirection.FACING_RIGHT;
		}

		// Input for moving left and right
		if (direction == FPDirection.FACING_RIGHT) {
			input.right = true;
			input.left = false;
		} else {
			input.left = true;
			input.right = false;
		}
	}

	// Jumping state
	private void State_Jumping() {
		InteractWithObjects();
		Process360Movement();
		RotatePlayerUpright();
		genericTimer += FPStage.deltaTime;
		// Land on ground and snap angle
		if (onGround) {
			ApplyGroundForces();
			// On landing, nextAttack 0 or 1 shoots and advances, while 2 dashes without advancing.
			// The warp is therefore reached only from the air.
			switch (nextAttack) {
				case 0:
					state = State_Shooting;
					nextAttack++;
					break;

				case 1:
					state = State_Shooting;
					nextAttack++;
					break;

				case 2:
					Action_FacePlayer();
					Action_Dash();
					break;
			}
		} else {
			SetPlayerAnimation("Jumping", 0, 0);
			animator.speed = 1;
			ApplyAirForces();
			ApplyGravityForce();

			// Use attack at end of jump
			if (genericTimer > 20 && velocity.y < 0) {
				genericTimer = 0;
				switch (nextAttack) {
					case 0:
						Action_FacePlayer();
						Action_Dash();
						nextAttack++;
						break;

					case 2:
						state = State_WarpStart;
						Action_PlaySound(sfxRoll);
						nextAttack = 0;
						Action_PlayVoice(vaHardAttack[UnityEngine.Random.Range(0, vaHardAttack.Length - 1)]);
						break;
				}
			}
		}
	}

	// Warp attack (Part 1)
	// Curl into ball
	private void State_WarpStart() {
		InteractWithObjects();

		// The attack hitbox stays off while curling; State_Warp turns it back on.
		hbAttack.enabled = false;

		SetPlayerAnimation("Rolling", 0, 0);
		genericTimer += FPStage.deltaTime;

		if (genericTimer > 20) {
			genericTimer = 0;

			// Move to closest jump point
			float closestDistance = 100000f;
			targetJumpPoint = 0;
			// Picks the nearest jump point by distance, and ties keep the lower index.
			for (int i = 0; i < jumpPoints.Length; i++) {
				float distanceBetween = Vector2.Distance(jumpPoints[i].position, position);
				if (distanceBetween < closestDistance) {
					closestDistance = distanceBetween;
					targetJumpPoint = i;
				}
			}
			Action_Warp();
		}
	}

	// Warp attack (Part 2)
	private void State_Warp() {
		// If he died don't do his attack
		if (health <= 0) {
			return;
		}

		// Move between warp points
		onGround = false;
		InteractWithObjects();

		hbAttack.enabled = true;

		SetPlayerAnimation("Rolling", 0, 0);

		Vector2 warpEndPoint = new Vector2(jumpPoints[targetJumpPoint].transform.position.x, jumpPoints[targetJumpPoint].transform.position.y);
		float distance = Mathf.Abs(Mathf.Sqrt(Mathf.Pow(warpEndPoint.x - warpStartPoint.x, 2) + Mathf.Pow(warpEndPoint.y - warpStartPoint.y, 2)));
		if (hitStun <= 0) {
			// genericTimer is the 0-to-1 interpolation fraction. Adding 15/distance per tick moves
			// 15 units a tick, so a 300-unit leg takes 20 ticks; progress stalls while hitStun is
			// positive.
			genericTimer += FPStage.deltaTime * (15.0f / distance);
		}
		velocity.x = 0;
		velocity.y = 0;
		position.x = warpStartPoint.x * (1 - genericTimer) + warpEndPoint.x * genericTimer;
		position.y = warpStartPoint.y * (1 - genericTimer) + warpEndPoint.y * genericTimer;

		if (genericTimer >= 1) {
			// On arrival the boss takes the jump point's angle, which is used to aim the homing
			// launch.
			angle = jumpPoints[targetJumpPoint].angle;

			state = State_WarpCling;
			genericTimer = 0;
			Action_PlaySound(sfxCling);
		}
	}

	private void State_WarpCling() {
		SetPlayerAnimation("JumpPad", 0, 0);
		InteractWithObjects();

		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5) {
			// Wait until cling animation is over
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				genericTimer = 0;

				// From State_WarpStart nextJumpPoint is 0, so the clings at 0 and 1 advance
				// targetJumpPoint and warp again, and the cling at 2 launches homing: three legs
				// in all.
				if (nextJumpPoint >= 2) {
					state = State_Homing;

					// Fire towards player
					float finalAngle = angle;
					if (targetPlayer != null) {
						// Aims at the player, clamped to within 45 degrees of angle+90, the
						// direction away from the clinging surface; both values get +360 so they
						// compare in one range. At angle 0 with the player level to the right, 360
						// clamps into [405, 495] as 405, a 45 degree launch at speed 15.
						finalAngle = Mathf.Atan2(targetPlayer.position.y - position.y, targetPlayer.position.x - position.x) * Mathf.Rad2Deg;
						finalAngle += 360;
						angle += 360;
						finalAngle = Mathf.Max(angle + 90 - 45, Mathf.Min(finalAngle, angle + 90 + 45)) * Mathf.Deg2Rad;
					}
					velocity.x = Mathf.Cos(finalAngle) * 15;
					velocity.y = Mathf.Sin(finalAngle) * 15;
					angle = 0;

					nextJumpPoint = 0;

					// Spawn Carol spin
					CarolSpin spin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
					spin.parentBoss = this;
					// Spawn flash
					GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
					flash.parentObject = null;

					Action_PlaySound(sfxWarp);
					Action_PlayVoice(vaSpecialA[UnityEngine.Random.Range(0, vaSpecialA.Length - 1)]);
				} else {
					// Increment jump point
					targetJumpPoint++;
					if (targetJumpPoint >= jumpPoints.Length) {
						targetJumpPoint = 0;
					}
					nextJumpPoint++;
					Action_Warp();
				}
			}
		}
	}

	private void State_Homing() {
		SetPlayerAnimation("Rolling", 0, 0);
		InteractWithObjects();
		Process360Movement();

		hbAttack.enabled = true;

		// Land on ground and snap angle
		if (onGround) {
			// Hit ground
			if (genericTimer == 0) {
				// Spawn flash effect
				FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);

				// Sparks
				for (int i = 0; i < 3; i++) {
					Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
					spark.velocity.x = Mathf.Cos((i * 90 + 45) * Mathf.Deg2Rad) * 20;
					spark.velocity.y = Mathf.Sin((i * 90 + 45) * Mathf.Deg2Rad) * 20;
				}
				// Second hit on ground
				animator.speed = 2;
				velocity.y = 10;
				onGround = false;
				genericTimer++;
				Action_PlaySound(sfxHomingStrike);
			} else {
				// Pause on ground
				state = State_Landing;
				// Ground speed is halted, and the JumpPad animation makes State_Landing wait for
				// it before attacking.
				groundVel = 0;
				SetPlayerAnimation("JumpPad", 0, 0);
				Action_PlaySound(sfxCling);
			}
		}
		// In air
		else {
			ApplyAirForces();
			ApplyGravityForce();
			angle = 0;
			// Flip if hitting a wall
			if (colliderWall != null) {
				velocity.x = -prevVelocity.x;
				direction ^= FPDirection.FACING_RIGHT;
			}
		}
	}

	private void State_Shooting() {
		SetPlayerAnimation("Shoot", 0, 0);
		InteractWithObjects();

		// Land on ground and snap angle
		if (onGround) {
			ApplyGroundForces();
			angle = groundAngle;
		} else {
			ApplyAirForces();
			ApplyGravityForce();
		}

		genericTimer += FPStage.deltaTime;
		// After more than 5 ticks and a finished Shoot animation, the boss returns to running.
		if (genericTimer > 5f) {
			// Wait until initial charge animation is complete
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				genericTimer = 0;
				state = State_Running;
			}
		}
	}

	private void State_Retreat() {
		Process360Movement();

		// Land on ground and snap angle
		if (onGround) {
			ApplyGroundForces();
			angle = groundAngle;
		} else {
			ApplyAirForces();
			ApplyGravityForce();
		}

		// Counts to 5 in JumpPad and waits for it to end, then jumps the timer to 10 and plays
		// Retreat. It counts on to 15 and destroys the boss once that animation has finished.
		if (genericTimer < 10) {
			SetPlayerAnimation("JumpPad", 0, 0);
			if (genericTimer < 5f) {
				genericTimer += FPStage.deltaTime;
			} else {
				// Wait until cling animation is over
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
					genericTimer = 10;
					SetPlayerAnimation("Retreat", 0, 0);
				}
			}
		} else if (genericTimer < 15) {
			genericTimer += FPStage.deltaTime;
		} else {
			// Wait until cling animation is over
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
