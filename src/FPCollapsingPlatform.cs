/*
 * Drives a platform built from segment objects. Once a player stands on it, it falls apart one
 * segment at a time, and it can rebuild itself when it is away from the camera. The state field is
 * a delegate. State_Default waits for a player whose ground collider is this one, then switches to
 * State_Collapse and makes the object always active so it keeps updating. State_Collapse releases
 * another segment every segmentFallTime, accelerates the released segments downward, hides each
 * one past segmentFallDistance, and disables collision at collisionDisablePoint. With respawn on,
 * it later restores all segments.
 */
using UnityEngine;

public class FPCollapsingPlatform : FPBaseObject
{
    public static int classID;
    public FPObjectState state;

    [Header("Platform Settings")]
    public GameObject[] segments;
    public float segmentFallTime = 3;
    public float segmentFallDistance = 600;
    public int collisionDisablePoint = 5;
    public bool respawnEnabled = true;

    public AudioClip sfxCollapse;

    /// <summary>
    /// Both arrays are indexed like segments and sized in Start. The start heights are used to put
    /// each segment back on respawn.
    /// </summary>
    float[] segmentStartPosition;
    float[] segmentSpeed;
    Collider2D colliderPlatform;
    int currentSegment;
    float collapseTimer;

    void Start()
    {
        colliderPlatform = GetComponent<Collider2D>();
        state = State_Default;

        segmentStartPosition = new float[segments.Length];
        segmentSpeed = new float[segments.Length];
        for (int i = 0; i < segments.Length; i++)
        {
            segmentStartPosition[i] = segments[i].transform.localPosition.y;
        }
        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (state != null)
        {
            state();
        }
    }

    void State_Default()
    {
        if (colliderPlatform != null)
        {
            FPBaseObject iObj = null;
            while (FPStage.ForEach(FPPlayer.classID, ref iObj))
            {
                FPPlayer player = (FPPlayer)iObj;
                if(player.colliderGround == colliderPlatform)
                {
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = State_Collapse;
                    FPAudio.PlaySfx(sfxCollapse);
                }
            }
        }
    }
    void State_Collapse()
    {
        for (int i = 0; i < segments.Length; i++)
        {
            // Segments 0 through currentSegment fall, so segment 0 starts dropping on the first
            // collapse frame.
            if (i <= currentSegment)
            {
                // Speed drops by 0.4 per time unit down to a floor of -30. For example, it reaches
                // -4 after 10 units.
                segmentSpeed[i] = Mathf.Max(segmentSpeed[i] - (0.4f * FPStage.deltaTime), -30);
                segments[i].transform.localPosition += new Vector3(0, segmentSpeed[i] * FPStage.deltaTime);
                // The activeSelf check makes each segment spawn its smoke only once.
                if (segments[i].activeSelf && segments[i].transform.localPosition.y < -segmentFallDistance)
                {
                    FPStage.CreateStageObject(SmokeBlast.classID, segments[i].transform.position.x, segments[i].transform.position.y);
                    segments[i].SetActive(false);
                }
            }
        }
        // Example: with 5 segments and a fall time of 3, segments are released at 3, 6, 9 and 12
        // units, and currentSegment reaches 5 (the length) at 15, which moves the state to the
        // respawn branch.
        if (currentSegment < segments.Length)
        {
            collapseTimer += FPStage.deltaTime;
            if (collapseTimer >= segmentFallTime)
            {
                collapseTimer = 0;
                currentSegment++;
            }
            // With the default of 5, collision turns off once five fall-time intervals have
            // passed.
            if (currentSegment >= collisionDisablePoint)
            {
                colliderPlatform.enabled = false;
            }
        }
        else
        {
            if (respawnEnabled)
            {
                float xPlusRange = FPCamera.stageCamera.left;
                float xMinusRange = FPCamera.stageCamera.right;
                float yPlusRange = FPCamera.stageCamera.top;
                float yMinusRange = FPCamera.stageCamera.bottom;
                // Respawn waits until the platform's position is outside the camera bounds,
                // widened by activationRange and narrowed by 40 units.
                if (position.x < xPlusRange - activationRange.x + 40 || position.x > xMinusRange + activationRange.x - 40 || position.y > yPlusRange + activationRange.y - 40 || position.y < yMinusRange - activationRange.y + 40)
                {
                    for (int i = 0; i < segments.Length; i++)
                    {
                        segments[i].SetActive(true); //Reenables hidden segments if fallen enough
                        Vector3 tempPos = segments[i].transform.localPosition;
                        segments[i].transform.localPosition = new Vector3(tempPos.x, segmentStartPosition[i], tempPos.z);
                        segmentSpeed[i] = 0;
                    }
                    currentSegment = 0;
                    colliderPlatform.enabled = true;
                    state = State_Default;
                    // Returns to range-based activation. Without respawnEnabled, the platform
                    // stays in State_Collapse with collision off.
                    activationMode = FPActivationMode.XY_RANGE;
                }
            }
        }
    }
}
