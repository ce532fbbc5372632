/*
 * Spikes that extend and retract on a cycle driven by the stage platform timer. Update maps the
 * timer to a phase from 0 to 360; the spikes are open during the last openDuration of that phase,
 * with a sound at each change. Open spikes slide out at 8 per time unit and puff four sparkles
 * when fully out. They also hurt a touching player whose ground, wall or roof collider, as chosen
 * by angle, is this box. Closed spikes sink to -height.
 */
using UnityEngine;

public class RetractibleSpikes : FPBaseObject
{
    public static int classID;
    
    /// <summary>
    /// Shifts this spike's phase in degrees, so spikes sharing a timer can run out of step.
    /// </summary>
    public float retractOffset = 0;
    [Header("Spike Settings")]
    public float height = 64;
    public float retractSpeed = 3;
    /// <summary>
    /// Degrees of the 360 cycle spent open. For a phase from 0 to 360, 180 means open half the time
    /// and 0 means never open.
    /// </summary>
    public float openDuration = 180.0f;

    [Header("Sfx Settings")]
    public AudioClip sfxOpen;
    public AudioClip sfxClose;

    private Vector2 start;

    private FPHitBox hbSolid;
    private BoxCollider2D boxCollider;

    /// <summary>
    /// 0 is fully extended and -height fully retracted.
    /// </summary>
    private float spikeOffset = 0;
    private bool isOpen = false;
    private float spikeTimer = 0;

    // Start is called before the first frame update
    void Start()
    {
        start.x = transform.position.x;
        start.y = transform.position.y;
        boxCollider = GetComponent<BoxCollider2D>();
        if (boxCollider != null)
        {
            // Insets the sides by 2 and raises the top by 8. For example, a 64 by 64 collider with
            // zero offset gives left -30, right 30 and top 40.
            hbSolid.left = boxCollider.size.x * -0.5f + 2 + boxCollider.offset.x;
            hbSolid.top = boxCollider.size.y * 0.5f + 8 + boxCollider.offset.y;
            hbSolid.right = boxCollider.size.x * 0.5f - 2 + boxCollider.offset.x;
            hbSolid.bottom = boxCollider.size.y * 0.5f - 8 + boxCollider.offset.y;
        }
        else
        {
            // Without a BoxCollider2D, the numbers for a 64 by 64 box are used.
            hbSolid.left = -32 + 2;
            hbSolid.top = 32 + 8;
            hbSolid.right = 32 - 2;
            hbSolid.bottom = 32 - 8;
        }
        hbSolid.enabled = true;
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // For example, a timer of 100 with retractSpeed 3 gives phase 300. With openDuration 180,
        // the spikes open from phase 180.
        spikeTimer = (FPStage.platformTimer * retractSpeed + retractOffset) % 360;

        // Comparing with isOpen plays each sound only once, at the moment of change.
        if (spikeTimer >= 360 - openDuration && !isOpen)
        {
            isOpen = true;
            FPAudio.PlayStaticSfx(sfxOpen);
        }
        else if (spikeTimer < 360 - openDuration && isOpen)
        {
            isOpen = false;
            FPAudio.PlayStaticSfx(sfxClose);
        }

        if (isOpen)
        {
            if (spikeOffset < 0)
            {
                // Min clamps the offset to exactly 0, so the equality holds only on the frame the
                // spikes finish extending, and the sparkles fire once.
                spikeOffset = Mathf.Min(spikeOffset + 8.0f * FPStage.deltaTime, 0);
                if (spikeOffset == 0)
                {
                    float angleCos = Mathf.Cos(0.017453292f * angle);
                    float angleSin = Mathf.Sin(0.017453292f * angle);
                    // The sparkles sit 64 out along the spike direction, at 8 and 24 to either
                    // side, rotated by angle. At angle 0 they land at x ±8 and ±24, y + 64.
                    FPStage.CreateStageObject(Sparkle.classID, position.x + angleCos * 8 + angleSin * -64, position.y + angleCos * 64 + angleSin *  8);
                    FPStage.CreateStageObject(Sparkle.classID, position.x + angleCos * 24 + angleSin * -64, position.y + angleCos * 64 + angleSin * 24);
                    FPStage.CreateStageObject(Sparkle.classID, position.x + angleCos * -8 + angleSin * -64, position.y + angleCos * 64 + angleSin * -8);
                    FPStage.CreateStageObject(Sparkle.classID, position.x + angleCos * -24 + angleSin * -64, position.y + angleCos * 64 + angleSin * -24);
                }
            }

            FPBaseObject objectPointer = null;
            while (FPStage.ForEach(FPPlayer.classID, ref objectPointer))
            {
                FPPlayer tempPlayer = (FPPlayer)objectPointer;

                if (FPCollision.CheckOOBB(this, hbSolid, objectPointer, tempPlayer.hbTouch))
                {
                    // Only the four listed angles can deal damage, each needing the matching
                    // contact collider. Each hit adds 0.5 metal damage.
                    if (tempPlayer.invincibilityTime <= 0)
                    {
                        if (angle == 0) // floor
                        {
                            if (tempPlayer.colliderGround == boxCollider)
                            {
                                tempPlayer.damageType = FPResources.ELEMENT_METAL;
                                tempPlayer.healthDamage += 0.5f;
                                tempPlayer.Action_HitSpark(this);
                            }
                        }
                        else if (angle == 90) // wall
                        {
                            if (tempPlayer.colliderWall == boxCollider)
                            {
                                tempPlayer.damageType = FPResources.ELEMENT_METAL;
                                tempPlayer.healthDamage += 0.5f;
                                tempPlayer.Action_HitSpark(this);
                            }
                        }
                        else if (angle == 180) // roof
                        {
                            if (tempPlayer.colliderRoof == boxCollider)
                            {
                                tempPlayer.damageType = FPResources.ELEMENT_METAL;
                                tempPlayer.healthDamage += 0.5f;
                                tempPlayer.Action_HitSpark(this);
                            }
                        }
                        else if (angle == 270) // wall, the right one
                        {
                            if (tempPlayer.colliderWall == boxCollider)
                            {
                                tempPlayer.damageType = FPResources.ELEMENT_METAL;
                                tempPlayer.healthDamage += 0.5f;
                                tempPlayer.Action_HitSpark(this);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Retracts at 8 per time unit; for example, a height of 64 takes 8 units to hide
            // fully.
            spikeOffset = Mathf.Max(spikeOffset - 8.0f * FPStage.deltaTime, -height);
        }
        // The offset moves the spikes along angle + 90. At angle 0 that is +y, so a negative
        // offset lowers them; at angle 90 it is -x.
        position.x = start.x + Mathf.Cos(0.017453292f * (angle + 90)) * spikeOffset;
        position.y = start.y + Mathf.Sin(0.017453292f * (angle + 90)) * spikeOffset;
    }
}
