using UnityEngine;

// ###########
// # PHTrapeze
// ##########################################################
// Trapeze bar that players grab and swing from.
// ##########################################################
public class PHTrapeze : FPBaseObject {

	public static int classID;

	[Header("Trapeze Settings")]
	public FPHitBox hbTouch;			// Hitbox for the trapeze bar and arm.
	public FPChildSprite pfArm;			// Arm prefab.
	public int segments;				// Length of the arm.
	public bool loopOnce;				// Set to true will release the player at the bottom of the swing. False will keep them swinging until they jump.
	public AudioClip sfxSwing;			// Plays when the player grabs the trapeze.

	private Vector2 start;				// Starting position.
	private FPChildSprite[] arm;		// Array of arm segments.
	private FPPlayer targetPlayer;		// Current player
	/// <summary>
	/// 270 degrees is straight down from the anchor, the rest position of the bar.
	/// </summary>
	private float ang = 270f;			// Angle of position.
	private float accel;				// Speed at which the player/trapeze are moving in a certain direction.
	private float gravity = 0.05f;		// When attached to a player, determines how fast the speed changes to make them swing.
	private bool cooldown;				// Usually activates after a player releases themselves from the trapeze, prevents them from touching again immediately.

	// ################################################################
	// # Called whenever drawing gizmos in the editor for visual aids #
	// ################################################################
	void OnDrawGizmos() {

		Gizmos.color = new Color (1f, 1f, 1f, 0.75f);

		// Faint visual aid of swing's end position that shows the player will reach.
		if (segments > 0) {
			for (int i = 0; i < segments; i++) Gizmos.DrawWireSphere (transform.position + new Vector3(0f, i * -32f, 0f), 16f);
			Gizmos.DrawWireSphere (transform.position + new Vector3(0f, segments * -32f - 16f, 0f), 32f);
		}
	}

	// ################################################################
	// # Called whenever drawing gizmos in the editor for visual aids #
	// ################################################################
	void OnDrawGizmosSelected() {

		Vector3 temp;
		Vector3 temp2;
		temp.z = 0;
		temp2.z = 0;

		// Draws hitbox.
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
	}

