/*
 * Moves a hazard back and forth along a straight line between two points mirrored around its start
 * position, pausing at each end to drop debris, carrying players who stand on its colliders and
 * hurting players who touch it. Update either runs down grindTimer, which is the pause, or
 * advances movementTimer, a 0 to 1 fraction along the line. Reaching an end flips the sign of
 * moveSpeed and sets the matching pause length. The touch-damage check runs every frame, paused or
 * moving.
 */
using UnityEngine;

public class RGSpikePillar : FPBaseObject 
{
	public static int classID;

	[Header("Movement Settings")]
	public float amplitudeX;
	public float amplitudeY;
	public float startOffset;
	public float moveSpeed = 4.0f;
	public float debrisFrequency = 4.0f;

	[Header("Pillar Settings")]
	public FPHitBox hbTouch;
	public float grindStartLength;
	public float grindEndLength;
	public Sprite[] debrisSprites;

	float grindTimer;
	float debrisTimer;
	Vector2 start;
	float movementTimer;
	Collider2D[] colliderPlatform;

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.75f);

		Vector3 point1;
		Vector3 point2;
		point1.z = 0.0f;
		point2.z = 0.0f;

		point1.x = transform.position.x - amplitudeX;
		point1.y = transform.position.y - amplitudeY;
		point2.x = transform.position.x + amplitudeX;
		point2.y = transform.position.y + amplitudeY;

		Gizmos.DrawLine(point1, point2);
		Gizmos.DrawWireCube(point1, new Vector3(hbTouch.right - hbTouch.left, hbTouch.top - hbTouch.bottom, 0.0f));
		Gizmos.DrawWireCube(point2, new Vector3(hbTouch.right - hbTouch.left, hbTouch.top - hbTouch.bottom, 0.0f));
	}

	void Start()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;

		// Every child collider is collected, so a player standing on any of them is carried.
		colliderPlatform = GetComponentsInChildren<Collider2D>();

		base.Start();
		// classID is static, so every instance shares the one ID from registration.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
		gameObject.SetActive(false);
	}

	void Update()
	{
		FPBaseObject checkObject = null;
		FPPlayer player;

		if (grindTimer > 0.0f)
		{
			grindTimer -= FPStage.deltaTime;

			debrisTimer += FPStage.deltaTime;

			// Debris spawns at a random x inside the hitbox, at its bottom edge, once every
			// debrisFrequency time units of pause.
			if (debrisTimer >= debrisFrequency)
			{
				debrisTimer = 0.0f;

				Glass debris = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + UnityEngine.Random.Range(hbTouch.left, hbTouch.right), position.y + hbTouch.bottom);
				debris.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f);
				debris.velocity.y = UnityEngine.Random.Range(6.0f, 8.0f);
				debris.gravityStrength = -0.7f;
				debris.debrisSprite = debrisSprites[UnityEngine.Random.Range(0, debrisSprites.Length)];
			}
		}
		else
		{
			Vector2 point1 = start + new Vector2(amplitudeX, amplitudeY);
			Vector2 point2 = start + new Vector2(-amplitudeX, -amplitudeY);

			float distance = Vector2.Distance(point1, point2);
			float modifier = moveSpeed / distance;

			// moveSpeed / distance turns units per tick into fraction per tick. For example,
			// amplitude (32, 0) gives a distance of 64, and a moveSpeed of 4 adds 1/16 per tick,
			// so a crossing takes 16 ticks. A negative moveSpeed runs the fraction back toward 0,
			// and the clamp keeps it in 0..1.
			movementTimer = Mathf.Min(Mathf.Max(movementTimer + (modifier * FPStage.deltaTime), 0.0f), 1.0f);

			Vector2 prev = position;
			position.x = (point1.x * (1.0f - movementTimer)) + (point2.x * (movementTimer));
			position.y = (point1.y * (1.0f - movementTimer)) + (point2.y * (movementTimer));

			// Reaching point2 (fraction 1) starts the grindEndLength pause, and reaching point1
			// (fraction 0) starts the grindStartLength pause. The flipped moveSpeed then carries
			// the pillar back on the next move.
			if (moveSpeed > 0.0f && movementTimer >= 1.0f)
			{
				moveSpeed *= -1.0f;
				grindTimer = grindEndLength;
			}
			else if (moveSpeed < 0.0f && movementTimer <= 0.0f)
			{
				moveSpeed *= -1.0f;
				grindTimer = grindStartLength;
			}

			// prev now holds the old position minus the new one, the negated movement of this
			// frame.
			prev.x -= position.x;
			prev.y -= position.y;

			for (int i = 0; i < colliderPlatform.Length; ++i)
			{
				if (colliderPlatform[i] != null)
				{
					checkObject = null;
					while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
					{
						player = (FPPlayer)checkObject;

						// A player grounded on this collider is shifted by the pillar's own
						// movement and given half of it as platform velocity.
						if (player.colliderGround == colliderPlatform[i])
						{
							player.position.x -= prev.x;
							player.position.y -= prev.y;
							player.currentPlatformVelocity = prev * -0.5f;
						}
					}
				}
			}
		}

		checkObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			player = (FPPlayer)checkObject;

			if (FPCollision.CheckOOBB(this, hbTouch, checkObject, player.hbTouch) && player.invincibilityTime <= 0.0f)
			{
				player.damageType = FPResources.ELEMENT_METAL;
				// Damage builds up by 0.5 for each frame of contact while the player is not
				// invincible.
				player.healthDamage += 0.5f;
				player.Action_HitSpark(this);
			}
		}
	}
}
