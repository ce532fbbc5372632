/*
 * Implements a door that stays shut and pushes players back until keysCollected reaches the number
 * of keys, then rises by openOffset and stops. Keys increment keysCollected themselves. Once the
 * count is met, the door adopts its keys as children so they move with it. The state delegate goes
 * Default, Open, Done, and runs only after stage objects are registered.
 */
using UnityEngine;
public class ASBlockDoor : FPBaseObject
{
    public new static int classID;
    public FPObjectState state;
    [Header("Door Settings")]
    public ASBlockDoorKey[] keys;
    public float openOffset;
    [Header("Sfx Settings")]
    public AudioClip sfxDoorOpen;
    [HideInInspector]
    public int keysCollected;
    private float startY;
    private float genericTimer;
    private FPHitBox[] hbPush;
    void Start()
    {
        state = State_Default;
        BoxCollider2D[] pushCollision = GetComponentsInChildren<BoxCollider2D>();
        hbPush = new FPHitBox[pushCollision.Length];
        for (int i = 0; i < hbPush.Length; i++)
        {
            // Push boxes are built from child BoxCollider2D shapes in local space, narrowed 4
            // units on each horizontal side; size.x 32 at x 0 gives left -12 and right 12.
            hbPush[i].left = 0 + (pushCollision[i].transform.localPosition.x + pushCollision[i].offset.x) - (pushCollision[i].size.x * 0.5f) + 4;
            hbPush[i].right = 0 + (pushCollision[i].transform.localPosition.x + pushCollision[i].offset.x) + (pushCollision[i].size.x * 0.5f) - 4;
            hbPush[i].bottom = 0 + (pushCollision[i].transform.localPosition.y + pushCollision[i].offset.y) - (pushCollision[i].size.y * 0.5f);
            hbPush[i].top = 0 + (pushCollision[i].transform.localPosition.y + pushCollision[i].offset.y) + (pushCollision[i].size.y * 0.5f);
            hbPush[i].enabled = true;
        }
        base.Start();
        //register object type
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }
    void Update()
    {
        //run object state
        if (FPStage.objectsRegistered)
            if (state != null)
                state();
    }
    void State_Default()
    {
        //Check for keys
        if (keysCollected >= keys.Length)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] != null)
                {
                    keys[i].allowFloatPositions = true;
                    // Parenting the keys and allowing float positions lets them ride up with the
                    // door.
                    keys[i].transform.parent = transform;
                }
            }
            startY = position.y;
            // The door stays always active while moving, then returns to XY_RANGE once at rest.
            activationMode = FPActivationMode.ALWAYS_ACTIVE;
            state = State_Open;
        }
        FPBaseObject player = null;
        while (FPStage.ForEach(FPPlayer.classID, ref player))
        {
            FPPlayer fpPlayer = (FPPlayer)player;
            for (int h = 0; h < hbPush.Length; h++)
            {
                if (FPCollision.CheckAABB(this, hbPush[h], player, fpPlayer.hbTouch))
                {
                    // Only a left-facing door pushes players, at 16 per time unit to the left; a
                    // right-facing door's boxes do nothing here.
                    if (direction == FPDirection.FACING_LEFT)
                        fpPlayer.position.x -= 16 * FPStage.deltaTime;
                }
            }
        }
    }
    void State_Open()
    {
        if (genericTimer < 30)
        {
            genericTimer += FPStage.deltaTime;
            // For the first 30 time units the door shakes, with y wobbling ±2 around startY.
            position.y = startY + Mathf.Sin(genericTimer * 2) * 2;
        }
        else
        {
            // After the shake, the door rises 6 per time unit until it reaches startY +
            // openOffset.
            position.y += 6 * FPStage.deltaTime;
        }
        if (position.y >= startY + openOffset)
        {
            position.y = startY + openOffset;
            activationMode = FPActivationMode.XY_RANGE;
            state = State_Done;
        }
    }
    void State_Done()
    {

    }
}
