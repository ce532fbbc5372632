using UnityEngine;

public class MovingPlatformWheel : MonoBehaviour
{
	public FPMovingPlatform parent;
	public float rotationSpeed;
	public float angleOffset;

	private float angle;

	// Use this for initialization
	void Start ()
	{
		angle = angleOffset;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (FPStage.state == FPStageState.STATE_PAUSED)
			return;

		// The wheel's angle follows the parent platform's angle scaled by rotationSpeed, so it
		// stays in step and never builds up its own rotation.
		angle = angleOffset + (parent.platformAngle * rotationSpeed);
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
	}
}
