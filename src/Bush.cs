/*
 * A bush that sways and drops leaves when a player runs through it. While the bush is still,
 * Update checks each player against hbTouch. At a speed above 2, it plays a sound, starts a sway
 * whose strength is the speed capped at 20, and spawns five falling leaves. While the bush sways,
 * its angle oscillates around the starting angle and the strength decays; no new hit registers
 * until the strength reaches zero.
 */
using UnityEngine;

public class Bush : FPBaseObject
{
    public static int classID;
    public FPHitBox hbTouch;
    public Sprite leafSprite;

    public AudioClip sfxBush;

    private float angleStart;
    private float angleStep;
    private float angleIntensity;

    // Start is called before the first frame update
    void Start()
    {
        angleStart = angle;
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // angleStep advances 10 degrees per unit, giving one swing every 36 units. Intensity drops
        // 0.25 per unit, so a full sway of 20 lasts 80 units.
        angle = angleStart + Mathf.Sin(0.017453292f * angleStep) * -angleIntensity;
        if (angleIntensity <= 0)
        {
            FPBaseObject objectPointer = null;
            while (FPStage.ForEach(FPPlayer.classID, ref objectPointer))
            {
                FPPlayer tempPlayer = (FPPlayer)objectPointer;
                if (FPCollision.CheckOOBB(this, hbTouch, objectPointer, tempPlayer.hbTouch))
                {
                    if (Mathf.Abs(tempPlayer.velocity.x) > 2 || Mathf.Abs(tempPlayer.groundVel) > 2)
                    {
                        // The larger of air speed and ground speed sets both the sway strength and
                        // how far the leaves fly.
                        float speed = Mathf.Max(Mathf.Abs(tempPlayer.velocity.x), Mathf.Abs(tempPlayer.groundVel));

                        FPAudio.PlaySfx(sfxBush);

                        angleIntensity = Mathf.Min(speed, 20);
                        angleStep = 0;

                        // Leaves start at 30, 60, 90, 120 and 150 degrees on a 12-unit circle
                        // raised by 48, and drift outward along those directions. For example, at
                        // speed 10 the horizontal factor is 7 and the vertical factor is 5.5.
                        for (int i = 0; i < 5; i++)
                        {
                            FallingLeaf tempFallingLeaf = (FallingLeaf)
                                FPStage.CreateStageObject(FallingLeaf.classID,
                                                          position.x + Mathf.Cos(0.017453292f * (i * 30 + 30)) * 12,
                                                          position.y + Mathf.Sin(0.017453292f * (i * 30 + 30)) * 12 + 48);
                            tempFallingLeaf.leafSprite = leafSprite;
                            tempFallingLeaf.floatingSpeed = new Vector2(Mathf.Cos(0.017453292f * (i * 30 + 30)) * (2 + speed * 0.5f), Mathf.Sin(0.017453292f * (i * 30 + 30)) * (3 + speed * 0.25f));
                            tempFallingLeaf.duration = Random.Range(50.0f, 100.0f);
                        }
                    }
                }
            }
        }
        else
        {
            angleIntensity = Mathf.Max(angleIntensity - 0.25f * FPStage.deltaTime, 0);
            angleStep += 10.0f * FPStage.deltaTime;
            if (angleStep >= 360)
            {
                angleStep -= 360;
            }
        }
    }
}
