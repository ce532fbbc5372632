using UnityEngine;

// #############
// # PHDrillRide
// ###############################################
// Rotating drill that the player must hold onto.
// ###############################################
public class PHDrillRide : FPBaseObject {

	public static int classID;

	public FPObjectState state;

	[Header("Drill Settings")]
	public GameObject[] drills;
	public FPHitBox hbTouch;
	public FPHitBox hbAttack;
	public float targetAngle;		// Angle where the drill will explode.
	public float duration;			// How long the player has to hold on.
	public float startVelocity;		// Initial rotation speed.
	public float acceleration;		// The rate that the drill's rotation speed changes.
	public float topSpeed;			// The maximum drill rotation speed.
	public float turnSpeed;			// The speed at which the drill turns towards its target angle.
	public Sprite digSprite;		// Sprite for debris when breaking terrain.

	[Header("Sfx Settings")]
	public AudioClip sfxDrill;
	public AudioClip sfxExplode;
	public AudioClip[] sfxBreakTerrain;

	private Vector2 start;

	[HideInInspector]
	public FPPlayer targetPlayer;
	[HideInInspector]
	public float drillSpeed;
	private float drillOffset;
	private float genericTimer;
	private float startAngle;
	private int currentSound;


	// ################################################################
	// # Called whenever drawing gizmos in the editor for visual aids #
	// ################################################################
	void OnDrawGizmosSelected() {

		Vector3 temp;
		Vector3 temp2;
		temp.z = 0;
		temp2.z = 0;

		// Draws touch box.
		if (hbTouch.visible) {
			Gizmos.color = new Color(0f, 1f, 0f, 1f);
			temp.x = transform.position.x + hbTouch.left;
			temp2.x = transform.position.x + hbTouch.right;
			temp.y = transform.position.y + hbTouch.top;
			temp2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbTouch.left;
			temp2.x = transform.position.x + hbTouch.right;
			temp.y = transform.position.y + hbTouch.bottom;
			temp2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbTouch.left;
			temp2.x = transform.position.x + hbTouch.left;
			temp.y = transform.position.y + hbTouch.top;
			temp2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbTouch.right;
			temp2.x = transform.position.x + hbTouch.right;
			temp.y = transform.position.y + hbTouch.top;
			temp2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(temp, temp2);
		}

		// Draws attack box.
		if (hbAttack.visible) {
			Gizmos.color = new Color(1f, 0.5f, 0f, 1f);
			temp.x = transform.position.x + hbAttack.left;
			temp2.x = transform.position.x + hbAttack.right;
			temp.y = transform.position.y + hbAttack.top;
			temp2.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbAttack.left;
			temp2.x = transform.position.x + hbAttack.right;
			temp.y = transform.position.y + hbAttack.bottom;
			temp2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbAttack.left;
			temp2.x = transform.position.x + hbAttack.left;
			temp.y = transform.position.y + hbAttack.top;
			temp2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(temp, temp2);
			temp.x = transform.position.x + hbAttack.right;
			temp2.x = transform.position.x + hbAttack.right;
			temp.y = transform.position.y + hbAttack.top;
			temp2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(temp, temp2);
		}
	}

	// #########################################
	// # Called when the object is initialized #
	// #########################################
	void Start() {

		start.x = transform.position.x;
		start.y = transform.position.y;

		// Stored so the drill can snap back to its placed heading after each explosion.
		startAngle = angle;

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

		// Turn the drills.
		drillOffset += drillSpeed * FPStage.deltaTime;
		// A single subtraction keeps the offset bounded only while drillSpeed times deltaTime
		// stays under 360 per frame; negative speeds are never wrapped.
		if (drillOffset >= 360) drillOffset -= 360;
		for (int i = 0; i < drills.Length; i++) {
			// Each drill sits on a circle of radius 24 in local Y/Z, spaced evenly; with 4 drills
			// the phases are 0, 90, 180 and 270 degrees plus drillOffset, so they appear to spin
			// around the shaft.
			drills[i].transform.localPosition = new Vector3(drills[i].transform.localPosition.x, Mathf.Sin((Mathf.PI / 180) * (drillOffset + i * (360f / drills.Length))) * 24, Mathf.Cos((Mathf.PI / 180) * (drillOffset + i * (360f / drills.Length))) * 24);
		}

		// Hurt players.
		FPBaseObject player = null;
		// Contact damage runs every frame in every state, so an idle drill also hurts;
		// invincibilityTime gates repeat hits.
		while (FPStage.ForEach(FPPlayer.classID, ref player)) {
			FPPlayer currentPlayer = (FPPlayer)player;
			if (FPCollision.CheckOOBB (this, hbAttack, player, currentPlayer.hbTouch)) {
				if (currentPlayer.invincibilityTime <= 0) {
					currentPlayer.damageType = FPResources.ELEMENT_METAL;
					currentPlayer.healthDamage += 0.5f;
					currentPlayer.Action_HitSpark(this);
				}
			}
		}
	}

