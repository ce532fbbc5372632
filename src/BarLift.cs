/*
 * A hanging bar that sinks toward an end point under a player's weight and drifts back once
 * released. Update places the bar by blending its start position with start plus endPoint by
 * currentPos, a 0-to-1 fraction driven by accel. A player falling into barDimensions is snapped
 * into the hanging state below the bar. Hanging on the bar, or standing on its platform collider,
 * refreshes weightTimer through BarWeight. While weightTimer runs, accel climbs toward liftSpeed;
 * after it expires, accel falls toward -liftSpeed until the bar is home. The bar also carries
 * players standing on it, and pushes them out when tagged Terrain Solid.
 */
using UnityEngine;

public class BarLift : FPBaseObject
{
    public static int classID;

    public FPObjectState state;

    [Header("Lift Settings")]
    public FPChildSprite wheel;
    /// <summary>
    /// Offset from the start position, not an absolute point; at currentPos 1 the bar sits at start
    /// plus endPoint.
    /// </summary>
    public Vector2 endPoint;
    public float liftSpeed;
    /// <summary>
    /// Length of each weight period; BarWeight raises it to at least 1.
    /// </summary>
    public float weightCheckDelay;

    [Header("Bar Settings")]
    public FPHitBox barDimensions;
    /// <summary>
    /// Built in Start as 20-unit-wide strips at each end of the bar, reaching 20 beyond it
    /// vertically. A sliding player is stopped at these strips.
    /// </summary>
    FPHitBox barEdgeLeft;
    FPHitBox barEdgeRight;
    public bool allowSliding;
    public AudioClip sfxBar;

    /// <summary>
    /// Captured once in Start; every later position is interpolated from it, so moving the object
    /// afterward has no effect on the path.
    /// </summary>
    private Vector2 startPoint;

    private FPPlayer targetPlayer;
    /// <summary>
    /// Change in currentPos per time unit; clamped to plus or minus liftSpeed at the end of Update.
    /// </summary>
    private float accel = 0;
    /// <summary>
    /// 0 at the start point, 1 at start plus endPoint; always kept in that range.
    /// </summary>
    private float currentPos = 0;
    /// <summary>
    /// The bar's displacement over the current frame, passed on to a player who lets go.
    /// </summary>
    private Vector2 relativeSpeed;
    /// <summary>
    /// While positive, the bar keeps accelerating toward the end point.
    /// </summary>
    private float weightTimer = 0;
    private Collider2D colliderPlatform;

