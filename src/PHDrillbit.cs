using UnityEngine;

// #############
// # PHDrillbit
// ###############################################
// Drillbit that oscillates up and down, slightly burrowing into the ground.
// ###############################################
public class PHDrillbit : FPBaseObject {

	public static int classID;

	public FPObjectState state;

	[Header("Drillbit Settings")]
	public float delay;					// Delay before going into/out from the ground.
	public float delayOffset;			// Timer offset for first activation only.
	public float holdLength;			// How long it stays in/out from the ground.
	public Sprite[] frames;				// Animation frames.
	public Sprite digSprite;			// Sprite for debris when burrowing.
	public float digOffset;				// Offset for debris, so it's not spawning at the far edge.
	public FPHitBox hbSpike;			// Hitbox for contact.

	[Header("Sfx Settings")]
	public float soundRange;
	private bool playSounds;			// Activates within the boundaries of the camera, otherwise prevents sfx from playing.
	public AudioClip sfxOut;			// Drilling out of the ground.
	public AudioClip sfxIn;				// Drilling into the ground.

	private SpriteRenderer[] childRenderer;		// Used for active sprite rendering.
	private Vector2 start;						// Starting position.
	private float turnSpeed;					// The actual speed of the drill spin.
	private float turnOffset;					// The current frame of the drill animation.
	private float genericTimer;					// General timer.
	/// <summary>
	/// -300 is the fully buried offset; 0 is fully out of the ground.
	/// </summary>
	private float offset = -300f;				// Y offset from starting position.
	private float digTimer;						// Current timer for spawning debris objects.
	private bool soundPlayed;					// Is true once a sfx plays, so it doesn't keep repeating every frame.
	private Collider2D colliderDrill;			// Used for checking if a player is touching this drill.

	private FPPlayer targetPlayer;

	// ################################################################
	// # Called whenever drawing gizmos in the editor for visual aids #
	// ################################################################
	void OnDrawGizmosSelected() {

		Vector3 temp;
		Vector3 temp2;
		temp.z = 0;
		temp2.z = 0;

		// Draws spike hitbox.
		if (hbSpike.visible) {
			Gizmos.color = new Color(1f, 0.5f, 0f, 1f);
			temp.x = transform.position.x + hbSpike.left;
			temp2.x = transform.position.x + hbSpike.right;
			temp.y = transform.position.y + hbSpike.top;
			temp2.y = transform.position.y + hbSpike.top;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbSpike.left;
			temp2.x = transform.position.x + hbSpike.right;
			temp.y = transform.position.y + hbSpike.bottom;
			temp2.y = transform.position.y + hbSpike.bottom;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbSpike.left;
			temp2.x = transform.position.x + hbSpike.left;
			temp.y = transform.position.y + hbSpike.top;
			temp2.y = transform.position.y + hbSpike.bottom;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbSpike.right;
			temp2.x = transform.position.x + hbSpike.right;
			temp.y = transform.position.y + hbSpike.top;
			temp2.y = transform.position.y + hbSpike.bottom;
			Gizmos.DrawLine(temp, temp2);
		}
	}

	// #########################################
	// # Called when the object is initialized #
	// #########################################
	void Start() {

		colliderDrill = GetComponent<Collider2D>();
		childRenderer = GetComponentsInChildren<SpriteRenderer>();

		start.x = transform.position.x;
		start.y = transform.position.y;
		// delayOffset only seeds the first cycle; every later cycle restarts the timer from 0.
		genericTimer = delayOffset;

		state = State_Default;

		// Perform base awakening, defined in FPBaseObject.
		base.Start ();

		// Allow this object to be accessed by scripts that reference it.
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;

		// Once all stage objects are initialized, the object's own "gameObject" can be disabled.
		// This allows the object to be referenced by other scripts, like if it were a prefab.
		gameObject.SetActive(false);
	}

