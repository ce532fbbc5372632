/*
 * Drives a coaster whose lead object moves with 360-degree ground physics while the coasterCars
 * trail behind it in a chain. Each Update applies slope and gravity, runs Process360Movement and
 * pulls every car toward a point behind the one ahead. Once a rider has boarded, it also applies
 * throttle in the facing direction first. It seats players who fall into the lead or a car, pins
 * seated players to their car's rotation and releases them on jump. The moving flag, set by
 * AddPassenger, gates both the throttle and the PlaneSwitcher check.
 */
using UnityEngine;

public class ZLCoaster : FPBase360
{

	/// <summary>
	/// Static, so every instance shares it, and each Start overwrites it with the ID returned by
	/// RegisterObjectType.
	/// </summary>
	static public new int classID;

	private float topSpeed = 24;
	private float gravityStrength = -0.375f;

	[Header("Coaster Settings")]
	public FPBaseObject[] coasterCars;

	/// <summary>
	/// Seat position in the car's local frame, rotated by the car's z angle when a rider is placed.
	/// </summary>
	private Vector2 passengerOffset = new Vector2(0, 16);

	private float acceleration = 0.375f;

	// Hitboxes
	public FPHitBox hbTouch;

	private FPPlayer[] passenger;
	private bool moving;

	// Use this for initialization
	void Start ()
	{
		base.Start ();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);

		this.objectID = classID;

		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{

		if (this.direction == FPDirection.FACING_LEFT) {
			this.scale.x = -1;
		} else {
			this.scale.x = 1;
		}



		angle = groundAngle;

		
		// The slope term takes sin of groundAngle, converted at 57.29578 degrees per radian, so
		// climbing slows the coaster and descending speeds it up. A larger factor applies while at
		// top speed, and groundVel is then clamped to plus or minus topSpeed.
		if (groundVel > 0)
		{
			if (groundVel >= topSpeed) {
				groundVel += Mathf.Sin (groundAngle * (1/57.29578f)) * (-0.234375f) * FPStage.deltaTime;
			} else {
				groundVel += Mathf.Sin (groundAngle * (1/57.29578f)) * (-0.1157220f) * FPStage.deltaTime;
			}

			if (groundVel > topSpeed)
			{
				groundVel = topSpeed;
			}
		}
		else
		{
			if (groundVel <= topSpeed) {
				groundVel += Mathf.Sin (groundAngle * (1/57.29578f)) * (-0.234375f) * FPStage.deltaTime;
			} else {
				groundVel += Mathf.Sin (groundAngle * (1/57.29578f)) * (-0.1157220f) * FPStage.deltaTime;
			}

			if (groundVel < -topSpeed)
			{
				groundVel = -topSpeed;
			}
		}

		// Gravity pulls velocity.y down by gravityStrength per time unit, and the fall is capped
		// at -topSpeed.
		velocity.y += gravityStrength * FPStage.deltaTime;

		if (velocity.y < -topSpeed)
		{
			velocity.y = -topSpeed;
		}

		quadrant = 0;

		if (this.moving) {
			if (this.direction == FPDirection.FACING_RIGHT && groundVel < topSpeed)
			{
				// Cos converts groundAngle from degrees to radians first, like the slope terms
				// above.
				groundVel += Mathf.Cos(groundAngle * (1/57.29578f)) * acceleration * FPStage.deltaTime;
			} 
			else if (this.direction == FPDirection.FACING_LEFT && groundVel > -topSpeed)
			{
				groundVel -= Mathf.Cos(groundAngle * (1/57.29578f)) * acceleration * FPStage.deltaTime;
			}

			FPBaseObject coasterObj = null;

			// Being inside any PlaneSwitcher's box, with half-widths xsize and ysize, sets
			// collisionLayer to 512; this class never sets it back.
			while(FPStage.ForEach(PlaneSwitcher.classID, ref coasterObj))
			{
				PlaneSwitcher psObj = (PlaneSwitcher)coasterObj;

				if(position.x > psObj.position.x - psObj.xsize && position.x < psObj.position.x + psObj.xsize && position.y > psObj.position.y - psObj.ysize && position.y < psObj.position.y + psObj.ysize)
				{
					collisionLayer = 512;
				}
			}
		}

		Process360Movement ();

		// In the air, angle follows the direction of travel in degrees instead of the ground
		// angle.
		if(!onGround)
		{
				angle = 57.29578f * Mathf.Atan2(velocity.y, velocity.x);
		}

		// Car 0 follows the lead and every later car follows the car before it, so the order of
		// coasterCars is the chain order.
		for(int i = 0; i < coasterCars.Length; i++)
		{
			if(i == 0)
				DelayedMovement(this, coasterCars[i]);
			else
				DelayedMovement(coasterCars[i-1], coasterCars[i]);
		}

		FPBaseObject player = null;

		while(FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer playerObj = (FPPlayer)player;
			for(int i = 0; i < coasterCars.Length; i++)
			{
				// Players not yet in State_Ball can board if they are falling, not KO, and inside
				// a 64 by 64 box around a car. The continue skips the lead-object check for that
				// car.
				if(playerObj.state != new FPObjectState(playerObj.State_Ball))
				{
					if(playerObj.velocity.y < 0 && playerObj.state != new FPObjectState(playerObj.State_KO))
					{
						if(playerObj.position.x > coasterCars[i].transform.position.x - 32 && playerObj.position.x < coasterCars[i].transform.position.x + 32)
						{
							if(playerObj.position.y > coasterCars[i].transform.position.y - 32 && playerObj.position.y < coasterCars[i].transform.position.y + 32)
							{
								AddPassenger(playerObj, coasterCars[i]);
								continue;
								// sit in chair
							}
						}
					}
					if(playerObj.velocity.y < 0 && playerObj.state != new FPObjectState(playerObj.State_KO))
					{
						if(playerObj.position.x > transform.position.x - 32 && playerObj.position.x < transform.position.x + 32)
						{
							if(playerObj.position.y > transform.position.y - 32 && playerObj.position.y < transform.position.y + 32)
							{
								AddPassenger(playerObj, this);
								// sit in chair
							}
						}
					}
				}
				else if(playerObj.targetGimmick == coasterCars[i] || playerObj.targetGimmick == this)
				{
					float theta = 0.017453292f * playerObj.targetGimmick.transform.rotation.eulerAngles.z;
					playerObj.position = new Vector2(playerObj.targetGimmick.transform.position.x, playerObj.targetGimmick.transform.position.y) + new Vector2(Mathf.Cos(theta) * passengerOffset.x + Mathf.Sin(theta) * -passengerOffset.y, Mathf.Sin(theta) * passengerOffset.x + Mathf.Cos(theta) * passengerOffset.y);
					playerObj.angle = playerObj.targetGimmick.transform.rotation.eulerAngles.z;
					playerObj.direction = this.direction;

					if(playerObj.input.jumpPress)
					{
						// Clearing targetGimmick before Action_Jump means the next frame no longer
						// finds the player bound, so they are not pinned again.
						playerObj.targetGimmick = null;
						playerObj.Action_Jump();
					}
				}
			}
		}
	}

