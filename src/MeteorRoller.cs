using UnityEngine;

/// <summary>
/// Rock that falls onto the ground and runs along it under the 360 movement. Moving trains carry it
/// and water fountains touching its hbWeakpoint lift it.
/// </summary>
public class MeteorRoller : FPBase360Enemy {

	public static int classID;

	public float gravityStrength = -0.375f;

	// Use this for initialization
	new void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update () {
		if (!onGround) {
			velocity.y += gravityStrength * FPStage.deltaTime;
		}
		Process360Movement();
		if (onGround) {
			angle = groundAngle;
		}
	}
}
