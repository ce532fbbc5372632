/*
 * Implements a key block that slides when hit, bounces off walls, carries players standing on it,
 * and locks into its parentDoor once it reaches the door's x. An attack that DamageCheck reports
 * as KILLED becomes a shove: the block gets a minimum speed and its health is set back to 1. Each
 * frame State_Default moves the block with Process360Movement and shifts riding players by the
 * same amount. It also resolves solid collision when tagged Terrain Solid, tests for the door, and
 * emits a LinePulse while resting. On reaching the door the block snaps to the door's x,
 * increments keysCollected and switches to the empty State_Door.
 */
using UnityEngine;
public class ASBlockDoorKey : FPBase360Enemy
{
    public new static int classID;
    [Header("Key Settings")]
    public ASBlockDoor parentDoor;
    public Sprite[] sprites;
    [Header("Sfx Settings")]
    public AudioClip sfxHit;
    public AudioClip sfxDoor;
    private SpriteRenderer spriteRenderer;
    private float pulseTimer;
    private float wallCollisionTimer;
    private Collider2D colliderPlatform;
    [HideInInspector]
    public FPHitBox hbSolid;
    void Start()
    {
        state = State_Default;
        spriteRenderer = GetComponent<SpriteRenderer>();
        colliderPlatform = GetComponent<Collider2D>();
        // A solid hitbox exists only for blocks tagged Terrain Solid; it mirrors the BoxCollider2D
        // in local space.
        if (tag == "Terrain Solid")
        {
            BoxCollider2D tCollider = GetComponent<BoxCollider2D>();
            hbSolid.top = (tCollider.size.y * 0.5f) + tCollider.offset.y;
            hbSolid.bottom = (tCollider.size.y * -0.5f) + tCollider.offset.y;
            hbSolid.right = (tCollider.size.x * 0.5f) + tCollider.offset.x;
            hbSolid.left = (tCollider.size.x * -0.5f) + tCollider.offset.x;
            hbSolid.enabled = true;
        }
        base.Start();
        //register object type
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }
    void Update()
    {
        // Invincibility counts down even before stage objects are registered.
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;
        //run object state
        if (FPStage.objectsRegistered)
            if (state != null)
                state();
    }
    void InteractWithObjects()
    {
        switch (DamageCheck())
        {
            case DAMAGED:
                break;
            // Speeds between 0.1 and 4 in the facing direction are raised to 4, faster speeds are
            // kept, and near-zero or opposite speeds are left unchanged.
            case KILLED:
                FPAudio.PlaySfx(sfxHit);
                if (direction == FPDirection.FACING_RIGHT)
                {
                    if (velocity.x > 0.1f && velocity.x < 4.0f)
                        velocity.x = 4.0f;
                }
                else
                {
                    if (velocity.x < -0.1f && velocity.x > -4.0f)
                        velocity.x = -4.0f;
                }
                health = 1.0f;
                activationMode = FPActivationMode.XY_RANGE;
                break;
            case FROZEN:
                break;
        }
    }
    void State_Default()
    {
        Vector2 oldPosition = position;
        //Check surrounding collisions
        InteractWithObjects();
        //Basic movement
        onGround = false;
        // Vertical velocity is zeroed before movement every frame.
        velocity.y = 0;
        //Slowly lose X velocity
        if (direction == FPDirection.FACING_RIGHT)
            velocity.x = Mathf.Max(velocity.x - (0.2f * FPStage.deltaTime), 0.0f);
        else
            velocity.x = Mathf.Min(velocity.x + (0.2f * FPStage.deltaTime), 0.0f);
        // On a wall hit, speed is reversed and raised to at least 5 in size, so -2 becomes 5; the
        // 5-unit cooldown keeps the same wall from flipping it again immediately.
        if (wallCollisionTimer > 0)
        {
            wallCollisionTimer -= FPStage.deltaTime;
        }
        else if (colliderWall != null)
        {
            velocity.x = -velocity.x;
            if (velocity.x < 0)
                velocity.x = Mathf.Min(velocity.x, -5);
            else if (velocity.x > 0)
                velocity.x = Mathf.Max(velocity.x, 5);
            wallCollisionTimer = 5;
        }
        Process360Movement();
        //activate on moving platforms
        oldPosition.x -= position.x;
        oldPosition.y -= position.y;
        FPBaseObject player = null;
        while (FPStage.ForEach(FPPlayer.classID, ref player))
        {
            FPPlayer fpPlayer = (FPPlayer)player;
            if (fpPlayer.colliderGround == colliderPlatform)
            {
                fpPlayer.position.x -= oldPosition.x;
                fpPlayer.position.y -= oldPosition.y;
                // The rider's platform velocity is half of this frame's movement.
                fpPlayer.currentPlatformVelocity = oldPosition * -0.5f;
            }
            else if (fpPlayer.colliderWall == colliderPlatform)
            {
                fpPlayer.position.x -= oldPosition.x;
            }
            else if (fpPlayer.colliderRoof == colliderPlatform)
            {
                fpPlayer.position.y -= oldPosition.y;
            }
            // Players in the KO state pass through the solid box.
            if (tag == "Terrain Solid" && fpPlayer.state != fpPlayer.State_KO)
            {
                switch (FPCollision.SolidAABB(this, hbSolid, player, fpPlayer.hbTouch))
                {
                    // SolidAABB results: 1 lands the player on top, 2 and 3 are side contacts that
                    // stop horizontal motion, and 4 hits the underside and cancels upward speed.
                    case 1:
                        fpPlayer.onGround = true;
                        fpPlayer.groundAngle = 0;
                        fpPlayer.mustRotate = true;
                        fpPlayer.velocity.y = 0;
                        break;
                    case 2: //Left
                    case 3: //Right
                        fpPlayer.groundVel = 0;
                        fpPlayer.velocity.x = 0;
                        break;
                    case 4:
                        if (fpPlayer.velocity.y > 0)
                            fpPlayer.velocity.y = 0;
                        break;
                }
            }
        }
        //Test for door
        if (parentDoor != null)
        {
            // The key counts as arrived when it reaches or passes the door's x, from the left for
            // a left-facing door and from the right for a right-facing one.
            if ((parentDoor.direction == FPDirection.FACING_LEFT && position.x >= parentDoor.position.x) ||
                    (parentDoor.direction == FPDirection.FACING_RIGHT && position.x <= parentDoor.position.x))
            {
                //Close the deal
                velocity.x = 0;
                position.x = parentDoor.position.x;
                transform.position = new Vector3(parentDoor.position.x, transform.position.y, transform.position.z);
                spriteRenderer.sprite = sprites[1];
                state = State_Door;
                FPAudio.PlaySfx(sfxDoor);
                // Each key adds one to the count, and switching to State_Door keeps it from adding
                // again.
                parentDoor.keysCollected++;
            }
        }
        // The pulse timer advances only while the block is nearly still; after a pulse it restarts
        // at -60, so pulses come every 120 time units of rest.
        if (Mathf.Abs(velocity.x) < 0.1f)
            pulseTimer += FPStage.deltaTime;
        if (pulseTimer > 60)
        {
            pulseTimer = -60;
            LinePulse pulse = (LinePulse)FPStage.CreateStageObject(LinePulse.classID, position.x, position.y);
            pulse.spawnCrystals = false;
            pulse.maxRadius = 200;
            pulse.line.startWidth = 2;
            pulse.line.endWidth = 2;
        }
    }
    void State_Door()
    {
    }
}
