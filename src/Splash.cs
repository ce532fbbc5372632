using UnityEngine;

/// <summary>
/// A splash where something enters or leaves water. Creators may turn it through angle; it plays
/// once where it is created and returns to the pool.
/// </summary>
public class Splash : FPBaseObject {

	public static int classID = -1;

	Animator animator;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// The water wheel points its splashes outward, so a reused splash starts upright.
		angle = 0;
		useRotation = true;

		animator.Play("Splash", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
