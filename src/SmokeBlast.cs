using UnityEngine;

/// <summary>
/// A puff of smoke where something breaks or crumbles. Plays once where it is created and returns
/// to the pool.
/// </summary>
public class SmokeBlast : FPBaseObject {

	public static int classID = -1;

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

		animator.Play("SmokeBlast", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
