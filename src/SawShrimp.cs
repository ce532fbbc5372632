/*
 * Runs a ground enemy through idle, charge and brake states held in the `state` delegate, which
 * Update calls each frame once stage objects are registered. Idle waits more than 3 time units and
 * for its animation to finish; charge speeds up toward `chargeSpeed`, hurts touching players and
 * bounces off walls; after `chargeTime` on the ground, brake slows it to zero, turns it toward the
 * nearest player and goes back to idle. `genericTimer` is shared by these three states and reset
 * at each hand-off. Damage can send it to frozen or death, and death ends in debris and removal
 * when it hits terrain.
 */
using System;
using UnityEngine;

public class SawShrimp : FPBase360Enemy
{
	/// <summary>
	/// Shared by every instance; Start sets it from FPStage.RegisterObjectType and copies it into
	/// objectID.
	/// </summary>
	public static int classID;
	
//	Settings:
	[Header("SawShrimp Settings")]
	public Renderer[] parts;
	/// <summary>
	/// When null, Update makes no splashes and inWater stays false, so the airborne charge always
	/// uses the full 0.375 gravity.
	/// </summary>
	public FPWaterSurface targetWaterSurface;
	public FPHitBox hbAttack;
	/// <summary>
	/// Upper bound on groundVel's size while charging; at 0.20 per time unit, a chargeSpeed of 6 is
	/// reached 30 units after starting from rest.
	/// </summary>
	public float chargeSpeed;
	/// <summary>
	/// Compared with genericTimer in State_Active; the stop only happens while onGround, so an
	/// airborne charge keeps going past this time.
	/// </summary>
	public float chargeTime;
	/// <summary>
	/// Gates RespawnCheck.
	/// </summary>
	public bool respawnEnabled;
	
	[Header("Sfx Settings")]
	public AudioClip sfxRev;
	public AudioClip sfxStop;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

//	Private variables:
	private float genericTimer;
	[HideInInspector]
	public Animator animator;
	
	/// <summary>
	/// Spawn point and facing, taken in Start and restored by RespawnCheck.
	/// </summary>
	private Vector2 start;
	private FPDirection startDirection;
	/// <summary>
	/// flashTime counts down while the flash material is shown; flashing records whether it is
	/// applied, so materials are swapped only on transitions.
	/// </summary>
	private float flashTime;
	private bool flashing;
	/// <summary>
	/// Set while the enemy is outside the expanded camera area; the next RespawnCheck inside that
	/// area consumes it and resets the enemy.
	/// </summary>
	private bool readyToReset;
	private bool inWater;
		
	/// <summary>
	/// Draws the outlines of the weakpoint (dark red) and attack (orange) hitboxes in the editor,
	/// each as four edges offset from the transform position.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector3 t1;
		t1.z = 0;
		Vector3 t2;
		t2.z = 0;
		
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			t1.x = transform.position.x + hbWeakpoint.left; t2.x = transform.position.x + hbWeakpoint.right;
			t1.y = transform.position.y + hbWeakpoint.top; t2.y = transform.position.y + hbWeakpoint.top;
			
			Gizmos.DrawLine(t1, t2);
			
			t1.x = transform.position.x + hbWeakpoint.left; t2.x = transform.position.x + hbWeakpoint.right;
			t1.y = transform.position.y + hbWeakpoint.bottom; t2.y = transform.position.y + hbWeakpoint.bottom;
			
			Gizmos.DrawLine(t1, t2);

			t1.x = transform.position.x + hbWeakpoint.left; t2.x = transform.position.x + hbWeakpoint.left;
			t1.y = transform.position.y + hbWeakpoint.top; t2.y = transform.position.y + hbWeakpoint.bottom;
			
			Gizmos.DrawLine(t1, t2);
			
			t1.x = transform.position.x + hbWeakpoint.right; t2.x = transform.position.x + hbWeakpoint.right;
			t1.y = transform.position.y + hbWeakpoint.top; t2.y = transform.position.y + hbWeakpoint.bottom;
			
