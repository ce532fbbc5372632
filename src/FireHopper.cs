/*
 * A ground enemy that hops toward the nearest player on a timer while juggling child torch sprites
 * around itself; each torch carries a small hitbox that deals fire damage to any player it
 * overlaps. Update runs the current state, applies gravity, moves the torches along their juggling
 * arcs, checks player hits and spawns embers. The states cycle from Default through the two jump
 * phases to Landing, and landing on an unowned BouncyBall switches to State_Ball, which carries
 * the hopper on the ball until the ball reports a dismount. Being killed or frozen throws the
 * torches off; death then lets the body fall until it touches terrain and bursts into debris.
 */
using System;
using UnityEngine;

public class FireHopper : FPBase360Enemy
{

    public static int classID;

    [HideInInspector] public Animator animator;
    /// <summary>
    /// Shared countdown reused by several states. Starting at 50 (above the 30 threshold) makes the
    /// first Default update jump at once.
    /// </summary>
    [HideInInspector] private float genericTimer = 50;

    [HeaderAttribute("FireHopper Settings")]
    public FPHitBox hbGround;
    private FPHitBox hbAttack;

    public FPChildSprite[] torch;
    /// <summary>
    /// Per-torch phase in degrees, in [0, 360): the top half of the circle is the high toss and the
    /// bottom half is the shallow catch.
    /// </summary>
    private float[] juggleTimer;
    public float torchJuggleHeight = 160;
    private float torchJuggleWidth = 48;
    public float torchJuggleSpeed = 4;
    /// <summary>
    /// Cleared after dismounting a ball and set again once a later jump starts falling, so the
    /// hopper cannot remount the ball it just left.
    /// </summary>
    private bool canMount;
    private float emberSpawnTimer = 0;
    /// <summary>
    /// The ball currently being ridden, or null; mounting requires both this and the ball's
    /// parentObject to be null.
    /// </summary>
    public BouncyBall ball;

