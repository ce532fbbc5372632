/*
 * Moves the platform around a stadium-shaped track: half-circles of radius amplitudeX centred
 * amplitudeY above and below the start, joined by vertical runs of 2 * amplitudeY. genericTimer
 * counts degrees along an arc, pulleyTimer counts down a run, and pulleyHalf picks the upper or
 * lower arc. Each Update moves the platform, carries riders by the same displacement, resolves box
 * collisions when tagged Terrain Solid, then lets WeightShift change weightSpeed, which scales
 * both timers.
 */
using UnityEngine;

public class PulleyPlatform : FPBaseObject {

    public static int classID;

    [Header("Platform Movement Settings")]
    public float amplitudeX;
    public float amplitudeY;
    public float angleOffset;
    public float platformSpeed = 1f;
    [Header("Pulley Settings")]
    public float pulleySpeed;
    public float pulleyYOffset;        // Helps offset the first pulley up or down.
    /// <summary>
    /// 0 for the upper arc, 1 for the lower; Update flips it whenever a vertical run ends.
    /// </summary>
    public int pulleyHalf;
    public float weightForce;

    private float pulleyTimer;
    private Vector2 pivotPos;
    private float platformAngle = 0f;
    private Collider2D colliderPlatform;
    private Vector2 playerVelocity;

    private bool playerWeight;
    private float weightSpeed;

    private float genericTimer;

    private FPHitBox hbSolid;

