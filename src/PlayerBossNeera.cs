/*
 * Runs a boss opponent as a per-frame state machine in which state holds one of the State_
 * methods. Update does the shared boss logic, targets the nearest player, resolves the Init and
 * Guard states and applies contact damage from hbAttack. Each state method applies forces and
 * calls InteractWithObjects for flinch, KO and damage results, and most call CheckBoundaries to
 * steer through input.left and input.right. genericTimer, energy, nextAttack and nextSpecial carry
 * across states: energy fills in LateUpdate and, once full, triggers a special, while nextAttack
 * moves the boss through ground, jump and air attacks.
 */
using UnityEngine;

public class PlayerBossNeera : PlayerBoss
{
	int nextMotion = 0;
	int comboState = 0;

	[Header("Boss Settings")]
	public FPHitBox walkRange;
	/// <summary>
	/// Horizontal distance from the nearest player beyond which a running boss turns back toward
	/// that player.
	/// </summary>
	public float pursuitRange;
	/// <summary>
	/// When true, a ground freeze special sets nextSpecial to 1, so the next full energy bar is
	/// spent on an air down special.
	/// </summary>
	public bool useDownSpecial;
	public FPBaseObject[] jumpPoints;
	public AudioClip sfxSlam;

	/// <summary>
	/// 0 means the next full energy bar goes to the ground freeze special, and 1 means it goes to
	/// the air down special in State_Jumping.
	/// </summary>
	int nextSpecial = 0;

	/// <summary>
	/// Draws walkRange around the current transform position rather than start, and only when
	/// walkRange.visible is set.
	/// </summary>
	private void OnDrawGizmosSelected()
    {
        // z is set once here, and x and y are rewritten for each edge, so every field is assigned
        // before the first DrawLine.
        Vector3 drawPoint1;
        drawPoint1.z = 0;
        Vector3 drawPoint2;
        drawPoint2.z = 0;
        if (walkRange.visible)
        {
            Gizmos.color = new Color(1, 1, 1, 1);

            // Top Line
            drawPoint1.x = transform.position.x + walkRange.left;
            drawPoint2.x = transform.position.x + walkRange.right;
            drawPoint1.y = transform.position.y + walkRange.top;
            drawPoint2.y = transform.position.y + walkRange.top;
            Gizmos.DrawLine(drawPoint1, drawPoint2);

            // Bottom Line
            drawPoint1.x = transform.position.x + walkRange.left;
            drawPoint2.x = transform.position.x + walkRange.right;
            drawPoint1.y = transform.position.y + walkRange.bottom;
            drawPoint2.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(drawPoint1, drawPoint2);

            // Left Line
            drawPoint1.x = transform.position.x + walkRange.left;
            drawPoint2.x = transform.position.x + walkRange.left;
            drawPoint1.y = transform.position.y + walkRange.top;
            drawPoint2.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(drawPoint1, drawPoint2);

            // Right Line
            drawPoint1.x = transform.position.x + walkRange.right;
            drawPoint2.x = transform.position.x + walkRange.right;
            drawPoint1.y = transform.position.y + walkRange.top;
            drawPoint2.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(drawPoint1, drawPoint2);
        }
    }




    void Start()
	{
		// Set before base.Start, so the first flinch comes 25 health below the inspector value
		// (100 gives 75).
		healthToFlinch = health - 25;

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
		// The boss registers itself and then deactivates its own object.
		gameObject.SetActive(false);
    }

