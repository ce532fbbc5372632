using UnityEngine;

/// <summary>
/// Milla's big ice cube, thrown by her master cube. It flies under gravity and bursts on terrain,
/// when its time runs out, or once something it hit sets enemyCollision (enemies, item boxes and
/// breakable blocks do). It hurts players of another faction.
/// </summary>
public class MillaCube : FPBaseObject {

	public static int classID = -1;

	[Header("Projectile Settings")]
	public FPHitBox hbTouch;
	public float attackPower = 8;
	public float attackEnemyInvTime = 10;
	public float gravityStrength = -0.5f;
	public float lifeTime = 90;

	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public string faction;
	[HideInInspector]
	public bool enemyCollision;
	[HideInInspector]
	public FPBaseObject parentObject;

	private float genericTimer;

	// Use this for initialization
	new void Start () {

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 8);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Cleared on reuse so a pooled cube doesn't burst at once or credit the last thrower.
		enemyCollision = false;
		genericTimer = 0;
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
		genericTimer += FPStage.deltaTime;

		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (FPCollision.CheckOOBB(this, hbTouch, gb, thisPlayer.hbTouch)) {
				if (faction != thisPlayer.faction) {
					if (thisPlayer.invincibilityTime <= 0) {
						thisPlayer.healthDamage = Mathf.Max(thisPlayer.healthDamage, attackPower * 0.1f);
						thisPlayer.hurtKnockbackX = attackKnockback.x;
						thisPlayer.hurtKnockbackY = attackKnockback.y;
					}
					enemyCollision = true;
				}
			}
		}

		if (enemyCollision || genericTimer > lifeTime || FPCollision.CheckTerrainCircle(this, 16)) {
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}
}
