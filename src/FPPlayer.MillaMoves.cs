/*
 * Per-frame move handlers for three movesets, all on the shared FPPlayer: Carol's bike throw,
 * jump-disc warp and roll, Milla's shield, attack, float and dig, and Neera's ground and air
 * moves. The Action_*_GroundMoves and Action_*_AirMoves methods read the current input and, by
 * what `state` holds, assign a new FPObjectState delegate. The State_* methods so assigned hand
 * control to one another or back to State_Ground and State_InAir. Each state is compared by
 * building a fresh delegate and testing equality; C# delegates compare by target and method, so
 * this matches the method currently installed. genericTimer is set by whoever enters a state and
 * serves as that state's timer. energy, nextAttack, combo and swapCharacter carry over from frame
 * to frame.
 */
using UnityEngine;
using System;
using System.Linq;

public partial class FPPlayer : FPBase360
{
		//Actions	
		public void Action_Carol_BikeThrow()
		{
				// The disc spawns at the player. It flies at travelSpeed along
				// specialAttackDirection, in degrees, with the horizontal part mirrored when
				// facing left. For example, at 45° the velocity is (±0.707·travelSpeed,
				// 0.707·travelSpeed).
				CarolJumpDisc jumpDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
				jumpDisc.animator.Play("Bike");
				jumpDisc.hangTime = 50.0f;
				jumpDisc.parentObject = this;
				jumpDisc.faction = faction;

				if (direction == FPDirection.FACING_LEFT)
				{
						jumpDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * jumpDisc.travelSpeed * -1;	
				} 
				else
				{
						jumpDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * jumpDisc.travelSpeed;
				}

				jumpDisc.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * jumpDisc.travelSpeed;

				// Throwing empties energy whichever character is active.
				energy = 0.0f;

				Action_PlaySoundUninterruptable(sfxRolling);
				// Both bike engine loops are cut so they do not keep playing after the throw.
				audioChannel[CHANNEL_BIKEIDLE].Stop();
				audioChannel[CHANNEL_BIKEMOVE].Stop();

				// Only the bike form dismounts. Every movement and sound stat is copied from
				// swapCharacter. swapCharacter then advances to its own swap entry, and that step
				// must come last because the lines above still read from the old entry.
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

						// The nested child sprite is shown again here; the warp's remount hides
						// it.
						if (childSprite != null)
						{
								childSprite.childSprite.enabled = true;
						}

						if (onGround)
						{
								SetPlayerAnimation("FromBike", 0.0f, 0.0f);
						}
						else
						{
								SetPlayerAnimation("FromBikeAir", 0.0f, 0.0f);
						}
				}
		}

		//States

		public void State_Carol_JumpDiscWarp()
		{
				FPBaseObject obj = null;

				// While warping the player counts as rolling for attack stats, but the attack
				// hitbox is off and the player is kept airborne.
				attackStats = new FPObjectState(AttackStats_CarolRoll);
				hbAttack.enabled = false;
				onGround = false;

				CarolJumpDisc jumpDisc;

				float maxDistance = 320.0f;
				// The length of the straight line from jumpDiscStart to jumpDiscEnd, capped at
				// 320.
				float movementDistance = Mathf.Min(maxDistance, Mathf.Abs(Mathf.Sqrt(Mathf.Pow(jumpDiscEnd.x - jumpDiscStart.x, 2) + Mathf.Pow(jumpDiscEnd.y - jumpDiscStart.y, 2))));
				if (hitStun <= 0)
				{
						// Progress rate per deltaTime is 0.04 + (320 − d)/2560, so short warps
						// finish faster. At d = 320 the rate is 0.04 (25 units of time). At d = 0
						// it is 0.165 (about 6 units). Progress freezes while hitStun is positive.
						genericTimer += FPStage.deltaTime * (0.04f + ((maxDistance - movementDistance) / (maxDistance * 8.0f)));
				}

				Vector2 oldPosition = position;
				Vector2 newPosition;

				// The target point is a linear blend of start and end by genericTimer. velocity is
				// the step from the current position to that point, not a speed taken from the
				// throw.
				newPosition.x = (jumpDiscStart.x * (1.0f - genericTimer)) + (jumpDiscEnd.x * genericTimer);
				newPosition.y = (jumpDiscStart.y * (1.0f - genericTimer)) + (jumpDiscEnd.y * genericTimer);
				velocity.x = newPosition.x - oldPosition.x;
				velocity.y = newPosition.y - oldPosition.y;

				// Arrival. genericTimer may slightly exceed 1, so the last point can sit a little
				// past jumpDiscEnd.
				if (genericTimer >= 1)
				{
						FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);

						// Three sparks at 45°, 135° and 225°, each at speed 20.
						for (int i = 0; i < 3; i++)
						{
								Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
								spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 90) + 45)) * 20;
								spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 90) + 45)) * 20;
						}

						animator.speed = 2.0f;

						// The exit heading is the start-to-end angle. Horizontal speed is
						// storedVelocity, with a minimum of 10. Vertical speed is sin·2 + 5, so it
						// always lies between 3 and 7. storedVelocity is then spent.
						float direction = Mathf.Atan2(jumpDiscEnd.y - jumpDiscStart.y, jumpDiscEnd.x - jumpDiscStart.x);
						velocity.x = Mathf.Cos(direction) * Mathf.Max(storedVelocity, 10.0f);
						velocity.y = Mathf.Sin(direction) * 2.0f + 5.0f;
						storedVelocity = 0;

						obj = null;

						// Every disc on stage is visited, not only this player's.
						while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
						{
								jumpDisc = (CarolJumpDisc)obj;

								if (jumpDisc.targetEnemy != null)
								{
									// FPBaseEnemy and FPBase360Enemy are handled in separate,
									// identical branches because each needs its own cast. A target
									// takes 5 damage only while alive and with invincibility no
									// higher than the disc's attackEnemyInvTime. A hit also
									// bounces the player up at 8.
									if (jumpDisc.targetEnemy is FPBaseEnemy)
										{
												FPBaseEnemy enemy = (FPBaseEnemy)jumpDisc.targetEnemy;

												if (enemy.health > 0 && enemy.invincibility <= jumpDisc.attackEnemyInvTime)
												{
														enemy.health -= 5;
														velocity.y = 8.0f;
														FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
												}
										}
									else if (jumpDisc.targetEnemy is FPBase360Enemy)
										{
												FPBase360Enemy enemy = (FPBase360Enemy)jumpDisc.targetEnemy;

												if (enemy.health > 0 && enemy.invincibility <= jumpDisc.attackEnemyInvTime)
												{
														enemy.health -= 5;
														velocity.y = 8.0f;
														FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
												}			
										}
								}

								// With useSpecialItem set, this player's own discs are removed.
								// Their parent link is cleared first.
								if (jumpDisc.parentObject == this && useSpecialItem)
								{
										jumpDisc.parentObject = null;
										FPStage.DestroyStageObject(jumpDisc);
								}
						}

						// The reverse of Action_Carol_BikeThrow. Stats are copied from
						// swapCharacter, the chain advances last, the bike animator is installed
						// and the child sprite is hidden. useSpecialItem is consumed, so this runs
						// once per warp.
						if (useSpecialItem)
						{
								useSpecialItem = false;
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
								animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_BIKECAROL];
								hasSwitchedAnimators = true;

								if (childSprite != null)
								{
										childSprite.childSprite.enabled = false;
								}

								SetPlayerAnimation("Rolling", 0.0f, 0.0f);
								animator.Play("Rolling");
						}

						// The warp always ends in the air, with airDrag off so the launch speed is
						// not damped.
						airDrag = false;
						state = new FPObjectState(State_InAir);
						Action_PlaySoundUninterruptable(sfxBoostExplosion);	
				}
		}

		public void State_Carol_Roll()
		{
				SetPlayerAnimation("Rolling", 0.0f, 0.0f);
				attackStats = new FPObjectState(AttackStats_CarolRoll);
				// Counts up from whatever genericTimer held on entry. The 15-frame gate below
				// relies on that entry value.
				genericTimer += FPStage.deltaTime;

				if (onGround)
				{
						// Ground moves run first and may install another state this frame.
						Action_Carol_GroundMoves();
						// Animation speed follows ground speed; a groundVel of 10 gives 1.5.
						animator.speed = Mathf.Abs(groundVel) * 0.15f;

						if (input.jumpPress)
						{
								Action_SoftJump();
								animator.speed = 2.0f;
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
				}

				// The roll cannot be left before 15 frames have passed. After that
				// it ends on releasing down, slowing below 2 on the ground, or starting to fall in
				// the air.
				if (genericTimer > 15.0f && (!input.down || (onGround && Mathf.Abs(groundVel) < 2.0f) || (!onGround && velocity.y < 0.0f)))
				{
						if (onGround)
						{
								state = new FPObjectState(State_Ground);
						}
						else
						{
								state = new FPObjectState(State_InAir);
						}
				}
				else if (input.attackPress)
				{
						// An attack press turns the roll into a punch. The air variant is used
						// only for bike Carol off the ground. nextAttack = 1 starts the punch
						// chain from its first step.
						if (characterID == FPCharacterID.BIKECAROL && !onGround)
						{
								SetPlayerAnimation("WildClawAir", 0.0f, 0.0f);
						}
						else
						{
								SetPlayerAnimation("WildClaw", 0.0f, 0.0f);
						}

						nextAttack = 1;
						idleTimer = -fightStanceTime;
						state = new FPObjectState(State_Carol_Punch);
						combo = false;
				}
		}

		public void Action_Milla_GroundMoves()
		{
				// Standing on ground refills energy to 100. That is the budget State_Milla_Float
				// drains.
				if (onGround)
				{
						energy = 100.0f;
				}

				// Holding special raises a normal shield: power 2, enemy invincibility 5. It
				// spawns off-screen at (-100, -100) and is tied to the player through
				// parentObject. The summon sound is skipped when re-raising straight out of
				// ShieldRelease.
				if (input.specialHold && state != new FPObjectState(State_Milla_Shield))
				{
						genericTimer = 0;
						MillaShield shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100.0f, -100.0f);
						shield.parentObject = this;
						shield.faction = faction;
						shield.superShield = false;
						shield.attackPower = 2.0f;
						shield.attackEnemyInvTime = 5.0f;
						shield.animator.Play("Spawn", -1, 0.0f);

						if (state != new FPObjectState(State_Milla_ShieldRelease))
						{
								Action_PlaySoundUninterruptable(sfxMillaShieldSummon);
						}

						state = new FPObjectState(State_Milla_Shield);
				}

				// Attack priority: crouching starts a dig at power 0.3. Otherwise any cube energy
				// fires a super shield. Otherwise a normal attack starts, unless one is already
				// running.
				if (input.attackPress && state != new FPObjectState(State_Milla_Dig))
				{
						if (state == new FPObjectState(State_Crouching))
						{
								genericTimer = 0.3f;
								state = new FPObjectState(State_Milla_Dig);
						}
						else if (millaCubeEnergy > 0)
						{
								genericTimer = 0;
								skidTimer = 0;
								// The super shield zeroes deceleration and airDrag so the player
								// keeps momentum. State_Milla_Shield and ShieldRelease restore
								// deceleration later. All cube energy is spent at once.
								deceleration = 0;
								airDrag = false;
								MillaShield shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100.0f, -100.0f);
								shield.parentObject = this;
								shield.faction = faction;
								shield.superShield = true;
								shield.attackPower = 10.0f;
								shield.attackEnemyInvTime = 20.0f;
								shield.animator.Play("SuperShield", -1, 0.0f);
								state = new FPObjectState(State_Milla_Shield);
								Action_PlayVoiceArray("Attack");
								millaCubeEnergy = 0;
						}
						else if (state != new FPObjectState(State_Milla_Attack))
						{
								// Below speed 4, up always plays Attack3 and down Attack2.
								// Otherwise the chain runs Attack1 → 2 → 3 → back to 1, with
								// nextAttack holding the next step (2 after Attack1, 3 after
								// Attack2, 4 after Attack3, and 4 falls back to Attack1). At speed
								// 4 or more the AirAttack plays even on ground.
								if (Mathf.Abs(groundVel) < 4.0f)
								{
										if (onGround && input.up)
										{
												SetPlayerAnimation("Attack3", 0.0f, 0.0f);
												nextAttack = 4;
												Action_PlayVoiceArray("Attack");
										}
										else if (onGround && input.down)
										{
												SetPlayerAnimation("Attack2", 0.0f, 0.0f);
												nextAttack = 3;
										}
										else if (nextAttack > 1 && nextAttack < 4)
										{
												SetPlayerAnimation("Attack" + nextAttack, 0.0f, 0.0f);
												nextAttack++;
										}
										else
										{
												SetPlayerAnimation("Attack1", 0.0f, 0.0f);
												nextAttack = 2;
										}
								}
								else
								{
										SetPlayerAnimation("AirAttack", 0.0f, 0.0f);
								}

								state = new FPObjectState(State_Milla_Attack );
								idleTimer = -fightStanceTime;
								combo = false;
								animator.speed = 1.0f;
								Action_StopSound();
						}
				}
				else if (guardTime <= 0.0f && (input.guardPress || (guardBuffer > 0 && input.guardHold)))
				{
						Action_MillaCubeSpawn();
	
						// Below speed 3 the guard stops the player in place. Faster, it plays
						// GuardRun at speed max(1, 0.7 + |vx|·0.05); vx = 10 gives 1.2.
						if (Mathf.Abs(groundVel) < 3.0f)
						{
								SetPlayerAnimation("Guard", 0.0f, 0.0f);
								idleTimer = Mathf.Min(idleTimer, 0);
								groundVel = 0.0f;
						}
						else
						{
								SetPlayerAnimation("GuardRun", 0.0f, 0.0f);
								animator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
								childAnimator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
						}

						Action_Guard();
						GuardFlash dash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
						dash.parentObject = this;
				}
		}

		/// <summary>
		/// Checks run in a fixed order: special, then attack, then float, then guard. Only the
		/// first match acts.
		/// </summary>
		public void Action_Milla_AirMoves()
		{
				if (input.specialHold)
				{
						if (state != new FPObjectState(State_Milla_Shield))
						{
								genericTimer = 0;
								MillaShield shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100.0f, -100.0f);
								shield.parentObject = this;
								shield.faction = faction;
								shield.superShield = false;
								shield.attackPower = 2.0f;
								shield.attackEnemyInvTime = 5.0f;
								shield.animator.Play("Spawn", -1, 0.0f);

								if (state != new FPObjectState(State_Milla_ShieldRelease))
								{
										Action_PlaySoundUninterruptable(sfxMillaShieldSummon);
								}

								state = new FPObjectState(State_Milla_Shield);
						}
				}
				else if (input.attackPress)
				{
						// Same super shield as on the ground, spending all cube energy.
						if (millaCubeEnergy > 0)
						{
								genericTimer = 0;
								skidTimer = 0;
								deceleration = 0;
								airDrag = false;
								MillaShield shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100.0f, -100.0f);
								shield.parentObject = this;
								shield.faction = faction;
								shield.superShield = true;
								shield.attackPower = 10.0f;
								shield.attackEnemyInvTime = 20.0f;
								shield.animator.Play("SuperShield", -1, 0.0f);
								state = new FPObjectState(State_Milla_Shield);
								Action_PlayVoiceArray("Attack");
								millaCubeEnergy = 0;
						}
						else if (state != new FPObjectState(State_Milla_Attack))
						{
								genericTimer = 0;
								idleTimer = -fightStanceTime;
								SetPlayerAnimation("AirAttack", 0.0f, 0.0f);
								state = new FPObjectState(State_Milla_Attack );
								combo = false;
								Action_StopSound();
						}
				}
				else if (state != new FPObjectState(State_Guard) && state != new FPObjectState(State_Milla_Shield) && state != new FPObjectState(State_Milla_Float) && state != new FPObjectState(State_Swimming) && !input.down && input.jumpHold && velocity.y <= 0.0f && energy > 0)
				{
						state = new FPObjectState(State_Milla_Float);
						genericTimer = 0;
						energy -= 5.0f;
						airDrag = true;

						Action_PlayVoiceArray("SpecialA");
				}
				else if (guardTime <= 0.0f && (input.guardPress || (guardBuffer > 0 && input.guardHold)))
				{
						if (!input.attackPress)
						{
								Action_MillaCubeSpawn();
								SetPlayerAnimation("GuardAir", 0.0f, 0.0f);
								animator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
								childAnimator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
								Action_Guard();
								GuardFlash dash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
								dash.parentObject = this;
						}
				}
		}

		public void State_Milla_Attack()
		{
				animator.speed = 1;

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

						// Variable jump height: when jump is first released, upward speed is
						// capped at jumpRelease once. The flag stops it repeating.
						if (!input.jumpHold && jumpReleaseFlag)
						{
								jumpReleaseFlag = false;

								if (velocity.y > jumpRelease)
								{
										velocity.y = jumpRelease;
								}
						}

						// Under water, extra lift of 0.3 per deltaTime is added and the fall speed
						// is capped at -4.5.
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

				if (input.attackPress)
				{
						//Combo attacks by completing second half of animation
						if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
						{
								combo = true;
						}
				}

				if (combo)
				{
						// A queued combo fires at 95% of the current animation. A ground punch
						// chain needs ground and speed below 4; otherwise AirAttack repeats. The
						// selection matches Action_Milla_GroundMoves.
						if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
						{
								combo = false;

								//Next punch
								if (Mathf.Abs(groundVel) < 4.0f && onGround)
								{
										if (onGround && input.up)
										{
												SetPlayerAnimation("Attack3", 0.0f, 0.0f);
												nextAttack = 4;
												Action_PlayVoiceArray("Attack");
										}
										else if (onGround && input.down)
										{
												SetPlayerAnimation("Attack2", 0.0f, 0.0f);
												nextAttack = 3;
										}
										else if (nextAttack > 1 && nextAttack < 4)
										{
												SetPlayerAnimation("Attack" + nextAttack, 0.0f, 0.0f);
												nextAttack++;
										}
										else
										{
												SetPlayerAnimation("Attack1", 0.0f, 0.0f);
												nextAttack = 2;
										}
								}
								else
								{
										SetPlayerAnimation("AirAttack", 0.0f, 0.0f);
								}
						}
				}

				//Complete attack animation then return to normal
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
				{
						if (onGround)
						{
								state = new FPObjectState(State_Ground);
								currentAnimation = "FightStance";
								animator.Play("FightStance");

								if (childAnimator != null)
								{
										childAnimator.gameObject.SetActive(true);
										childAnimator.Play("FightStance");
								}
						}
						else
						{
								if (currentAnimation == "AirAttack")
								{
										SetPlayerAnimation("Jumping", 1.0f, 0.5f);
								}
								else
								{
										SetPlayerAnimation("Jumping", 0.5f, 0.5f);
								}

								state = new FPObjectState(State_InAir);
						}
				}

				// Attack stats are re-chosen each frame from the playing animation, so a switch to
				// or from AirAttack takes effect at once.
				if (currentAnimation == "AirAttack")
				{
						attackStats = new FPObjectState(AttackStats_MillaAirAttack);
				}
				else
				{
						attackStats = new FPObjectState(AttackStats_MillaGroundAttack);
				}
		}

		public void State_Milla_Shield()
		{
				//Shield animations

				if (onGround)
				{
						if (input.jumpPress)
						{
								Action_SoftJump();
						}
						else
						{
								// Ground deceleration is restored to 1.3275/12 (about 0.1106),
								// undoing the zero set by a super shield.
								deceleration = 1.327500f * 1.0f / 12.0f;

								// Aim from input: up alone 90°, up with a side 45°, down −45°,
								// otherwise 0°.
								if (input.up && !input.down)
								{
										if (!input.right && !input.left)
										{
												SetPlayerAnimation("Shield_Up90", 1.0f, 1.0f);
												specialAttackDirection = 90;
										}
										else
										{
												SetPlayerAnimation("Shield_Up45", 1.0f, 1.0f);
												specialAttackDirection = 45;
										}
								}
								else if (input.down && !input.up)
								{
										SetPlayerAnimation("Shield_Down45", 1.0f, 1.0f);
										specialAttackDirection = -45;
								}
								else
								{
										SetPlayerAnimation("Shield_Straight", 1.0f, 1.0f);
										specialAttackDirection = 0;
								}

								// Left and right only turn the player. They are then cleared so
								// ApplyGroundForces does not run, leaving the player planted while
								// aiming.
								if (input.left)
								{
										direction = FPDirection.FACING_LEFT;
								}
								else if (input.right)
								{
										direction = FPDirection.FACING_RIGHT;
								}

								input.left = false;
								input.right = false;

								ApplyGroundForces();
								angle = groundAngle;
						}
				}
				else
				{
						ApplyAirForces();
						ApplyGravityForce();

						if (input.up && !input.down)
						{
								if (!input.right && !input.left)
								{
										SetPlayerAnimation("AirShield_Up90", 0.0f, 0.0f);
										specialAttackDirection = 90;
								}
								else if ((velocity.x > 0.0f && direction == FPDirection.FACING_LEFT) || (velocity.x < 0.0f && direction == FPDirection.FACING_RIGHT))
								{
										SetPlayerAnimation("AirShield_UpBack45", 0.0f, 0.0f);
										specialAttackDirection = 45;
								}
								else
								{
										SetPlayerAnimation("AirShield_Up45", 0.0f, 0.0f);
										specialAttackDirection = 45;
								}
						}
						else if (input.down && !input.up)
						{
								if (!input.right && !input.left)
								{
										SetPlayerAnimation("AirShield_Down90", 0.0f, 0.0f);
										specialAttackDirection = -90;
								}
								else if ((velocity.x > 0.0f && direction == FPDirection.FACING_LEFT) || (velocity.x < 0.0f && direction == FPDirection.FACING_RIGHT))
								{
										SetPlayerAnimation("AirShield_DownBack45", 0.0f, 0.0f);
										specialAttackDirection = -45;
								}
								else
								{
										SetPlayerAnimation("AirShield_Down45", 0.0f, 0.0f);
										specialAttackDirection = -45;
								}
						}
						else if ((velocity.x > 0.0f && direction == FPDirection.FACING_LEFT) || (velocity.x < 0.0f && direction == FPDirection.FACING_RIGHT))
						{
								SetPlayerAnimation("AirShield_Back", 0.0f, 0.0f);
								specialAttackDirection = 0;
						}
						else
						{
								SetPlayerAnimation("AirShield_Straight", 0.0f, 0.0f);
								specialAttackDirection = 0;
						}
				}

				//EXIT when button released
				if (!input.specialHold)
				{
						// On ground the current animation is restarted from frame 0.
						// currentAnimation is emptied first and then set again by
						// SetPlayerAnimation.
						if (onGround)
						{
								string tempString = currentAnimation;
								currentAnimation = String.Empty;
								animator.Play(tempString, -1, 0.0f);
								SetPlayerAnimation(tempString, 0.0f, 0.0f);
						}

						// Facing stays locked through the release until 15 frames
						// pass.
						directionLock = true;
						state = new FPObjectState(State_Milla_ShieldRelease);
						idleTimer = -fightStanceTime;

						Action_PlaySoundUninterruptable(sfxMillaShieldFire);
				}
		}

		public void State_Milla_ShieldRelease()
		{
				directionLock = true;

				// During release the player may still move and can re-raise the shield or attack
				// through the usual move handlers. Left and right stay cleared on ground.
				if (onGround)
				{
						if (input.jumpPress)
						{
								Action_SoftJump();
						}
						else
						{
								Action_Milla_GroundMoves();
								input.left = false;
								input.right = false;
								ApplyGroundForces();
								angle = groundAngle;
						}
				}
				else
				{
						Action_Milla_AirMoves();
						ApplyAirForces();
						ApplyGravityForce();
				}

				// The shield and super-shield entries zero genericTimer, so this usually measures
				// time since the shield went up.
				genericTimer += FPStage.deltaTime;

				if (genericTimer > 15.0f)
				{
						directionLock = false;
						// Deceleration is restored here too, covering a super shield released in
						// the air.
						deceleration = 1.327500f * 1.0f / 12.0f;

						if (onGround)
						{
								state = new FPObjectState(State_Ground);
						}
						else
						{
								state = new FPObjectState(State_InAir);
								SetPlayerAnimation("Jumping", 0.5f, 0.5f);
						}
				}
		}

		public void State_Milla_Float()
		{
				//Water check first
				if (targetWaterSurface != null)
				{
						state = new FPObjectState(State_Swimming);
						Action_StopVoice();
						return;
				}

				if (!onGround)
				{
						Action_Milla_AirMoves();
						ApplyAirForces();
						ApplyGravityForce();
				}
				else
				{
						// Touching ground does not end the float; the player is forced airborne.
						onGround = false;
				}

				// A lift of 0.75 per call is added after gravity, with upward speed capped at 3.5.
				// It is not scaled by deltaTime.
				velocity.y = Mathf.Min(velocity.y + 0.75f, 3.5f);

				if (currentAnimation != "Floating")
				{
						SetPlayerAnimation("Floating", 0.0f, 0.0f);
				}

				genericTimer += FPStage.deltaTime;
				// Animation speeds up from 0.25 by 0.03 per unit of time and reaches its 1.5 cap
				// after about 41.7 units.
				animator.speed = Mathf.Min(genericTimer * 0.03f + 0.25f, 1.5f);
				// Energy drains 0.9 per deltaTime. From 100, less the 5 entry cost, a float lasts
				// about 105 units.
				energy -= FPStage.deltaTime * 0.90f;

				if (energy <= 0 || !input.jumpHold)
				{
						if (onGround)
						{
								state = new FPObjectState(State_Ground);
								animator.speed = 1.0f;
						}
						else
						{
								state = new FPObjectState(State_InAir);
								SetPlayerAnimation("Jumping", 0.5f, 0.5f);
								animator.speed = 1.0f;
						}
				}
		}

		public void State_Milla_Dig()
		{
				// genericTimer here is dig power in 0..1. Entry sets 0.3, each attack press adds
				// 0.3 up to 1, and with no press it decays 0.02 per deltaTime. Power 0.3 therefore
				// runs out in 15 units. Animation speed is min(1, power + 0.1).
				if (onGround)
				{
						// Left and right are cleared so the player cannot walk while digging.
						input.left = false;
						input.right = false;

						ApplyGroundForces();
						angle = groundAngle;
						SetPlayerAnimation("Digging", 0.0f, 0.0f);
						animator.speed = Mathf.Min(1.0f, genericTimer + 0.1f);

						if (input.jumpPress)
						{
								Action_Jump();
						}
						else if (input.attackPress)
						{
								genericTimer = Mathf.Min(genericTimer + 0.3f, 1.0f);
						}
						else if (genericTimer > 0.0f)
						{
								genericTimer -= 0.02f * FPStage.deltaTime;
						}
						else
						{
								state = new FPObjectState(State_Crouching);
								SetPlayerAnimation("Crouching_Loop", 0.0f, 0.0f);
						}

						// Ground moves still run for guard and shield. Their attack branch skips
						// the dig state, so presses here only feed dig power.
						Action_Milla_GroundMoves();
				}
				else
				{
						// Leaving the ground ends the dig at once.
						state = new FPObjectState(State_Crouching);
						SetPlayerAnimation("Crouching_Loop", 0.0f, 0.0f);
				}
		}

		public void Action_Neera_GroundMoves()
		{
				// Guard has the highest priority for Neera and also plays the guard sound effect.
				if (guardTime <= 0.0f && (input.guardPress || (guardBuffer > 0 && input.guardHold)))
				{
						if (Mathf.Abs(groundVel) < 3.0f)
						{
								SetPlayerAnimation("Guard", 0.0f, 0.0f);
								idleTimer = Mathf.Min(idleTimer, 0);
								groundVel = 0.0f;
						}
						else
						{
								SetPlayerAnimation("GuardRun", 0.0f, 0.0f);
								animator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
						}

						Action_Guard();
						GuardFlash dash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
						dash.parentObject = this;
						FPAudio.PlaySfx(FPAudio.SFX_GUARD);
				}
				else if (input.attackPress)
				{
						// Attacking from a crouch gives a CrouchAttack only once the crouch loop
						// animation is playing. The early return then skips the directional
						// attacks.
						if (state == new FPObjectState(State_Crouching))
						{
								if (animator.GetCurrentAnimatorStateInfo(0).IsName("Crouching_Loop"))
								{
										SetPlayerAnimation("CrouchAttack", 0.0f, 0.0f);
										genericTimer = 0;
										state = new FPObjectState(State_Neera_AttackNeutral);
										idleTimer = -fightStanceTime;
										combo = false;
										Action_StopSound();

										return;
								}
						}

						// The state checks stop a press from restarting an attack of the same
						// kind. Up and down both use the forward state; neutral uses its own.
						if (input.down && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("AttackDown", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
								Action_PlayVoiceArray("HardAttack");
								Action_PlaySound(sfxCyclone);
						}
						else if (input.up && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("AttackUp", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
						}
						else if (state != new FPObjectState(State_Neera_AttackNeutral))
						{
								SetPlayerAnimation("AttackNeutral", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackNeutral);
								idleTimer = -fightStanceTime;
								combo = false;
								Action_StopSound();
						}
				}
				else if (input.specialPress && energy >= 100)
				{
						if (input.up && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("SpecialUp", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
						}
						else if (input.down && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("SpecialDown", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
						}
						else if (state != new FPObjectState(State_Neera_Freeze))
						{
								SetPlayerAnimation("Freeze", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_Freeze);
								idleTimer = -fightStanceTime;
								combo = false;
								Action_StopSound();

								// The Freeze voice is rate-limited: voiceTimer is set to 800 and
								// the voice plays only once it has run down to 0 or below.
								if (voiceTimer <= 0)
								{
										voiceTimer = 800;
										Action_PlayVoiceArray("SpecialA");
								}
						}
				}
		}

		public void Action_Neera_AirMoves()
		{
				// The double jump is allowed once while jumpAbilityFlag stays clear, only when
				// rising slower than jumpStrength, and never in water. Upward speed becomes at
				// least jumpStrength.
				if (input.jumpPress && velocity.y < jumpStrength  && !jumpAbilityFlag && targetWaterSurface == null)
				{
						jumpAbilityFlag = true;
						velocity.y = Mathf.Max(jumpStrength, velocity.y);
						state = new FPObjectState(State_InAir);
						// currentAnimation is emptied so the DoubleJump animation starts over.
						currentAnimation = String.Empty;
						SetPlayerAnimation("DoubleJump", 0.0f, 0.0f);
						genericTimer = 0;
						jumpReleaseFlag = true;
						Action_PlaySoundUninterruptable(sfxJump);
						
						// A flattened burst (1.5 × 0.3) appears 24 units below the player.
						WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y - 24.0f);
						burst.scale.x = 1.5f;
						burst.scale.y = 0.3f;
				}
				else if (guardTime <= 0.0f && (input.guardPress || (guardBuffer > 0 && input.guardHold)))
				{
						// The air guard does not stop horizontal motion; only the animation speed
						// follows velocity.x.
						SetPlayerAnimation("GuardAir", 0.0f, 0.0f);
						animator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
						Action_Guard();
						GuardFlash dash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
						dash.parentObject = this;
						FPAudio.PlaySfx(FPAudio.SFX_GUARD);
				}
				else if (input.attackPress)
				{
						if (input.down && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("AirAttackDown", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
								Action_PlayVoiceArray("HardAttack");
								Action_PlaySound(sfxCyclone);
						}
						else if (input.up && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("AirAttackUp", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
						}
						else if (state != new FPObjectState(State_Neera_AttackNeutral))
						{
								SetPlayerAnimation("AirAttackNeutral", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackNeutral);
								idleTimer = -fightStanceTime;
								combo = false;
								Action_StopSound();
						}
				}
				else if (input.specialPress && energy >= 100)
				{
						if (input.up && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("AirSpecialUp", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
						}
						else if (input.down && state != new FPObjectState(State_Neera_AttackForward))
						{
								SetPlayerAnimation("AirSpecialDown", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_AttackForward);
								idleTimer = -fightStanceTime;
								combo = false;
						}
						else if (state != new FPObjectState(State_Neera_Freeze))
						{
								SetPlayerAnimation("AirFreeze", 0.0f, 0.0f);
								genericTimer = 0;
								state = new FPObjectState(State_Neera_Freeze);
								idleTimer = -fightStanceTime;
								combo = false;
								Action_StopSound();

								if (voiceTimer <= 0)
								{
										voiceTimer = 800;
										Action_PlayVoiceArray("SpecialA");
								}
						}
				}
		}		
}
