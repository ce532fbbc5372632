/*
 * A flying enemy that sweeps sideways on a sine wave while drifting up and down between two
 * heights, and on a timer stops drifting to fire a burst of downward projectiles. Start fixes the
 * patrol centre. State_Default moves the drift height actualY and counts down to a burst.
 * State_Shooting fires shotsPerCycle shots, shotFrequency apart, and returns once the last shot's
 * animation finishes. Levitate runs in both states and rebuilds the position each frame. On death
 * the body falls until it hits terrain, then bursts into debris, a Shade and an explosion.
 */
using UnityEngine;

public class Hellpo : FPBaseEnemy
{
    /// <summary>
    /// The ID this object is assigned to.
    /// </summary>
    public static int classID;

    /// <summary>
    /// patrolWidth is the amplitude of the sideways sine, and patrolHeight is how far actualY may
    /// drift above or below the spawn height. patrolSpeedX is degrees of sine phase per unit of
    /// deltaTime, patrolSpeedY is the drift speed, and the two offsets are starting phases in
    /// degrees that Levitate advances.
    /// </summary>
    [Header("Hellpo Settings")]
    /// <value>
    /// Sprites used for the enemy.
    /// </value>
    public Renderer[] parts;
    /// <value>
    /// The area the enemy can fly within.
    /// </value>
    public float patrolWidth;
    /// <value>
    /// The area the enemy can fly within.
    /// </value>
    public float patrolHeight;
    /// <value>
    /// The horizontal speed of the enemy.
    /// </value>
    public float patrolSpeedX;
    /// <value>
    /// The vertical speed of the enemy.
    /// </value>
    public float patrolSpeedY;
    /// <value>
    /// Sets the horizontal offset for this object during the enemy's patrol pattern.
    /// </value>
    public float patrolOffsetX;
    /// <value>
    /// Sets the vertical offset for this object during the enemy's patrol pattern.
    /// </value>
    public float patrolOffsetY;
    /// <value>
    /// The animator used for the projectile.
    /// </value>
    public RuntimeAnimatorController projectileAnimator;
    /// <value>
    /// The initial horizontal velocity, in pixels per frame, of the projectile.
    /// </value>
    public float shotVelocityX;

    [Header("Sfx Settings")]
    /// <value>
    /// The sfx that plays when the enemy shoots.
    /// </value>
    public AudioClip sfxShoot;
    /// <value>
    /// The sfx that plays when the projectile hits an object.
    /// </value>
    public AudioClip sfxProjectileHit;
    /// <value>
    /// The sfx that plays once the enemy is defeated.
    /// </value>
    public AudioClip sfxKO;
    /// <value>
    /// The sfx that plays when this object is destroyed.
    /// </value>
    public AudioClip sfxExplode;

    /// <summary>
    /// Played by name for the KO, Shoot and Default animations, and stopped by setting speed to 0
    /// on a freeze.
    /// </summary>
    [HideInInspector]
    new public Animator animator;

    //Private variables
    private float shootTimer = 30;
    /// <summary>
    /// Set to 2 on a hit and counted down by ShaderUpdate while the flash shows.
    /// </summary>
    private float flashTime;
    private bool flashing;
    /// <summary>
    /// Shots still to fire in the current burst. The shootTimer above counts down to a burst in
    /// State_Default and up to the next shot in State_Shooting.
    /// </summary>
    private int shotsLeft;
    /// <summary>
    /// Vertical speed given to each projectile; negative values move it down.
    /// </summary>
    public float shotVelocityY = -10;
    public int shotsPerCycle = 3;
    /// <summary>
    /// Time between shots in a burst, in FPStage.deltaTime units.
    /// </summary>
    public float shotFrequency = 20;

    /// <summary>
    /// Shuffled in place on death; its length sets how many debris pieces spawn.
    /// </summary>
    [Header("Debris Sprites")]
    /// <value>
    /// The sprites of the death debris.
    /// </value>
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Spawn point: the centre of the sideways sweep and of the drift range.
    /// </summary>
    private Vector2 start;
    /// <summary>
    /// Drift height without the bob; Levitate adds an 8-unit sine on top of it.
    /// </summary>
    private float actualY;

