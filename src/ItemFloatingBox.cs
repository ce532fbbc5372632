using System;
using UnityEngine;

/// <summary>
/// Breakable box placed in the stage; once hit by a player attack or an explosion it opens and
/// releases the contents chosen by itemType.
/// </summary>
public class ItemFloatingBox : FPBaseObject
{
	/*Object Properties*/

	//Object ID
	public static int classID;

	//Object Member Variables
	[Header ("Item Box Settings")]
	public FPItemFloatingBoxTypes itemType;

	//Object State Machine
	FPObjectState state;	//Current state of object

	//Object Components
	private FPPlayer playerClassRef;				//Reference to the FPPlayer script attached to the player object
	private Animator animator;						//Component (Inherited)

	//Collision
	private FPHitBox hbTouch;						//Collision setting for player touching the box

	//Script accessor variables
	private float timer;
	private float effectTimer;

	//Sfx
	[Header ("Sfx Settings")]
	public AudioClip sfxItemFloatingBoxGet;
	public AudioClip sfxGlass;

	//Sprites
	[Header ("Debris Sprites")]
	public Sprite debrisSprites;

	// Start is called before the first frame update
	void Start ()
	{
		//Set State
		state = State_Idle;

		//Set Touch Collision Range
		hbTouch.left = -20;
		// Box extends 16 above and 24 below its origin, 40 wide; the same box is used for attack
		// checks and for solid collision.
		hbTouch.top = 16;
		hbTouch.right = 20;
		hbTouch.bottom = -24;
		hbTouch.enabled = true;

		//Get required components
		animator = GetComponent<Animator>();

		//Execute inherited code for object startup
		base.Start();

		//Register object with stage
		classID = FPStage.RegisterObjectType (gameObject, GetType().Name);
		// classID is static, so every box shares the value written by the last one to start.
		objectID = classID;
	}

	// Update is called once per frame
	void Update ()
	{
		//Update the state machine behavior for this object
		if (state != null)
			state();
	}

	//Box was hit, do stuff
	void BoxHit ()
	{
		//Always active
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		//Change box animation based on box type
		switch (itemType)
		{
			case FPItemFloatingBoxTypes.BOX_PETALS:
				// Petal and crystal boxes play on layer -1 while the ring box uses layer 0.
				animator.Play ("BoxPetals_Open", -1, 0);
				FPAudio.PlaySfx (sfxItemFloatingBoxGet);
				break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALS:
				animator.Play ("BoxCrystals_Open", -1, 0);
				FPAudio.PlaySfx (sfxGlass);
				FPAudio.PlaySfx (sfxItemFloatingBoxGet);
				break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
				animator.Play ("BoxCrystalRing_Open", 0, 0);
				FPAudio.PlaySfx (sfxGlass);
				FPAudio.PlaySfx (sfxItemFloatingBoxGet);
				break;
		}

		//Timer
		timer = 0.0f;

		//Change state
		state = State_Open;
	}

	/*BEGIN STATE MACHINE===========================================================*/

	//State: Item Box is waiting for a hit
	void State_Idle ()
	{
		//Misc
		switch (itemType)
		{
			case FPItemFloatingBoxTypes.BOX_CRYSTALS:
				// Timer wraps every 8 units and sparkles spawn while it is below 1, so sparkles
				// come in short bursts, not every frame.
				effectTimer = (effectTimer + FPStage.deltaTime) % 8.0f;
				if (Mathf.Repeat (effectTimer, 8.0f) < 1.0f)
				{
					Sparkle sObject = (Sparkle)FPStage.CreateStageObject (Sparkle.classID, position.x + UnityEngine.Random.Range (-18.0f, 18.0f), position.y + UnityEngine.Random.Range (-18.0f, 18.0f));
					sObject.spriteRenderer.sprite = null;
					sObject.animator.Play ("SparkleSmall");
				}
				break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
				effectTimer = (effectTimer + FPStage.deltaTime) % 8.0f;
				if (Mathf.Repeat (effectTimer, 8.0f) < 1.0f)
				{
					Sparkle sObject = (Sparkle)FPStage.CreateStageObject (Sparkle.classID, position.x + UnityEngine.Random.Range (-18.0f, 18.0f), position.y + UnityEngine.Random.Range (-18.0f, 18.0f));
					sObject.spriteRenderer.sprite = null;
					sObject.animator.Play ("SparkleSmall");
				}
				break;
		}

		//Loop through each player object being managed by the Stage class
		FPBaseObject _tObject = null;
		while (FPStage.ForEach (FPPlayer.classID, ref _tObject))
		{
			//Get Player Class from current loop
			FPPlayer playerClassRef = (FPPlayer)_tObject;

			// BoxHit switches the state, so this check stops a second player in the same pass from
			// hitting the box again.
			if (state == State_Idle)
			{
				//Get Player Class from current loop
				playerClassRef = (FPPlayer)_tObject;

				//Attack Collision-----------------------------------------------------------------------
				if (FPCollision.CheckOOBB (this, hbTouch, _tObject, playerClassRef.hbAttack))
				{
					BoxHit();
				}
				else
				{
					//Detect if collided with player
					switch (FPCollision.SolidAABB (this, hbTouch, _tObject, playerClassRef.hbTouch))
					{
						// Landing on top: the player is grounded flat and vertical speed cleared,
						// so the box acts as a platform.
						case 1: //Top
							playerClassRef.onGround = true;
							playerClassRef.groundAngle = 0;
							playerClassRef.mustRotate = true;
							playerClassRef.velocity.y = 0;
							break;
						// Side contact stops both ground and air horizontal speed.
						case 2: //Left
						case 3: //Right
							playerClassRef.groundVel = 0;
							playerClassRef.velocity.x = 0;
							break;
						case 4: //Bottom
							// Hitting the underside only cancels upward motion, so a falling
							// player keeps falling.
							if (playerClassRef.velocity.y > 0)
								playerClassRef.velocity.y = 0;
							break;
					}
				}
			}
		}

		//Loop through any boost explosion objects being managed by the Stage class
		_tObject = null;
		// Explosions keep being checked after BoxHit in this frame; each hit replays the open
		// animation and sound and resets the timer.
		while (FPStage.ForEach (BoostExplosion.classID, ref _tObject))
		{
			//Get Boost Explosion class from current loop
			BoostExplosion bExplosion = (BoostExplosion)_tObject;

			//Attack Collision-----------------------------------------------------------------------
			if (FPCollision.CheckOOBB (this, hbTouch, _tObject, bExplosion.hbAttack))
			{
				// Boost explosions break the box through their attack hitbox.
				BoxHit();
			}
		}

		//Loop through any other explosive objects being managed by the Stage class
		_tObject = null;
		while (FPStage.ForEach (Explosion.classID, ref _tObject))
		{
			//Get Explosion class from current loop
			Explosion explosion = (Explosion)_tObject;

			//Attack Collision-----------------------------------------------------------------------
			if (FPCollision.CheckOOBB (this, hbTouch, _tObject, explosion.hbTouch))
			{
				// Plain explosions are tested with their touch hitbox, not an attack hitbox.
				BoxHit();
			}
		}
	}

