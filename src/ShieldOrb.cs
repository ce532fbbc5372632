using UnityEngine;

/// <summary>
/// The orb of a new elemental shield. It hovers 60 units above spawnLocation (the item box or the
/// player it came from) for 30 units of time, then flies into parentObject in 15 and returns to
/// the pool. Creators pick the element through animator.
/// </summary>
public class ShieldOrb : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public FPBaseObject spawnLocation;

	float timer = 0;
	Vector2 start;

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

		// Cleared on reuse; the creator sets both after this call.
		parentObject = null;
		spawnLocation = null;
		timer = 0;
		start = position;
	}

	// Update is called once per frame
	void Update () {

		timer += FPStage.deltaTime;

		if (timer < 30) {
			if (spawnLocation != null) {
				position.x = spawnLocation.position.x;
				position.y = spawnLocation.position.y + 60;
			}
			start = position;
		}
		else if (parentObject != null) {
			float t = Mathf.Min((timer - 30) / 15, 1);
			position.x = (start.x * (1 - t)) + (parentObject.position.x * t);
			position.y = (start.y * (1 - t)) + (parentObject.position.y * t);

			if (t >= 1) {
				FPStage.DestroyStageObject(this);
			}
		}
		else {
			FPStage.DestroyStageObject(this);
		}
	}
}
