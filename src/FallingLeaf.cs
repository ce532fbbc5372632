using UnityEngine;

/// <summary>
/// A leaf shaken from a bush. Shows leafSprite, drifts out with floatingSpeed, which slows to a
/// gentle fall while the leaf sways, and fades out at the end of its duration.
/// </summary>
public class FallingLeaf : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public Sprite leafSprite;
	[HideInInspector]
	public Vector2 floatingSpeed;
	[HideInInspector]
	public float duration = 60;

	SpriteRenderer spriteRenderer;
	float timer = 0;

	// Use this for initialization
	new void Start () {

		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Creators set the sprite, speed and duration after this call.
		leafSprite = null;
		floatingSpeed = new Vector2(0, 0);
		duration = 60;
		timer = 0;
		spriteRenderer.sprite = null;
		spriteRenderer.color = new Color(1, 1, 1, 1);
	}

	// Update is called once per frame
	void Update () {

		spriteRenderer.sprite = leafSprite;

		timer += FPStage.deltaTime;

		// Sideways speed loses 5% per unit of time; vertical speed drops by 0.15 down to a fall of 1.
		floatingSpeed.x -= floatingSpeed.x * Mathf.Min(0.05f * FPStage.deltaTime, 1);
		floatingSpeed.y = Mathf.Max(floatingSpeed.y - 0.15f * FPStage.deltaTime, -1);

		// The sway swings 1 to each side and back every 63 units of time.
		velocity.x = floatingSpeed.x + Mathf.Sin(timer * 0.1f);
		velocity.y = floatingSpeed.y;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// Fades over the last 20 units, e.g. alpha 0.5 with 10 units left.
		if (timer > duration - 20) {
			spriteRenderer.color = new Color(1, 1, 1, Mathf.Max((duration - timer) * 0.05f, 0));
		}

		if (timer > duration) {
			FPStage.DestroyStageObject(this);
		}
	}
}
