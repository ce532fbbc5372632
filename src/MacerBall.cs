using UnityEngine;

/// <summary>
/// Macer's spiked ball. With a parentObject it is the ball Macer swings: Macer moves it and turns
/// hbBlock on and off. Without one it is a thrown ball that flies under gravity and explodes when
/// explodeTimer runs out or it meets terrain. Either way players of another faction touching
/// hbBlock are hurt, and breakable blocks break on it.
/// </summary>
public class MacerBall : FPBaseObject {

	public static int classID = -1;

	[Header("Projectile Settings")]
	public FPHitBox hbBlock;
	public string faction;
	public float gravityStrength = -0.5f;
	/// <summary>
	/// Time left before a thrown ball explodes; counts down.
	/// </summary>
	[HideInInspector]
	public float explodeTimer;
	[HideInInspector]
	public FPBaseObject parentObject;

	// Use this for initialization
	new void Start () {

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// A pooled ball is always a thrown one, shown and armed; the creator sets its speed and
		// fuse.
		parentObject = null;
		GetComponent<SpriteRenderer>().enabled = true;
		hbBlock.enabled = true;
		velocity = new Vector2(0, 0);
		explodeTimer = 0;
	}

	// Update is called once per frame
	void Update () {

		if (parentObject == null) {
			velocity.y += gravityStrength * FPStage.deltaTime;
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;

			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer <= 0 || FPCollision.CheckTerrainCircle(this, 16)) {
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				return;
			}
		}

		if (hbBlock.enabled) {
			FPBaseObject gb = null;
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				if (FPCollision.CheckOOBB(this, hbBlock, gb, thisPlayer.hbTouch)) {
					if (faction != thisPlayer.faction) {
						if (thisPlayer.invincibilityTime <= 0) {
							thisPlayer.healthDamage = Mathf.Max(thisPlayer.healthDamage, 1f);
							// Pushes the player away from the ball.
							if (thisPlayer.position.x < position.x) {
								thisPlayer.hurtKnockbackX = -4;
							}
							else {
								thisPlayer.hurtKnockbackX = 4;
							}
						}
					}
				}
			}
		}
	}
}
