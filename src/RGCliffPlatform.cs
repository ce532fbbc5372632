/*
 * Two linked platforms that leapfrog: standing on the higher one makes its partner swing in a half
 * circle around it, from below to above, so a player can climb by hopping between them. Each
 * platform runs a state delegate in Update, State_Default while idle or State_Moving during a
 * swing, and both states call PlatformCollision, which carries standing players, triggers the
 * partner and applies optional solid pushback. Segment sprites are spread along the line between
 * the pair, and when respawn is on, both platforms can be returned to their start points after
 * having been outside the camera area. Both platforms need partner set for the pair to alternate,
 * since each swing is computed around that platform's own partner.
 */
using UnityEngine;

public class RGCliffPlatform : FPBaseObject
{
    // Attributes
    public static int classID;
    public FPObjectState state;
    public RGCliffPlatform partner;
    public FPChildSprite[] segments;
    public float maxHeight;
    public float acceleration;
    public bool respawnEnabled;

	public AudioClip sfxCliff;
	
    /// <summary>
    /// Vertical gap to the partner at Start, used as the radius of every swing.
    /// </summary>
    private float travelDistance;
    /// <summary>
    /// Set once this platform has been outside the camera area; cleared when the pair is reset.
    /// </summary>
    private bool readyToReset;

    private Collider2D colliderPlatform;
    private FPHitBox hbSolid;

    /// <summary>
    /// Swing angle in degrees, running from 0 to 180.
    /// </summary>
    private float moveTimer;

    private float currentSpeed;

