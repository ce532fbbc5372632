using UnityEngine;

/// <summary>
/// The shade that rises from a defeated enemy; robot troopers leave an eyeball instead
/// (isEyeball, set after creation). Returns to the pool when the animation ends.
/// </summary>
public class Shade : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public bool isEyeball = false;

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

		isEyeball = false;
		// Drifts upward by 1 per unit of time.
		velocity = new Vector2(0, 1);

		animator.Play("Shade", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		// isEyeball is set after creation; Play does not restart a state that is already playing.
		if (isEyeball) {
			animator.Play("Eyeball");
		}

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
