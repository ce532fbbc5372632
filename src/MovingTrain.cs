using System;
using UnityEngine;

public class MovingTrain : FPBaseObject
{
	public static int classID;

	[Header("MovingTrain Settings")]
	public float moveSpeed=20.0f;  // At which speed the platforms move horizontally. Also direction travelled based on positive(+) or negative(-)
	public float distanceToTravel=4000.0f; // Total distance the train will horizontally travel until reaching end.

	// Trigger the train
	public float triggerStartX; // Player x-position to start the train
	public float triggerEndX; // Player x-position to deactivate trigger. Should be further away from train trigger to avoid weird glitches

	// Where the track is visually well placed for the camera, but if too far y will be off screen so the platforms wont appear
	public float triggerShowX; // Where to get rid of y offset (999 y)
	public float triggerHideX; // Where to send far away from y offset and lower respawn rate if ever needed again
	public float startingXOffset; // Adds this offset to x starting position if level needs it.

	public float respawnDelay;
	public bool playSounds=false;

	private Vector2 start;
	private bool active;
	private Collider2D colliderPlatform;
	private float genericTimer;

	private Vector2 playerVelocity;

	private bool xOffsetTriggered;

	void OnDrawGizmos() // Called to draw Gizmos in the Unity editor.
	{
		// Orange wire shows where the train ends its travel
		if (this.GetComponent<Collider2D>()!=null)
		{
			Gizmos.color = new Color(1.0f, 0.5f, 0.0f, 1.0f);

			Vector3 center;
			center.z = 0.0f;

			Vector3 size;
			size.z = 1.0f;

			Sprite s = GetComponent<SpriteRenderer>().sprite;
			size.x = s.bounds.size.x;
			size.y = s.bounds.size.y;

			center.y = this.transform.position.y;
			center.x = this.transform.position.x+distanceToTravel;
			
			Gizmos.DrawWireCube(center,size);
		}
	}
	
	// Object Methods
	// --------------
	void Start() // Called when the object is created.
	{
		start.x = transform.position.x;
		start.y = transform.position.y;

		// The train is parked off screen at (-999, 999) until a player enters the trigger range.
		transform.position = new Vector3(-999.0f, 999.0f, transform.position.z);

		colliderPlatform = GetComponent<Collider2D>();

		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject,GetType().Name);
		objectID = classID;
	}
	
	void Update() // Called once per frame.
	{
		// respawnDelay paces both trigger checks and movement, because Update does nothing else
		// until the timer reaches it; while active the timer stays at or above the delay, so
		// movement runs every frame.
		if (genericTimer < respawnDelay)
			genericTimer += FPStage.deltaTime;
		else
		{
			if (active == false) // If the platform hasn't activated yet...
			{
				genericTimer=0.0f;
				FPBaseObject o;
				o=null;
				while (FPStage.ForEach(FPPlayer.classID,ref o)) // For each player...
				{
					FPPlayer p;
					p=(FPPlayer)o;

					if (p.position.x > triggerStartX && p.position.x < triggerEndX)
					{
						active=true;

						if (xOffsetTriggered == false)
						{
							start.x+=startingXOffset;

							xOffsetTriggered=true; // Only offset start.x once, otherwise will just keep shifting right
						}

						// Position is taken from start.x once the offset is added, so every run
						// starts at the same place.
						position.x = start.x;
					}
				}
			}
			else
			{
				// Move the train forward.
				position.x+=moveSpeed*FPStage.deltaTime;

				// Respawn far offscreen
				if ((moveSpeed > 0 && (position.x > triggerShowX && position.x < triggerHideX)) || (moveSpeed < 0 && position.x < triggerShowX && position.x > triggerHideX))
					position.y = start.y;
				else if ((moveSpeed > 0 && (position.x > triggerHideX)) || (moveSpeed < 0 && position.x < triggerHideX))
                    position.y = 999;

				// Check movelists in order to propel gameobjects that are standing on train forward
				if(colliderPlatform!=null)
				{
					// Check objects moving on platform...
					FPBaseObject o;
					o=null;
					while (FPStage.ForEach(FPPlayer.classID,ref o)) // For each player...
					{
						FPPlayer p;
						p=(FPPlayer)o;

						// A player standing on this collider and not touching a wall is carried by
						// moveSpeed each frame and given it as platform velocity, which is cleared
						// after they step off only if it still equals this train's value.
						if(p.colliderWall==null && p.colliderGround==colliderPlatform) // If the physics collider is standing and not moving on the platform...
						{
							p.position.x+=moveSpeed*FPStage.deltaTime; // Move the player along with the platform...
							
							playerVelocity = new Vector2(moveSpeed, 0.0f);
						    p.currentPlatformVelocity =playerVelocity;
						}
						else if(p.currentPlatformVelocity==playerVelocity)
						{
							p.currentPlatformVelocity=new Vector2(0,0);
							playerVelocity=new Vector2(0,0);
						}
					}

					o = null;
					while (FPStage.ForEach(MeteorRoller.classID,ref o)) // For each meteor enemy...
					{
						MeteorRoller p;
						p=(MeteorRoller)o; // Move MV on platform edges forward with it too.

						// MeteorRoller enemies on the platform are carried by the same amount but
						// get no platform velocity.
						if(p.colliderWall==null && p.colliderGround==colliderPlatform) // If the enemy is standing and not moving on the platform...
						{
							p.position.x+=moveSpeed*FPStage.deltaTime; // Move the placform enemy along with the platform...
						}
					}
				}

				// Despawn train
				if(moveSpeed>0.0f && position.x>start.x+distanceToTravel || moveSpeed<0.0f && position.x<start.x+distanceToTravel)
				{
					position.x = -999.0f;
					position.y = 999.0f;
					active=false;
				}
			}
		}
	}
}
