/*
 * A physics junk block that falls under gravity, turns itself level again while in the air, and
 * moves through Process360Movement. A block that stands still for 2 time units blows up when
 * destroyOnStop is set. It carries players who ride it and, when tagged "Terrain Solid", also acts
 * as a solid box against them. Action_Destroy spawns smoke and one debris piece per debris sprite,
 * then removes the cube.
 */
using UnityEngine;

public class SAJunkCube : FPBase360 
{
	public static int classID;

	public SAJunkCubeDebris debris;

	public Sprite[] debrisSprites;

	public bool destroyOnStop = true;

	Collider2D colliderPlatform;
	[HideInInspector]
	public FPHitBox hbSolid;
	float destroyTimer;

	void Start()
	{
		colliderPlatform = GetComponent<Collider2D>();

		// hbSolid copies the BoxCollider2D bounds relative to the object. For example, size (32,
		// 32) with offset (0, 8) gives top 24 and bottom -8.
		if (tag == "Terrain Solid")
		{
			BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

			hbSolid.top = (boxCollider.size.y * 0.5f) + boxCollider.offset.y;
			hbSolid.bottom = (boxCollider.size.y * -0.5f) + boxCollider.offset.y;
			hbSolid.right = (boxCollider.size.x * 0.5f) + boxCollider.offset.x;
			hbSolid.left = (boxCollider.size.x * -0.5f) + boxCollider.offset.x;

			hbSolid.enabled = true;
		}

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
		gameObject.SetActive(false);
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		angle = 0;
		velocity.x = 0;
		velocity.y = 0;
	}

	void Update()
	{
		Vector2 prev = position;

		if (onGround == true)
		{
			groundVel = 0.0f;
			velocity.y = 0.0f;
			angle = groundAngle;
		}
		else
		{
			// Gravity adds 0.375 per tick, and the fall speed is capped at 30.
			velocity.y -= (0.375f * FPStage.deltaTime);

			if (velocity.y < -30.0f)
				velocity.y = -30.0f;

			// An angle below 180 falls toward 0, and any other angle rises toward 360, so the cube
			// turns level the short way at 3 degrees per tick.
			if (angle < 180.0f)
			{
				if (angle > 0)
					angle -= (3.0f * FPStage.deltaTime);

				if (angle < 0)
					angle = 0.0f;
			}
			else
			{
				if (angle < 360)
					angle += (3.0f * FPStage.deltaTime);

				if (angle > 360)
					angle = 360.0f;
			}
		}

		Process360Movement();

		prev.x -= position.x;
		prev.y -= position.y;

		// Only an exact zero movement counts as stopped. Any movement resets the timer.
		if (prev.x == 0.0f && prev.y == 0.0f)
		{
			destroyTimer += FPStage.deltaTime;

			if (destroyOnStop && destroyTimer >= 2.0f)
			{
				Action_Destroy();
			}
		}
		else
		{
			destroyTimer = 0.0f;
		}

		if (colliderPlatform != null)
		{
			FPBaseObject checkObject = null;

			while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
			{
				FPPlayer player = (FPPlayer)checkObject;

				if (player.colliderGround == colliderPlatform)
				{
					player.position.x -= prev.x;
					player.position.y -= prev.y;
					// prev holds the negated movement, so subtracting it moves the rider with the
					// cube.
					player.currentPlatformVelocity = prev * -0.5f;
				}

				if (tag == "Terrain Solid" && player.state != new FPObjectState(player.State_KO))
				{
					// Result 1 lands the player on the cube. Results 2 and 3 stop horizontal
					// motion. Result 4 cancels upward motion only. Any other result changes
					// nothing.
					switch (FPCollision.SolidAABB(this, hbSolid, checkObject, player.hbTouch))
					{
						case 1:
							player.onGround = true;
							player.groundAngle = 0;
							player.mustRotate = true;
							player.velocity.y = 0;
							break;
						case 2:
						case 3:
							player.groundVel = 0.0f;
							player.velocity.x = 0.0f;
							break;
						case 4:
							if (player.velocity.y > 0.0f)
								player.velocity.y = 0.0f;
							break;
					}
				}
			}
		}
	}

	public void Action_Destroy()
	{
		FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);

		// The number of debris pieces equals debrisSprites.Length. Each piece gets a random upward
		// velocity.
		for (int i = 0; i < debrisSprites.Length; ++i)
		{
			SAJunkCubeDebris junkCubeDebris = (SAJunkCubeDebris)FPStage.CreateStageObject(SAJunkCubeDebris.classID, position.x, position.y);
			junkCubeDebris.GetComponent<SpriteRenderer>().sprite = debrisSprites[i];
			junkCubeDebris.velocity.x = Random.Range(-3.0f, 3.0f);
			junkCubeDebris.velocity.y = Random.Range(2.0f, 8.0f);
		}

		FPStage.DestroyStageObject(this);
	}
}
