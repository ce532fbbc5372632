/*
 * Runs a floating enemy that drifts on a sine-wave patrol while a separately instantiated ball
 * swings below it on two line renderers and hurts any player it touches. Start swaps the
 * serialized line, eye and ball references for scene copies and installs State_Default, and Update
 * calls the current state delegate each frame once the stage has registered its objects.
 * State_Default moves the body through Levitate, places the ball, lines, eye and attack box from
 * genericTimer, then runs InteractWithObjects and ShaderUpdate, which share flashTime and
 * flashing. A KO releases the ball and switches to State_Death, which falls and spins until it
 * meets terrain and then bursts into debris, crystals and a core.
 */
using UnityEngine;

public class Pendurum : FPBaseEnemy
{
    //Stage Settings
    public static int classID;

    /// <summary>
    /// Phase in degrees for the ball swing and the line widths; it grows by ballSpeed per unit of
    /// stage time and is wrapped below 360 at the end of State_Default.
    /// </summary>
    private float genericTimer = 0;

    //Fix for flashing
    private float flashTime = 0f;
    /// <summary>
    /// flashTime is the flash time left, set to 2 by a hit and counted down by ShaderUpdate;
    /// flashing records that the flash material is on, so materials are swapped only when a flash
    /// starts or ends, not every frame.
    /// </summary>
    private bool flashing = false;

    //The start of the object's rotation
    private Vector2 start;

    /// <summary>
    /// patrolWidth and patrolHeight are half-extents: Levitate moves position up to that far either
    /// side of the stored start point, and the editor gizmo draws a box twice these sizes.
    /// </summary>
    [Header("Pendurum Settings")]
    public float patrolWidth;
    public float patrolHeight;
    /// <summary>
    /// Phase advance in degrees per unit of stage time for each axis; different X and Y speeds
    /// trace a looping path rather than a straight line.
    /// </summary>
    public float patrolSpeedX;
    public float patrolSpeedY;
    /// <summary>
    /// Current patrol phases in degrees; Levitate advances and wraps them, so the inspector values
    /// act as the starting phase.
    /// </summary>
    public float patrolOffsetX;
    public float patrolOffsetY;

    /// <summary>
    /// Start replaces both references with their own instances and links them back to this enemy
    /// through parentObject; State_Default then moves them by xOffset and yOffset.
    /// </summary>
    public FPChildSprite childEye;
    public FPChildSprite childBall;

    /// <summary>
    /// ballDistance is the chain length from the hang point, ballAmplitude the peak swing angle in
    /// degrees and ballSpeed the rate genericTimer advances.
    /// </summary>
    public float ballDistance;
    public float ballAmplitude;
    public float ballSpeed;

    /// <summary>
    /// Box around the ball, in offsets from this object's position, rebuilt every State_Default
    /// frame and tested against each player's hbTouch.
    /// </summary>
    private FPHitBox hbAttack;

    /// <summary>
    /// Back and front chain strokes; Start copies them and gives each two points, which
    /// State_Default moves every frame.
    /// </summary>
    [Header("Pendurum Line Settings")]
    public LineRenderer lineBack;
    public LineRenderer lineFront;

    [Header("Sfx Settings")]
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    /// <summary>
    /// Cached in Start for ShaderUpdate's material swaps.
    /// </summary>
    private Renderer render;

    /// <summary>
    /// Shuffled in place and spawned as one debris piece each when the dead body hits terrain; the
    /// array length also sets the debris spread in Action_Debris.
    /// </summary>
    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    //Draw the sprite's collision boxes through the editor.
    private void OnDrawGizmosSelected()
    {
        // Each box whose visible flag is set is drawn as four lines, its left, right, top and
        // bottom offsets added to the transform position; both boxes use the same red.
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

        //Attack
        if (hbAttack.visible)
        {
            Gizmos.color = new Color(0.75f, 0.00f, 0.00f, 1.00f);

            //Top
            lineStart.x = transform.position.x + hbAttack.left;
            lineEnd.x = transform.position.x + hbAttack.right;
            lineStart.y = transform.position.y + hbAttack.top;
            lineEnd.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Bottom
            lineStart.x = transform.position.x + hbAttack.left;
            lineEnd.x = transform.position.x + hbAttack.right;
            lineStart.y = transform.position.y + hbAttack.bottom;
            lineEnd.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Left
            lineStart.x = transform.position.x + hbAttack.left;
            lineEnd.x = transform.position.x + hbAttack.left;
            lineStart.y = transform.position.y + hbAttack.top;
            lineEnd.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);

            //Right
            lineStart.x = transform.position.x + hbAttack.right;
            lineEnd.x = transform.position.x + hbAttack.right;
            lineStart.y = transform.position.y + hbAttack.top;
            lineEnd.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(lineStart, lineEnd);
        }

