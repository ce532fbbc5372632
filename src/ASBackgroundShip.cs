/*
 * Drifts a background ship in an ellipse around a start point. When a lancer child is assigned, it
 * also plays a launch-and-return sequence driven by the boss's state. Update runs an integer state
 * machine: it waits for the boss to fall, animates and lifts the lancer off-screen, waits for the
 * boss to retreat, drops the lancer back to rest height, then creeps right. Every state except the
 * last pulls start.x toward the player through FollowPlayer. The oscillation is applied last each
 * frame, on top of start.
 */
using UnityEngine;
public class ASBackgroundShip : MonoBehaviour
{
    public Vector2 moveRange;
    public Vector2 moveSpeed;
    private Vector2 start;
    private Vector2 moveOffset;
    public GameObject lancer;
    private Animator lancerAnimator;
    private float lancerOffset;
    public float lancerTargetX;
    public Lancer lancerBoss;
    private int state;
    void Start()
    {
        start.x = transform.position.x;
        start.y = transform.position.y;
        // Seeding the phase from the start position puts ships at different spots out of step; for
        // example, x = 250 gives phase 500 % 360 = 140 degrees.
        moveOffset.x = (start.x * 2) % 360;
        moveOffset.y = (start.y * 2) % 360;
        if (lancer != null)
        {
            lancerAnimator = lancer.GetComponent<Animator>();
            lancerOffset = lancer.transform.localPosition.y;
        }
    }
    void Update()
    {
        // Movement continues in any stage state except paused.
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            if (lancer != null)
            {
                switch (state)
                {
                    case 0: //Wait for signal to fly
                        FollowPlayer();
                        // lancerBoss must be assigned whenever lancer is, because its state
                        // delegate is compared here against its falling handler.
                        if (lancerBoss.state == lancerBoss.State_Falling)
                        {
                            lancerAnimator.Play("BG_Launch");
                            state = 1;
                        }
                        break;
                    case 1: //Fly
                        FollowPlayer();
                        // Lifting starts only once the launch clip is 90% through, then climbs 10
                        // units per frame without deltaTime scaling.
                        if (lancerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                        {
                            lancer.transform.localPosition = new Vector3(lancer.transform.localPosition.x, lancer.transform.localPosition.y + 10, lancer.transform.localPosition.z);
                            if (lancer.transform.localPosition.y > lancerOffset + 400)
                            {
                                // Once the lancer is more than 400 above rest, it is parked at y
                                // 9999 until the boss retreats.
                                lancer.transform.localPosition = new Vector3(lancer.transform.localPosition.x, 9999, lancer.transform.localPosition.z);
                                state = 2;
                            }
                        }
                        break;
                    case 2: //Gone
                        FollowPlayer();
                        if (lancerBoss.state == lancerBoss.State_Retreat)
                        {
                            lancerAnimator.Play("BG_Fall");
                            // The drop restarts 1600 above rest height, so at 12 per frame the
                            // lancer lands after about 134 frames.
                            lancer.transform.localPosition = new Vector3(lancer.transform.localPosition.x, lancerOffset + 1600, lancer.transform.localPosition.z);
                            state = 3;
                        }
                        break;
                    case 3: //Fall
                        FollowPlayer();
                        lancer.transform.localPosition = new Vector3(lancer.transform.localPosition.x, lancer.transform.localPosition.y - 12, lancer.transform.localPosition.z);
                        if (lancer.transform.localPosition.y <= lancerOffset)
                        {
                            lancer.transform.localPosition = new Vector3(lancer.transform.localPosition.x, lancerOffset, lancer.transform.localPosition.z);
                            lancerAnimator.Play("BG_Land");
                            state = 4;
                        }
                        break;
                    case 4: //Land
                        // After landing, the ship no longer follows the player and slides right 4
                        // units per time step.
                        start.x += 4 * FPStage.deltaTime;
                        break;
                }
            }
            moveOffset.x += moveSpeed.x * FPStage.deltaTime;
            if (moveOffset.x >= 360)
                moveOffset.x -= 360;
            moveOffset.y += moveSpeed.y * FPStage.deltaTime;
            if (moveOffset.y >= 360)
                moveOffset.y -= 360;
            // Cosine on X and sine on Y trace an ellipse with radii moveRange when both speeds
            // match.
            transform.position = new Vector3(start.x + (Mathf.Cos(Mathf.Deg2Rad * moveOffset.x) * moveRange.x), start.y + (Mathf.Sin(Mathf.Deg2Rad * moveOffset.y) * moveRange.y), transform.position.z);
        }
    }
    void FollowPlayer()
    {
        float rate = 20 * FPStage.frameScale;
        // The target is half of the smaller of lancerTargetX and the player's x, but never below
        // start.x, so start.x can only move forward.
        float targetX = Mathf.Max(start.x, Mathf.Min(lancerTargetX * 0.5f, FPCamera.stageCamera.targetPlayer.position.x * 0.5f));
        // This is exponential smoothing that closes 1/rate of the gap each call; at frameScale 1,
        // rate is 20, so start 0 toward target 100 becomes 5.
        start.x = ((start.x * (rate - 1)) + targetX) / rate;
    }
}