	// ############################################
	// # This state activates the rolling effect  #
	// # when a player touches the lower portion. #
	// ############################################
	void State_Default () {

		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player)) {
			FPPlayer currentPlayer = (FPPlayer)player;

			// Touched this object.
			if (FPCollision.CheckOOBB (this, hbTouch, player, currentPlayer.hbTouch)) {
				// Every touching player is processed, so with several players the last one in
				// iteration order becomes targetPlayer while earlier ones stay in State_Ball.
				currentPlayer.state = currentPlayer.State_Ball;
				targetPlayer = currentPlayer;
				// Leaving State_Default here is what stops further touches from re-grabbing until
				// the reset.
				state = State_Move;
				drillSpeed = startVelocity;
			}
		}
	}

	// #################################################
	// # This state is the drill rotating and exploding. #
	// #################################################
	void State_Move () {

		// Acceleration.
		drillSpeed = Mathf.Min (drillSpeed + acceleration * FPStage.deltaTime, topSpeed);

		// Move in the direction the drill is facing.
		position.x += Mathf.Cos((Mathf.PI / 180) * angle) * drillSpeed * FPStage.deltaTime;
		position.y += Mathf.Sin((Mathf.PI / 180) * angle) * drillSpeed * FPStage.deltaTime;

		// Turn towards the target angle.
		if (angle < targetAngle) {
			// Min/Max clamp stops the turn from overshooting targetAngle; once equal, neither
			// branch runs and the heading stays fixed.
			angle = Mathf.Min (angle + turnSpeed * FPStage.deltaTime, targetAngle);
		} else if (angle > targetAngle) {
			angle = Mathf.Max (angle - turnSpeed * FPStage.deltaTime, targetAngle);
		}
	
		// Existence timer.
		genericTimer += FPStage.deltaTime;

		// Explode.
		if (genericTimer >= duration) {

			// Launch the player.
			if (targetPlayer != null) {
				// The launch velocity reuses the drill's current heading and speed, so a drill at
				// 90 degrees moving at 20 flings the player straight up at 20.
				targetPlayer.state = targetPlayer.State_InAir;
				targetPlayer.jumpAbilityFlag = false;
				targetPlayer.boostCount = 0;
				targetPlayer.flashTime = 15f;
				targetPlayer.guardTime = 30f;
				// Max keeps any longer invincibility the player already had.
				targetPlayer.invincibilityTime = Mathf.Max (targetPlayer.invincibilityTime, 15f);
				targetPlayer.velocity.x = Mathf.Cos((Mathf.PI / 180) * angle) * drillSpeed;
				targetPlayer.velocity.y = Mathf.Sin((Mathf.PI / 180) * angle) * drillSpeed;
				targetPlayer = null;
			}

			// Perform final explosion.
			FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
			// Shake is applied to the camera's own target player, which need not be the rider.
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 15f);
			FPAudio.PlaySfx(sfxExplode);

			// Reset.
			position = start;
			transform.position = new Vector3(start.x, start.y, transform.position.z);
			angle = startAngle;
			genericTimer = 0;
			// Zeroing speed stops the visual spin until the next ride sets startVelocity.
			drillSpeed = 0;
			state = State_Default;

		// Cling the player to the drill.
		} else if (targetPlayer != null) {
			targetPlayer.SetPlayerAnimation("Hanging", 0, 0);
			targetPlayer.angle = angle - 90;
			// The player hangs 104 units behind the drill along its heading, and their angle is
			// rotated by -90 so they face along it.
			targetPlayer.position.x = position.x + Mathf.Cos((Mathf.PI / 180) * angle) * -104f;
			targetPlayer.position.y = position.y + Mathf.Sin((Mathf.PI / 180) * angle) * -104f;
			targetPlayer.zoomOutFlag = true;
		}

		// Break environment.
		FPBaseObject target = null;
		target = null;
		while (FPStage.ForEach (FPBreakable.classID, ref target)) {
			FPBreakable currentBreakable = (FPBreakable)target;

			// Check if this object is touching anything breakable.
			if (FPCollision.CheckOOBB (this, hbAttack, target, currentBreakable.hbSolid)) {
				currentBreakable.Hit();

				// Spawn effects.
				FPStage.CreateStageObject(HitSpark.classID, position.x + Mathf.Cos((Mathf.PI / 180) * angle) * 32f + Random.Range(-20f, 20f), position.y + Mathf.Sin((Mathf.PI / 180) * angle) * 32f + Random.Range(-20f, 20f));
				// Each hit spawns 12 debris pieces: 6 fast ones ahead of the drill and 6 slower
				// ones thrown backwards.
				for (int i = 0; i < 6; i++) {
					float debrisAngle = angle + Random.Range(-10f, 10f);
					Glass glass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + (Mathf.Cos((Mathf.PI / 180) * debrisAngle) * 24), position.y + (Mathf.Sin((Mathf.PI / 180) * debrisAngle) * 24));
					glass.velocity.x = Mathf.Cos((Mathf.PI / 180) * debrisAngle) * Random.Range (18f, 24f);
					glass.velocity.y = Mathf.Sin((Mathf.PI / 180) * debrisAngle) * Random.Range (18f, 24f) + 2;
					glass.gravityStrength = -0.7f;
					glass.debrisSprite = digSprite;
					debrisAngle = angle + 180 + Random.Range(-10f, 10f);
					Glass glass2= (Glass)FPStage.CreateStageObject(Glass.classID, position.x + (Mathf.Cos((Mathf.PI / 180) * debrisAngle) * 24), position.y + (Mathf.Sin((Mathf.PI / 180) * debrisAngle) * 24));
					glass2.velocity.x = Mathf.Cos((Mathf.PI / 180) * debrisAngle) * Random.Range (6f, 10f);
					glass2.velocity.y = Mathf.Sin((Mathf.PI / 180) * debrisAngle) * Random.Range (6f, 10f) + 2;
					glass2.gravityStrength = -0.7f;
					glass2.debrisSprite = digSprite;
				}
				// Break sounds cycle in order; sfxBreakTerrain must be non-empty or this indexing
				// throws.
				FPAudio.PlaySfx(sfxBreakTerrain[currentSound]);
				currentSound++;
				if (currentSound >= sfxBreakTerrain.Length) {
					currentSound = 0;
				}

			}
		}
	}
}