	// #########################################
	// # Called when the object is initialized #
	// #########################################
	void Start() {
	
		start.x = transform.position.x;
		start.y = transform.position.y;

		// Instantiate arm segments.
		arm = new FPChildSprite[segments];
		for (int i = 0; i < segments; i++) {
			arm[i] = Instantiate(pfArm);
			arm[i].parentObject = this;
		}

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

		bool releaseFlag = false;
		Vector2 launchSpeed = new Vector2(0f, 0f);

		// Keep angle within 90-450f range to ensure the trapeze always has momentum in a predictable direction.
		if (ang < 90f) {
			ang += 360f;
		} else if (ang >= 450f) {
			ang -= 360f;
		}

		// Decelerate.
		if (ang > 270f) {
			// Past the bottom the pull reverses accel, like a pendulum; gravity 0.05 per unit
			// drives the swing.
			accel -= gravity * FPStage.deltaTime;
			ang += accel;
			// Without a rider the swing always stops at the bottom; with a rider only loopOnce
			// stops it there.
			if (loopOnce || targetPlayer == null) {
				if (ang <= 270f) {
					if (targetPlayer != null) {
						releaseFlag = true;
						launchSpeed = SetLaunchSpeed ();
					}
					ang = 270f;
					accel = 0;
					// Returning to range-based activation once at rest; the rider forces
					// ALWAYS_ACTIVE.
					activationMode = FPActivationMode.XY_RANGE;
				}
			}

		// Accelerate.
		} else if (ang < 270f) {
			accel += gravity * FPStage.deltaTime;
			ang += accel;
			if (loopOnce || targetPlayer == null) {
				if (ang >= 270f) {
					if (targetPlayer != null) {
						releaseFlag = true;
						launchSpeed = SetLaunchSpeed ();
					}
					ang = 270f;
					accel = 0;
					activationMode = FPActivationMode.XY_RANGE;
				}
			}
		}

		// Y axis position.
		position.x = start.x + Mathf.Cos ((Mathf.PI / 180) * ang) * (segments * 32f + 16f);
		position.y = start.y + Mathf.Sin ((Mathf.PI / 180) * ang) * (segments * 32f + 16f);

		// Arm positions align to cross the distance from trapeze bar to the anchor point.
		for (int i = 0; i < segments; i++) {
			Vector2 toStart = new Vector2(start.x - position.x, start.y - position.y);
			arm[i].xOffset = toStart.x + Mathf.Cos ((Mathf.PI / 180) * ang) * i * 32f;
			arm[i].yOffset = toStart.y + Mathf.Sin ((Mathf.PI / 180) * ang) * i * 32f;
		}

		// No player is attached currently.
		if (targetPlayer == null) {

			// Only check for players once the trapeze hits the bottom of the swing.
			if (ang == 270f && accel == 0) {
				bool cooldownCheck = false;
				FPBaseObject player = null;
				while (FPStage.ForEach(FPPlayer.classID, ref player)) {
					FPPlayer currentPlayer = (FPPlayer)player;

					// Player is touching the trapeze.
					if (FPCollision.CheckOOBB (this, hbTouch, player, currentPlayer.hbTouch) && currentPlayer.state != currentPlayer.State_KO && currentPlayer.state != currentPlayer.State_KO_Recover) {
						if (!cooldown) {
							// Player speed is divided by half the segment count so longer arms
							// swing slower; segments of 0 divides by zero.
							if (currentPlayer.onGround) accel = currentPlayer.groundVel / (segments / 2f);
							else accel = currentPlayer.velocity.x / (segments / 2f);
							targetPlayer = currentPlayer;
							targetPlayer.state = targetPlayer.State_Ball;
							targetPlayer.SetPlayerAnimation("Rolling", 0, 0);
							targetPlayer.jumpReleaseFlag = false;
							targetPlayer.jumpAbilityFlag = false;
							ang += accel;
							activationMode = FPActivationMode.ALWAYS_ACTIVE;
							FPAudio.PlaySfx (sfxSwing);
						} else {
							cooldownCheck = true;
						}
					}
				}

				// Cooldown clears only after a frame at rest with no player in the hitbox, so a
				// released player must leave it first.
				if (!cooldownCheck) cooldown = false;

			}

		// Movement is locked to the swing bar and player touch detection is turned off.
		} else {
			// The rider follows the bar every frame; jump releases them.
			targetPlayer.position = position;
			targetPlayer.zoomOutFlag = true;
			if (targetPlayer.input.jumpPress) {
				releaseFlag = true;
				launchSpeed = SetLaunchSpeed ();
			}
		}

		// Release player
		if (releaseFlag) {
			ReleasePlayer (launchSpeed);
		}
	}

	// ############################
	// # Releases a touching player
	// # from the trapeze.
	// ############################
	private void ReleasePlayer (Vector2 launchSpeed) {

		// Change player's status to be active in gameplay.
		targetPlayer.state = targetPlayer.State_Guard;
		targetPlayer.SetPlayerAnimation("GuardAir", 0, 0);
		targetPlayer.jumpReleaseFlag = false;
		targetPlayer.jumpAbilityFlag = false;
		targetPlayer.boostCount = 0;
		targetPlayer.airDrag = false;
		targetPlayer.onGround = false;
		targetPlayer.velocity = launchSpeed;

		// Make object start detecting collision for next player once they hit the bottom of the swing.
		targetPlayer = null;

		// Once a player has let go, they can't be immediately recaptured by the trapeze bar.
		cooldown = true;
	}

	// ############################
	// # Determines launch speed
	// # based on player's speed on
	// # the trapeze bar.
	// ############################
	private Vector2 SetLaunchSpeed () {

		Vector2 launchSpeed;

		// Determines if the trapeze bar is moving +X or -X.
		float direction = 1;
		// Adds a fixed 8 to the launch speed in the direction of travel on top of the swing speed.
		if (accel < 0) direction = -1;

		// ang+90 is the tangent of the swing; with accel 2 and 4 segments the magnitude is
		// 2*4*0.5+8 = 12.
		launchSpeed.x = Mathf.Cos ((Mathf.PI / 180) * (ang + 90)) * (accel * segments * 0.5f + 8f * direction);
		launchSpeed.y = Mathf.Sin ((Mathf.PI / 180) * (ang + 90)) * (accel * segments * 0.5f + 8f * direction);

		return launchSpeed;
	}
}
