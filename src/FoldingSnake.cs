/*
 * Drives a crawling enemy that patrols terrain, turns at ledges and walls, fires straight up from
 * a set of cannons in turn and, when killed, explodes into debris and releases a reward. Each
 * frame Update ticks invincibility down, runs the current state delegate, mirrors the sprite,
 * tracks crossings of an optional water surface outside the patrol state, and keeps the weak-point
 * box on the head. State_Default handles patrol probing and gravity. State_Frozen builds ice
 * blocks once. State_Death runs a timed explosion sequence. The public Action_ methods move, flip
 * and shoot. Action_Move is the only place that re-arms the ledge and wall probe.
 */
using UnityEngine;

public class FoldingSnake : FPBase360Enemy
{
	//Used to identify the class of the object for the sake of saving memory by avoiding reflection.
	public static int classID;
	
	[HideInInspector]
	public Animator animator;

    /// <summary>
    /// When this is null, no water tracking happens. Splashes are created where the body crosses
    /// this surface's height.
    /// </summary>
    public FPWaterSurface targetWaterSurface;

    /// <summary>
    /// Spawn points for Action_Shoot, used one after another by index.
    /// </summary>
    public GameObject[] cannons;
    /// <summary>
    /// Its local position places the weak-point box every frame and centres the ice blocks when
    /// frozen.
    /// </summary>
    public GameObject head;
    /// <summary>
    /// Pieces that Action_Debris turns into flying debris on death and then destroys.
    /// </summary>
    public GameObject[] parts;

	public RuntimeAnimatorController projectileAnimator;

    /// <summary>
    /// Remaining flash duration, counted down by ShaderUpdate while it is above zero.
    /// </summary>
    float flashTime;
    /// <summary>
    /// True while the renderers hold the flash material, so materials are swapped only when the
    /// flash starts or ends, not every frame.
    /// </summary>
    bool flashing;
    /// <summary>
    /// Set when a ledge or wall is found ahead. It blocks further probes until Action_Move clears
    /// it.
    /// </summary>
    bool hitWall;
    /// <summary>
    /// Which side of targetWaterSurface the body was on last frame. A change triggers a splash and
    /// a sound.
    /// </summary>
    bool inWater;
    /// <summary>
    /// Index of the cannon that fires next. It wraps back to 0 after the last cannon.
    /// </summary>
    int currentCannon;
    /// <summary>
    /// Time spent in State_Death, which drives the small explosions and the final destruction.
    /// </summary>
    float genericTimer;

    [Header("FoldingSnake Settings")]
    public float moveSpeed = 1;
    public float shotVelocityY = 8;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip[] sfxExplode;
	public AudioClip sfxBigExplode;
	
	/// <summary>
	/// Every child renderer, gathered in Start, so a flash covers all parts. Entries may become
	/// null once Action_Debris destroys parts.
	/// </summary>
	Renderer[] render;
	
