/*
 * Drives a ground enemy that patrols between startX plus walkRange's left and right edges, follows
 * slopes through Process360Movement, and falls when unsupported. One shootTimer carries it through
 * State_Default, State_Shooting and State_Reload: a warning, a 7-shot fan, then a reload. hasShot
 * links those states to Update, which picks the shell sprite from it. Damage leads to State_Frozen
 * or State_Death. On hitting terrain while dying, it scatters debris, fires the fan again if still
 * loaded, drops an ItemCore and explodes.
 */
using UnityEngine;

/* NOTES:
* If there is no ground under the enemy, it will instead fall until this happens.
*/

public class DartHog : FPBase360Enemy
{
	//----------------------------------
	// Variables
	//----------------------------------
    public static int classID;
    /// <summary>
    /// Starting at 40 means the first volley comes after 110 more units instead of 150.
    /// </summary>
    float shootTimer = 40;

    [Header("DartHog Settings")]
    public Renderer[] parts;
    public FPHitBox walkRange;
    public RuntimeAnimatorController projectileAnimator;
    public SpriteRenderer shell;
    public Sprite[] shellSprite;

    float startX;

    float flashTime;
    bool flashing;

    bool hasShot;

    [HideInInspector] public Animator animator;

    [Header("Sfx Settings")]
    public AudioClip sfxShoot;
    public AudioClip sfxReload;
    public AudioClip sfxProjectileHit;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    //----------------------------------
    // Methods
    //----------------------------------
    void OnDrawGizmosSelected()
    {
        // Draws the weakpoint hitbox in dark red and walkRange in white, each only when marked
        // visible and each as four edges offset from the transform.
        Vector3 gizmoPos_1, gizmoPos_2;
        gizmoPos_1.z = 0;
        gizmoPos_2.z = 0;

        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            gizmoPos_1.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.top;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.bottom;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.top;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.top;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);
        }

        if (walkRange.visible)
        {
            Gizmos.color = new Color(1, 1, 1, 1);
            gizmoPos_1.x = transform.position.x + walkRange.left;
            gizmoPos_2.x = transform.position.x + walkRange.right;
            gizmoPos_1.y = transform.position.y + walkRange.top;
            gizmoPos_2.y = transform.position.y + walkRange.top;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + walkRange.left;
            gizmoPos_2.x = transform.position.x + walkRange.right;
            gizmoPos_1.y = transform.position.y + walkRange.bottom;
            gizmoPos_2.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + walkRange.left;
            gizmoPos_2.x = transform.position.x + walkRange.left;
            gizmoPos_1.y = transform.position.y + walkRange.top;
            gizmoPos_2.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + walkRange.right;
            gizmoPos_2.x = transform.position.x + walkRange.right;
            gizmoPos_1.y = transform.position.y + walkRange.top;
            gizmoPos_2.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);
        }
    }

    void Start()
    {
        state = new FPObjectState(State_Default);

        // walkRange is read relative to this fixed startX, not to the current position.
        startX = transform.position.x;

        animator = GetComponent<Animator>();

        base.Start();

        classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 0);
        objectID = classID;
    }

    private void Update()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        if (state != null)
            state();

        if (direction == FPDirection.FACING_RIGHT)
        {
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }

        // shellSprite needs at least two entries: index 0 shows the spent shell, index 1 the
        // loaded one.
        if (hasShot)
        {
            shell.sprite = shellSprite[0];
        }
        else
        {
            shell.sprite = shellSprite[1];
        }
    }

    private void InteractWithObjects()
    {
        switch (DamageCheck())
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
                animator.speed = 0;
                break;
        }
    }

    void ShaderUpdate()
    {
        if (this != null)
        {
            // The flash swaps the material on every renderer in parts. With an empty parts array
            // nothing flashes, and flashTime is never counted down.
            if (flashTime > 0 && parts.Length > 0)
            {
                flashTime -= FPStage.deltaTime;
                if (!flashing)
                {
                    for (int i = 0; i < parts.Length; i++)
                    {
                        parts[i].material = FPResources.material[FPResources.MATERIAL_FLASH];
                    }
                    flashing = true;
                }
            }
            else if (flashing && parts.Length > 0)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                }
                flashing = false;
            }
        }
    }

    void State_Default()
    {
        // Walk is replayed every frame. groundVel of ±1 feeds Process360Movement, and angle copies
        // groundAngle so the body tilts with the slope.
        animator.Play("Walk");

        if (direction == FPDirection.FACING_RIGHT)
        {
            groundVel = 1;
        }
        else
        {
            groundVel = -1;
        }
        Process360Movement();
        angle = groundAngle;

        // The patrol bounds only set the heading; the body has already moved this frame, so it can
        // pass an edge slightly before turning.
        if (position.x > (startX + walkRange.right))
        {
            direction = FPDirection.FACING_LEFT;
        }
        else if (position.x < (startX + walkRange.left))
        {
            direction = FPDirection.FACING_RIGHT;
        }

        if (colliderWall != null)
        {
            // Wall contact toggles the heading by XOR with FACING_RIGHT after the range checks, so
            // it overrides whatever they chose.
            direction ^= FPDirection.FACING_RIGHT;
        }

        // Off the ground, fall speed grows by 0.375 per unit and is applied here; on the ground it
        // is cleared.
        if (onGround)
        {
            velocity.y = 0;
        }
        else
        {
            position.y += velocity.y * FPStage.deltaTime;
            velocity.y -= 0.375f * FPStage.deltaTime;
        }

        shootTimer += FPStage.deltaTime;

        // Both checks share one timer. While the shell is spent, the reload at 60 resets the timer
        // before 150 is reached, so a volley only starts once reloaded. Timeline: Shooting 45,
        // Default 60, Reload 40, Default 150, giving one volley every 295 units.
        if (shootTimer > 60 && hasShot)
        {
            shootTimer = 0;
            animator.Play("Default");
            state = State_Reload;
        }
        if (shootTimer > 150)
        {
            shootTimer = 0;
            animator.Play("Default");
            state = State_Shooting;
            // ALWAYS_ACTIVE holds for the whole shooting state; State_Shooting restores XY_RANGE
            // when it ends.
            activationMode = FPActivationMode.ALWAYS_ACTIVE;

            Warning warning;

            // The warning is a 64 by 64 box with only its left and right sides, snapped to the
            // DartHog.
            warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
            warning.parentObject = this;
            warning.warningBoxSize.x = 64;
            warning.warningBoxSize.y = 64;
            warning.top = false;
            warning.left = true;
            warning.right = true;
            warning.bottom = false;
            warning.duration = 60;
            warning.snapToParent = true;
            warning.parentOffset.x = 0;
            warning.parentOffset.y = 0;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Shooting()
    {
        shootTimer += FPStage.deltaTime;

        if (!hasShot)
        {
            // hasShot makes the volley fire once, at 22.5, and the state returns to walking at 45.
            if (shootTimer > 22.5f)
            {
                ShootProjectiles(true);
                animator.Play("Shoot");
                FPAudio.PlaySfx(sfxShoot);
                hasShot = true;
            }
        }
        if (shootTimer > 45)
        {
            shootTimer = 0;
            animator.Play("Default");
            state = State_Default;
            activationMode = FPActivationMode.XY_RANGE;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Reload()
    {
        shootTimer += FPStage.deltaTime;

        // At 20 the shell becomes loaded again and a detached GuardFlash appears. Mathf.Max raises
        // invincibility to at least 20 without shortening a longer one.
        if (hasShot && shootTimer > 20)
        {
            animator.Play("Shoot");
            FPAudio.PlaySfx(sfxReload);
            hasShot = false;

            GuardFlash flash;

            flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
            flash.parentObject = null;

            invincibility = Mathf.Max(invincibility, 20);
        }
        if (shootTimer > 40)
        {
            shootTimer = 0;
            animator.Play("Default");
            state = State_Default;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Frozen()
    {
        // The ice blocks are built once per freeze at yOffset 6, and the front block draws at
        // sorting order 3.
        if (!frozen && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;
            iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;
            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Death()
    {
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        // A repeat kill mid-fall replays the KO sound and clears frozen, and FROZEN can refreeze
        // the body in the air.
        switch (DamageCheck())
        {
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
        }

        if (FPCollision.CheckTerrainCircle(this, 24))
        {
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                // This is an in-place Fisher–Yates shuffle, so the debris order differs per death
                // and persists on the array.
                Sprite tempSprite = debrisSprites[i];
                int randomIndex = Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randomIndex];
                debrisSprites[randomIndex] = tempSprite;
            }

            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

            // A loaded DartHog fires its fan on impact with angle 0, so the fan opens upward
            // whatever slope it died on.
            if (!hasShot)
            {
                ShootProjectiles(false);
            }

            ItemCore gearObject;

            gearObject = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
            // The ItemCore is thrown up at 5, with a fifth of the body's horizontal velocity.
            gearObject.state = gearObject.State_Released;
            gearObject.velocity.x = velocity.x * 0.2f;
            gearObject.velocity.y = 5;

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    void Action_Debris(int sprite)
    {
		Debris debris;

		debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // The sprites are spread evenly across the throw: with 4 they centre at -6, -2, 2 and 6,
        // plus up to ±8 of noise. Rise is cut by 0.75 of the sideways speed.
        debris.velocity.x = Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16f / debrisSprites.Length));
        debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }

    void ShootProjectiles(bool useAngle)
    {
        // Seven shots at 30-degree steps cover 0 to 180 degrees from the base angle, a half-fan
        // opening upward when that angle is 0. Each shot spawns 20 units out along its direction.
        // Speeds are 8 horizontally and 10 vertically per unit vector, so the fan is taller than
        // it is wide. Example: i = 3 gives 90 degrees, spawns 20 units above, with velocity (0,
        // 10).
        for (int i = 0; i < 7; i++)
        {
            // The local angle shadows the field; this.angle is read only when useAngle is true.
            float x, y, angle;

            if (useAngle) angle = this.angle;
            else angle = 0;

            x = Mathf.Cos(Mathf.Deg2Rad * ((i * 30) + angle));
            y = Mathf.Sin(Mathf.Deg2Rad * ((i * 30) + angle));

            ProjectileBasic projectile;

            projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + x * 20, position.y + y * 20);
            projectile.animatorController = projectileAnimator;
            projectile.animator = projectile.GetComponent<Animator>();
            projectile.animator.runtimeAnimatorController = projectile.animatorController;
            // Every projectile faces right; its heading comes from angle and velocity alone.
            projectile.direction = FPDirection.FACING_RIGHT;
            projectile.angle = (i * 30) + angle;
            projectile.velocity.x = x * 8;
            projectile.velocity.y = y * 10;
            projectile.explodeType = FPExplodeType.EARTHBURST;
            projectile.sfxExplode = sfxProjectileHit;
            projectile.parentObject = this;
            projectile.faction = faction;
        }
    }
}
