/*
 * Runs a hopping enemy that waits on the ground, jumps back and forth across a walk range, fires a
 * charge beam on a timer and splashes when it crosses a water surface. Update calls the current
 * state delegate each frame once the stage has registered its objects, then mirrors the sprite and
 * tracks water entry and exit. State_Default and State_Jumping alternate: Default may turn toward
 * the player, picks the jump direction and launches after a wait, and Jumping applies gravity
 * until landing. Both run InteractWithObjects for damage, freezing, KO and the beam, and
 * ShaderUpdate, which flashes every renderer in parts.
 */
using UnityEngine;

public class PogoSnail : FPBase360Enemy
{
    //Stage Settings
    public static int classID;

    /// <summary>
    /// genericTimer is ground time since the last jump or landing; laserTimer counts toward
    /// laserFrequency and is reset when a beam fires.
    /// </summary>
    private float genericTimer = 0;
    private float laserTimer = 0;

    //The animator controller.
    [HideInInspector]
    public Animator animator;

    //Fix for flashing
    private float flashTime = 0f;
    /// <summary>
    /// flashTime, set to 2 by a hit and counted down by ShaderUpdate, is the flash time left;
    /// flashing records that the flash material is on, so materials are swapped only when a flash
    /// starts or ends.
    /// </summary>
    private bool flashing = false;
    /// <summary>
    /// Which side of targetWaterSurface the snail was last on, so Update splashes only on the frame
    /// it crosses.
    /// </summary>
    private bool inWater = false;

    //1 = right, -1 = left
    public int jumpDirection = 1;

    //The start of the object's walk.
    private Vector2 start;

    /// <summary>
    /// parts are the renderers ShaderUpdate flashes together; Action_PogoDebris also spawns leg
    /// piece i at parts[i], so parts needs at least as many entries as pogoSprites.
    /// </summary>
    [Header("PogoSnail Settings")]
    public Renderer[] parts;
    /// <summary>
    /// May be left null; Update then skips the water checks.
    /// </summary>
    public FPWaterSurface targetWaterSurface;
    /// <summary>
    /// Offsets from the spawn point: State_Default turns the jump direction around once position.x
    /// passes start.x + right or start.x + left.
    /// </summary>
    public FPHitBox walkRange;
    public RuntimeAnimatorController projectileAnimator;

    /// <summary>
    /// jumpSpeed times the jump direction becomes the launch x speed and jumpHeight the launch y
    /// speed.
    /// </summary>
    public float jumpSpeed;
    public float jumpHeight;
    /// <summary>
    /// Time between beams, measured by laserTimer.
    /// </summary>
    public float laserFrequency;
    [Header("Sfx Settings")]
    public AudioClip sfxBounce;
    public AudioClip sfxShoot;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    /// <summary>
    /// One leg piece per pogoSprites entry at KO; the array length sets that fan's lane width.
    /// </summary>
    [Header("Debris Sprites")]
    public Sprite[] pogoSprites = new Sprite[5];
    /// <summary>
    /// Body debris, shuffled and spawned one per entry when the dead body hits terrain.
    /// </summary>
    public Sprite[] debrisSprites = new Sprite[4];
    
    //Draw the sprite's collision boxes through the editor.
    private void OnDrawGizmosSelected()
    {
        // Draws the weakpoint (red), block (green) and walk range (white) boxes around the
        // transform, each only while its visible flag is set.
        Vector3 lineStart, lineEnd;

        lineStart.z = lineEnd.z = 0.0f;

        //Weakpoint
        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0.00f, 0.00f, 1.00f);