    void InteractWithObjects()
    {
		// The threshold drops by only 25 per call, so one large hit crossing two thresholds
		// flinches on two calls in a row. For example, health 40 against a threshold of 75
		// flinches and sets it to 50, then flinches again on the next call.
		if (health <= healthToFlinch)
		{
			healthToFlinch -= 25;
			invincibility = 60;
			Action_Hurt();
		}

		if (state != State_KO && health <= 0)
		{
			if (frozen == true)
			{
				defrostTimer = 0;
				DestroyIceBlock();
				animator.speed = 1;
				frozen = false;
			}
            Action_PlaySound(sfxKO);
            Action_PlayVoice(vaKO);
			genericTimer = 35;

			if (bgmBoss != null)
			{
				FPAudio.StopMusic();
			}

			// Slows the whole stage to quarter speed for the KO.
			FPStage.SetGameSpeed(0.25F);

			// Keeps 75% of the current speed plus the knockback, with a floor of 3 either way. For
			// example, 2 with zero knockback gives 1.5, which becomes -3 because the knockback is
			// not positive.
			velocity.x = (velocity.x * 0.75F) + hurtKnockbackX;
            velocity.y = 8;

			if (velocity.x < 3 && velocity.x > -3)
			{
				if (hurtKnockbackX > 0)
				{
					velocity.x = 3;
				}
				else
				{
					velocity.x = -3;
				}
			}

			genericTimer = -20;

			invincibility = 200;
			hitStun = 0;

			state = State_KO;
		}

        switch (DamageCheck())
        {
            case DAMAGED:
				flashTime = 2;
                break;
            case KILLED:
				// Keeps the boss updating after death regardless of activation range.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				break;
			case FROZEN:
				state = State_Frozen;
				break;
        }
		cannotBeFrozen = false;
	}

	void Update()
	{
		PlayerBossUpdate();
		// The 100000 range means any player on the stage counts.
		targetPlayer = FPStage.FindNearestPlayer(this, 100000);

		if (state == State_Init)
		{
			SetPlayerAnimation("Jumping", 0.5F, 0.5F);
			if (bossActivated == false)
			{
				state = State_Default;
			}
			else
			{
				state = State_Running;
			}
		}
		else if (state == State_Guard)
		{
			CheckBoundaries();
			Process360Movement();
		}

		if (state != State_Frozen && state != State_KO)
		{
			// Players touched by the boss are knocked back by half the boss's own speed, using
			// groundVel on the ground and velocity otherwise.
			if(onGround) attackKnockback.x = groundVel * 0.5F;
            else attackKnockback.x = velocity.x * 0.5F;
            attackKnockback.y = velocity.y * 0.5F;

            if (FPStage.FindObjectType("FPPlayer") > -1)
            {
                FPBaseObject player = null;
                while (FPStage.ForEach(FPPlayer.classID, ref player))
                {
                    FPPlayer target = (FPPlayer)player;

                    // Each opposing, non-invincible player overlapping hbAttack takes 0.5 damage,
                    // and both sides get 4 frames of hit stun.
                    if (FPCollision.CheckOOBB(this, hbAttack, player, target.hbTouch) &&
                        faction != target.faction && target.invincibilityTime <= 0)
                    {
                        target.hitStun = 4;
                        target.hurtKnockbackX = attackKnockback.x;
                        target.hurtKnockbackY = attackKnockback.y;
                        target.healthDamage += 0.5F;
                        target.Action_HitSpark(this);
                        hitStun = 4;
                    }
                }
            }
        }
	}

    void LateUpdate()
    {
		PlayerBossLateUpdate();

		// Clears the ice left behind when another path, such as the KO in InteractWithObjects,
		// moves the boss out of State_Frozen.
		if (frozen && state != State_Frozen)
		{
			defrostTimer = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen = false;
		}

		if (state != State_Default && energy < 100)
		{
			// Filling from 0 to 100 takes 250 units of deltaTime, and no energy is gained before
			// activation.
			energy += 0.4F * FPStage.deltaTime;
		}
	}

	public void State_Frozen()
	{
		// Rebuilds the front and back ice sprites if the boss is frozen again while not already
		// showing ice.
		if (frozen == false && freezeTimer > 0)
		{
			// Regenerate
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
			frozen = true;
		}

		// Pauses the animator for 60 units of deltaTime, then thaws and returns to State_Init,
		// which picks Default or Running.
		if (defrostTimer < 60)
		{
			defrostTimer += FPStage.deltaTime;
			animator.speed = 0;
		}
		else
		{
			defrostTimer = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen = false;
			state = State_Init;
		}
		InteractWithObjects();
	}

	public void Action_FacePlayer()
    {
		if (targetPlayer != null)
        {
			// Equal x positions leave the direction unchanged.
			if (position.x > targetPlayer.position.x)
				direction = FPDirection.FACING_LEFT;
			else if (position.x < targetPlayer.position.x)
				direction = FPDirection.FACING_RIGHT;
		}
	}

