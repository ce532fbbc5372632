using System;
using UnityEngine;

/// <summary>
/// Star card that ends the stage: freezes time, puts the player in victory and opens the results
/// menu.
/// </summary>
public class ItemStarCard : FPBaseObject
{
	/*Object Properties*/

	//Object ID
	public static int classID;

	//Object State Machine
	public FPObjectState state;		//Current state of object

	private float genericTimer;
	private float sparkleTimer;
	private float pulseTimer;
	private float spinSpeed = 1.0f;

	//Components
	private Animator animator;
	/// <summary>
	/// Follow target set on collection, not a transform parent.
	/// </summary>
	private FPBaseObject parentObject;
	private FPHitBox hbItem;						//Collision setting for player touching the card

	//End of stage
	[Header ("Stage Completion")]
	public FPHudMaster stageHud;
	public FPResultsMenu resultsMenu;
	[HideInInspector]
	public Vector2 targetPosition;

	//Sfx Settings
	[Header ("Sfx Settings")]
	public AudioClip sfxCardGet;

	// Start is called before the first frame update
	void Start ()
	{
		//Set State
		state = State_Idle;

		//Set Touch Collision Range
		hbItem.left = -16;
		hbItem.top = 24;
		hbItem.right = 16;
		hbItem.bottom = -24;
		hbItem.enabled = true;

		//Get required components
		animator = GetComponent<Animator>();

		//Execute inherited code for object startup
		base.Start();

		//Register object with stage
		classID = FPStage.RegisterObjectType (gameObject, GetType().Name, 4);
		objectID = classID;
	}

	//Object created
	public override void ObjectCreated ()
	{
		// Zero means no target; the idle state follows only while targetPosition.x is above zero.
		targetPosition = new Vector2(0, 0);

		//Set object activation mode
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	// Update is called once per frame
	void Update ()
	{
		//Update the state machine behavior for this object
		if (state != null)
			state();
		// Animator speed tracks spinSpeed, which collection raises to 3 and then lowers back to 1.
		animator.speed = spinSpeed;
	}

	//Idle state
	void State_Idle ()
	{
		//Cool sparkly effect...
		sparkleTimer += FPStage.deltaTime;
		if (sparkleTimer > 12)
		{
			sparkleTimer = 0;
			Sparkle sObject = (Sparkle)FPStage.CreateStageObject (Sparkle.classID, position.x + UnityEngine.Random.Range (-12.0f, 12.0f), position.y + UnityEngine.Random.Range (-16.0f, 16.0f));
			sObject.spriteRenderer.sprite = null;
			sObject.animator.Play ("SparkleSmall");
		}

		//There is a target position for the card to follow
		if (targetPosition.x > 0)
		{
			float xSmooth = 8.0f * FPStage.frameScale;
			float ySmooth = 8.0f * FPStage.frameScale;
			// Moves one eighth of the way toward the target each frame at frame scale 1.
			position.x = ((position.x * (xSmooth - 1.0f)) + targetPosition.x) / xSmooth;
			position.y = ((position.y * (ySmooth - 1.0f)) + targetPosition.y) / ySmooth;
		}

		//pulse effect
		pulseTimer += FPStage.deltaTime;
		if (pulseTimer > 60.0f)
		{
			// Reset to -60 so pulses come every 120 units, not every 60.
			pulseTimer = -60;
			LinePulse lp = (LinePulse)FPStage.CreateStageObject (LinePulse.classID, position.x, position.y);
			lp.spawnCrystals = false;
			lp.maxRadius = 200;
			lp.line.startWidth = 2;
			lp.line.endWidth = 2;
		}

		//Loop through each player object being managed by the Stage class
		FPBaseObject _tObject = null;
		while (FPStage.ForEach (FPPlayer.classID, ref _tObject))
		{
			//Get Player Class from current loop
			FPPlayer playerClassRef = (FPPlayer)_tObject;
			if (state == State_Idle && FPCollision.CheckOOBB (this, hbItem, _tObject, playerClassRef.hbTouch) && playerClassRef.state != playerClassRef.State_KO)
			{
				// Stops the stage timer so the final time is kept.
				FPStage.timeEnabled = false;

				//Update HUD UI Appearance
				stageHud.state = FPHudMaster.STATE_MOVE_OUT; // transition to this state

				//Create a new menu object to navigate to the Hub World
				resultsMenu = Instantiate (resultsMenu);
				resultsMenu.stageHud = stageHud;

				//Decelerate player (they see the star card as soon as it's behind them)
				playerClassRef.velocity.y = Mathf.Min (playerClassRef.velocity.y, 0.0f);

				//Tell player they have won the stage
				playerClassRef.state = playerClassRef.State_Victory;

				//Parent to player
				parentObject = playerClassRef;

				//Change to always active
				activationMode = FPActivationMode.ALWAYS_ACTIVE;

				//slowly spin the star card into view
				FPStage.CreateStageObject (Sparkle.classID, position.x, position.y);
				spinSpeed = 3.0f;

				FPAudio.PlaySfx (sfxCardGet); //play the cool sfx
				FPAudio.PlayMusic (playerClassRef.bgmResults); //play the *bgmResults bgm

				//Play the results jingle
				FPAudio.PlayJingle(FPAudio.JINGLE_STAGE_COMPLETE);
				// Recorded as the current jingle so other code can see the results jingle is
				// playing.
				FPAudio.currentJingle = 1;

				// Set inside the loop, so a second player can't collect it in the same pass.
				state = State_Collected;
			}
		}
	}

	// Release state
	public void State_Released ()
	{
		velocity.y -= 0.50f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		//Test for collision with any terrain, set to idle if touched ground
		if (FPCollision.CheckTerrainCircle (this, 12))
		{
			state = State_Idle;
		}
	}

	//Star card has been collected
	void State_Collected ()
	{
		//Spawn some stars or something
		sparkleTimer += FPStage.deltaTime;
		if (sparkleTimer > 12)
		{
			sparkleTimer = 0;
			Sparkle sObject = (Sparkle)FPStage.CreateStageObject (Sparkle.classID, position.x + UnityEngine.Random.Range (-12.0f, 12.0f), position.y + UnityEngine.Random.Range (-16.0f, 16.0f));
			sObject.spriteRenderer.sprite = null;
			sObject.animator.Play ("SparkleSmall");
		}

		//Slow down cool effect
		if (genericTimer < 50)
		{
			// Spin holds at 3 for 50 units, then drops 0.025 per frame to 1.
			genericTimer += FPStage.deltaTime;
		}
		else if (spinSpeed > 1.0f)
		{
			spinSpeed = Mathf.Max (spinSpeed - 0.025f, 1.0f);
		}

		//Follow player upwards while they happily bounce
		if (parentObject != null)
		{
			// Moves one tenth toward the player each frame, aiming 60 above them plus 0.5 per unit
			// of genericTimer, so it rises while the timer runs.
			position.x = ((position.x * 9.0f) + parentObject.position.x) * 0.1f;
			position.y = ((position.y * 9.0f) + parentObject.position.y + 60.0f + (genericTimer * 0.5f)) * 0.1f;
		}
	}
}
