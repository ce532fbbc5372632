/*
 * Spawns a decorative ship once the camera's target player enters a 200-unit horizontal window
 * that starts at activationX. The ship then moves right each frame until it passes the camera's
 * right edge, and is removed from the stage.
 */
using UnityEngine;

public class BackgroundShip : FPBaseObject {

	public static int classID = -1;

	public FPCamera targetCamera;
	public float flightSpeed;
	public float activationX;
	public float originYPosition;
	public float scrollFactor;

	bool isFlying = false;

	// Use this for initialization
	new void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		this.objectID = classID;
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	// Update is called once per frame
	void Update () {
		if (targetCamera != null && !isFlying) {
			if (targetCamera.targetPlayer != null) {
				if (targetCamera.targetPlayer.position.x > activationX && targetCamera.targetPlayer.position.x < activationX + 200) {
					isFlying = true;
					// The ship starts 100 units left of the camera's left edge, scaled by
					// scrollFactor. For example, left 500 with factor 0.5 gives x 200.
					position.x = (targetCamera.left - 100) * scrollFactor;
					position.y = originYPosition;
				}
			}
		}
		else {
			// The ship moves by flightSpeed on each Update call, without scaling by deltaTime.
			position.x += flightSpeed;
			if (position.x > targetCamera.right) {
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
