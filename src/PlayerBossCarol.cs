/*
 * Runs the AI for the Carol boss as a state machine: `state` holds one of the State_ methods, and
 * each of those reassigns it to change behaviour. Update runs the shared boss update, picks the
 * nearest player and deals contact damage. The states chain together: Default waits for a player
 * to come near, and Running chooses between rolling, throwing a disc, idling and jumping. Jumping
 * leads into punch combos or a pounce, and a disc throw can end in a warp to the disc. The states
 * share genericTimer, combo, comboState and nextAttack, which each transition resets. Most states
 * call InteractWithObjects for damage and KO, and CheckBoundaries to steer the left/right input.
 */
using UnityEngine;
using System;

public class PlayerBossCarol : PlayerBoss
{
	[Header("Boss Settings")]
	public FPHitBox walkRange;
	/// <summary>
	/// While running, the boss only turns toward the player once she is more than this far past
	/// them horizontally.
	/// </summary>
	public float   pursuitRange;
	public AudioClip sfxPounce;
	public AudioClip sfxWallCling;
	public AudioClip sfxRolling;
	public AudioClip sfxJumpDiscThrow;
	public AudioClip sfxJumpDiscWarp;
	public AudioClip sfxJumpDiscBurst;

	/// <summary>
	/// Random 0..2 roll made when a combo ends; 0 sends the boss to Idle, any other value sends her
	/// to Running.
	/// </summary>
	private int     nextMotion;
	/// <summary>
	/// Counts chained punches; reaching 7 ends the combo. Pounce and roll set it to 9 so a single
	/// attack animation plays and then exits.
	/// </summary>
	private int     comboState;
	/// <summary>
	/// Endpoints of the warp; State_JumpDiscWarp moves linearly between them as genericTimer goes
	/// from 0 to 1.
	/// </summary>
	private Vector2 jumpDiscStart;
	private Vector2 jumpDiscEnd;
	/// <summary>
	/// Absolute horizontal speed when the warp started; used as the minimum launch speed (at least
	/// 10) when the warp ends.
	/// </summary>
	private float   storedVelocity;

	/// <summary>
	/// Editor-only outline of walkRange, drawn as four edges around the current transform position,
	/// while CheckBoundaries measures the same box from `start`.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 topLeft;
		Vector3 topRight;

