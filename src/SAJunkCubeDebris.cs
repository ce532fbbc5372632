/*
 * Debris from a destroyed junk cube. It uses the same gravity and levelling as the cube and is
 * removed once it falls fully below the camera's bottom boundary.
 */
using UnityEngine;

public class SAJunkCubeDebris : FPBase360 
{
	public static int classID;

	public FPHitBox hbTouch;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
		gameObject.SetActive(false);
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		angle = 0;
		velocity.x = 0;
		velocity.y = 0;
	}

	void Update()
	{
		// Movement is processed before gravity and the ground checks, so these changes take effect
		// on the next frame.
		Process360Movement();

		if (onGround == true)
		{
			groundVel = 0.0f;
			velocity.y = 0.0f;
			angle = groundAngle;
		}
		else
		{
			velocity.y -= (0.375f * FPStage.deltaTime);

			if (velocity.y < -30.0f)
				velocity.y = -30.0f;

			if (angle < 180.0f)
			{
				if (angle > 0)
					angle -= (3.0f * FPStage.deltaTime);

				if (angle < 0)
					angle = 0.0f;
			}
			else
			{
				if (angle < 360)
					angle += (3.0f * FPStage.deltaTime);

				if (angle > 360)
					angle = 360.0f;
			}
		}

		// Subtracting halfHeight waits until the whole sprite is below the boundary.
		if (position.y < FPCamera.stageCamera.newYboundaryB - halfHeight)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
