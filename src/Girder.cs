/*
 * A ground enemy that moves by cartwheeling. It swings an arm of wheel sprites until the bar at
 * the arm's end slams into terrain, then pins that bar in place and swings its own body over it
 * until the body lands. State_Default and State_Lift take turns, and each ends its swing with two
 * shockwaves, a screen shake and a pause of movementDelay. When a pause ends, TurnCheck reverses
 * direction if the girder has left walkRange around its spawn x. Rotation is where armRotation
 * advances and where every segment and the bar are laid out from it. When killed, the arm pieces
 * are thrown off as loose sprites, and the body falls in State_Death until it hits terrain and
 * bursts into debris, a core item and an explosion.
 */
using UnityEngine;

public class Girder : FPBase360Enemy
{
    /// <summary>
    /// The ID this object is assigned to.
    /// </summary>
    public static int classID;

    /// <summary>
    /// Only walkRange's left and right edges steer movement, as offsets from the spawn x read in
    /// TurnCheck; its top and bottom are used only by the editor gizmo. segments sets the number of
    /// wheels in each arm half, liftSpeed caps the degrees per unit of FPStage.deltaTime passed to
    /// Rotation, and armRotation is live state that Rotation keeps changing.
    /// </summary>
    [Header("Girder Settings")]
    /// <value>
    /// The area the enemy can walk within.
    /// </value>
    public FPHitBox walkRange;
    /// <value>
    /// How many wheels for each half of the arm.
    /// </value>
    public int segments;
    /// <value>
    /// The enemy segments.
    /// </value>
    public FPChildSprite pfSegment;
    /// <value>
    /// The enemy core.
    /// </value>
    public FPChildSprite pfBar;

    /// <value>
    /// How long the enemy waits before moving downward.
    /// </value>
    public float movementDelay;
    /// <value>
    /// How fast the arm can move downward.
    /// </value>
    public float liftSpeed;
    /// <value>
    /// Default rotation of the arms when this object is constructed.
    /// </value>
    public float armRotation;

    /// <summary>
    /// sfxSlam plays when the bar lands at the end of State_Default, and sfxSlam2 when the body
    /// lands at the end of State_Lift.
    /// </summary>
    [Header("Sfx Settings")]
    /// <value>
    /// The sfx that plays once the arm hits the ground.
    /// </value>
    public AudioClip sfxSlam;
    /// <value>
    /// The sfx that plays once the core hits the ground.
    /// </value>
    public AudioClip sfxSlam2;
    /// <value>
    /// The sfx that plays once the enemy is defeated.
    /// </value>
    public AudioClip sfxKO;
    /// <value>
    /// The sfx that plays when this object is destroyed.
    /// </value>
    public AudioClip sfxExplode;

    /// <summary>
    /// State_Death shuffles this array in place and spawns one Debris per entry, so its length sets
    /// the number of pieces and its order changes after each death.
    /// </summary>
    [Header("Debris Sprites")]
    /// <value>
    /// The sprites of the death debris.
    /// </value>
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Filled by GetComponent in Start and only used here to stop animation, by setting speed to 0
    /// on a freeze.
    /// </summary>
    [HideInInspector]
    new public Animator animator;

    //Private variables
    private Vector2 segmentSpacing = new Vector2(16, 24); //Distance between each wheel
    private float genericTimer;
    /// <summary>
    /// Set to 2 on each hit or kill, then counted down in FPStage.deltaTime units by ShaderUpdate
    /// while the flash material is shown.
    /// </summary>
    private float flashTime;
    /// <summary>
    /// Records whether the flash material is applied, so ShaderUpdate swaps materials only when
    /// that changes.
    /// </summary>
    private bool flashing, hasShot;
    /// <summary>
    /// Found in Start on this object or a parent; ShaderUpdate swaps its material.
    /// </summary>
    private Renderer render;

    // Segment entities
    private FPChildSprite[] segmentFront, segmentBack;
    /// <summary>
    /// The arm's end piece. Its offsets are where the slam is tested, and in State_Lift they are
    /// the pivot the body swings around. It is set to null on death.
    /// </summary>
    private FPChildSprite bar;

    /// <summary>
    /// currentSpeed is the degrees per unit time fed to Rotation, reset to 0 after each landing.
    /// startX anchors walkRange. delay is the pause left before the next swing and the TurnCheck
    /// that ends it.
    /// </summary>
    private float currentSpeed, startX, delay;
    /// <summary>
    /// World point of the bar, captured just before State_Lift starts; State_Lift places the body
    /// so the bar stays on this point.
    /// </summary>
    private Vector2 barCollision;

