/*
 * A short-lived blast that damages players of other factions overlapping its attack hitbox, every
 * frame, until animationFinished becomes true. It then removes itself.
 */
using UnityEngine;

public class BoostExplosion : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public bool animationFinished = false;
	Animator animator;

	public FPHitBox hbAttack;
	public float attackPower;
	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public string faction; //Who does this object protect?
	[HideInInspector]
	public float attackEnemyInvTime = 5;
	[HideInInspector]
	public FPBaseObject parentObject;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		animationFinished = false;
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		animator.Play("BoostExplosion", -1, 0);
	}
	
	// Update is called once per frame
	void Update () {

		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
		else {
			FPBaseObject gb = null;
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				if (FPCollision.CheckOOBB(this, hbAttack, gb, thisPlayer.hbTouch)) {
					// Players with the same faction string are skipped, and so are invincible
					// players.
					if (faction != thisPlayer.faction) {
						if (thisPlayer.invincibilityTime <= 0) {
							// Damage is a tenth of attackPower per frame of overlap; for example,
							// attackPower 20 adds 2 per frame. Knockback is copied unchanged.
							thisPlayer.healthDamage += (attackPower * 0.1F);
							thisPlayer.hurtKnockbackX = attackKnockback.x;
							thisPlayer.hurtKnockbackY = attackKnockback.y;
						}
					}
				}
			}
		}
	}
}