	/// <summary>
	/// Later rules override earlier ones: facing the player first, then the walkRange edges, then a
	/// wall bounce. The final direction is then written to input.
	/// </summary>
	void CheckBoundaries()
    {
		if (faction != "Player")
        {
			FPPlayer target = FPStage.FindNearestPlayer(this, 40 * 16);
			if (target != null)
			{
				// While invincible, the boss turns toward the player outside a 10-unit dead zone.
				if (invincibility > 0)
                {
					if (position.x > target.position.x + 10)
					{
						direction = FPDirection.FACING_LEFT;
					}
					else if (position.x < target.position.x - 10)
					{
						direction = FPDirection.FACING_RIGHT;
					}
				}
				else if (state == State_Running)
                {
					if (position.x > target.position.x + pursuitRange)
					{
						direction = FPDirection.FACING_LEFT;
					}
					else if (position.x < target.position.x - pursuitRange)
					{
						direction = FPDirection.FACING_RIGHT;
					}
				}
			}
		}
		
		if (walkRange.enabled)
		{
			if (position.x > start.x + walkRange.right)
			{
				direction = FPDirection.FACING_LEFT;
			}
			else if (position.x < start.x + walkRange.left)
			{
				direction = FPDirection.FACING_RIGHT;
			}
		}
		if (colliderWall != null)
		{
			if (onGround == true)
			{
				groundVel *= -1;
			}
			else
			{
				velocity.x = -prevVelocity.x;
			}
			// Toggles the FACING_RIGHT flag to reverse facing, matching the reversed speed.
			direction = direction ^ FPDirection.FACING_RIGHT;
		}

		if (direction == FPDirection.FACING_RIGHT)
		{
			input.right = true;
			input.left = false;
		}
		else
		{
			input.left = true;
			input.right = false;
		}
	}

