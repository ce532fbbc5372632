/*
 * A ground enemy that idles until a player comes near or it is hit. It then runs toward the
 * nearest player, slashes with alternating attack animations when a player enters its detection
 * box, and hops back when blocked by a wall. Update ticks invincibility, runs the current state
 * delegate and tracks crossings of an optional water surface. Each living state calls
 * InteractWithObjects and then ShaderUpdate, so damage, freezing and the hit flash are handled in
 * every state. On death it falls and bursts into debris, a shade and an explosion on touching
 * terrain, then hides until RespawnCheck may restore its starting values.
 */
using UnityEngine;

public class SwordTrooper : FPBase360Enemy
{
    /// <summary>
    /// Set in Start from FPStage.RegisterObjectType and copied into objectID; hides the base
    /// class's static of the same name.
    /// </summary>
    public static new int classID;

    [Header("SwordTrooper Settings")]
    public bool lineOfSight;
    public Vector2 detectRange;
    public FPWaterSurface targetWaterSurface;
    public FPHitBox hbAttack;
    public float walkSpeed;
    public float runSpeed;
    /// <summary>
    /// Number of the next attack animation; it cycles 1, 2, 1, and so on, so consecutive slashes
    /// alternate between Attack1 and Attack2.
    /// </summary>
    private int nextAttack = 1;
    /// <summary>
    /// Time that must pass in State_Walk, counted by genericTimer, before a player inside
    /// detectRange triggers an attack.
    /// </summary>
    public float attackDelay;
    public Vector2 jumpVelocity;
    public float jumpHeightVariation;
    /// <summary>
    /// When true, the RespawnCheck called from State_Hide returns a destroyed trooper to its
    /// starting values after the camera has moved away and back.
    /// </summary>
    public bool respawnEnabled;

    [Header("Sfx Settings")]
    public AudioClip sfxSwordSlash;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Shared timer: counts toward attackDelay in State_Walk, toward the 3-unit minimum in
    /// State_Attack, and during State_Jump; cleared when an attack starts, when an attack ends and
    /// on landing.
    /// </summary>
    float genericTimer;
    /// <summary>
    /// Spawn position, which together with startDirection, startAngle and startHealth is captured
    /// in Start and restored by RespawnCheck.
    /// </summary>
    Vector2 start;

    FPDirection startDirection;

    float flashTime;
    bool flashing;
    /// <summary>
    /// Set while the trooper is far offscreen in State_Hide; the next check that finds it back in
    /// range performs the reset.
    /// </summary>
    bool readyToReset;

    /// <summary>
    /// Records which side of targetWaterSurface the trooper was on last frame, so a splash fires
    /// once per crossing; while true, falling gravity is halved.
    /// </summary>
    bool inWater;
    bool targetPlayer;

    [HideInInspector]
    public Animator animator;
    Renderer render;

    float startAngle;
    float startHealth;

    /// <summary>
    /// Outlines each visible hitbox as four lines offset from the transform, with a color per box.
    /// It then draws a white wire box whose half-size is detectRange, the same region State_Walk
    /// tests before attacking.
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

        if (hbAttack.visible)
        {
            Gizmos.color = new Color(1, 0.5f, 0, 1.0f);
            p1.x = transform.position.x + hbAttack.left;
            p2.x = transform.position.x + hbAttack.right;
            p1.y = transform.position.y + hbAttack.top;
            p2.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbAttack.left;
            p2.x = transform.position.x + hbAttack.right;
            p1.y = transform.position.y + hbAttack.bottom;
            p2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbAttack.left;
            p2.x = transform.position.x + hbAttack.left;
            p1.y = transform.position.y + hbAttack.top;
            p2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbAttack.right;
            p2.x = transform.position.x + hbAttack.right;
            p1.y = transform.position.y + hbAttack.top;
            p2.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(p1, p2);
        }

        if (hbBlock.visible)
        {
            Gizmos.color = new Color(0, 0.75f, 0, 1.0f);
            p1.x = transform.position.x + hbBlock.left;
            p2.x = transform.position.x + hbBlock.right;
            p1.y = transform.position.y + hbBlock.top;
            p2.y = transform.position.y + hbBlock.top;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbBlock.left;
            p2.x = transform.position.x + hbBlock.right;
            p1.y = transform.position.y + hbBlock.bottom;
            p2.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbBlock.left;
            p2.x = transform.position.x + hbBlock.left;
            p1.y = transform.position.y + hbBlock.top;
            p2.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbBlock.right;
            p2.x = transform.position.x + hbBlock.right;
            p1.y = transform.position.y + hbBlock.top;
            p2.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(p1, p2);
        }

