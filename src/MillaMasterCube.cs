using UnityEngine;

/// <summary>
/// The cube Milla summons with her guard. It floats behind and above its owner for the rest of
/// the stage (the owner's cubeSpawned stays set). Whenever the owner spends her cube energy
/// (millaCubeEnergy drops from above zero to zero, as the super shield does) it throws a MillaCube
/// forward.
/// </summary>
public class MillaMasterCube : FPBaseObject {

	public static int classID = -1;

	[Header("Cube Settings")]
	/// <summary>
	/// Offset from the owner when facing right; mirrored when facing left.
	/// </summary>
	public float xOffset = -24;
	public float yOffset = 24;
	public float throwSpeed = 8;

	[HideInInspector]
	public FPPlayer parentObject;

	private float lastEnergy;

	// Use this for initialization
	new void Start () {

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 4);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// The creator sets the owner afterwards.
		parentObject = null;
		lastEnergy = 0;
	}

	// Update is called once per frame
	void Update () {

		if (parentObject == null) {
			FPStage.DestroyStageObject(this);
			return;
		}

		direction = parentObject.direction;
		float targetX;
		if (direction == FPDirection.FACING_LEFT) {
			targetX = parentObject.position.x - xOffset;
			scale.x = -1;
		}
		else {
			targetX = parentObject.position.x + xOffset;
			scale.x = 1;
		}
		// Each frame the cube moves 20% of the way to its spot, so it trails the owner.
		position.x = (position.x * 4f + targetX) * 0.2f;
		position.y = (position.y * 4f + parentObject.position.y + yOffset) * 0.2f;

		if (lastEnergy > 0 && parentObject.millaCubeEnergy <= 0) {
			MillaCube cube = (MillaCube)FPStage.CreateStageObject(MillaCube.classID, position.x, position.y);
			cube.parentObject = parentObject;
			cube.faction = parentObject.faction;
			cube.direction = direction;
			if (direction == FPDirection.FACING_LEFT) {
				cube.velocity.x = -throwSpeed;
			}
			else {
				cube.velocity.x = throwSpeed;
			}
			cube.velocity.y = 4;
		}
		lastEnergy = parentObject.millaCubeEnergy;
	}
}
