using System;
using UnityEngine;

/// <summary>
/// Fuel pickup; Carol gets another bike, other characters get 240 units of invincibility and
/// flashing.
/// </summary>
public class ItemFuel : FPBaseObject
{
	/*Object Properties*/

	//Object ID
	public static int classID;

	//Object State Machine
	public FPObjectState state;		//Current state of object

	//Object Destruction
	private Vector2 start;			//Spawning point of the object

	//Collision
	private FPHitBox hbItem;

	//Sfx
	[Header ("Sfx Settings")]
	public AudioClip sfxCollect;

	// Start is called before the first frame update
	void Start ()
	{
		//Set State
		state = State_Idle;

		//Set Collision Range
		hbItem.left = -16;
		hbItem.top = 16;
		hbItem.right = 16;
		hbItem.bottom = -16;
		hbItem.enabled = true;

		//Execute inherited code for object startup
		base.Start();

		//Register object with stage
		classID = FPStage.RegisterObjectType (gameObject, GetType().Name);
		// The template object hides itself after registering; copies come from CreateStageObject.
		objectID = classID;

		//Disable the item until it's called for
		gameObject.SetActive (false);
	}

	//Object created
	public override void ObjectCreated ()
	{
		//Set object activation mode
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	// Update is called once per frame
	void Update ()
	{
		//Update the state machine behavior for this object
		if (state != null)
			state();
	}

	//Idle state
	void State_Idle ()
	{
		CollisionCheck();
	}

	//Released state
	public void State_Released ()
	{
		// Falls with gravity 0.5 per unit of stage time until its 12-radius circle touches
		// terrain.
		velocity.y -= 0.5f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		//Test for collision with any terrain, set to idle if touched ground
		if (FPCollision.CheckTerrainCircle (this, 12))
		{
			state = State_Idle;
		}
	}

	//Fuel has been collected
	void State_Collected ()
	{
		//Spawn an effect
		FPStage.CreateStageObject (WhiteBurst.classID, position.x, position.y);

		//Delete self
		FPStage.DestroyStageObject (this);
	}

	//Collision checking in one place to minimize redundant code
	void CollisionCheck()
	{
		//Loop through each player object being managed by the Stage class
		FPBaseObject _tObject = null;
		while (FPStage.ForEach (FPPlayer.classID, ref _tObject))
		{
			//Get Player Class from current loop
			FPPlayer playerClassRef = (FPPlayer)_tObject;
			// Players in the KO state can't collect it.
			if ( (state == State_Idle)
			  && FPCollision.CheckOOBB (this, hbItem, _tObject, playerClassRef.hbTouch)
			  && playerClassRef.state != playerClassRef.State_KO)
			{
				if (playerClassRef.characterID == FPCharacterID.CAROL)
				{
					//Add another bike
					playerClassRef.Action_Carol_AddBike();
				}
				else
				{
					//I-frames
					playerClassRef.invincibilityTime = Mathf.Max (playerClassRef.invincibilityTime, 240);
					// Max keeps any longer invincibility or flash already running.
					playerClassRef.flashTime = Mathf.Max (playerClassRef.flashTime, 240);

					//Play rec power sfx
					FPAudio.PlaySfx (FPAudio.SFX_GUARDSUCCESS);
				}

				FPAudio.PlaySfx (sfxCollect);

				// Set inside the loop, so later players in the same pass fail the idle check and
				// the fuel is taken once.
				state = State_Collected;
			}
		}
	}
}
