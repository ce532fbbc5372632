using System;
using UnityEngine;

/// <summary>
/// Gong that takes hits as an enemy; knocking it down and landing it scores for the arena round.
/// </summary>
public class ItemGong : FPBaseEnemy
{
	/*Object Properties*/

	//Object ID
	public static int classID;

	//Object Member Variables
	private float flashTime;		//Timer for flash shader when damaged
	private bool flashing;			//When the flash shader is active
	private Vector2 start;			//Spawning point of the object
	private Transform parentObject;	//Parent object this object belongs to

	//Public Member Variables
	[HideInInspector]
	public bool readyToReset;		//flag used to re-enable the gong upon stage transition
	/// <summary>
	/// Set from outside; the inactive state waits on this flag before returning the gong to its
	/// start.
	/// </summary>
	[HideInInspector]
	public Animator animator;

	//Object Homerun score reference
	public ArenaHomeRun homeRunParent;
	/// <summary>
	/// A tenth is given on defeat and the full amount again when it hits the ground.
	/// </summary>
	public int pointsToGive;

	//Sfx Settings
	[Header ("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	//Sprite Rendering
	private Renderer render;

	//HitBox Gizmos
	void OnDrawGizmosSelected ()
	{
		Vector3 hitBoxPositionStart = Vector3.zero;
		Vector3 hitBoxPositionEnd = Vector3.zero;
		hitBoxPositionStart.z = 0.0f;
		hitBoxPositionEnd.z = 0.0f;

		//weakpoint hitbox gets drawn in red
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
			hitBoxPositionStart.x = transform.position.x + hbWeakpoint.left;
			hitBoxPositionEnd.x = transform.position.x + hbWeakpoint.right;
			hitBoxPositionStart.y = transform.position.y + hbWeakpoint.top;
			hitBoxPositionEnd.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine (hitBoxPositionStart, hitBoxPositionEnd);

			hitBoxPositionStart.x = transform.position.x + hbWeakpoint.left;
			hitBoxPositionEnd.x = transform.position.x + hbWeakpoint.right;
			hitBoxPositionStart.y = transform.position.y + hbWeakpoint.bottom;
			hitBoxPositionEnd.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (hitBoxPositionStart, hitBoxPositionEnd);

			hitBoxPositionStart.x = transform.position.x + hbWeakpoint.left;
			hitBoxPositionEnd.x = transform.position.x + hbWeakpoint.left;
			hitBoxPositionStart.y = transform.position.y + hbWeakpoint.top;
			hitBoxPositionEnd.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (hitBoxPositionStart, hitBoxPositionEnd);

			hitBoxPositionStart.x = transform.position.x + hbWeakpoint.right;
			hitBoxPositionEnd.x = transform.position.x + hbWeakpoint.right;
			hitBoxPositionStart.y = transform.position.y + hbWeakpoint.top;
			hitBoxPositionEnd.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (hitBoxPositionStart, hitBoxPositionEnd);
		}
	}

	//Start is called before the first frame update
	void Start ()
	{
		//Set State
		state = State_Default;

		//Try getting reference to parent object
		parentObject = transform.parent;

		//Set start position
		if (parentObject != null)
		{
			// With a parent the start is kept in local space, so the reset returns it to the same
			// spot relative to the parent.
			start.x = transform.localPosition.x;
			start.y = transform.localPosition.y;
		}
		else
		{
			start.x = transform.position.x;
			start.y = transform.position.y;
		}

		//Get components
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();

		//Execute inherited code for object startup
		base.Start();

		//Register object with stage
		classID = FPStage.RegisterObjectType (gameObject, GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update ()
	{
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}
		if (state != null)
			state();

		//Flip Depending on direction
		if (direction == FPDirection.FACING_LEFT)
		{
			// Scale follows direction every frame, overriding any other scale.x set on it.
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
	}

	void InteractWithObjects()
	{
		switch (DamageCheck())
		{
			// DamageCheck result 1 is a hit that didn't defeat it; the flash runs for 2 units.
			case DAMAGED:
				//ITEM GONG hit
				flashTime = 2;
				break;

			case KILLED:
				//ITEM GONG defeated
				flashTime = 2;
				FPAudio.PlaySfx (sfxKO);
				state = State_Death;
				// Kept always active while falling so it still lands when off screen.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20;
				// Detached so it falls in world space instead of moving with its parent.
				transform.parent = null;
				allowFloatPositions = false;
				if (homeRunParent != null)
				{
					homeRunParent.victoryTimer = 0;
					// Integer division: 25 points gives 2 on defeat.
					homeRunParent.score[homeRunParent.currentRound] += pointsToGive / 10;
				}
				break;
		}
	}

	//Visual effect applied to the parent render object when this script hits it 
	void ShaderUpdate ()
	{
		if (this != null)
		{
			// Flash runs down flashTime and only swaps material on the edges, so the material
			// isn't reassigned each frame.
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				if (flashing == false)
				{
					//Change material
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing == true && GetComponentInParent<Renderer>() != null)
			{
				//Turn off flashing effect
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	//Idle State
	void State_Default ()
	{
		InteractWithObjects();
		ShaderUpdate();
	}

	//Death State
	void State_Death ()
	{
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		//Check for collision with any terrain, get out of death state if collided
		if (FPCollision.CheckTerrainCircle (this, 24))
		{
			// Landing gives the full points and resets the round's victory timer again.
			if (homeRunParent != null)
			{
				homeRunParent.victoryTimer = 0;
				homeRunParent.score[homeRunParent.currentRound] += pointsToGive;
			}
			FPStage.CreateStageObject (Explosion.classID, position.x, position.y);
			state = State_Inactive;
			FPAudio.PlaySfx (sfxExplode);
		}
		ShaderUpdate();
	}

	//Static state (deactivate until re-spawned)
	void State_Inactive ()
	{
		// Parked far off stage with no velocity until readyToReset is set.
		position.x = -999;
		velocity.x = 0;
		velocity.y = 0;

		//Ready to spawn again
		if (readyToReset)
		{
			if (parentObject != null)
			{
				//Re-parent
				allowFloatPositions = true;
				transform.parent = parentObject;
				transform.localPosition = new Vector3 (start.x, start.y, 0);
			}
			else
			{
				position = start;
			}
			state = State_Default;
			readyToReset = false;
			// Back to range activation now that it is home.
			activationMode = FPActivationMode.XY_RANGE;
		}
	}
}
