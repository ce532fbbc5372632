using UnityEngine;

/// <summary>
/// A star circling its parentObject. It turns around the player at distance, starting at
/// rotation degrees, for as long as the player is invincible; with descend set it spirals in from
/// distance instead and leaves when it reaches the player.
/// </summary>
public class InvincibilityStar : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public float distance = 40;
	[HideInInspector]
	public float rotation;
	[HideInInspector]
	public bool descend;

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

		// Creators set these after this call; the defaults are a star circling at 40 units.
		parentObject = null;
		distance = 40;
		rotation = 0;
		descend = false;

		animator.Play("InvincibilityStar", -1, 0);
	}

	// Update is called once per frame
	void Update () {

		if (parentObject == null) {
			FPStage.DestroyStageObject(this);
			return;
		}

		// Turns 8 degrees per unit of time, a full circle in 45.
		rotation += 8 * FPStage.deltaTime;
		if (rotation >= 360) {
			rotation -= 360;
		}

		if (descend) {
			// Closes in by 4 per unit of time, so from 320 it reaches the player in 80.
			distance -= 4 * FPStage.deltaTime;
			if (distance <= 0) {
				FPStage.DestroyStageObject(this);
				return;
			}
		}
		else if (parentObject.invincibilityTime <= 0) {
			FPStage.DestroyStageObject(this);
			return;
		}

		position.x = parentObject.position.x + Mathf.Cos(Mathf.Deg2Rad * rotation) * distance;
		position.y = parentObject.position.y + Mathf.Sin(Mathf.Deg2Rad * rotation) * distance;
	}
}
