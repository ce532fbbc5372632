/*
 * A solid block held up by balloons: it sinks a little with each popped balloon, falls once enough
 * are popped, carries players standing on it while it moves, and can be pushed sideways along the
 * ground. ZLBalloonAnchor.State_Death raises balloonsPopped and weightOffset, and Update turns
 * those into downward motion before Process360Movement resolves terrain. Once grounded, a block
 * tagged Terrain Solid uses its push box for player pushing. Otherwise it moves riders by its own
 * displacement and acts as a solid box against players.
 */
using UnityEngine;

public class ZLBalloonBlock : FPBase360
{
	// STATIC METHODS AND MEMBERS ==================================

	public static int classID;

	// EDITOR VARIABLES ============================================

	[Header("Balloon Block Settings")]
		public int balloonsToFall;

	// PUBLIC VARIABLES ============================================

	[HideInInspector]
		public int balloonsPopped = 0;

	[HideInInspector]
		public float weightOffset = 0;



	[Header("Sfx Settings")]
	public AudioClip sfxPush;
	public AudioClip sfxSlam;

	// PRIVATE VARIABLES ===========================================

	private float sfxTimer = 0;

	private float gravity;
	private Collider2D colliderBlock;
	[HideInInspector] public FPHitBox hbSolid;
	private FPHitBox hbPush;

	// FUNCTIONS ===================================================

	private void Start()
	{
		colliderBlock = GetComponent<Collider2D>();

		if (tag == "Terrain Solid")
		{
			BoxCollider2D colliderBox;
	        colliderBox = GetComponent<BoxCollider2D>();

			hbSolid.top = (colliderBox.size.y * 0.5f) + colliderBox.offset.y;
			hbSolid.bottom = (colliderBox.size.y * -0.5f) + colliderBox.offset.y;
			hbSolid.right = (colliderBox.size.x * 0.5f) + colliderBox.offset.x;
			hbSolid.left = (colliderBox.size.x * -0.5f) + colliderBox.offset.x;
			hbSolid.enabled = true;

			// hbSolid matches the box collider. hbPush is inset 8 units from the top and bottom
			// and widened 8 units on each side, so it reaches past the side faces but not the top
			// and bottom faces.
			hbPush.top = (colliderBox.size.y * 0.5f) + colliderBox.offset.y - 8;
			hbPush.bottom = (colliderBox.size.y * -0.5f) + colliderBox.offset.y + 8;
			hbPush.right = (colliderBox.size.x * 0.5f) + colliderBox.offset.x + 8;
			hbPush.left = (colliderBox.size.x * -0.5f) + colliderBox.offset.x - 8;
			hbPush.enabled = true;
		}

	    base.Start();

		// Set object ID
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;

		gameObject.SetActive(false);
	}

