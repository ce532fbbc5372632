/*
 * A spinning effect that follows a rolling player or PlayerBoss. Each frame it spins according to
 * the owner's facing unless the owner is in hit stun. It places itself at relativeX and yOffset
 * from the owner, rotated by the owner's angle when useRotation is on, and copies the owner's
 * layer. It removes itself when the owner stops Rolling or when it has no owner, and it emits
 * Sparkle objects at random nearby points on a timer. ObjectCreated clears both owners, so one has
 * to be assigned after creation.
 */
using UnityEngine;

public class CarolSpin : FPBaseObject {

	public static int classID = -1;

	public float xOffset;
	public float yOffset;
	public float zOffset;

	public float rotationSpeed;

	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished = false;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public PlayerBoss parentBoss;
	float genericTimer;
	// Use this for initialization
	new void Start () {

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		parentObject = null;
		parentBoss = null;
	}
	
	// Update is called once per frame
	void Update () {

		//Player
		if (parentObject != null) {
			// Facing direction 0 flips the sprite and increases the angle, while other directions
			// decrease it. Hit stun freezes both the spin and the flip.
			if ((int)parentObject.direction == 0 && parentObject.hitStun <= 0) {
				scale.x = -1;
				angle += FPStage.deltaTime * rotationSpeed;
			}
			else if (parentObject.hitStun <= 0) {
				scale.x = 1;
				angle -= FPStage.deltaTime * rotationSpeed;
			}

			if (parentObject.useRotation) {
				// The effect's own spin is added on top of the owner's tilt.
				transform.rotation = Quaternion.Euler(0, 0, parentObject.angle + angle);
			}

			Vector3 endLocation;
			// A nonzero owner angle rotates the offset first so the effect follows slopes, and
			// both coordinates are floored to whole units.
			if (parentObject.useRotation && parentObject.angle != 0) {
				Quaternion flameRot = Quaternion.Euler(0, 0, parentObject.angle);
				Vector2 flameOffset;
				flameOffset.x = relativeX; 
				flameOffset.y = yOffset;
				flameOffset = flameRot * flameOffset;
				endLocation.x = Mathf.Floor(parentObject.position.x + flameOffset.x);
				endLocation.y = Mathf.Floor(parentObject.position.y + flameOffset.y);
			}
			else {
				endLocation.x = Mathf.Floor(parentObject.position.x + relativeX);
				endLocation.y = Mathf.Floor(parentObject.position.y + yOffset);
			}
			endLocation.z = parentObject.transform.position.z + zOffset;
			position = endLocation;

			this.gameObject.layer = parentObject.gameObject.layer;

			// The effect is removed as soon as the owner's animation isn't Rolling.
			if (parentObject.currentAnimation != "Rolling") {
				FPStage.DestroyStageObject(this);
			}
		}
		else if (parentBoss != null) {
			// The boss path repeats the player logic using PlayerBoss fields.
			if ((int)parentBoss.direction == 0 && parentBoss.hitStun <= 0) {
				scale.x = -1;
				angle += FPStage.deltaTime * rotationSpeed;
			}
			else if (parentBoss.hitStun <= 0) {
				scale.x = 1;
				angle -= FPStage.deltaTime * rotationSpeed;
			}

			if (parentBoss.useRotation) {
				transform.rotation = Quaternion.Euler(0, 0, parentBoss.angle + angle);
			}

			Vector3 endLocation;
			if (parentBoss.useRotation && parentBoss.angle != 0) {
				Quaternion flameRot = Quaternion.Euler(0, 0, parentBoss.angle);
				Vector2 flameOffset;
				flameOffset.x = relativeX; 
				flameOffset.y = yOffset;
				flameOffset = flameRot * flameOffset;
				endLocation.x = Mathf.Floor(parentBoss.position.x + flameOffset.x);
				endLocation.y = Mathf.Floor(parentBoss.position.y + flameOffset.y);
			}
			else {
				endLocation.x = Mathf.Floor(parentBoss.position.x + relativeX);
				endLocation.y = Mathf.Floor(parentBoss.position.y + yOffset);
			}
			endLocation.z = parentBoss.transform.position.z + zOffset;
			position = endLocation;

			this.gameObject.layer = parentBoss.gameObject.layer;

			if (parentBoss.currentAnimation != "Rolling") {
				FPStage.DestroyStageObject(this);
			}
		}
		else {
			FPStage.DestroyStageObject(this);
		}

		// This runs even on a frame where the effect has just removed itself.
		genericTimer += FPStage.deltaTime;
		// Sparkles spawn while the timer modulo 3 is below 1, about a third of the time. For
		// example, a timer of 7.5 gives 1.5, so no sparkle spawns.
		if (Mathf.Repeat(genericTimer, 3) < 1) {
			FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-24F, 24F), position.y + Random.Range(-24F, 24F));
		}
	}
}
