using UnityEngine;

/// <summary>
/// Neera's freeze shot. It flies under gravityStrength until explodeTimer runs out, it meets
/// terrain, or something it hit sets enemyCollision. Enemies of another faction read freezeTime
/// and freeze (or take attackPower once they can no longer be frozen); players of another faction
/// are hurt.
/// </summary>
public class NeeraFreeze : FPBaseObject {

	public static int classID = -1;

	[Header("Projectile Settings")]
	public FPHitBox hbTouch;
	public float attackPower = 5;
	public float attackEnemyInvTime = 10;
	public float freezeTime = 120;
	public float gravityStrength;
	/// <summary>
	/// Time left before the shot bursts on its own; counts down.
	/// </summary>
	public float explodeTimer = 120;

	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public string faction;
	[HideInInspector]
	public bool enemyCollision;
	[HideInInspector]
	public FPPlayer parentObject;

	// Use this for initialization
	new void Start () {

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Cleared on reuse; the creator sets velocity, fuse, owner and faction afterwards.
		enemyCollision = false;
		parentObject = null;
		velocity = new Vector2(0, 0);
		attackKnockback = new Vector2(0, 0);
	}

	// Update is called once per frame
	void Update () {

		velocity.y += gravityStrength * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (direction == FPDirection.FACING_LEFT)
			scale.x = -1;
		else
			scale.x = 1;

		attackKnockback = new Vector2(velocity.x * 0.5f, velocity.y * 0.5f);
		explodeTimer -= FPStage.deltaTime;

		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (FPCollision.CheckOOBB(this, hbTouch, gb, thisPlayer.hbTouch)) {
				if (faction != thisPlayer.faction) {
					if (thisPlayer.invincibilityTime <= 0) {
						thisPlayer.healthDamage = Mathf.Max(thisPlayer.healthDamage, attackPower * 0.1f);
						thisPlayer.hurtKnockbackX = velocity.x * 0.5f;
					}
					enemyCollision = true;
				}
			}
		}

		if (enemyCollision || explodeTimer <= 0 || FPCollision.CheckTerrainCircle(this, 12)) {
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}
}
