using UnityEngine;

/// <summary>
/// A big ball that keeps bouncing where it is placed. A FireHopper landing on hbWeakpoint rides it
/// (and becomes its parentObject). A player's attack on hbWeakpoint knocks the ball away and, if
/// it is ridden, sets dismount so the rider lets go.
/// </summary>
public class BouncyBall : FPBase360 {

	public static int classID;

	[Header("Ball Settings")]
	public FPHitBox hbWeakpoint;
	public float gravityStrength = -0.375f;
	public float bounceSpeed = 8;

	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public bool dismount;

	private float hitTimer;

	// Use this for initialization
	new void Start () {

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		parentObject = null;
		dismount = false;
		hitTimer = 0;
	}

	// Update is called once per frame
	void Update () {

		// dismount stays set only until the rider has let go.
		if (parentObject == null) {
			dismount = false;
		}

		velocity.y += gravityStrength * FPStage.deltaTime;

		Process360Movement();

		// Every landing relaunches it at bounceSpeed, so the bounce never dies down.
		if (velocity.y < 0 && onGround) {
			onGround = false;
			velocity.y = bounceSpeed;
		}
		else if (colliderWall != null) {
			velocity.x = -prevVelocity.x;
		}

		// A player's hit counts once per 10 units of time.
		if (hitTimer > 0) {
			hitTimer -= FPStage.deltaTime;
		}
		else {
			FPBaseObject gb = null;
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				if (FPCollision.CheckOOBB(gb, thisPlayer.hbAttack, this, hbWeakpoint)) {
					hitTimer = 10;
					onGround = false;
					velocity.x = thisPlayer.attackKnockback.x;
					velocity.y = bounceSpeed;
					if (parentObject != null) {
						dismount = true;
					}
					FPStage.CreateStageObject(HitSpark.classID, (thisPlayer.position.x + position.x) * 0.5f, (thisPlayer.position.y + position.y) * 0.5f);
				}
			}
		}
	}
}
