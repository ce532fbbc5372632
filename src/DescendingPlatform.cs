/*
 * A platform that stays put until a grounded player stands on it, then moves vertically at
 * descendSpeed per unit of stage time until it reaches startY + descendDistance. While it moves,
 * it carries any player standing on it and keeps the camera shaking. If it is tagged "Terrain
 * Solid", it also pushes players out of a box built from its BoxCollider2D, but only on frames
 * when it is moving. Nothing here clears the trigger once set, so the movement happens once.
 */
using UnityEngine;

public class DescendingPlatform : FPBaseObject
{
    // Attributes
    public static int classID;
    public FPObjectState state;
    public float descendSpeed;
    public float descendDistance;
    public float screenShakeAmount;

    /// <summary>
    /// Set by the first grounded player found standing on this collider; nothing in this class sets
    /// it back to false.
    /// </summary>
    private bool descending;
    private float startY;

    private Collider2D colliderPlatform;
    private FPHitBox hbSolid;

    //Start is called before the first frame update
    void Start()
    {
        // The target height is measured from this placed height, so moving the object in the scene
        // moves the whole travel range with it.
        startY = transform.position.y;

        colliderPlatform = GetComponent<Collider2D>();

        if (tag == "Terrain Solid")
        {
            BoxCollider2D _box2D;
            _box2D = GetComponent<BoxCollider2D>();
            // Edges are local: half the box size either side of the collider offset. Example:
            // size.y 32 and offset.y 4 give top 20 and bottom -12.
            hbSolid.top = (_box2D.size.y * 0.5f) + _box2D.offset.y;
            hbSolid.bottom = (_box2D.size.y * -0.5f) + _box2D.offset.y;
            hbSolid.right = (_box2D.size.x * 0.5f) + _box2D.offset.x;
            hbSolid.left = (_box2D.size.x * -0.5f) + _box2D.offset.x;
            hbSolid.enabled = true;
        }


        base.Start();

        // classID is static, so every instance's Start writes the same shared slot with whatever
        // the stage returns for this type name.
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
	}

    //Update is called once per frame
    void Update()
    {
        //if descending
        if (descending)
        {
            //descend down to certain point
            if ((descendSpeed > 0 && position.y < startY + descendDistance) ||
               (descendSpeed < 0 && position.y > startY + descendDistance))
            {
                // The sign of descendSpeed picks the direction, and descendDistance must share
                // that sign or the test fails on the first frame and it never moves; a zero speed
                // never moves either. Example: startY 100, distance -64 and speed -2 move it down
                // 2 per unit of time until y is at or below 36, overshooting by at most one step.
                Vector2 _platformDelta;
                _platformDelta = position;

                position.y += descendSpeed * FPStage.deltaTime;

                // Max keeps a stronger shake set elsewhere instead of lowering it.
                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, screenShakeAmount);

                // Delta is old minus new position, so subtracting it from a standing player shifts
                // them by exactly the platform's movement, and currentPlatformVelocity gets half
                // that movement.
                _platformDelta.x -= position.x;
                _platformDelta.y -= position.y;

                //check for player collision
                if (colliderPlatform != null)
                {
                    FPBaseObject _playerObject;
                    _playerObject = null;
                    while (FPStage.ForEach(FPPlayer.classID, ref _playerObject))
                    {
                        FPPlayer _player;
                        _player = (FPPlayer)_playerObject;

                        //check if player is standing on this platform
                        if (_player.colliderGround == colliderPlatform)
                        {
                            _player.position.x -= _platformDelta.x;
                            _player.position.y -= _platformDelta.y;

                            //add vertical force
                            _player.currentPlatformVelocity = (_platformDelta * -0.5f);
                        }

                        // Pushback only applies to Terrain Solid platforms because hbSolid is only
                        // filled in for them; KO players pass through.
                        if (tag != "Terrain Solid")
                            continue;
                        if (_player.state == _player.State_KO)
                            continue;

                        switch (FPCollision.SolidAABB(this, hbSolid, _playerObject, _player.hbTouch))
                        {
                            //top
                            case 1:
                                _player.onGround = true;
                                _player.groundAngle = 0;
                                _player.mustRotate = true;
                                _player.velocity.y = 0;
                                break;
                            //left
                            case 2:
                                _player.groundVel = 0.0f;
                                _player.velocity.x = 0.0f;
                                break;
                            //right
                            case 3:
                                _player.groundVel = 0.0f;
                                _player.velocity.x = 0.0f;
                                break;
                            //bottom
                            case 4:
                                if (_player.velocity.y > 0)
                                    _player.velocity.y = 0;
                                break;
                        }
                    }
                }
            }
        }
        else
        {
            //check for player
            FPBaseObject _playerObject;
            _playerObject = null;
            // Any one grounded player on this collider starts the movement; the rest of the loop
            // changes nothing further.
            while (FPStage.ForEach(FPPlayer.classID, ref _playerObject))
            {
                FPPlayer _player;
                _player = (FPPlayer)_playerObject;

                //activate step flag
                if (_player.onGround && _player.colliderGround == colliderPlatform)
                {
                    descending = true;
                }
            }
        }
    }
}
