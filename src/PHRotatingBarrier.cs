using UnityEngine;

// ####################
// # PHRotatingBarrier
// #######################################
// Barrier that rotates to a target angle.
// #######################################
public class PHRotatingBarrier : FPBaseObject {

	public static int classID;

	public FPObjectState state;

	[Header("Barrier Settings")]
	public float rotationSpeed;		// The speed that the barrier rotates to its destination.
	public float acceleration;		// The rate that its rotation speed increases.

	public AudioClip sfxStop;		// Plays when the barrier finally stops rotating.

	[HideInInspector]
	public float targetAngle;
	private float currentSpeed;

	// #########################################
	// # Called when the object is initialized #
	// #########################################
	void Start() {

		// Keep barrier stable during awake.
		targetAngle = angle;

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
	
		// Rotating clockwise.
		if (angle < targetAngle) {

			// Acceleration.
			currentSpeed = Mathf.Min (currentSpeed + acceleration * FPStage.deltaTime, rotationSpeed);

			// Angle.
			angle = Mathf.Min (angle + currentSpeed * FPStage.deltaTime, targetAngle);

			// Stopped moving.
			if (angle == targetAngle) {
				FPAudio.PlaySfx (sfxStop);
				currentSpeed = 0;
				// Keep degrees within reasonable limit.
				if (angle >= 360) {
					angle -= 360;
					targetAngle -= 360;
				}
			}

		// Rotating counter-clockwise.
		} else if (angle > targetAngle) {

			// Acceleration.
			currentSpeed = Mathf.Min (currentSpeed + acceleration * FPStage.deltaTime, rotationSpeed);

			// Angle.
			angle = Mathf.Max (angle - currentSpeed * FPStage.deltaTime, targetAngle);

			// Stopped moving.
			if (angle == targetAngle) {
				FPAudio.PlaySfx (sfxStop);
				currentSpeed = 0;
				// Keep degrees within reasonable limit.
				if (angle < 0) {
					angle += 360;
					targetAngle += 360;
				}
			}
		}
	}
}
