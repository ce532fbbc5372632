/*
 * Runs a stationary enemy that alternates between a default state and a shooting state, timed by
 * `shootTimer`. In the default state it turns toward the nearest player after 30 time units and
 * starts shooting after 40 plus `waitTime`. The shooting state lasts 35 units, then plays the
 * swing animation and returns to default. While `hbAttack` is enabled in the default state, it
 * knocks players away and bats back projectiles of other factions, claiming them for its own.
 * Death happens in a single frame: debris, crystals, a core item and an explosion are spawned and
 * the object is destroyed.
 */
using System;
using UnityEngine;

public class Softballer : FPBaseEnemy
{
	/// <summary>
	/// Shared by every instance; Start sets it from FPStage.RegisterObjectType.
	/// </summary>
	public static int classID;
	
//	Settings:
	[Header("Softballer Settings")]
	public RuntimeAnimatorController projectileAnimator;
	public FPHitBox hbAttack;
	/// <summary>
	/// Extra delay added to the 40-unit threshold between shots.
	/// </summary>
	public float waitTime;
	
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxBatHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

//	Private variables:
	private Renderer render;
	/// <summary>
	/// Starts at 40, so the first shot comes after waitTime more units instead of a full cycle.
	/// </summary>
	private float shootTimer = 40;
	/// <summary>
	/// Launch speeds for Action_Baseball; the x speed is signed by facing.
	/// </summary>
	public float shotVelocityX = 7;
	public float shotVelocityY = 6;
	[HideInInspector]
	public Animator animator;
	
	private float flashTime;
	private bool flashing;
	
	/// <summary>
	/// Draws the outlines of the weakpoint (dark red) and attack (yellow-green) hitboxes in the
	/// editor, each as four edges offset from the transform position.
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
			Gizmos.color = new Color(0.75f, 1, 0, 1);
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
	/// Caches the animator and renderer, registers the type, then deactivates the game object, so
	/// Update does not run until something activates it again.
	/// </summary>
	void Start()
	{
		state = State_Default;
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;
		
		if (state != null)
			state();
		
		if (direction == FPDirection.FACING_LEFT) scale.x = -1;
		else scale.x = 1;
	}
	
	/// <summary>
	/// A kill sets State_Death, which runs on the next Update and destroys the enemy at once;
	/// invincibility 20 keeps DamageCheck from counting hits again before that.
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
	/// Checks the parent renderer on each call but swaps the material on the cached render, only
	/// when flashing starts or ends.
	/// </summary>
	void ShaderUpdate()
	{
		if (this != null)
		{
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				
				if (!flashing)
				{
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
						
					flashing = true;
				}
			}
			else if (flashing && GetComponentInParent<Renderer>() != null)
			{
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					
				flashing = false;
			}
		}
	}
	