    /// <summary>
    /// Draws the weakpoint box in dark red and walkRange in white, both relative to the current
    /// transform position, so during play the drawn range moves with the girder while TurnCheck
    /// keeps it fixed at the spawn x.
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

        if (walkRange.visible)
        {
            Gizmos.color = new Color(1f, 1f, 1f, 1);

            //Walk range top
            v1.x = transform.position.x + walkRange.left;
            v2.x = transform.position.x + walkRange.right;
            v1.y = transform.position.y + walkRange.top;
            v2.y = transform.position.y + walkRange.top;

            Gizmos.DrawLine(v1, v2);

            //Walk range bottom
            v1.x = transform.position.x + walkRange.left;
            v2.x = transform.position.x + walkRange.right;
            v1.y = transform.position.y + walkRange.bottom;
            v2.y = transform.position.y + walkRange.bottom;

            Gizmos.DrawLine(v1, v2);

            //Walk range left
            v1.x = transform.position.x + walkRange.left;
            v2.x = transform.position.x + walkRange.left;
            v1.y = transform.position.y + walkRange.top;
            v2.y = transform.position.y + walkRange.bottom;

            Gizmos.DrawLine(v1, v2);

            //Walk range right
            v1.x = transform.position.x + walkRange.right;
            v2.x = transform.position.x + walkRange.right;
            v1.y = transform.position.y + walkRange.top;
            v2.y = transform.position.y + walkRange.bottom;

            Gizmos.DrawLine(v1, v2);
        }
    }

    /// <summary>
    /// Spawns two segments per arm step plus one bar and parents them all to this object. segments
    /// must be set before Start runs, because Rotation and the states index these arrays without
    /// checks.
    /// </summary>
    private void Start()
    {
        // Create all the segments
        segmentFront = new FPChildSprite[segments];
        segmentBack = new FPChildSprite[segments];
        for (int i = 0; i < segments; ++i)
        {
            segmentFront[i] = Instantiate(pfSegment);
            segmentFront[i].parentObject = this;
            segmentBack[i] = Instantiate(pfSegment);
            segmentBack[i].parentObject = this;
        }

        bar = Instantiate(pfBar);
        bar.parentObject = this;

        // The walk range edges are measured from this spawn x for the object's whole life.
        startX = transform.position.x;
        
        // delay starts at 0, so the first arm swing begins on the first frame the object runs.
        state = new FPObjectState(State_Default);
        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;

        // Every Girder ends Start inactive; nothing in this class switches it back on.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ticks down invincibility, runs the current state delegate, then mirrors the sprite from
    /// direction: 0 faces left and any other value faces right.
    /// </summary>
    private void Update()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        if (state != null)
            state();

        if (direction == 0) //Left
            scale.x = -1;
        else //Right
            scale.x = 1;
    }

    /// <summary>
    /// Acts on DamageCheck's result. A hit starts a flash. A kill throws off every segment and the
    /// bar at half the girder's velocity plus up to 2 on each axis, then enters State_Death. A
    /// freeze pins health at 1 and stops the animator.
    /// </summary>
    private void InteractWithObjects()
    {
        int damageResult = DamageCheck();
        switch (damageResult)
        {
            case DAMAGED:
                flashTime = 2; //Used to flash the object when hit.
                break;
            case KILLED:
                // Destroy all the segments
                for (int i = 0; i < segments; ++i)
                {
                    // The null checks, together with clearing each slot afterwards, let this
                    // branch run again without touching pieces already thrown off.
                    if (segmentFront[i] != null)
                    {
                        segmentFront[i].detachFromParent = true;
                        segmentFront[i].parentObject = null;
                        segmentFront[i].velocity.x = velocity.x * 0.5f + Random.Range(-2f, 2f);
                        segmentFront[i].velocity.y = velocity.y * 0.5f + Random.Range(-2f, 2f);
                        segmentFront[i] = null;
                    }

                    if (segmentBack[i] != null)
                    {
                        segmentBack[i].detachFromParent = true;
                        segmentBack[i].parentObject = null;
                        segmentBack[i].velocity.x = velocity.x * 0.5f + Random.Range(-2f, 2f);
                        segmentBack[i].velocity.y = velocity.y * 0.5f + Random.Range(-2f, 2f);
                        segmentBack[i] = null;
                    }
                }

                if (bar != null)
                {
                    bar.detachFromParent = true;
                    bar.parentObject = null;
                    bar.velocity.x = velocity.x * 0.5f + Random.Range(-2f, 2f);
                    bar.velocity.y = velocity.y * 0.5f + Random.Range(-2f, 2f);
                    bar = null;
                }

                
                flashTime = 2;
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
    /// Puts the flash material on render on the first frame flashTime is positive, and the default
    /// material back once it runs out. Materials are touched only when that changes, and nothing
    /// happens while no Renderer is found on this object or its parents.
    /// </summary>
    private void ShaderUpdate()
    {
        if (this != null)
        {
            if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
            {
                flashTime -= FPStage.deltaTime;
                if (!flashing)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else if (flashing && GetComponentInParent<Renderer>() != null)
            {
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    /// <summary>
    /// Moves armRotation by amount degrees per unit of FPStage.deltaTime, downward when facing
    /// right and upward when facing left, wrapping it once back into 0 to 360, and rebuilds every
    /// segment's and the bar's offsets from it. A negative amount steps the swing backward, which
    /// the landing loops rely on. Example: facing left at 350 with amount 20 and deltaTime 1 gives
    /// 370, which wraps to 10.
    /// </summary>
    private void Rotation(float amount)
    {
        if (direction == FPDirection.FACING_RIGHT)
        {
            armRotation -= amount * FPStage.deltaTime;
            if (armRotation < 0)
                armRotation += 360;
        } else
        {
            armRotation += amount * FPStage.deltaTime;
            if (armRotation >= 360)
                armRotation -= 360;
        }

        float baseRot = Mathf.Deg2Rad * armRotation;

        for (int i = 0; i < segments; ++i)
        {
            // Wheel i sits i steps out from a fixed hinge (26 to the front, -28 to the back, both
            // 16 up). Each step is 16 in x and 24 in y per unit of cos and sin, so the arm traces
            // an ellipse rather than a circle. Example: at 90 degrees, wheel 2 sits 48 above its
            // hinge.
            segmentFront[i].xOffset = 26 + Mathf.Cos(baseRot) * segmentSpacing.x * i;
            segmentFront[i].yOffset = 16 + Mathf.Sin(baseRot) * segmentSpacing.y * i;
            segmentFront[i].zOffset = segmentBack[i].xOffset * 0.005f - segments * segmentSpacing.x * 0.005f;

            segmentBack[i].xOffset = -28 + Mathf.Cos(baseRot) * segmentSpacing.x * i;
            segmentBack[i].yOffset = 16 + Mathf.Sin(baseRot) * segmentSpacing.y * i;
            segmentBack[i].zOffset = segmentBack[i].xOffset * 0.005f + segments * segmentSpacing.x * 0.005f;

            // Facing right negates the depth offsets, so the layering mirrors along with the
            // sprite.
            if (direction == FPDirection.FACING_RIGHT)
            {
                segmentFront[i].zOffset *= -1;
                segmentBack[i].zOffset *= -1;
            }
        }

        // Set the offset
        bar.xOffset = -1 + Mathf.Cos(baseRot) * segmentSpacing.x * segments;
        // With the xOffset above, the bar sits segments steps from a hinge 1 left and 16 up, one
        // step past the last wheel. Example with 3 segments at 0 degrees: xOffset -1 + 48 = 47,
        // yOffset 16.
        bar.yOffset = 16 + Mathf.Sin(baseRot) * segmentSpacing.y * segments;
        bar.zOffset = bar.xOffset * 0.02f;
        if (direction == FPDirection.FACING_RIGHT)
        {
            bar.zOffset *= -1;
        }
    }

    // Checks if the girder needs to change direction
    private void TurnCheck()
    {
        // Runs only when a pause ends. Past the left edge the girder faces right, and past the
        // right edge it faces left; in both cases it also swaps phase. Before starting State_Lift
        // it captures barCollision, since State_Lift places the body from it. Inside the range
        // nothing changes.
        if (position.x < startX + walkRange.left)
        {
            direction = FPDirection.FACING_RIGHT;
            // Delegate equality compares target and method, so a new FPObjectState built from the
            // same method matches the current state.
            if (state == new FPObjectState(State_Default))
            {
                barCollision = position + new Vector2(bar.xOffset, bar.yOffset);
                state = new FPObjectState(State_Lift);
            }
            else if (state == new FPObjectState(State_Lift))
            {
                state = new FPObjectState(State_Default);
            }
        }
        else if (position.x > startX + walkRange.right)
        {
            direction = FPDirection.FACING_LEFT;
            if (state == new FPObjectState(State_Default))
            {
                barCollision = position + new Vector2(bar.xOffset, bar.yOffset);
                state = new FPObjectState(State_Lift);
            }
            else if (state == new FPObjectState(State_Lift))
            {
                state = new FPObjectState(State_Default);
            }
        }
    }

    /// <summary>
    /// Arm-swing phase. After the pause, the arm swings with growing speed until it points downward
    /// and a side wheel touches terrain; then it backs off, makes the slam effects and hands over
    /// to State_Lift. Damage and flashing are handled every frame, whether paused or not.
    /// </summary>
    private void State_Default()
    {
        if (delay > 0)
        {
            delay -= FPStage.deltaTime;
            // TurnCheck may replace the state on the frame the pause runs out; the next swing
            // starts on the following frame.
            if (delay <= 0)
            {
                TurnCheck();
            }
        } else
        {
            // Grow arms until slam into ground
            Rotation(currentSpeed);
            // Speed grows by 0.15 per unit of deltaTime up to liftSpeed, and the Rotation call
            // above used the value from before this growth. Example: starting at 0 with deltaTime
            // 1, it takes 7 frames to reach 1.
            currentSpeed = Mathf.Min(currentSpeed += 0.15f * FPStage.deltaTime, liftSpeed);

            // Check if slammed into ground
            // Is the arm directed towards the ground?
            bool lowered = false;
            // The arm counts as lowered between 135 and 270 when facing left, and below 45 or
            // above 270 when facing right. Outside these ranges, terrain contact does not stop the
            // swing.
            if (direction == FPDirection.FACING_LEFT && armRotation > 135 && armRotation < 270)
                lowered = true;
            else if (direction == FPDirection.FACING_RIGHT && (armRotation < 45 || armRotation > 270))
                lowered = true;

            // Do the side wheels hit the ground?
            bool groundCheckL = FPCollision.CheckTerrainCircle(new Vector2(position.x + bar.xOffset - 32, position.y + bar.yOffset), collisionLayer, 16);
            // Two circles of radius 16, placed 32 left and 32 right of the bar, stand for its side
            // wheels.
            bool groundCheckR = FPCollision.CheckTerrainCircle(new Vector2(position.x + bar.xOffset + 32, position.y + bar.yOffset), collisionLayer, 16);

            if (lowered)
            {
                if (groundCheckL || groundCheckR)
                {
                    // Adjust to make sure wheels touch the ground
                    for (int i = 0; i < 10; ++i)
                    {
                        // Each step undoes 1 degree per unit of deltaTime, for at most 10 steps,
                        // stopping once neither wheel overlaps terrain. If 10 steps are not
                        // enough, the slam still goes ahead with the wheels overlapping.
                        Rotation(-1f);

                        // Do the side wheels hit the ground?
                        groundCheckL = FPCollision.CheckTerrainCircle(new Vector2(position.x + bar.xOffset - 32, position.y + bar.yOffset), collisionLayer, 16);
                        groundCheckR = FPCollision.CheckTerrainCircle(new Vector2(position.x + bar.xOffset + 32, position.y + bar.yOffset), collisionLayer, 16);

                        if (!groundCheckL && !groundCheckR)
                            break;
                    }
                    
                    // Create shockwaves
                    SmallShockwave s1 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, bar.transform.position.x + 32, bar.transform.position.y - 24);
                    // The shockwaves start 32 to either side of the bar and 24 below it; both
                    // inherit angle and faction, and the second is mirrored by scale x -1.
                    s1.angle = angle;
                    s1.scale = new Vector2(1, 1);
                    s1.faction = faction;

                    SmallShockwave s2 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, bar.transform.position.x - 32, bar.transform.position.y - 24);
                    s2.angle = angle;
                    s2.scale = new Vector2(-1, 1);
                    s2.faction = faction;

                    // Retract arm
                    currentSpeed = 0; // Reset speed
                    // The bar's world position at the moment of the slam becomes the fixed pivot
                    // for State_Lift.
                    barCollision = position + new Vector2(bar.xOffset, bar.yOffset);
                    delay = movementDelay;
                    state = new FPObjectState(State_Lift);
                    // Screen shake is raised to at least 20 and never lowered here.
                    FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20);
                    FPAudio.PlaySfx(sfxSlam);
                }
            }
        } 

        InteractWithObjects();
        ShaderUpdate();
    }

    //Drop down to the ground
    private void State_Lift()
    {
        // Body-swing phase: the bar stays at barCollision and the body circles it as the arm keeps
        // turning, until the bar has crossed behind the body and the body's circle of radius 40
        // meets terrain.
        if (delay > 0)
        {
            delay -= FPStage.deltaTime;
            if (delay <= 0)
            {
                TurnCheck();
            }
        } else
        {
            // Lift up the arm
            Rotation(currentSpeed);
            // Grows by 0.10 per unit of deltaTime, slower than the arm swing's 0.15, and is capped
            // at liftSpeed.
            currentSpeed = Mathf.Min(currentSpeed += 0.10f * FPStage.deltaTime, liftSpeed);
            float baseRot = Mathf.Deg2Rad * (armRotation + 180);
            // Adding 180 degrees negates cos and sin, so this is barCollision minus the bar offset
            // from Rotation, which keeps the bar on barCollision. Example with 3 segments at 0
            // degrees: bar offset (47, 16) puts the body at barCollision + (-47, -16).
            position = barCollision + new Vector2(1 + Mathf.Cos(baseRot) * segmentSpacing.x * segments, -16 + Mathf.Sin(baseRot) * segmentSpacing.y * segments);

            // Check if core hit the ground
            // Is the bar directed towards the ground?
            bool lifted = false;
            // Landing counts only once the bar lies behind the body relative to its facing: a
            // positive xOffset when facing left, a negative one when facing right.
            if (direction == FPDirection.FACING_LEFT && bar.xOffset > 0)
                lifted = true;
            else if (direction == FPDirection.FACING_RIGHT && bar.xOffset < 0)
                lifted = true;

            // Does the bar hit the ground?
            if (lifted && FPCollision.CheckTerrainCircle(this, 40))
            {
                // Adjust to make sure wheels touch the ground
                for (int i = 0; i < 20; ++i)
                {
                    // Backs the swing off for at most 20 steps, keeping transform.position in step
                    // with position each time, until the body's circle clears terrain.
                    Rotation(-1f);
                    baseRot = Mathf.Deg2Rad * (armRotation + 180);
                    position = barCollision + new Vector2(1 + Mathf.Cos(baseRot) * segmentSpacing.x * segments, -16 + Mathf.Sin(baseRot) * segmentSpacing.y * segments);
                    transform.position = new Vector3(position.x, position.y, transform.position.z);

                    if (!FPCollision.CheckTerrainCircle(this, 40))
                        break;
                }

                // Create shockwaves
                SmallShockwave s1 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, transform.position.x + 32, transform.position.y - 40);
                // These shockwaves come from the body, 32 to either side and 40 below it, rather
                // than from the bar.
                s1.angle = angle;
                s1.scale = new Vector2(1, 1);
                s1.faction = faction;

                SmallShockwave s2 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, transform.position.x - 32, transform.position.y - 40);
                s2.angle = angle;
                s2.scale = new Vector2(-1, 1);
                s2.faction = faction;

                // Retract arm
                currentSpeed = 0; // Reset speed
                // Another movementDelay pause follows, ending in TurnCheck before the next arm
                // swing.
                delay = movementDelay;
                state = new FPObjectState(State_Default);
                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20);
                FPAudio.PlaySfx(sfxSlam2);
            }
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// Builds the back and front ice blocks once, 6 above this object, with the front block at
    /// sorting order 3; the frozen flag stops later frames from making more.
    /// </summary>
    private void State_Frozen()
    {
        //Create the ice block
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

    //Destruction
    private void State_Death()
    {
        // Falls under a gravity of 0.3 per unit of deltaTime and spins by deathSpinSpeed each
        // frame. Another kill restarts the flash and sound, and a freeze still moves the body to
        // State_Frozen.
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
            // Shuffles in place by swapping each slot with itself or a random later slot, so every
            // order is equally likely and each sprite is used once.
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

            // The core item is launched upward at 5, with a fifth of the body's horizontal speed.
            ItemCore itemCore = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
            itemCore.state = new FPObjectState(itemCore.State_Released);
            itemCore.velocity.x = velocity.x * 0.2f;
            itemCore.velocity.y = 5;

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    // Debris that appear after the object is destroyed
    private void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Index i gets a base x speed of -8 + (i + 0.5) * 16 / length plus a random -8 to 8; with
        // 4 sprites the bases are -6, -2, 2 and 6.
        debris.velocity.x = Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f / debrisSprites.Length); //This evenly spaces out all the debris produced.
        // Pieces that move faster sideways rise less. Example: an x speed of 6 gives a y speed of
        // 3.5 to 15.5.
        debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
}
