/*
 * Drives a ground enemy that patrols a walk range measured from its spawn point, firing blaster
 * bursts as it drives. On its first defeat it throws off four debris pieces and continues in a
 * hopping phase with refilled health. Update ticks invincibility down, runs the current state
 * delegate once stage objects are registered, and mirrors the sprite. State_Default pauses, and
 * State_Active accelerates, fires and kicks dust until a range edge. State_Hopping makes timed
 * jumps with its own fire rhythm. InteractWithObjects routes damage results to these states, to
 * State_Frozen, and to State_Death, which falls spinning until terrain contact and then explodes
 * into debris and a reward.
 */
using UnityEngine;

public class GatHog : FPBase360Enemy
{
	//Used to identify the class of the object for the sake of saving memory by avoiding reflection.
	public static int classID;
	
	[Header("GatHog Settings")]
	public Renderer[] parts;
	/// <summary>
	/// Patrol bounds. The states measure them from the spawn point stored in start, not from the
	/// current position.
	/// </summary>
	public FPHitBox walkRange;
	/// <summary>
	/// Top ground speed in State_Active. The hog accelerates toward it at 0.2 per unit of stage
	/// time.
	/// </summary>
	public 		  float moveSpeed;
	public 		  RuntimeAnimatorController projectileAnimator;

	[Header("Sfx Settings")]
	public AudioClip sfxRev;
	public AudioClip sfxShoot;
	public AudioClip sfxJump;
	public AudioClip sfxLand;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	[HideInInspector]
	public Animator animator;
	
	/// <summary>
	/// Time spent in the current phase: the pause in State_Default, or the wait between hops in
	/// State_Hopping.
	/// </summary>
	float genericTimer;
	/// <summary>
	/// Times fire bursts and dust puffs. It cycles over 0–120 in State_Active and 0–100 on the
	/// ground in State_Hopping.
	/// </summary>
	float shootTimer;
	/// <summary>
	/// Spawn position, captured in Start, that walkRange is measured from.
	/// </summary>
	Vector2 start;
	/// <summary>
	/// Health at spawn, restored when pinch mode begins.
	/// </summary>
	float startHealth;
	float flashTime;
	bool flashing;
	/// <summary>
	/// Set by the first defeat. Any later defeat goes to State_Death instead.
	/// </summary>
	bool pinchMode;
	
	/// <summary>
	/// In the editor, draws the weak-point box in dark red and the walk range in white around the
	/// current transform. The drawn range moves with the object, while the patrol uses the spawn
	/// point.
	/// </summary>
	void OnDrawGizmosSelected()
    {
        Vector3 start = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 end = new Vector3(0.0f, 0.0f, 0.0f);

        if (hbWeakpoint.visible == true)
        {
            Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
            start.x = this.transform.position.x + hbWeakpoint.left;
            end.x = this.transform.position.x + hbWeakpoint.right;
            start.y = this.transform.position.y + hbWeakpoint.top;
            end.y = this.transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(start, end);
            start.x = this.transform.position.x + hbWeakpoint.left;
            end.x = this.transform.position.x + hbWeakpoint.right;
            start.y = this.transform.position.y + hbWeakpoint.bottom;
            end.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
            start.x = this.transform.position.x + hbWeakpoint.left;
            end.x = this.transform.position.x + hbWeakpoint.left;
            start.y = this.transform.position.y + hbWeakpoint.top;
            end.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
            start.x = this.transform.position.x + hbWeakpoint.right;
            end.x = this.transform.position.x + hbWeakpoint.right;
            start.y = this.transform.position.y + hbWeakpoint.top;
            end.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
        }

        if (walkRange.visible == true)
        {
            Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            start.x = this.transform.position.x + walkRange.left;
            end.x = this.transform.position.x + walkRange.right;
            start.y = this.transform.position.y + walkRange.top;
            end.y = this.transform.position.y + walkRange.top;
            Gizmos.DrawLine(start, end);
            start.x = this.transform.position.x + walkRange.left;
            end.x = this.transform.position.x + walkRange.right;
            start.y = this.transform.position.y + walkRange.bottom;
            end.y = this.transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(start, end);
            start.x = this.transform.position.x + walkRange.left;
            end.x = this.transform.position.x + walkRange.left;
            start.y = this.transform.position.y + walkRange.top;
            end.y = this.transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(start, end);
            start.x = this.transform.position.x + walkRange.right;
            end.x = this.transform.position.x + walkRange.right;
            start.y = this.transform.position.y + walkRange.top;
            end.y = this.transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(start, end);
        }
    }
	
