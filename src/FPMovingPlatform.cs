/*
 * Moves a platform around its starting point and carries players standing on it. The angle comes
 * from the shared FPStage.platformTimer, or for weight-activated platforms from a local timer held
 * between 0 and 180. A player standing on the platform counts that timer down, and leaving lets it
 * count back up. Each Update turns the angle into a position for the chosen path: line, ellipse,
 * pendulum arc or the LinearCos-driven line. It then shifts every player whose ground collider is
 * this platform by the same step. For objects tagged "Terrain Solid" it also pushes each player
 * out of a solid box built from the BoxCollider2D. OnDrawGizmos previews the path in the editor.
 */
using UnityEngine;

public class FPMovingPlatform : FPBaseObject
{
    public static int classID = 0;

    [Header("Platform Movement Settings")]

    public FPPlatformTypes platformType;
    /// <summary>
    /// Multiplies the timer, so it sets how many degrees the angle advances per timer unit.
    /// </summary>
    public float platformSpeed = 1;

    /// <summary>
    /// Half the travel distance on each axis. The sine and cosine terms swing between -1 and 1
    /// around pivotPos.
    /// </summary>
    public float amplitudeX;
    public float amplitudeY;
    /// <summary>
    /// Degrees added to the angle, which lets platforms sharing the stage timer move out of phase.
    /// </summary>
    public float angleOffset;

    public bool weightActivated;
    /// <summary>
    /// Time, in FPStage.deltaTime units, before the standing state may switch back to unweighted
    /// once a player steps off.
    /// </summary>
    public float weightDelay = 2f;

    /// <summary>
    /// World position captured in Start. Every path is computed as an offset from it.
    /// </summary>
    Vector2 pivotPos;

    [HideInInspector]
    public float platformAngle;

    Collider2D colliderPlatform;
    Vector2 playerVelocity;
    float weightTimer;
    /// <summary>
    /// Used only when weightActivated. It is clamped to 0..180 and counts down while playerWeight
    /// is set and up while it is clear.
    /// </summary>
    float genericTimer;
    bool playerWeight;