    /// <summary>
    /// Draws the track as 16 segments of 22.5 degrees, upper half-circle first, then both vertical
    /// sides.
    /// </summary>
    private void OnDrawGizmos() {

        Gizmos.color = new Color(1f, 1f, 1f, 0.75f);

        Vector3 a;
        Vector3 b;
        float f = 0;

        a.z = 0f;
        b.x = 0f;
        b.y = 0f;
        b.z = 0f;

        for (int j = 0; j < 4; j++) {
            for (int i = 0; i < 4; i++) {
                a.x = Mathf.Cos(f * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
                a.y = Mathf.Sin(f * Mathf.Deg2Rad) * amplitudeX + transform.position.y;
                f += 22.5f;
                b.x = Mathf.Cos(f * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
                b.y = Mathf.Sin(f * Mathf.Deg2Rad) * amplitudeX + transform.position.y;
                if (j < 2) {
                    a.y += amplitudeY;
                    b.y += amplitudeY;
                }
                else {
                    a.y -= amplitudeY;
                    b.y -= amplitudeY;
                }
                Gizmos.DrawLine(a, b);
            }
        }

        a.y = transform.position.y + amplitudeY;
        b.y = transform.position.y - amplitudeY;

        a.x = transform.position.x - amplitudeX;
        b.x = transform.position.x - amplitudeX;
        Gizmos.DrawLine(a, b);
        a.x = transform.position.x + amplitudeX;
        b.x = transform.position.x + amplitudeX;
        Gizmos.DrawLine(a, b);

    }

    // Use this for initialization
    void Start () {

        pivotPos.x = transform.position.x;
        pivotPos.y = transform.position.y;
        platformAngle += angleOffset;
        // A positive value starts on a vertical run: with pulleyHalf 0 and pulleyYOffset equal to
        // amplitudeY, the platform starts halfway down the left side, level with the pivot.
        pulleyTimer = pulleyYOffset;
        weightSpeed = 1f;

        colliderPlatform = GetComponent<Collider2D>();

        if (tag == "Terrain Solid") {
            BoxCollider2D bd = GetComponent<BoxCollider2D>();
            // Edges are relative to the object's centre: size (64, 16) with offset (0, 4) gives
            // top 12, bottom -4, right 32, left -32.
            hbSolid.top = bd.size.y * 0.5f + bd.offset.y;
            hbSolid.bottom = bd.size.y * -0.5f + bd.offset.y;
            hbSolid.right = bd.size.x * 0.5f + bd.offset.x;
            hbSolid.left = bd.size.x * -0.5f + bd.offset.x;
            hbSolid.enabled = true;
        }

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
        objectID = classID;

    }

    // Update is called once per frame
    void Update () {

        Vector2 movement = position;
        // Arc angle in degrees: 0 to 180 on the upper arc, 180 to 360 on the lower.
        platformAngle = genericTimer + (pulleyHalf * 180f);

        float tempBraidAngle = 0f;

        // The angle advances by absolute speed, so negative speeds never reverse it. Finishing 180
        // degrees starts a run of 2 * amplitudeY units and snaps the angle to 0 or 180 for the arc
        // just finished.
        if (pulleyTimer <= 0f) {
            genericTimer += Mathf.Abs(platformSpeed * weightSpeed) * FPStage.deltaTime;
            if (genericTimer >= 180f) {
                genericTimer = 0f;
                pulleyTimer = amplitudeY * 2f;
                if (platformAngle % 360f >= 180f) {
                    platformAngle = 180f;
                }
                else {
                    platformAngle = 0f;
                }
            }
        }
        
        // For positive platformSpeed, angle 180 holds the platform on the left side after the
        // upper arc and angle 0 on the right after the lower. When pulleyTimer runs out,
        // pulleyHalf flips so the next arc begins where the run ended.
        if (pulleyTimer > 0f) {
            
            if (platformAngle % 360f >= 180f) {
                tempBraidAngle = 0f;
            }
            else {
                tempBraidAngle = 180f;
            }

            pulleyTimer -= Mathf.Abs(pulleySpeed * weightSpeed) * FPStage.deltaTime;

            if (pulleyTimer <= 0f) {
                ++pulleyHalf;
                if (pulleyHalf > 1) {
                    pulleyHalf = 0;
                }
            }

        }
        else {
            tempBraidAngle = platformAngle;
        }

        // Negative platformSpeed mirrors X around the pivot, so the track runs the other way;
        // Floor keeps positions on whole units.
        if (platformSpeed >= 0) {
            position.x = Mathf.Floor(Mathf.Cos(tempBraidAngle * Mathf.Deg2Rad) * amplitudeX);
            position.x += pivotPos.x;

        }
        else {
            position.x = Mathf.Floor(Mathf.Cos(tempBraidAngle * Mathf.Deg2Rad) * -amplitudeX);
            position.x += pivotPos.x;
        }

        position.y = Mathf.Floor(Mathf.Sin(tempBraidAngle * Mathf.Deg2Rad) * amplitudeX) + amplitudeY - (pulleyHalf * amplitudeY * 2f);
        position.y += pivotPos.y;
        // As pulleyTimer falls from 2 * amplitudeY to 0, Y slides from pivot + amplitudeY down to
        // pivot - amplitudeY with pulleyHalf 0, and the reverse with pulleyHalf 1.
        if (pulleyTimer > 0) {
            if (pulleyHalf == 0) {
                position.y += pulleyTimer - (amplitudeY * 2f);
            }
            else {
                position.y -= pulleyTimer - (amplitudeY * 2f);
            }
        }

        movement.x -= position.x;
        movement.y -= position.y;

        FPBaseObject obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj)) {

            FPPlayer player = (FPPlayer) obj;

           // Riders move by the platform's displacement and get half of it as platform velocity.
           // Each player overwrites playerWeight, so after the loop it reflects only the last
           // player visited.
           if (player.colliderGround == colliderPlatform) {
                player.position.x -= movement.x;
                player.position.y -= movement.y;
                player.currentPlatformVelocity = (movement * -0.5f);
                if (playerWeight == false) {
                    playerWeight = true;
                }
            }
            else if (playerWeight) {
                playerWeight = false;
            }

            if (tag == "Terrain Solid" && player.state != player.State_KO) {
                // Result 1 grounds the player flat and stops vertical motion, 2 and 3 stop
                // horizontal motion, and 4 cancels only upward motion.
                switch (FPCollision.SolidAABB(this, hbSolid, obj, player.hbTouch)) {
                    case 1:
                        player.onGround = true;
                        player.groundAngle = 0;
                        player.mustRotate = true;
                        player.velocity.y = 0f;
                        break;
                    case 2:
                    case 3:
                        player.groundVel = 0f;
                        player.velocity.x = 0f;
                        break;
                    case 4:
                        if (player.velocity.y > 0) {
                            player.velocity.y = 0f;
                        }
                        break;
                }

            }

        }

        WeightShift();

    }

    /// <summary>
    /// Steps weightSpeed by 0.05 per call, unscaled by delta time. While ridden it falls toward
    /// -weightForce for angles above 90 up to 270 and rises toward weightForce otherwise; unridden
    /// it returns to 1. Since the timers use its absolute value, falling from 1 halts the platform
    /// after 20 calls, then speeds it up again.
    /// </summary>
    private void WeightShift() {
        if (playerWeight) {
            if (platformAngle > 90 && platformAngle <= 270) {
                weightSpeed = Mathf.Max(weightSpeed - 0.05f, -weightForce);
            }
            else {
                weightSpeed = Mathf.Min(weightSpeed + 0.05f, weightForce);
            }
        }
        else {
            if (weightSpeed > 1) {
                weightSpeed = Mathf.Max(weightSpeed - 0.05f, 1);
            }
            else if (weightSpeed < 1) {
                weightSpeed = Mathf.Min(weightSpeed + 0.05f, 1);
            }
        }
    }
}