    private Vector2 start;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 1, 1, 1.0f);
        Vector3 _topLeft;
        Vector3 _bottomRight;
        // The gizmo is a box 96 wide and maxHeight tall rising from the object, showing how far
        // the pair may climb before triggering stops.
        _bottomRight.z = 1;
        _bottomRight.y = maxHeight;
        _bottomRight.x = 96;
        _topLeft.z = 0;

        _topLeft.y = transform.position.y;
        _topLeft.x = transform.position.x;
        Gizmos.DrawWireCube(_topLeft + new Vector3(0, maxHeight * 0.5f, 0), _bottomRight);
    }

    //Start is called before the first frame update
    void Start()
    {
        if (partner != null)
        {
            // Only the vertical gap counts; the swing puts the platform directly above or below
            // its partner at both ends regardless of any horizontal offset.
            travelDistance = Mathf.Abs(partner.transform.position.y - transform.position.y);
        }

        start.x = transform.position.x;
        start.y = transform.position.y;

        colliderPlatform = GetComponent<Collider2D>();

        state = State_Default;
        
        // hbSolid is only filled in for Terrain Solid; other tags skip the pushback in
        // PlatformCollision.
        if (tag == "Terrain Solid")
        {
            BoxCollider2D _box2D;
            _box2D = GetComponent<BoxCollider2D>();
            hbSolid.top = (_box2D.size.y * 0.5f) + _box2D.offset.y;
            hbSolid.bottom = (_box2D.size.y * -0.5f) + _box2D.offset.y;
            hbSolid.right = (_box2D.size.x * 0.5f) + _box2D.offset.x;
            hbSolid.left = (_box2D.size.x * -0.5f) + _box2D.offset.x;
            hbSolid.enabled = true;
        }

        //Create children if needed
        if (segments.Length > 0)
        {
            for (int c = 0; c < segments.Length; c++)
            {
                // The array starts out holding inspector references; each is replaced by a fresh
                // instance parented to this platform, so later code only touches the copies.
                segments[c] = Instantiate(segments[c]);
                segments[c].parentObject = this;
                segments[c].transform.parent = transform;
            }
        }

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

        //position the children in place
        if (segments.Length > 0 && partner != null)
        {
            for (int c = 0; c < segments.Length; c++)
            {
                // Segment c sits at fraction c/Length of the way to the partner, so 4 segments sit
                // at 0, 0.25, 0.5 and 0.75 and none lands on the partner; each one's zOffset steps
                // by 0.1.
                float _lerpPercent = (float)c / (float)segments.Length;
                Vector2 _diffPos = new Vector2(partner.position.x - position.x, partner.position.y - position.y);
                segments[c].xOffset = _diffPos.x * _lerpPercent;
                segments[c].yOffset = _diffPos.y * _lerpPercent;
                segments[c].zOffset = c * 0.1f;
            }

            //object respawning
            if (respawnEnabled == true)
            {
                // The test region is the camera rectangle widened on each side by activationRange
                // minus 40.
                float _left = FPCamera.stageCamera.left;
                float _right = FPCamera.stageCamera.right;
                float _top = FPCamera.stageCamera.top;
                float _bottom = FPCamera.stageCamera.bottom;

                //when feet are off camera//
                if (position.x < _left - activationRange.x + 40 ||
                    position.x > _right + activationRange.x - 40 ||
                    position.y > _top + activationRange.y - 40 ||
                    position.y < _bottom - activationRange.y + 40)
                {
                    // Set on any frame this platform is outside that region.
                    readyToReset = true;
                }

                //Once it's not visible anymore and ready to reset//
                else if (readyToReset && (start.x < _left - activationRange.x + 40 ||
                         start.x > _right + activationRange.x - 40 ||
                         start.y > _top + activationRange.y - 40 ||
                         start.y < _bottom - activationRange.y + 40))
                {
                    // The reset runs on a later frame when the platform is back inside the region
                    // while its start point lies outside it. Both platforms are reset together,
                    // through the partner's private fields, so their states stay matched.
                    readyToReset = false;
                    position.x = start.x;
                    position.y = start.y + 0;
                    moveTimer = 0;
                    currentSpeed = 0;
                    // Colliders are switched back on because a swing in progress turns its
                    // platform's collider off.
                    colliderPlatform.enabled = true;
                    state = State_Default;

                    partner.readyToReset = false;
                    partner.position.x = partner.start.x;
                    partner.position.y = partner.start.y;
                    partner.moveTimer = 0;
                    partner.currentSpeed = 0;
                    partner.colliderPlatform.enabled = true;
                    partner.state = partner.State_Default;
                }
            }
        }
    }

    private void State_Default()
    {
        // A zero delta moves nobody, but standing on this platform can still trigger the partner,
        // and solid pushback still applies.
        PlatformCollision(new Vector2(0,0));
    }

    private void State_Moving()
    {
        Vector2 _platformDelta;
        _platformDelta = position;

        // currentSpeed grows every frame, so the swing speeds up; moveTimer advances by that speed
        // and is clamped at 180.
        currentSpeed += acceleration * FPStage.deltaTime;

        moveTimer = Mathf.Min(moveTimer + (currentSpeed * FPStage.deltaTime), 180);

        if (partner != null)
        {
            // This traces a half circle of radius travelDistance around the partner: at 0 degrees
            // directly below, at 90 level and beside it, at 180 directly above. Example:
            // travelDistance 64 at 90 degrees puts it 64 to the right of the partner at the same
            // height, or 64 to the left when facing left.
            position.y = partner.position.y + Mathf.Cos(Mathf.Deg2Rad * moveTimer) * -travelDistance;
            if (direction == FPDirection.FACING_LEFT)
            {
                position.x = partner.position.x + Mathf.Sin(Mathf.Deg2Rad * moveTimer) * -travelDistance;
            }
            else
            {
                position.x = partner.position.x + Mathf.Sin(Mathf.Deg2Rad * moveTimer) * travelDistance;
            }
        }
       
        _platformDelta.x -= position.x;
        _platformDelta.y -= position.y;

        PlatformCollision(_platformDelta);

        // At 180 degrees the platform has landed above its partner. Shake is raised to at least
        // the final speed, the timer and speed restart from zero, and the platform goes idle.
        if (moveTimer >= 180)
        {
            FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, currentSpeed);
            moveTimer = 0;
            currentSpeed = 0;
            state = State_Default;
			
			FPAudio.PlaySfx(sfxCliff);
			
            //re-enable collider
            colliderPlatform.enabled = true;
        }
    }

    /// <summary>
    /// platformDelta is old minus new position. Players standing on this collider are shifted with
    /// the platform and given half the movement as currentPlatformVelocity.
    /// </summary>
    private void PlatformCollision(Vector2 platformDelta)
    {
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
                    _player.position.x -= platformDelta.x;
                    _player.position.y -= platformDelta.y;

                    //add vertical force
                    _player.currentPlatformVelocity = (platformDelta * -0.5f);

                    //check for partner (excludes lower objects)
                    if (position.y < start.y + maxHeight && partner != null &&
                        partner.state == partner.State_Default && position.y > partner.position.y)
                    {
                        // Triggering needs this platform below start.y + maxHeight, above its
                        // partner, and the partner idle. So only standing on the higher platform
                        // swings the lower one, and the chain stops once this one has climbed
                        // maxHeight. The partner's collider stays off for the whole swing.
                        partner.state = partner.State_Moving;
                        partner.colliderPlatform.enabled = false;
                    }
                }

                if (tag != "Terrain Solid")
                    continue;
                if (_player.state == _player.State_KO)
                    continue;

                // KO players are skipped; each hit face zeroes the velocity heading into it, and a
                // top hit also grounds the player flat.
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
