using UnityEngine;

// ####################
// # PHRotationTrigger
// ##########################################
// Tells a PHRotatingBarrier to turn by a set
// amount, like tapping a switch.
// ##########################################
public class PHRotationTrigger : FPBaseObject {

	public static int classID;

	public FPObjectState state;

	[Header("Trigger Settings")]
	public PHRotatingBarrier parentBarrier;						// Barrier that will be ordered to turn if the player touches this.
	public float amountToRotate;								// How many degrees the parent barrier will turn.
	public FPHitBox hbTouch;									// Hitbox triggering the barrier to turn.
	public PHRotationTrigger[] triggersToEnable;				// Activates other triggers, disables once touched.
	public PHRotationTrigger[] triggersToDisable;				// Deactivates other triggers, disables once touched.

	public AudioClip sfxTouch;									// Plays when the player touches the hitbox.

	private Animator animator;

	// #########################################
	// # Called when the object is initialized #
	// #########################################
	void Start() {

		animator = GetComponent<Animator>();

		// The hitbox's enabled flag set in the inspector chooses the starting state.
		if (hbTouch.enabled) state = State_On;
		else state = State_Off;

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
	}

	// ##############################################
	// # This is seen when the hitbox is active and #
	// # the player can touch it to activate.       #
	// ##############################################
	public void State_On () {

		animator.Play ("PH_trigger_on");

		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player)) {
			FPPlayer currentPlayer = (FPPlayer)player;

			// Player is touching.
			if (FPCollision.CheckOOBB (this, hbTouch, player, currentPlayer.hbTouch)) {
				// Disabling the hitbox and switching to State_Off makes each trigger fire once
				// until another trigger re-enables it.
				hbTouch.enabled = false;

				// Order parent barrier to turn.
				parentBarrier.targetAngle += amountToRotate;

				// Enable other triggers.
				if (triggersToEnable.Length > 0) {
					for (int i = 0; i < triggersToEnable.Length; i++) {
						// Enabling runs before disabling, so a trigger listed in both ends up off.
						triggersToEnable[i].state = triggersToEnable[i].State_On;
						triggersToEnable[i].hbTouch.enabled = true;
					}
				}

				// Disable other triggers.
				if (triggersToDisable.Length > 0) {
					for (int i = 0; i < triggersToDisable.Length; i++) {
						// A trigger may list itself here; it is already off after this touch
						// anyway.
						triggersToDisable[i].state = triggersToDisable[i].State_Off;
						triggersToDisable[i].hbTouch.enabled = false;
					}
				}

				// Create pulse effect.
				LinePulse pulse = (LinePulse)FPStage.CreateStageObject(LinePulse.classID, position.x, position.y);
				pulse.spawnCrystals = false;
				pulse.maxRadius = 200f;
				pulse.line.startWidth = 4f;
				pulse.line.endWidth = 4f;

				// The loop continues over remaining players, but State_On no longer runs after
				// this frame.
				state = State_Off;
				FPAudio.PlaySfx (sfxTouch);
			}
		}
	}

	// ###################################################
	// # This is seen when the hitbox is inactive and    #
	// # players won't trigger the barrier's turning to  #
	// # happen.                                         #
	// ###################################################
	public void State_Off () {

		animator.Play ("PH_trigger_off");
	}
}