        Gizmos.color = new Color(1.00f, 1.00f, 1.00f, 1.00f);

        Vector3 Position, Dimensions;

        Position.z = 0.0f;

        Dimensions.z = 1.0f;
        // The patrol cube spans patrolWidth and patrolHeight on each side of the transform,
        // matching what Levitate reaches; patrolWidth 64 gives a box 128 wide.
        Dimensions.y = patrolHeight * 2;
        Dimensions.x = patrolWidth * 2;

        Position.y = transform.position.y;
        Position.x = transform.position.x;

        Gizmos.DrawWireCube(Position, Dimensions);
    }

    private void Start()
    {
        //Store initial position
        start.x = transform.position.x;
        // The patrol is centred on this spawn point; Levitate adds its sine offsets to it every
        // frame.
        start.y = transform.position.y;

        //Set state to Default
        state = new FPObjectState(State_Default);

        //Set line
        lineBack = Instantiate(lineBack);
        // Instantiate gives this enemy its own line objects, so SetPosition in State_Default and
        // Destroy on KO act on these copies; the two positions are the hang point and the ball.
        lineBack.positionCount = 2;
        lineFront = Instantiate(lineFront);
        lineFront.positionCount = 2;

        //Set eye
        childEye = Instantiate(childEye);
        childEye.parentObject = this;

        //Set child to self
        childBall = Instantiate(childBall);
        childBall.parentObject = this;

        // Looked up once here; ShaderUpdate checks for a renderer again before each swap.
        render = GetComponentInParent<Renderer>();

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
            // Counts down in stage time; the KO branch sets it to 20.
            invincibility = invincibility - FPStage.deltaTime;
        }

        //Manage state, after the stage is done loading.
        if (FPStage.objectsRegistered)
        {
            if (state != null)
            {
                // Nothing moves until FPStage reports the objects registered; the current state
                // then runs once per frame.
                state();
            }
        }

        //Update Facing Direction
        if (direction == FPDirection.FACING_LEFT)
        {
            // scale.x mirrors the body: -1 when facing left, 1 otherwise.
            scale.x = -1.0f;
        }
        else
        {
            scale.x = 1.0f;
        }
    }

    /// <summary>
    /// Applies DamageCheck's result: a hit starts a 2-unit flash, a KO hands over to State_Death, a
    /// freeze hands over to State_Frozen, and any other result changes nothing.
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
                FPAudio.PlaySfx(sfxKO);

                //Destroy both lines that connect to the ball
                if (lineBack != null)
                    Destroy(lineBack.gameObject);
                if (lineFront != null)
                    Destroy(lineFront.gameObject);

                //Release ball to flee
                if (childBall != null)
                {
                    // The lines are destroyed because only State_Default moves them; the ball is
                    // unlinked and given half the body's velocity so it carries on by itself.
                    childBall.detachFromParent = true;
                    childBall.parentObject = null;

                    childBall.velocity.x = velocity.x * 0.5f;
                    childBall.velocity.y = velocity.y * 0.5f;
                }

                //Set state to destroyed
                state = new FPObjectState(State_Death);
                // Kept active so State_Death runs until the body reaches terrain.
                activationMode = FPActivationMode.ALWAYS_ACTIVE;

                //Give some invincibility before the quadruple cooldown
                invincibility = 20.0f;

                break;

            //Freeze
            case FROZEN:
                // Freezing leaves one point of health and hands control to State_Frozen.
                health = 1f;
                state = new FPObjectState(State_Frozen);
                break;
        }
    }

    /// <summary>
    /// While flashTime is positive it counts down and the flash material is applied once; when it
    /// runs out the default material is restored once. Both branches first need a renderer on this
    /// object or a parent.
    /// </summary>
    private void ShaderUpdate()
    {
        //Flinch shader
        if (this != null)
        {
            if (flashTime > 0.0f && GetComponentInParent<Renderer>() != null)
            {
                flashTime -= FPStage.deltaTime;
                //Initialize white flash
                if (!flashing)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH]; //FlashWhite
                    flashing = true;
                }
            }
            else if (flashing && GetComponentInParent<Renderer>() != null)
            {
                //End white flash
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];  //Default
                flashing = false;
            }
        }
    }

    /// <summary>
    /// One normal frame: advance genericTimer, move the body, and, while the ball exists, swing it,
    /// redraw the lines, rebuild hbAttack, aim the eye and hurt players; damage and flash handling
    /// come last.
    /// </summary>
    private void State_Default()
    {
        genericTimer += ballSpeed * FPStage.deltaTime;

        // Levitate sets position outright from the start point, which is why the swing offset
        // added below does not build up across frames.
        Levitate();

        //Process indipendent ball too
        if (childBall != null)
        {
            // 360 / 360 is integer 1, so each factor is pi/180, degrees to radians. The inner sine
            // of genericTimer, plus a phase of 90, times ballAmplitude gives the swing angle in
            // degrees; its sine and cosine place the ball ballDistance from a hang point 30 below
            // the body. With ballDistance 60 a 45-degree swing gives xOffset about 42.4 and
            // yOffset about -72.4; at 0 degrees they are 0 and -90.
            childBall.xOffset = Mathf.Sin(360 / 360 * 3.14159265f / 180.0f * (Mathf.Sin(360 / 360 * 3.14159265f / 180.0f * genericTimer + 90) * ballAmplitude)) * ballDistance;
            childBall.yOffset = Mathf.Cos(360 / 360 * 3.14159265f / 180.0f * (Mathf.Sin(360 / 360 * 3.14159265f / 180.0f * genericTimer + 90) * ballAmplitude)) * -ballDistance - 30;

            //Back arm (node->child), set copy of
            Vector3 chainStart = transform.position + new Vector3(0, -30, 2.0f);
            // Both strokes run from the hang point 30 below the body to the ball, the back one at
            // z 2 and the front one at z 1.
            lineBack.SetPosition(0, chainStart);
            lineBack.SetPosition(1, transform.position + new Vector3(childBall.xOffset, childBall.yOffset, 2.0f));
            // Widths pulse at 35 and 85 times the genericTimer rate: the back line stays between 9
            // and 15, the front line between 3 and 7.
            lineBack.startWidth = Mathf.Sin(360 / 360 * 3.14159265f / 180.0f * genericTimer * 35f) * 3 + 12;
            lineBack.endWidth = Mathf.Sin(360 / 360 * 3.14159265f / 180.0f * genericTimer * 85f) * 3 + 12;

            //Front arm (child->node), copy of
            lineFront.SetPosition(0, transform.position + new Vector3(0, -30, 1.0f));
            lineFront.SetPosition(1, transform.position + new Vector3(childBall.xOffset, childBall.yOffset, 1.0f));
            lineFront.startWidth = Mathf.Sin(360 / 360 * 3.14159265f / 180.0f * genericTimer * 35f) * 2 + 5;
            lineFront.endWidth = Mathf.Sin(360 / 360 * 3.14159265f / 180.0f * genericTimer * 85f) * 2 + 5;

            // Offset the position by the ball's swing.
            position.y += (-childBall.yOffset - ballDistance) * -0.5f;

            //Set ball hitbox
            hbAttack.left = childBall.xOffset - 12;
            // Just above, the body was shifted by -0.5 times (-yOffset - ballDistance): with the
            // ball straight down that is 30, so the body dips 15 and rises back as the ball swings
            // out. The attack box is 24 by 24 centred on the ball's offset.
            hbAttack.right = childBall.xOffset + 12;
            hbAttack.bottom = childBall.yOffset - 12;
            hbAttack.top = childBall.yOffset + 12;
            hbAttack.enabled = true;
            hbAttack.visible = true;

            //Using orb method...
            FPBaseObject obj = null;
            // Starts high so the first player within 10000 horizontally sets the eye; later
            // players take over only when horizontally closer.
            float closestX = 10000;
            // FPStage.ForEach hands each registered player to obj in turn; each is used for eye
            // tracking and tested for contact with the ball.
            while (FPStage.ForEach(FPPlayer.classID, ref obj))
            {
                FPPlayer targetPlayer = (FPPlayer)obj;

                //Eye tracking
                float conversionFactor = 5f;
                float playerDistanceX = Mathf.Abs(obj.position.x - position.x);

                if (playerDistanceX < closestX)
                {
                    closestX = playerDistanceX;
                    // dy is this object's y minus the player's and the eye's yOffset is negated,
                    // so the eye moves 5 units toward the player: a player straight to the right
                    // gives (5, 0), one straight below gives (0, -5).
                    float dy = position.y - obj.position.y;
                    float dx = obj.position.x - position.x;
                    float rad = Mathf.Atan2(dy, dx);

                    if (childEye != null)
                    {
                        childEye.xOffset = Mathf.Cos(rad) * conversionFactor;
                        childEye.yOffset = Mathf.Sin(rad) * -conversionFactor;
                    }
                }

                //Damage Player
                if (FPCollision.CheckOOBB(this, hbAttack, obj, targetPlayer.hbTouch) && targetPlayer.invincibilityTime <= 0.0f)
                {
                    // While the boxes overlap and the player is not invincible, 0.5 is added to
                    // the player's pending damage every frame.
                    targetPlayer.healthDamage += 0.5f;
                    targetPlayer.Action_HitSpark(this);
                }
            }
        }
        else
        {
            // With no ball there is nothing to hit with, so the attack box is disabled.
            hbAttack.enabled = false;
        }

        if (genericTimer >= 360)
        {
            // Subtracting 360 keeps the phase small with no jump in motion, since every sine here
            // uses genericTimer times 1, 35 or 85 degrees and 360 of those is whole turns.
            genericTimer = genericTimer - 360;
        }

        InteractWithObjects();

        ShaderUpdate();
    }

    //Floaty function to not repeat code
    private void Levitate()
    {
        //Horizontal movement
        patrolOffsetX += FPStage.deltaTime * patrolSpeedX;

        // The wrap keeps the phase bounded and sine has the same value either side of it. With
        // patrolWidth 40 and phase 90, position.x lands 40 right of start.x.
        if (patrolOffsetX >= 360.0f)
            patrolOffsetX -= 360.0f;

        // Update position.
        position.x = start.x + (Mathf.Sin(((3.141592f / 180.0f) * patrolOffsetX)) * patrolWidth);

        //Vertical movement
        patrolOffsetY += FPStage.deltaTime * patrolSpeedY;

        if (patrolOffsetY >= 360.0f)
            patrolOffsetY -= 360.0f;

        // Vertical motion works the same way with its own speed and height.
        position.y = start.y + (Mathf.Sin(((3.141592f / 180.0f) * patrolOffsetY)) * patrolHeight);
    }

    /// <summary>
    /// Builds the front and back ice blocks on the first frame with a positive freezeTimer and sets
    /// frozen so they are built only once; damage and flash handling keep running while frozen.
    /// </summary>
    private void State_Frozen()
    {
        if (!frozen && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;
            frozen = true;
        }

        InteractWithObjects();

        ShaderUpdate();
    }

    private void State_Death()
    {
        //Gravity
        velocity.y -= 0.3f * FPStage.deltaTime;

        // Falls under gravity of 0.3 per unit of stage time and spins by deathSpinSpeed each
        // frame, not scaled by deltaTime.
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        angle -= deathSpinSpeed;

        //Damage Check
        switch (DamageCheck())
        {
            //Flinch
            case KILLED:
                // A further kill while falling only replays the flash and sound and clears frozen;
                // a freeze sends the body back to State_Frozen.
                flashTime = 2f;
                FPAudio.PlaySfx(sfxKO);

                frozen = false;
                break;

            //Freeze
            case FROZEN:
                health = 1f;
                state = new FPObjectState(State_Frozen);
                break;
        }

        //Take care of explosive properties
        if (FPCollision.CheckTerrainCircle(this, 24f))
        {
            //Before we do anything, randomize it since thats not happening normally
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                // Fisher-Yates shuffle: each slot swaps with a random slot at or after it, since
                // Random.Range with ints excludes the maximum, so every ordering is equally likely
                // and each sprite still appears once.
                Sprite temp = debrisSprites[i];
                int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randomIndex];
                debrisSprites[randomIndex] = temp;
            }

            // Release. The Sprites debris.
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                // Each index spawns once; the index also picks the piece's horizontal lane in
                // Action_Debris.
                Action_Debris(i);
            }

            //Top Release. Release the Fruit Crystals.
            Action_ReleaseCrystals();

            //Create and release the core
            ItemCore itemCore = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
            // The core starts in its released state, moving up at 5 with a fifth of the body's
            // horizontal speed.
            itemCore.state = itemCore.State_Released;
            itemCore.velocity.x = velocity.x * 0.2f;
            itemCore.velocity.y = 5f;

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            // The eye goes with the body; the ball was already released at KO.
            Destroy(childEye.gameObject);
            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    /// <summary>
    /// The loop runs at 55, 90 and 125 degrees, launching three crystals in an upward fan at speed
    /// 5 each; 0.017453292 is pi/180.
    /// </summary>
    private void Action_ReleaseCrystals()
    {
        // R.Crystals only release on top
        for (float angle = 55.0f; angle <= 125.0f; angle += 35.0f)
        {
            ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
            crystal.state = crystal.State_Released;
            crystal.velocity.x = Mathf.Cos(angle * 0.017453292f) * 5.0f;
            crystal.velocity.y = Mathf.Sin(angle * 0.017453292f) * 5.0f;
        }
    }

    //Release a debris from the sprite sheet.
    private void Action_Debris(int sprite)
    {
        Debris temp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Screen shake is only raised to at least 10, never lowered.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
        // Horizontal speed is a random plus or minus 8 around a lane centre of (sprite + 0.5) * 16
        // / length - 8; with four sprites the centres are -6, -2, 2 and 6, fanning the pieces left
        // to right. Upward speed drops by 0.75 per unit of sideways speed.
        temp.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
        temp.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(temp.velocity.x) * 0.75f;
        temp.gravityStrength = -0.7f;
        temp.debrisSprite = debrisSprites[sprite];
        temp.playSound = true;
    }
}