    /// <summary>
    /// Besides the weakpoint outline, draws the patrol box, 2 * patrolWidth by 2 * patrolHeight,
    /// around the current position; the 8-unit bob is not included.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 v1, v2;
        v1.z = 0;
        v2.z = 0;
        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);

            //Draw the frame for each hitbox.
        
            //Weakpoint hitbox top
            v1.x = transform.position.x + hbWeakpoint.left;
            v2.x = transform.position.x + hbWeakpoint.right;
            v1.y = transform.position.y + hbWeakpoint.top;
            v2.y = transform.position.y + hbWeakpoint.top;

            Gizmos.DrawLine(v1, v2);

            //Weakpoint hitbox bottom
            v1.x = transform.position.x + hbWeakpoint.left;
            v2.x = transform.position.x + hbWeakpoint.right;
            v1.y = transform.position.y + hbWeakpoint.bottom;
            v2.y = transform.position.y + hbWeakpoint.bottom;

            Gizmos.DrawLine(v1, v2);

            //Weakpoint hitbox left
            v1.x = transform.position.x + hbWeakpoint.left;
            v2.x = transform.position.x + hbWeakpoint.left;
            v1.y = transform.position.y + hbWeakpoint.top;
            v2.y = transform.position.y + hbWeakpoint.bottom;

            Gizmos.DrawLine(v1, v2);

            //Weakpoint hitbox right
            v1.x = transform.position.x + hbWeakpoint.right;
            v2.x = transform.position.x + hbWeakpoint.right;
            v1.y = transform.position.y + hbWeakpoint.top;
            v2.y = transform.position.y + hbWeakpoint.bottom;

            Gizmos.DrawLine(v1, v2);
        }

        //Draw patrol area.
        Gizmos.color = new Color(1, 1, 1, 1);

        Vector3 pCheckCenter;
        pCheckCenter.z = 0;
        Vector3 pArea;
        pArea.z = 1;
        pArea.y = patrolHeight * 2;
        pArea.x = patrolWidth * 2;
        pCheckCenter.y = transform.position.y;
        pCheckCenter.x = transform.position.x;
        Gizmos.DrawWireCube(pCheckCenter, pArea);
    }

    void Start()
    {
        start.x = transform.position.x;
        start.y = transform.position.y;
        actualY = transform.position.y;

        // The drift starts downward.
        velocity.y = -patrolSpeedY;

        state = new FPObjectState(State_Default);
        animator = GetComponent<Animator>();

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    private void Update()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        // States do not run until FPStage reports that objects are registered.
        if (FPStage.objectsRegistered)
        {
            if (state != null)
                state();
        }

        if (direction == 0) //Left
            scale.x = -1;
        else //Right
            scale.x = 1;
    }

    /// <summary>
    /// A hit flashes, a kill plays KO and enters State_Death, and a freeze pins health at 1 and
    /// stops the animator.
    /// </summary>
    void InteractWithObjects()
    {
        int damageResult = DamageCheck();
        switch (damageResult)
        {
            case DAMAGED:
                flashTime = 2; //Used to flash the object when hit.
                break;
            case KILLED:
                flashTime = 2;
                animator.Play("KO");
                FPAudio.PlaySfx(sfxKO);
                state = new FPObjectState(State_Death);
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                invincibility = 20;
                break;
            case FROZEN:
                health = 1;
                state = new FPObjectState(State_Frozen);
                animator.speed = 0;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Swaps every renderer in parts to the flash material and back, only when the state changes.
    /// With an empty parts array, nothing is swapped and flashTime is not counted down.
    /// </summary>
    void ShaderUpdate()
    {
        if (this != null)
        {
            //Flashing when hit.
            if (flashTime > 0 && parts.Length > 0)
            {
                flashTime -= FPStage.deltaTime;
                if (!flashing)
                {
                    for (int i = 0; i < parts.Length; ++i)
                    {
                        parts[i].material = FPResources.material[FPResources.MATERIAL_FLASH];
                    }
                    flashing = true;
                }
            }
            else if (flashing && parts.Length > 0)
            {
                for (int i = 0; i < parts.Length; ++i)
                {
                    parts[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                }
                flashing = false;
            }
        }
    }

    void State_Default()
    {
        actualY += velocity.y * FPStage.deltaTime;

        shootTimer -= FPStage.deltaTime;

        Levitate();

        // The timer is clamped to 0, so State_Shooting fires its first shot on its first frame.
        if (shootTimer <= 0)
        {
            shootTimer = 0;
            shotsLeft = shotsPerCycle;
            state = new FPObjectState(State_Shooting);
        }

        // Drift reverses only while moving outward past a bound, so an overshoot cannot flip it
        // back and forth.
        if (velocity.y > 0 && actualY > start.y + patrolHeight)
        {
            velocity.y = velocity.y * -1;
        }
        else if (velocity.y < 0 && actualY < start.y - patrolHeight)
        {
            velocity.y = velocity.y * -1;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Shooting()
    {
        Levitate();

        shootTimer += FPStage.deltaTime;

        // Each shot sets the timer to -shotFrequency, so the next one fires when it climbs back to
        // 0. Example: with 3 shots and a frequency of 20, shots come at about 0, 20 and 40.
        // actualY is not advanced here, so the drift pauses but the bob goes on.
        if (shotsLeft > 0 && shootTimer >= 0)
        {
            shootTimer = -shotFrequency;
            Shoot();
            animator.Play("Shoot", -1, 0f);
            shotsLeft--;
        }

        if (shotsLeft <= 0)
        {
            // After the last shot, waits for the Shoot animation to complete a pass, then allows
            // 60 before the next burst.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                shootTimer = 60;
                animator.Play("Default");
                state = new FPObjectState(State_Default);
            }
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// The sideways phase advances by patrolSpeedX and the bob phase by 4 degrees per unit of
    /// deltaTime, each wrapped once below 360. Example: a phase of 90 puts the body patrolWidth to
    /// the right of the spawn point.
    /// </summary>
    void Levitate()
    {
        patrolOffsetX += FPStage.deltaTime * patrolSpeedX;
        if (patrolOffsetX >= 360)
            patrolOffsetX -= 360;

        position.x = start.x + Mathf.Sin(Mathf.Deg2Rad * patrolOffsetX) * patrolWidth;

        patrolOffsetY += FPStage.deltaTime * 4;
        if (patrolOffsetY >= 360)
            patrolOffsetY -= 360;

        position.y = actualY + Mathf.Sin(Mathf.Deg2Rad * patrolOffsetY) * 8;
    }

    /// <summary>
    /// Spawns a projectile 16 below the body with this enemy's animator, facing and faction, with
    /// this enemy as parent and shotVelocityY as vertical speed, bursting as water when it hits. A
    /// half-height white burst is spawned at the same point.
    /// </summary>
    void Shoot()
    {
        ProjectileBasic projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y - 16);
        projectile.animatorController = projectileAnimator;
        projectile.animator = projectile.GetComponent<Animator>();
        projectile.animator.runtimeAnimatorController = projectile.animatorController;
        projectile.direction = direction;
        projectile.angle = 0;
        projectile.velocity.y = shotVelocityY;
        projectile.explodeType = FPExplodeType.WATERBURST;
        projectile.sfxExplode = sfxProjectileHit;
        projectile.parentObject = this;
        projectile.faction = faction;

        WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y - 16);
        whiteBurst.scale.y = 0.5f;

        FPAudio.PlaySfx(sfxShoot);
    }

    /// <summary>
    /// Creates the ice blocks once, guarded by frozen; unlike Girder's, they get no vertical offset
    /// or sorting order.
    /// </summary>
    void State_Frozen()
    {
        //Create the ice block
        if (!frozen && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// Falls with gravity and spins until its circle of radius 24 touches terrain, still reacting
    /// to kills and freezes on the way.
    /// </summary>
    void State_Death()
    {
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        int damageResult = DamageCheck();
        switch (damageResult)
        {
            case KILLED:
                flashTime = 2; //Used to flash the object when hit.
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            case FROZEN:
                health = 1;
                state = new FPObjectState(State_Frozen);
                animator.speed = 0;
                break;
            default:
                break;
        }

        if (FPCollision.CheckTerrainCircle(this, 24))
        {
            for (int i = 0; i < debrisSprites.Length; ++i)
            {
                Sprite tempSprite = debrisSprites[i];
                int nextIndex = Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[nextIndex];
                debrisSprites[nextIndex] = tempSprite;
            }

            for (int i = 0; i < debrisSprites.Length; ++i)
            {
                Action_Debris(i);
            }

            // Leaves a Shade at the landing point; no core item is dropped here.
            FPStage.CreateStageObject(Shade.classID, position.x, position.y);
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    // Debris that appear after the object is destroyed
    void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Screen shake is raised to at least 10 for each debris piece, and never lowered.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
        // With 4 sprites the base x speeds are -6, -2, 2 and 6, each plus a random -8 to 8.
        debris.velocity.x = Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f / debrisSprites.Length); //This evenly spaces out all the debris produced.
        debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
}
