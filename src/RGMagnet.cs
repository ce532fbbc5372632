/*
 * A magnet that cycles through four states. State_Grab waits at the first waypoint while pulling
 * up on players inside hbTouch, State_MoveForward follows pathWaypoints leg by leg, State_Release
 * waits at the last waypoint while its parts drop away, and State_MoveBackward runs the path in
 * reverse back to Grab. currentWaypoint and movementTimer are shared by all four states, and each
 * state resets or steps them when it hands over. Positions are offsets from the start position
 * captured in Start, and PlatformCollision carries along players standing on any of its colliders.
 */
using UnityEngine;

public class RGMagnet : FPBaseObject
{
    // Attributes
    public static int classID;

    public FPObjectState state;
    [Header("Magnet Settings")]
    public FPHitBox hbTouch;
    /// <summary>
    /// Offsets from start; entry 0 is where each cycle begins and ends, and at least two entries
    /// are needed to form a leg.
    /// </summary>
    public Vector2[] pathWaypoints;
    /// <summary>
    /// Child objects that slide into place during Grab and drop away during Release.
    /// </summary>
    public GameObject[] parts;
    /// <summary>
    /// partOffsetStart is the Y offset from a part's resting local height where it is hidden and
    /// starts its slide; partOffsetEnd is the offset at or below which a falling part is hidden
    /// again.
    /// </summary>
    public float partOffsetStart;
    public float partOffsetEnd;
    /// <summary>
    /// Time spent waiting in each of Grab and Release, in stage time units.
    /// </summary>
    public float stopDuration = 100;
    public float moveSpeed = 4;
    public FPHitBox hbHanging;

    [Header("Sfx Settings")]
	public AudioClip sfxMagnetOn;
	public AudioClip sfxMove;
	public AudioClip sfxStop;

    /// <summary>
    /// partGravity is each part's fall speed during Release; partYStart is each part's resting
    /// local Y recorded at Start.
    /// </summary>
    private float[] partGravity;
    private float[] partYStart;
    
    /// <summary>
    /// currentWaypoint is the index being headed for. movementTimer is elapsed time in the waiting
    /// states and a 0 to 1 interpolation fraction in the moving states.
    /// </summary>
    private int currentWaypoint;
    private float movementTimer;
    private Vector2 start;

