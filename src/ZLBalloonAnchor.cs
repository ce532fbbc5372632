/*
 * A balloon enemy that either bobs in place or hangs from a parent object by a drawn string. It
 * pops when damaged or bounced on, and it can respawn. Once stage objects are registered, Update
 * runs the current state delegate each frame. State_Default hovers, redraws the string and applies
 * damage and player bounces, then hands over to State_Death, which spawns the pop effect and
 * notifies a parent ZLBalloonBlock before moving to State_Inactive. Start must create the string
 * child before any state runs, because State_Default rescales and rotates it every frame.
 */
using UnityEngine;

public class ZLBalloonAnchor : FPBaseEnemy
{
	// STATIC METHODS AND MEMBERS ==================================

	public static int classID;

	// EDITOR VARIABLES ============================================

	[Header("Balloon Settings")]
	public bool respawnEnabled;

	/// <summary>
	/// Upward y velocity given to a player who lands on the weakpoint; zero or less turns off both
	/// player bounce checks in State_Default.
	/// </summary>
	public float bounceStrength;

	/// <summary>
	/// When set, the balloon stops hovering and its string is drawn toward this object's position
	/// plus offset. On popping, it reports to a ZLBalloonBlock on this object if there is one.
	/// </summary>
	public GameObject parentObject;

	public Vector3 offset;

	public Sprite balloonStringSprite;

	// PRIVATE VARIABLES ===========================================

	private float hoverTimer;		// The current state used to calculate hovering movement.
	private bool readyToReset;	// If true, the object is ready to reset.
	private float startY;			// The initial y position of this object.

	private GameObject balloonString;
	private SpriteRenderer balloonStringRenderer;

	// PUBLIC VARIABLES ============================================

	[Header("Sfx Settings")]
	public AudioClip sfxHit;

	// EDITOR ONLY METHODS =========================================

	private void OnDrawGizmosSelected()
	{
		// Traces the four edges of the weakpoint box around the current position, in the order
		// top, bottom, left, right, and only while the box is visible.
		Vector3 aOffset = Vector3.zero;
		Vector3 bOffset = Vector3.zero;

		if (hbWeakpoint.visible)
		{
			// Draw collider
			Gizmos.color = new Color(0.75f, 0.0f, 0.00f, 1.0f);
			aOffset.x = transform.position.x + hbWeakpoint.left;
			bOffset.x = transform.position.x + hbWeakpoint.right;
			aOffset.y = transform.position.y + hbWeakpoint.top;
			bOffset.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(aOffset, bOffset);
			aOffset.x = transform.position.x + hbWeakpoint.left;
			bOffset.x = transform.position.x + hbWeakpoint.right;
			aOffset.y = transform.position.y + hbWeakpoint.bottom;
			bOffset.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(aOffset, bOffset);
			aOffset.x = transform.position.x + hbWeakpoint.left;
			bOffset.x = transform.position.x + hbWeakpoint.left;
			aOffset.y = transform.position.y + hbWeakpoint.top;
			bOffset.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(aOffset, bOffset);
			aOffset.x = transform.position.x + hbWeakpoint.right;
			bOffset.x = transform.position.x + hbWeakpoint.right;
			aOffset.y = transform.position.y + hbWeakpoint.top;
			bOffset.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(aOffset, bOffset);
		}
	}

	// MONOBEHAVIOUR METHODS =======================================

	private void Start()
	{
		// Baseline for the hover sine in State_Default, which sets world y to this value plus or
		// minus up to 8.
		startY = transform.position.y;

		// Initialize State
		state = State_Default;

		// Create the balloon string
		balloonString = new GameObject("BalloonString");
		balloonString.transform.parent = gameObject.transform;
		// The string child hangs 24 units below the balloon's centre, and State_Default uses the
		// same (0, -24) as the string's start point, so the two values must match.
		balloonString.transform.localPosition = new Vector3(0, -24, 0);
		balloonString.layer = gameObject.layer;
		balloonStringRenderer = balloonString.AddComponent<SpriteRenderer>();
		balloonStringRenderer.sprite = balloonStringSprite;

		// Initialize Variables
		hoverTimer = (position.x * 2f) % 360f;

		// Do initial set up
		base.Start();

		// Set object ID
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		// Decrement invincibility frames
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}

		// Execute Main State
		if (FPStage.objectsRegistered && state != null) state.Invoke();

