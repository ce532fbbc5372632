using UnityEngine;

/// <summary>
/// A short ground shockwave left by landings and blasts. It stays where it was created, facing by
/// scale.x, hurts players of another faction while its animation plays and returns to the pool
/// when the animation ends. Enemies, item boxes and breakable blocks test hbTouch themselves.
/// </summary>
public class SmallShockwave : FPBaseObject {

	public static int classID = -1;

	[Header("Shockwave Settings")]
	public FPHitBox hbTouch;

	[HideInInspector]
	public string faction;

	Animator animator;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Creators set angle, scale and faction afterwards.
		velocity = new Vector2(0, 0);
		angle = 0;
		scale = new Vector3(1, 1, 1);

		animator.Play("SmallShockwave", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (FPCollision.CheckOOBB(this, hbTouch, gb, thisPlayer.hbTouch)) {
				if (faction != thisPlayer.faction) {
					if (thisPlayer.invincibilityTime <= 0) {
						// Max rather than +=, so a player inside two waves of one row is hurt once.
						thisPlayer.healthDamage = Mathf.Max(thisPlayer.healthDamage, 1f);
						// Knocked the way the wave faces, and up.
						if (scale.x < 0) {
							thisPlayer.hurtKnockbackX = -4;
						}
						else {
							thisPlayer.hurtKnockbackX = 4;
						}
						thisPlayer.hurtKnockbackY = 4;
					}
				}
			}
		}

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
