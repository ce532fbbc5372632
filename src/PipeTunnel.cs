/*
 * Carries a player through a pipe made of two straight legs joined by a circular arc around the
 * object's position. State_Default waits for a player to touch either end hitbox.
 * State_TravelStraight rolls the player toward the centre, and State_TravelCurve moves them round
 * the circle for curveLength degrees. State_ExitStraight then pushes them out through the opposite
 * hitbox and launches them. targetPlayer, reverseTravel and currentMovementAngle carry the trip
 * across these states. After the exit, State_Default leaves a trail of smoke along the launch
 * path.
 */
using UnityEngine;

public class PipeTunnel : FPBaseObject
{
	//Class Meta
	public static int classID;
	public FPObjectState state;

	//Pipe Start Point
	[Header("PipeTunnel Settings")]
	public FPHitBox hbPipeEntry;
	public FPHitBox hbPipeExit;
	/// <summary>
	/// Only exactly 0, 90, 180 or 270 are handled. Each value is the direction of travel going into
	/// the pipe at that hitbox, and leaving through that hitbox moves the opposite way. Any other
	/// value never captures a player and never launches one.
	/// </summary>
	public float entryAngle;
	public float exitAngle;
	/// <summary>
	/// curveLength is measured in degrees of arc. curveRadius sets both the circle size and the
	/// angular speed, and must be non-zero.
	/// </summary>
	public float curveLength;
	public float curveRadius;

	//Sounds
	[Header("Sfx Settings")]
	public AudioClip sfxEntry;
	public AudioClip sfxExit;

	private FPPlayer targetPlayer;
	/// <summary>
	/// False means the player entered at hbPipeEntry and leaves at hbPipeExit; true means the
	/// reverse.
	/// </summary>
	private bool reverseTravel;
	public float currentMovementAngle;
	private float movementVelocity;
	private float curveDistanceTravelled;
	private Vector2 particleSpawn;
	private Vector2 particleVelocity;
	/// <summary>
	/// Starts at 99, which is above the 10-unit smoke window, so no smoke appears before the first
	/// exit.
	/// </summary>
	private float particleTimer = 99.0F;

	//Initialization
	void Start ()
	{
		state = new FPObjectState(State_Default);
		base.Start ();
		PipeTunnel.classID = FPStage.RegisterObjectType (this.gameObject, this.GetType().Name);
		objectID = PipeTunnel.classID;
	}

