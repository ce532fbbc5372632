/*
 * A seesaw. A player landing on it adds angular speed scaled by their downward landing speed,
 * capped at 12, and by their distance from the pivot, at full effect from 50 units. A player
 * standing on it is launched when the board swings fast enough past level on its facing side. Each
 * frame the angle follows rotationSpeed, which is damped and pulled back toward zero.
 */
using UnityEngine;

public class SpringBoard : FPBaseObject
{
	public static int classID;
	private Collider2D colliderSeesaw;
	private float rotationSpeed;

	private void Start()
	{
		colliderSeesaw = GetComponent<Collider2D>();

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		FPBaseObject currentObject = null;
		FPPlayer p;
		float seesawGravity = 0.0f;
		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			p = (FPPlayer)currentObject;
			if (p.colliderGround == colliderSeesaw)
			{
				if (p.onGround && p.prevVelocity.y < 0f)
				{
					if (direction == FPDirection.FACING_RIGHT)
					{
						// For example, a landing at -12 vertical speed, 50 or more units out, adds
						// -3 when facing right.
						rotationSpeed += Mathf.Max(p.prevVelocity.y, -12) * 0.25f * (Mathf.Min(Mathf.Abs(p.position.x - position.x) * 0.02f, 1));
					}
					else
					{
						rotationSpeed -= Mathf.Max(p.prevVelocity.y, -12) * 0.25f * (Mathf.Min(Mathf.Abs(p.position.x - position.x) * 0.02f, 1));
					}
				}
				if (p.onGround)
				{
					if (direction == FPDirection.FACING_RIGHT && angle > 0f && rotationSpeed > 2f || direction == FPDirection.FACING_LEFT && angle < 0f && rotationSpeed < -2f)
					{
						// Launch speed runs from 5 at the pivot to 17 at 50 or more units. For
						// example, 25 units gives 11.
						p.velocity.y = 5f + (12f * (Mathf.Min(Mathf.Abs(p.position.x - position.x) * 0.02f, 1)));
						p.onGround = false;
						p.groundAngle = 0;
						p.skidTimer = 0f;
						p.pushTimer = 0f;
						p.SetPlayerAnimation("Spring", 0f, 0f);
					}
				}
			}
		}

		rotationSpeed += seesawGravity;
		angle += rotationSpeed * FPStage.deltaTime;
		// Damped 5% per frame, or about 10% in total while tilted toward the facing side.
		rotationSpeed *= 0.95f;
		if (direction == FPDirection.FACING_RIGHT && angle > 0f || direction == FPDirection.FACING_LEFT && angle < 0f)
		{
			rotationSpeed *= 0.95f;
		}

		// Restoring pull of 5% of the angle per frame. For example, an angle of 10 removes 0.5
		// from rotationSpeed.
		if (angle < 0)
		{
			rotationSpeed += Mathf.Max(0, angle * -0.05f);
		}
		else if (angle > 0)
		{
			rotationSpeed -= Mathf.Max(0, angle * 0.05f);
		}
	}
}
