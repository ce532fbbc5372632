/*
 * Drives a flame cannon that lowers into place, sweeps sideways with a flame hitbox below it, then
 * rises and returns to its start. Update checks whether the cannon is near the camera and runs the
 * current state. It then moves players resting on, against or under the cannon by that state's
 * displacement. When tagged Terrain Solid, it also pushes players out of its box. The damage
 * hitbox is enabled on entering State_Move and disabled when the sweep ends.
 */
using System;
using UnityEngine;

public class ASFlameCannon : FPBaseObject
{
	public static int classID = 0;
	public FPObjectState state;
    [Header("Flame Cannon Settings")]
    public FPHitBox hbTouch;
	public float startDelay;
	public float offset;
	public float moveSpeed;
	public float distance;
	public Sprite particle;
	public GameObject flameSprites;
	public bool deactivateAtEnd;

	[Header("Sfx Settings")]
	public float soundRange;
	private bool playSounds;
	public AudioClip sfxCannon;

	private Vector2 start;
	private Collider2D colliderPlatform;
	private FPHitBox hbSolid;

	private AudioSource audioChannel;
	
	private float particleTimer;
	private float genericTimer;
	private float soundTimer;
	private float flameOffset;
	private float flameHeight;

	private void OnDrawGizmosSelected()
	{
		Vector3 start;
		start.z = 0;
		Vector3 end;
		end.z = 0;

		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0, 1, 0, 1);
			start.x = base.transform.position.x + hbTouch.left;
			end.x = base.transform.position.x + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.top;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbTouch.left;
			end.x = base.transform.position.x + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.bottom;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbTouch.left;
			end.x = base.transform.position.x + hbTouch.left;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbTouch.right;
			end.x = base.transform.position.x + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
		}

		//Draw line showing where the cannon will be when it starts
		if (offset > 60)
		{
			Gizmos.color = new Color(1, 1, 1, 1);
			// The editor box shows the pre-advanced start: offset 100 with moveSpeed 2 is drawn 80
			// units along x.
			float startX = base.transform.position.x + ((this.offset - 60) * moveSpeed);
			start.x = startX + hbTouch.left;
			end.x = startX + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.top;
			Gizmos.DrawLine(start, end);
			start.x = startX + hbTouch.left;
			end.x = startX + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.bottom;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			start.x = startX + hbTouch.left;
			end.x = startX + hbTouch.left;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			start.x = startX + hbTouch.right;
			end.x = startX + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
		}
	}

    // Start is called before the first frame update
    void Start()
    {
		//Create audio source object--------------------------------------
		GameObject audio = new GameObject("ASFlameCannonAudioSource");
		audio.transform.parent = this.gameObject.transform;
		audioChannel = audio.AddComponent<AudioSource>();
		audioChannel.clip = sfxCannon;
		audioChannel.playOnAwake = false;
		//----------------------------------------------------------------

		flameSprites.SetActive(false);
		// The configured bottom edge is the flame's full length, and State_Move shortens it from
		// this value each frame.
		flameHeight = hbTouch.bottom;
		// start is 96 above the placed spot. The cannon begins there and lowers to the placed
		// height before moving.
		start = new Vector2(transform.position.x, transform.position.y + 96);
		position = start;
		state = State_Appear;
		colliderPlatform = GetComponent<Collider2D>();
		if (tag == "Terrain Solid")
        {

			BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
			// hbSolid copies the BoxCollider2D bounds in local units and is later used to push
			// players out.
			hbSolid.top = boxCollider.size.y * 0.5f + boxCollider.offset.y;
			hbSolid.bottom = boxCollider.size.y * -0.5f + boxCollider.offset.y;
			hbSolid.right = boxCollider.size.x * 0.5f + boxCollider.offset.x;
			hbSolid.left = boxCollider.size.x * -0.5f + boxCollider.offset.x;
			hbSolid.enabled = true;
		}

		//Move cannon forward if necessary
		genericTimer += Mathf.Min(offset, 60);
		// Up to 60 of offset counts toward startDelay, and the rest advances x by moveSpeed per
		// unit. Offset 100 with moveSpeed 2 gives a 60-unit head start on the timer and 80 units
		// of x.
		position.x += Mathf.Max(offset - 60, 0) * moveSpeed;
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		

		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 0);
		objectID = classID;
		this.gameObject.SetActive(false);
	}

    // Update is called once per frame
    void Update()
    {
		// playSounds is true inside the camera rectangle widened by soundRange on every side.
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange
		&& position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
        {
			playSounds = true;
		}
		else
        {
			playSounds = false;
        }

		audioChannel.volume = FPSaveManager.volumeSfx;

		// After the state runs, pos becomes the old position minus the new one, the negative of
		// this frame's motion.
		Vector2 pos = position;
		if (state != null)
			state();
		pos.x -= position.x;
		pos.y -= position.y;

		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer fpPlayer = (FPPlayer)player;

			//Pushing Both Way
			if (fpPlayer.colliderGround == colliderPlatform)
			{
				// Standing riders follow both axes and get half the motion as platform velocity.
				// Players against a side follow only x, and those under the cannon follow only y.
				fpPlayer.position.x -= pos.x;
				fpPlayer.position.y -= pos.y;
				fpPlayer.currentPlatformVelocity = pos * -0.5f;
			}
			else if (fpPlayer.colliderWall == colliderPlatform)
			{
				fpPlayer.position.x -= pos.x;
			}
			else if (fpPlayer.colliderRoof == colliderPlatform)
			{
				fpPlayer.position.y -= pos.y;
			}
			
			//Solid
			if (tag == "Terrain Solid" && fpPlayer.state != fpPlayer.State_KO)
            {
				// KO'd players pass through. Landing on top zeroes vertical speed, hitting a side
				// zeroes horizontal speed, and hitting from below removes only upward speed.
				switch (FPCollision.SolidAABB(this, hbSolid, player, fpPlayer.hbTouch))
				{
					case 1: //Up
						fpPlayer.onGround = true;
						fpPlayer.groundAngle = 0;
						fpPlayer.mustRotate = true;
						fpPlayer.velocity.y = 0;
						break;
					case 2: //Left
					case 3: //Right
						fpPlayer.groundVel = 0;
						fpPlayer.velocity.x = 0;
						break;
					case 4: //Down
						if (fpPlayer.velocity.y > 0)
							fpPlayer.velocity.y = 0;
						break;
				}
            }
		}
	}

	void State_Appear()
	{
		SmokeParticles();
		
		// Lowering at 3 per unit reaches the placed height after 32 units. The sweep starts only
		// when genericTimer reaches startDelay, snapping to that height if the cannon is still
		// descending.
		position.y = Mathf.Max(position.y - 3 * FPStage.deltaTime, start.y - 96);
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= startDelay)
		{
			position.y = start.y - 96;
			
			genericTimer = 0;
			hbTouch.enabled = true;
			state = State_Move;
		}
	}
	void State_Move()
	{
		// The sign of distance picks the end test, so moveSpeed needs the same sign for the sweep
		// to end. On arrival, x clamps to the end point and the timers reset.
		position.x += moveSpeed * FPStage.deltaTime;
		//Go back to start
		if ((distance > 0 && position.x >= start.x + distance) ||
			distance < 0 && position.x <= start.x + distance)
		{
			position.x = start.x + distance;
			genericTimer = 0;
			particleTimer = 0;
			soundTimer = 0;
			flameSprites.SetActive(false);
			hbTouch.enabled = false;
			state = State_Hide;
			return;
		}
		
		particleTimer += FPStage.deltaTime;
		if (particleTimer >= 2)
		{
			particleTimer = 0;
			// Every 2 units, two particles leave the flame's lower edge at 45 and 135 degrees past
			// the cannon's rotation. They have speeds 4 and 8, up to 3 of jitter, and negative
			// gravity.
			Glass glassParticle = (Glass)FPStage.CreateStageObject(Glass.classID, position.x, position.y + hbTouch.bottom);
			glassParticle.velocity.x = Mathf.Cos((transform.eulerAngles.z + 45) * Mathf.Deg2Rad) * 4 + UnityEngine.Random.Range(-3f, 3f);
			glassParticle.velocity.y = Mathf.Sin((transform.eulerAngles.z + 45) * Mathf.Deg2Rad) * 4 + UnityEngine.Random.Range(-3f, 3f);
			glassParticle.gravityStrength = -0.7f;
			glassParticle.debrisSprite = particle;

			Glass glassParticle2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x, position.y + hbTouch.bottom);
			glassParticle2.velocity.x = Mathf.Cos((transform.eulerAngles.z + 135) * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(-3f, 3f);
			glassParticle2.velocity.y = Mathf.Sin((transform.eulerAngles.z + 135) * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(-3f, 3f);
			glassParticle2.gravityStrength = -0.7f;
			glassParticle2.debrisSprite = particle;
		}

		if (playSounds && FPStage.state == FPStageState.STATE_RUNNING)
        {
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 4);
			soundTimer += FPStage.frame;
			// After each play, soundTimer is set to minus 60 times the clip length in seconds, and
			// the clip restarts once the timer climbs back to zero.
			if (soundTimer >= 0)
			{
				soundTimer = sfxCannon.length * -60;
				audioChannel.Play();
			}
		}

		//Flame logic-------------------------------
		flameOffset = 0;
		// Restores the full flame before the overlap tests, so a blocker that shortened the flame
		// last frame is still detected.
		hbTouch.bottom = flameHeight;
		//Check for door key
		FPBaseObject blockDoorKey = null;
		if (FPStage.FindObjectType("ASBlockDoorKey") > -1)
		{
			while (FPStage.ForEach(ASBlockDoorKey.classID, ref blockDoorKey))
			{
				ASBlockDoorKey doorKey = (ASBlockDoorKey)blockDoorKey;
				if (FPCollision.CheckOOBB(this, hbTouch, blockDoorKey, doorKey.hbSolid))
				{
					// Example: with the cannon at y 500, flameHeight -200 and the key top at 350,
					// flameOffset is -82. That puts the flame's lower edge at 382, 32 above the
					// key.
					flameOffset = position.y + flameHeight - (doorKey.position.y + doorKey.hbSolid.top) - 32;
				}
			}
		}

		//Check for shield
		blockDoorKey = null;
		// The shield pass runs after the key pass, so an overlapping shield's 16-unit gap replaces
		// the key result. Among objects of one type, the last overlap wins.
		while (FPStage.ForEach(MillaShield.classID, ref blockDoorKey))
		{
			MillaShield shield = (MillaShield)blockDoorKey;
			if (FPCollision.CheckOOBB(this, hbTouch, blockDoorKey, shield.hbBlock))
			{
				flameOffset = position.y + flameHeight - (shield.position.y + shield.hbBlock.top) - 16;
			}
		}

		//Apply flame visuals
		hbTouch.bottom = flameHeight - flameOffset;
		// The sprites shift by the same amount as the hitbox edge, 82 up in the example above.
		flameSprites.transform.localPosition = new Vector3(flameSprites.transform.localPosition.x, -flameOffset, flameSprites.transform.localPosition.z);
		flameSprites.SetActive(true);
        //-------------------------------------------
        FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer fpPlayer = (FPPlayer)player;
			// Players pressed against the cannon's side are not burned.
			if (FPCollision.CheckOOBB(this, hbTouch, player, fpPlayer.hbTouch) && fpPlayer.colliderWall != colliderPlatform)
			{
				if (fpPlayer.invincibilityTime <= 0)
                {
					fpPlayer.damageType = FPResources.ELEMENT_FIRE;
					if (fpPlayer.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD)
						fpPlayer.hitStun = 3;
					// Vector2.Angle is unsigned, 0 to 180. A player directly right gets knockback
					// (-5, 3), and one directly above gets about (0, -2).
					fpPlayer.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fpPlayer.position - position)) * (-5);
					fpPlayer.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fpPlayer.position - position)) * (-5) + 3;
					fpPlayer.healthDamage += 1;
					fpPlayer.Action_HitSpark(this);
				}
				else if (fpPlayer.state == fpPlayer.State_Hurt && fpPlayer.invincibilityTime <= 54)
				{
					// A player already hurt with invincibility at 54 or less keeps taking 0.1
					// damage. Zeroing invincibility lets the flame hit again next frame.
					fpPlayer.damageType = FPResources.ELEMENT_FIRE;
					if (fpPlayer.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD)
						fpPlayer.hitStun = 3;
					fpPlayer.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fpPlayer.position - position)) * (-5);
					fpPlayer.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fpPlayer.position - position)) * (-5) + 3;
					fpPlayer.healthDamage += 0.1f;
					fpPlayer.invincibilityTime = 0;
					fpPlayer.Action_HitSpark(this);
				}
			}
		}
	}

	void State_Hide()
	{
		SmokeParticles();

		audioChannel.Stop();
		
		// Rises at 3 per unit back to start.y, then returns x to its start for the next appear.
		position.y = Mathf.Min(position.y + 3 * FPStage.deltaTime, start.y);
		if (position.y >= start.y)
		{
			position.x = start.x;
			state = State_Appear;
			
			// With deactivateAtEnd set, the cannon runs one sweep and then turns itself off.
			if (deactivateAtEnd)
            {
				activationMode = FPActivationMode.NEVER_ACTIVE;
				this.gameObject.SetActive(false);
			}
		}
	}

	void SmokeParticles()
	{
		// Shares particleTimer with State_Move, which clears it when the sweep ends. Each dust
		// puff spawns within 8 of center with a downward speed of 5 to 8.
		particleTimer += FPStage.deltaTime;
		if (particleTimer >= 2)
		{
			particleTimer = 0;
			Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + UnityEngine.Random.Range(-8f, 8f), position.y);
			dust.parentObject = null;
			dust.velocity.x = 0;
			dust.velocity.y = UnityEngine.Random.Range(-8f, -5f);
			dust.xOffset = 0;
			dust.yOffset = 0;
			dust.scale = new Vector3(1,1,1);
		}
	}
}
