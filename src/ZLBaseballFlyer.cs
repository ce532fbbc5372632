/*
 * A ball-and-bat launcher: a player who falls onto it is caught and rolled up inside, aims with an
 * oscillating arrow, and is batted away when attack is pressed. Update flips the sprite and
 * invokes the current state. The states run from State_Default (waiting) to State_Target (holding
 * and aiming), State_Swing (wind-up and hit), State_Flying (the launched ball carrying the player)
 * and State_Falling (after hitting terrain), until the ball leaves the camera area and resets to
 * its start. targetPlayer, launchTimer, angleTimer and launchAngle are shared across the states,
 * and each transition resets the timers the next state expects. The bat's starting position and
 * rotation are saved in Start so it can be put back.
 */
using UnityEngine;

public class ZLBaseballFlyer : FPBase360
{
	// DELEGATE VARIABLES ==========================================

	public FPObjectState state;	// The current delegate being executed.

	// STATIC METHODS AND MEMBERS ==================================

	public static int classID;

	// EDITOR VARIABLES ============================================

	[Header("Baseball Flyer Settings")]
	public GameObject targetBat;

	public GameObject arrow;

	public FPHitBox hbTouch;

	public FPHitBox hbAttack;

	public Sprite[] characterSprites;

	// PRIVATE VARIABLES ===========================================

	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// The captured player; null means nobody is inside, which sends State_Target back to
	/// State_Default.
	/// </summary>
	private FPPlayer targetPlayer;
	/// <summary>
	/// Launch and reset point; both State_Swing and State_Falling move the ball back here.
	/// </summary>
	private Vector2 start;
	private float launchAngle = 45;
	/// <summary>
	/// Reused across states: the aim oscillation phase in State_Target, the hit countdown in
	/// State_Swing and the terrain-collision delay in State_Flying.
	/// </summary>
	private float launchTimer;
	/// <summary>
	/// Drives BatSwing's rotation at 22.5 degrees per frame unit.
	/// </summary>
	private float angleTimer;
	/// <summary>
	/// Ensures the hit sound, screen shake and sparks happen once per swing.
	/// </summary>
	private bool playSound;
	private Vector2 batStart;
	private float batStartAngle;

	[HideInInspector]
	public float hitStun;

	// PUBLIC VARIABLES ============================================

	[Header("Sfx Settings")]
		public AudioClip sfxBat;
		public AudioClip sfxHitWall;

	// MONOBEHAVIOUR METHODS =======================================

	private void Start()
	{
		// Initialize State
		state = State_Default;

		start.x = transform.position.x;
		start.y = transform.position.y;

		batStart.x = targetBat.transform.position.x;
		batStart.y = targetBat.transform.position.y;
		batStartAngle = targetBat.transform.rotation.eulerAngles.z;

		spriteRenderer = GetComponent<SpriteRenderer>();

		// Do initial set up
	    base.Start();

		// Set object ID
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;

		gameObject.SetActive(false);
	}

	private void Update()
	{
		// Update Sprite Direction
		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}

		// Execute Main State
		if (state != null) state.Invoke();

