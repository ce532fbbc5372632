/*
 * Adds a direct position offset to each overlapping player on every frame, so the push adds to
 * whatever movement the player makes on their own. The overlap uses the oriented-box check against
 * the player's touch hitbox. The editor gizmo draws the hitbox outline using the same angle.
 */
using UnityEngine;

/// <summary>
/// A conveyor zone: players touching hbTouch are carried by pushSpeed along the zone's angle.
/// </summary>
public class FPConveyor : FPBaseObject
{
    public static int classID;
    public FPHitBox hbTouch;

    public float pushSpeed;

    private void OnDrawGizmos()
    {
        Vector3 point1;
        point1.z = 0;
        Vector3 point2;
        point2.z = 0;

        // The angle is in degrees; it is converted once so the four edge calculations below can
        // share it.
        float radians = Mathf.Deg2Rad * angle;

        if (hbTouch.visible)
        {
            Gizmos.color = new Color(1, 1, 1, 1);
            // At angle 0 the cosine is 1 and the sine is 0, so these terms reduce to the plain
            // top, bottom, left and right edges of hbTouch.
            point1.x = transform.position.x + Mathf.Cos(radians) * hbTouch.left + Mathf.Sin(radians) * hbTouch.bottom; point2.x = transform.position.x + Mathf.Cos(radians) * hbTouch.right + Mathf.Sin(radians) * hbTouch.bottom;
            point1.y = transform.position.y + Mathf.Cos(radians) * hbTouch.top + Mathf.Sin(radians) * hbTouch.left; point2.y = transform.position.y + Mathf.Cos(radians) * hbTouch.top + Mathf.Sin(radians) * hbTouch.right;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + Mathf.Cos(radians) * hbTouch.left + Mathf.Sin(radians) * hbTouch.top; point2.x = transform.position.x + Mathf.Cos(radians) * hbTouch.right + Mathf.Sin(radians) * hbTouch.top;
            point1.y = transform.position.y + Mathf.Cos(radians) * hbTouch.bottom + Mathf.Sin(radians) * hbTouch.left; point2.y = transform.position.y + Mathf.Cos(radians) * hbTouch.bottom + Mathf.Sin(radians) * hbTouch.right;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + Mathf.Cos(radians) * hbTouch.left + Mathf.Sin(radians) * hbTouch.bottom; point2.x = transform.position.x + Mathf.Cos(radians) * hbTouch.left + Mathf.Sin(radians) * hbTouch.top;
            point1.y = transform.position.y + Mathf.Cos(radians) * hbTouch.top + Mathf.Sin(radians) * hbTouch.left; point2.y = transform.position.y + Mathf.Cos(radians) * hbTouch.bottom + Mathf.Sin(radians) * hbTouch.left;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + Mathf.Cos(radians) * hbTouch.right + Mathf.Sin(radians) * hbTouch.bottom; point2.x = transform.position.x + Mathf.Cos(radians) * hbTouch.right + Mathf.Sin(radians) * hbTouch.top;
            point1.y = transform.position.y + Mathf.Cos(radians) * hbTouch.top + Mathf.Sin(radians) * hbTouch.right; point2.y = transform.position.y + Mathf.Cos(radians) * hbTouch.bottom + Mathf.Sin(radians) * hbTouch.right;
            Gizmos.DrawLine(point1, point2);
        }
    }

    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    void Update()
    {
        FPBaseObject obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            if (FPCollision.CheckOOBB(this, hbTouch, obj, ((FPPlayer)obj).hbTouch))
            {
                // Example: at angle 90, with pushSpeed 2 and deltaTime 1, y rises by 2 and x by
                // about 0, while angle 180 pushes left.
                obj.position.x += Mathf.Cos(Mathf.Deg2Rad * angle) * pushSpeed * FPStage.deltaTime;
                obj.position.y += Mathf.Sin(Mathf.Deg2Rad * angle) * pushSpeed * FPStage.deltaTime;
            }
        }
    }
}
