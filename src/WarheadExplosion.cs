using UnityEngine;

/// <summary>
/// Blast of a rocket warhead. It carries the rocket's faction, hurts players of another faction
/// inside hbTouch while its animation plays, and returns to the pool when the animation ends.
/// </summary>
public class WarheadExplosion : FPBaseObject {

	public static int classID = -1;

	[Header("Explosion Settings")]
	public FPHitBox hbTouch;
	public float attackPower = 10;

	[HideInInspector]
	public string faction;

	Animator animator;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		animator.Play("WarheadExplosion", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (FPCollision.CheckOOBB(this, hbTouch, gb, thisPlayer.hbTouch)) {
				if (faction != thisPlayer.faction) {
					if (thisPlayer.invincibilityTime <= 0) {
						thisPlayer.healthDamage = Mathf.Max(thisPlayer.healthDamage, attackPower * 0.1f);
						// Knockback of 8 points from the blast centre toward the player.
						float blastAngle = Mathf.Atan2(thisPlayer.position.y - position.y, thisPlayer.position.x - position.x);
						thisPlayer.hurtKnockbackX = Mathf.Cos(blastAngle) * 8F;
						thisPlayer.hurtKnockbackY = Mathf.Sin(blastAngle) * 8F;
					}
				}
			}
		}

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
