using UnityEngine;

/// <summary>
/// A strip of ice left under a fast-running ice user, laid at the ground angle. Each piece is
/// stretched to the distance its owner covers in a unit of time (parentSpeed), so pieces laid one
/// per frame join up; genericTimer counts its age and it melts away after 60 units.
/// </summary>
public class IceFloor : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public float genericTimer;
	[HideInInspector]
	public float parentSpeed;

	Animator animator;
	SpriteRenderer spriteRenderer;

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

		// Creators set the angle, speed and timer after this call.
		genericTimer = 0;
		parentSpeed = 0;
		angle = 0;
		useRotation = true;
		scale = new Vector3(1, 1, 1);
		spriteRenderer.color = new Color(1, 1, 1, 1);

		animator.Play("IceFloor", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		genericTimer += FPStage.deltaTime;

		// The piece is 16 units wide at scale 1, e.g. a speed of 24 stretches it to 1.5.
		scale.x = Mathf.Max(parentSpeed / 16, 1);

		// Fades over the last 20 units of its 60.
		if (genericTimer > 40) {
			spriteRenderer.color = new Color(1, 1, 1, Mathf.Max((60 - genericTimer) * 0.05f, 0));
		}

		if (genericTimer > 60) {
			FPStage.DestroyStageObject(this);
		}
	}
}
