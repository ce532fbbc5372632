/*
 * A solid block players can shove sideways and that falls under its own gravity when unsupported.
 * Update clears the block's own ground speed, applies gravity or stops, and runs
 * Process360Movement inherited from FPBase360. When grounded and tagged "Terrain Solid", it checks
 * each player against a slightly wider push box and moves block and player together when the
 * player presses into it. Otherwise it carries riders and pushes players out of its solid box,
 * like a platform. A slam sound plays on the frame the block lands.
 */
using UnityEngine;

public class FPPushBlock : FPBase360
{
    public static int classID = 0;

    FPHitBox hbSolid;
    /// <summary>
    /// Built from the same BoxCollider2D as hbSolid, but 8 units shorter at top and bottom and 8
    /// units wider on each side. Example: a 32 by 32 box gives left -24, right 24, top 8, bottom
    /// -8.
    /// </summary>
    FPHitBox hbPush;

    [Header("Sfx Settings")]

    public AudioClip sfxPush;
    public AudioClip sfxSlam;

    /// <summary>
    /// Accumulates pushing time so the push sound repeats every 8 units of FPStage.deltaTime.
    /// </summary>
    float sfxTimer;

    Collider2D colliderBlock;

    void Start()
    {
        BoxCollider2D bc = GetComponent<BoxCollider2D>();
        hbSolid.top = bc.size.y * 0.5f + bc.offset.y;
        hbSolid.bottom = bc.size.y * -0.5f + bc.offset.y;
        hbSolid.right = bc.size.x * 0.5f + bc.offset.x;
        hbSolid.left = bc.size.x * -0.5f + bc.offset.x;
        hbSolid.enabled = true;

        hbPush.top = bc.size.y * 0.5f + bc.offset.y - 8f;
        hbPush.bottom = bc.size.y * -0.5f + bc.offset.y + 8f;
        hbPush.right = bc.size.x * 0.5f + bc.offset.x + 8f;
        hbPush.left = bc.size.x * -0.5f + bc.offset.x - 8f;
        hbPush.enabled = true;

        // Starting with both flags set means the block begins as resting, which keeps the landing
        // check at the end of Update quiet at the start.
        onGroundLastFrame = true;
        onGround = true;

        colliderBlock = GetComponent<Collider2D>();

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    void Update()
    {
        Vector2 oldPos = position;
        // Clearing groundVel and angle every frame means the block never slides or tilts on its
        // own. Only the push code below moves it sideways.
        groundVel = 0f;
        angle = 0f;

        if (onGround)
        {
            velocity.x = 0;
            velocity.y = 0;
        }
        else
        {
            // In the air, horizontal speed is cut to 1% each frame.
            velocity.x *= 0.01f;

            // Gravity adds -0.375 per deltaTime, capped at a fall speed of -24.
            velocity.y += -0.375f * FPStage.deltaTime;
            if (velocity.y < -24f) velocity.y = -24f;
        }

        Process360Movement();

        oldPos.x -= position.x;
        oldPos.y -= position.y;

        FPBaseObject baseObject = null;
        FPPlayer player;

        if (onGround && tag == "Terrain Solid")
        {
            velocity.x = 0f;
            velocity.y = 0f;
            
            while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
            {
                player = (FPPlayer)baseObject;

                // The player must be on the ground with pushTimer at 2 or more before the block
                // responds. Each successful push step adds another 2.
                if (FPCollision.CheckOOBB(this, hbPush, baseObject, player.hbTouch) && player.onGround && player.pushTimer >= 2f)
                {
                    if (player.input.right)
                    {
                        // The tiny ground speed lets Process360Movement check for a wall in the
                        // push direction before the block actually moves, and groundVel is reset
                        // straight away.
                        groundVel = 0.0001f;
                        Process360Movement();
                        groundVel = 0f;
                        
                        if (colliderWall == null)
                        {
                            // The block moves 2 units per deltaTime. The player below is given a
                            // ground speed of 2 so both advance together.
                            position.x += 2f * FPStage.deltaTime;

                            player.pushTimer += 2f;

                            sfxTimer += FPStage.deltaTime;
                            if (sfxTimer > 8f)
                            {
                                sfxTimer -= 8f;
                                FPAudio.PlaySfx(sfxPush);
                            }

                            player.groundVel = 2f;
                            player.Process360Movement();
                        }
                    }
                    else if (player.input.left)
                    {
                        groundVel = -0.0001f;
                        Process360Movement();
                        groundVel = 0f;
                        
                        if (colliderWall == null)
                        {
                            position.x += -2f * FPStage.deltaTime;

                            player.pushTimer += 2f;

                            sfxTimer += FPStage.deltaTime;
                            if (sfxTimer > 8f)
                            {
                                sfxTimer -= 8f;
                                FPAudio.PlaySfx(sfxPush);
                            }

                            player.groundVel = -2f;
                            player.Process360Movement();
                        }
                    }

                    // Whether or not a push happened, the player's horizontal speed is zeroed and
                    // the block is set as the player's wall.
                    player.groundVel = 0f;
                    player.velocity.x = 0f;
                    player.colliderWall = colliderBlock;
                }
            }

            groundVel = 0f;
        }
        else
        {
            // Used when the block is airborne or not tagged "Terrain Solid": riders move with the
            // block's fall and players are pushed out of hbSolid.
            while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
            {
                player = (FPPlayer)baseObject;

                if (player.colliderGround == colliderBlock)
                {
                    player.position.x -= oldPos.x;
                    player.position.y -= oldPos.y;
                }

                if (tag == "Terrain Solid" && player.state != player.State_KO)
                {
                    switch (FPCollision.SolidAABB(this, hbSolid, baseObject, player.hbTouch))
                    {
                        case 1: //Top
                            player.onGround = true;
                            player.groundAngle = 0f;
                            player.mustRotate = true;
                            player.velocity.y = 0f;
                            break;
                        case 2:
                        case 3: //Sides
                            player.groundVel = 0f;
                            player.velocity.x = 0f;
                            break;
                        case 4: //Bottom
                            if (player.velocity.y > 0f) player.velocity.y = 0f;
                            break;
                    }
                }
            }
        }

        // The slam sound plays only on a change from airborne last frame to grounded now.
        if (!onGroundLastFrame && onGround) FPAudio.PlaySfx(sfxSlam);
    }
}
