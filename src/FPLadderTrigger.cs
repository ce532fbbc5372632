/*
 * Lets players grab, climb and leave a vertical ladder region. Each frame Update walks every
 * registered player and skips any whose barTimer is still above zero. A player touching
 * ladderDimensions in one of the listed states who holds up below the top is put into
 * State_LadderClimb with targetGimmick set to this trigger. While climbing, the trigger pins or
 * clamps the player and releases them at the top, at the bottom or on wall contact, setting
 * barTimer to 10 so the ladder is not grabbed again at once. A 16-unit-wide, 8-unit-tall strip
 * above the ladder top lets a grounded or crouching player press down to start climbing down, and
 * Start must build that strip before Update uses it.
 */
using UnityEngine;

public class FPLadderTrigger : FPBaseObject
{
    /// <summary>
    /// Shared by every instance; each Start overwrites it with the id FPStage.RegisterObjectType
    /// returns for this type name.
    /// </summary>
    public static int classID = 0;

    [Header("Ladder Settings")]

    public FPHitBox ladderDimensions;
    /// <summary>
    /// When false the climber's x is pinned to the trigger's x, and passing the top or bottom ends
    /// the climb. When true x is clamped between left and right, y is clamped between bottom and
    /// top, and in this class only wall contact ends the climb.
    /// </summary>
    public bool allowXMovement;

    /// <summary>
    /// Offsets relative to the trigger position, filled in by Start from ladderDimensions.top.
    /// </summary>
    FPHitBox ladderTop;

