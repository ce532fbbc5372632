using UnityEngine;

/// <summary>
/// A piece of a broken enemy or boss. Thrown with the velocity its creator gives it, it falls by
/// gravityStrength (negative pulls down) and returns to the pool once it drops below the camera.
/// </summary>
public class Debris : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public Sprite debrisSprite;
	[HideInInspector]
	public float gravityStrength;
	[HideInInspector]
	public bool playSound;

	[Header("Sfx Settings")]
	public AudioClip sfxDebris;

	SpriteRenderer spriteRenderer;
	float lifeTimer = 0;

	// Use this for initialization
	new void Start () {

		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Creators set these after this call; a reused piece must not keep the last sprite or
		// sound flag.
		debrisSprite = null;
		gravityStrength = 0;
		playSound = false;
		velocity = new Vector2(0, 0);
		lifeTimer = 0;
		spriteRenderer.sprite = null;
	}

	// Update is called once per frame
	void Update () {

		// The sound flag is set after creation, so it is played on the first update and cleared.
		if (playSound) {
			FPAudio.PlaySfx(sfxDebris);
			playSound = false;
		}

		spriteRenderer.sprite = debrisSprite;

		velocity.y += gravityStrength * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		lifeTimer += FPStage.deltaTime;

		// Removed 64 units below the bottom of the view, or after 300 units of time at most.
		if (position.y < FPCamera.stageCamera.bottom - 64 || lifeTimer > 300) {
			FPStage.DestroyStageObject(this);
		}
	}
}