    private Collider2D [] colliderPlatform;

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 1, 0.7f);

        if (pathWaypoints.Length > 0)
        {
            for (int c = 0; c < pathWaypoints.Length; c++)
            {
                // Spheres are drawn relative to the current transform, so they match the path only
                // while the object sits at its start.
                Gizmos.DrawWireSphere(new Vector3(transform.position.x + pathWaypoints[c].x, transform.position.y + pathWaypoints[c].y, transform.position.z), 16);
            }
        }
    }


    private void OnDrawGizmosSelected()
    {
        Vector3 _topLeft;
        Vector3 _bottomRight;
        _topLeft.z = 0;
        _bottomRight.z = 0;

        //draw touch boundary
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);

            _topLeft.x = transform.position.x + hbTouch.left;
            _bottomRight.x = transform.position.x + hbTouch.right;
            _topLeft.y = transform.position.y + hbTouch.top;
            _bottomRight.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(_topLeft, _bottomRight);

            _topLeft.x = transform.position.x + hbTouch.left;
            _bottomRight.x = transform.position.x + hbTouch.right;
            _topLeft.y = transform.position.y + hbTouch.bottom;
            _bottomRight.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_topLeft, _bottomRight);

            _topLeft.x = transform.position.x + hbTouch.left;
            _bottomRight.x = transform.position.x + hbTouch.left;
            _topLeft.y = transform.position.y + hbTouch.top;
            _bottomRight.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_topLeft, _bottomRight);

            _topLeft.x = transform.position.x + hbTouch.right;
            _bottomRight.x = transform.position.x + hbTouch.right;
            _topLeft.y = transform.position.y + hbTouch.top;
            _bottomRight.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_topLeft, _bottomRight);
        }
    }

    //Start is called before the first frame update
    void Start()
    {
        if (parts.Length > 0)
        {
            partGravity = new float[parts.Length];
            partYStart = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // Each part records its resting height, is shifted by partOffsetStart and stays
                // hidden until Grab reveals it.
                partYStart[i] = parts[i].transform.localPosition.y;
                parts[i].transform.localPosition += new Vector3(0, partOffsetStart, 0);
                parts[i].SetActive(false);
            }
        }

        // All Collider2D components are kept, so a player on any of them is carried.
        colliderPlatform = GetComponents<Collider2D>();
        start.x = transform.position.x;
        start.y = transform.position.y;
        // Starting in Grab with currentWaypoint 0 means the first Grab ends by stepping to
        // waypoint 1.
        state = State_Grab;

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    //Update is called once per frame
    void Update()
    {
        // Object state
        if (state != null)
            state();
    }

    private void State_Grab()
    {
        movementTimer += FPStage.deltaTime;

        if (parts.Length > 0)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                // Parts appear five time units apart, part i once movementTimer reaches 5*i, and
                // each rises 20 per unit of time until it reaches its resting height, never past
                // it.
                if (movementTimer >= i * 5)
                {
                    parts[i].SetActive(true);
                    parts[i].transform.localPosition = new Vector3(parts[i].transform.localPosition.x,
                        Mathf.Min(parts[i].transform.localPosition.y + (20 * FPStage.deltaTime), partYStart[i]),
                        parts[i].transform.localPosition.z);
                }
            }
        }
        
        //stop duration
        if (movementTimer >= stopDuration)
        {
            // The magnet heads for waypoint 1 and is set always active for the whole trip.
            movementTimer = 0;
            currentWaypoint++;
            state = State_MoveForward;

            activationMode = FPActivationMode.ALWAYS_ACTIVE;
        }

        FPBaseObject _playerObject;
        _playerObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref _playerObject))
        {
            FPPlayer _player;
            _player = (FPPlayer)_playerObject;

            // Only players overlapping hbTouch who are not hanging, balled, KO or recovering are
            // pulled. This runs every frame of Grab, including the wait before all the parts are
            // in place.
            if (!FPCollision.CheckAABB(this, hbTouch, _playerObject, _player.hbTouch))
                continue;
            if (_player.state == _player.State_Hanging)
                continue;
            if (_player.state == _player.State_Ball)
                continue;
            if (_player.state == _player.State_KO)
                continue;
            if (_player.state == _player.State_KO_Recover)
                continue;

            if (_player.state == _player.State_Ground)
            {
                _player.state = _player.State_InAir;
            }
                    
            if (_player.currentAnimation == "Jumping" && _player.velocity.y > 0)
                _player.SetPlayerAnimation("Spring");

            // Jump and boost flags are cleared every frame the player is held. A grounded player
            // is lifted off with its ground speed kept as horizontal velocity.
            _player.jumpReleaseFlag = false;
            _player.jumpAbilityFlag = false;
            _player.boostCount = 0;
            if (_player.onGround == true)
            {
                _player.angle = 0;
                _player.velocity.x = _player.groundVel;
                _player.onGround = false;
            }

            //also slow falling gravity a bit
            _player.velocity.y = Mathf.Min((_player.velocity.y - (_player.gravityStrength * FPStage.deltaTime)) + (1 * FPStage.deltaTime), 10);
        }
    }

    private void State_MoveForward()
    {
        Vector2 _previousPosition;
        // The leg runs from waypoint currentWaypoint-1 to currentWaypoint, so currentWaypoint must
        // be at least 1 here.
        _previousPosition = start + pathWaypoints[currentWaypoint - 1];

        Vector2 _nextPosition;
        _nextPosition = start + pathWaypoints[currentWaypoint];

        float _totalDistance;
        _totalDistance = Vector2.Distance(_previousPosition, _nextPosition);

        float _lerpSpeed;
        // Dividing by the leg length keeps the speed at moveSpeed units per time unit for any leg.
        // Example: a 200 unit leg with moveSpeed 4 adds 0.02 per unit and takes 50 units of time.
        _lerpSpeed = moveSpeed / _totalDistance;

        // The fraction is clamped to 0..1 so the last step lands exactly on the waypoint.
        movementTimer = Mathf.Min(Mathf.Max(movementTimer + (_lerpSpeed * FPStage.deltaTime), 0.0f), 1.0f);

        //calculate platform delta
        Vector2 _platformDelta;
        // Old minus new position, handed to PlatformCollision so standing players ride along.
        _platformDelta = position;

        position.x = (_previousPosition.x * (1.0f - movementTimer) + (_nextPosition.x * movementTimer));
        position.y = (_previousPosition.y * (1.0f - movementTimer) + (_nextPosition.y * movementTimer));

        _platformDelta.x -= position.x;
        _platformDelta.y -= position.y;

        PlatformCollision(_platformDelta);

        if (movementTimer >= 1.0f)
        {
            movementTimer = 0;
            currentWaypoint++;

            // After the final leg, currentWaypoint equals the waypoint count; Release waits there
            // and activation returns to range-based.
            if (currentWaypoint >= pathWaypoints.Length)
            {
                state = State_Release;
                activationMode = FPActivationMode.XY_RANGE;
            }
        }
    }

    private void State_Release()
    {
        movementTimer += FPStage.deltaTime;

        if (parts.Length > 0)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                // Parts fall in reverse order, three units apart. With 4 parts, part 3 starts at
                // 3, part 2 at 6 and part 0 at 12.
                if (movementTimer >= (parts.Length * 3) - (i * 3))
                {
                    // Fall speed grows by 0.375 per unit of time, down to a limit of -20.
                    partGravity[i] = Mathf.Max(partGravity[i] - (0.375f * FPStage.deltaTime), -20);

                    parts[i].transform.localPosition = new Vector3(parts[i].transform.localPosition.x,
                        parts[i].transform.localPosition.y + (partGravity[i] * FPStage.deltaTime),
                        parts[i].transform.localPosition.z);

                    // A part that has fallen to partOffsetEnd below its rest height is put back at
                    // its hidden start offset and switched off, ready for the next Grab.
                    if (parts[i].transform.localPosition.y <= partYStart[i] + partOffsetEnd)
                    {
                        parts[i].transform.localPosition = new Vector3(parts[i].transform.localPosition.x,
                            partYStart[i] + partOffsetStart,
                            parts[i].transform.localPosition.z);

                        partGravity[i] = 0;
                        parts[i].SetActive(false);
                    }
                }
            }
        }

        //stop duration
        if (movementTimer >= stopDuration)
        {
            // When the wait ends, every part is reset and hidden, including ones still falling, so
            // Grab always starts them from the same place.
            if (parts.Length > 0)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].transform.localPosition = new Vector3(parts[i].transform.localPosition.x,
                                            partYStart[i] + partOffsetStart,
                                            parts[i].transform.localPosition.z);

                    partGravity[i] = 0;
                    parts[i].SetActive(false);
                }
            }

            movementTimer = 0;
            // Stepping back to Length-1 makes the first backward leg run from the last waypoint to
            // the one before it.
            currentWaypoint--;
            state = State_MoveBackward;

            activationMode = FPActivationMode.ALWAYS_ACTIVE;
        }
    }

    private void State_MoveBackward()
    {
        Vector2 _previousPosition;
        _previousPosition = start + pathWaypoints[currentWaypoint];

        Vector2 _nextPosition;
        _nextPosition = start + pathWaypoints[currentWaypoint - 1];

        float _totalDistance;
        _totalDistance = Vector2.Distance(_previousPosition, _nextPosition);

        float _lerpSpeed;
        _lerpSpeed = moveSpeed / _totalDistance;

        movementTimer = Mathf.Min(Mathf.Max(movementTimer + (_lerpSpeed * FPStage.deltaTime), 0.0f), 1.0f);

        //calculate platform delta
        Vector2 _platformDelta;
        _platformDelta = position;

        position.x = (_previousPosition.x * (1.0f - movementTimer) + (_nextPosition.x * movementTimer));
        position.y = (_previousPosition.y * (1.0f - movementTimer) + (_nextPosition.y * movementTimer));

        _platformDelta.x -= position.x;
        _platformDelta.y -= position.y;

        PlatformCollision(_platformDelta);

        if (movementTimer >= 1.0f)
        {
            movementTimer = 0;
            currentWaypoint--;
            
            // The last backward leg ends on waypoint 0; Grab then steps forward again, so the
            // cycle repeats.
            if (currentWaypoint <= 0)
            {
                state = State_Grab;
                activationMode = FPActivationMode.XY_RANGE;
            }
        }
    }

    /// <summary>
    /// There is no solid pushback here; players standing on any of the colliders are shifted by the
    /// delta and given half of it as platform velocity.
    /// </summary>
    private void PlatformCollision(Vector2 platformDelta)
    {
        //check for player collision
        for (int c = 0; c < colliderPlatform.Length; c++)
        {
            if (colliderPlatform[c] != null)
            {
                FPBaseObject _playerObject;
                _playerObject = null;
                while (FPStage.ForEach(FPPlayer.classID, ref _playerObject))
                {
                    FPPlayer _player;
                    _player = (FPPlayer)_playerObject;

                    //check if player is standing on this platform
                    if (_player.colliderGround == colliderPlatform[c])
                    {
                        _player.position.x -= platformDelta.x;
                        _player.position.y -= platformDelta.y;

                        //add vertical force
                        _player.currentPlatformVelocity = (platformDelta * -0.5f);
                    }
                }
            }
        }
    }
}
