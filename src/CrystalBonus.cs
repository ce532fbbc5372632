using UnityEngine;

/// <summary>
/// A bonus label on the HUD (crystal bonus, or a life gained or lost through animator). Shown
/// for duration units of time where it was created, then returned to the pool.
/// </summary>
public class CrystalBonus : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public float duration = 40;

	float timer = 0;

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

		// Creators set duration after this call.
		duration = 40;
		timer = 0;

		animator.Play("CrystalBonus", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		timer += FPStage.deltaTime;

		if (timer > duration) {
			FPStage.DestroyStageObject(this);
		}
	}
}
