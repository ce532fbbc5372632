using UnityEngine;

/// <summary>
/// Milla's shield. It is held in front of its owner, aimed by specialAttackDirection, for as long
/// as the owner stays in State_Milla_Shield. Once the owner leaves that state the shield is let go:
/// it flies out along its aim for releaseTime, then returns to the pool. Enemies, item boxes and
/// blocks test hbAttack; projectiles test hbBlock and bounce back off it.
/// </summary>
public class MillaShield : FPBaseObject {

	public static int classID = -1;

	[Header("Shield Settings")]
	public FPHitBox hbAttack;
	public FPHitBox hbBlock;
	public float attackPower = 2;
	public float attackEnemyInvTime = 5;
	/// <summary>
	/// Distance from the owner's centre to the held shield.
	/// </summary>
	public float holdDistance = 32;
	public float releaseSpeed = 12;
	public float releaseTime = 20;

	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public string faction; //Who does this object protect?
	[HideInInspector]
	public bool superShield;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public Animator animator;

	[Header("Sfx Settings")]
	public AudioClip sfxBlock;

	private bool released;
	private float releaseTimer;
	private float aimAngle;

	// Use this for initialization
	new void Start () {

		// Set before registering, because creators call animator.Play right after CreateStageObject.
		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Creators set the owner, faction and power after this; a reused shield starts held.
		parentObject = null;
		superShield = false;
		released = false;
		releaseTimer = 0;
		aimAngle = 0;
		velocity = new Vector2(0, 0);
		attackKnockback = new Vector2(0, 0);
	}

	/// <summary>
	/// Puts the shield holdDistance away from its owner along the aim. specialAttackDirection is in
	/// degrees above the facing direction (90 up, -45 down-forward), so it is mirrored for a
	/// left-facing owner, and the whole aim turns with the owner's angle.
	/// </summary>
	public void setPos() {
		direction = parentObject.direction;
		if (direction == FPDirection.FACING_LEFT) {
			aimAngle = parentObject.angle + 180 - parentObject.specialAttackDirection;
			angle = parentObject.angle - parentObject.specialAttackDirection;
			scale.x = -1;
		}
		else {
			aimAngle = parentObject.angle + parentObject.specialAttackDirection;
			angle = parentObject.angle + parentObject.specialAttackDirection;
			scale.x = 1;
		}
		position.x = parentObject.position.x + Mathf.Cos(Mathf.Deg2Rad * aimAngle) * holdDistance;
		position.y = parentObject.position.y + Mathf.Sin(Mathf.Deg2Rad * aimAngle) * holdDistance;

		// A held shield pushes what it hits outward along the aim.
		attackKnockback = new Vector2(Mathf.Cos(Mathf.Deg2Rad * aimAngle) * 4, Mathf.Sin(Mathf.Deg2Rad * aimAngle) * 4);
	}

	// Update is called once per frame
	void Update () {

		if (!released) {
			if (parentObject != null && parentObject.state == parentObject.State_Milla_Shield) {
				setPos();
			}
			else {
				// The owner let go (or never held it): the shield flies off along its last aim,
				// from the owner in case it was let go before it was ever placed.
				if (parentObject != null) {
					setPos();
				}
				released = true;
				releaseTimer = 0;
				velocity.x = Mathf.Cos(Mathf.Deg2Rad * aimAngle) * releaseSpeed;
				velocity.y = Mathf.Sin(Mathf.Deg2Rad * aimAngle) * releaseSpeed;
			}
		}

		if (released) {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			attackKnockback = new Vector2(velocity.x * 0.5f, velocity.y * 0.5f);

			releaseTimer += FPStage.deltaTime;
			if (releaseTimer >= releaseTime) {
				FPStage.DestroyStageObject(this);
				return;
			}
		}

		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (FPCollision.CheckOOBB(this, hbAttack, gb, thisPlayer.hbTouch)) {
				// Players of the same faction as the shield are not hurt.
				if (faction != thisPlayer.faction) {
					if (thisPlayer.invincibilityTime <= 0) {
						// attackPower is scaled by 0.1 into health damage.
						thisPlayer.healthDamage += (attackPower * 0.1F);
						thisPlayer.hurtKnockbackX = attackKnockback.x;
						thisPlayer.hurtKnockbackY = attackKnockback.y;
					}
				}
			}
		}
	}
}
