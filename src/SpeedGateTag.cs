using UnityEngine;

/// <summary>
/// A tag dropped every 100 units a player travels during a speed gate bonus. It waits where it
/// was dropped until the bonus bar runs out, then after returnDelay flies back to the player,
/// which takes it back (bonusTags goes down by one).
/// </summary>
public class SpeedGateTag : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public float returnDelay;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	Animator animator;
	float returnTimer = 0;
	float returnPos = 0;
	Vector2 start;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Creators set the owner and delay after this call.
		parentObject = null;
		returnDelay = 0;
		returnTimer = 0;
		returnPos = 0;

		animator.Play("SpeedGateTag", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (parentObject == null) {
			FPStage.DestroyStageObject(this);
			return;
		}

		// Waits while the bonus bar is still running.
		if (parentObject.bonusBarTimer > 0) {
			return;
		}

		if (returnTimer < returnDelay) {
			returnTimer += FPStage.deltaTime;
			start = position;
			return;
		}

		// Flies from where it waited to the player in 20 units of time.
		returnPos = Mathf.Min(returnPos + 0.05f * FPStage.deltaTime, 1);
		position.x = (start.x * (1 - returnPos)) + (parentObject.position.x * returnPos);
		position.y = (start.y * (1 - returnPos)) + (parentObject.position.y * returnPos);

		if (returnPos >= 1) {
			parentObject.bonusTags = Mathf.Max(parentObject.bonusTags - 1, 0);
			FPStage.DestroyStageObject(this);
		}
	}
}
