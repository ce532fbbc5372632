/*
 * The finish of a challenge stage: a column of block sprites cycles animation frames until a
 * player touches hbTouch, then shatters outward from that player's height. On touch, Update stops
 * stage time, moves the HUD out, spawns the results menu for challengeID, and awards crystals. It
 * then puts the player in the victory state, switches itself to always active, and plays the
 * jingle. On every later frame it widens a band around the touch height, blanks each block inside
 * the band with two glass fragments, and sets every item's magnet range to 9999.
 */
using System;
using UnityEngine;

public class ItemGoalLine : FPBaseObject
{
    public static int classID;
    public FPHitBox hbTouch;

    [Header("Victory Settings")]
    public int                  challengeID;
    public int rewardCrystals;
    public FPHudMaster          stageHud;
    public FPResultsMenu        resultsMenu;
    public AudioClip            sfxVictory;

    // Blocks stuff
    public SpriteRenderer[] blocks;
    public Sprite[]             blockFrames;
    private int                 currentFrame = 0;
    private float               frameTimer = 0;

    public Sprite               debrisSprite;

    /// <summary>
    /// Set once on touch and never cleared, so the reward runs a single time.
    /// </summary>
    private bool                active = false;
    /// <summary>
    /// Player height at the moment of touch; the centre of the shatter band.
    /// </summary>
    private float               targetY;
    /// <summary>
    /// Time since activation; the band reaches genericTimer times 4 above and below targetY.
    /// </summary>
    private float               genericTimer = 0;

    void OnDrawGizmosSelected()
    {
        Vector3 p1;
        Vector3 p2;

        p1.z = 0;
        p2.z = 0;

        // Outlines hbTouch with four lines, offset by the object's position.
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0, 1, 0, 1);

            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.bottom;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.left;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbTouch.right;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        // Registered and hidden; the stage shows it while its activation range reaches the camera.
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            if (!active)
            {
                frameTimer += FPStage.deltaTime;
                // Frames advance every 0.9 time units and wrap around. For example, with three
                // frames the sequence is 0, 1, 2, 0.
                if (frameTimer >= 0.9f)
                {
                    frameTimer = 0;
                    currentFrame++;
                    if (currentFrame >= blockFrames.Length)
                    {
                        currentFrame = 0;
                    }
                }

                for (int i = 0; i < blocks.Length; i++)
                {
                    blocks[i].sprite = blockFrames[currentFrame];
                }

                FPBaseObject objectPointer = null;                
                while (FPStage.ForEach(FPPlayer.classID, ref objectPointer))
                {
                    FPPlayer tempPlayer = (FPPlayer)objectPointer;
                    if (FPCollision.CheckOOBB(this, hbTouch, objectPointer, tempPlayer.hbTouch))
                    {
                        active = true;

                        targetY = tempPlayer.position.y;

                        if (stageHud.targetPlayer = tempPlayer)
                        {
                            FPStage.timeEnabled = false;
                            FPStage.timeEnabled = false;

                            stageHud.state = FPHudMaster.STATE_MOVE_OUT;
                            // The field is replaced by the spawned copy, so later settings apply
                            // to the live menu.
                            resultsMenu = Instantiate(resultsMenu);
                            resultsMenu.stageHud = stageHud;
                            resultsMenu.challengeMode = true;
                            resultsMenu.challengeID = challengeID;
                            // With rewardCrystals 10, a record of zero or less awards 10;
                            // otherwise integer division awards 2.
                            if (FPSaveManager.challengeRecord[challengeID] <= 0)
                            {
                                stageHud.targetPlayer.totalCrystals += rewardCrystals;
                            }
                            else
                            {
                                stageHud.targetPlayer.totalCrystals += rewardCrystals / 4;
                            }
                        }
                        tempPlayer.state = new FPObjectState(tempPlayer.State_Victory);
                        activationMode = FPActivationMode.ALWAYS_ACTIVE;

                        FPAudio.StopMusic();
                        FPAudio.PlayJingle(FPAudio.JINGLE_1UP);
                    }
                }
            }
            else
            {
                float openSpeed = 4.0f;

                for (int i = 0; i < blocks.Length; i++)
                {
                    // A null sprite marks a block as already broken, so each block shatters once.
                    if (blocks[i].sprite != null)
                    {
                        // Blocks at or above targetY break once they fall below targetY plus the
                        // band width, and their fragments fly up. Blocks below break once they lie
                        // above targetY minus the width, and their fragments fly down. For
                        // example, at genericTimer 5 the band spans 20 units each way.
                        if (blocks[i].transform.position.y >= targetY && blocks[i].transform.position.y < targetY + genericTimer * openSpeed)
                        {
                            blocks[i].sprite = null;
                            // Each block throws one fragment left and one right, each with a
                            // gravityStrength of -0.2.
                            Glass tempFragment = (Glass)FPStage.CreateStageObject(Glass.classID, blocks[i].transform.position.x, blocks[i].transform.position.y);
                            tempFragment.velocity.x = UnityEngine.Random.Range(-10.0f, -6.0f);
                            tempFragment.velocity.y = UnityEngine.Random.Range( 3.0f,  6.0f);
                            tempFragment.gravityStrength = -0.2f;
                            tempFragment.debrisSprite = debrisSprite;

                            tempFragment = (Glass)FPStage.CreateStageObject(Glass.classID, blocks[i].transform.position.x, blocks[i].transform.position.y);
                            tempFragment.velocity.x = UnityEngine.Random.Range( 6.0f, 10.0f);
                            tempFragment.velocity.y = UnityEngine.Random.Range( 3.0f,  6.0f);
                            tempFragment.gravityStrength = -0.2f;
                            tempFragment.debrisSprite = debrisSprite;
                        }
                        else if (blocks[i].transform.position.y < targetY && blocks[i].transform.position.y > targetY - genericTimer * openSpeed)
                        {
                            blocks[i].sprite = null;
                            Glass tempFragment = (Glass)FPStage.CreateStageObject(Glass.classID, blocks[i].transform.position.x, blocks[i].transform.position.y);
                            tempFragment.velocity.x = UnityEngine.Random.Range(-10.0f, -6.0f);
                            tempFragment.velocity.y = UnityEngine.Random.Range(-6.0f, -3.0f);
                            tempFragment.gravityStrength = -0.2f;
                            tempFragment.debrisSprite = debrisSprite;

                            tempFragment = (Glass)FPStage.CreateStageObject(Glass.classID, blocks[i].transform.position.x, blocks[i].transform.position.y);
                            tempFragment.velocity.x = UnityEngine.Random.Range(6.0f, 10.0f);
                            tempFragment.velocity.y = UnityEngine.Random.Range(-6.0f, -3.0f);
                            tempFragment.gravityStrength = -0.2f;
                            tempFragment.debrisSprite = debrisSprite;
                        }
                    }
                }
                // Incremented after the checks, so the band has zero width on the first active
                // frame and breaks nothing then.
                genericTimer += FPStage.deltaTime;

                FPBaseObject objectPointer = null;
                while (FPStage.ForEach(ItemCore.classID, ref objectPointer))
                {
                    ItemCore tempItem = (ItemCore)objectPointer;

                    // Set again every frame, so items spawned later are also covered.
                    tempItem.magnetRange = new Vector2(9999, 9999);
                }
            }
        }
    }
}