	void Start()
	{
        start.x = this.transform.position.x;
        start.y = this.transform.position.y;
        startHealth = health;

        state = State_Default;
        animator = GetComponent<Animator>();

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
	}
	
	void Update()
	{
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }
		
		if (FPStage.objectsRegistered == true && state != null)
		{
			state();
		}

        if (direction == FPDirection.FACING_LEFT)
        {
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }
	}

    void InteractWithObjects()
    {
        int damageResult = DamageCheck();
        switch (damageResult)
        {
            case DAMAGED:
                flashTime = 2;
                break;
            case KILLED:
                // On the first defeat, debris sprites 0–3 are thrown at x offsets 0, 32, 0 and
                // -32, which Action_Debris mirrors by facing, with smoke blasts for the last two.
                // Health is then refilled, invincibility set to 10 and shootTimer set to 50 before
                // State_Hopping starts.
                if (pinchMode == false)
                {
                    animator.Play("KO");

                    for (int i = 0; i < 4; i++)
                    {
                        float offset = 0;
                        switch(i)
                        {
                            case 0:
                                offset = 0;
                                break;
                            case 1:
                                offset = 32;
                                break;
                            case 2:
                                offset = 0;
                                FPStage.CreateStageObject(SmokeBlast.classID, position.x + offset, position.y - 8);
                                break;
                            case 3:
                                offset = -32;
                                FPStage.CreateStageObject(SmokeBlast.classID, position.x + offset, position.y - 8);
                                break;
                        }

                        Action_Debris(i, offset, -8);
                    }
                    
                    state = State_Hopping;
                    
                    flashTime = 2;
                    invincibility = 10;
                    health = startHealth;
                    shootTimer = 50;
                    pinchMode = true;

					FPAudio.PlaySfx(sfxKO);
                }
                else
                {
                    // A second defeat plays the KO sound and enters State_Death with ALWAYS_ACTIVE
                    // and 20 invincibility.
                    flashTime = 2;
                    
					FPAudio.PlaySfx(sfxKO);
                
                    state = State_Death;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    invincibility = 20;
                }
                break;
            case FROZEN:
                // Freezing sets health to 1 and stops the animator before State_Frozen takes over.
                health = 1;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }
    }
	
	void ShaderUpdate()
	{
		if (this != null)
		{
			// Works like a one-shot material swap: flashing records the current material, so each
			// change happens once. Nothing happens when parts is empty.
			if (flashTime > 0.0f && parts.Length > 0)
			{
                flashTime -= FPStage.deltaTime;

				if (flashing == false)
				{
					for (int i = 0; i < parts.Length; i++)
					{
						parts[i].material = FPResources.material[FPResources.MATERIAL_FLASH];
					}
					
					flashing = true;
				}
			}
			else
			{
				if (flashing == true && parts.Length > 0)
				{
					for (int i = 0; i < parts.Length; i++)
					{
						parts[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					}
					
					flashing = false;
				}	
			}
		}
	}
	
	void State_Default()
	{
        animator.Play("Default");
		genericTimer += FPStage.deltaTime;
		
		if (onGround == true)
		{
			// Starting from zero, both clamps below return zero, so the hog stays still during the
			// pause.
			groundVel = 0.0f;

            if (direction == FPDirection.FACING_RIGHT)
            {
                groundVel = Mathf.Max(groundVel -= 0.3f * FPStage.deltaTime, 0.0f);
            }
            else
            {
                groundVel = Mathf.Min(groundVel += 0.3f * FPStage.deltaTime, 0.0f);
            }
		}
		
		// The pause ends only after more than 3 units and once the current clip has played to
		// normalizedTime 1. Both timers then reset for State_Active.
		if (genericTimer > 3.0f)
		{
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		    {
			    state = State_Active;
			    genericTimer = 0;
			    shootTimer = 0;
		    }
		}
		
		InteractWithObjects();
		ShaderUpdate();

        Process360Movement();
        // angle copies the ground slope, and Action_FireBlaster uses it to place and aim shots.
        angle = groundAngle;
	}
	
	void State_Active()
	{
		InteractWithObjects();
		ShaderUpdate();

        animator.Play("Move");

		// Accelerates by 0.2 per unit of stage time in the facing direction, capped at moveSpeed
		// in either sign.
		if (onGround == true)
		{
            if (direction == FPDirection.FACING_RIGHT)
            {
                groundVel = Mathf.Min(groundVel += 0.2f * FPStage.deltaTime, moveSpeed);
            }
            else
            {
                groundVel = Mathf.Max(groundVel -= 0.2f * FPStage.deltaTime, -moveSpeed);
            }
		}

        Process360Movement();
        angle = groundAngle;

        // On wall contact, the previous frame's ground speed is negated so the hog rebounds at the
        // same speed.
        if (colliderWall != null)
        {
            groundVel = -prevGroundVel;
            direction = direction ^ (FPDirection.FACING_RIGHT);
        }

		if (onGround == true)
		{
			velocity.y = 0.0f;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.375f * FPStage.deltaTime;
		}
		
		// shootTimer cycles 0–120. Below 40 a shot fires whenever the timer lies in the first unit
		// of an 8-unit window, near 0, 8, 16, 24 and 32. That gives five shots per cycle when each
		// frame adds 1.
		shootTimer += FPStage.deltaTime;
		
		if (shootTimer > 120)
		{
			shootTimer = 0;
		}
		
		if (shootTimer < 40)
		{
			if (Mathf.Repeat(shootTimer, 8) < 1)
			{
				Action_FireBlaster(20);
			}
		}

        // Every 3 units a dust puff spawns 36 px behind the body (x-36 facing right, x+36 facing
        // left) and drifts backward and up.
        if (Mathf.Repeat(shootTimer, 3) < 1)
        {
            Dust dust = FPStage.CreateStageObject(Dust.classID, position.x - 36, position.y + 20) as Dust;
            dust.parentObject = null;
            dust.velocity = new Vector2(-1, 3);
            
            if (direction == FPDirection.FACING_LEFT)
            {
                dust.position.x += 72;
                dust.velocity.x *= -1;
            }
            
            dust.scale = new Vector3(1, 1, 1);
            dust.xOffset = 0;
            dust.yOffset = 20;
        }
		
		// Passing the range edge ahead of it ends the drive. The hog returns to State_Default for
		// another pause, with its direction toggled and the pause timer reset.
		if ((direction == FPDirection.FACING_RIGHT && position.x >= start.x + walkRange.right)
		 || (direction == FPDirection.FACING_LEFT && position.x <= start.x + walkRange.left))
		{
            animator.Play("Default");
			state = State_Default;
			direction = direction ^ (FPDirection.FACING_RIGHT);
			genericTimer = 0;
		}
	}
	
	void State_Hopping()
	{
        animator.Play("KO");
        // XY_RANGE replaces any activation mode set earlier.
        activationMode = FPActivationMode.XY_RANGE;

		if (onGround == false)
		{
			velocity.y -= 0.3f * FPStage.deltaTime;

            // While airborne, the tilt eases back by 6 per unit: angles below 180 fall to 0 and
            // the rest rise to 360. For example, 30 reaches 0 after 5 units and 340 reaches 360
            // after about 3.4.
            if (angle < 180)
            {
                if (angle > 0)
                {
                    angle -= 6 * FPStage.deltaTime;
                }

                if (angle < 0)
                {
                    angle = 0;
                }
            }
            else
            {
                if (angle < 360)
                {
                    angle += 6 * FPStage.deltaTime;
                }

                if (angle > 360)
                {
                    angle = 360;
                }
            }

            Process360Movement();

			shootTimer += FPStage.deltaTime;

			// On landing it sets screen shake to at least 4 and spawns four dust puffs at x-45,
			// x-15, x+15 and x+45. It plays the land sound and sets shootTimer to 50, so the next
			// burst waits until the timer wraps past 100.
			if (onGround == true)
			{
                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 4);

                for (int i = 0; i < 4; i++)
                {
                    Dust dust = FPStage.CreateStageObject(Dust.classID, position.x - 45 + i * 30, position.y - 24) as Dust;
                    dust.parentObject = null;
                    dust.velocity = new Vector2(0, 0);
                    dust.scale = new Vector3(1, 1, 1);
                }

				FPAudio.PlaySfx(sfxLand);
				
				shootTimer = 50;
			}
		}
		else
		{
			groundVel = 0.0f;

            Process360Movement();
            angle = groundAngle;

			genericTimer += FPStage.deltaTime;

			// Every 100 units on the ground it jumps with velocity (±6, 4). Outside the walk range
			// it first faces back toward the spawn point; inside, it keeps its facing.
			if (genericTimer > 100)
			{
				genericTimer = 0;

                if (position.x > start.x + walkRange.right)
                {
                    direction = FPDirection.FACING_LEFT;
                }
                else if (position.x < start.x + walkRange.left)
                {
                    direction = FPDirection.FACING_RIGHT;
                }

                if (direction == FPDirection.FACING_RIGHT)
                {
                    velocity.x = 6.0f;
                }
                else
                {
                    velocity.x = -6.0f;
                }

                velocity.y = 4.0f;
                onGround = false;
				FPAudio.PlaySfx(sfxJump);
			}

			// On the ground shootTimer cycles 0–100 and fires at the start of each 10-unit window
			// below 40, near 0, 10, 20 and 30. Shots use a muzzle height of 14 rather than the 20
			// used while driving.
			shootTimer += FPStage.deltaTime;
		
			if (shootTimer > 100)
			{
				shootTimer = 0;
			}
    		
			if (shootTimer < 40)
			{
				if (Mathf.Repeat(shootTimer, 10) < 1)
				{
					Action_FireBlaster(14);
				}
			}
		}

        // This dust check runs both in the air and on the ground, every 8 units of shootTimer.
        if (Mathf.Repeat(shootTimer, 8) < 1)
        {
            Dust dust = FPStage.CreateStageObject(Dust.classID, position.x - 36, position.y + 20) as Dust;
            dust.parentObject = null;
            dust.velocity = new Vector2(-1, 3);

            if (direction == FPDirection.FACING_LEFT)
            {
                dust.position.x += 72;
                dust.velocity.x *= -1;
            }

            dust.scale = new Vector3(1, 1, 1);
            dust.xOffset = 0;
            dust.yOffset = 20;
        }

		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Both ice blocks are made once per freeze, stretched to double width and raised by 6.
	/// useScaling is switched off first.
	/// </summary>
	void State_Frozen()
    {
        if (frozen == false && freezeTimer > 0.0f)
        {
            useScaling = false;

            iceBlockBack = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]) as FPChildSprite;
            iceBlockBack.parentObject = this;
            iceBlockBack.transform.localScale = new Vector3(2.0f, 1.0f, 1.0f);
            iceBlockBack.yOffset = 6;

            iceBlock = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]) as FPChildSprite;
            iceBlock.parentObject = this;
            iceBlock.transform.localScale = new Vector3(2.0f, 1.0f, 1.0f);
            iceBlock.yOffset = 6;

            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }
	
	void State_Death()
	{
		animator.Play("KO");

        // Falls under gravity of 0.3 per unit, moves by its velocity and spins by deathSpinSpeed
        // each frame. A further kill only flashes; freezing returns it to State_Frozen.
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        int damageResult = DamageCheck();
        switch (damageResult)
        {
            case KILLED:
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }

        // On terrain contact within radius 24, the sprite array is shuffled in place, Fisher–Yates
        // style, and debris is thrown for indices 4 and up. A six-entry array gives two pieces;
        // the default four gives none.
        if (FPCollision.CheckTerrainCircle(this, 24) == true)
        {
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite sprite = debrisSprites[i];
				int r = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[r];
				debrisSprites[r] = sprite;
			}

			for (int i = 0; i < debrisSprites.Length - 4; i++)
			{
				Action_Debris(i + 4, 0, 0);
			}

            // The reward keeps 20% of the falling body's horizontal speed and is launched 5 upward
            // before the object is removed.
            ItemCore item = FPStage.CreateStageObject(ItemCore.classID, position.x, position.y) as ItemCore;
			item.state = item.State_Released;
			item.velocity.x = velocity.x * 0.2f;
			item.velocity.y = 5;
			
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		
		ShaderUpdate();
	}
	
	/// <summary>
	/// Spawns one debris piece at the given offset, with x mirrored when facing left, and sets
	/// screen shake to at least 10. Its x speed spreads by index across the array as -8 +
	/// (index+0.5)·16/length, plus ±8 of jitter. With four sprites, index 0 centres at -6 and index
	/// 3 at +6. Its y speed is 8–20 minus 0.75·|x speed|, so pieces thrown sideways rise less.
	/// </summary>
	void Action_Debris(int sprite, float xOffset, float yOffset)
	{
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		
		float xpos = xOffset;
		
		if (direction == FPDirection.FACING_LEFT)
		{
			xpos *= -1;
		}
		
        Debris debris = FPStage.CreateStageObject(Debris.classID, position.x + xpos, position.y + yOffset) as Debris;
        debris.velocity.x = Random.Range(-8.0f, 8.0f) - 8 + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
        debris.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
	
	/// <summary>
	/// 0.017453292 converts the degree angle to radians. The spawn point mixes a 32 px forward
	/// offset and yOffset through the sine and cosine of angle, and speed is 16 along the facing.
	/// At angle 0 with yOffset 20, a right-facing shot appears at (x+32, y+20) moving (16, 0), and
	/// a left-facing one at (x-32, y+20) moving (-16, 0).
	/// </summary>
	public void Action_FireBlaster(float yOffset)
	{
        ProjectileBasic projectile;
        if (direction == FPDirection.FACING_LEFT)
        {
            projectile = FPStage.CreateStageObject(ProjectileBasic.classID, position.x - Mathf.Cos(angle * 0.017453292f) * 32 + Mathf.Sin(angle * 0.017453292f) * yOffset, position.y + Mathf.Cos(angle * 0.017453292f) * yOffset - Mathf.Sin(angle * 0.017453292f) * 32) as ProjectileBasic;
            projectile.velocity.x = Mathf.Cos(angle * 0.017453292f) * -16;
            projectile.velocity.y = Mathf.Sin(angle * 0.017453292f) * -16;
        }
        else
        {
            projectile = FPStage.CreateStageObject(ProjectileBasic.classID, position.x + Mathf.Cos(angle * 0.017453292f) * 32 + Mathf.Sin(angle * 0.017453292f) * yOffset, position.y + Mathf.Cos(angle * 0.017453292f) * yOffset + Mathf.Sin(angle * 0.017453292f) * 32) as ProjectileBasic;
            projectile.velocity.x = Mathf.Cos(angle * 0.017453292f) * 16;
            projectile.velocity.y = Mathf.Sin(angle * 0.017453292f) * 16;     
        }

        projectile.animatorController = projectileAnimator;
        projectile.animator = projectile.GetComponent<Animator>();
        projectile.animator.runtimeAnimatorController = projectile.animatorController;
        projectile.direction = direction;
        projectile.angle = angle;
        projectile.explodeType = FPExplodeType.WHITEBURST;
        projectile.sfxExplode = null;
        projectile.parentObject = this;
        projectile.faction = faction;

		FPAudio.PlaySfx(sfxShoot);
	}
}