	/// <summary>
	/// Puts the player in ball state with the Sit animation, binds them to the car and starts the
	/// coaster; moving is not cleared anywhere here.
	/// </summary>
	void AddPassenger(FPPlayer player, FPBaseObject car)
	{
		player.state = new FPObjectState(player.State_Ball);
		player.SetPlayerAnimation("Sit");
		player.targetGimmick = car;
		moving = true;
	}

	void DelayedMovement(FPBaseObject prevFollower, FPBaseObject follower)
	{
		// The target point lies 72/spacingBias units behind prevFollower along its local x axis,
		// with spacingBias = max(|(v/10)^3 + v/10|, 1). groundVel 0 gives 72 units, 10 gives 36
		// and 20 gives 7.2.
		float spacingBias = Mathf.Max(Mathf.Abs(Mathf.Pow(groundVel * 0.1f, 3) + (groundVel * 0.1f)), 1);
		Vector3 weightedPos = prevFollower.transform.TransformPoint(-72 / spacingBias,0,0);

		Vector2 newPos = new Vector2(weightedPos.x, weightedPos.y);

		// The follower closes deltaTime*0.3 of the gap each frame, then turns to face the object
		// it follows.
		follower.position = Vector2.Lerp(follower.position, newPos, FPStage.deltaTime * 0.3f);
		follower.angle = 57.29578f * Mathf.Atan2(prevFollower.position.y - follower.position.y, prevFollower.position.x - follower.position.x);
	}
}
