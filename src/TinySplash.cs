using UnityEngine;

/// <summary>
/// A droplet from a fountain. With a parentObject it stays at xOffset/yOffset from the object
/// standing in the water, the offsets drifting with velocity; without one it drifts from where it
/// was created. Returns to the pool when the animation ends.
/// </summary>
public class TinySplash : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public float xOffset;
	[HideInInspector]
	public float yOffset;

	Animator animator;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		parentObject = null;
		xOffset = 0;
		yOffset = 0;
		velocity = new Vector2(0, 0);

		animator.Play("TinySplash", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (parentObject != null) {
			xOffset += velocity.x * FPStage.deltaTime;
			yOffset += velocity.y * FPStage.deltaTime;
			position.x = parentObject.position.x + xOffset;
			position.y = parentObject.position.y + yOffset;
		}
		else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