    /// <summary>
    /// In the editor, draws the weak-point box as a dark red rectangle around the transform while
    /// the object is selected.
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
    }
	
	void Start()
    {
        state = State_Default;
        animator = GetComponent<Animator>();

        render = GetComponentsInChildren<Renderer>();

        base.Start();

        // Registration returns the class ID shared by every instance, and objectID is set to match
        // it.
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        // After setup the object deactivates itself and stays hidden until something else
        // activates it.
        gameObject.SetActive(false);
    }
	
	void Update()
	{
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }
		
		if (state != null)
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

        // Only non-patrol states check the water surface. Entering the water zeroes vertical speed
        // along with the splash.
        if (targetWaterSurface != null && state != State_Default)
        {
            if (inWater == true)
            {
                if (position.y > targetWaterSurface.transform.position.y)
                {
                    inWater = false;
                    targetWaterSurface.CreateSplash(position.x, -24);
                    FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                }
            }
            else
            {
                if (position.y < targetWaterSurface.transform.position.y)
                {
                    inWater = true;
                    targetWaterSurface.CreateSplash(position.x, 24);
                    FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                    velocity.y = 0.0f;
                }
            }
        }

        // The weak-point box is 48 wide and 32 tall, centred on the head's local position. For
        // example, a head at (60, 10) gives left 36, right 84, bottom -6 and top 26.
        hbWeakpoint.left = head.transform.localPosition.x - 24;
        hbWeakpoint.right = head.transform.localPosition.x + 24;
        hbWeakpoint.bottom = head.transform.localPosition.y - 16;
        hbWeakpoint.top = head.transform.localPosition.y + 16;
	}

    /// <summary>
    /// A kill moves to State_Death, sets ALWAYS_ACTIVE and grants 20 invincibility. Freezing stops
    /// the animator before State_Frozen takes over.
    /// </summary>
    void InteractWithObjects()
    {
        int damageResult = DamageCheck();
        switch (damageResult)
        {
            case DAMAGED:
                flashTime = 2;
                break;
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                invincibility = 20;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }
    }
	
	/// <summary>
	/// Swaps every non-null renderer to the flash material when a flash begins, and back to the
	/// default material once flashTime runs out.
	/// </summary>
	void ShaderUpdate()
	{
		if (this != null)
		{
			if (flashTime > 0.0f)
			{
                flashTime -= FPStage.deltaTime;

				if (flashing == false)
				{
					for (int i = 0; i < render.Length; i++)
					{
						if (render[i] != null)
						{
							render[i].material = FPResources.material[FPResources.MATERIAL_FLASH];
						}
					}
					
					flashing = true;
				}
			}
			else
			{
				if (flashing == true)
				{
					for (int i = 0; i < render.Length; i++)
					{
						if (render[i] != null)
						{
							render[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
						}
					}
					
					flashing = false;
				}	
			}
		}
	}
	
	void State_Default()
	{
        // Animation speed follows moveSpeed and groundVel is held at zero. In this file,
        // horizontal steps are made only by Action_Move.
        animator.speed = moveSpeed;
        groundVel = 0.0f;
        Process360Movement();

        // Probes two points 128 px ahead in the facing direction. The point 32 px below the centre
        // must hit terrain, and the point 32 px above must be empty. If either check fails,
        // hitWall is set and Turn plays. Position is shifted only for each CheckTerrainCircle
        // call: the shifts of -32, +64 and -32 in y net to zero.
        if (hitWall == false)
        {
            bool detectedWall = false;

            position.y -= 32;

            if (direction == FPDirection.FACING_RIGHT)
            {
                position.x += 128;
                if (FPCollision.CheckTerrainCircle(this, 8) == false)
                {
                    detectedWall = true;
                }
                position.x -= 128;
            }
            else
            {
                position.x -= 128;
                if (FPCollision.CheckTerrainCircle(this, 8) == false)
                {
                    detectedWall = true;
                }
                position.x += 128;
            }

            position.y += 64;

            if (direction == FPDirection.FACING_RIGHT)
            {
                position.x += 128;
                if (FPCollision.CheckTerrainCircle(this, 8) == true)
                {
                    detectedWall = true;
                }
                position.x -= 128;
            }
            else
            {
                position.x -= 128;
                if (FPCollision.CheckTerrainCircle(this, 8) == true)
                {
                    detectedWall = true;
                }
                position.x += 128;
            }

            position.y -= 32;

            if (detectedWall == true)
            {
                hitWall = true;
                animator.Play("Turn");
            }
        }
        else
        {
            // While turning, Crawl resumes once the current clip reaches its end at normalizedTime
            // 1. hitWall stays set until Action_Move clears it.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                animator.Play("Crawl");
            }
        }

        // Gravity in the air is 0.375 per unit of stage time, halved to 0.1875 while inWater is
        // true.
        if (onGround == true)
        {
            velocity.y = 0.0f;
        }
        else
        {
            position.y += velocity.y * FPStage.deltaTime;

            if (inWater == true)
            {
                velocity.y -= 0.1875f * FPStage.deltaTime;
            }
            else
            {
                velocity.y -= 0.375f * FPStage.deltaTime;
            }
        }
		
		InteractWithObjects();
		ShaderUpdate();
	}

    /// <summary>
    /// Both ice blocks are created once per freeze, offset to the head, and the front block is
    /// drawn at sorting order 3. The frozen flag prevents creating them again.
    /// </summary>
    void State_Frozen()
    {
        if (frozen == false && freezeTimer > 0.0f)
        {
            iceBlockBack = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]) as FPChildSprite;
            iceBlockBack.parentObject = this;
            iceBlockBack.xOffset = head.transform.localPosition.x;
            iceBlockBack.yOffset = head.transform.localPosition.y;

            iceBlock = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]) as FPChildSprite;
            iceBlock.parentObject = this;
            iceBlock.xOffset = head.transform.localPosition.x;
            iceBlock.yOffset = head.transform.localPosition.y;
            iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;

            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Death()
    {
        // The animation stays frozen while genericTimer counts up.
        animator.speed = 0.0f;

        genericTimer += FPStage.deltaTime;

        // A small explosion spawns at a random point within ±24 px, in the first unit of each
        // 6-unit window of the timer (0–1, 6–7).
        if (Mathf.Repeat(genericTimer, 6.0f) < 1.0f)
        {
            FPStage.CreateStageObject(Explosion.classID, position.x + Random.Range(-24.0f, 24.0f), position.y + Random.Range(-24.0f, 24.0f));
            flashTime = 2.0f;
            FPAudio.PlaySfx(sfxExplode[(int)Random.Range(0, 2.0f)]);
        }

        // Past 10 units the body breaks into debris and releases an ItemCore carrying 20% of the
        // horizontal velocity and 5 upward. A final explosion spawns and the object is removed.
        if (genericTimer > 10.0f)
        {
            Action_Debris();

            ItemCore item = FPStage.CreateStageObject(ItemCore.classID, position.x, position.y) as ItemCore;
            item.state = item.State_Released;
            item.velocity.x = velocity.x * 0.2f;
            item.velocity.y = 5;

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxBigExplode);
        }

        ShaderUpdate();
    }

    /// <summary>
    /// Each part flies away from the body centre. Its x speed is 0.15 times its horizontal offset
    /// plus up to ±3 of jitter, and its y speed is 0.1 times its vertical offset plus its index.
    /// For example, a part 40 px right and 20 px up at index 2 gets x speed 6±3 and y speed 4.
    /// </summary>
    void Action_Debris()
    {
        for (int i = 0; i < parts.Length; i++)
        {
            Debris debris = FPStage.CreateStageObject(Debris.classID, parts[i].transform.position.x, parts[i].transform.position.y) as Debris;
            debris.velocity.x = (parts[i].transform.position.x - position.x) * 0.15f + Random.Range(-3.0f, 3.0f);
            debris.velocity.y = (parts[i].transform.position.y - position.y) * 0.1f + i * 1;
            debris.gravityStrength = -0.7f;
            debris.debrisSprite = parts[i].GetComponent<SpriteRenderer>().sprite;
            debris.playSound = true;
            Destroy(parts[i].gameObject);
        }
    }

    /// <summary>
    /// Steps the given number of pixels in the facing direction and clears hitWall, so
    /// State_Default probes ahead again on its next run.
    /// </summary>
    public void Action_Move(float pixels)
    {
        if (direction == FPDirection.FACING_RIGHT)
        {
            position.x += pixels;
        }
        else
        {
            position.x -= pixels;
        }

        hitWall = false;
    }

    /// <summary>
    /// Toggles between facing left and right. Update mirrors the sprite from the new value on its
    /// next pass.
    /// </summary>
    public void Action_FlipDirection()
    {
        if (direction == FPDirection.FACING_RIGHT)
        {
            direction = FPDirection.FACING_LEFT;
        }
        else
        {
            direction = FPDirection.FACING_RIGHT;
        }
    }

    /// <summary>
    /// Spawns a projectile 16 px above the current cannon, moving straight up at shotVelocityY and
    /// sharing this enemy's faction. The cannon index then advances in a loop, so three cannons
    /// fire 0, 1, 2, 0.
    /// </summary>
    public void Action_Shoot()
    {
        ProjectileBasic projectile = FPStage.CreateStageObject(ProjectileBasic.classID, cannons[currentCannon].transform.position.x, cannons[currentCannon].transform.position.y + 16) as ProjectileBasic;

        projectile.animatorController = projectileAnimator;
        projectile.animator = projectile.GetComponent<Animator>();
        projectile.animator.runtimeAnimatorController = projectile.animatorController;
        projectile.direction = direction;
        projectile.angle = 0;
        projectile.velocity.x = 0;
        projectile.velocity.y = shotVelocityY;
        projectile.explodeType = FPExplodeType.EXPLOSION;
        projectile.sfxExplode = sfxProjectileHit;
        projectile.parentObject = this;
        projectile.faction = faction;

        FPAudio.PlaySfx(sfxShoot);

        currentCannon += 1;

        if (currentCannon >= cannons.Length)
        {
            currentCannon = 0;
        }
    }
}