    /// <summary>
    /// Local-space copy of the BoxCollider2D bounds; only filled when the object is tagged Terrain
    /// Solid.
    /// </summary>
    private FPHitBox hbSolid;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0.75f, 0.5f);
        // Draws barDimensions as a translucent box centred on the midpoint of its edges.
        Gizmos.DrawCube(new Vector3((barDimensions.right + barDimensions.left) * 0.5f + transform.position.x, (barDimensions.top + barDimensions.bottom) * 0.5f + transform.position.y, transform.position.z),
                        new Vector3(barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 1, 1);
        Gizmos.DrawWireSphere(new Vector3(transform.position.x + endPoint.x, transform.position.y + endPoint.y, transform.position.z), 3);
    }

    // Start is called before the first frame update
    void Start()
    {
        // For example, with barDimensions left -64 and right 64, the left strip covers -64 to -44
        // and the right strip covers 44 to 64.
        barEdgeLeft.bottom = barDimensions.bottom - 20;
        barEdgeLeft.top = barDimensions.top + 20;
        barEdgeLeft.right = barDimensions.left + 20;
        barEdgeLeft.left  = barDimensions.left;
        barEdgeLeft.enabled = true;

        barEdgeRight.bottom = barDimensions.bottom - 20;
        barEdgeRight.top = barDimensions.top + 20;
        barEdgeRight.right = barDimensions.right;
        barEdgeRight.left = barDimensions.right - 20;
        barEdgeRight.enabled = true;

        barDimensions.enabled = true;
        if (wheel != null)
        {
            wheel.parentObject = this;
        }

        startPoint.x = transform.position.x;
        startPoint.y = transform.position.y;

        colliderPlatform = GetComponent<Collider2D>();
        
        if (tag == "Terrain Solid")
        {
            BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
            // A 64 by 16 collider with zero offset gives a box of ±32 horizontally and ±8
            // vertically.
            hbSolid.top = boxCollider.size.y * 0.5f + boxCollider.offset.y;
            hbSolid.bottom = boxCollider.size.y * -0.5f + boxCollider.offset.y;
            hbSolid.right = boxCollider.size.x * 0.5f + boxCollider.offset.x;
            hbSolid.left = boxCollider.size.x * -0.5f + boxCollider.offset.x;
            hbSolid.enabled = true;
        }

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    // Update is called once per frame
    void Update()
    {
        // Saved before moving, so the frame's displacement can be computed below.
        Vector2 lastPos = position;

        // For example, accel 0.05 with deltaTime 1 advances currentPos by 0.05, so a full trip at
        // that speed takes 20 time units.
        currentPos = Mathf.Min(Mathf.Max(currentPos + accel * FPStage.deltaTime, 0), 1);
        relativeSpeed = position;
        position.x = startPoint.x * (1 - currentPos) + (startPoint.x + endPoint.x) * currentPos;
        position.y = startPoint.y * (1 - currentPos) + (startPoint.y + endPoint.y) * currentPos;
        // After the negation, relativeSpeed is the new position minus the old one.
        relativeSpeed = -(relativeSpeed - position);
        if (wheel != null)
        {
            // The wheel's angle follows the bar's x position, so it turns only when the bar moves
            // horizontally.
            wheel.angle = 360 - (position.x * 2) % 360;
        }

        // lastPos now holds old minus new, the negative of this frame's displacement, which is why
        // it is subtracted when carrying players.
        lastPos.x -= position.x;
        lastPos.y -= position.y;

        FPBaseObject objectPointer = null;
        while (FPStage.ForEach(FPPlayer.classID, ref objectPointer))
        {
            FPPlayer tempPlayer = (FPPlayer)objectPointer;
            if (FPCollision.CheckAABB(this, barDimensions, objectPointer, tempPlayer.hbTouch))
            {
                // Hurt or knocked-out players cannot grab the bar, nor can a player whose barTimer
                // is still positive.
                if (tempPlayer.state != new FPObjectState(tempPlayer.State_Hurt) &&
                    tempPlayer.state != new FPObjectState(tempPlayer.State_KO) &&
                    tempPlayer.barTimer <= 0)
                {
                    float barPosition;
                    // Milla's grab point is taken 12 units lower than other characters'.
                    if (tempPlayer.characterID == FPCharacterID.MILLA)
                    {
                        barPosition = tempPlayer.position.y - 12;
                    }
                    else
                    {
                        barPosition = tempPlayer.position.y;
                    }

                    // A grab needs downward motion and a grab point at least 32 below the bar top.
                    // The player is then placed 40 below the top. For example, with the bar at y
                    // 100 and top 8, a grab happens at barPosition 76 or less, and the player is
                    // set to y 68.
                    if (tempPlayer.velocity.y < 0 && barPosition <= position.y + barDimensions.top - 32)
                    {
                        tempPlayer.position.y = position.y + barDimensions.top - 8 - 32;
                        // Without sliding, both edge flags are set and the player is pinned to the
                        // bar's x. With sliding, the flags are cleared until an edge strip sets
                        // one again.
                        if (!allowSliding)
                        {
                            tempPlayer.hangingLeftEdge = true;
                            tempPlayer.hangingRightEdge = true;
                            tempPlayer.position.x = position.x;
                        }
                        else
                        {
                            tempPlayer.hangingLeftEdge = false;
                            tempPlayer.hangingRightEdge = false;
                        }

                        // The offset from the bar is what the edge strips clamp below.
                        tempPlayer.gimmickOffset.x = tempPlayer.position.x - position.x;
                        tempPlayer.gimmickOffset.y = tempPlayer.position.y - position.y;
                        tempPlayer.targetGimmick = this;
                        tempPlayer.state = new FPObjectState(tempPlayer.State_Hanging);
                        tempPlayer.SetPlayerAnimation("Hanging", 0, 0);
                        tempPlayer.onGround = false;
                        tempPlayer.jumpAbilityFlag = false;
                        tempPlayer.boostCount = 0;

                        FPAudio.PlaySfx(sfxBar);
                        tempPlayer.Action_StopSound();
                    }

                    // Runs for both newly grabbed and already hanging players. It refreshes the
                    // weight so the bar keeps sinking, and re-snaps the player to the moving bar's
                    // height.
                    if (tempPlayer.state == new FPObjectState(tempPlayer.State_Hanging))
                    {
                        BarWeight();
                        if (!allowSliding)
                        {
                            tempPlayer.position.x = position.x;
                        }
                        tempPlayer.position.y = position.y + barDimensions.top - 8 - 32;
                        // Remembered so that the bar's motion can be handed to this player once
                        // they stop hanging.
                        targetPlayer = tempPlayer;
                    }
                }
                else if (tempPlayer.state == new FPObjectState(tempPlayer.State_Hanging))
                {
                    if (tempPlayer.position.x > position.x + barDimensions.right || tempPlayer.position.x < position.x + barDimensions.left)
                    {
                        tempPlayer.state = new FPObjectState(tempPlayer.State_Hanging);
                        tempPlayer.genericTimer = 0;
                    }
                }
            }

            if (allowSliding)
            {
                if (FPCollision.CheckAABB(this, barEdgeRight, objectPointer, tempPlayer.hbTouch))
                {
                    // Clamps the offset to the inner side of the strip. For example, if the
                    // strip's left is 44 and the offset is 50, the offset becomes 44 and the
                    // right-edge flag is set.
                    if (tempPlayer.state == new FPObjectState(tempPlayer.State_Hanging) && tempPlayer.gimmickOffset.x > barEdgeRight.left)
                    {
                        tempPlayer.gimmickOffset.x = barEdgeRight.left;
                        tempPlayer.hangingRightEdge = true;
                    }
                }
                else if (FPCollision.CheckAABB(this, barEdgeLeft, objectPointer, tempPlayer.hbTouch))
                {
                    if (tempPlayer.state == new FPObjectState(tempPlayer.State_Hanging) && tempPlayer.gimmickOffset.x < barEdgeLeft.right)
                    {
                        tempPlayer.gimmickOffset.x = barEdgeLeft.right;
                        tempPlayer.hangingLeftEdge = true;
                    }
                }
            }

            if (colliderPlatform != null)
            {
                // A player standing on this collider is moved by the bar's displacement and given
                // half of it as platform velocity.
                if (tempPlayer.colliderGround == colliderPlatform)
                {
                    tempPlayer.position.x -= lastPos.x;
                    tempPlayer.position.y -= lastPos.y;
                    tempPlayer.currentPlatformVelocity = lastPos * -0.5f;

                    // If the player also touches a roof, the lift stops at once because
                    // weightTimer and accel are both zeroed.
                    if (tempPlayer.colliderRoof != null)
                    {
                        weightTimer = 0;
                        accel = 0;
                    }
                    else
                    {
                        BarWeight();
                    }
                }

                if (tag == "Terrain Solid")
                {
                    // The first touch after the weight timer expires only starts a new weight
                    // period; the solid push-out happens on later frames.
                    if (weightTimer <= 0 && FPCollision.CheckAABB(this, hbSolid, objectPointer, tempPlayer.hbTouch))
                    {
                        weightTimer = weightCheckDelay;
                        accel = 0;
                    }
                    else
                    {
                        if (tempPlayer.state != new FPObjectState(tempPlayer.State_KO))
                        {
                            // Result 1 lands the player, 2 and 3 cancel horizontal speed, and 4
                            // cancels upward speed; other results change nothing.
                            switch (FPCollision.SolidAABB(this, hbSolid, objectPointer, tempPlayer.hbTouch))
                            {
                                case 1:
                                    tempPlayer.onGround = true;
                                    tempPlayer.groundAngle = 0;
                                    tempPlayer.mustRotate = true;
                                    tempPlayer.velocity.y = 0;
                                    break;
                                case 2:
                                case 3:
                                    tempPlayer.groundVel = 0;
                                    tempPlayer.velocity.x = 0;
                                    break;
                                case 4:
                                    if (tempPlayer.velocity.y > 0)
                                    {
                                        tempPlayer.velocity.y = 0;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        // Weighted, accel rises by a fifth of liftSpeed per time unit. Unweighted, it falls by a
        // tenth. For example, with liftSpeed 0.05, full sinking speed builds in 5 units, and
        // turning from full sinking to full return takes 20 units.
        if (weightTimer > 0)
        {
            accel = Mathf.Min(accel + liftSpeed * 0.2f * FPStage.deltaTime, liftSpeed);
            weightTimer -= FPStage.deltaTime;
        }
        else if (currentPos > 0)
        {
            accel = Mathf.Max(accel - liftSpeed * 0.1f * FPStage.deltaTime, -liftSpeed);
            // A player who has left the hanging state gets 0.625 of the bar's last-frame
            // displacement as velocity, once, and is then forgotten.
            if (targetPlayer != null && targetPlayer.state != new FPObjectState(targetPlayer.State_Hanging))
            {
                targetPlayer.velocity += relativeSpeed * 0.625f;
                targetPlayer = null;
            }
        }
    }

    void BarWeight()
    {
        // Never shorter than 1, so a weightCheckDelay of 0 still gives the bar one time unit of
        // sinking.
        weightTimer = Mathf.Max(weightCheckDelay, 1);
    }
}
