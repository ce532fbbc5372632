using UnityEngine;

/// <summary>
/// A heart shown when health is restored. Floats upward and returns to the pool when the
/// animation ends.
/// </summary>
public class Heart : FPBaseObject {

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

		// Rises by 1 per unit of time.
		velocity = new Vector2(0, 1);

		animator.Play("Heart", -1, 0);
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