    /// <summary>
    /// Filled in only for objects tagged "Terrain Solid", matching the only place it is used.
    /// </summary>
    FPHitBox hbSolid;
    
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 1, 0.75f);
        Vector3 gPos;
        Vector3 gPos2;
        float xRotPos;

        Sprite spr = GetComponent<SpriteRenderer>().sprite;

        switch (platformType)
        {
            case FPPlatformTypes.LINEAR:
            case FPPlatformTypes.LINEAR_HARD:
                gPos.z = 0;
                gPos2.z = 0;

                // The two ends sit at pivot minus and plus amplitude, which are the extremes the
                // sine-based line reaches.
                gPos.x = transform.position.x - amplitudeX;
                gPos.y = transform.position.y - amplitudeY;
                gPos2.x = transform.position.x + amplitudeX;
                gPos2.y = transform.position.y + amplitudeY;

                Gizmos.DrawLine(gPos, gPos2);

                if (spr != null)
                {
                    Gizmos.DrawWireCube(gPos, new Vector3(spr.rect.width, spr.rect.height, 0f));
                    Gizmos.DrawWireCube(gPos2, new Vector3(spr.rect.width, spr.rect.height, 0f));
                }
                break;

            case FPPlatformTypes.CIRCULAR:

                xRotPos = 0f;

                gPos.z = 0;
                gPos2.x = 0;
                gPos2.y = 0;
                gPos2.z = 0;

                // Sixteen 22.5° segments cover the full 360° ellipse. A sprite outline is drawn
                // after every four segments, at 90°, 180°, 270° and 360°.
                for (int i = 0; i < 4; i++)
                {
                    for (int r = 0; r < 4; r++)
                    {
                        gPos.x = Mathf.Cos(xRotPos * 0.017453292f) * amplitudeX + transform.position.x;
                        gPos.y = Mathf.Sin(xRotPos * 0.017453292f) * amplitudeY + transform.position.y;

                        xRotPos += 22.5f;

                        gPos2.x = Mathf.Cos(xRotPos * 0.017453292f) * amplitudeX + transform.position.x;
                        gPos2.y = Mathf.Sin(xRotPos * 0.017453292f) * amplitudeY + transform.position.y;

                        Gizmos.DrawLine(gPos, gPos2);
                    }

                    if (spr != null) Gizmos.DrawWireCube(gPos2, new Vector3(spr.rect.width, spr.rect.height, 0f));
                }

                break;

            case FPPlatformTypes.PENDULUM:

                // Starting at 180° and drawing eight segments traces only the lower half of the
                // ellipse, from (-amplitudeX, 0) to (amplitudeX, 0). That is the arc the pendulum
                // swings along.
                xRotPos = 180f;

                gPos.z = 0;
                gPos2.x = 0;
                gPos2.y = 0;
                gPos2.z = 0;

                gPos.x = Mathf.Cos(xRotPos * 0.017453292f) * amplitudeX + transform.position.x;
                gPos.y = Mathf.Sin(xRotPos * 0.017453292f) * amplitudeY + transform.position.y;

                if (spr != null) Gizmos.DrawWireCube(gPos, new Vector3(spr.rect.width, spr.rect.height, 0f));

                for (int i = 0; i < 2; i++)
                {
                    for (int r = 0; r < 4; r++)
                    {
                        gPos.x = Mathf.Cos(xRotPos * 0.017453292f) * amplitudeX + transform.position.x;
                        gPos.y = Mathf.Sin(xRotPos * 0.017453292f) * amplitudeY + transform.position.y;

                        xRotPos += 22.5f;

                        gPos2.x = Mathf.Cos(xRotPos * 0.017453292f) * amplitudeX + transform.position.x;
                        gPos2.y = Mathf.Sin(xRotPos * 0.017453292f) * amplitudeY + transform.position.y;

                        Gizmos.DrawLine(gPos, gPos2);
                    }

                    if (spr != null) Gizmos.DrawWireCube(gPos2, new Vector3(spr.rect.width, spr.rect.height, 0f));
                }

                break;
        }
    }

    void Start()
    {
        pivotPos.x = transform.position.x;
        pivotPos.y = transform.position.y;

        colliderPlatform = GetComponent<Collider2D>();

        if (tag == "Terrain Solid")
        {
            BoxCollider2D bc = GetComponent<BoxCollider2D>();
            // Example: size (64, 16) with offset (0, 4) gives top 12, bottom -4, right 32, left
            // -32.
            hbSolid.top = bc.size.y * 0.5f + bc.offset.y;
            hbSolid.bottom = bc.size.y * -0.5f + bc.offset.y;
            hbSolid.right = bc.size.x * 0.5f + bc.offset.x;
            hbSolid.left = bc.size.x * -0.5f + bc.offset.x;
            hbSolid.enabled = true;
        }

        // A weight-activated platform starts at 180, the top of the timer range, and only moves
        // back toward 0 while weighted.
        if (weightActivated) genericTimer = 90f + 90f;

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
    
    void Update()
    {
        // Snapshot before moving, used later to work out how far riders must be carried.
        Vector2 oldPos = position;

        // Example: platformTimer 90, platformSpeed 1, angleOffset 0 gives 90°.
        if (!weightActivated) platformAngle = FPStage.platformTimer * platformSpeed + angleOffset;
        else
        {
            if (playerWeight)
            {
                // The compound assignment updates genericTimer first, then Max holds it at 0.
                genericTimer = Mathf.Max(genericTimer -= platformSpeed * FPStage.deltaTime, 0f);
                platformAngle = genericTimer + angleOffset;
            }
            else
            {
                genericTimer = Mathf.Min(genericTimer += platformSpeed * FPStage.deltaTime, 90f + 90f);
                platformAngle = genericTimer + angleOffset;
            }
        }

        switch(platformType)
        {
            case FPPlatformTypes.LINEAR:

                       // Both axes use the same sine, so the platform slides along a straight
                       // line. Example: angle 30°, amplitudeX 64 gives floor(32) = 32 units right
                       // of the pivot. Flooring keeps positions on whole units.
                       position.x = Mathf.Floor(Mathf.Sin(platformAngle * 0.017453292f) * amplitudeX);
                       position.x += pivotPos.x;

                       position.y = Mathf.Floor(Mathf.Sin(platformAngle * 0.017453292f) * amplitudeY);
                       position.y += pivotPos.y;
                break;

            case FPPlatformTypes.CIRCULAR:

                // Cosine on x and sine on y trace an ellipse with radii amplitudeX and amplitudeY.
                position.x = Mathf.Floor(Mathf.Cos(platformAngle * 0.017453292f) * amplitudeX);
                        position.x += pivotPos.x;

                        position.y = Mathf.Floor(Mathf.Sin(platformAngle * 0.017453292f) * amplitudeY);
                        position.y += pivotPos.y;
                break;

            case FPPlatformTypes.PENDULUM:

                // The angle's sine is scaled to a swing of ±90°. With x from the sine and y from
                // the negated cosine, a swing of 0 puts the platform amplitudeY below the pivot.
                // Example: angle 90° gives a swing of 90°, so x = amplitudeX and y = 0.
                float rotPos = Mathf.Sin(platformAngle * 0.017453292f) * 90f;

                        position.x = Mathf.Floor(Mathf.Sin(rotPos * 0.017453292f) * amplitudeX);
                        position.x += pivotPos.x;

                        position.y = Mathf.Floor(Mathf.Cos(rotPos * 0.017453292f) * -amplitudeY);
                        position.y += pivotPos.y;
                break;

            case FPPlatformTypes.LINEAR_HARD:

                // Uses FPStage.LinearCos with the angle shifted by 90°, applied to both axes so
                // the motion stays on a line.
                position.x = Mathf.Floor(FPStage.LinearCos((platformAngle + 90f) * 0.017453292f) * amplitudeX);
                position.x += pivotPos.x;

                position.y = Mathf.Floor(FPStage.LinearCos((platformAngle + 90f) * 0.017453292f) * amplitudeY);
                position.y += pivotPos.y;

                break;
        }
        
        if (weightTimer > 0f) weightTimer -= FPStage.deltaTime;

        // oldPos now holds old minus new, so subtracting it below moves riders forward by this
        // frame's displacement.
        oldPos.x -= position.x;
        oldPos.y -= position.y;

        // Without a Collider2D, players can never report this platform as their ground, so the
        // rider and solid handling is skipped.
        if (colliderPlatform != null)
        {
            FPBaseObject baseObject = null;
            FPPlayer player;

            while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
            {
                player = (FPPlayer)baseObject;

                if (player.colliderGround == colliderPlatform)
                {
                    // Example: the platform moves 4 right, oldPos.x is -4, the rider moves 4 right
                    // and currentPlatformVelocity.x becomes 2, half the step.
                    player.position.x -= oldPos.x;
                    player.position.y -= oldPos.y;
                    player.currentPlatformVelocity = oldPos * -0.5f;

                    // The first frame with a rider sets the weight state and restarts the delay
                    // timer.
                    if (!playerWeight)
                    {
                        playerWeight = true;
                        weightTimer = weightDelay;
                    }
                }
                else if (playerWeight && weightTimer <= 0f)
                {
                    playerWeight = false;
                    weightTimer = weightDelay;
                }
                    
                // KO players are skipped, so they fall through the solid box.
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
    }
    
}
