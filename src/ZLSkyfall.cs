/*
 * Raises a platform and its rider along a high curve and back down. It starts inactive.
 * State_Default waits for a falling player overlapping hbTouch. State_Launch then advances step
 * each frame, derives the height from it, holds the rider on the platform and lets them leave with
 * jump or guard. When step passes 300 it wraps back to -215, returning to State_Default only if
 * nobody is riding.
 */
using UnityEngine;

public class ZLSkyfall : FPBaseObject
{
	public FPObjectState state;

	static public new int classID;

	public float maxHeight = 1600;

	private float startY;
	private float step;

	// Hitboxes
	public FPHitBox hbTouch;

	private FPPlayer targetPlayer;

	// Use this for initialization
	void Start ()
	{
		startY = transform.localPosition.y;
		state = new FPObjectState(State_Default);
		base.Start ();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);

		this.objectID = classID;

		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (state != null) {
			state();
		}
	}

	// default state - wait for player to land on - if so go to first state.
	void State_Default ()
	{
		// read player state - if y velocity is negative then they are falling
		FPBaseObject playerObj = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref playerObj))
		{
			FPPlayer playerObject = (FPPlayer)playerObj;

			if (FPCollision.CheckOOBB (this, hbTouch, playerObject, playerObject.hbTouch) && playerObject.velocity.y < 0) {

				// The rider's angle is reset so they stand upright for the climb.
				playerObject.angle = 0;

				state = new FPObjectState (State_Launch);

				targetPlayer = playerObject;

				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				// -215 is where the curve begins, only a few dozen units above startY.
				step = -215;

			}
		}
	}

	// player lands on - begin raising the platform with player.
	void State_Launch ()
	{
		float prevY = this.transform.position.y;
		step += 2 * FPStage.deltaTime;

		float theta = 0.017453292f * step;

		// The height above startY is 2*maxHeight*(1 - cos(sin θ / θ)), with θ being step in
		// radians. With maxHeight 1600, step -215 gives about 37, near step 0 sin θ/θ approaches 1
		// and gives about 1471, and step 300 gives about 44.
		position = new Vector2(position.x, startY + ((Mathf.Cos(Mathf.Sin(theta) / theta) * -maxHeight * 2) + maxHeight * 2));

		if (targetPlayer != null) {
			targetPlayer.state = new FPObjectState (targetPlayer.State_Ball);
			targetPlayer.SetPlayerAnimation ("ClimbingIdle");

			targetPlayer.position = position;

			// Shake grows with the platform's vertical movement per frame beyond 4 units, at a
			// quarter strength, and never lowers a shake already set.
			targetPlayer.screenShake = Mathf.Max(targetPlayer.screenShake, Mathf.Max(0, Mathf.Abs (position.y - prevY) - 4) * 0.25f);

			if (targetPlayer.input.jumpPress || targetPlayer.input.guardPress) {
			

				// The rider can only leave when touching no ground, wall or roof collider.
				if (targetPlayer.colliderGround == null && targetPlayer.colliderWall == null && targetPlayer.colliderRoof == null) {
					if (targetPlayer.input.left) {
						targetPlayer.groundVel = -2;
					} else if (targetPlayer.input.right) {
						targetPlayer.groundVel = 2;
					} else {
						targetPlayer.groundVel = 0;
					}

						
					// Down or guard drops the rider into the air and a plain press jumps. Both add
					// half the platform's rise this frame plus 4 upward.
					if(targetPlayer.input.down || targetPlayer.input.guardPress)
					{
						targetPlayer.state = new FPObjectState (targetPlayer.State_InAir);
						targetPlayer.velocity.y += (position.y - prevY) * 0.5f ;
						targetPlayer.SetPlayerAnimation ("Jumping", 0.5f, 0.5f);
					} else {
						targetPlayer.Action_Jump ();
						targetPlayer.velocity.y += (position.y - prevY) * 0.5f;
					}
					targetPlayer.velocity.y += 4f;
					targetPlayer.barTimer = 10;

					targetPlayer = null;
				}
			}
		} else {
			// With no rider, the moving platform can still catch another falling player.
			FPBaseObject playerObj = null;
			
			while (FPStage.ForEach(FPPlayer.classID, ref playerObj))
			{
				FPPlayer playerObject = (FPPlayer)playerObj;
				
				if (FPCollision.CheckOOBB (this, hbTouch, playerObject, playerObject.hbTouch) && playerObject.velocity.y < 0) {
					targetPlayer = playerObject;
				}
			}
		}

		// Wrapping step restarts the curve, so the ride loops as long as someone stays on.
		if (step > 300) {
			step = -215;
			
			position = new Vector2(position.x, startY + ((Mathf.Cos(Mathf.Sin(theta) / theta) * -maxHeight * 2) + maxHeight * 2));
			if (targetPlayer == null) {
				state = new FPObjectState (State_Default);
			}
		}
	}
}
