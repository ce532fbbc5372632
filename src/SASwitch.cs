/*
 * A block that a grounded player can push. It moves right up to switchMoveDistance from its start,
 * or back left to the start, at 2 units per tick. A linked object moves in proportion along
 * objectMoveDistance. Unlike the other stage objects here, it stays active after registration.
 */
using UnityEngine;

public class SASwitch : FPBase360 
{
	public static int classID;

	FPHitBox hbSolid;
	FPHitBox hbPush;

	[Header("Switch Settings")]
	public GameObject objectToMove;
	public Vector2 objectMoveDistance;
	public float switchMoveDistance;
	public AudioClip sfxPush;

	float sfxTimer;

	Vector2 start;
	Vector2 objectStart;
	Collider2D colliderBlock;

	void Start()
	{
		BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

		hbSolid.top = (boxCollider.size.y * 0.5f) + boxCollider.offset.y;
		hbSolid.bottom = (boxCollider.size.y * -0.5f) + boxCollider.offset.y;
		hbSolid.right = (boxCollider.size.x * 0.5f) + boxCollider.offset.x;
		hbSolid.left = (boxCollider.size.x * -0.5f) + boxCollider.offset.x;
		hbSolid.enabled = true;

		// hbPush reaches 8 units past each side of the collider but sits 8 units inside its top
		// and bottom.
		hbPush.top = (boxCollider.size.y * 0.5f) + boxCollider.offset.y - 8.0f;
		hbPush.bottom = (boxCollider.size.y * -0.5f) + boxCollider.offset.y + 8.0f;
		hbPush.right = (boxCollider.size.x * 0.5f) + boxCollider.offset.x + 8.0f;
		hbPush.left = (boxCollider.size.x * -0.5f) + boxCollider.offset.x - 8.0f;
		hbPush.enabled = true;

		start.x = transform.position.x;
		start.y = transform.position.y;

		if (objectToMove != null)
		{
			objectStart.x = objectToMove.transform.position.x;
			objectStart.y = objectToMove.transform.position.y;
		}

		colliderBlock = GetComponent<Collider2D>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
	}

	void Update()
	{
		// Velocity is cleared before Process360Movement, so the block carries no momentum of its
		// own.
		groundVel = 0;
		angle = 0;
		velocity.x = 0;
		velocity.y = 0;

		Process360Movement();

		if (objectToMove != null)
		{
			// offset is the fraction of travel done. For example, switchMoveDistance 64 with the
			// block 32 units along gives 0.5, which puts the object at objectStart plus half of
			// objectMoveDistance.
			float offset = (position.x - start.x) / switchMoveDistance;
			objectToMove.transform.position = new Vector3(objectStart.x + (objectMoveDistance.x * offset), objectStart.y + (objectMoveDistance.y * offset), objectToMove.transform.position.z);
		}

		FPBaseObject checkObject = null;

		if (tag == "Terrain Solid")
		{
			velocity.x = 0;
			velocity.y = 0;
			while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
			{
				FPPlayer player = (FPPlayer)checkObject;

				// A push needs pushTimer of at least 2. Each frame of pushing adds another 2.
				if (FPCollision.CheckOOBB(this, hbPush, checkObject, player.hbTouch) && player.onGround && player.pushTimer >= 2.0f)
				{
					if (player.input.right == true && position.x < start.x + switchMoveDistance)
					{
						if (colliderWall == null)
						{
							position.x = Mathf.Min(position.x + (2.0f * FPStage.deltaTime), start.x + switchMoveDistance);
							player.pushTimer += 2.0f;
							sfxTimer += FPStage.deltaTime;
							// The push sound plays once every 8 time units of continuous pushing.
							if (sfxTimer > 8.0f)
							{
								sfxTimer -= 8.0f;
								FPAudio.PlaySfx(sfxPush);
							}
							// The player is moved at the same speed as the block so they stay in
							// contact with it.
							player.groundVel = 2.0f;
							player.Process360Movement();
							FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5.0f);
						}
					}
					else if (player.input.left == true && position.x > start.x)
					{
						if (colliderWall == null)
						{
							position.x = Mathf.Max(position.x - (2.0f * FPStage.deltaTime), start.x);
							player.pushTimer += 2.0f;
							sfxTimer += FPStage.deltaTime;
							if (sfxTimer > 8.0f)
							{
								sfxTimer -= 8.0f;
								FPAudio.PlaySfx(sfxPush);
							}
							player.groundVel = -2.0f;
							player.Process360Movement();
							FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5.0f);
						}
					}
					// Afterwards the player's speed is zeroed and the block is set as their wall,
					// so they cannot walk into it.
					player.groundVel = 0;
					player.velocity.x = 0;
					player.colliderWall = colliderBlock;
				}
			}
			groundVel = 0.0f;
		}
	}
}
