using UnityEngine;

/// <summary>
/// Ice wall raised where one of Neera's ice-wall shots bursts. It slides with the velocity its
/// creator gives it, slowing to a stop, and shatters when its duration ends or once something it
/// hit sets enemyCollision. Enemies of another faction take attackPower; players of another
/// faction are hurt.
/// </summary>
public class NeeraIceWall : FPBaseObject {

	public static int classID = -1;

	[Header("Ice Wall Settings")]
	public FPHitBox hbTouch;
	public float attackPower = 5;
	public float attackEnemyInvTime = 10;
	public float duration = 90;
	/// <summary>
	/// Speed lost per unit of time while sliding.
	/// </summary>
	public float friction = 0.25f;

	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public string faction;
	[HideInInspector]
	public bool enemyCollision;

	private float genericTimer;

	// Use this for initialization
	new void Start () {

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Cleared on reuse; the creator sets faction and slide speed afterwards.
		enemyCollision = false;
		genericTimer = 0;
		velocity = new Vector2(0, 0);
		attackKnockback = new Vector2(0, 0);
	}

	// Update is called once per frame
	void Update () {

		// The slide speed falls by friction per unit of time until it reaches zero.
		if (velocity.x > 0) {
			velocity.x = Mathf.Max(0, velocity.x - friction * FPStage.deltaTime);
		}
		else if (velocity.x < 0) {
			velocity.x = Mathf.Min(0, velocity.x + friction * FPStage.deltaTime);
		}
		position.x += velocity.x * FPStage.deltaTime;
		attackKnockback = new Vector2(velocity.x * 0.5f, 0);
		genericTimer += FPStage.deltaTime;

		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (FPCollision.CheckOOBB(this, hbTouch, gb, thisPlayer.hbTouch)) {
				if (faction != thisPlayer.faction) {
					if (thisPlayer.invincibilityTime <= 0) {
						thisPlayer.healthDamage = Mathf.Max(thisPlayer.healthDamage, attackPower * 0.1f);
						// Pushes the player away from the wall's centre.
						if (thisPlayer.position.x < position.x) {
							thisPlayer.hurtKnockbackX = -4;
						}
						else {
							thisPlayer.hurtKnockbackX = 4;
						}
					}
					enemyCollision = true;
				}
			}
		}

		if (enemyCollision || genericTimer > duration) {
			WhiteBurst tempBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			tempBurst.SetType(FPExplodeType.ICEWALL);
			FPStage.DestroyStageObject(this);
		}
	}
}