    void State_Default()
    {
		SetPlayerAnimation("FightStance");
		spriteRenderer.sprite = null;
		// Activates when the nearest player is inside a box of half-size bossActivation around the
		// boss.
		if (!bossActivated && FPStage.timeEnabled && targetPlayer != null
			&& (targetPlayer.position.x > position.x - bossActivation.x && targetPlayer.position.x < position.x + bossActivation.x
			&& targetPlayer.position.y > position.y - bossActivation.y && targetPlayer.position.y < position.y + bossActivation.y))
		{
			if (bgmBoss != null)
			{
				FPAudio.PlayMusic(bgmBoss);
			}

			Action_PlayVoice(vaStart[Random.Range(0, vaStart.Length)]);

			isTalking = true;
			voiceTimer = 240;
			bossActivated = true;
			FPBossHud bossHud = GetComponent<FPBossHud>();
			if (bossHud != null)
			{
				bossHud.MoveIn();
			}
			// Running acts only once genericTimer reaches 0, so this gives a 30-unit pause after
			// the intro.
			genericTimer = -30;
			state = State_Running;

		}

        // With no players on the stage, the boss activates at once, without music or voice.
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
    /// Clears input so the boss stands still, and returns to Running after 40 units on the ground.
    /// </summary>
    void State_Idle()
    {
		InteractWithObjects();
		Process360Movement();
		input.left = false;
		input.right = false;

		if (onGround == true)
		{
			ApplyGroundForces();
			angle = groundAngle;
			ApplyGroundAnimation();

			if (genericTimer > 40)
			{
				state = State_Running;
				return;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();

			if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
			{
				SetPlayerAnimation("Jumping", 0.5F, 0.5F);
				animator.speed = 1;
			}
		}

		ApplyGroundAnimation();
		genericTimer += FPStage.deltaTime;
	}

    void State_Running()
    {
		InteractWithObjects();
		Process360Movement();

		// While stage time is off, energy and the timer stay at 0, and the ground branch sends the
		// boss to Idle.
		if (FPStage.timeEnabled == false)
        {
			energy = 0;
			genericTimer = 0;
		}

		if (onGround == true)
		{
			ApplyGroundForces();
			angle = groundAngle;
			ApplyGroundAnimation();

			// Decision order is special, then neutral attack, then jump. For example, with
			// nextAttack 0 a ground neutral sets it to 1. The next jump then does an air neutral,
			// and NeutralAttack raises it to 2 and drops into Icicles. The jump after that raises
			// it to 3 and ends in AirAttackForward, and back in Running 3%3 is 0, so a ground
			// neutral follows.
			if (genericTimer >= 0)
			{
				if (FPStage.timeEnabled == false)
				{
					state = State_Idle;
				}
				else if (energy >= 100 && nextSpecial == 0)
				{
					energy = 0;
					if (useDownSpecial)
						nextSpecial++;

					if (onGround)
						SetPlayerAnimation("Freeze");
					else
						SetPlayerAnimation("AirFreeze");

					state = State_Attack;
				}
				else if (nextAttack % 3 == 0)
				{
					nextAttack++;

					SetPlayerAnimation("AttackNeutral");

					state = State_NeutralAttack;
				}
				else if (genericTimer > 30)
				{
					genericTimer = 0;
					// Launches upward at 10, and the timer reset is what State_Jumping's 20-unit
					// delay counts from.
					velocity.y = 10;
					onGround = false;
					state = State_Jumping;
					Action_PlaySound(sfxJump);
					return;
				}
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();

			if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
			{
				SetPlayerAnimation("Jumping", 0.5F, 0.5F);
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
            // Landing with nextAttack still 0 moves it to 1, so the next airborne pass takes the
            // air neutral branch.
            switch(nextAttack)
			{
				case 0:
					nextAttack++;
					break;
			}
		}
		else
		{
			SetPlayerAnimation("Jumping");
			animator.speed = 1;
			ApplyAirForces();
			ApplyGravityForce();

            if (energy >= 100 && nextSpecial == 1)
			{
				energy = 0;
				nextSpecial = 0;
				if (onGround)
					SetPlayerAnimation("SpecialDown");
				else
					SetPlayerAnimation("AirSpecialDown");

				state = State_Attack;
			}
			else if (nextAttack % 3 == 1)
			{
				SetPlayerAnimation("AirAttackNeutral");
				state = State_NeutralAttack;
			}
			else if (nextAttack % 3 == 2)
			{
				nextAttack++;
				SetPlayerAnimation("AirAttackNeutral");

				state = State_NeutralAttack;
			}
			else if (genericTimer > 20 && velocity.y < 0)
			{
				genericTimer = 0;

				switch (nextAttack % 2)
				{
					case 0:
						nextAttack++;
						SetPlayerAnimation("AirAttackDown");
						state = State_Attack;

						Action_PlaySoundUninterruptable(sfxSlam);
						break;
					case 1:
						nextAttack++;
						SetPlayerAnimation("AirAttackUp");
						state = State_Attack;
						break;
				}
			}
		}
    }

	void State_Icicles()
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
		}
        // Holds the looping air animation until landing, then hands back to Running with the timer
        // at 20, so the next jump comes 10 units later.
        if (onGround)
        {
			genericTimer = 20;
			state = State_Running;
		}

		CheckBoundaries();
		InteractWithObjects();
		Process360Movement();
	}

    void State_NeutralAttack()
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
		}

		// The follow-up starts at 80% of the neutral animation: forward on the ground, and in the
		// air Icicles when nextAttack%3 is 1, otherwise AirAttackForward.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.8F)
		{
			genericTimer = 0;
			if (onGround)
			{
				SetPlayerAnimation("AttackForward");

				state = State_Attack;
			}
			else
			{
				if (nextAttack % 3 == 1)
				{
					nextAttack++;
					SetPlayerAnimation("AirAttackNeutral_Loop");

					state = State_Icicles;
				}
				else
				{
					SetPlayerAnimation("AirAttackForward");
					state = State_Attack;
				}
			}
		}

		CheckBoundaries();
		InteractWithObjects();
		Process360Movement();
	}

	void State_Attack()
	{
		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;
			input.left = false;
			input.right = false;
            // Only the forward ground attack keeps steering, and other ground attacks hold still.
            if (currentAnimation == "AttackForward")
            {
                CheckBoundaries();
            }
        }
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
            CheckBoundaries();
        }
		genericTimer += FPStage.deltaTime;
		// When genericTimer starts at 0, this short delay lets the newly set animation begin
		// before its normalizedTime is read for completion.
		if (genericTimer > 2)
        {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				// A random 0 to 20 start varies how soon Running jumps again, since it jumps after
				// 30.
				genericTimer = Random.Range(0f, 20f);
				state = State_Running;
				SetPlayerAnimation("Jumping", 0.5F, 0.5F);
			}
		}

		InteractWithObjects();
		Process360Movement();
	}
}
