/*
 * A flame sprite attached to a boosting player or PlayerBoss. Each frame it copies the owner's
 * rotation, pulses its scale and places itself xOffset from the owner, rotated with the owner's
 * angle when useRotation is on. It also matches the owner's layer. It removes itself once the
 * owner leaves the boost animations or when it has no owner. ObjectCreated clears both owners, so
 * one must be assigned after creation or the flame is removed on its next Update.
 */
using UnityEngine;

public class BoostFlame : FPBaseObject {

	public static int classID = -1;

	public float xOffset = 48;
	public float yOffset;
	public float zOffset;


	//Sprites
	[Header("Sprites")]
	public Sprite defaultSprite;
	public Sprite chargedSprite;

	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished = false;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public PlayerBoss parentBoss;

	/// <summary>
	/// spriteScale climbs from 0 toward 10 and wraps, which drives the pulse.
	/// </summary>
	float spriteScale;
	float rotation;

	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	// Use this for initialization
	new void Start () {

		spriteRenderer = GetComponent<SpriteRenderer>();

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

			if (parentObject.useRotation) {
				transform.rotation = Quaternion.Euler(0, 0, parentObject.angle + angle);
			}

			spriteScale += 2F * FPStage.deltaTime;
			// For example, spriteScale 4 gives an x scale of ±0.9 and a y scale of 0.5, and
			// reaching 10 wraps it back to 0.
			spriteScale %= 10;

			Vector3 flipScale = new Vector3(0, 0, 0);

			// Direction 0 mirrors the sprite and negates xOffset; any other direction keeps both
			// positive.
			if ((int)parentObject.direction == 0) {
				flipScale.x = -0.5F - (spriteScale * 0.1F);
				relativeX = xOffset * -1;
			}
			else {
				flipScale.x = 0.5F + (spriteScale * 0.1F);
				relativeX = xOffset;
			}

			flipScale.y = 0.6F - (spriteScale * 0.025F);

			transform.localScale = flipScale;

			Vector3 endLocation;
			// With a nonzero angle, the offset is rotated by the owner's angle before it is added,
			// so the flame stays lined up along slopes. For example, offset (48, 0) at 90 degrees
			// becomes (0, 48).
			if (parentObject.useRotation && parentObject.angle != 0) {
				Quaternion flameRot = Quaternion.Euler(0, 0, parentObject.angle);
				Vector2 flameOffset;
				flameOffset.x = relativeX; 
				flameOffset.y = yOffset;
				flameOffset = flameRot * flameOffset;
				// Flooring snaps the flame to whole units.
				endLocation.x = Mathf.Floor(parentObject.position.x + flameOffset.x);
				endLocation.y = Mathf.Floor(parentObject.position.y + flameOffset.y);
			}
			else {
				endLocation.x = Mathf.Floor(parentObject.position.x + relativeX);
				endLocation.y = Mathf.Floor(parentObject.position.y + yOffset);
			}
			// Depth follows the owner's transform z plus zOffset, not the owner's position field.
			endLocation.z = parentObject.transform.position.z + zOffset;
			position = endLocation;
			this.transform.position = endLocation;

			this.gameObject.layer = parentObject.gameObject.layer;

			// Because && binds tighter than ||, the flame is removed when the owner is in none of
			// Dragonboost, Wings_Loop or Rolling. It is also removed when Rolling with energy
			// under 100, or when in State_Ball.
			if (parentObject.currentAnimation != "Dragonboost" && parentObject.currentAnimation != "Wings_Loop" && parentObject.currentAnimation != "Rolling" || (parentObject.currentAnimation == "Rolling" && parentObject.energy < 100) || parentObject.state == parentObject.State_Ball) {
				FPStage.DestroyStageObject(this);
			}
		}
		else if (parentBoss != null) {

			// The boss path repeats the player logic using PlayerBoss fields.
			if (parentBoss.useRotation) {
				transform.rotation = Quaternion.Euler(0, 0, parentBoss.angle + angle);
			}

			spriteScale += 2F * FPStage.deltaTime;
			spriteScale %= 10;

			Vector3 flipScale = new Vector3(0, 0, 0);

			if ((int)parentBoss.direction == 0) {
				flipScale.x = -0.5F - (spriteScale * 0.1F);
				relativeX = xOffset * -1;
			}
			else {
				flipScale.x = 0.5F + (spriteScale * 0.1F);
				relativeX = xOffset;
			}

			flipScale.y = 0.6F - (spriteScale * 0.025F);

			transform.localScale = flipScale;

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
			this.transform.position = endLocation;

			this.gameObject.layer = parentBoss.gameObject.layer;

			// This is the same removal rule as for the player, without the State_Ball check.
			if (parentBoss.currentAnimation != "Dragonboost" && parentBoss.currentAnimation != "Wings_Loop" && parentBoss.currentAnimation != "Rolling" || (parentBoss.currentAnimation == "Rolling" && parentBoss.energy < 100)) {
				FPStage.DestroyStageObject(this);
			}
		}
		else {
			// With no owner, the flame removes itself at once.
			FPStage.DestroyStageObject(this);
		}
	}
}