        // p2 now becomes the box size: detectRange is a half-extent, so it is doubled. For
        // detectRange (160, 64) the box is 320 by 128, centered on the trooper.
        Gizmos.color = new Color(1, 1, 1, 1.0f);
        p1.z = 0;
        p2.z = 1;
        p2.y = detectRange.y * 2;
        p2.x = detectRange.x * 2;
        p1.y = transform.position.y;
        p1.x = transform.position.x;
        Gizmos.DrawWireCube(p1, p2);
    }

    /// <summary>
    /// Captures the spawn values before base.Start runs, so RespawnCheck restores what was placed
    /// in the scene.
    /// </summary>
    void Start()
    {
        startHealth = health;
        start.x = transform.position.x;
        start.y = transform.position.y;

        startDirection = direction;
        startAngle = angle;

        state = State_Default;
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
        // Invincibility runs down in stage time units whatever the state; State_Default reads it
        // to wake the trooper when hit.
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        // States wait until the stage reports its objects registered, while the facing flip below
        // runs every frame.
        if (FPStage.objectsRegistered && state != null) { state(); }
        if (direction == FPDirection.FACING_LEFT) { scale.x = -1; }
        else { scale.x = 1; }

        // The surface's transform y is the water line. Rising above it splashes with offset -24;
        // sinking below it splashes with offset 24 and zeroes vertical speed.
        if (targetWaterSurface != null)
        {
            if (inWater)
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
                    velocity.y = 0;
                }
            }
        }
    }

    /// <summary>
    /// Applies the result of DamageCheck; any other result leaves the state unchanged. KILLED keeps
    /// the object updating while offscreen so the falling body can reach terrain, and sets 20 units
    /// of invincibility. FROZEN pins health at 1 and halts the animator.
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
                animator.Play("Destroyed");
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
    /// Swaps to the flash material when flashTime starts and back to the default when it runs out.
    /// The flashing flag makes the material change only on those transitions. Example: flashTime 2
    /// with deltaTime 1 flashes for two calls.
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
    /// Turns to face the nearest player found within 10000 units, unless frozen; direction stays
    /// unchanged when no player is found.
    /// </summary>
    void Pursue()
    {
        if (frozen == false)
        {
            FPPlayer targetPlayer = FPStage.FindNearestPlayer(this, 10000);

            if (targetPlayer != null)
            {
                if (targetPlayer.position.x < position.x) { direction = FPDirection.FACING_LEFT; }
                else { direction = FPDirection.FACING_RIGHT; }
            }
        }
    }

    /// <summary>
    /// Idle state: wakes into State_Walk when hit, meaning invincibility is above zero, or when any
    /// player is within 800 units horizontally and between 100 below and 200 above. These bounds
    /// are fixed and do not use detectRange.
    /// </summary>
    void State_Default()
    {
        InteractWithObjects();
        ShaderUpdate();

        if (invincibility > 0) { state = State_Walk; }
        else
        {
            FPBaseObject target = null;
            while (FPStage.ForEach(FPPlayer.classID, ref target))
            {
                if (target.position.x < position.x + 800 && target.position.x > position.x - 800
                    &&
                    target.position.y < position.y + 200 && target.position.y > position.y - 100)
                {
                    state = State_Walk;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Chase state: moves along the ground, accelerates toward the nearest player, then checks for
    /// attacks, walls and falling in that order. Starting an attack returns early, so the wall
    /// check and gravity are skipped on that frame.
    /// </summary>
    void State_Walk()
    {
        InteractWithObjects();
        ShaderUpdate();

        Process360Movement();
        angle = groundAngle;
        Pursue();

        // Accelerates by 0.35 per time unit in the facing direction, up to runSpeed. Turning
        // around first decelerates through zero, so the trooper slides before reversing. Example:
        // with runSpeed 6, going from groundVel 6 to -6 facing left takes about 34 units.
        if (direction == FPDirection.FACING_LEFT) { groundVel = Mathf.Max(groundVel - 0.35f * FPStage.deltaTime, -runSpeed); }
        else { groundVel = Mathf.Min(groundVel + 0.35f * FPStage.deltaTime, runSpeed); }

        // Below speed 3 the walk animation is used, so groundVel -2 plays it at speed 1; at 3 or
        // above the run animation plays at normal speed.
        if (Mathf.Abs(groundVel) < 3)
        {
            animator.Play("Walking");
            // The walk cycle scales with speed; the magnitude is used, so moving left plays it
            // forward too.
            animator.speed = Mathf.Abs(groundVel) * 0.5f;
        }
        else
        {
            animator.Play("Running");
            animator.speed = 1;
        }

        genericTimer += FPStage.deltaTime;
        // genericTimer keeps counting while no player is in range, so once attackDelay has passed,
        // an attack starts on the first frame a player enters the box.
        if (genericTimer >= attackDelay)
        {
            FPBaseObject target = null;
            while (FPStage.ForEach(FPPlayer.classID, ref target))
            {
                if (target.position.x < position.x + detectRange.x && target.position.x > position.x - detectRange.x
                    &&
                    target.position.y < position.y + detectRange.y && target.position.y > position.y - detectRange.y)
                {
                    // Faces the player again before the swing; State_Attack uses this direction
                    // for the knockback.
                    Pursue();
                    genericTimer = 0;
                    state = State_Attack;

                    animator.Play("Attack" + nextAttack);
                    animator.speed = 1;

                    nextAttack++;
                    if (nextAttack > 2) { nextAttack = 1; }

                    return;
                }
            }
        }

        // Hitting a wall reverses the previous ground speed and launches a jump of 9 upward, with
        // jumpVelocity.x in the facing direction. onGround is cleared so State_Jump applies
        // gravity from the next frame.
        if (colliderWall != null)
        {
            groundVel = -prevGroundVel;

            state = State_Jump;
            animator.Play("Jumping");
            animator.speed = 1;
            velocity.y = 9;
            if (direction == FPDirection.FACING_LEFT)
            {
                velocity.x = -jumpVelocity.x;
            }
            else
            {
                velocity.x = jumpVelocity.x;
            }
            onGround = false;
        }
        else
        {
            // When airborne without a wall, the trooper falls under 0.5 gravity per time unit, or
            // 0.25 in water; on the ground, vertical speed is held at zero.
            if (onGround)
            {
                velocity.y = 0;
            }
            else
            {
                position.y += velocity.y * FPStage.deltaTime;
                if (inWater)
                {
                    velocity.y -= 0.25f * FPStage.deltaTime;
                }
                else
                {
                    velocity.y -= 0.5f * FPStage.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Slash state: brakes, damages touching players, and returns to State_Walk only after more
    /// than 3 time units have passed and the current animation has reached its end.
    /// </summary>
    void State_Attack()
    {
        InteractWithObjects();
        ShaderUpdate();

        Process360Movement();
        angle = groundAngle;
        // Brakes by 0.5 per time unit toward zero, clamped so the speed does not pass zero.
        if (direction == FPDirection.FACING_RIGHT) { groundVel = Mathf.Max(groundVel - 0.5f * FPStage.deltaTime, 0); }
        else { groundVel = Mathf.Min(groundVel + 0.5f * FPStage.deltaTime, 0); }

        genericTimer += FPStage.deltaTime;
        if (genericTimer > 3)
        {
            // A normalizedTime of 1 or more means the attack clip has played through at least once
            // on layer 0.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                genericTimer = 0;
                state = State_Walk;
            }
        }

        FPBaseObject target = null;
        // Every player whose touch box overlaps hbAttack while not invincible takes 0.5 metal
        // damage, with knockback 4 in the facing direction and 3 upward. The check runs on every
        // frame of this state.
        while (FPStage.ForEach(FPPlayer.classID, ref target))
        {
            FPPlayer c_player = (FPPlayer)target;
            if (FPCollision.CheckOOBB(this, hbAttack, target, c_player.hbTouch) && c_player.invincibilityTime <= 0)
            {
                c_player.healthDamage += 0.5f;
                c_player.damageType = FPResources.ELEMENT_METAL;
                if (direction == FPDirection.FACING_RIGHT)
                {
                    c_player.hurtKnockbackX = 4;
                }
                else
                {
                    c_player.hurtKnockbackX = -4;
                }
                c_player.hurtKnockbackY = 3;
                c_player.Action_HitSpark(this);
            }
        }

        if (onGround)
        {
            velocity.y = 0;
        }
        else
        {
            position.y += velocity.y * FPStage.deltaTime;
            if (inWater)
            {
                velocity.y -= 0.25f * FPStage.deltaTime;
            }
            else
            {
                velocity.y -= 0.5f * FPStage.deltaTime;
            }
        }
    }

    /// <summary>
    /// Wall-hop state: the weak point is enabled, and horizontal motion comes only from velocity
    /// because groundVel is zeroed each frame. Gravity is 3/8 per time unit, or 3/16 in water.
    /// </summary>
    void State_Jump()
    {
        hbWeakpoint.enabled = true;

        InteractWithObjects();
        ShaderUpdate();

        genericTimer += FPStage.deltaTime;

        Process360Movement();
        groundVel = 0;

        if (onGround == true)
        {
            genericTimer = 0;

            velocity.y = 0;
            // Restarts the landing clip from its beginning, then hands back to State_Walk with the
            // angle matched to the ground.
            animator.Play("Landing", -1, 0);
            state = State_Walk;
            angle = groundAngle;
        }
        else
        {
            position.y += velocity.y * FPStage.deltaTime;
            if (inWater)
            {
                velocity.y -= 3.0f / 16.0f * FPStage.deltaTime;
            }
            else
            {
                velocity.y -= 3.0f / 8.0f * FPStage.deltaTime;
            }
        }
    }

    /// <summary>
    /// Builds the front and back ice blocks on the first frame that freezeTimer is positive while
    /// frozen is still false; setting frozen then blocks a second build. DamageCheck keeps running,
    /// so the frozen trooper can still be hit.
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
                // The back block sorts at order -2; both blocks use a y offset of 6 from this
                // object.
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
    /// Knocked-out fall: moves with its own velocity under 0.3 gravity per time unit until it
    /// touches terrain. Further KILLED results replay the KO sound and flash, and FROZEN still
    /// freezes the body.
    /// </summary>
    void State_Death()
    {
        animator.Play("KO");
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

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

        // On contact with terrain inside a 24-unit circle, the debris sprites are shuffled in a
        // Fisher-Yates pass. Random.Range with int bounds excludes the upper bound, so each slot
        // swaps with itself or a later one. One Debris is spawned per sprite, then a shade marked
        // as an eyeball and an explosion appear, and the trooper hides.
        if (FPCollision.CheckTerrainCircle(this, 24))
        {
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

            Shade object_shade = (Shade)FPStage.CreateStageObject(Shade.classID, position.x, position.y);
            object_shade.isEyeball = true;
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            state = State_Hide;
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    void State_Hide()
    {
        animator.Play("Hide");
        RespawnCheck();
    }

    /// <summary>
    /// Spreads debris evenly by index: the base x speed is (sprite + 0.5) * 16 / Length - 8, giving
    /// -6, -2, 2 and 6 for four sprites, plus a random -8 to 8. Upward speed is 8 to 20 minus three
    /// quarters of the x speed's size, so wider pieces fly lower. Also raises the camera target's
    /// screen shake to at least 10.
    /// </summary>
    void Action_Debris(int sprite)
    {
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);

        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5F) * (16.0f / debrisSprites.Length);
        debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75F;
        debris.gravityStrength = -0.7F;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }

    /// <summary>
    /// A reset happens only after the trooper has been outside the camera rectangle, widened by
    /// activationRange minus 40 on each side, and is then found back inside it. While
    /// respawnEnabled is false, the trooper stays in State_Hide.
    /// </summary>
    void RespawnCheck()
    {
        if (respawnEnabled == true)
        {
            float x_min = FPCamera.stageCamera.left;
            float x_max = FPCamera.stageCamera.right;
            float y_max = FPCamera.stageCamera.top;
            float y_min = FPCamera.stageCamera.bottom;

            // check if this object is offscreen
            if (position.x < x_min - activationRange.x + 40 || position.x > x_max + activationRange.x - 40
                || position.y > y_max + activationRange.y - 40 || position.y < y_min - activationRange.y + 40)
            {
                readyToReset = true;
            }
            else if (readyToReset == true)
            {
                readyToReset = false;

                // reset object
                position.x = start.x;
                position.y = start.y;
                velocity.x = 0;
                velocity.y = 0;
                groundVel = 0;
                direction = startDirection;
                angle = startAngle;
                health = startHealth;
                // Restarts in State_Walk, skipping the idle wake-up check.
                state = State_Walk;
            }
        }
    }
}
