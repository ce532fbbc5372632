using UnityEngine;

/// <summary>
/// The flash of a hit taken by a player's elemental shield. Stays on its parentObject while it
/// plays and returns to the pool when the animation ends.
/// </summary>
public class ShieldHit : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public FPBaseObject parentObject;

	Animator animator;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 8);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		parentObject = null;

		animator.Play("ShieldHit", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (parentObject != null) {
			position.x = parentObject.position.x;
			position.y = parentObject.position.y;
		}

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
