using UnityEngine;

/// <summary>
/// A twinkle around items and collected crystals. Creators may switch it to the small sparkle
/// through animator; it returns to the pool when the animation ends.
/// </summary>
public class Sparkle : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		animator.Play("Sparkle", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
