using UnityEngine;

/// <summary>
/// The flash of a guard, a dash or a revival. Stays on its parentObject while it plays (or where
/// it was created when there is none) and returns to the pool when the animation ends. Creators
/// may swap the material through render.
/// </summary>
public class GuardFlash : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public Renderer render;

	Animator animator;
	Material defaultMaterial;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();
		render = GetComponent<Renderer>();
		defaultMaterial = render.material;

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		parentObject = null;
		// A creator may have swapped the material of this copy on its last use.
		render.material = defaultMaterial;

		animator.Play("GuardFlash", -1, 0);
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