    void Start()
    {
        // Example: with ladderDimensions.top = 64 the strip spans x -8..8 and y 64..72, sitting
        // directly on top of the climbable box.
        ladderTop.left = -8f;
        ladderTop.right = 8f;
        ladderTop.top = ladderDimensions.top + 8f;
        ladderTop.bottom = ladderDimensions.top;
        ladderTop.enabled = true;

        ladderDimensions.enabled = true;

        // Runs after both hitboxes are filled in.
        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    void OnDrawGizmos()
    {
        // Dimensions
        Gizmos.color = new Color(0f, 0f, 0.75f, 0.5f);
        // The cube is centred on the box midpoint. For left -8, right 8, bottom 0, top 64 it is
        // drawn at (0, 32) plus the transform position, sized 16 by 64.
        Gizmos.DrawCube(new Vector3((ladderDimensions.right + ladderDimensions.left) * 0.5f + transform.position.x,
                                    (ladderDimensions.top + ladderDimensions.bottom) * 0.5f + transform.position.y,
                                    transform.position.z), 
                        new Vector3(ladderDimensions.right - ladderDimensions.left, ladderDimensions.top - ladderDimensions.bottom, 1f));
    }

    void Update()
    {
        FPBaseObject baseObject = null;
        FPPlayer player;

        // ForEach advances baseObject from null through each object registered under the player
        // class id and returns false after the last one.
        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            player = (FPPlayer)baseObject;

            // barTimer works as a grab cooldown. Every release path below sets it to 10, so a
            // player who has just left is ignored until it runs out.
            if (player.barTimer <= 0)
            {
                // Climbing checks use the full ladder box. Only when the player is outside it does
                // the top strip get tested, in the else-if further down.
                if (FPCollision.CheckAABB(this, ladderDimensions, baseObject, player.hbTouch))
                {
                    // Only these grounded, airborne and attack states can turn into a climb. Any
                    // other state, apart from State_LadderClimb, is ignored while overlapping.
                    if (player.state == player.State_Ground ||
                        player.state == player.State_LookUp ||
                        player.state == player.State_InAir ||
                        player.state == player.State_Lilac_DragonBoostPt2 ||
                        player.state == player.State_Lilac_Cyclone ||
                        player.state == player.State_Lilac_DivekickPt2 ||
                        player.state == player.State_Neera_AttackForward)
                    {
                        // Requiring the player to be below the ladder top stops a player standing
                        // above the box from re-grabbing it by holding up.
                        if (player.input.up && player.position.y < position.y + ladderDimensions.top)
                        {
                            // Snaps the player onto the ladder's centre line when sideways
                            // movement is not allowed.
                            if (!allowXMovement) player.position.x = position.x;

                            player.state = player.State_LadderClimb;
                            player.targetGimmick = this;
                            player.onGround = false;
                            player.allowLadderXMovement = allowXMovement;
                            player.Action_StopSound();

                            // The camera offsets are reset only when this player is the one the
                            // stage camera follows.
                            if (FPCamera.stageCamera.targetPlayer == player)
                            {
                                FPCamera.stageCamera.lookOffsetX = 0f;
                                FPCamera.stageCamera.ySlack = 0f;
                            }
                        }
                    }
                    else if (player.state == player.State_LadderClimb)
                    {
                        // The snap applies only to the player this trigger grabbed. The x clamp
                        // below applies to any climbing player overlapping this box.
                        if (player.targetGimmick == this &&
                            !allowXMovement) player.position.x = position.x;

                        if (allowXMovement)
                        {
                            // Example: trigger at x 100 with right = 8; a climber at x 110 is set
                            // back to 108 and loses horizontal speed.
                            if (player.position.x > position.x + ladderDimensions.right)
                            {
                                player.position.x = position.x + ladderDimensions.right;
                                player.velocity.x = 0f;
                            }
                            else if (player.position.x < position.x + ladderDimensions.left)
                            {
                                player.position.x = position.x + ladderDimensions.left;
                                player.velocity.x = 0f;
                            }
                        }

                        // Leaving through the top hands over to State_LadderTop. The break ends
                        // this frame's loop, so players after this one are not checked until the
                        // next frame.
                        if (player.position.y > position.y + ladderDimensions.top)
                        {
                            if (!allowXMovement)
                            {
                                player.state = player.State_LadderTop;
                                player.genericTimer = 0f;
                                player.targetGimmick = null;
                                player.barTimer = 10;
                                break;
                            }
                            else
                            {
                                // With sideways movement on, the top acts as a ceiling instead of
                                // an exit.
                                player.position.y = position.y + ladderDimensions.top;
                                player.velocity.y = 0f;
                            }
                        }
                        else if (player.position.y < position.y + ladderDimensions.bottom)
                        {
                            // Leaving through the bottom drops the player into State_InAir. It
                            // clears the jump flags and boostCount so the fall starts without
                            // carried-over jump state.
                            if (!allowXMovement)
                            {
                                player.genericTimer = 0f;
                                player.state = player.State_InAir;
                                player.velocity.y = 0f;
                                player.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                                player.targetGimmick = null;
                                player.barTimer = 10;
                                player.jumpReleaseFlag = false;
                                player.jumpAbilityFlag = false;
                                player.boostCount = 0;
                                break;
                            }
                            else
                            {
                                player.position.y = position.y + ladderDimensions.bottom;
                                player.velocity.y = 0f;
                            }
                        }
                        else if (player.colliderWall != null)
                        {
                            // Wall contact releases the climber in both modes, but without the
                            // break used by the top and bottom exits.
                            player.genericTimer = 0f;
                            player.state = player.State_InAir;
                            player.velocity.y = 0f;
                            player.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                            player.targetGimmick = null;
                            player.barTimer = 10;
                        }

                        // Any sideways motion also plays ClimbingUp. Only pure downward motion
                        // plays ClimbingDown.
                        if (player.velocity.y > 0f || player.velocity.x != 0f) player.SetPlayerAnimation("ClimbingUp", 0f, 0f);
                        else if (player.velocity.y < 0f) player.SetPlayerAnimation("ClimbingDown", 0f, 0f);
                        else player.SetPlayerAnimation("ClimbingIdle", 0f, 0f);
                    }
                }
                else if (FPCollision.CheckAABB(this, ladderTop, baseObject, player.hbTouch))
                {
                    player = (FPPlayer)baseObject;
                    
                    // Climbing down from the top only starts from State_Ground or State_Crouching.
                    if (player.state == player.State_Ground || player.state == player.State_Crouching)
                    {
                        if (player.input.down)
                        {
                            player.position.x = position.x;
                            // The camera gets the vertical jump as slack. Example: trigger y 100
                            // with top 64 puts the player at 164, and a player standing at 170
                            // gives 6 units of slack.
                            FPCamera.stageCamera.AddSlack(0f, Mathf.Abs(position.y + ladderDimensions.top - player.position.y));
                            player.position.y = position.y + ladderDimensions.top;
                            // Ground speed is cleared so the player does not keep walking once
                            // attached to the ladder.
                            player.groundVel = 0f;
                            player.onGround = false;
                            player.SetPlayerAnimation("ClimbingDown", 0f, 0f);
                            player.state = player.State_LadderClimb;
                            player.targetGimmick = this;
                            player.allowLadderXMovement = allowXMovement;

                            if (FPCamera.stageCamera.targetPlayer == player)
                            {
                                FPCamera.stageCamera.lookOffsetX = 0f;
                                FPCamera.stageCamera.ySlack = 0f;
                            }
                        }
                    }
                }
            }
        }
    }

}
