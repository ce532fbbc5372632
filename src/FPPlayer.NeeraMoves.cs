/*
 * Runs Neera's attack states as per-frame FPPlayer state methods. Each method is installed by
 * assigning the state delegate, reads clip progress from normalizedTime on animator layer 0, and
 * hands control back to State_Ground, State_Crouching or State_InAir when that clip finishes. The
 * neutral attack can chain into a held loop (AttackNeutralPt2) or into the forward attack, using
 * genericTimer and combo as shared state. All four states repeat the same ground and air physics:
 * ground forces or a soft jump, air forces with gravity, an early-release jump cap, and extra
 * water buoyancy.
 */
using UnityEngine;

public partial class FPPlayer : FPBase360 {
	
	/// <summary>
	/// Combo and exit checks begin only once genericTimer, summed from FPStage.deltaTime, passes 2.
	/// Holding attack sets combo, and at 0.6 of the clip combo chooses a follow-up. Without combo,
	/// the state exits when the clip ends.
	/// </summary>
	public void State_Neera_AttackNeutral() {
		
		animator.speed = 1f;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 2) {
			
			if (!combo && input.attackHold) {
				// Holding attack counts only once the clip is at least half played, so a hold at
				// the very start does not latch combo.
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f) {
					combo = true;
				}
			} else if (combo) {
				// Continue to owned animation, holding attack triggers extra combo steps.
				
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f) {
					if (currentAnimation == "CrouchAttack") {
						SetPlayerAnimation("CrouchAttack_Loop");
						state = State_Neera_AttackNeutralPt2;
					} else if (input.right || input.left) {
						// A held direction starts the forward attack only from 0.9 of the clip.
						// Before that, nothing happens here, and the neutral loops below are not
						// chosen while a direction is held.
						if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f) {
							if (onGround) {
								SetPlayerAnimation("AttackForward");
							} else {
								SetPlayerAnimation("AirAttackForward");
							}
							genericTimer = 0;
							state = State_Neera_AttackForward;
							idleTimer = -fightStanceTime;
							combo = false;
						}
					} else if (Mathf.Abs(groundVel) < 4f && onGround) {
						SetPlayerAnimation("AttackNeutral_Loop");
						state = State_Neera_AttackNeutralPt2;
					} else {
						SetPlayerAnimation("AirAttackNeutral_Loop");
						genericTimer = 0;
						state = State_Neera_AttackNeutralPt2;
					}
				}
			}
			
			if (!combo) {
				// End animation immediately is not holding attack.
				
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
					if (currentAnimation == "CrouchAttack") {
						state = State_Crouching;
						currentAnimation = "Crouching";
						animator.Play("Crouching_Loop");
					} else if (onGround) {
						state = State_Ground;
						currentAnimation = "Idle";
						animator.Play("Idle");
						if (childAnimator != null) {
							childAnimator.gameObject.SetActive(true);
							childAnimator.Play("Idle");
						}
					} else {
						// The first numeric argument passed for Jumping is 1 after
						// AirAttackNeutral and 0.5 after any other animation, such as a ground
						// attack that left the ground.
						if (currentAnimation == "AirAttackNeutral") {
							SetPlayerAnimation("Jumping", 1f, 0.5f);
						} else {
							SetPlayerAnimation("Jumping", 0.5f, 0.5f);
						}
						state = State_InAir;
					}
				}
			}
		}
		
		attackStats = AttackStats_NeeraNeutral;
		
		if (onGround) {
			if (input.jumpPress) {
				// Resetting genericTimer on a jump makes the combo and exit checks wait until the
				// timer passes 2 again.
				genericTimer = 0;
				Action_SoftJump();
			} else {
				ApplyGroundForces();
				groundVel *= 0.98f; // Movement penalty.
				angle = groundAngle;
			}
			jumpAbilityFlag = false;
		} else {
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			
			// Letting go of jump early caps upward speed at jumpRelease. Clearing jumpReleaseFlag
			// makes the cap apply once only.
			if (!input.jumpHold && jumpReleaseFlag) {
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease) {
					velocity.y = jumpRelease;
				}
			}
			
			// After the normal water forces, 0.3 times deltaTime is added upward and falling speed
			// is clamped, e.g. velocity.y -5 becomes -4.5.
			if (targetWaterSurface != null) {
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f) {
					velocity.y = -4.5f;
				}
			}
		}
	}

	/// <summary>
	/// Held loop reached from the neutral attack. Each frame it re-applies the loop that matches
	/// ground, crouch or air, passing the current normalizedTime, so landing or leaving the ground
	/// swaps between the ground and air loops.
	/// </summary>
	public void State_Neera_AttackNeutralPt2() {
		
		animator.speed = 1f;
		if (onGround) {
			if (input.jumpPress) {
					Action_SoftJump();
			} else if (currentAnimation == "CrouchAttack_Loop") {
				SetPlayerAnimation("CrouchAttack_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
				// Left and right are cleared before ApplyGroundForces runs, so that call sees no
				// direction held.
				input.left = false;
				input.right = false;
				ApplyGroundForces();
				angle = groundAngle;
			} else {
				SetPlayerAnimation("AttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
				input.left = false;
				input.right = false;
				ApplyGroundForces();
				angle = groundAngle;
			}
			jumpAbilityFlag = false;
		} else {
			SetPlayerAnimation("AirAttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			
			if (!input.jumpHold && jumpReleaseFlag) {
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease) {
					velocity.y = jumpRelease;
				}
			}
			
			if (targetWaterSurface != null) {
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f) {
					velocity.y = -4.5f;
				}
			}
		}

		// No exit happens while attack is held. After release, the state ends on the first frame
		// with normalizedTime at least 1.
		if (!input.attackHold) {
		
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				if (currentAnimation == "CrouchAttack_Loop") {
					state = State_Crouching;
					currentAnimation = "Crouching";
					animator.Play("Crouching_Loop");
				} else if (onGround) {
					state = State_Ground;
					currentAnimation = "Idle";
					animator.Play("Idle");
				} else {
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
					state = State_InAir;
				}
			}
		}
	}
	
	/// <summary>
	/// Shared by several animations. The camera look-up applies to the SpecialUp pair, and
	/// attackStats is picked from currentAnimation at the end of each frame.
	/// </summary>
	public void State_Neera_AttackForward() {
		
		animator.speed = 1f;
		
		if (currentAnimation == "SpecialUp" || currentAnimation == "AirSpecialUp") {
			// Only the player the stage camera follows raises its look offset.
			if (FPCamera.stageCamera.targetPlayer == this) {
				FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
			}
		}

		if (onGround) {
			if (input.jumpPress) {
					Action_SoftJump();
			} else {
				ApplyGroundForces();
				angle = groundAngle;
			}
			jumpAbilityFlag = false;
		} else {
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			
			if (!input.jumpHold && jumpReleaseFlag) {
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease) {
					velocity.y = jumpRelease;
				}
			}
			
			if (targetWaterSurface != null) {
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f) {
					velocity.y = -4.5f;
				}
			}
		}
		
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
			
			if (onGround) {
				state = State_Ground;
				currentAnimation = "Idle";
				animator.Play("Idle");
				if (childAnimator != null) {
					childAnimator.gameObject.SetActive(true);
					childAnimator.Play("Idle");
				}
			} else {
				if (currentAnimation == "AirAttackForward") {
					SetPlayerAnimation("Jumping", 1f, 0.5f);
				} else {
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				}
				state = State_InAir;
			}
		} else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.35f && currentAnimation == "AirAttackForward" && velocity.y < 0) {
			velocity.y = Mathf.Min(velocity.y + 0.4f, 0f);
		} else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.35f && currentAnimation == "AirAttackForward" && onGround) {
			SetPlayerAnimation("AttackForward", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		}
		
		// The up and down variants get their own stats. Every other animation, the SpecialDown
		// pair included, uses the forward stats.
		if (currentAnimation == "AttackUp" || currentAnimation == "AirAttackUp") {
			attackStats = AttackStats_NeeraUp;
		} else if (currentAnimation == "AttackDown" || currentAnimation == "AirAttackDown") {
			attackStats = AttackStats_NeeraDown;
		} else if (currentAnimation == "SpecialDown" || currentAnimation == "AirSpecialDown") {
			attackStats = AttackStats_NeeraForward;
		} else {
			attackStats = AttackStats_NeeraForward;
		}
		
	}
	
	/// <summary>
	/// Follows the neutral attack's timer, exit and physics pattern, but has no combo branches. On
	/// the ground, left and right are cleared every frame.
	/// </summary>
	public void State_Neera_Freeze() {
		
		animator.speed = 1f;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 2) {
			
			if (!combo) {
				// End animation immediately is not holding attack.
				
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
					if (onGround) {
						state = State_Ground;
						currentAnimation = "Idle";
						animator.Play("Idle");
						if (childAnimator != null) {
							childAnimator.gameObject.SetActive(true);
							childAnimator.Play("Idle");
						}
					} else {
						if (currentAnimation == "AirFreeze") {
							SetPlayerAnimation("Jumping", 1f, 0.5f);
						} else {
							SetPlayerAnimation("Jumping", 0.5f, 0.5f);
						}
						state = State_InAir;
					}
				}
			}
		}
		
		attackStats = AttackStats_NeeraNeutral;
		
		if (onGround) {
			if (input.jumpPress) {
				genericTimer = 0;
				Action_SoftJump();
			} else {
				input.left = false;
				input.right = false;
				ApplyGroundForces();
				angle = groundAngle;
			}
		} else {
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			
			if (!input.jumpHold && jumpReleaseFlag) {
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease) {
					velocity.y = jumpRelease;
				}
			}
			
			if (targetWaterSurface != null) {
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f) {
					velocity.y = -4.5f;
				}
			}
		}
	}
}
