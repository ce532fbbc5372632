/*
 * Turns a rectangle into a hanging bar. A player who is moving downward and whose reference height
 * is at or below 32 units under the bar is snapped to that height, switched to State_Hanging, and
 * given this bar as targetGimmick. Start builds two 20-unit edge boxes at the ends of the bar
 * before it registers the type. Update uses those boxes only when sliding is allowed, to clamp the
 * hanging player's offset and set the edge flags. Holding down skips the grab check, and barTimer
 * must have run out before a new grab.
 */
using UnityEngine;

public class FPBarTrigger : FPBaseObject
{
    public static int classID;

    [Header("Bar Settings")]
    public FPHitBox barDimensions;
    /// <summary>
    /// These edge boxes are not set in the inspector; Start derives them from barDimensions in
    /// local coordinates.
    /// </summary>
    FPHitBox barEdgeLeft;
    FPHitBox barEdgeRight;
    public bool allowSliding;
    public AudioClip sfxBar;

    void Start()
    {
        // Example: with barDimensions left -64, right 64, top 8 and bottom -8, the left edge spans
        // x -64 to -44 and the right edge spans x 44 to 64. Both edges span y -28 to 28, which is
        // 20 units past the bar on each side.
        barEdgeLeft.bottom = barDimensions.bottom - 20;
        barEdgeLeft.top = barDimensions.top + 20;
        barEdgeLeft.right = barDimensions.left + 20;
        barEdgeLeft.left = barDimensions.left;
        barEdgeLeft.enabled = true;
        barEdgeRight.bottom = barDimensions.bottom - 20;
        barEdgeRight.top = barDimensions.top + 20;
        barEdgeRight.right = barDimensions.right;
        barEdgeRight.left = barDimensions.right - 20;
        barEdgeRight.enabled = true;
        barDimensions.enabled = true;

        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
        objectID = classID;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0.75f, 0.5f);
        Gizmos.DrawCube(new Vector3((barDimensions.right + barDimensions.left) * 0.5f + transform.position.x, (barDimensions.top + barDimensions.bottom) * 0.5f + transform.position.y, transform.position.z), new Vector3(barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
    }

    void Update()
    {
        FPBaseObject iObj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref iObj))
        {
            FPPlayer player = (FPPlayer)iObj;
            if (!player.input.down && FPCollision.CheckAABB(this, barDimensions, iObj, player.hbTouch))
            {
                if (player.state != player.State_Hurt && player.state != player.State_KO && player.barTimer <= 0)
                {
                    float tempPlayerY;
                    // For MILLA the test uses a point 12 units lower. She therefore latches once
                    // she is within 20 units below the bar, while other characters must reach 32
                    // units below.
                    if (player.characterID == FPCharacterID.MILLA)
                    {
                        tempPlayerY = (player.position.y - 12);
                    }
                    else
                    {
                        tempPlayerY = (player.position.y);
                    }
                    if (player.velocity.y < 0 && tempPlayerY <= position.y - 32)
                    {
                        player.position.y = position.y - 32;
                        // Without sliding, the player is centred on the bar's x and both edge
                        // flags are set. With sliding, both flags are cleared so the edge checks
                        // below can set them.
                        if (!allowSliding)
                        {
                            player.hangingLeftEdge = true;
                            player.hangingRightEdge = true;
                            player.position.x = position.x;
                        }
                        else
                        {
                            player.hangingLeftEdge = false;
                            player.hangingRightEdge = false;
                        }
                        // gimmickOffset holds the player's position relative to the bar, so its x
                        // is 0 when sliding is off.
                        player.gimmickOffset.x = player.position.x - position.x;
                        player.gimmickOffset.y = player.position.y - position.y;
                        player.targetGimmick = this;
                        player.state = player.State_Hanging;
                        player.SetPlayerAnimation("Hanging", 0, 0);
                        player.onGround = false;
                        player.jumpAbilityFlag = false;
                        player.boostCount = 0;
                        FPAudio.PlaySfx(sfxBar);
                        player.Action_StopSound();
                    }
                }
                else if (player.state == player.State_Hanging)
                {
                    if (player.position.x > position.x + barDimensions.right || player.position.x < position.x + barDimensions.left)
                    {
                        player.state = player.State_Hanging;
                        player.genericTimer = 0;
                    }
                }
            }

            // This runs whether or not down is held. The right edge is tested first, so a player
            // overlapping both edges is clamped only on the right. Example: with barEdgeRight.left
            // at 44, a hanging player at offset 50 is pulled back to 44.
            if (allowSliding)
            {
                if (FPCollision.CheckAABB(this, barEdgeRight, iObj, player.hbTouch))
                {
                    if (player.state == player.State_Hanging && player.gimmickOffset.x > barEdgeRight.left)
                    {
                        player.gimmickOffset.x = barEdgeRight.left;
                        player.hangingRightEdge = true;
                    }
                }
                else if (FPCollision.CheckAABB(this, barEdgeLeft, iObj, player.hbTouch))
                {
                    if (player.state == player.State_Hanging && player.gimmickOffset.x < barEdgeLeft.right)
                    {
                        player.gimmickOffset.x = barEdgeLeft.right;
                        player.hangingLeftEdge = true;
                    }
                }
            }
        }
    }
}