		topLeft.z  = 0;
		topRight.z = 0;
		if (walkRange.visible)
		{
			Gizmos.color = new Color(1, 1, 1, 1);

			topLeft.x  = transform.position.x + walkRange.left;
			topRight.x = transform.position.x + walkRange.right;
			topLeft.y  = topRight.y = transform.position.y + walkRange.top;
			Gizmos.DrawLine(topLeft, topRight);

			topLeft.x  = transform.position.x + walkRange.left;
			topRight.x = transform.position.x + walkRange.right;
			topLeft.y  = topRight.y = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(topLeft, topRight);

			topLeft.x  = topRight.x = transform.position.x + walkRange.left;
			topLeft.y               = transform.position.y + walkRange.top;
			topRight.y              = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(topLeft, topRight);

			topLeft.x  = topRight.x = transform.position.x + walkRange.right;
			topLeft.y               = transform.position.y + walkRange.top;
			topRight.y              = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(topLeft, topRight);
		}
	}

	// Use this for initialization
	void Start()
	{
		// Flinch thresholds fall in steps of 25; with 100 health the first flinch happens at 75.
		healthToFlinch = health - 25;

		// Start
		base.Start();
		// The registered id goes into the static classID, which every instance shares; the boss
		// then stays inactive until something enables it.
		PlayerBoss.classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID           = PlayerBoss.classID;

		gameObject.SetActive(false);
	}

	void InteractWithObjects()
	{
		// Lowers the threshold by only one step per call, so a hit that crosses two thresholds
		// causes a second flinch on a later call.
		if (health <= healthToFlinch)
		{
			healthToFlinch -= 25;
			invincibility = 60;
			Action_Hurt();
		}

		// Knock-out runs only once, because it is skipped when the state is already State_KO. It
		// thaws the boss, stops the boss music, slows the game to quarter speed and launches the
		// body.
		if (state != State_KO && health <= 0)
		{
			if (frozen)
			{
				defrostTimer         = 0;
				DestroyIceBlock();
				animator.speed = 1;
				frozen         = false;
			}
			Action_PlaySound(sfxKO);
			Action_PlayVoice(vaKO);

			genericTimer = 35;
			if (bgmBoss != null)
			{
				FPAudio.StopMusic();
			}
			FPStage.SetGameSpeed(0.25f);
			// Example: velocity.x 2 and knockback 1 give 2.5, which lies inside (-3, 3), so it is
			// pushed out to 3 in the knockback's direction.
			velocity.x = velocity.x * 0.75f + hurtKnockbackX;
			velocity.y = 8;

			if (velocity.x < 3 && velocity.x > -3)
			{
				if (hurtKnockbackX > 0)
					velocity.x = 3;
				else
					velocity.x = -3;
			}

			genericTimer  = -20;
			invincibility = 200;
			hitStun       = 000;
			state         = State_KO;
		}

		// Object Interaction
		switch (DamageCheck())
		{
			case DAMAGED: flashTime = 2; break;
			case KILLED:
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				break;
			case FROZEN: state = State_Frozen; break;
		}
		// Cleared on every call, so the boss can always be frozen by the next hit.
		cannotBeFrozen = false;
	}

	// Update is called once per frame
	void Update()
	{
		PlayerBossUpdate();
		// Refreshed every frame, so the states and Action_FacePlayer always use the closest
		// player.
		targetPlayer = FPStage.FindNearestPlayer(this);

		if (state == State_Init)
		{
			// Init resolves at once: a boss already activated resumes Running, and one not yet
			// activated goes to Default to wait for a player.
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);

			if (!bossActivated)
			{
				state = State_Default;
			}
			else
			{
				state = State_Running;
			}
		}
		else
		if (state == State_Guard)
		{
			CheckBoundaries();
			Process360Movement();
		}

		// Contact damage: the knockback given to players is half the boss's speed, using groundVel
		// on the ground and velocity.x in the air.
		if (state != State_Frozen && state != State_KO)
		{
			if (onGround)
			{
				attackKnockback.x = groundVel * 0.5f;
			}
			else
			{
				attackKnockback.x = velocity.x * 0.5f;
			}
			attackKnockback.y = velocity.y * 0.5f;

			// Object Interaction
			if (FPStage.FindObjectType("FPPlayer") > -1)
			{
				FPBaseObject obj = null;
				while (FPStage.ForEach(FPPlayer.classID, ref obj))
				{
					FPPlayer TempPlayer = (FPPlayer)obj;

					// Each overlapping player of another faction who is not invincible takes 0.5
					// damage and 4 hitstun, and the boss also gets 4 hitstun.
					if (FPCollision.CheckOOBB(this, hbAttack, obj, TempPlayer.hbTouch))
					{
						if (faction != TempPlayer.faction && TempPlayer.invincibilityTime <= 0)
						{
							TempPlayer.hitStun = 4;
							TempPlayer.hurtKnockbackX =  attackKnockback.x;
							TempPlayer.hurtKnockbackY =  attackKnockback.y;
							TempPlayer.healthDamage += 0.5f;
							TempPlayer.Action_HitSpark(this);
							hitStun                  = 4;
						}
					}
				}
			}
		}
	}

	private void LateUpdate()
	{
		PlayerBossLateUpdate();

		// Thaws the boss if something moved it out of State_Frozen while it was still encased in
		// ice.
		if (frozen && state != State_Frozen)
		{
			defrostTimer         = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen         = false;
		}

		// Energy refills at 0.6 per deltaTime unit except while dormant; because the check comes
		// before the add, it can end slightly above 100 (99.9 becomes 100.5).
		if (state != State_Default && energy < 100)
			energy += 0.6f * FPStage.deltaTime;
	}

	public void State_Frozen()
	{
		// Creates the ice sprites only on the first frozen frame, guarded by the `frozen` flag.
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack             = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset      = 6;

			iceBlock             = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset      = 6;

			frozen = true;
		}

		// Handle Defrosting
		if (defrostTimer < 60)
		{
			defrostTimer += FPStage.deltaTime;
			animator.speed = 0;
		}
		else
		{
			defrostTimer         = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen         = false;
			state          = State_Init;
		}

		InteractWithObjects();
	}

	public void Action_FacePlayer()
	{
		if (targetPlayer != null)
		{
			// When the x positions are equal, the current direction is kept.
			if (position.x > targetPlayer.position.x)
			{
				direction = FPDirection.FACING_LEFT;
			}
			else
			if (position.x < targetPlayer.position.x)
			{
				direction = FPDirection.FACING_RIGHT;
			}
		}
	}

	/// <summary>
	/// Decides which way the boss faces and then sets the input accordingly. Player tracking comes
	/// first, then the walkRange limits override it, then a wall contact flips whatever resulted.
	/// </summary>
	void CheckBoundaries()
	{
		if (faction != "Player")
		{
			FPPlayer TargetPlayer = FPStage.FindNearestPlayer(this, 640);
			if (TargetPlayer != null)
			{
				if (invincibility > 0)
				{
					// While invincible, the boss turns toward the player, with a 10-unit dead zone
					// so she does not flicker when directly overhead.
					if (position.x > TargetPlayer.position.x + 10)
					{
						direction = FPDirection.FACING_LEFT;
					}
					else
					if (position.x < TargetPlayer.position.x - 10)
					{
						direction = FPDirection.FACING_RIGHT;
					}
				}
				else
				if (state == State_Running)
				{
					// While running, the boss keeps going past the player and only turns once she
					// is pursuitRange beyond them, which makes her run back and forth.
					if (position.x > TargetPlayer.position.x + pursuitRange)
					{
						direction = FPDirection.FACING_LEFT;
					}
					else
					if (position.x < TargetPlayer.position.x - pursuitRange)
					{
						direction = FPDirection.FACING_RIGHT;
					}
				}
			}
		}

		if (walkRange.enabled && position.x > start.x + walkRange.right)
		{
			direction = FPDirection.FACING_LEFT;
		}
		else
		if (walkRange.enabled && position.x < start.x + walkRange.left)
		{
			direction = FPDirection.FACING_RIGHT;
		}

		if (colliderWall != null)
		{
			if (onGround == true)
			{
				// On a wall hit the speed is reversed instead of being zeroed; in the air the
				// previous frame's velocity is used, since the current one may already have been
				// stopped by the wall.
				groundVel = -groundVel;
			}
			else
			{
				velocity.x = -prevVelocity.x;
			}

			// XOR with FACING_RIGHT toggles the facing value.
			direction ^= FPDirection.FACING_RIGHT;
		}

		// Turns the final direction into held input, so the movement code accelerates the boss
		// that way.
		if (direction == FPDirection.FACING_RIGHT)
		{
			input.right = true;
			input.left  = false;
		}
		else
		{
			input.left  = true;
			input.right = false;
		}
	}

	void State_Default()
	{
		// Dormant: the sprite is hidden until activation.
		SetPlayerAnimation("FightStance", 0, 0);
		spriteRenderer.sprite = null;

		// Look for player
		if (!bossActivated && FPStage.timeEnabled)
		if (targetPlayer != null)
		if (targetPlayer.position.x > position.x - bossActivation.x && targetPlayer.position.x < position.x + bossActivation.x)
		if (targetPlayer.position.y > position.y - bossActivation.y && targetPlayer.position.y < position.y + bossActivation.y)
		{
			if (bgmBoss != null)
			{
				FPAudio.PlayMusic(bgmBoss);
			}
			// Plays a random start voice line and shows the boss HUD before switching to Running.
			Action_PlayVoice(vaStart[UnityEngine.Random.Range(0, vaStart.Length - 1)]);
			isTalking         = true;
			voiceTimer        = 240;
			bossActivated = true;

			FPBossHud bossHud = GetComponent<FPBossHud>();
			if (bossHud != null)
			{
				bossHud.MoveIn();
			}

			state = State_Running;
		}

		// With no players on the stage, the boss activates at once without music or voice.
		if (FPStage.FindObjectType("FPPlayer") == -1)
		{
			bossActivated = true;

			FPBossHud bossHud = GetComponent<FPBossHud>();
			if (bossHud != null)
			{
				bossHud.MoveIn();
			}

			state = State_Running;
		}
	}

	/// <summary>
	/// Stands still with no input; 40 units after returning to the ground it goes back to Running.
	/// </summary>
	void State_Idle()
	{
		InteractWithObjects();
		Process360Movement();
		input.left  = false;
		input.right = false;

		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;

			ApplyGroundAnimation();

			if (genericTimer > 40)
			{
				state = State_Running;
				if (nextAttack == 1 || !FPStage.timeEnabled)
				{
					// A negative timer delays Running's next action, because the roll needs
					// genericTimer >= 0 and the jump needs more than 50.
					genericTimer = -30;
				}
				return;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();

			if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				animator.speed = 1;
			}
		}

		ApplyGroundAnimation();

		genericTimer += FPStage.deltaTime;
	}

	/// <summary>
	/// Ground decisions are checked in priority order: roll, then disc throw, then a pause when
	/// time is off, then a jump once genericTimer passes 50.
	/// </summary>
	void State_Running()
	{
		InteractWithObjects();
		Process360Movement();

		if (!FPStage.timeEnabled)
		{
			// With stage time off, energy stays at 0, so the disc throw cannot trigger.
			energy = 0;
		}

		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;
			ApplyGroundAnimation();

			if (nextAttack == 1 && genericTimer >= 0)
			{
				SetPlayerAnimation("Rolling", 0, 0);
				state      = State_Rolling;
				Action_PlaySoundUninterruptable(sfxRolling);
				// The integer Range(0, 3) gives 0, 1 or 2: 0 leads to an air punch after the next
				// jump, 1 to a roll, and 2 to a disc throw once energy is full.
				nextAttack = UnityEngine.Random.Range(0, 3);
			}
			else
			if (nextAttack >= 2 && energy >= 100)
			{
				specialAttackDirection = 0;
				nextAttack             = UnityEngine.Random.Range(0, 3);
				combo                  = false;

				genericTimer = 0;
				SetPlayerAnimation("Throw", 0, 0);

				// Turns the boss around when she is within 300 of the edge she is facing. Example:
				// start.x 0, right 800, x 600 facing right; 600 > 500, so she turns left.
				if (direction == FPDirection.FACING_RIGHT && position.x > start.x + walkRange.right - 300
				|| direction == FPDirection.FACING_LEFT && position.x < start.x + walkRange.left + 300)
				{
					direction = direction ^ FPDirection.FACING_RIGHT;
				}

				state = State_JumpDiscThrow;
			}
			else
			if (genericTimer > 50 && !FPStage.timeEnabled)
			{
				genericTimer = UnityEngine.Random.Range(-60f, -30f);
				state        = State_Idle;
				return;
			}
			else
			if (genericTimer > 50)
			{
				// Resets the timer so Jumping can time the punch or pounce from the moment of
				// takeoff.
				genericTimer = 0;
				velocity.y   = 10;
				onGround     = false;

				state = State_Jumping;
				Action_PlaySound(sfxJump);
				return;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();

			if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				animator.speed = 1;
			}
		}

		genericTimer += FPStage.deltaTime;
		CheckBoundaries();
	}

	void State_Jumping()
	{
		InteractWithObjects();
		Process360Movement();

		RotatePlayerUpright();

		genericTimer += FPStage.deltaTime;

		if (onGround)
		{
			ApplyGroundForces();
			state = State_Running;
		}
		else
		{
			SetPlayerAnimation("Jumping", 0, 0);
			animator.speed = 1;

			ApplyAirForces();
			ApplyGravityForce();

			// When nextAttack is 0, the punch combo starts on the first airborne frame after
			// takeoff.
			if (genericTimer > 0 && nextAttack == 0)
			{
				nextAttack   = UnityEngine.Random.Range(0, 3);
				comboState   = 0;
				SetPlayerAnimation("Punch1", 0, 0);
				state        = State_Punch;
				combo        = false;
				Action_StopSound();
			}

			// Otherwise, after 20 units and once falling, the boss pounces with at least 12
			// horizontal speed in the way she faces.
			if (genericTimer > 20 && velocity.y < 0)
			{
				genericTimer = 0;
				if (direction == FPDirection.FACING_RIGHT)
				{
					velocity.x = Mathf.Max(velocity.x, 12);
				}
				else
				if (direction == FPDirection.FACING_LEFT)
				{
					velocity.x = Mathf.Min(velocity.x, -12);
				}

				SetPlayerAnimation("Pounce", 0, 0);
				state = State_Pounce;
				Action_PlaySoundUninterruptable(sfxPounce);
			}
		}
	}

	/// <summary>
	/// Runs the punch combo. Chaining is allowed once the animation is half done, and the next
	/// punch starts at 75%.
	/// </summary>
	void State_Punch()
	{
		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;

			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();

			// Caps upward speed at jumpRelease when the jump button is released, once per jump.
			if (!input.jumpHold)
			if (jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
					velocity.y = jumpRelease;
			}

			if (inWater)
			{
				ApplyWaterForces();

				// Underwater, the boss falls no faster than 4.5.
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
					velocity.y = -4.5f;
			}
		}

		if (comboState < 7)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
			{
				combo = true;
			}
		}
		if (combo)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f)
			{
				combo = false;
				// comboState 0, 1, 2, 3 give Punch1, Punch2, Punch3, Punch1; the chain stops once
				// comboState reaches 7.
				SetPlayerAnimation("Punch" + (comboState % 3 + 1), 0, 0);
				comboState++;
			}
		}
		if (comboState >= 7)
		{
			// The combo ends once the last animation finishes. Roughly one time in three the boss
			// goes to Idle, otherwise to Running.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				if (onGround)
				{
					nextMotion = UnityEngine.Random.Range(0, 3);
					if (nextMotion == 0)
					{
						state        = State_Idle;
						genericTimer = 0;
					}
					else
					{
						state        = State_Running;
						// A random timer between -20 and 40 changes how soon Running's jump
						// threshold of 50 is reached.
						genericTimer = UnityEngine.Random.Range(-20f, 40f);
					}
				}
				else
				{
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);

					nextMotion = UnityEngine.Random.Range(0, 3);
					if (nextMotion == 0)
					{
						state        = State_Idle;
						genericTimer = 0;
					}
					else
					{
						state        = State_Running;
						genericTimer = 0;
					}
				}
			}
		}

		// Set on every frame so that hits during any punch use the punch stats.
		attackStats = AttackStats_CarolPunch;
		CheckBoundaries();
		InteractWithObjects();
		Process360Movement();
	}

	void State_Pounce()
	{
		InteractWithObjects();
		Process360Movement();

		RotatePlayerUpright();

		genericTimer += FPStage.deltaTime;

		if (!onGround)
		{
			ApplyAirForces();
			ApplyGravityForce();
		}

		// After 15 units the pounce becomes a single down attack handled by State_Punch, because
		// comboState 9 skips chaining.
		if (genericTimer > 15)
		{
			nextAttack = UnityEngine.Random.Range(0, 3);
			comboState = 9;

			int attackType = UnityEngine.Random.Range(0, 1);
			if (attackType == 0)
			{
				SetPlayerAnimation("AttackDown", 0, 0);
			}
			else
			{
				SetPlayerAnimation("Wild Claw", 0, 0);
			}
			state = State_Punch;
			combo = false;
		}

		CheckBoundaries();
	}

	void State_WildClaw()
	{
	}

	void State_Kick()
	{

	}

	void State_Rolling()
	{
		InteractWithObjects();
		Process360Movement();

		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;

			SetPlayerAnimation("Rolling", 0, 0);
			// Roll animation speed follows ground speed; groundVel 10 plays it at 1.5.
			animator.speed = Mathf.Abs(groundVel) * 0.15f;

			// After 40 units the roll ends in a single claw attack through State_Punch.
			if (genericTimer > 40)
			{
				nextAttack = UnityEngine.Random.Range(0, 3);
				comboState = 9;
				SetPlayerAnimation("WildClaw", 0, 0);
				state      = State_Punch;
				combo      = false;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
		}

		genericTimer += FPStage.deltaTime;
		CheckBoundaries();
	}

	/// <summary>
	/// Throws one disc partway through the Throw animation, then either warps to a nearby disc or
	/// returns to Running.
	/// </summary>
	void State_JumpDiscThrow()
	{
		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();

			if (!input.jumpHold)
			if (jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
					velocity.y = jumpRelease;
			}

			if (inWater)
			{
				ApplyWaterForces();

				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
					velocity.y = -4.5f;
			}
		}

		// Spawn Jump Disc
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.3f)
		{
			// `combo` makes sure only one disc spawns per throw; it is cleared when the animation
			// ends.
			if (!combo)
			{
				combo = true;

				CarolJumpDisc NewJumpDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
				NewJumpDisc.parentBoss = this;
				NewJumpDisc.faction = faction;

				Vector2 ThrowDirection;
				ThrowDirection.x = velocity.x;
				ThrowDirection.y = velocity.y;
				if (!onGround)
				{
					// In the air the boss's vertical speed is not added, so the disc flies level.
					ThrowDirection.y = 0;
				}

				if (direction == FPDirection.FACING_LEFT)
				{
					// 0.017453292 converts degrees to radians. With specialAttackDirection 0 the
					// disc flies straight ahead at travelSpeed, mirrored when facing left, plus
					// the boss's own speed.
					NewJumpDisc.velocity.x = Mathf.Cos(0.017453292f * specialAttackDirection) * NewJumpDisc.travelSpeed * -1 + ThrowDirection.x;
				}
				else
				{
					NewJumpDisc.velocity.x = Mathf.Cos(0.017453292f * specialAttackDirection) * NewJumpDisc.travelSpeed + ThrowDirection.x;
				}
				NewJumpDisc.velocity.y = Mathf.Sin(0.017453292f * specialAttackDirection) * NewJumpDisc.travelSpeed + ThrowDirection.y;
				energy = 0;

				Action_PlaySoundUninterruptable(sfxJumpDiscThrow);
			}
		}

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			combo = false;

			FPBaseObject obj = null;
			while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			{
				CarolJumpDisc jumpDisc = (CarolJumpDisc)obj;

				float distance = Mathf.Sqrt(Mathf.Pow(jumpDisc.position.x - position.x, 2) + Mathf.Pow(jumpDisc.position.y - position.y, 2));

				// Warps to the first of this boss's discs found within 320 units that has not been
				// warped to yet.
				if (jumpDisc.parentBoss == this && Mathf.Abs(distance) < 320)
				if (jumpDisc.parentHasWarped == false)
				{
					Action_Carol_JumpDiscWarp(jumpDisc);
					// Marks the warp so that its end destroys this boss's discs.
					useSpecialItem = true;
					return;
				}
			}

			if (onGround)
			{
				state = State_Running;
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_Running;
			}
		}

		CheckBoundaries();
		Process360Movement();
	}

	/// <summary>
	/// Sets up the warp: the disc hangs for its hangTime and is marked as used. A spin effect is
	/// spawned off-screen, tied to the boss, and the endpoints and current speed are recorded.
	/// </summary>
	public void Action_Carol_JumpDiscWarp(CarolJumpDisc discClassRef)
	{
		discClassRef.state       = discClassRef.State_Hang;
		discClassRef.genericTimer = discClassRef.hangTime;
		discClassRef.parentHasWarped = true;

		// Carol State
		SetPlayerAnimation("Rolling", 0, 0);
		CarolSpin carolSpinTemp = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
		carolSpinTemp.parentBoss = this;
		genericTimer             = 0;
		jumpDiscStart            = new Vector2(position.x, position.y);
		jumpDiscEnd              = new Vector2(discClassRef.position.x, discClassRef.position.y);
		if (onGround)
			storedVelocity = Mathf.Abs(groundVel);
		else
			storedVelocity = Mathf.Abs(velocity.x);
		state = State_JumpDiscWarp;
	}

	void State_JumpDiscWarp()
	{
		FPBaseObject obj = null;

		attackStats = AttackStats_CarolRoll;
		hbAttack.enabled = false;

		// Carol State
		onGround = false;

		// Check for disc speed
		CarolJumpDisc jumpDisc;
		float bonusFrames = 320;
		// The warp distance is capped at 320.
		float warpSpeedMult = Mathf.Min(bonusFrames, Mathf.Abs(Mathf.Sqrt(Mathf.Pow(jumpDiscEnd.x - jumpDiscStart.x, 2) + Mathf.Pow(jumpDiscEnd.y - jumpDiscStart.y, 2))));

		if (hitStun <= 0)
		{
			// Rate per deltaTime unit = 0.04 + (320 - d) / 2560. At d = 320 it is 0.04, about 25
			// units to arrive; at d = 0 it is 0.165, about 6 units. Progress pauses while in
			// hitstun.
			genericTimer += FPStage.deltaTime * (0.04f + (bonusFrames - warpSpeedMult) / (bonusFrames * 8));
		}

		Vector2 lastPosition = position;
		Vector2 warpPosition;
		warpPosition.x  = jumpDiscStart.x * (1 - genericTimer) + jumpDiscEnd.x * genericTimer;
		warpPosition.y  = jumpDiscStart.y * (1 - genericTimer) + jumpDiscEnd.y * genericTimer;
		// Velocity is set to the step toward the interpolated point, so Process360Movement moves
		// the boss along the line.
		velocity.x = warpPosition.x - lastPosition.x;
		velocity.y = warpPosition.y - lastPosition.y;

		if (genericTimer >= 1)
		{
			// Create Bursting Effect
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			for (int i = 0; i < 3; ++i)
			{
				Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
				// Three sparks at 45, 135 and 225 degrees, each moving at 20.
				spark.velocity.x = Mathf.Cos(0.017453292f * (i * 90.0f + 45.0f)) * 20.0f;
				spark.velocity.y = Mathf.Sin(0.017453292f * (i * 90.0f + 45.0f)) * 20.0f;
			}

			// Animations
			animator.speed = 2;

			// Carol State
			float movementAngle = Mathf.Atan2(jumpDiscEnd.y - jumpDiscStart.y, jumpDiscEnd.x - jumpDiscStart.x);
			// Launches along the warp direction. Example: a level warp to the right with
			// storedVelocity 6 gives vx 10 and vy 5.
			velocity.x = Mathf.Cos(movementAngle) * Mathf.Max(storedVelocity, 10);
			velocity.y = Mathf.Sin(movementAngle) * 2 + 5;

			storedVelocity = 0;

			// Freeing all jump discs
			obj = null;
			// Loops over every disc on the stage. Each one holding a living enemy with low enough
			// invincibility takes 5 health from it and bounces the boss up to speed 8.
			while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			{
				jumpDisc = (CarolJumpDisc)obj;
				if (jumpDisc.targetEnemy!= null)
				{
					if (jumpDisc.targetEnemy is FPBaseEnemy)
					{
						FPBaseEnemy tempTarget = (FPBaseEnemy)jumpDisc.targetEnemy;
						if (tempTarget.health > 0)
						if (tempTarget.invincibility <= jumpDisc.attackEnemyInvTime)
						{
							tempTarget.health -= 5;
							velocity.y        = 8;
							FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
						}
					}
					else
					if (jumpDisc.targetEnemy is FPBase360Enemy)
					{
						FPBase360Enemy tempTarget = (FPBase360Enemy)jumpDisc.targetEnemy;
						if (tempTarget.health > 0)
						if (tempTarget.invincibility <= jumpDisc.attackEnemyInvTime)
						{
							tempTarget.health -= 5;
							velocity.y        = 8;
							FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
						}
					}
				}

				// Only discs this boss owns are destroyed, after parentBoss is cleared.
				if (jumpDisc.parentBoss == this && useSpecialItem)
				{
					jumpDisc.parentBoss = null;
					FPStage.DestroyStageObject(jumpDisc);
				}
			}

			state = State_Running;
			Action_PlaySoundUninterruptable(sfxJumpDiscBurst);
		}

		Process360Movement();
	}
}
