/*
 * An enemy that hides in the ground below its placed position and waits out a cooldown. When a
 * player is within 200 units, it emerges along a straight path, fires one projectile toward that
 * side, and sinks back. The cycle runs State_Default, State_Shooting and State_Hide, linked by
 * shootTimer, movementTimer and dustTimer; movementTimer is the 0-to-1 interpolation for both
 * rising and sinking. Damage is checked while rising, shooting and sinking, but not while hidden,
 * when the weak point is disabled. On death it bursts into debris, releases an item core and an
 * explosion, and removes itself.
 */
using UnityEngine;

public class TombstoneTurretus : FPBaseEnemy
{
    public static new int classID;

    [Header("TombstoneTurretus Settings")]
    public Vector2 groundOffset;
    public float dustOffset = -32.0f;
    /// <summary>
    /// Speed along the rise and sink path in position units per time unit; dividing it by the path
    /// length gives movementTimer's rate.
    /// </summary>
    public float riseSpeed = 2;
    public RuntimeAnimatorController projectileAnimator;
    /// <summary>
    /// Value shootTimer must reach in State_Default before the turretus looks for a player.
    /// </summary>
    public float riseDelay = 20;
    public float shotVelocityX = 7;
    public float shotVelocityY = 6;

    [Header("Sfx Settings")]
    public AudioClip sfxEmerge;
    public AudioClip sfxShoot;
    public AudioClip sfxProjectileHit;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    Renderer render;
    Vector2 start;

    float flashTime;
    bool flashing;

    float movementTimer;

    float dustTimer;
    /// <summary>
    /// Starts at 40, above the default riseDelay of 20, so a newly placed turretus can emerge as
    /// soon as a player is near. Leaving State_Shooting sets it to -30, so the next emergence waits
    /// riseDelay + 30 units, 50 with the defaults.
    /// </summary>
    float shootTimer = 40;
    /// <summary>
    /// Limits the turretus to one shot per emergence; cleared when a new emergence starts.
    /// </summary>
    bool hasShot;

    [HideInInspector]
    public Animator animator;

    /// <summary>
    /// Outlines the weak point hitbox, when visible, as four lines relative to the transform.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 p1 = new Vector3(0, 0, 0), p2 = new Vector3(0, 0, 0);
        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.bottom;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.left;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbWeakpoint.right;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    /// <summary>
    /// Records the placed position as start, which is the top of the rise path and the base for the
    /// hidden position.
    /// </summary>
    void Start()
    {
        state = State_Default;
        start.x = transform.position.x;
        start.y = transform.position.y;
        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();
        base.Start();

        // Each instance registers again and overwrites the shared classID; objectID is set to the
        // same value.
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
        objectID = classID;
    }

    void Update()
    {
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        // States run every frame without waiting for the stage to report registered objects.
        if (state != null) { state(); }
        if (direction == FPDirection.FACING_LEFT) { scale.x = -1; }
        else { scale.x = 1; }
    }

    /// <summary>
    /// Damage is handled as for the trooper, except that KILLED plays no animation; State_Death
    /// then finishes the object on its next update.
    /// </summary>
    void InteractWithObjects()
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

