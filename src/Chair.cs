/*
 * Seats a player on the chair when their touch hitbox overlaps the chair's hbTouch and they are
 * either holding down while crouching or have an idleTimer above 300. Start registers the type
 * with the stage and stores the returned ID both in the static classID and in this instance's
 * objectID. Update then checks each player every frame, and the selected-object gizmo outlines
 * hbTouch relative to the chair's transform.
 */
using UnityEngine;

public class Chair : FPBaseObject
{
    /// <summary>
    /// Static, so it is shared by all chairs; each chair's Start overwrites it with the value the
    /// stage returns for this type name.
    /// </summary>
    public static int classID;

    [Header("Chair Settings")]
    public FPHitBox hbTouch;

    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
        objectID = classID;
    }

    /// <summary>
    /// Draws the four edges of hbTouch, offset by the transform position, and only when the
    /// hitbox's visible flag is set.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 point1;
        point1.z = 0;
        Vector3 point2;
        point2.z = 0;

        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0, 0, 0.75f, 1);
            point1.x = transform.position.x + hbTouch.left; point2.x = transform.position.x + hbTouch.right;
            point1.y = transform.position.y + hbTouch.top; point2.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + hbTouch.left; point2.x = transform.position.x + hbTouch.right;
            point1.y = transform.position.y + hbTouch.bottom; point2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + hbTouch.left; point2.x = transform.position.x + hbTouch.left;
            point1.y = transform.position.y + hbTouch.top; point2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + hbTouch.right; point2.x = transform.position.x + hbTouch.right;
            point1.y = transform.position.y + hbTouch.top; point2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(point1, point2);
        }
    }

    void Update()
    {
        FPBaseObject iObj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref iObj))
        {
            FPPlayer player = (FPPlayer)iObj;
            if (FPCollision.CheckAABB(this, hbTouch, iObj, player.hbTouch))
            {
                if ((player.input.down && player.state == player.State_Crouching) || player.idleTimer > 300) //Player is idle or crouching, sit down
                {
                    // Zeroing idleTimer means the idle path cannot trigger again until the timer
                    // passes 300 once more.
                    player.idleTimer = 0;
                    player.direction = FPDirection.FACING_RIGHT;
                    // Skipping players already in "Sit_Loop" stops a seated player who keeps
                    // holding down from being restarted at "Sit" on every overlapping frame.
                    if (player.currentAnimation != "Sit_Loop")
                    {
                        player.SetPlayerAnimation("Sit", 0, 0);
                    }
                }
            }
        }
    }
}