//	States:
	void State_Default()
	{
		shootTimer += FPStage.deltaTime;
		// Facing is updated only after 30 units and not while frozen.
		if (shootTimer > 30 && frozen == false)
		{
			FPPlayer player = (FPPlayer)FPStage.FindNearestPlayer(this, 10000);
			if (player != null)
			{
				if (player.position.x < position.x)
				{
					direction = FPDirection.FACING_LEFT;
				}
				else
				{
					direction = FPDirection.FACING_RIGHT;
				}
			}
		}
		
		if (shootTimer > 40 + waitTime)
		{
			shootTimer = 0;
			animator.Play("Shooting");
			state = State_Shooting;
		}
		
		if (hbAttack.enabled)
		{
			FPBaseObject c = null;
			while (FPStage.ForEach(FPPlayer.classID, ref c))
			{
			    FPPlayer pl = (FPPlayer)c;
			    
			    if (FPCollision.CheckOOBB(this, hbAttack, c, pl.hbTouch) && pl.invincibilityTime <= 0)
			    {
					// A touching, non-invincible player takes 0.5 damage, at least 3 units of hit
					// stun, and is knocked off the ground at speed 8 in this enemy's facing
					// direction.
					pl.healthDamage += 0.5f;
					pl.Action_HitSpark(this);
					pl.hitStun = Mathf.Max(pl.hitStun, 3);
					pl.onGround = false;
					
					if (direction == FPDirection.FACING_RIGHT)
						pl.velocity.x = 8;
					else
						pl.velocity.x = -8;
					
					FPAudio.PlaySfx(sfxBatHit);
					continue;
			    }
			}
			
			c = null;
			while (FPStage.ForEach(ProjectileBasic.classID, ref c))
			{
			    ProjectileBasic proj = (ProjectileBasic)c;
			    
			    // Only projectiles of another faction are batted; taking over the faction stops
			    // the same ball from being batted again.
			    if (FPCollision.CheckOOBB(this, hbAttack, c, proj.hbTouch) && proj.faction != faction)
			    {
					// The spark sits three quarters of the way toward the projectile, jittered by
					// ±20: projectile x 100 and enemy x 0 give 75 plus the jitter.
					FPStage.CreateStageObject(HitSpark.classID, (proj.position.x * 3 + position.x) * 0.25f + UnityEngine.Random.Range(-20f, 20f), (proj.position.y * 3 + position.y) * 0.25f + UnityEngine.Random.Range(-20f, 20f));
				    // Straight-flying shots (zero gravity) have their vertical speed mirrored,
				    // while arcing ones are given 3 upward.
				    if(proj.gravityStrength == 0f)
				    {
				    	proj.velocity.y *= -1;
				    }
				    else
				    {
				    	proj.velocity.y = 3;
				    }
					if (direction == FPDirection.FACING_RIGHT)
						proj.velocity.x = 15;
					else
						proj.velocity.x = -15;
					
					proj.faction = faction;
					FPAudio.PlaySfx(sfxBatHit);
					continue;
			    }
			}
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Shooting()
	{
		// Shooting lasts 35 units; the timer is cleared on return, so the next shot again needs 40
		// plus waitTime.
		shootTimer += FPStage.deltaTime;
		if (shootTimer > 35)
		{
			shootTimer = 0;
			animator.Play("Swinging");
			state = State_Default;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Creates the ice-block sprites only once per freeze, stretched 1.2 times vertically, with the
	/// front block drawn at sorting order 3.
	/// </summary>
	void State_Frozen()
	{
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3(1, 1.2f, 1);
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3(1, 1.2f, 1);
			iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;
						
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Death()
	{
		// Fisher–Yates shuffle of the debris sprites; the int Random.Range excludes its upper
		// bound.
		for(int t = 0; t < debrisSprites.Length; t++)
		{
			Sprite sp = debrisSprites[t];
			int randomIndex = UnityEngine.Random.Range(t, debrisSprites.Length);
			debrisSprites[t] = debrisSprites[randomIndex];
			debrisSprites[randomIndex] = sp;
		}
			
		for(int t = 0; t < debrisSprites.Length; t++)
			Action_Debris(t);
		
		Action_ReleaseCrystals();
		
		// The core item inherits a fifth of the enemy's horizontal speed and is thrown up at 5.
		ItemCore it = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
		it.state = it.State_Released;
		it.velocity.x = velocity.x * 0.2f;
		it.velocity.y = 5;
		
		FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
		FPStage.DestroyStageObject(this);
		
		FPAudio.PlaySfx(sfxExplode);

		ShaderUpdate();
	}
	
	public void Action_Baseball()
	{
		// Spawns the ball 32 units above and 2 units ahead of the enemy, with the faction
		// "Baseball" and this enemy as parent.
		ProjectileBasic bf = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y + 32);
		bf.animatorController = projectileAnimator;
		bf.animator = bf.GetComponent<Animator>();
		bf.animator.runtimeAnimatorController = bf.animatorController;
		bf.direction = direction;
		bf.angle = 0;
		bf.velocity.y = shotVelocityY;
		bf.explodeType = FPExplodeType.EXPLOSION;
		bf.sfxExplode = sfxProjectileHit;
		
		bf.parentObject = this;
		bf.faction = "Baseball";
		
		if (direction == FPDirection.FACING_LEFT)
		{
			bf.position.x -= 2;
			bf.velocity.x = -shotVelocityX;
		}
		else
		{
			bf.position.x += 2;
			bf.velocity.x = shotVelocityX;
		}
		
		FPAudio.PlaySfx(sfxShoot);
	}
	
	void Action_Debris(int sprite)
	{
		Debris bf = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// With 4 sprites the base x speeds are -6, -2, 2 and 6, each jittered by ±8; vertical
		// speed drops by 0.75 of the horizontal size.
		bf.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length);
		bf.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(bf.velocity.x) * 0.75f;
		bf.gravityStrength = -0.7f;
		bf.debrisSprite = debrisSprites[sprite];
		bf.playSound = true;
	}
	
	void Action_ReleaseCrystals()
	{
		// Releases three crystals at 55, 90 and 125 degrees (0.017453292 converts degrees to
		// radians) at speed 5; 55 degrees gives about 2.87 across and 4.10 up.
		for(float t = 55; t <= 125; t += 35)
		{
			ItemCrystal c = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			c.state = c.State_Released;
			c.velocity.x = Mathf.Cos(t * 0.017453292f) * 5;
			c.velocity.y = Mathf.Sin(t * 0.017453292f) * 5;
		}
	}
}