	// ############################################
	// # Called on every frame update of the game #
	// ############################################
	void Update () {
	
		// Run the active state.
		if (FPStage.objectsRegistered && state != null) state();

		// Drill animation.
		turnOffset += turnSpeed;
		// Wraps only when strictly greater, so the modulo below is still needed for turnOffset
		// equal to frames.Length.
		if (turnOffset > frames.Length) turnOffset -= frames.Length;
		// Starts at 1 to skip the first SpriteRenderer, which GetComponentsInChildren returns for
		// this object itself.
		for (int i = 1; i < childRenderer.Length; i++) {
			childRenderer[i].sprite = frames[(int)turnOffset % frames.Length];
		}

		// The direction the drillbit is facing doesn't actually matter, this simply flips the top graphic for visual diversity.
		if (direction == 0) scale.x = -1;
		else scale.x = 1;

		// Y axis position.
		if (direction == 0) {
			// direction 0 mirrors the travel axis, so the drill emerges along angle+180 instead of
			// angle.
			position.x = start.x + Mathf.Cos ((Mathf.PI / 180) * angle) * -offset;
			position.y = start.y + Mathf.Sin ((Mathf.PI / 180) * angle) * -offset;
		} else {
			position.x = start.x + Mathf.Cos ((Mathf.PI / 180) * angle) * offset;
			position.y = start.y + Mathf.Sin ((Mathf.PI / 180) * angle) * offset;
		}

		// Touching.
		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player)) {
			FPPlayer currentPlayer = (FPPlayer)player;

			// If a player is rolling over this drill, stop their roll so they don't maintain speed.
			if (turnSpeed > 1 && currentPlayer.colliderGround == colliderDrill && currentPlayer.onGround) currentPlayer.skidTimer = Mathf.Max (currentPlayer.skidTimer, 3f);

			// Touching this object's spike hitbox.
			if (FPCollision.CheckOOBB (this, hbSpike, player, currentPlayer.hbTouch)) {
				if (currentPlayer.invincibilityTime <= 0) {
					currentPlayer.healthDamage += 0.5f;
					currentPlayer.Action_HitSpark(this);
				}
			}
		}

		// Check if this object is within the camera's active zone to play sfx.
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange) {
			playSounds = true;
		} else {
			playSounds = false;
		}
	}

	// #####################################################
	// # This is the drill's oscillation excluding faster  #
	// # and faster spin before initial burrowing occurs.  #
	// #####################################################
	void State_Default () {

		genericTimer += FPStage.deltaTime;

		// ### DRILLING OUT ###
		if (genericTimer > delay && genericTimer < delay + 20f) {
			// soundPlayed toggles between the out and in phases so each sound is attempted once
			// per cycle even when off-camera.
			if (!soundPlayed) {
				soundPlayed = true;
				if (playSounds) {
					FPAudio.PlaySfx (sfxOut);
				}
			}
			offset = Mathf.Min (offset + 4f * FPStage.deltaTime, 0);
			turnSpeed = 2f;

			// Debris spawning.
			digTimer += FPStage.deltaTime;
			// Debris spawns about every 2 time units while emerging, offset 32 past the dig point.
			if (digTimer > 2f) {
				float debrisAngle;
				if (direction == 0) debrisAngle = angle + 180 + Random.Range (-30f, 30f);
				else debrisAngle = angle + Random.Range (-30f, 30f);
				Vector2 digStartPosition;
				if (direction == 0) {
					digStartPosition.x = start.x + Mathf.Cos ((Mathf.PI / 180) * angle) * -digOffset;
					digStartPosition.y = start.y + Mathf.Sin ((Mathf.PI / 180) * angle) * -digOffset;
				} else {
					digStartPosition.x = start.x + Mathf.Cos ((Mathf.PI / 180) * angle) * digOffset;
					digStartPosition.y = start.y + Mathf.Sin ((Mathf.PI / 180) * angle) * digOffset;
				}
				Glass glass = (Glass)FPStage.CreateStageObject(Glass.classID, digStartPosition.x + (Mathf.Cos((Mathf.PI / 180) * debrisAngle) * 32), digStartPosition.y + (Mathf.Sin((Mathf.PI / 180) * debrisAngle) * 32));
				glass.velocity.x = Mathf.Cos((Mathf.PI / 180) * debrisAngle) * Random.Range (6f, 10f);
				glass.velocity.y = Mathf.Sin((Mathf.PI / 180) * debrisAngle) * Random.Range (6f, 10f) + 2f;
				glass.gravityStrength = -0.7f;
				glass.debrisSprite = digSprite;
				digTimer = 0;
			}

		// ### HOLDING BELOW GROUND ###
		} else if (genericTimer >= delay + 20f && genericTimer < delay + 20f + holdLength) {

			if (offset < 0) {
				offset = Mathf.Min (offset + 10f * FPStage.deltaTime, 0);
				turnSpeed = 2f;
			} else {
				// Spin winds down by 0.05 per unit only once fully out, so from 2 it takes 40
				// units to stop.
				turnSpeed = Mathf.Max (turnSpeed - 0.05f * FPStage.deltaTime, 0);
			}

		// ### DRILLING INTO GROUND ###
		} else if (genericTimer >= delay + 20f + holdLength) {
			if (soundPlayed) {
				soundPlayed = false;
				if (playSounds) {
					FPAudio.PlaySfx (sfxIn);
				}
			}
			turnSpeed = 2f;
			// Sinking at 8 per unit takes about 37.5 units from 0 to -300, after which the cycle
			// restarts.
			offset = Mathf.Max (offset - 8f * FPStage.deltaTime, -300f);

			// Reset on reaching its destination.
			if (offset <= -300f) {
				// Only the timer resets; offset stays at -300 so the next cycle starts fully
				// buried.
				genericTimer = 0;
			}
		}
	}
}
