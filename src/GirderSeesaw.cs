/*
 * A tilting girder driven by players standing on it. Each standing player adds torque proportional
 * to their horizontal distance from the pivot. Rotation speed is damped when no one stands on it
 * and clamped to ±3. When maxAngle is set, the angle is held within ±maxAngle and a stop sound
 * plays.
 */
using UnityEngine;

public class GirderSeesaw : FPBaseObject {

	public static int classID = -1;

	public float maxAngle = -1;
	public float sensitivity = -0.0001F;

	Collider2D colliderSeesaw;

	float rotationSpeed = 0;

	bool sound = false;
	public AudioClip sfxStop;

	new void Start() {
		colliderSeesaw = GetComponent<Collider2D>();
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		this.objectID = classID;
	}

	void Update () {

		FPBaseObject gb = null;
		float force = 0;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (thisPlayer.colliderGround == colliderSeesaw) {
				// For example, a player 100 units to the right with sensitivity -0.0001 adds -0.01
				// to the speed per frame.
				force += (thisPlayer.position.x - this.position.x) * sensitivity;
				thisPlayer.mustRotate = true;
			}
		}

		if (force == 0) {
			// With no load, the speed decays by 1.5% per frame.
			rotationSpeed *= 0.985F;
		}
		else {
			rotationSpeed += force;
		}

		if (rotationSpeed < -3) {
			rotationSpeed = -3;
		}

		if (rotationSpeed > 3) {
			rotationSpeed = 3;
		}


		angle += (rotationSpeed) * FPStage.deltaTime;

		// Wraps the angle into 0 to 360 so the limit checks below can split it at 180.
		if (angle > 360) {
			angle -= 360;
		}
		if (angle < 0) {
			angle += 360;
		}

		// A negative maxAngle turns the limits off. Below 180 the tilt is clamped to maxAngle, and
		// above 180 to 360 - maxAngle. For example, maxAngle 20 keeps the girder between 340 and
		// 20.
		if (maxAngle >= 0) {
			if (angle < 180 && angle > maxAngle) {
				angle = maxAngle;
				rotationSpeed = 0;
				if (!sound) {
					sound = true;
					FPAudio.PlaySfx(sfxStop);
				}
			}
			if (angle > 180 && angle < 360 - maxAngle) {
				angle = 360 - maxAngle;
				rotationSpeed = 0;
				if (!sound) {
					sound = true;
					FPAudio.PlaySfx(sfxStop);
				}
			}
			// The sound flag rearms only once the speed magnitude exceeds 0.2, so a girder resting
			// at its limit doesn't replay the stop sound every frame.
			if (sound && Mathf.Abs(rotationSpeed) > 0.2F) {
				sound = false;
			}
		}
	}
}
