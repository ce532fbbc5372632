/*
 * Solid block that slides along x inside walkRange, measured from its start point, with four fire
 * hitboxes. Moving right it lights the left pair, moving left the right pair. At each end it
 * pauses for pauseDelay with every flame off, then flips direction. Each frame it carries and
 * blocks players like a platform, damages players in fire hitboxes, and breaks item boxes those
 * hitboxes touch.
 */
using UnityEngine;

public class BSFlameWall : FPBaseObject
{
	public static int classID;

	/// <summary>
	/// Slots into hbFire and fireAnimator, so both arrays need at least four entries.
	/// </summary>
	private const int FIRE_TOPLEFT = 0;
	private const int FIRE_BOTTOMLEFT = 1;
	private const int FIRE_TOPRIGHT = 2;
	private const int FIRE_BOTTOMRIGHT = 3;

	[Header("Flame Settings")]
	public FPHitBox walkRange;
	public FPHitBox[] hbFire;

	public Animator[] fireAnimator;
	public float moveSpeed;
	public float pauseDelay;

	public AudioClip sfxStart;
	public AudioClip sfxStop;

	Vector2 start;
	float dustTimer;
	float pauseTimer;
	Collider2D colliderPlatform;
	FPHitBox hbSolid;

	void OnDrawGizmosSelected()
	{
		Vector3 p1;
		Vector3 p2;

		p1.z = 0;
		p2.z = 0;

		if(hbFire.Length > 0)
		{
			for(int i = 0; i < hbFire.Length; i++)
			{
				if(hbFire[i].visible)
				{
					Gizmos.color = new Color(0f, 0.75f, 0f, 1f);

					p1.x = transform.position.x + hbFire[i].left;
					p2.x = transform.position.x + hbFire[i].right;
					p1.y = transform.position.y + hbFire[i].top;
					p2.y = transform.position.y + hbFire[i].top;

					Gizmos.DrawLine(p1, p2);

					p1.x = transform.position.x + hbFire[i].left;
					p2.x = transform.position.x + hbFire[i].right;
					p1.y = transform.position.y + hbFire[i].bottom;
					p2.y = transform.position.y + hbFire[i].bottom;

					Gizmos.DrawLine(p1, p2);

					p1.x = transform.position.x + hbFire[i].left;
					p2.x = transform.position.x + hbFire[i].left;
					p1.y = transform.position.y + hbFire[i].top;
					p2.y = transform.position.y + hbFire[i].bottom;

					Gizmos.DrawLine(p1, p2);

					p1.x = transform.position.x + hbFire[i].right;
					p2.x = transform.position.x + hbFire[i].right;
					p1.y = transform.position.y + hbFire[i].top;
					p2.y = transform.position.y + hbFire[i].bottom;

					Gizmos.DrawLine(p1, p2);
				}
			}
		}

		if(walkRange.visible)
		{

			Gizmos.color = new Color(1f, 1f, 1f, 1f);

			p1.x = transform.position.x + walkRange.left;
			p2.x = transform.position.x + walkRange.right;
			p1.y = transform.position.y + walkRange.top;
			p2.y = transform.position.y + walkRange.top;

			Gizmos.DrawLine(p1, p2);

			p1.x = transform.position.x + walkRange.left;
			p2.x = transform.position.x + walkRange.right;
			p1.y = transform.position.y + walkRange.bottom;
			p2.y = transform.position.y + walkRange.bottom;

			Gizmos.DrawLine(p1, p2);

			p1.x = transform.position.x + walkRange.left;
			p2.x = transform.position.x + walkRange.left;
			p1.y = transform.position.y + walkRange.top;
			p2.y = transform.position.y + walkRange.bottom;

			Gizmos.DrawLine(p1, p2);

			p1.x = transform.position.x + walkRange.right;
			p2.x = transform.position.x + walkRange.right;
			p1.y = transform.position.y + walkRange.top;
			p2.y = transform.position.y + walkRange.bottom;

			Gizmos.DrawLine(p1, p2);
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
		Vector3 lastPos = position;

		// The solid box's right half-width keeps the block's edge inside walkRange. Example:
		// walkRange.right 200 with hbSolid.right 32 stops the centre at start.x + 168, and the
		// same 32 is added on the left end.
		float moveOffset = hbSolid.right;

		if(pauseTimer <= 0)
		{
			
			if(direction == FPDirection.FACING_RIGHT)
			{
				fireAnimator[FIRE_TOPLEFT].Play("flame_on");
				fireAnimator[FIRE_BOTTOMLEFT].Play("flame_on");
				hbFire[FIRE_TOPLEFT].enabled = true;
				hbFire[FIRE_BOTTOMLEFT].enabled = true;
				position.x += moveSpeed * FPStage.deltaTime;

				dustTimer += FPStage.deltaTime;

				
				// Every 5 time units, dust leaves the lit nozzles at -5 + moveSpeed, so it trails
				// at 5 relative to the wall (moveSpeed 2 gives -3).
				if(dustTimer >= 5)
				{
					dustTimer = 0;

					Dust topLeft = (Dust)(FPStage.CreateStageObject(Dust.classID, fireAnimator[FIRE_TOPLEFT].transform.position.x, fireAnimator[FIRE_TOPLEFT].transform.position.y));
					topLeft.parentObject = null;
					topLeft.velocity.x = -5 + moveSpeed;
					topLeft.velocity.y = 0;
					topLeft.xOffset = 0;
					topLeft.yOffset = 0;
					topLeft.scale = new Vector3(1,1,1);

					Dust bottomLeft = (Dust)(FPStage.CreateStageObject(Dust.classID, fireAnimator[FIRE_BOTTOMLEFT].transform.position.x, fireAnimator[FIRE_BOTTOMLEFT].transform.position.y));
					bottomLeft.parentObject = null;
					bottomLeft.velocity.x = -5 + moveSpeed;
					bottomLeft.velocity.y = 0;
					bottomLeft.xOffset = 0;
					bottomLeft.yOffset = 0;
					bottomLeft.scale = new Vector3(1,1,1);
				}

				// Reaching the end clamps the position and starts the pause. Flames go out on the
				// next frame.
				if(position.x >= start.x + walkRange.right - moveOffset)
				{
					position.x = start.x + walkRange.right - moveOffset;
					pauseTimer = pauseDelay;

					FPAudio.PlaySfx(sfxStop);
				}
			}
			else
			{
				fireAnimator[FIRE_TOPRIGHT].Play("flame_on");
				fireAnimator[FIRE_BOTTOMRIGHT].Play("flame_on");
				hbFire[FIRE_TOPRIGHT].enabled = true;
				hbFire[FIRE_BOTTOMRIGHT].enabled = true;
				position.x -= moveSpeed * FPStage.deltaTime;

				dustTimer += FPStage.deltaTime;

				
				if(dustTimer >= 5)
				{
					dustTimer = 0;

					Dust topLeft = (Dust)(FPStage.CreateStageObject(Dust.classID, fireAnimator[FIRE_TOPRIGHT].transform.position.x, fireAnimator[FIRE_TOPRIGHT].transform.position.y));
					topLeft.parentObject = null;
					topLeft.velocity.x = 5 - moveSpeed;
					topLeft.velocity.y = 0;
					topLeft.xOffset = 0;
					topLeft.yOffset = 0;
					topLeft.scale = new Vector3(1,1,1);

					Dust bottomLeft = (Dust)(FPStage.CreateStageObject(Dust.classID, fireAnimator[FIRE_BOTTOMRIGHT].transform.position.x, fireAnimator[FIRE_BOTTOMRIGHT].transform.position.y));
					bottomLeft.parentObject = null;
					bottomLeft.velocity.x = 5 - moveSpeed;
					bottomLeft.velocity.y = 0;
					bottomLeft.xOffset = 0;
					bottomLeft.yOffset = 0;
					bottomLeft.scale = new Vector3(1,1,1);
				}

				if(position.x <= start.x + walkRange.left + moveOffset)
				{
					position.x = start.x + walkRange.left + moveOffset;
					pauseTimer = pauseDelay;

					FPAudio.PlaySfx(sfxStop);
				}
			}
		}
		else
		{
			fireAnimator[FIRE_TOPLEFT].Play("flame_off");
			fireAnimator[FIRE_BOTTOMLEFT].Play("flame_off");
			hbFire[FIRE_TOPLEFT].enabled = false;
			hbFire[FIRE_BOTTOMLEFT].enabled = false;
			fireAnimator[FIRE_TOPRIGHT].Play("flame_off");
			fireAnimator[FIRE_BOTTOMRIGHT].Play("flame_off");
			hbFire[FIRE_TOPRIGHT].enabled = false;
			hbFire[FIRE_BOTTOMRIGHT].enabled = false;
			pauseTimer -= FPStage.deltaTime;
			if(pauseTimer <= 0)
			{
				// The XOR with FACING_RIGHT switches the facing, and the new trailing pair is lit
				// at once so no frame passes unlit.
				direction = direction ^ FPDirection.FACING_RIGHT;

				if(direction == FPDirection.FACING_RIGHT)
				{
					fireAnimator[FIRE_TOPLEFT].Play("flame_on");
					fireAnimator[FIRE_BOTTOMLEFT].Play("flame_on");
					hbFire[FIRE_TOPLEFT].enabled = true;
					hbFire[FIRE_BOTTOMLEFT].enabled = true;
				}
				else
				{
					fireAnimator[FIRE_TOPRIGHT].Play("flame_on");
					fireAnimator[FIRE_BOTTOMRIGHT].Play("flame_on");
					hbFire[FIRE_TOPRIGHT].enabled = true;
					hbFire[FIRE_BOTTOMRIGHT].enabled = true;
				}

				FPAudio.PlaySfx(sfxStart);
			}
		}

		lastPos.x -= position.x;
		lastPos.y -= position.y;

		FPBaseObject nextObject = null;

		while(FPStage.ForEach(FPPlayer.classID, ref nextObject))
		{
			FPPlayer player = (FPPlayer)nextObject;

			// lastPos holds old minus new, so a player on the wall shifts with it and takes half
			// its motion as platform velocity.
			if(player.colliderGround == colliderPlatform)
			{
				player.position.x -= lastPos.x;
				player.position.y -= lastPos.y;
				player.currentPlatformVelocity = lastPos * -0.5f;
			}

			if(tag == "Terrain Solid" && player.state != player.State_KO)
			{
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
			// Each fire box that CheckOOBB reports touching the player adds 0.5 health damage per
			// frame when the player has no invincibility time, so two overlapping boxes add 1.0.
			if(hbFire.Length > 0)
			{
				for(int i = 0; i < hbFire.Length; i++)
				{

					if(FPCollision.CheckOOBB(this, hbFire[i], nextObject, player.hbTouch))
					{
						if(player.invincibilityTime <= 0)
						{
							player.healthDamage += 0.5f;
							player.damageType = FPResources.ELEMENT_FIRE;
							player.Action_HitSpark(this);
						}
					}
				}
			}
		}

		nextObject = null;

		while(FPStage.ForEach(ItemBox.classID, ref nextObject))
		{
			ItemBox item = (ItemBox)nextObject;

			for(int i = 0; i < hbFire.Length; i++)
			{
				// A box touched by fire is broken through BoxHit, and its solid box is disabled so
				// it stops colliding.
				if(FPCollision.CheckOOBB(this, hbFire[i], nextObject, item.hbSolid))
				{
					item.targetObject = null;
					item.BoxHit();
					item.hbSolid.enabled = false;
				}
			}
		}
	}
}