    [HeaderAttribute("Sfx Settings")]
    public AudioClip sfxJump;
    public AudioClip sfxLand;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [HeaderAttribute("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    [HideInInspector] private float flashTime = 0;
    [HideInInspector] private bool flashing = false;

    /// <summary>
    /// Draw a rectangle to show the weakpoint hitbox.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 point1; point1.z = 0;
        Vector3 point2; point2.z = 0;

        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0f / 255f, 0f / 255f, 255f / 255f);

            point1.x = transform.position.x + hbWeakpoint.left; point2.x = transform.position.x + hbWeakpoint.right;
            point1.y = transform.position.y + hbWeakpoint.top; point2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(point1, point2);

            point1.x = transform.position.x + hbWeakpoint.left; point2.x = transform.position.x + hbWeakpoint.right;
            point1.y = transform.position.y + hbWeakpoint.bottom; point2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(point1, point2);

            point1.x = transform.position.x + hbWeakpoint.left; point2.x = transform.position.x + hbWeakpoint.left;
            point1.y = transform.position.y + hbWeakpoint.top; point2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(point1, point2);

            point1.x = transform.position.x + hbWeakpoint.right; point2.x = transform.position.x + hbWeakpoint.right;
            point1.y = transform.position.y + hbWeakpoint.top; point2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(point1, point2);
        }
    }

    private void Start()
    {
        state = State_Default;

        juggleTimer = new float[torch.Length];
        canMount = true;

        for (int i = 0; i < torch.Length; i++)
        {
            torch[i] = Instantiate(torch[i]);
            torch[i].parentObject = this;
            torch[i].zOffset = -1;
            // Phases are spread over half a circle: with three torches they start at 0, 60 and 120
            // degrees.
            juggleTimer[i] = i * (360f / (torch.Length * 2f));
        }

        animator = GetComponent<Animator>();

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;

        // The object is deactivated at the end of Start, after its type has been registered.
        gameObject.SetActive(false);
    }

    private void Update()
    {

        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }

        // Update facing direction
        if (direction == FPDirection.FACING_LEFT)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
        }

        // The state delegate runs first, so a jump velocity that State_JumpingPt1 sets in the same
        // frame (which also clears onGround) is not zeroed here.
        if (onGround)
        {
            velocity.x = 0;
            groundVel = 0;

            velocity.y = 0;
        }
        else
        {
            // Gravity of 0.375 per unit of time, with falling speed capped at 24.
            velocity.y += -0.375f * FPStage.deltaTime;
            if (velocity.y < -24)
            {
                velocity.y = -24;
            }
        }

        emberSpawnTimer += FPStage.deltaTime;
        for (int i = 0; i < torch.Length; i++)
        {
            // At the default speed of 4 degrees per unit of time, one juggle loop takes 90 units.
            juggleTimer[i] += torchJuggleSpeed * FPStage.deltaTime;
            if (juggleTimer[i] >= 360)
            {
                juggleTimer[i] -= 360;
            }

            if (torch[i] != null)
            {
                // Each torch spins 6 degrees per unit of time, wrapped back into [0, 360).
                torch[i].angle -= 6 * FPStage.deltaTime;
                if (torch[i].angle < 0)
                {
                    torch[i].angle += 360f;
                }

                if (torch[i].parentObject == this)
                {
                    // Horizontal swing is ±48 scaled by scale.x. Vertically, the top half of the
                    // loop rises up to torchJuggleHeight (160 by default), while the bottom half
                    // dips only 16 units below the hands.
                    torch[i].xOffset = Mathf.Cos(juggleTimer[i] * Mathf.Deg2Rad) * torchJuggleWidth * scale.x;
                    if (juggleTimer[i] < 180)
                    {
                        torch[i].yOffset = Mathf.Sin(juggleTimer[i] * Mathf.Deg2Rad) * torchJuggleHeight;
                    }
                    else
                    {
                        torch[i].yOffset = Mathf.Sin(juggleTimer[i] * Mathf.Deg2Rad) * 16;
                    }
                }

                // The 32×32 attack box is centred on this torch's offset and rebuilt for each
                // torch before checking every player.
                hbAttack.left = torch[i].xOffset - 16;
                hbAttack.right = torch[i].xOffset + 16;
                hbAttack.bottom = torch[i].yOffset - 16;
                hbAttack.top = torch[i].yOffset + 16;
                hbAttack.enabled = true;
                FPBaseObject other = null;
                FPPlayer player;
                while (FPStage.ForEach(FPPlayer.classID, ref other))
                {
                    player = (FPPlayer)other;

                    if (FPCollision.CheckOOBB(this, hbAttack, other, player.hbTouch))
                    {
                        // Each frame of overlap adds 0.5 fire damage, unless the player's
                        // invincibility time is still running.
                        if (player.invincibilityTime <= 0)
                        {
                            player.healthDamage += 0.5f;
                            player.damageType = FPResources.ELEMENT_FIRE;
                            player.Action_HitSpark(this);
                        }
                        
                    }
                }

                // Every torch tests the shared timer inside the loop, so each one spawns an ember
                // (jittered by ±10) in the same frame. The timer is reduced only after the loop
                // ends.
                if (emberSpawnTimer >= 4)
                {
                    FPStage.CreateStageObject(Ember.classID, position.x + torch[i].xOffset + UnityEngine.Random.Range(-10f, 10f), position.y + torch[i].yOffset + UnityEngine.Random.Range(-10f, 10f));
                }
            }
        }

        if (emberSpawnTimer >= 4)
        {
            emberSpawnTimer -= 4;
        }
    }

    /// <summary>
    /// Generic method to interface with other objects in the scene.
    /// </summary>
    private void InteractWithObjects()
    {
        // Mounting is skipped while dying or already riding. The hopper's ground box has to
        // overlap the ball's weakpoint box.
        if (canMount && state != State_Death && state != State_Ball)
        {
            FPBaseObject other = null;
            while (FPStage.ForEach(BouncyBall.classID, ref other))
            {
                BouncyBall playerBall = (BouncyBall)other;

                if (FPCollision.CheckOOBB(this, hbGround, other, playerBall.hbWeakpoint))
                {
                    if (ball == null && playerBall.parentObject == null)
                    {
                        playerBall.parentObject = this;
                        ball = playerBall;
                        state = State_Ball;
                        animator.Play("Jump_Loop");
                    }
                }
            }
        }

        switch (DamageCheck())
        {
            case DAMAGED:
                flashTime = 2;
                break;
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                animator.Play("Destroyed");
                for (int i = 0; i < torch.Length; i++)
                {
                    if (torch[i] == null)
                    {
                        continue;
                    }
                    torch[i].detachFromParent = true;
                    torch[i].parentObject = null;
                    // Torches are thrown along the tangent of their circle (phase + 90°). For
                    // example, a torch at phase 0 (far right) gets horizontal speed 0 and vertical
                    // speed 160·0.05 = 8. Torches in the low half use the 16-unit radius and a
                    // factor of 0.025 instead.
                    torch[i].velocity.x = Mathf.Cos((juggleTimer[i] + 90) * Mathf.Deg2Rad) * torchJuggleWidth * scale.x * 0.05f;
                    if (juggleTimer[i] < 180)
                    {
                        torch[i].velocity.y = Mathf.Sin((juggleTimer[i] + 90) * Mathf.Deg2Rad) * torchJuggleHeight * 0.05f;
                    }
                    else
                    {
                        torch[i].velocity.y = Mathf.Sin((juggleTimer[i] + 90) * Mathf.Deg2Rad) * 16 * 0.025f;
                    }
                    // Clearing the slot stops Update from moving or hit-testing the thrown torch;
                    // later loops skip null entries.
                    torch[i] = null;
                }
                if (ball != null)
                {
                    ball.parentObject = null;
                    ball = null;
                }
                onGround = false;
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                // Invincibility of 20 is granted as the death fall starts.
                invincibility = 20;
                break;
            case FROZEN:
                health = 1;
                for (int i = 0; i < torch.Length; i++)
                {
                    if (torch[i] == null)
                    {
                        continue;
                    }
                    torch[i].detachFromParent = true;
                    torch[i].parentObject = null;
                    torch[i].velocity.x = Mathf.Cos((juggleTimer[i] + 90) * Mathf.Deg2Rad) * torchJuggleWidth * scale.x * 0.05f;
                    if (juggleTimer[i] < 180)
                    {
                        torch[i].velocity.y = Mathf.Sin((juggleTimer[i] + 90) * Mathf.Deg2Rad) * torchJuggleHeight * 0.05f;
                    }
                    else
                    {
                        torch[i].velocity.y = Mathf.Sin((juggleTimer[i] + 90) * Mathf.Deg2Rad) * 16 * 0.025f;
                    }
                    torch[i] = null;
                }
                state = State_Frozen;
                animator.speed = 0;
                break;
            default:
                break;
        }
    }

    private void ShaderUpdate()
    {
        if (this != null)
        {
            if (flashTime > 0)
            {
                flashTime -= FPStage.deltaTime;

                if (!flashing)
                {
                    GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else
            {
                if (flashing)
                {
                    GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                    flashing = false;
                }
            }
        }
    }

    private void LookAtPlayer()
    {
        // Picks the nearest player within 10000 units. If both are at the same x, the hopper faces
        // right; with no player found, the facing is left unchanged.
        FPPlayer closestPlayer = FPStage.FindNearestPlayer(this, 10000);
        if (closestPlayer != null)
        {
            if (closestPlayer.position.x < position.x)
            {
                direction = FPDirection.FACING_LEFT;
            }
            else
            {
                direction = FPDirection.FACING_RIGHT;
            }
        }
    }

    ///////////////////////////////
    // Object states & behaviors //
    ///////////////////////////////

    private void State_Default()
    {
        // Every 30 units of time on the ground the hopper turns toward the player and starts the
        // jump wind-up.
        genericTimer += FPStage.deltaTime;
        if (genericTimer > 30)
        {
            genericTimer = 0;
            LookAtPlayer();
            animator.Play("Jump");
            state = State_JumpingPt1;
        }

        // This check runs after the jump timer, so a ball that is already attached takes priority
        // over a jump started in the same frame.
        if (ball != null)
        {
            state = State_Ball;
            animator.Play("Jump_Loop");
        }

        InteractWithObjects();
        ShaderUpdate();
        Process360Movement();
    }

    private void State_JumpingPt1()
    {
        genericTimer += FPStage.deltaTime;
        if (genericTimer > 15)
        {
            genericTimer = 0;
            // After a 15-unit wind-up, the hopper launches at 15 upward and 2 sideways in its
            // facing direction.
            velocity.y = 15;

            if (direction == FPDirection.FACING_LEFT)
            {
                velocity.x = -2;
            }
            else if (direction == FPDirection.FACING_RIGHT)
            {
                velocity.x = 2;
            }

            onGround = false;

            state = State_JumpingPt2;
            FPAudio.PlaySfx(sfxJump);
        }

        InteractWithObjects();
        ShaderUpdate();
        Process360Movement();
    }

    private void State_JumpingPt2()
    {
        // The jump ends when movement reports ground contact; Landing then holds for 20 units
        // before returning to Default.
        if (onGround)
        {
            genericTimer = 0;
            animator.Play("Land");
            state = State_Landing;
            FPAudio.PlaySfx(sfxLand);
        }
        else
        {
            velocity.y -= 0.375f;
            animator.Play("Jump_Loop");
        }

        // Remounting is allowed again once the hopper starts falling.
        if (velocity.y < 0)
        {
            canMount = true;
        }

        InteractWithObjects();
        ShaderUpdate();
        Process360Movement();
    }

    private void State_Landing()
    {
        genericTimer += FPStage.deltaTime;
        if (genericTimer > 20)
        {
            genericTimer = 0;
            state = State_Default;
        }

        InteractWithObjects();
        ShaderUpdate();
        Process360Movement();
    }

    private void State_Ball()
    {
        if (ball != null)
        {
            // The hopper rides 58 units above the ball, upright, placed directly from the ball's
            // position rather than by its own movement.
            position = ball.position + new Vector2(0, 58);
            angle = 0;
            animator.Play("Jump_Loop");
            if (ball.dismount)
            {
                ball.parentObject = null;
                ball = null;
                canMount = false;
            }
        }
        else
        {
            // Setting 30 (above State_JumpingPt1's limit of 15) makes the hopper launch a jump on
            // the very next update.
            state = State_JumpingPt1;
            genericTimer = 30;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Frozen()
    {
        if (frozen == false && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            // Both ice sprites are stretched 1.5 times vertically.
            iceBlockBack.transform.localScale = new Vector3(1, 1.5f, 1);
            iceBlockBack.parentObject = this;

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.transform.localScale = new Vector3(1, 1.5f, 1);
            iceBlock.parentObject = this;

            frozen = true;
        }
        
        // A frozen hopper falls under an extra pull of 0.5 per update.
        velocity.y -= 0.5f;

        Process360Movement();
        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Death()
    {
        // Terrain collision is turned off for the death fall.
        terrainCollision = false;

        Process360Movement();

        angle -= deathSpinSpeed;

        // Hits still register while dying: a kill flashes and plays the KO sound again, and a
        // freeze sends the body back to State_Frozen.
        switch (DamageCheck())
        {
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
            default:
                break;
        }

        // The burst triggers on either terrain-circle contact or a grounded flag.
        if (FPCollision.CheckTerrainCircle(this, 24) || onGround)
        {
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Sprite temp = debrisSprites[i];
                int randIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randIndex];
                debrisSprites[randIndex] = temp;
            }
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

            // On top of the explosion, the burst leaves a Shade object at the same spot.
            FPStage.CreateStageObject(Shade.classID, position.x, position.y);
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    //////////////
    // Generics //
    //////////////
    
    private void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        debris.velocity.x = UnityEngine.Random.Range(-6f, 6f);
        // Each later debris index is thrown 3 units faster upward: index 0 gets 4–6, index 3 gets
        // 13–15.
        debris.velocity.y = UnityEngine.Random.Range(4f, 6f) + sprite * 3;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
    }
}