	/// <summary>
	/// Draws a 48x48 square marking the centre and a 16-segment circle of curveRadius, starting
	/// from 180 degrees.
	/// </summary>
	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0F, 0F, 0F);
		Gizmos.DrawCube (transform.position, new Vector3 (48F, 48F, 1F));
		Gizmos.color = new Color (1F, 1F, 1F, 0.75F);

		Vector3 pos1;
		Vector3 pos2;
		float angle = 180F;

		pos1.z = 0F;
		pos2.x = 0F;
		pos2.y = 0F;
		pos2.z = 0F;

		pos1.x = transform.position.x;
		pos1.y = transform.position.y;

		for(int i = 0; i < 16; i++)
		{
			pos1.x = Mathf.Cos(angle * 0.01745329251F) * curveRadius + transform.position.x;
			pos1.y = Mathf.Sin(angle * 0.01745329251F) * curveRadius + transform.position.y;
			angle += 360F / 16F;
			pos2.x = Mathf.Cos(angle * 0.01745329251F) * curveRadius + transform.position.x;
			pos2.y = Mathf.Sin(angle * 0.01745329251F) * curveRadius + transform.position.y;
			Gizmos.DrawLine (pos1, pos2);
		}
	}

	/// <summary>
	/// Outlines each hitbox in green when its visible flag is set.
	/// </summary>
	void OnDrawGizmosSelected ()
	{
		Vector3 pos1;
		Vector3 pos2;
		pos1.z = 0F;
		pos2.z = 0F;

		if(hbPipeEntry.visible == true)
		{
			Gizmos.color = new Color(0F, 0.75F, 0F, 1F);
			pos1.x = transform.position.x + hbPipeEntry.left;
			pos2.x = transform.position.x + hbPipeEntry.right;
			pos1.y = transform.position.y + hbPipeEntry.top;
			pos2.y = transform.position.y + hbPipeEntry.top;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbPipeEntry.left;
			pos2.x = transform.position.x + hbPipeEntry.right;
			pos1.y = transform.position.y + hbPipeEntry.bottom;
			pos2.y = transform.position.y + hbPipeEntry.bottom;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbPipeEntry.left;
			pos2.x = transform.position.x + hbPipeEntry.left;
			pos1.y = transform.position.y + hbPipeEntry.top;
			pos2.y = transform.position.y + hbPipeEntry.bottom;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbPipeEntry.right;
			pos2.x = transform.position.x + hbPipeEntry.right;
			pos1.y = transform.position.y + hbPipeEntry.top;
			pos2.y = transform.position.y + hbPipeEntry.bottom;
			Gizmos.DrawLine (pos1, pos2);
		}

		if(hbPipeExit.visible == true)
		{
			Gizmos.color = new Color(0F, 0.75F, 0F, 1F);
			pos1.x = transform.position.x + hbPipeExit.left;
			pos2.x = transform.position.x + hbPipeExit.right;
			pos1.y = transform.position.y + hbPipeExit.top;
			pos2.y = transform.position.y + hbPipeExit.top;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbPipeExit.left;
			pos2.x = transform.position.x + hbPipeExit.right;
			pos1.y = transform.position.y + hbPipeExit.bottom;
			pos2.y = transform.position.y + hbPipeExit.bottom;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbPipeExit.left;
			pos2.x = transform.position.x + hbPipeExit.left;
			pos1.y = transform.position.y + hbPipeExit.top;
			pos2.y = transform.position.y + hbPipeExit.bottom;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbPipeExit.right;
			pos2.x = transform.position.x + hbPipeExit.right;
			pos1.y = transform.position.y + hbPipeExit.top;
			pos2.y = transform.position.y + hbPipeExit.bottom;
			Gizmos.DrawLine (pos1, pos2);
		}
	}

	void Update()
	{
		// State logic waits until the stage has finished registering object types.
		if(FPStage.objectsRegistered == true && state != null)
		{
			state ();
		}
	}

	//Default State
	void State_Default ()
	{
		if(particleTimer < 10.0F)
		{
			// During the 10 units after an exit, smoke spawns every frame in the first third of
			// each 3-unit cycle. It is placed where the launch velocity would have carried the
			// player by that time.
			if(Mathf.Repeat(particleTimer, 3.0F) < 1.0F)
			{
				FPStage.CreateStageObject (SmokeBlast.classID, particleSpawn.x + (particleVelocity.x * particleTimer * 1.0F), particleSpawn.y + (particleVelocity.y * particleTimer * 1.0F));
			}

			particleTimer += FPStage.deltaTime;
		}

		else if (activationMode != FPActivationMode.XY_RANGE)
		{
			// Once the smoke trail is over, the object returns to range-based activation; it stays
			// ALWAYS_ACTIVE until then.
			activationMode = FPActivationMode.XY_RANGE;
		}

		FPBaseObject targetObject = null;

		// Every player is tested each frame. If several match, the last one checked becomes
		// targetPlayer.
		while(FPStage.ForEach(FPPlayer.classID, ref targetObject) == true)
		{
			FPPlayer player = (FPPlayer)targetObject;

			//Check if the player is at the pipe start point
			if(FPCollision.CheckOOBB(this, hbPipeEntry, targetObject, player.hbTouch) == true)
			{
				reverseTravel = false;
				
				// Horizontal openings accept a player at any velocity and centre them on the
				// hitbox's middle height plus 4.
				if((entryAngle == 0.0F) || (entryAngle == 180.0F))
				{
					player.onGround = false;
					player.position.y = position.y + ((hbPipeEntry.top + hbPipeEntry.bottom) * 0.5F) + 4.0F;
					player.Action_StopSound();
					targetPlayer = player;
					currentMovementAngle = entryAngle;
					curveDistanceTravelled = 0.0F;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					state = new FPObjectState(State_TravelStraight);
					FPAudio.PlaySfx (sfxEntry);
				}

				else if((entryAngle == 90.0F && player.velocity.y >= 0.0F) || (entryAngle == 270.0F && player.velocity.y <= 0.0F))
				{
					player.onGround = false;
					player.position.x = position.x + ((hbPipeEntry.left + hbPipeEntry.right) * 0.5F);
					player.Action_StopSound();
					targetPlayer = player;
					currentMovementAngle = entryAngle;
					curveDistanceTravelled = 0.0F;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					state = new FPObjectState(State_TravelStraight);
					FPAudio.PlaySfx (sfxEntry);
				}
			}

			if(FPCollision.CheckOOBB(this, hbPipeExit, targetObject, player.hbTouch) == true)
			{
				reverseTravel = true;

				if((exitAngle == 0.0F) || (exitAngle == 180.0F))
				{
					player.onGround = false;
					player.position.y = position.y + ((hbPipeExit.top + hbPipeExit.bottom) * 0.5F) + 4.0F;
					player.Action_StopSound();
					targetPlayer = player;
					currentMovementAngle = exitAngle;
					curveDistanceTravelled = 0.0F;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					state = new FPObjectState(State_TravelStraight);
					// The same entry sound is used whichever end the player enters by.
					FPAudio.PlaySfx (sfxEntry);
				}

				else if((exitAngle == 90.0F && player.velocity.y >= 0.0F) || (exitAngle == 270.0F && player.velocity.y <= 0.0F))
				{
					player.onGround = false;
					player.position.x = position.x + ((hbPipeExit.left + hbPipeExit.right) * 0.5F);
					player.Action_StopSound();
					targetPlayer = player;
					currentMovementAngle = exitAngle;
					curveDistanceTravelled = 0.0F;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					state = new FPObjectState(State_TravelStraight);
					FPAudio.PlaySfx (sfxEntry);
				}
			}
		}
	}

	void State_TravelStraight ()
	{
		if(targetPlayer != null)
		{
			//Player Movement
			targetPlayer.state = new FPObjectState(targetPlayer.State_Ball);
			targetPlayer.SetPlayerAnimation("Rolling");
			targetPlayer.jumpReleaseFlag = false;
			targetPlayer.jumpAbilityFlag = false;
			targetPlayer.position.x += Mathf.Cos(0.01745329251F * currentMovementAngle) * 18.0F * FPStage.deltaTime;
			targetPlayer.position.y += Mathf.Sin(0.01745329251F * currentMovementAngle) * 18.0F * FPStage.deltaTime;

			// A horizontal leg ends when the player passes the centre's x. The arc then starts at
			// the bottom (270) or top (90) of the circle, and the sign of movementVelocity keeps
			// the same sense of travel. For example, moving at 0 below the centre gives +15 from
			// 270, which turns toward the right side.
			if((currentMovementAngle == 0.0F && targetPlayer.position.x > position.x) || (currentMovementAngle == 180.0F && targetPlayer.position.x < position.x))
			{
				if(targetPlayer.position.y < position.y)
				{
					movementVelocity = 15.0F * Mathf.Cos(0.01745329251F * currentMovementAngle);
					currentMovementAngle = 270.0F;
				}

				else
				{
					movementVelocity = -15.0F * Mathf.Cos(0.01745329251F * currentMovementAngle);
					currentMovementAngle = 90.0F;
				}

				state = new FPObjectState(State_TravelCurve);
			}

			else if((currentMovementAngle == 90.0F && targetPlayer.position.y > position.y) || (currentMovementAngle == 270.0F && targetPlayer.position.y < position.y))
			{
				if(targetPlayer.position.x < position.x)
				{
					movementVelocity = -15.0F * Mathf.Sin(0.01745329251F * currentMovementAngle);
					currentMovementAngle = 180.0F;
				}

				else
				{
					movementVelocity = 15.0F * Mathf.Sin(0.01745329251F * currentMovementAngle);
					currentMovementAngle = 0.0F;
				}

				state = new FPObjectState(State_TravelCurve);
			}
		}

		else
		{
			state = new FPObjectState(State_Default);
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	void State_TravelCurve ()
	{
		if(targetPlayer != null)
		{
			// The player is placed exactly on the circle each frame, so any gap between the
			// straight leg and the circle shows as a jump on the first curve frame.
			targetPlayer.position.x = position.x + (Mathf.Cos(0.01745329251F * currentMovementAngle) * curveRadius);
			targetPlayer.position.y = position.y + (Mathf.Sin(0.01745329251F * currentMovementAngle) * curveRadius) + 4.0F;
			// Angular speed is 15/(radius*0.01) degrees per unit of deltaTime. With radius 100
			// that is 15, so a curveLength of 180 takes 12 units. Distance adds the unsigned rate,
			// which lets it count up whichever way the arc turns.
			currentMovementAngle += (movementVelocity / (curveRadius * 0.01F)) * FPStage.deltaTime;
			curveDistanceTravelled += (15.0F / (curveRadius * 0.01F)) * FPStage.deltaTime;

			if(curveDistanceTravelled >= curveLength)
			{
				float exitHeight;
				FPHitBox exitHitbox;

				if(reverseTravel == false)
				{
					exitHitbox = hbPipeExit;
					exitHeight = exitAngle;
				}

				else
				{
					exitHitbox = hbPipeEntry;
					exitHeight = entryAngle;
				}

				// The player leaves opposite to the far opening's inward direction and is centred
				// on its hitbox across that line of travel.
				currentMovementAngle = exitHeight + 180.0F;

				if((exitHeight == 0.0F) || (exitHeight == 180.0F))
				{
					targetPlayer.position.y = position.y + ((exitHitbox.top + exitHitbox.bottom) * 0.5F) + 4.0F;
				}

				else
				{
					targetPlayer.position.x = position.x + ((exitHitbox.left + exitHitbox.right) * 0.5F);
				}
				
				state = new FPObjectState(State_ExitStraight);
			}
		}

		else
		{
			state = new FPObjectState(State_Default);
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	void State_ExitStraight ()
	{
		if(targetPlayer != null)
		{
			float exitHeight;
			FPHitBox exitHitbox;

			if(reverseTravel == false)
			{
				exitHitbox = hbPipeExit;
				exitHeight = exitAngle;
			}

			else
			{
				exitHitbox = hbPipeEntry;
				exitHeight = entryAngle;
			}

			targetPlayer.position.x += Mathf.Cos(0.01745329251F * currentMovementAngle) * 20.0F * FPStage.deltaTime;
			targetPlayer.position.y += Mathf.Sin(0.01745329251F * currentMovementAngle) * 20.0F * FPStage.deltaTime;

			// The launch happens once the player passes the far edge of the exit hitbox.
			// Horizontal exits set ground speed or air speed to 18 and face the player along it;
			// vertical exits fire straight down or up.
			switch((int)exitHeight)
			{
				case 0:
				{
					if (targetPlayer.position.x < position.x + exitHitbox.left)
					{
						targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);

						if(targetPlayer.onGround == true)
						{
							targetPlayer.groundVel = -18.0F;
						}

						else
						{
							targetPlayer.velocity.x = -18.0F;
						}

						targetPlayer.velocity.y = 0.0F;
						targetPlayer.direction = FPDirection.FACING_LEFT;
						particleSpawn = new Vector2 (targetPlayer.position.x, targetPlayer.position.y);
						particleVelocity = targetPlayer.velocity;
						// Recording the launch point and velocity feeds the smoke trail. Clearing
						// targetPlayer makes the next frame take the else branch below.
						targetPlayer = null;
					}
				}
				break;

				case 90:
				{
					if (targetPlayer.position.y < position.y + exitHitbox.bottom)
					{
						targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
						targetPlayer.velocity.x = 0.0F;
						targetPlayer.velocity.y = -18.0F;
						targetPlayer.SetPlayerAnimation("Rolling");
						particleSpawn = new Vector2 (targetPlayer.position.x, targetPlayer.position.y);
						particleVelocity = targetPlayer.velocity;
						targetPlayer = null;
					}
				}
				break;

				case 180:
				{
					if (targetPlayer.position.x > position.x + exitHitbox.right)
					{
						targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);

						if(targetPlayer.onGround == true)
						{
							targetPlayer.groundVel = 18.0F;
						}
						
						else
						{
							targetPlayer.velocity.x = 18.0F;
						}

						targetPlayer.velocity.y = 0.0F;
						targetPlayer.direction = FPDirection.FACING_RIGHT;
						particleSpawn = new Vector2 (targetPlayer.position.x, targetPlayer.position.y);
						particleVelocity = targetPlayer.velocity;
						targetPlayer = null;
					}
				}
				break;

				case 270:
				{
					if (targetPlayer.position.y > position.y + exitHitbox.top)
					{
						targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
						targetPlayer.velocity.x = 0.0F;
						targetPlayer.velocity.y = 18.0F;
						targetPlayer.SetPlayerAnimation("Spring");
						particleSpawn = new Vector2 (targetPlayer.position.x, targetPlayer.position.y);
						particleVelocity = targetPlayer.velocity;
						targetPlayer = null;
					}
				}
				break;
			}
		}

		else
		{
			// Resetting particleTimer to 0 starts the 10-unit smoke window in State_Default.
			state = new FPObjectState(State_Default);
			particleTimer = 0.0F;
			FPAudio.PlaySfx (sfxExit);
		}
	}
}