    /// <summary>
    /// Material swaps only when flashTime starts or runs out, tracked by the flashing flag.
    /// </summary>
    void ShaderUpdate()
    {
        if (this != null)
        {
            if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
            {
                flashTime -= FPStage.deltaTime;

                if (flashing == false)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else if (flashing == true && GetComponentInParent<Renderer>() != null)
            {
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    /// <summary>
    /// Hidden state: pins the position to start plus the y of groundOffset each frame and disables
    /// the weak point. The cooldown advances only while it is below riseDelay. Once reached, the
    /// turretus waits without counting until a player is within 200 units, then faces them, plays
    /// the emerge sound and switches to State_Shooting.
    /// </summary>
    void State_Default()
    {
        hbWeakpoint.enabled = false;
        position = start + new Vector2(0, groundOffset.y);
        animator.Play("Hide");

        if (shootTimer >= riseDelay)
        {
            FPPlayer targetPlayer = FPStage.FindNearestPlayer(this, 200);

            if (targetPlayer != null)
            {
                if (targetPlayer.position.x < position.x) { direction = FPDirection.FACING_LEFT; }
                else { direction = FPDirection.FACING_RIGHT; }

                shootTimer = 0;
                hasShot = false;
                animator.Play("Show");
                state = State_Shooting;

                FPAudio.PlaySfx(sfxEmerge);
            }
        }
        else
        {
            shootTimer += FPStage.deltaTime;
        }
    }

    void State_Shooting()
    {
        hbWeakpoint.enabled = true;

        // Rising phase: movementTimer goes from 0 to 1, interpolating from the offset position (x
        // mirrored when facing left) up to start. Example: with groundOffset (0, -64) and
        // riseSpeed 2, the rate is 2 / 64 = 0.03125 per time unit, so the rise takes 32 units.
        if (movementTimer < 1.0 )
        {
            Vector2 start_p1 = start + groundOffset;
            if (direction == FPDirection.FACING_LEFT) { start_p1.x = start.x - groundOffset.x; }
            Vector2 start_p2 = start;

            float distance = Vector2.Distance(start_p1, start_p2);
            float riseFactor = riseSpeed / distance;

            // Clamped to 0..1 so the interpolation never passes its end points.
            movementTimer = Mathf.Min(Mathf.Max(movementTimer + riseFactor * FPStage.deltaTime, 0), 1.0f);

            position.x = start_p1.x * (1.0f - movementTimer) + start_p2.x * movementTimer;
            position.y = start_p1.y * (1.0f - movementTimer) + start_p2.y * movementTimer;

            dustTimer += FPStage.deltaTime;
            // Every 4 time units a smoke blast appears within 48 units on either side of start.x,
            // at start.y plus dustOffset.
            if (dustTimer >= 4)
            {
                dustTimer = 0;
                FPStage.CreateStageObject(SmokeBlast.classID, start.x + UnityEngine.Random.Range(-48f, 48f), start.y + dustOffset);
            }
        }
        else
        {
            // Once the turretus has fully risen, shootTimer counts up from the 0 set on emergence:
            // the shot fires after 20 units and the retreat begins after 60.
            shootTimer += FPStage.deltaTime;

            if (hasShot == false && shootTimer > 20)
            {
                // The projectile spawns 20 above the turretus and 8 behind its facing side. It
                // travels at shotVelocityX toward the facing side and shotVelocityY vertically,
                // with faction and parentObject copied from this object.
                ProjectileBasic object_projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
                    position.x, position.y + 20);
                object_projectile.animatorController = projectileAnimator;
                // The controller is put on the projectile's own Animator so it plays
                // projectileAnimator's clips.
                object_projectile.animator = object_projectile.GetComponent<Animator>();
                object_projectile.animator.runtimeAnimatorController = object_projectile.animatorController;
                object_projectile.direction = direction;
                object_projectile.angle = 0;
                object_projectile.velocity.y = shotVelocityY;

                object_projectile.explodeType = FPExplodeType.EXPLOSION;
                object_projectile.sfxExplode = sfxProjectileHit;
                object_projectile.parentObject = this;
                object_projectile.faction = faction;

                if (direction == FPDirection.FACING_LEFT)
                {
                    object_projectile.position.x += 8;
                    object_projectile.velocity.x = -shotVelocityX;
                }
                else
                {
                    object_projectile.position.x -= 8;
                    object_projectile.velocity.x = shotVelocityX;
                }

                FPAudio.PlaySfx(sfxShoot);
                hasShot = true;
            }

            if (shootTimer > 60)
            {
                // The -30 adds 30 units to the next cooldown; movementTimer restarts at 0 for the
                // sink path.
                shootTimer = -30;
                movementTimer = 0;
                state = State_Hide;
            }
        }

        // Damage is checked after movement and shooting, so a shot created this frame still goes
        // out even if a killing hit lands on the same frame.
        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// Sinking state: follows the reverse of the rise path, from start to the offset position, at
    /// the same rate and with the same dust. At the end it resets movementTimer and returns to
    /// State_Default, which pins x back to start.x.
    /// </summary>
    void State_Hide()
    {
        Vector2 start_p1 = start;
        Vector2 start_p2 = start + groundOffset;
        if (direction == FPDirection.FACING_LEFT) { start_p2.x = start.x - groundOffset.x; }

        float distance = Vector2.Distance(start_p1, start_p2);
        float riseFactor = riseSpeed / distance;

        movementTimer = Mathf.Min(Mathf.Max(movementTimer + riseFactor * FPStage.deltaTime, 0), 1.0f);

        position.x = start_p1.x * (1.0f - movementTimer) + start_p2.x * movementTimer;
        position.y = start_p1.y * (1.0f - movementTimer) + start_p2.y * movementTimer;

        dustTimer += FPStage.deltaTime;
        if (dustTimer >= 4)
        {
            dustTimer = 0;
            FPStage.CreateStageObject(SmokeBlast.classID, start.x + UnityEngine.Random.Range(-48f, 48f), start.y + dustOffset);
        }

        if (movementTimer >= 1.0f)
        {
            movementTimer = 0;
            state = State_Default;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// Creates the ice block pair once, when freezeTimer is positive and frozen is still false,
    /// then keeps checking damage and flashing.
    /// </summary>
    void State_Frozen()
    {
        if (frozen == false)
        {
            if (freezeTimer > 0)
            {
                // Create ice block if we haven't yet
                iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
                iceBlockBack.parentObject = this;                iceBlockBack.yOffset = 6;
                iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;
                iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
                iceBlock.parentObject = this;
                iceBlock.yOffset = 6;
                frozen = true;
            }
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// Runs in a single update: spawns one Debris per shuffled sprite, releases an ItemCore with a
    /// fifth of this object's x velocity and 5 upward, adds an explosion, and destroys this object.
    /// </summary>
    void State_Death()
    {
        // Fisher-Yates shuffle: the int Random.Range excludes its upper bound, so slot i swaps
        // with itself or a later slot.
        for (int i = 0; i < debrisSprites.Length; ++i)
        {
            Sprite tempSprite = debrisSprites[i];
            int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
            debrisSprites[i] = debrisSprites[randomIndex];
            debrisSprites[randomIndex] = tempSprite;
        }
        for (int curSprite = 0; curSprite < debrisSprites.Length; ++curSprite)
        {
            Action_Debris(curSprite);
        }

        ItemCore object_item_core = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
        object_item_core.state = object_item_core.State_Released;
        object_item_core.velocity.x = velocity.x * 0.2f;
        object_item_core.velocity.y = 5;

        FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
        FPStage.DestroyStageObject(this);
        FPAudio.PlaySfx(sfxExplode);

        ShaderUpdate();
    }

    /// <summary>
    /// Debris spreads as for the trooper: the base x speed is (sprite + 0.5) * 16 / Length - 8,
    /// giving -6, -2, 2 and 6 for four sprites, plus a random -8 to 8. Upward speed drops by 0.75
    /// of the x speed's size. No screen shake is added here.
    /// </summary>
    void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5F) * (16.0f / debrisSprites.Length);
        debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75F;
        debris.gravityStrength = -0.7F;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
}