	private void Update()
	{
		// Stored before any movement so that dx and dy below hold this frame's full displacement,
		// including the weight sink.
		Vector2 prePosition = position;

		if (weightOffset > 0)
		{
			weightOffset -= 0.25f * FPStage.deltaTime;
			// Each pop's weight is paid out gradually at 0.25 per frame unit, so 4 units take 16
			// frame units.
			position.y -= 0.25f * FPStage.deltaTime;
		}

		if (onGround == false && velocity.y > -24)
		{
			velocity.x *= 0.01f;
			// Gravity grows by 1/40 for each balloon popped beyond balloonsToFall, capped at
			// 0.375. With balloonsToFall 2, five pops give 3/40 = 0.075, and 15 or more extra pops
			// reach the cap. At or below the threshold, gravity is zero. The -24 check limits fall
			// speed, and horizontal speed is damped while airborne.
			velocity.y -= Mathf.Min(Mathf.Max(0f, (float)(balloonsPopped - balloonsToFall)) / 40f, 0.375f) * FPStage.deltaTime;
		}

		Process360Movement();

		// Previous minus current, so these are the negative of the frame's movement; riders
		// subtract them to follow the block.
		float dx = prePosition.x - position.x;
		float dy = prePosition.y - position.y;

		FPBaseObject target = null;

		if (onGround && tag == "Terrain Solid")
		{
			velocity.x = 0;
			velocity.y = 0;

			// On the ground, the block stops and drops any weight not yet paid out.
			weightOffset = 0;

			while(FPStage.ForEach(FPPlayer.classID, ref target))
			{
				FPPlayer targetPlayer;
				targetPlayer = (FPPlayer)target;

				if (FPCollision.CheckOOBB(this, hbPush, target, targetPlayer.hbTouch) && targetPlayer.onGround && targetPlayer.pushTimer >= 2)
				{
					if (targetPlayer.input.right)
					{
						// A tiny ground speed with one movement step probes for a wall on that
						// side without visibly moving. The block and player are shifted 2 per
						// frame unit only if colliderWall is empty.
						groundVel = 0.0001f;
						Process360Movement();
						groundVel = 0;

						if (colliderWall == null)
						{
							position.x += 2 * FPStage.deltaTime;
							targetPlayer.pushTimer += 2;

							sfxTimer += FPStage.deltaTime;
							// The push sound repeats every 8 frame units of continuous pushing.
							if (sfxTimer > 8)
							{
								sfxTimer -= 8;
								FPAudio.PlaySfx(sfxPush);
							}

							targetPlayer.position.x += 2 * FPStage.deltaTime;
							targetPlayer.Process360Movement();
						}
					}
					else if (targetPlayer.input.left)
					{
						groundVel = -0.0001f;
						Process360Movement();
						groundVel = 0;

						if (colliderWall == null)
						{
							position.x += -2 * FPStage.deltaTime;
							targetPlayer.pushTimer += 2;

							sfxTimer += FPStage.deltaTime;
							if (sfxTimer > 8)
							{
								sfxTimer -= 8;
								FPAudio.PlaySfx(sfxPush);
							}

							targetPlayer.position.x -= 2 * FPStage.deltaTime;
							targetPlayer.Process360Movement();
						}
					}

					targetPlayer.groundVel = 0;
					targetPlayer.velocity.x = 0;
					// While contact holds, the pushing player's ground speed and horizontal
					// velocity are zeroed and the block becomes their wall collider.
					targetPlayer.colliderWall = colliderBlock;
				}
			}

			groundVel = 0;
		}
		else
		{
			while(FPStage.ForEach(FPPlayer.classID, ref target))
			{
				FPPlayer playerTarget;
				playerTarget = (FPPlayer)target;

				if (playerTarget.colliderGround == colliderBlock)
				{
					playerTarget.position.x -= dx;
					playerTarget.position.y -= dy;
					// currentPlatformVelocity is half the block's displacement; for example, a
					// block moving down 2 units gives (0, -1).
					playerTarget.currentPlatformVelocity = new Vector2(dx, dy) * -0.5f;

					// Camera adjustment while standing on the platform
					if (FPCamera.stageCamera.targetPlayer == playerTarget && !onGround && velocity.y == 0)
					{
						// The camera look offset is applied only while the block is airborne and
						// not moving vertically.
						FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
					}
				}

				if (tag == "Terrain Solid" && playerTarget.state != new FPObjectState(playerTarget.State_KO))
				{
					// SolidAABB's result picks the face. 1 (top) lands the player flat, 2 and 3
					// (sides) stop horizontal motion, and 4 (bottom) cancels only upward speed.
					int sideResult = FPCollision.SolidAABB(this, hbSolid, target, playerTarget.hbTouch);

					switch(sideResult)
					{
						case 1: // Top collision
							playerTarget.onGround = true;
							playerTarget.groundAngle = 0;
							playerTarget.mustRotate = true;
							playerTarget.velocity.y = 0;
							break;
						case 2: // Right collision
						case 3: // Left collision
							playerTarget.groundVel = 0;
							playerTarget.velocity.x = 0;
							break;
						case 4: // Bottom collision
							if (playerTarget.velocity.y > 0)
								playerTarget.velocity.y = 0;
							break;
					}
				}
			}
		}

		if (onGroundLastFrame == false && onGround)
		{
			// The slam sound plays on the first grounded frame after being airborne.
			FPAudio.PlaySfx(sfxSlam);
		}
	}
}