	//State: Item Box has been hit, play animations
	void State_Open ()
	{
		// Crystal and ring boxes release on the first open frame; petal boxes wait out the timer
		// so the open animation plays first.
		switch (itemType)
		{
			//Special spawning behavior for each box type
			case FPItemFloatingBoxTypes.BOX_PETALS:
				//Timer
				timer += FPStage.deltaTime;
				// Waits until more than 4 units of stage time have passed since the hit.
				if (timer > 4.0f)
				{
					Action_ReleasePetals();
					state = State_Done;
				}
				break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALS:
				Action_ReleaseCrystals();
				state = State_Done;
				break;
			case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
				Action_CrystalRing();
				state = State_Done;
				break;
		}
	}

	//State: Do nothing, animator is disabled to reduce load
	void State_Done ()
	{
		// Stays always active until it leaves the active range, then drops to range activation
		// with the animator off so the spent box costs nothing.
		if (activationMode == FPActivationMode.ALWAYS_ACTIVE && !FPStage.IsStageObjectInRange (this))
		{
			animator.enabled = false;
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	/*END STATE MACHINE=============================================================*/

	//Action: Release Petal Items
	void Action_ReleasePetals()
	{
		// Seven spawns at 22.5, 45 ... 157.5 degrees, a fan across the upper half relative to the
		// box rotation.
		for (float i = 22.5f; i <= 22.5f * 7.0f; i += 22.5f)
		{
			//Spawn Item
			ItemPetal pObject = (ItemPetal)FPStage.CreateStageObject (ItemPetal.classID, position.x, position.y);
			pObject.state = pObject.State_Released;
			// Speed 4 along each angle; for example at 90 degrees with no rotation, velocity is
			// (0, 4).
			pObject.velocity.x = Mathf.Cos ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4.0f;
			pObject.velocity.y = Mathf.Sin ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4.0f;
		}
	}

	//Action: Release crystal items
	void Action_ReleaseCrystals()
	{
		// Same seven-angle fan as the petals, with each crystal starting 6 units out along its
		// direction.
		for (float i = 22.5f; i <= 22.5f * 7.0f; i += 22.5f)
		{
			//Spawn Crystal
			ItemCrystal cObject = (ItemCrystal)FPStage.CreateStageObject (ItemCrystal.classID, position.x + Mathf.Cos ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6.0f, position.y + Mathf.Sin ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6.0f);
			cObject.state = cObject.State_Released;
			cObject.velocity.x = Mathf.Cos ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6.0f;
			cObject.velocity.y = Mathf.Sin ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6.0f;

			//Spawn Glass Debris
			Glass gObject = (Glass)FPStage.CreateStageObject (Glass.classID, position.x, position.y);
			// Glass shards share the fan direction at speed 3 plus up to 3 random on each axis, so
			// the debris scatters.
			gObject.velocity.x = Mathf.Cos ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 3.0f + UnityEngine.Random.Range (-3.0f, 3.0f);
			gObject.velocity.y = Mathf.Sin ((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 3.0f + UnityEngine.Random.Range (-3.0f, 3.0f);
			gObject.gravityStrength = -0.7f;
			gObject.debrisSprite = debrisSprites;
		}
	}

	//Action: Release crystallizing ring
	void Action_CrystalRing()
	{
		//Spawn visual effect and set parameters to make it crystallize stuff
		LinePulse lpObject = (LinePulse)FPStage.CreateStageObject (LinePulse.classID, position.x, position.y);
		// Ring of radius up to 120 that turns what it touches into crystals.
		lpObject.spawnCrystals = true;
		lpObject.maxRadius = 120;
		lpObject.line.startWidth = 12;
		lpObject.line.endWidth = 12;
	}
}
