using UnityEngine;

/// <summary>
/// A spark thrown out by a bump, a guard or a beam. Flies with the velocity its creator gives it,
/// slowing as it goes, and returns to the pool when the animation ends.
/// </summary>
public class Spark : FPBaseObject {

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

		// Creators set velocity and sometimes a smaller scale after this call.
		velocity = new Vector2(0, 0);
		scale = new Vector3(1, 1, 1);

		animator.Play("Spark", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// Loses 15% of its speed per unit of time, so a spark thrown at 20 travels about 130.
		velocity.x -= velocity.x * Mathf.Min(0.15f * FPStage.deltaTime, 1);
		velocity.y -= velocity.y * Mathf.Min(0.15f * FPStage.deltaTime, 1);

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
