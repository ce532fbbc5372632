using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Petal pickup that heals, or gives a crystal when health is full or one-hit KO is on; it can home
/// in on a nearby player.
/// </summary>
public class ItemPetal : FPBaseObject
{
	/*Object Properties*/

	//Object ID
	public static int classID;

	//Object Member Variables
	[Header ("Frame Settings")]
	public Sprite [] petalFrames;

	//Object State Machine
	[HideInInspector]
	public FPObjectState state;		//Current state of object

	//Object Components
	private SpriteRenderer petalRenderer;			//Component
	private FPPlayer playerClassRef;				//Reference to the FPPlayer script attached to the player object

	//Sprites
	[Header ("Petal Conversion")]
	public ItemCrystal pfCrystal;

	//Sfx Settings
	[Header ("Sfx Settings")]
	public AudioClip sfxPetalGet1;
	public AudioClip sfxPetalGet2;

	//Secret Petal Magnet
	private bool isMagnetic;						//Magnetic petal!
	public Vector2 magnetRange;						//Range within which the petal is attracted to the player

	//Magnet Stack
	private Vector2 start;							//Blank slate
	private float magnetPos;						//Set to 0...
	private float magnetAccel;						//... with no acceleration...
	private FPPlayer targetPlayer;

	// Start is called before the first frame update
	void Start ()
	{
		//Set State
		state = State_Idle;

		//Get required components
		petalRenderer = GetComponent<SpriteRenderer>();

		//Execute inherited code for object startup
		base.Start();

		//Register object with stage
		classID = FPStage.RegisterObjectType (gameObject, GetType().Name, 32);
		objectID = classID;
	}

	// Update is called once per frame
	void Update ()
	{
		//Daisy Mechanic
		if (petalRenderer != null)
		{
			// Every petal shows the stage-wide frame, so all petals animate in step.
			petalRenderer.sprite = petalFrames[FPStage.petalFrame];
		}

		//Update the state machine behavior for this object
		if (state != null)
			state();
	}

	//Object created
	public override void ObjectCreated ()
	{
		//Set object activation mode
		activationMode = FPActivationMode.XY_RANGE;

		//Set state
		state = State_Idle;
	}

	//Idle state
	public void State_Idle ()
	{
		CollisionCheck();
	}

	//Released state (From inside a box)
	public void State_Released ()
	{
		velocity.y -= 0.25f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		//Test for collision with any terrain, set to idle if touched ground
		if (FPCollision.CheckTerrainCircle (this, 12))
		{
			state = State_Idle;
		}
	}

	//Collected state
	public void State_Collected ()
	{
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		// Collection moves in camera space and pays out once the petal climbs past y = -32.
		if (position.y > -32)
		{
			//If health is full or one-hit KO is active, give a crystal instead
			if (playerClassRef.health >= playerClassRef.healthMax || playerClassRef.IsPowerupActive (FPPowerup.ONE_HIT_KO))
			{
				//Daisy Mechanic
				FPSaveManager.AddCrystal (playerClassRef);

				//Crystal bonus display
				playerClassRef.crystalBonusTimer = 40;
				CrystalBonus cBonus = (CrystalBonus)FPStage.CreateStageObject (CrystalBonus.classID, 32, -64 - (playerClassRef.crystalBonus * 16));
				cBonus.duration = 20;
				// Each bonus label stacks 16 lower; the counter wraps after 14.
				playerClassRef.crystalBonus = (playerClassRef.crystalBonus + 1) % 14;
			}
			else if (playerClassRef.health < playerClassRef.healthMax && playerClassRef.state != playerClassRef.State_KO)
			{
				//Increase Health (yay!)
				playerClassRef.health += 0.5f;
			}
			else
			{
				//Convert Health to Energy
				playerClassRef.energy += playerClassRef.energyRecoverRate * 10;
			}

			//Play collect sfx
			FPAudio.PlaySfx (sfxPetalGet2);

			//Delete self
			FPStage.DestroyStageObject (this);

			//Spawn hearts
			FPStage.CreateStageObject (Heart.classID, position.x + UnityEngine.Random.Range (-24f, 24f), position.y + UnityEngine.Random.Range (-24f, 24f));
			FPStage.CreateStageObject (Heart.classID, position.x + UnityEngine.Random.Range (-24f, 24f), position.y + UnityEngine.Random.Range (-24f, 24f));
		}
	}

