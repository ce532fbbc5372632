/*
 * Moving platform that slides along its own angle between start - moveHeight and start +
 * moveHeight, reversing every movementDelay time units. Parked at either end, it fires bursts from
 * two nozzles. It carries players standing on it, blocks them as a solid box when tagged "Terrain
 * Solid", and turns and shades its pillar children to match its displacement. Start must run first
 * to record the start point and solid box.
 */
using UnityEngine;

public class BSFirePlatform : FPBaseObject
{
	public static int classID;

	[Header("Platform Settings")]
	public string faction;
	public float moveHeight;
	public float moveSpeed;
	public bool rising;
	public float movementDelay = 100;

	public GameObject[] pillars;
	public SpriteRenderer[] pillarSprites;
	public float pillarWidth;

	public RuntimeAnimatorController flameAnimator;
	public AudioClip sfxShoot;

	/// <summary>
	/// Position captured in Start. All motion is an offset from here.
	/// </summary>
	Vector2 start;
	Collider2D colliderPlatform;
	float genericTimer = 0;
	float shootTimer = 0;
	float pillarRotation = 0;
	FPHitBox hbSolid;
	/// <summary>
	/// Signed displacement along the platform's axis, clamped to [-moveHeight, moveHeight].
	/// </summary>
	float offset;
	bool soundPlayed;
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 1f, 1f, 0.75f);

		Vector3 newTargetPos;
		Vector3 originPos;

		Sprite spr = GetComponent<SpriteRenderer>().sprite;

		newTargetPos.z = 0;
		originPos.z = 0;

		originPos.x = transform.position.x;
		originPos.y = transform.position.y - moveHeight;

		newTargetPos.x = transform.position.x;
		newTargetPos.y = transform.position.y + moveHeight;

		Gizmos.DrawLine(originPos, newTargetPos);

		if(spr != null)
		{
			Gizmos.DrawWireCube(originPos, new Vector3(spr.rect.width, spr.rect.height, 0));
			Gizmos.DrawWireCube(newTargetPos, new Vector3(spr.rect.width, spr.rect.height, 0));
		}
	}

	// Use this for initialization
	void Start ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;

		colliderPlatform = GetComponent<Collider2D>();

		if(tag == "Terrain Solid")
		{
			BoxCollider2D temp = GetComponent<BoxCollider2D>();

			// Converts the BoxCollider2D to edges relative to the object, e.g. size (64,16) with
			// zero offset gives top 8, bottom -8, right 32, left -32.
			hbSolid.top = temp.size.y * 0.5f + temp.offset.y;
			hbSolid.bottom = temp.size.y * -0.5f + temp.offset.y;
			hbSolid.right = temp.size.x * 0.5f + temp.offset.x;
			hbSolid.left = temp.size.x * -0.5f + temp.offset.x;
			hbSolid.enabled = true;
		}

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;

		gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		Vector2 lastPos = position;

		genericTimer += FPStage.deltaTime;

		// Reversing also clears shootTimer, so each stop at an end gets a fresh burst.
		if(genericTimer >= movementDelay)
		{
			genericTimer = 0;
			shootTimer = 0;

			if(rising)
			{
				rising = false;
			}
			else
			{
				rising = true;
			}
		}

		if(rising)
		{
			if(offset >= moveHeight)
			{
				shootTimer += FPStage.deltaTime;

				// While parked, shots fire only while shootTimer is under 40 and in the first unit
				// of each 3-unit cycle (0–1, 3–4, …). Action_Shoot makes only dust until 20,
				// flames too after that.
				if(shootTimer < 40.0f && Mathf.Repeat(shootTimer, 3.0f) < 1.0f)
				{
					Action_Shoot(new Vector2(-76, 40));
					Action_Shoot(new Vector2(76, 40));
				}
			}
			else
			{
				offset = Mathf.Min(offset + (moveSpeed * FPStage.deltaTime), moveHeight);

			}
		}
		else
		{
			if(offset <= -moveHeight)
			{
				shootTimer+= FPStage.deltaTime;

				if(shootTimer < 40.0f && Mathf.Repeat(shootTimer, 3.0f) < 1.0f)
				{
					Action_Shoot(new Vector2(-76, 40));
					Action_Shoot(new Vector2(76, 40));
				}
			}
			else
			{
				offset = Mathf.Max(offset - (moveSpeed * FPStage.deltaTime), -moveHeight);
			}

		}

		// angle is in degrees along the movement axis: at 0 the platform moves straight up and
		// down (sin 0 = 0, cos 0 = 1), at 90 it moves along x.
		position = new Vector2(start.x + (float)(Mathf.Sin(angle * (Mathf.PI / 180)) * offset), start.y + (float)(Mathf.Cos(angle * (Mathf.PI / 180)) * offset));

		// lastPos becomes old minus new, so subtracting it from a grounded player moves them with
		// the platform. Their platform velocity is set to half this frame's motion.
		lastPos.x -= position.x;
		lastPos.y -= position.y;

		FPBaseObject nextObject = null;

		while(FPStage.ForEach(FPPlayer.classID, ref nextObject))
		{
			FPPlayer player = (FPPlayer)nextObject;

			if(player.colliderGround == colliderPlatform)
			{
				player.position.x -= lastPos.x;
				player.position.y -= lastPos.y;
				player.currentPlatformVelocity = lastPos * -0.5f;
			}

			if(tag == "Terrain Solid" && player.state != player.State_KO)
			{
				// Solid handling: case 1 grounds the player flat, cases 2 and 3 stop horizontal
				// motion, and case 4 only cancels upward velocity.
				switch(FPCollision.SolidAABB(this, hbSolid, nextObject, player.hbTouch))
				{
					case 1:
					{
						player.onGround = true;
						player.groundAngle = 0;
						player.mustRotate = true;
						player.velocity.y = 0;
						break;
					}
					case 2:
					case 3:
					{
						player.groundVel = 0;
						player.velocity.x = 0;
						break;
					}
					case 4:
					{
						if(player.velocity.y > 0)
							player.velocity.y = 0;
						break;
					}
				}
			}
		}

		if(pillars.Length > 0)
		{
			for(int i = 0; i < pillars.Length; i++)
			{
				// Phase is offset * 2.8125 degrees plus 180 per pillar, e.g. offset 32 gives 90°.
				// x comes from the cosine and depth z from -sine, so pillars 0 and 1 sit on
				// opposite sides.
				float x = Mathf.Cos((offset * 2.8125f + (i * 180)) * (Mathf.PI / 180)) * pillarWidth;
				float y = pillars[i].transform.localPosition.y;
				float z = (Mathf.Sin((offset * 2.8125f + (i * 180)) * (Mathf.PI / 180))) * -1;
				
				pillars[i].transform.localPosition = new Vector3(x, y, z);
			}
		}

		if(pillarSprites.Length > 0)
		{
			for(int i = 0; i < pillarSprites.Length; i++)
			{
				// Brightness is min(1 + 0.5·sin(phase), 1), dimming to 0.5 on the far side.
				// Integer i/2 gives sprites 0 and 1 the same phase and shifts 2 and 3 by 180°.
				float v = Mathf.Min(1 + (Mathf.Sin((offset * 2.8125f + ((i/2) * 180)) * (Mathf.PI / 180)) * 0.5f), 1);
				pillarSprites[i].color = new Color(v, v, v, 1);
			}
		}
	}

	void Action_Shoot(Vector2 offset)
	{
		// The local offset is rotated by angle (x·cos − y·sin, x·sin + y·cos). Shots travel at 10
		// toward angle + 90, which is straight up when angle is 0.
		float angleRad = 0.017453292f * angle;

		Dust dust = (Dust)(FPStage.CreateStageObject(Dust.classID, (position.x + Mathf.Cos(angleRad) * offset.x) + (Mathf.Sin(angleRad) * -offset.y), (position.y + Mathf.Sin(angleRad) * offset.x) + (Mathf.Cos(angleRad) * offset.y)));
		dust.parentObject = null;
		dust.velocity.x = Mathf.Cos(0.017453292f * (angle + 90)) * 10;
		dust.velocity.y = Mathf.Sin(0.017453292f * (angle + 90)) * 10;
		dust.xOffset = 0;
		dust.yOffset = 0;
		dust.scale = new Vector3(1,1,1);

		if(shootTimer > 20)
		{
			ProjectileBasic flame = (ProjectileBasic)(FPStage.CreateStageObject(ProjectileBasic.classID, (position.x + Mathf.Cos(angleRad) * offset.x) + (Mathf.Sin(angleRad) * -offset.y), (position.y + Mathf.Sin(angleRad) * offset.x) + (Mathf.Cos(angleRad) * offset.y)));
			flame.animatorController = flameAnimator;
			flame.animator = flame.GetComponent<Animator>();
			flame.animator.runtimeAnimatorController = flame.animatorController;
			flame.direction = direction;
			flame.angle = angle - 90;
			flame.velocity.x = Mathf.Cos(0.017453292f * (angle + 90)) * 10;
			flame.velocity.y = Mathf.Sin(0.017453292f * (angle + 90)) * 10;
			flame.explodeType = FPExplodeType.FIREBURST;
			flame.sfxExplode = null;
			flame.parentObject = this;
			flame.faction = faction;

			// The sound plays once per burst, because the dust-only calls before 20 clear
			// soundPlayed again.
			if(!soundPlayed)
			{
				soundPlayed = true;
				FPAudio.PlaySfx(sfxShoot);
			}
		}
		else
		{
			soundPlayed = false;
		}
	}
}