		if (hitStun > 0)
		{
			hitStun -= FPStage.deltaTime;
		}
	}

	// CUSTOM METHODS ==============================================

	private void State_Default()
	{
		FPBaseObject target = null;

		while(FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer playerTarget;
			// Capture needs the player's touch box over the ball while the player is falling.
			playerTarget = (FPPlayer)target;

			// Check player collision
			if (FPCollision.CheckOOBB(this, hbTouch, target, playerTarget.hbTouch) && playerTarget.velocity.y < 0)
			{
				state = State_Target;
				targetPlayer = playerTarget;
				arrow.SetActive(true);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;

				launchTimer = 0;
			}
		}
	}

	private void State_Target()
	{
		if (targetPlayer != null)
		{
			if (targetPlayer.state == new FPObjectState(targetPlayer.State_Hurt))
			{
				// A hurt player is dropped; with targetPlayer null, the next frame takes the else
				// branch back to State_Default.
				targetPlayer = null;
				return;
			}

			targetPlayer.state = targetPlayer.State_Ball;
			targetPlayer.SetPlayerAnimation("Rolling", 0f, 0f);
			// Each frame, the player is forced into the rolling ball state and pinned to the
			// flyer's position.
			targetPlayer.position = position;
			targetPlayer.zoomOutFlag = true;

			switch(targetPlayer.characterID)
			{
				case FPCharacterID.LILAC:
					// characterSprites index 0 is the empty ball, and 1 to 4 show the caught
					// character. Carol and her bike form share index 2, and other characters leave
					// the sprite unchanged.
					spriteRenderer.sprite = characterSprites[1];
					break;
				case FPCharacterID.CAROL:
					spriteRenderer.sprite = characterSprites[2];
					break;
				case FPCharacterID.BIKECAROL:
					spriteRenderer.sprite = characterSprites[2];
					break;
				case FPCharacterID.MILLA:
					spriteRenderer.sprite = characterSprites[3];
					break;
				case FPCharacterID.NEERA:
					spriteRenderer.sprite = characterSprites[4];
					break;
			}

			targetPlayer.buttonPromptAction = "Launch";
			targetPlayer.buttonPromptLocation = transform.position + new Vector3(0, 80, 0);
			targetPlayer.buttonPromptTimer = 0;

			// launchTimer acts as a phase in degrees advancing 3 per frame unit, so the aim swings
			// once every 120 frame units.
			launchTimer += 3 * FPStage.deltaTime;
			if (launchTimer >= 360)
			{
				launchTimer -= 360;
			}
			if (direction == FPDirection.FACING_LEFT)
			{
				launchAngle = 140 + (Mathf.Cos(0.017453292f * launchTimer) * 30);
			}
			else
			{
				// The aim sweeps 30 degrees either side of 40 when facing right (10 to 70) or of
				// 140 when facing left (110 to 170). At phase 0 it is 10 or 170.
				launchAngle = 40 - (Mathf.Cos(0.017453292f * launchTimer) * 30);
			}

			float batSpeed = 5 * FPStage.frameScale;
			float targetAngle = 0.017453292f * (launchAngle + 180);
			// The bat's goal is 200 units from the ball, opposite the launch direction, so the bat
			// sits behind the ball.
			Vector3 batPosition = new Vector3(position.x + (Mathf.Cos(targetAngle) * 200), position.y + (Mathf.Sin(targetAngle) * 200));

			// Easing: each frame the bat keeps (batSpeed - 1) / batSpeed of its position and moves
			// 1 / batSpeed toward the goal. With frameScale 1, that is 80% old position and 20%
			// goal.
			float batX = (targetBat.transform.position.x * (batSpeed - 1) + batPosition.x) / batSpeed;
			float batY = (targetBat.transform.position.y * (batSpeed - 1) + batPosition.y) / batSpeed;
			float batZ = targetBat.transform.position.z;

			targetBat.transform.position = new Vector3(batX, batY, batZ);
			targetBat.transform.rotation = Quaternion.Euler(0, 0, launchAngle - 180);

			if (direction == FPDirection.FACING_LEFT)
			{
				// Facing left, the arrow's local rotation is mirrored; for example, launchAngle
				// 140 gives 40.
				arrow.transform.localRotation = Quaternion.Euler(0, 0, 180 - launchAngle);
			}
			else
			{
				arrow.transform.localRotation = Quaternion.Euler(0, 0, launchAngle);
			}

			if (targetPlayer.input.attackPress)
			{
				// Attack starts the swing with all swing counters and the one-shot sound flag
				// cleared.
				state = State_Swing;
				launchTimer = 0;
				angleTimer = 0;
				playSound = false;
				arrow.SetActive(false);
			}
			else if (targetPlayer.input.jumpPress)
			{
				targetPlayer.SetPlayerAnimation("Jumping", 0f, 0f);
				targetPlayer.jumpReleaseFlag = false;
				targetPlayer.jumpAbilityFlag = false;
				targetPlayer.boostCount = 0;
				targetPlayer.velocity = new Vector2(0, 0);
				targetPlayer.Action_Jump();
				// Jump releases the player with a normal jump shifted up and left by 32, empties
				// the ball and returns the bat to where it began. With targetPlayer null, the next
				// frame goes back to State_Default.
				targetPlayer.position += new Vector2(-32, 32);

				targetPlayer = null;
				spriteRenderer.sprite = characterSprites[0];
				arrow.SetActive(false);

				targetBat.transform.position = new Vector3(batStart.x, batStart.y, targetBat.transform.position.z);
				targetBat.transform.rotation = Quaternion.Euler(0, 0, batStartAngle);
			}
		}
		else
		{
			state = State_Default;
			activationMode = FPActivationMode.XY_RANGE;
			spriteRenderer.sprite = characterSprites[0];
			arrow.SetActive(false);
		}
	}

	private void State_Swing()
	{
		float batDirection;
		if (direction == FPDirection.FACING_LEFT)
		{
			batDirection = 5;
		}
		else
		{
			batDirection = -5;
		}

		// After 12 frame units of the hit phase, the ball returns to start and is launched at
		// speed 40 along launchAngle. Terrain collision stays off until State_Flying turns it back
		// on after 5 frame units.
		if (launchTimer > 12)
		{
			// Fly
			position = start;

			velocity.x = Mathf.Cos(0.017453292f * launchAngle) * 40;
			velocity.y = Mathf.Sin(0.017453292f * launchAngle) * 40;

			onGround = false;
			terrainCollision = false;
			hbAttack.enabled = true;

			state = State_Flying;
			launchTimer = 0;
			// angleTimer 11 makes the next BatSwing rotation launchAngle + 67.5 when facing right
			// (11 × 22.5 - 180). The bat therefore follows through toward its +90 limit instead of
			// restarting the wind-up.
			angleTimer = 11;
		}

		// The wind-up ends when angleTimer reaches 8, since 8 × 22.5 = 180 brings the bat round to
		// launchAngle.
		if (angleTimer >= 8)
		{
			launchTimer += FPStage.deltaTime;
			// The ball shakes around start by up to (12 - launchTimer) × 2 units, about 24 just
			// after contact and shrinking toward 0.
			float bounce = (12 - launchTimer) * 2;
			position = start + new Vector2(Random.Range(-bounce, bounce), Random.Range(-bounce, bounce));

			targetBat.transform.rotation = Quaternion.Euler(0, 0, launchAngle + batDirection);

			if (playSound == false)
			{
				playSound = true;
				targetPlayer.screenShake = Mathf.Max(targetPlayer.screenShake, 20);
				FPAudio.PlaySfx(sfxBat);

				for(int i = 0; i < 4; i++)
				{
					Spark spark;
					// Sparks burst from the bat's far end, 200 units along the launch angle offset
					// by the bat direction.
					spark = (Spark)FPStage.CreateStageObject(Spark.classID, targetBat.transform.position.x + (Mathf.Cos(0.017453292f * (launchAngle + batDirection)) * 200), targetBat.transform.position.y + (Mathf.Sin(0.017453292f * (launchAngle + batDirection)) * 200));
					spark.velocity.x = Mathf.Cos(0.017453292f * ((i * 90f) + 45f)) * 20f;
					spark.velocity.y = Mathf.Sin(0.017453292f * ((i * 90f) + 45f)) * 20f;
				}
			}
		}
		else
		{
			BatSwing(true);
		}
	}

	public void State_Flying()
	{
		// In flight the bat only rotates; passing false leaves it where the swing left it.
		BatSwing(false);

		// A positive hitStun freezes the ball's movement and terrain reactions, but not the
		// carried-player handling below.
		if (hitStun <= 0)
		{
			if (onGround == false)
			{
				velocity.y -= 0.375f * FPStage.deltaTime;
			}

			Process360Movement();

			// Enable terrain collision after a short delay
			if (launchTimer < 5)
			{
				launchTimer += FPStage.deltaTime;
			}
			else
			{
				// Wall contact reverses and halves horizontal speed, and ground contact while
				// descending bounces at half vertical speed; both send the ball to State_Falling.
				// A roof contact only reflects vertical speed and keeps the ball flying.
				terrainCollision = true;
				if (colliderWall != null)
				{
					velocity.x = prevVelocity.x * -0.5f;
					state = State_Falling;
					FPAudio.PlaySfx(sfxHitWall);
				}
				else if (colliderGround != null && velocity.y <= 0)
				{
					velocity.y = prevVelocity.y * -0.5f;
					state = State_Falling;
					FPAudio.PlaySfx(sfxHitWall);
				}
				else if (colliderRoof != null)
				{
					velocity.y = prevVelocity.y * -1.0f;
				}
			}
		}

		if (targetPlayer != null)
		{
			targetPlayer.state = targetPlayer.State_Ball;
			targetPlayer.SetPlayerAnimation("Rolling", 0f, 0f);
			// The carried player stays locked to the ball. They are released when the ball touches
			// a wall or ground, with half the ball's velocity plus their jump strength upward, or
			// on jump press, keeping the ball's full horizontal speed.
			targetPlayer.position = position;
			targetPlayer.zoomOutFlag = true;

			if (colliderWall != null || colliderGround != null)
			{
				targetPlayer.state = targetPlayer.State_InAir;
				targetPlayer.SetPlayerAnimation("Spring", 0f, 0f);
				targetPlayer.jumpReleaseFlag = false;
				targetPlayer.jumpAbilityFlag = false;
				targetPlayer.boostCount = 0;
				targetPlayer.onGround = false;
				targetPlayer.velocity.y = (velocity.y * 0.5f) + targetPlayer.jumpStrength;
				targetPlayer.velocity.x = velocity.x * 0.5f;
				targetPlayer.position += new Vector2(-32, 32);

				targetPlayer = null;
				spriteRenderer.sprite = characterSprites[0];
			}
			else if (targetPlayer.input.jumpPress)
			{
				targetPlayer.state = targetPlayer.State_InAir;
				targetPlayer.SetPlayerAnimation("Spring", 0f, 0f);
				targetPlayer.jumpReleaseFlag = false;
				targetPlayer.jumpAbilityFlag = false;
				targetPlayer.boostCount = 0;
				targetPlayer.velocity.y = (velocity.y * 0.5f) + targetPlayer.jumpStrength;
				targetPlayer.velocity.x = velocity.x;
				targetPlayer.position += new Vector2(-32, 32);

				targetPlayer = null;
				spriteRenderer.sprite = characterSprites[0];
			}
		}
	}

	private void State_Falling()
	{
		// Here the ball moves by velocity alone, with no Process360Movement or other collision
		// checks.
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		if (hitStun <= 0)
		{
			if (onGround == false)
			{
				velocity.y -= 0.375f * FPStage.deltaTime;
			}

			position += velocity * FPStage.deltaTime;
		}

		float cameraLeft = FPCamera.stageCamera.left;
		float cameraRight = FPCamera.stageCamera.right;
		float cameraTop = FPCamera.stageCamera.top;
		float cameraBottom = FPCamera.stageCamera.bottom;

		// Once the ball is past any camera edge by more than activationRange, it resets to start
		// with zero velocity and angle, its attack box off and the bat restored.
		if (position.x < cameraLeft - activationRange.x || position.x > cameraRight + activationRange.x || position.y > cameraTop + activationRange.y || position.y < cameraBottom - activationRange.y)
		{
			position.x = start.x;
			position.y = start.y;
			velocity.x = 0;
			velocity.y = 0;
			angle = 0;
			state = State_Default;
			hbAttack.enabled = false;
			activationMode = FPActivationMode.XY_RANGE;

			targetBat.transform.position = new Vector3(batStart.x, batStart.y, targetBat.transform.position.z);
			targetBat.transform.rotation = Quaternion.Euler(0, 0, batStartAngle);
		}
	}

	private void BatSwing(bool updatePosition)
	{
		// Called on each frame of the wind-up and the flight. When facing right, the rotation
		// advances 22.5 degrees per frame unit from launchAngle - 180 and stops at launchAngle +
		// 90; when facing left, it runs from launchAngle + 180 down to launchAngle - 90.
		angleTimer += FPStage.deltaTime;

		float batSpeed = 5 * FPStage.frameScale;
		float targetAngle = 0.017453292f * (launchAngle + 180);
		// Same eased goal as State_Target, so the bat keeps trailing the ball while updatePosition
		// is true.
		Vector3 batPosition = new Vector3(position.x + (Mathf.Cos(targetAngle) * 200), position.y + (Mathf.Sin(targetAngle) * 200));

		float batX = (targetBat.transform.position.x * (batSpeed - 1) + batPosition.x) / batSpeed;
		float batY = (targetBat.transform.position.y * (batSpeed - 1) + batPosition.y) / batSpeed;
		float batZ = targetBat.transform.position.z;

		if (updatePosition)
		{
			targetBat.transform.position = new Vector3(batX, batY, batZ);
		}

		if (direction == FPDirection.FACING_LEFT)
		{
			targetBat.transform.rotation = Quaternion.Euler(0, 0, Mathf.Max(launchAngle + 180 - (angleTimer * 22.5f), launchAngle - 90));
		}
		else
		{
			targetBat.transform.rotation = Quaternion.Euler(0, 0, Mathf.Min(launchAngle - 180 + (angleTimer * 22.5f), launchAngle + 90));
		}
	}
}
