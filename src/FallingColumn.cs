/*
 * A column that starts falling once its trigger's genericTimer passes 60, optionally posting one
 * warning first. It falls at 16 units per time unit until it reaches startY + fallDistance, then
 * lands with shake and sound and switches to XY_RANGE activation. While the trigger timer is past
 * 60, it hits any FPBreakable its solid box overlaps and sets the trigger's hitStun. When tagged
 * "Terrain Solid", it also blocks players and crushes one pushed from below while that player
 * touches a wall or ground.
 */
using UnityEngine;

public class FallingColumn : FPBaseObject
{
	public static int classID;
	public FallingColumnTrigger parentObject;
	public FPCamera targetCamera;
	public float fallDistance;
	public FPHitBox hbSolid;
	public AudioClip sfxAlarm;
	public AudioClip[] sfxBreakTerrain;
	public AudioClip sfxHitGround;
	public bool giveWarning;
	public float warningDuration;
	[HideInInspector] public bool hasFallen;

	private float startY;
	private float hitStun;
	private float terrainSfxTimer;

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0.5f, 0, 1);
		Vector3 p1 = new Vector3();
		p1.z = 0;
		Vector3 p2 = new Vector3();
		p2.z = 1;

		p2.x = hbSolid.right - hbSolid.left;
		p2.y = hbSolid.top - hbSolid.bottom;

		// Draws the solid box at its landing spot, startY + fallDistance. Falling continues while
		// above that point, so a negative fallDistance places the spot below the start.
		p1.y = transform.position.y + (hbSolid.bottom + hbSolid.top) * 0.5f + fallDistance;
		p1.x = transform.position.x + (hbSolid.right + hbSolid.left) * 0.5f;

		Gizmos.DrawWireCube(p1, p2);
	}

	private void OnDrawGizmosSelected()
	{
		Vector3 p1 = new Vector3();
		p1.z = 0.0F;
		Vector3 p2 = new Vector3();
		p2.z = 0.0F;
		if (hbSolid.visible)
		{
			Gizmos.color = new Color(0.0F, 1f, 0.0F, 1f);
			p1.x = transform.position.x + hbSolid.left;
			p2.x = transform.position.x + hbSolid.right;
			p1.y = transform.position.y + hbSolid.top;
			p2.y = transform.position.y + hbSolid.top;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbSolid.left;
			p2.x = transform.position.x + hbSolid.right;
			p1.y = transform.position.y + hbSolid.bottom;
			p2.y = transform.position.y + hbSolid.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbSolid.left;
			p2.x = transform.position.x + hbSolid.left;
			p1.y = transform.position.y + hbSolid.top;
			p2.y = transform.position.y + hbSolid.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbSolid.right;
			p2.x = transform.position.x + hbSolid.right;
			p1.y = transform.position.y + hbSolid.top;
			p2.y = transform.position.y + hbSolid.bottom;
			Gizmos.DrawLine(p1, p2);
		}
	}

	private void Start()
	{
		startY = transform.position.y;

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		if (parentObject != null)
		{
			if (parentObject.genericTimer > 60f)
			{
				if (giveWarning)
				{
					// The warning sits 64 units right of the column, covers 256 by 360, marks only
					// its top edge and follows the column at the same offset. Clearing giveWarning
					// makes it appear once.
					Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x + 64f, position.y);
					warning.parentObject = this;
					warning.warningBoxSize.x = 256;
					warning.warningBoxSize.y = 360;
					warning.top = true;
					warning.left = false;
					warning.right = false;
					warning.bottom = false;
					warning.duration = warningDuration;
					warning.snapToParent = true;
					warning.parentOffset.x = 64;
					warning.parentOffset.y = 0;
					giveWarning = false;
					FPAudio.PlaySfx(sfxAlarm);
				}
				if (position.y > startY + fallDistance)
				{
					// For example, a fallDistance of -320 is covered in 20 time units.
					velocity.y = -16;
					position.y += velocity.y * FPStage.deltaTime;
				}
				else if (position.y <= startY + fallDistance)
				{
					// Landing effects run only while activation is still ALWAYS_ACTIVE. Switching
					// to XY_RANGE below makes them happen once.
					if (activationMode == FPActivationMode.ALWAYS_ACTIVE)
					{
						position.y = startY + fallDistance;
						velocity.y = 0;
						activationMode = FPActivationMode.XY_RANGE;
						if (targetCamera != null)
						{
							targetCamera.targetPlayer.screenShake = Mathf.Max(targetCamera.targetPlayer.screenShake, 30f);
						}
						FPAudio.PlaySfx(sfxHitGround);
						hasFallen = true;
					}
				}

				if (terrainSfxTimer > 0)
				{
					terrainSfxTimer -= FPStage.deltaTime;
				}

				FPBaseObject currentObject = null;
				currentObject = null;
				while (FPStage.ForEach(FPBreakable.classID, ref currentObject))
				{
					FPBreakable obj = (FPBreakable)currentObject;

					if (FPCollision.CheckOOBB(this, hbSolid, currentObject, obj.hbSolid))
					{
						obj.Hit();
						parentObject.hitStun = 3f;
						if (terrainSfxTimer <= 0)
						{
							// Limits the break sound to once per 6 time units however many pieces
							// are hit.
							terrainSfxTimer = 6;
							FPAudio.PlaySfx(sfxBreakTerrain[Random.Range(0, sfxBreakTerrain.Length)]);
						}
					}
				}
			}
		}
		if (tag == "Terrain Solid")
		{
			// The solid test uses the position one velocity step ahead. The subtraction at the end
			// of this block restores the real position.
			position.y += velocity.y * FPStage.deltaTime;
			FPBaseObject currentObject = null;
			while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
			{
				FPPlayer p = (FPPlayer)currentObject;

				// Knocked-out players pass through untouched.
				if (p.state != p.State_KO)
				{
					switch (FPCollision.SolidAABB(this, hbSolid, currentObject, p.hbTouch))
					{
						case 1: //collided on top
							p.onGround = true;
							p.groundAngle = 0;
							p.mustRotate = true;
							p.velocity.y = 0f;
							break;
						case 2: //collided to the left
							p.groundVel = 0;
							p.velocity.x = 0;
							break;
						case 3: //collided to the right
							p.groundVel = 0;
							p.velocity.x = 0;
							break;
						case 4: //collided on the bottom
							if (p.velocity.y > 0)
							{
								p.velocity.y = 0;
							}
							// A bottom hit while the player is also against a wall or ground is a
							// crush: health drops to zero and the hurt action runs.
							if (p.colliderWall != null || p.colliderGround != null)
							{
								p.health = 0f;
								p.Action_Hurt();
							}
							break;
					}
				}
			}
			position.y -= velocity.y * FPStage.deltaTime;
		}
	}
}
