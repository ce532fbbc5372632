/*
 * A fading trail piece that drifts by its velocity and freezes while its parent player is in hit
 * stun. It fades out over its last 20 time units and removes itself after duration.
 */
using UnityEngine;

public class BoostFlameTrail : FPBaseObject {

	public static int classID = -1;

	public float duration;

	//Sprites
	[Header("Sprites")]
	public Sprite defaultSprite;
	public Sprite chargedSprite;

	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public FPPlayer parentBoss;

	float fadeTimer = 0;

	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	// Use this for initialization
	new void Start () {

		fadeTimer = 0;

		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		fadeTimer = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Restores full opacity, because a reused trail would otherwise keep the faded colour.
		spriteRenderer.color = new Color(1, 1, 1, 1);
	}
	
	// Update is called once per frame
	void Update () {

		if (parentObject != null && parentObject.hitStun <= 0) {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else if (parentObject == null) {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		fadeTimer += FPStage.deltaTime;

		if (fadeTimer > duration - 20) {
			// Alpha falls linearly. For example, duration 60 at fadeTimer 50 gives alpha 0.5.
			spriteRenderer.color = new Color(1, 1, 1, (duration - fadeTimer) * 0.05F);
		}

		if (fadeTimer > duration) {
			FPStage.DestroyStageObject(this);
		}
	}
}