			Gizmos.DrawLine(t1, t2);
		}
		
		if (hbAttack.visible)
		{
			Gizmos.color = new Color(1, 0.5f, 0, 1);
			t1.x = transform.position.x + hbAttack.left; t2.x = transform.position.x + hbAttack.right;
			t1.y = transform.position.y + hbAttack.top; t2.y = transform.position.y + hbAttack.top;
			
			Gizmos.DrawLine(t1, t2);
			
			t1.x = transform.position.x + hbAttack.left; t2.x = transform.position.x + hbAttack.right;
			t1.y = transform.position.y + hbAttack.bottom; t2.y = transform.position.y + hbAttack.bottom;
			
			Gizmos.DrawLine(t1, t2);

			t1.x = transform.position.x + hbAttack.left; t2.x = transform.position.x + hbAttack.left;
			t1.y = transform.position.y + hbAttack.top; t2.y = transform.position.y + hbAttack.bottom;
			
			Gizmos.DrawLine(t1, t2);
			
			t1.x = transform.position.x + hbAttack.right; t2.x = transform.position.x + hbAttack.right;
			t1.y = transform.position.y + hbAttack.top; t2.y = transform.position.y + hbAttack.bottom;
			
			Gizmos.DrawLine(t1, t2);
		}
	}
	
	/// <summary>
	/// Captures the spawn position and facing before base.Start, then registers the type so FPStage
	/// can find instances by classID.
	/// </summary>
	void Start()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;
		startDirection = direction;
		
		state = State_Default;
		animator = GetComponent<Animator>();
		
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}
	
	void Update()
	{
		// Invincibility counts down here, whatever the current state.
		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;
			
		if (FPStage.objectsRegistered && state != null)
			state();
			
		if (direction == FPDirection.FACING_LEFT) scale.x = -1;
		else scale.x = 1;
		
		// Water crossings are checked only outside the idle state, by comparing position.y with
		// the surface's y.
		if (targetWaterSurface != null && state != State_Default)
		{
			if (inWater && position.y > targetWaterSurface.transform.position.y)
			{
				inWater = false;
				targetWaterSurface.CreateSplash(position.x, -24);
				FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
			}
			else if (!inWater && position.y < targetWaterSurface.transform.position.y)
			{
				inWater          = true;
				targetWaterSurface.CreateSplash(position.x,  24);
				FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
				// Zeroing the fall speed on entry lets the weaker water gravity in State_Active
				// build up again from rest.
				velocity.y = 0;
			}
		}
	}
	
	/// <summary>
	/// Applies DamageCheck's result: a hit flashes for 2 units; a kill switches to State_Death,
	/// keeps the object active so the death fall runs off screen, and grants 20 units of
	/// invincibility; a freeze sets health to 1 and pauses the animator.
	/// </summary>
	void InteractWithObjects()
	{
		int damage = DamageCheck();
		if (damage == DAMAGED)
		{
			flashTime = 2;
		}
		else if (damage == KILLED)
		{
			flashTime = 2;
			animator.Play("Destroyed");
			FPAudio.PlaySfx(sfxKO);
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			invincibility = 20;
		}
		else if (damage == FROZEN)
		{
			health = 1;
			state = State_Frozen;
			animator.speed = 0;
		}
	}
	
	/// <summary>
	/// Swaps the material on every renderer in parts only when flashing starts or ends; with an
	/// empty parts array neither branch runs and flashTime never counts down.
	/// </summary>
	void ShaderUpdate()
	{
		if (this != null)
		{
			if (flashTime > 0 && parts.Length > 0)
			{
				flashTime -= FPStage.deltaTime;
				
				if (!flashing)
				{
					for(int p = 0; p < parts.Length; p++)
						parts[p].material = FPResources.material[FPResources.MATERIAL_FLASH];
						
					flashing = true;
				}
			}
			else if (flashing && parts.Length > 0)
			{
				for(int p = 0; p < parts.Length; p++)
					parts[p].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					
				flashing = false;
			}
		}
	}
	