            //Top
            lineStart.x = transform.position.x + hbWeakpoint.left;
            lineEnd.x = transform.position.x + hbWeakpoint.right;
            lineStart.y = transform.position.y + hbWeakpoint.top;
            lineEnd.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Bottom
            lineStart.x = transform.position.x + hbWeakpoint.left;
            lineEnd.x = transform.position.x + hbWeakpoint.right;
            lineStart.y = transform.position.y + hbWeakpoint.bottom;
            lineEnd.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Left
            lineStart.x = transform.position.x + hbWeakpoint.left;
            lineEnd.x = transform.position.x + hbWeakpoint.left;
            lineStart.y = transform.position.y + hbWeakpoint.top;
            lineEnd.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Right
            lineStart.x = transform.position.x + hbWeakpoint.right;
            lineEnd.x = transform.position.x + hbWeakpoint.right;
            lineStart.y = transform.position.y + hbWeakpoint.top;
            lineEnd.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
        }

        //Block
        if (hbBlock.visible)
        {
            Gizmos.color = new Color(0.00f, 0.75f, 0.00f, 1.00f);

            //Top
            lineStart.x = transform.position.x + hbBlock.left;
            lineEnd.x = transform.position.x + hbBlock.right;
            lineStart.y = transform.position.y + hbBlock.top;
            lineEnd.y = transform.position.y + hbBlock.top;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Bottom
            lineStart.x = transform.position.x + hbBlock.left;
            lineEnd.x = transform.position.x + hbBlock.right;
            lineStart.y = transform.position.y + hbBlock.bottom;
            lineEnd.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Left
            lineStart.x = transform.position.x + hbBlock.left;
            lineEnd.x = transform.position.x + hbBlock.left;
            lineStart.y = transform.position.y + hbBlock.top;
            lineEnd.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Right
            lineStart.x = transform.position.x + hbBlock.right;
            lineEnd.x = transform.position.x + hbBlock.right;
            lineStart.y = transform.position.y + hbBlock.top;
            lineEnd.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
        }

        //Walk Range
        if (walkRange.visible)
        {
            Gizmos.color = new Color(1.00f, 1.00f, 1.00f, 1.00f);

            //Top
            lineStart.x = transform.position.x + walkRange.left;
            lineEnd.x = transform.position.x + walkRange.right;
            lineStart.y = transform.position.y + walkRange.top;
            lineEnd.y = transform.position.y + walkRange.top;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Bottom
            lineStart.x = transform.position.x + walkRange.left;
            lineEnd.x = transform.position.x + walkRange.right;
            lineStart.y = transform.position.y + walkRange.bottom;
            lineEnd.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Left
            lineStart.x = transform.position.x + walkRange.left;
            lineEnd.x = transform.position.x + walkRange.left;
            lineStart.y = transform.position.y + walkRange.top;
            lineEnd.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Right
            lineStart.x = transform.position.x + walkRange.right;
            lineEnd.x = transform.position.x + walkRange.right;
            lineStart.y = transform.position.y + walkRange.top;
            lineEnd.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
        }
    }

    private void Start()
    {
        //Store initial position
        start.x = transform.position.x;
        start.y = transform.position.y;

        //Set state to Default
        state = new FPObjectState(State_Default);

        // Every state calls Play on this animator each frame, so it must be on this object.
        animator = GetComponent<Animator>();

        //Standard Initialization
        base.Start();

        //Register object.
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
        // Each instance's Start overwrites the static classID with the registered type ID and
        // copies it into objectID.
        objectID = classID;
    }

    private void Update()
    {
        //Decrement invincibility timer.
        if (invincibility > 0.0f)
        {
            invincibility = invincibility - FPStage.deltaTime;
        }

        //Manage state, after the stage is done loading.
        if (FPStage.objectsRegistered)
        {
            if (state != null)
            {
                state();
            }
        }

        //Update Facing Direction
        if (direction == FPDirection.FACING_LEFT)
        {
            // Mirroring is the reverse of the facing name: 1 when facing left, -1 otherwise.
            scale.x = 1.0f;
        }
        else
        {
            scale.x = -1.0f;
        }

        // Delegates compare equal by method and target, so this block runs in every state except
        // State_Default. Crossing is judged by position.y against the surface's transform y.
        if (targetWaterSurface != null && state != new FPObjectState(State_Default))
        {
            //When in water
            if (inWater)
            {
                if (position.y > targetWaterSurface.transform.position.y)
                {
                    inWater = false;
                    // Leaving the water splashes with -24 and entering with 24; entering also
                    // zeroes vertical speed, so a fall into water stops there and State_Jumping's
                    // halved gravity takes over.
                    targetWaterSurface.CreateSplash(position.x, -24f);
                    FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                }
            }
            //When out of the water.
            else
            {
                if (position.y < targetWaterSurface.transform.position.y)
                {
                    inWater = true;
                    targetWaterSurface.CreateSplash(position.x, 24f);
                    FPAudio.PlaySfx(targetWaterSurface.sfxSplash);

                    velocity.y = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Applies DamageCheck's result, then fires a beam once laserTimer passes laserFrequency.
    /// State_Frozen also calls this, but laserTimer only grows in State_Default and State_Jumping
    /// and is reset here as soon as it passes, so a frozen snail does not fire.
    /// </summary>
    private void InteractWithObjects()
    {
        //Damage
        switch (DamageCheck())
        {
            //Flinch
            case DAMAGED:
                flashTime = 2f;
                break;

            //KO
            case KILLED:
                flashTime = 2f;
                animator.Play("KO");
                FPAudio.PlaySfx(sfxKO);

                //Set state to destroyed
                state = new FPObjectState(State_Death);
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                // useRotation is turned on for the spin State_Death applies to angle.
                useRotation = true;

                //Give some invincibility before the quadruple cooldown
                invincibility = 20.0f;

                //Release all leg sprites before the explosion
                for (int i = 0; i < pogoSprites.Length; ++i)
                {
                    // Leg pieces fly off at KO, before the body bursts on terrain in State_Death.
                    Action_PogoDebris(i);
                }

                break;

            //Freeze
            case FROZEN:
                health = 1f;
                state = new FPObjectState(State_Frozen);
                // Stopping the animator holds the current pose while frozen.
                animator.speed = 0f;
                break;
        }

        //Projectile stuff
        if (laserTimer > laserFrequency)
        {
            laserTimer = 0f;
            // The beam is created away at -99, -99 and then attached through parentObject and
            // parentOffset, 42 ahead of the body on the facing side and 10 below.
            ChargeBeam beam = (ChargeBeam)FPStage.CreateStageObject(ChargeBeam.classID, -99f, -99f);
            float correctX = 42f;

            //Inverse thing for facing direction
            if (direction == FPDirection.FACING_LEFT)
            {
                correctX = correctX * -1;
            }

            beam.direction = direction;
            beam.angle = 0;

            beam.parentObject = this.gameObject;
            beam.parentOffset = new Vector2(correctX, -10f);
            FPAudio.PlaySfx(sfxShoot);
        }
    }

    /// <summary>
    /// Flash cycle driven by flashTime and flashing, applied to every renderer in parts; with an
    /// empty parts array no flash shows and flashTime is not counted down.
    /// </summary>
    private void ShaderUpdate()
    {
        //Flinch shader
        if (this != null)
        {
            if (flashTime > 0.0f && parts.Length > 0)
            {
                flashTime -= FPStage.deltaTime;

                //Initialize white flash
                if (!flashing)
                {
                    for (int i = 0; i < parts.Length; ++i)
                    {
                        parts[i].material = FPResources.material[FPResources.MATERIAL_FLASH]; //FlashWhite
                    }
                    flashing = true;
                }
            }
            else if (flashing && parts.Length > 0)
            {
                //End white flash
                for (int i = 0; i < parts.Length; ++i)
                {
                    parts[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];  //Default
                }
                flashing = false;
            }
        }
    }

    private void State_Default()
    {
        // Play runs every frame with the same state name, keeping the Default clip going while
        // grounded.
        animator.Play("Default");

        genericTimer += FPStage.deltaTime;
        laserTimer += FPStage.deltaTime;

        // The turn happens only once laserTimer passes 30; InteractWithObjects resets laserTimer
        // as soon as it passes laserFrequency, so with laserFrequency below 30 the snail never
        // turns. Equal x leaves facing unchanged.
        FPPlayer targetPlayer = FPStage.FindNearestPlayer(this, 1000f);

        if (targetPlayer != null && laserTimer > 30)
        {
            if (position.x > targetPlayer.position.x)
            {
                direction = FPDirection.FACING_LEFT;
            }
            else if (position.x < targetPlayer.position.x)
            {
                direction = FPDirection.FACING_RIGHT;
            }
        }

        // The jump direction, not facing, sets which way the next jump goes; it flips only after
        // position.x is already past an edge of the walk range.
        if (position.x > start.x + walkRange.right) jumpDirection = -1;
        else if (position.x < start.x + walkRange.left) jumpDirection = 1;

        // A jump needs more than 3 units of ground time and the current clip having played at
        // least once through, normalizedTime 1 or more. jumpSpeed 4, jumpHeight 8 and direction -1
        // launch with velocity (-4, 8).
        if (genericTimer > 3f)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                onGround = false;
                velocity.x = jumpSpeed * jumpDirection;
                velocity.y = jumpHeight;
                state = new FPObjectState(State_Jumping);
                genericTimer = 0f;
            }
        }

        // Ground movement.
        InteractWithObjects();

        ShaderUpdate();

        // Process360Movement runs from a point 72 units (6 x 12) below position and position is
        // then restored, so ground and wall checks act at that lower point while the object itself
        // stays put.
        position.y -= 6.0f * 12.0f;
        Process360Movement();
        position.y += 6.0f * 12.0f;

        // The body tilts to match the ground's slope.
        angle = groundAngle;
    }

    private void State_Jumping()
    {
        //Ground movement.
        InteractWithObjects();

        ShaderUpdate();

        //Animation
        animator.Play("Jumping");

        position.y -= 6.0f * 12.0f;
        Process360Movement();
        position.y += 6.0f * 12.0f;

        //Redundant timer
        laserTimer += FPStage.deltaTime;

        //Wall collision
        if (colliderWall != null)
        {
            // On a wall hit ground speed is reversed from its previous value and XOR with
            // FACING_RIGHT toggles direction; the jump direction is left as it is.
            groundVel = -prevGroundVel;
            direction = (FPDirection)direction ^ FPDirection.FACING_RIGHT;
        }

        //Back to default
        if (onGround)
        {
            // Landing resets genericTimer so the next jump waits another 3 units, and zeroes
            // horizontal speed so the snail stands still in State_Default.
            animator.Play("Default");
            genericTimer = 0f;
            velocity.x = 0f;
            groundVel = 0f;

            state = new FPObjectState(State_Default);
            FPAudio.PlaySfx(sfxBounce);
        }
        else
        {
            // In the air y moves by velocity.y here, with gravity 0.375 per unit of time, halved
            // to 0.1875 in water. A jumpHeight of 8 out of water reaches zero vertical speed after
            // about 21 units.
            position.y += velocity.y * FPStage.deltaTime;
            if (inWater)
                velocity.y -= 0.1875f * FPStage.deltaTime;
            else
                velocity.y -= 0.375f * FPStage.deltaTime;
        }
    }

    private void State_Frozen()
    {
        if (!frozen && freezeTimer > 0)
        {
            // Scaling is turned off and both ice blocks are stretched to twice the height and
            // placed 24 down; frozen guards them so they are built once.
            useScaling = false;
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.transform.localScale = new Vector3(1.0f, 2.0f, 1.0f);
            iceBlockBack.yOffset = -24;

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.transform.localScale = new Vector3(1.0f, 2.0f, 1.0f);
            iceBlock.yOffset = -24;
            frozen = true;
        }

        InteractWithObjects();

        ShaderUpdate();
    }

    private void State_Death()
    {
        //Keep animation going
        animator.Play("KO");

        //Gravity
        velocity.y -= 0.3f * FPStage.deltaTime;

        // Falls with gravity 0.3 and spins by deathSpinSpeed each frame until a 24-radius circle
        // around the body touches terrain.
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        angle -= deathSpinSpeed;

        //Damage Check
        switch (DamageCheck())
        {
            //Flinch
            case KILLED:
                // A further kill while falling only replays the flash and sound and clears frozen;
                // a freeze sends the body back to State_Frozen and stops the animator.
                flashTime = 2f;
                FPAudio.PlaySfx(sfxKO);

                frozen = false;
                break;

            //Freeze
            case FROZEN:
                health = 1f;
                state = new FPObjectState(State_Frozen);
                animator.speed = 0f;
                break;
        }

        //Take care of explosive properties
        if (FPCollision.CheckTerrainCircle(this, 24f))
        {
            //Before we do anything, randomize it since thats not happening normally
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                // Fisher-Yates shuffle: each slot swaps with a random slot at or after it, so
                // every ordering is equally likely and each sprite still appears once.
                Sprite temp = debrisSprites[i];
                int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randomIndex];
                debrisSprites[randomIndex] = temp;
            }

            // Release. The Sprites debris.
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

            // Besides the debris, the body leaves a Shade object and an explosion before being
            // removed.
            FPStage.CreateStageObject(Shade.classID, position.x, position.y);
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    //Release a debris from the sprite sheet.
    private void Action_PogoDebris(int sprite)
    {
        // Leg pieces start at the matching parts renderer rather than the body; with five
        // pogoSprites the lane centres are -6.4, -3.2, 0, 3.2 and 6.4, each spread by a random
        // plus or minus 8.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
        Debris temp = (Debris)FPStage.CreateStageObject(Debris.classID, parts[sprite].transform.position.x, parts[sprite].transform.position.y);
        temp.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / pogoSprites.Length);
        temp.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(temp.velocity.x) * 0.75f;
        temp.gravityStrength = -0.7f;
        temp.debrisSprite = pogoSprites[sprite];
        temp.playSound = true;
    }

    //Release a debris from the sprite sheet.
    private void Action_Debris(int sprite)
    {
        // Body pieces all start at position; with four debrisSprites the lane centres are -6, -2,
        // 2 and 6, and upward speed drops by 0.75 per unit of sideways speed.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
        Debris temp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        temp.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
        temp.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(temp.velocity.x) * 0.75f;
        temp.gravityStrength = -0.7f;
        temp.debrisSprite = debrisSprites[sprite];
        temp.playSound = true;
    }
}
