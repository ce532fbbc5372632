/*
 * A thrown disc flies under gravity for travelTime frames, hangs in place for hangTime frames,
 * then flies back to its thrower and removes itself. Update runs the current state delegate and
 * counts down hitStun. It also watches the thrower, which is either a player (parentObject) or a
 * boss (parentBoss), and starts State_Return early if the thrower gets more than 360 units away.
 * Players of another faction take contact damage only when the thrower is a boss. ObjectCreated
 * clears both thrower references, so the spawning code must assign one afterwards, or State_Return
 * removes the disc on its first frame.
 */
using UnityEngine;

public class CarolJumpDisc : FPBase360
{
	/// <summary>
	/// Type ID from FPStage.RegisterObjectType, also copied into objectID; it is static, so all
	/// discs share it.
	/// </summary>
	public static int classID;
	public FPObjectState state;
	[Header("Projectile Settings")]
	public float travelSpeed;
	/// <summary>
	/// Frames of flight in State_Default; ObjectCreated loads it into genericTimer.
	/// </summary>
	public float travelTime;
	public float hangTime;
	public float gravityStrength;
	public FPHitBox hbTouch;
	public float attackPower;
	public float attackHitStun;
	public float attackEnemyInvTime;
	/// <summary>
	/// Counts down each frame in Update. While it is above half of attackHitStun, flight movement
	/// and return progress are frozen, and the return lerp waits until it reaches zero.
	/// </summary>
	[HideInInspector] public float hitStun;
	/// <summary>
	/// Shared by every state: a countdown in State_Default and State_Hang, then a 0 to 1 progress
	/// fraction in State_Return.
	/// </summary>
	[HideInInspector] public float genericTimer = 0f;
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public PlayerBoss parentBoss;
	private float distanceFromParent;
	[HideInInspector] public bool enemyCollision = false;
	[HideInInspector] public bool parentHasWarped = false;
	/// <summary>
	/// Where the return flight began; State_Return interpolates from here to the thrower.
	/// </summary>
	Vector2 startPoint;
	/// <summary>
	/// The player last hit; while set, State_Default and State_Hang pull the disc toward it.
	/// </summary>
	[HideInInspector] public FPBaseObject targetEnemy = null;
	[HideInInspector] public string faction;
	[Header("Sfx Settings")]
	public float soundRange;
	public AudioClip sfxExplode;
    [HideInInspector] public Vector2 attackKnockback;
	[HideInInspector] public Animator animator;
	// Use this for initialization
	void Start () 
	{
		state = new FPObjectState (State_Default);
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		this.genericTimer = this.travelTime;
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		parentHasWarped = false;
		enemyCollision = false;
		onGround = false;
		this.targetEnemy = null;
		state = new FPObjectState(State_Default);
		this.parentObject = null;
		this.parentBoss = null;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(FPStage.objectsRegistered && state != null)
		{
			state();
		}
		if (hitStun > 0f) 
		{
			hitStun -= FPStage.deltaTime;
		}
		if (parentObject != null) 
		{
			FPBaseObject _tempObj = null;
			while (FPStage.ForEach(FPPlayer.classID, ref _tempObj))
			{
				FPPlayer _tempObject = (FPPlayer)_tempObj;
				if (parentObject == _tempObject) 
				{
					if (_tempObject.state == _tempObject.State_Hurt) 
					{
						parentHasWarped = false;
					}
					// Distance is taken to the thrower's predicted next position (position plus
					// velocity, plus groundVel on x), so a fast-moving thrower triggers the recall
					// sooner.
					distanceFromParent = Mathf.Sqrt (Mathf.Pow ((parentObject.position.x + parentObject.velocity.x + parentObject.groundVel) - position.x, 2) + Mathf.Pow ((parentObject.position.y + parentObject.velocity.y) - position.y, 2));
					// Beyond 360 units the disc stops whatever it was doing and heads back.
					// Checking state first keeps startPoint and the timer from being reset again
					// each frame during the return.
					if (Mathf.Abs (distanceFromParent) > 360f && state != State_Return) {
						startPoint = new Vector2 (position.x, position.y);
						genericTimer = 0;
						state = State_Return;
					}
				}
			}
		} 
		else if (parentBoss != null) 
		{
			FPBaseObject _tempObj = null;
			while (FPStage.ForEach(PlayerBoss.classID, ref _tempObj))
			{
				PlayerBoss _tempObject = (PlayerBoss)_tempObj;
				if (parentBoss == _tempObject) 
				{
					if (_tempObject.state == _tempObject.State_Hurt) 
					{
						parentHasWarped = false;
					}
					distanceFromParent = Mathf.Sqrt (Mathf.Pow ((parentBoss.position.x + parentBoss.velocity.x + parentBoss.groundVel) - position.x, 2) + Mathf.Pow ((parentBoss.position.y + parentBoss.velocity.y) - position.y, 2));
					if (Mathf.Abs (distanceFromParent) > 360f && state != State_Return) {
						startPoint = new Vector2 (position.x, position.y);
						genericTimer = 0;
						state = State_Return;
					}
				}
			}

			// Only a boss-thrown disc reaches this loop, so only it damages players.
			_tempObj = null;
			while (FPStage.ForEach(FPPlayer.classID, ref _tempObj))
			{
				FPPlayer _tempObject = (FPPlayer)_tempObj;
				if (FPCollision.CheckOOBB (this, hbTouch, _tempObj, _tempObject.hbTouch) == true && _tempObject.faction != faction) 
				{
					// A player with no invincibility takes 0.2 damage plus knockback.
					if (_tempObject.invincibilityTime <= 0f) 
					{
						this.hitStun = attackHitStun;
						this.targetEnemy = _tempObject;
						// A guardTime at or below GUARD_VULNERABILITY_PERIOD also stuns the player
						// for 4.
						if (_tempObject.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD) {
							_tempObject.hitStun = 4f;
						}
						
						// Vector2.Angle is unsigned (0 to 180). A player directly right gets
						// knockback (-5, 3), one directly left gets (5, 3), and one straight above
						// or below gets about (0, -2).
						_tempObject.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, _tempObject.position - position)) * -5f;
						_tempObject.hurtKnockbackY = Mathf.Sin (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, _tempObject.position - position)) * -5f + 3f;
						_tempObject.healthDamage += 0.2f;
						_tempObject.Action_HitSpark (this);
					}
					else if(_tempObject.state == _tempObject.State_Hurt || _tempObject.state == _tempObject.State_Ground || _tempObject.state == _tempObject.State_InAir)
					{
						if (_tempObject.invincibilityTime <= 54f) //most attacks give invincibility 60 frames, this will be the lowest
						{
							this.hitStun = attackHitStun;
							this.targetEnemy = _tempObject;
							if (_tempObject.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD) {
								_tempObject.hitStun = 4f;
							}

							_tempObject.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, _tempObject.position - position)) * -5f;
							_tempObject.hurtKnockbackY = Mathf.Sin (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, _tempObject.position - position)) * -5f + 3f;
							_tempObject.healthDamage += 0.1f;
							_tempObject.invincibilityTime = 0;
							_tempObject.Action_HitSpark (this);
						}
					}
				}
			}
		}
	}

	private void State_Default ()
	{
		// Movement runs only in the second half of a stun. For example, with attackHitStun 10 the
		// disc is frozen while hitStun is above 5.
		if (hitStun <= (attackHitStun * 0.5f)) 
		{
			velocity.y += gravityStrength * FPStage.deltaTime;
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			// Because of the else-if, only one boundary is applied per frame: y is capped 32 above
			// the top boundary, or x is floored 32 left of the left boundary.
			if (FPCamera.stageCamera.enforceBoundaryT && position.y > FPCamera.stageCamera.newYboundaryT + 32f) 
			{
				position.y = FPCamera.stageCamera.newYboundaryT + 32f;
			} 
			else if(FPCamera.stageCamera.enforceBoundaryL && position.x < FPCamera.stageCamera.newXboundaryL - 32f)
			{
				position.x = FPCamera.stageCamera.newXboundaryL - 32f;
			}
			Process360Movement ();
        }
		// The flight timer keeps running during a stun, so a hit shortens the flight.
		genericTimer -= FPStage.deltaTime;
        // Recomputed each frame as 75% of velocity, e.g. velocity (8, -4) gives (6, -3).
        attackKnockback = new Vector2(velocity.x * 0.75f, velocity.y * 0.75f);
		if (genericTimer < 0) 
		{
			velocity.x = 0;
			velocity.y = 0;
			groundVel = 0;
			genericTimer = hangTime;
            state = State_Hang;
		}
        if (enemyCollision == true)
        {
            Collide();
            enemyCollision = false;
        }
        if (targetEnemy != null)
        {
            // Each frame the disc moves 20% of the way to the target, e.g. x 100 toward 150
            // becomes 110. This is not scaled by deltaTime.
            position.x = (position.x * 4f + targetEnemy.position.x) * 0.2f;
            position.y = (position.y * 4f + targetEnemy.position.y) * 0.2f;
        }

    }

	public void State_Hang ()
	{
		velocity.x = 0;
		velocity.y = 0;
		groundVel = 0;
		genericTimer -= FPStage.deltaTime;
		if (genericTimer < 0) 
		{
			// The return starts here with targetEnemy cleared, so the pull below only acts while
			// hanging.
			startPoint = new Vector2 (position.x, position.y);
			genericTimer = 0;
            targetEnemy = null;
			state = State_Return;
            // The Bike animation is swapped back to Default for the return.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Bike"))
            {
                animator.Play("Default");
            }
		}

		Process360Movement ();
        if (targetEnemy != null)
        {
            position.x = (position.x * 4f + targetEnemy.position.x) * 0.2f;
            position.y = (position.y * 4f + targetEnemy.position.y) * 0.2f;
        }
	}

	public void State_Return ()
	{
		if (parentObject != null) 
		{
			FPBaseObject _tempObj = null;
			while (FPStage.ForEach(FPPlayer.classID, ref _tempObj))
			{
				FPPlayer _tempObject = (FPPlayer)_tempObj;
				// Progress per frame is 0.04 plus (320 - d) / 2560, with d clamped to 320. At d =
				// 320 the return takes 25 frames, and at d = 0 the step is 0.165, about 6 frames.
				// The loop adds this for every player it visits, each measured from that player,
				// not only the thrower.
				float maxDist = 320f;
				float actualDist = Mathf.Min (maxDist, Mathf.Abs(Mathf.Sqrt (Mathf.Pow (_tempObject.position.x - startPoint.x, 2) + Mathf.Pow (_tempObject.position.y - startPoint.y, 2))));
				if (hitStun <= (attackHitStun * 0.5f)) 
				{
					genericTimer += FPStage.deltaTime * (0.04f + ((maxDist - actualDist) / (maxDist * 8f)));
				}
				if (parentObject == _tempObject && hitStun <= 0f) 
				{
					// Straight-line interpolation toward the thrower's current position, e.g. at
					// genericTimer 0.5 the disc sits halfway.
					position.x = startPoint.x * (1f - genericTimer) + _tempObject.position.x * genericTimer;
					position.y = startPoint.y * (1f - genericTimer) + _tempObject.position.y * genericTimer;
				}
			}
		} 
		else if (parentBoss != null) 
		{
			FPBaseObject _tempObj = null;
			while (FPStage.ForEach(PlayerBoss.classID, ref _tempObj))
			{
				PlayerBoss _tempObject = (PlayerBoss)_tempObj;
				float maxDist = 320f;
				float actualDist = Mathf.Min (maxDist, Mathf.Abs(Mathf.Sqrt (Mathf.Pow (_tempObject.position.x - startPoint.x, 2) + Mathf.Pow (_tempObject.position.y - startPoint.y, 2))));
				if (hitStun <= (attackHitStun * 0.5f)) 
				{
					genericTimer += FPStage.deltaTime * (0.04f + ((maxDist - actualDist) / (maxDist * 8f)));
				}
				if (parentBoss == _tempObject && hitStun <= 0f) 
				{
					position.x = startPoint.x * (1f - genericTimer) + _tempObject.position.x * genericTimer;
					position.y = startPoint.y * (1f - genericTimer) + _tempObject.position.y * genericTimer;
				}
			}
		}
		// The disc is removed on hitting terrain, on reaching the thrower (timer 1), or when
		// it has neither a parentObject nor a parentBoss.
		if ((FPCollision.CheckTerrainCircle (this, halfWidth)) || genericTimer >= 1 || (parentObject == null && parentBoss == null)) 
		{
			parentObject = null;
			parentBoss = null;
			// A WhiteBurst marks where the disc vanished.
			FPStage.CreateStageObject (WhiteBurst.classID, position.x, position.y);
			FPStage.DestroyStageObject (this);
		}
	}

    public void Collide()
    {
    }
}
