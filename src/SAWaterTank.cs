/*
 * Moves a platform through pathWaypoints, which are offsets from its start position, using state
 * delegates that Update calls. State_Stop waits stopDuration, then State_MoveForward interpolates
 * each segment in turn. After the last waypoint it snaps back to start and stops again, or
 * deactivates when deactivateAtEnd is set. State_Release and State_MoveBackward walk the path in
 * reverse, and PlatformCollision carries riders along every movement.
 */
using UnityEngine;

public class SAWaterTank : FPBaseObject 
{
	public static int classID;

	public FPObjectState state;

	[Header("Water Tank Settings")]
	public FPWaterSquare water;
	public GameObject visualWater;

	[Header("Movement Settings")]
	public Vector2[] pathWaypoints;
	public float stopDuration = 100.0f;
	public float moveSpeed = 4.0f;

	public int startWaypoint;
	public bool deactivateAtEnd;

	int currentWaypoint;
	float movementTimer;
	Vector2 start;
	Collider2D[] colliderPlatform;

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);

		if (pathWaypoints.Length > 0)
		{
			for (int i = 0; i < pathWaypoints.Length; ++i)
			{
				Gizmos.DrawWireSphere(new Vector3(transform.position.x + pathWaypoints[i].x, transform.position.y + pathWaypoints[i].y, transform.position.z), 16.0f);
			}
		}
	}

	void Start()
	{
		colliderPlatform = GetComponents<Collider2D>();

		start.x = transform.position.x;
		start.y = transform.position.y;

		state = new FPObjectState(State_Stop);

		// State_Stop increments the index before moving, so with startWaypoint 0 the first segment
		// runs from waypoint 0 to waypoint 1.
		currentWaypoint = startWaypoint;

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (state != null) state();
	}

	/* MOVING PLATFORM STATES */
	void State_Stop()
	{
		movementTimer += FPStage.deltaTime;
		
		if (movementTimer >= stopDuration)
		{
			movementTimer = 0.0f;
			currentWaypoint++;

			state = new FPObjectState(State_MoveForward);
		}
	}

	void State_MoveForward()
	{
		// Get waypoint vectors sum with start position and check the distance
		Vector2 point1 = start + pathWaypoints[currentWaypoint - 1];
		Vector2 point2 = start + pathWaypoints[currentWaypoint];

		float distance = Vector2.Distance(point1, point2);
		float modifier = moveSpeed / distance;

		// The fraction grows by moveSpeed / distance per tick. For example, waypoints (0, 0) and
		// (0, 128) with moveSpeed 4 take 32 ticks.
		movementTimer = Mathf.Min(Mathf.Max(movementTimer + (modifier * FPStage.deltaTime), 0.0f), 1.0f);

		Vector2 prev = position;
		position.x = (point1.x * (1.0f - movementTimer)) + (point2.x * (movementTimer));
		position.y = (point1.y * (1.0f - movementTimer)) + (point2.y * (movementTimer));

		prev.x -= position.x;
		prev.y -= position.y;

		PlatformCollision(prev);

		if (movementTimer >= 1.0f)
		{
			movementTimer = 0.0f;
			currentWaypoint++;

			// After the final segment the index goes back to 0 and the position snaps to start,
			// the transform position rather than start plus waypoint 0.
			if (currentWaypoint >= pathWaypoints.Length)
			{
				state = new FPObjectState(State_Stop);
				currentWaypoint = 0;
				position = start;

				if (deactivateAtEnd == true)
				{
					// NEVER_ACTIVE together with SetActive(false) takes the tank out of play after
					// one run.
					activationMode = FPActivationMode.NEVER_ACTIVE;
					gameObject.SetActive(false);
				}
			}
		}
	}

	void State_Release()
	{
		movementTimer += FPStage.deltaTime;

		if (movementTimer >= stopDuration)
		{
			movementTimer = 0.0f;
			currentWaypoint--;

			state = new FPObjectState(State_MoveBackward);
			// Going backward forces the tank to stay active for the whole return trip.
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
		}
	}

	void State_MoveBackward()
	{
		// Get waypoint vectors sum with start position and check the distance
		Vector2 point1 = start + pathWaypoints[currentWaypoint];
		Vector2 point2 = start + pathWaypoints[currentWaypoint - 1];

		float distance = Vector2.Distance(point1, point2);
		float modifier = moveSpeed / distance;

		movementTimer = Mathf.Min(Mathf.Max(movementTimer + (modifier * FPStage.deltaTime), 0.0f), 1.0f);

		Vector2 prev = position;
		position.x = (point1.x * (1.0f - movementTimer)) + (point2.x * (movementTimer));
		position.y = (point1.y * (1.0f - movementTimer)) + (point2.y * (movementTimer));

		prev.x -= position.x;
		prev.y -= position.y;

		PlatformCollision(prev);

		if (movementTimer >= 1.0f)
		{
			movementTimer = 0.0f;
			currentWaypoint--;

			// Reaching waypoint 0 returns to State_Stop, which then starts forward again.
			if (currentWaypoint <= 0)
			{
				state = new FPObjectState(State_Stop);
			}
		}
	}

	/// <summary>
	/// platformDelta is the old position minus the new one. Subtracting it moves a rider on any of
	/// the tank's colliders by the tank's movement, and the rider gets half of it as platform
	/// velocity.
	/// </summary>
	void PlatformCollision(Vector2 platformDelta)
	{
		for (int i = 0; i < colliderPlatform.Length; ++i)
		{
			if (colliderPlatform[i] != null)
			{
				FPBaseObject checkObject = null;
				while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
				{
					FPPlayer player = (FPPlayer)checkObject;

					if (player.colliderGround == colliderPlatform[i])
					{
						player.position.x -= platformDelta.x;
						player.position.y -= platformDelta.y;
						player.currentPlatformVelocity = platformDelta * -0.5f;
					}
				}
			}
		}
	}
}
