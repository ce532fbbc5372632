using UnityEngine;

/// <summary>
/// An ember given off by a torch. Drifts upward with a little sideways spread and returns to
/// the pool when the animation ends.
/// </summary>
public class Ember : FPBaseObject {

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

		// Rises at 1 to 2 per unit of time, drifting up to 0.5 to either side.
		velocity = new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(1f, 2f));

		animator.Play("Ember", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
