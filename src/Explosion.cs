using UnityEngine;

/// <summary>
/// Small explosion left where an enemy or a projectile bursts. Item boxes, breakable blocks and
/// bells test their boxes against hbTouch while it plays; it returns to the pool when the
/// animation ends.
/// </summary>
public class Explosion : FPBaseObject {

	public static int classID = -1;

	public FPHitBox hbTouch;

	Animator animator;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		hbTouch.enabled = true;

		animator.Play("Explosion", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