		// Update Sprite Direction
		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
	}

	// CUSTOM METHODS ==============================================

	private void InteractWithObjects()
	{
		// Only a KILLED result pops the balloon here; a DAMAGED result falls through with no
		// effect.
		int damageValue = DamageCheck();
		switch (damageValue)
		{
			case DAMAGED: // Damage
				break;
			case KILLED: // Destroy
				FPAudio.PlayStaticSfx(sfxHit);
				state = State_Death;
				break;
		}
	}

	private void State_Default()
	{
		// Process hovering
		if (parentObject == null)
		{
			float moveX = transform.localPosition.x;
			// The timer is converted from degrees to radians, so the balloon completes one bob
			// every 360 / 1.5 = 240 frame units with an amplitude of 8.
			float moveY = startY + (Mathf.Sin(0.017453292f * hoverTimer) * 8f);
			float moveZ = transform.localPosition.z;

			transform.position = new Vector3(moveX, moveY, moveZ);

			hoverTimer += 1.5f * FPStage.deltaTime;
			if (hoverTimer > 360)
			{
				hoverTimer -= 360;
			}
		}

		// Test for player collision
		InteractWithObjects();

		// The string runs from A, its attachment point under the balloon, to B. B is 96 units
		// straight down by default, or the parent object's position plus offset, expressed
		// relative to this balloon.
		Vector3 pointA = new Vector3(0, -24, 0);
		Vector3 pointB = new Vector3(0, -120, 0);

		if (parentObject != null)
		{
			pointB = parentObject.transform.position - transform.position + offset;
		}

		// The sprite's y scale is half the A-to-B length, and its rotation is the A-to-B angle
		// plus 90 degrees. For the default points the length is 96, giving scale 48, and
		// atan2(-96, 0) = -90 gives rotation 0.
		balloonString.transform.localScale = new Vector3(1, Mathf.Sqrt(Mathf.Pow(pointB.x - pointA.x, 2) + Mathf.Pow(pointB.y - pointA.y, 2)) * 0.5f, 1);
		balloonString.transform.localRotation = Quaternion.Euler(0, 0, 90 + (57.29578f * Mathf.Atan2(pointB.y - pointA.y, pointB.x - pointA.x)));

		if (bounceStrength > 0)
		{
			FPBaseObject target = null;

			while(FPStage.ForEach(FPPlayer.classID, ref target))
			{
				// A bounce needs the player's touch box over the weakpoint while the player is
				// falling and is above the balloon's centre.
				FPPlayer playerTarget;
				playerTarget = (FPPlayer)target;

				// Check player collision
				if (FPCollision.CheckOOBB(this, hbWeakpoint, target, playerTarget.hbTouch) && playerTarget.velocity.y < 0 && playerTarget.position.y > position.y)
				{
					// Reset player jump status
					if (playerTarget.state != new FPObjectState(playerTarget.State_KO)
						&& playerTarget.state != new FPObjectState(playerTarget.State_KO_Recover))
					{
						// FPObjectState delegates compare equal when they wrap the same method on
						// the same target, so these checks leave KO players in their current
						// state.
						playerTarget.state = playerTarget.State_InAir;
					}
					playerTarget.SetPlayerAnimation("Spring", 0f, 0f);
					playerTarget.jumpReleaseFlag = false;
					playerTarget.jumpAbilityFlag = false;
					playerTarget.boostCount = 0;

					// A grounded player's ground speed becomes horizontal velocity before they
					// leave the ground, so the bounce keeps their running speed.
					if (playerTarget.onGround)
					{
						playerTarget.angle = 0;
						playerTarget.velocity.x = playerTarget.groundVel;
						playerTarget.onGround = false;
					}

					FPAudio.PlayStaticSfx(sfxHit);
					state = State_Death;
					// Set last, so the player leaves with exactly bounceStrength upward whatever
					// their earlier vertical speed was.
					playerTarget.velocity.y = bounceStrength;
				}

				// Lilac Cyclone Check
				if (FPCollision.CheckOOBB(this, hbWeakpoint, target, playerTarget.hbAttack) && playerTarget.state == new FPObjectState(playerTarget.State_Lilac_Cyclone))
				{
					// A cyclone attack overlapping the weakpoint sets this upward velocity on
					// every frame it overlaps, without popping the balloon.
					playerTarget.velocity.y = bounceStrength;
				}
			}
		}
	}

	private void State_Death()
	{
		// Create death effect
		for(int i = 0; i < 4; i++)
		{
			Spark spark;
			spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
			// The four sparks fly at 45, 135, 225 and 315 degrees with speed 20.
			spark.velocity.x = Mathf.Cos(0.017453292f * ((i * 90f) + 45f)) * 20f;
			spark.velocity.y = Mathf.Sin(0.017453292f * ((i * 90f) + 45f)) * 20f;
		}
		FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);

		// Hide myself
		transform.localScale = new Vector3(0, 0, 0);

		// Scaling the balloon to zero also hides its string child. A free-floating respawning
		// balloon switches to ALWAYS_ACTIVE, and State_Inactive sets XY_RANGE back when it
		// respawns.
		if (respawnEnabled && parentObject == null)
		{
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
		}

		ZLBalloonBlock parentLogic = null;
		if (parentObject != null)
		{
			parentLogic = parentObject.GetComponent<ZLBalloonBlock>();
		}
		if (parentLogic != null)
		{
			// Each pop adds 4 to the block's weightOffset, which ZLBalloonBlock.Update drains at
			// 0.25 per frame unit while lowering the block by the same amount, so each pop sinks
			// it 4 units. balloonsPopped feeds the block's falling gravity.
			parentLogic.balloonsPopped++;
			parentLogic.weightOffset += 4;
		}

		// Moving straight to State_Inactive makes the pop effect and the parent update run once
		// per pop.
		state = State_Inactive;
	}

	private void State_Inactive()
	{
		if (respawnEnabled)
		{
			float cameraLeft = FPCamera.stageCamera.left;
			float cameraRight = FPCamera.stageCamera.right;
			float cameraTop = FPCamera.stageCamera.top;
			float cameraBottom = FPCamera.stageCamera.bottom;

			// The balloon is armed for reset once it is more than activationRange plus 100 units
			// beyond any camera edge. It respawns on the first later frame it is back inside that
			// margin.
			if (position.x < cameraLeft - activationRange.x - 100 || position.x > cameraRight + activationRange.x + 100 || position.y > cameraTop + activationRange.y + 100 || position.y < cameraBottom - activationRange.y - 100)
			{
				readyToReset = true;
			}
			else if (readyToReset)
			{
				readyToReset = false;
				activationMode = FPActivationMode.XY_RANGE;
				transform.localScale = new Vector3(1, 1, 1);
				health = 1;
				state = State_Default;
			}
		}
	}
}