	//Magnet state, hunt down dem players
	void State_Magnet ()
	{
		//Move towards player
		velocity.x = 0;
		velocity.y = 0;
		// Linear blend from the capture point to the player's current position; magnetPos 0 is
		// start, 1 is on the player.
		position.x = (start.x * (1.0f - magnetPos)) + (targetPlayer.position.x * magnetPos);
		position.y = (start.y * (1.0f - magnetPos)) + (targetPlayer.position.y * magnetPos);

		//Magnet calculation
		float distance = Vector2.Distance (position, targetPlayer.position);
		// Acceleration rises 0.005 per frame up to 0.1.
		magnetAccel = Mathf.Min (magnetAccel + 0.005f, 0.1f);
		// Step grows as the petal nears; at distance 50 with accel 0.1 it advances 0.2 of the
		// path.
		magnetPos += magnetAccel / (distance * 0.01f);

		CollisionCheck();
	}

	//Collision checking in one place to minimize redundant code
	void CollisionCheck()
	{
		//Loop through each player object being managed by the Stage class
		FPBaseObject _tObject = null;
		while (FPStage.ForEach (FPPlayer.classID, ref _tObject))
		{
			//Get Player Class from current loop
			playerClassRef = (FPPlayer) _tObject;

			if (state == State_Idle)
			{
				//If you're magnetic, you follow the player!
				if (isMagnetic || (playerClassRef.shieldID == FPPlayer.SHIELD_EARTH && playerClassRef.shieldHealth > 0))
				{
					if (playerClassRef.position.x > position.x - magnetRange.x
					 && playerClassRef.position.x < position.x + magnetRange.x
					 && playerClassRef.position.y > position.y - magnetRange.y
					 && playerClassRef.position.y < position.y + magnetRange.y )
					{
						targetPlayer = playerClassRef;
						start = position;
						state = State_Magnet;
					}
				}
			}

			// Pickup box is a fixed 40 by 40 square around the petal.
			if (state == State_Idle || state == State_Magnet)
			{
				//Test Collision
				if (FPCollision.CheckAABB (
					this,
					-20,
					+20,
					+20,
					-20,
					_tObject,
					playerClassRef.hbTouch)
				 && playerClassRef.state != playerClassRef.State_KO)
				{
					//Set up speed and direction
					velocity.x = (position.x - FPCamera.stageCamera.left - 108) * -0.046875f / FPCamera.stageCamera.zoom;
					if (velocity.x > -1.5f)
					{
						velocity.x = -1.5f;
					}
					// Upward speed is at least 1.5, so it always rises toward the HUD.
					velocity.y = (position.y - FPCamera.stageCamera.top + 32) * -0.046875f / FPCamera.stageCamera.zoom;
					if (velocity.y < 1.5f)
					{
						velocity.y = 1.5f;
					}

					//Put in bonus stage interface layer
					gameObject.layer = 5;

					//Subtract camera's position from coordinates, then divide by zoom
					position.x -= FPCamera.stageCamera.left;
					position.x /= FPCamera.stageCamera.zoom;
					position.y -= FPCamera.stageCamera.top;
					position.y /= FPCamera.stageCamera.zoom;

					//Change to always active
					activationMode = FPActivationMode.ALWAYS_ACTIVE;

					//Play collect sfx
					FPAudio.PlaySfx (sfxPetalGet1);

					//Collected
					state = State_Collected;
				}
			}

			//Test if Player has no-petal debuff active
			if (playerClassRef.IsPowerupActive (FPPowerup.NO_PETALS))
			{
				//Turn player's petals into a crystal
				ItemCrystal crystal = Instantiate (pfCrystal);
				crystal.transform.position = transform.position;
				FPStage.DestroyStageObject (this);
			}
		}

	}
}
