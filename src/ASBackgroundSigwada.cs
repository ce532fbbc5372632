/*
 * Moves a large background enemy right in 400-unit steps as the player passes each x in
 * moveLocations, and destroys it once every threshold is passed. On a timer it raises its head,
 * and while the head is fully raised it fires pairs of ASBackgroundLaser objects from
 * laserSpawnLocation, then lowers the head again.
 */
using UnityEngine;
public class ASBackgroundSigwada : MonoBehaviour
{
    public GameObject head;
    public Transform laserSpawnLocation;
    public ASBackgroundLaser laser;
    public float[] moveLocations;
    private float headOffset;
    private FPPlayer targetPlayer;
    private float shootTimer;
    private float laserSpawnTimer;
    private float velocity;
    private int currentLocation;
    private float targetX;
    void Start()
    {
        targetX = transform.position.x;
    }
    void Update()
    {
        if (FPStage.state == FPStageState.STATE_RUNNING)
            State_Default();
    }
    void State_Default()
    {
        if (targetPlayer == null)
        {
            if (FPCamera.stageCamera.targetPlayer != null)
                targetPlayer = FPCamera.stageCamera.targetPlayer;
        }
        else
        {
            // The equality test works because currentLocation rises by at most one per frame.
            if (currentLocation == moveLocations.Length)
            {
                Destroy(gameObject);
                return;
            }
            // Only one threshold can be passed per frame, even if the player is beyond several.
            if (targetPlayer.position.x > moveLocations[currentLocation])
            {
                currentLocation++;
                targetX += 400;
            }
        }
        // Velocity accelerates up to 2 while the object is left of targetX and brakes to 0 once
        // past it; it is added to x without deltaTime.
        if (transform.position.x < targetX)
            velocity = Mathf.Min(velocity + (0.05f) * FPStage.deltaTime, 2);
        else
            velocity = Mathf.Max(velocity - (0.05f) * FPStage.deltaTime, 0);
        transform.position = new Vector3(transform.position.x + velocity, transform.position.y, transform.position.z);
        // A 200-unit firing window starts when the stage's seconds value is a multiple of 15 and
        // no window is already running.
        if (shootTimer <= 0 && (FPStage.currentStage.seconds) % 15 == 0)
        {
            shootTimer = 200;
        }
        if (shootTimer > 0)
        {
            headOffset = Mathf.Min(headOffset + (0.3f) * FPStage.deltaTime, 25);
            if (headOffset >= 25)
            {
                laserSpawnTimer += FPStage.deltaTime;
                // Every 3 time units, two lasers spawn: one with a nearly flat drift and one that
                // curves up or down more strongly.
                if (laserSpawnTimer >= 3)
                {
                    laserSpawnTimer = 0;
                    ASBackgroundLaser las = Instantiate(laser);
                    las.transform.position = laserSpawnLocation.position;
                    las.velocity = new Vector2(Random.Range(8f, 10f), 0);
                    las.accel = Random.Range(-0.01f, 0.01f);
                    ASBackgroundLaser lasb = Instantiate(laser);
                    lasb.transform.position = laserSpawnLocation.position;
                    lasb.velocity = new Vector2(Random.Range(8f, 10f), 0);
                    lasb.accel = Random.Range(-0.2f, 0.2f);
                }
            }
            shootTimer -= FPStage.deltaTime;
        }
        else
        {
            headOffset = Mathf.Max(headOffset - (0.3f) * FPStage.deltaTime, 0);
        }
        head.transform.localPosition = new Vector3(0, headOffset, head.transform.localPosition.z);
    }
}