//	States:
	void State_Default()
	{
		// Idle: holds still on the ground, and once genericTimer passes 3 and the current
		// animation has played through (normalizedTime >= 1) hands off to State_Active with the
		// timer cleared.
		animator.Play("Default");
		hbAttack.enabled = false;
		
		genericTimer += FPStage.deltaTime;
		if (onGround)
			groundVel = 0;
		
		if (genericTimer > 3)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				state = State_Active;
				genericTimer = 0;
			}
		}
		
		InteractWithObjects();
		ShaderUpdate();
		Process360Movement();
		
		// Tilts the sprite to match the slope it stands on.
		angle = groundAngle;
	}
	
	void State_Active()
	{
		InteractWithObjects();
		ShaderUpdate();
		animator.Play("Move");
		hbAttack.enabled = true;
		
		if (onGround)
		{
			// Grows speed by 0.20 per time unit in the facing direction, clamped at plus or minus
			// chargeSpeed.
			if (direction == FPDirection.FACING_RIGHT)
				groundVel = Mathf.Min(groundVel + 0.20f * FPStage.deltaTime, chargeSpeed);
			else
				groundVel = Mathf.Max(groundVel - 0.20f * FPStage.deltaTime, -chargeSpeed);
		}
		
		Process360Movement();
		angle = groundAngle;
		
		// On a wall, reverses the speed held in prevGroundVel and flips facing by toggling the
		// lowest bit of the enum, which relies on the two facings differing only in that bit.
		if (colliderWall != null)
		{
			groundVel = -prevGroundVel ;
			direction = (FPDirection)((int)direction ^ 1);
		}
		
		// Airborne motion is integrated here, with half gravity (0.1875) while in water.
		if (onGround)
		{
			velocity.y = 0;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			
			if (inWater)
				velocity.y -= 0.1875f * FPStage.deltaTime;
			else
				velocity.y -= 0.375f * FPStage.deltaTime;
		}
		
		// Each player whose hbTouch overlaps hbAttack and who is not invincible takes 0.5 damage,
		// metal element, knockback of 70% of this enemy's horizontal speed and 5 upward.
		FPBaseObject c = null;
		while (FPStage.ForEach(FPPlayer.classID, ref c))
		{
		    FPPlayer pl = (FPPlayer)c;
		    
		    if (FPCollision.CheckOOBB(this, hbAttack, c, pl.hbTouch) && pl.invincibilityTime <= 0)
		    {
				pl.healthDamage += 0.5f;
				pl.damageType = FPResources.ELEMENT_METAL;
				(pl).hurtKnockbackX = velocity.x * 0.7f;
				(pl).hurtKnockbackY = 5;
				(pl).Action_HitSpark(this);
				continue;
		    }
		}
		
		// Spawns dust while genericTimer modulo 3 is under 1, so during the first third of each
		// 3-unit cycle: at 6.2 the remainder 0.2 spawns, at 4.5 the remainder 1.5 does not. The -5
		// x speed is flipped when facing left, so dust always flies behind the enemy.
		if((genericTimer % 3f) < 1f)
		{
			
			Dust bf = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y - 16);
			bf.parentObject = null;
			bf.velocity = new Vector2(-5, 2);
			if (direction == FPDirection.FACING_LEFT)
				bf.velocity.x *= -1;
			bf.scale = new Vector3(1, 1, 1);
			bf.xOffset = 0;
			bf.yOffset = -16;
			
		}
		
		genericTimer += FPStage.deltaTime;
		if (onGround && genericTimer >= chargeTime)
		{
			animator.Play("Stop");
			state = State_Stop;
			genericTimer = 0;
		}
		
		// Only the charge and brake states call this, so an idle enemy is never reset.
		RespawnCheck();
	}
	
	/// <summary>
	/// Brake: slows groundVel by 0.30 per time unit toward zero without overshooting. After 3 units
	/// and a finished animation it faces the nearest player within 5000 (keeping its facing when
	/// level with them) and returns to idle.
	/// </summary>
	void State_Stop()
	{
		hbAttack.enabled = false;
		
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 3)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				FPPlayer player = (FPPlayer)FPStage.FindNearestPlayer(this, 5000);

				if (player != null)
				{
					if (position.x > player.position.x)
					{
						direction = FPDirection.FACING_LEFT;
					}
					else if (position.x < player.position.x)
					{
						direction = FPDirection.FACING_RIGHT;
					}
				}
				state = State_Default;
				groundVel = 0;
				genericTimer = 0;
			}
		}
		
		if (onGround)
		{
			if (direction == FPDirection.FACING_RIGHT)
				groundVel = Mathf.Max(groundVel - 0.30f * FPStage.deltaTime, 0);
			else
				groundVel = Mathf.Min(groundVel + 0.30f * FPStage.deltaTime, 0);
		}
		
		InteractWithObjects();
		ShaderUpdate();
		Process360Movement();
		angle = groundAngle;
		
		RespawnCheck();
	}
	
	/// <summary>
	/// The frozen flag makes the two ice-block sprites get created only once per freeze; no
	/// movement runs while frozen.
	/// </summary>
	void State_Frozen()
	{
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 20;
			iceBlockBack.zOffset = 8;
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 20;
						
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Death fall: ballistic motion under 0.3 gravity while spinning by deathSpinSpeed. Further
	/// hits only re-flash it, and a freeze still works.
	/// </summary>
	void State_Death()
	{
		animator.Play("KO");
		velocity.y -= 0.3f * FPStage.deltaTime;
		
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		angle -= deathSpinSpeed;
		
		int damage = DamageCheck();
		if (damage == KILLED)
		{
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);
			frozen = false;
		}
		else if (damage == FROZEN)
		{
			health = 1;
			state = State_Frozen;
			animator.speed = 0;
		}
		
		// On touching terrain within radius 24, scatters debris, spawns a shade and an explosion,
		// and removes the enemy.
		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			// Fisher–Yates shuffle; Random.Range with ints excludes its upper bound, so each slot
			// swaps with one at or after it.
			for(int t = 0; t < debrisSprites.Length; t++)
			{
				Sprite sp = debrisSprites[t];
				int randomIndex = UnityEngine.Random.Range(t, debrisSprites.Length);
				debrisSprites[t] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = sp;
			}
			for(int t = 0; t < debrisSprites.Length; t++)
				Action_Debris(t);
			
			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			
			FPAudio.PlaySfx(sfxExplode);
		}

		ShaderUpdate();
	}
	
	/// <summary>
	/// Spreads debris by index: with 4 sprites the base x speeds are -6, -2, 2 and 6, each jittered
	/// by up to ±8. Vertical speed is 8 to 20 minus 0.75 of the horizontal size, so wider pieces
	/// fly lower. Screen shake is raised to at least 10.
	/// </summary>
	void Action_Debris(int sprite)
	{
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		Debris bf = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		bf.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length);
		bf.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(bf.velocity.x) * 0.75f;
		bf.gravityStrength = -0.7f;
		bf.debrisSprite = debrisSprites[sprite];
		bf.playSound = true;
	}
	
	public void Action_ChangeDirection()
	{
		// Same lowest-bit toggle used for the wall bounce.
		direction = (FPDirection)((int)direction ^ 1);
	}
	
	/// <summary>
	/// The area is the camera bounds widened by activationRange less 40 on each side; with camera
	/// left 0 and activationRange.x 100, x below -60 counts as outside. Leaving marks readyToReset,
	/// and the first check back inside teleports the enemy to its start, restores its facing,
	/// clears its angle and returns it to idle.
	/// </summary>
	void RespawnCheck()
	{
		if (respawnEnabled)
		{
			float left   = FPCamera.stageCamera.left;
			float right  = FPCamera.stageCamera.right;
			float top    = FPCamera.stageCamera.top;
			float bottom = FPCamera.stageCamera.bottom;
			
			if (position.x < left - activationRange.x + 40 || position.x > right + activationRange.x - 40 ||
				position.y > top + activationRange.y - 40  || position.y < bottom - activationRange.y + 40)
				readyToReset = true;
			else if (readyToReset)
			{
				readyToReset = false;
				position.x = start.x;
				position.y = start.y;
				direction = startDirection;
				angle = 0;
				state = State_Default;
			}
		}
	}
}
