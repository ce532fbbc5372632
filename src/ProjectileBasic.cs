/*
 * Moves a straight or ballistic projectile each Update and resolves what it touches. Players of
 * another faction take damage, a MillaShield of another faction reflects it and takes ownership,
 * and rockets of another faction trade collision flags with it. It ends by fuse time, by a hit
 * when destroyOnHit is set, or after a few updates pressed into terrain. CreateExplosion then
 * hides its sprite and spawns the effect explodeType names; for EGGBOMB that means twenty
 * PellerBomb objects. A positive timeBeforeCollisions set by the spawner postpones every collision
 * test.
 */
using UnityEngine;

public class ProjectileBasic : FPBaseObject
{
	public static int classID;
	
	[Header("Projectile Settings")]
	public string faction;
	public RuntimeAnimatorController animatorController;
	public FPExplodeType explodeType;
	public float explodeTimer = -1.0f;
	public float attackPower = 5.0f;
	public bool destroyOnHit;
	public float gravityStrength;

	public int sfxEnemyHit = FPAudio.SFX_HIT_MEDIUM;

	public bool ignoreTerrain;

	public FPHitBox hbTouch;
	public bool ignoreInvincibility = false;

	[HideInInspector]
	public FPBaseObject parentObject;

	[HideInInspector]
	public bool collision;

	private int terrainDelay;
	
	[HideInInspector]
	public Animator animator;

	[HideInInspector]
	public float timeBeforeCollisions;
	private float hitstun;

	private float timeToExplode;

	private bool playSounds;
	[Header("Sfx Settings")]
	public float soundRange;
	public AudioClip sfxExplode;

	// Use this for initialization
	void Start()
	{
		animator = GetComponent<Animator>();
		// The controller comes from animatorController; CreateExplosion clears it again to hide
		// the projectile.
		animator.runtimeAnimatorController = animatorController;

		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		collision = false;

		// Per-spawn reset. ignoreInvincibility is forced back to false here, so a spawner that
		// wants it must set it after creation. faction, explodeTimer and velocity are not touched
		// here and keep whatever the spawner assigns.
		timeToExplode = 0;
		if (GetComponent<SpriteRenderer>() != null)
		{
			GetComponent<SpriteRenderer>().sortingOrder = 2;
		}

		timeBeforeCollisions = 0;
		// z is pinned to 0 on each spawn.
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		ignoreInvincibility = false;
	}

	// Update is called once per frame
	void Update()
	{
		// Gravity is added to velocity before the position step, and both steps are scaled by
		// FPStage.deltaTime.
		velocity.y += gravityStrength * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// Facing is shown by mirroring scale.x; the sign of velocity is not consulted.
		if (direction == FPDirection.FACING_LEFT)
			scale.x = -1;
		else
			scale.x = 1;

		// Collision tests wait until timeBeforeCollisions has counted down to zero or below.
		if (timeBeforeCollisions > 0)
		{
			timeBeforeCollisions -= FPStage.deltaTime;
		}
		else
		{
			CollisionCheck();
		}
		
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange &&
			position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			playSounds = true;
		}
		else
		{
			playSounds = false;
		}

		// Any explodeTimer above -1 arms a fuse measured against timeToExplode. With explodeTimer
		// 0 the projectile bursts on its first Update; with 60 it bursts once the accumulated
		// deltaTime reaches 60.
		if (explodeTimer > -1)
		{
			timeToExplode += FPStage.deltaTime;
			if (timeToExplode >= explodeTimer)
			{
				CreateExplosion();
				FPStage.DestroyStageObject(this);
				return;
			}
		}
	}

	void CollisionCheck()
	{
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer tempPlayer = (FPPlayer)obj;
			if (FPCollision.CheckOOBB(this, hbTouch, obj, tempPlayer.hbTouch))
			{
				// The player's faction must differ; same-faction shots pass through without
				// effect.
				if (faction != tempPlayer.faction)
				{
					// Normal hits keep the larger of the pending damage and attackPower*0.1 (0.5
					// at the default 5), so several overlapping shots in one frame do not stack.
					if (!ignoreInvincibility && tempPlayer.invincibilityTime <= 0)
					{
						tempPlayer.healthDamage = Mathf.Max(tempPlayer.healthDamage, attackPower * 0.1f);
						tempPlayer.hurtKnockbackX = velocity.x * 0.5f;
					}
					else if (ignoreInvincibility)
					{
						// A hit with ignoreInvincibility on a vulnerable player also clears
						// superArmor, pushes the player with half the projectile's velocity and
						// sets hitStun 4 when guardTime is within
						// FPPlayer.GUARD_VULNERABILITY_PERIOD.
						if (tempPlayer.invincibilityTime <= 0)
						{
							tempPlayer.superArmor = false;
							if (tempPlayer.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD)
							{
								tempPlayer.hitStun = 4;
							}
							tempPlayer.velocity.x = velocity.x * 0.5f;
							tempPlayer.velocity.y = velocity.y * 0.5f;
							tempPlayer.healthDamage = Mathf.Max(tempPlayer.healthDamage, attackPower * 0.1f);
							tempPlayer.Action_HitSpark(this);
						}
						else if (tempPlayer.state == tempPlayer.State_Hurt || tempPlayer.state == tempPlayer.State_Ground || tempPlayer.state == tempPlayer.State_InAir)
						{
							// An invincible player is still hit in State_Hurt, State_Ground or
							// State_InAir when invincibilityTime is at most 57. That hit adds a
							// flat 0.1 and zeroes invincibilityTime.
							if (tempPlayer.invincibilityTime <= 57)
							{
								tempPlayer.superArmor = false;
								if (tempPlayer.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD)
								{
									tempPlayer.hitStun = 4;
								}
								tempPlayer.velocity.x = velocity.x * 0.5f;
								tempPlayer.velocity.y = velocity.y * 0.5f;
								tempPlayer.healthDamage += 0.1f;
								tempPlayer.invincibilityTime = 0;
								tempPlayer.Action_HitSpark(this);
							}
						}
					}
					// destroyOnHit removes the projectile on any overlap with a player of another
					// faction, whether or not damage was applied.
					if (destroyOnHit)
					{
						CreateExplosion();
						FPStage.DestroyStageObject(this);
						if (playSounds)
						{
							FPAudio.PlaySfx(sfxExplode);
						}
					}
				}
			}
		}
		obj = null;
		while (FPStage.ForEach(MillaShield.classID, ref obj))
		{
			MillaShield tempMillaShield = (MillaShield)obj;
			if (FPCollision.CheckOOBB(this, hbTouch, obj, tempMillaShield.hbBlock))
			{
				// The shield reflects the projectile by negating its velocity, and the shield
				// owner becomes its parent and faction. A HitBlock spawns near the midpoint of the
				// two, jittered up to 10 on each axis.
				if (faction != tempMillaShield.parentObject.faction)
				{
					FPAudio.PlaySfx(tempMillaShield.sfxBlock);
					velocity.x = -velocity.x;
					velocity.y = -velocity.y;
					parentObject = tempMillaShield.parentObject;
					faction = tempMillaShield.parentObject.faction;
					FPStage.CreateStageObject(HitBlock.classID, (tempMillaShield.position.x + position.x) * 0.5f + Random.Range(-10f, 10f), (tempMillaShield.position.y + position.y) * 0.5f + Random.Range(-10f, 10f));
				}
			}
		}

		// The rocket scan runs only when FPStage knows the ProjectileRocket type, because
		// ProjectileRocket.classID is assigned only in ProjectileRocket.Start.
		if (FPStage.FindObjectType("ProjectileRocket") > -1)
		{
			obj = null;
			while (FPStage.ForEach(ProjectileRocket.classID, ref obj))
			{
				ProjectileRocket tempProjectile = (ProjectileRocket)obj;
				if (FPCollision.CheckOOBB(this, hbTouch, obj, tempProjectile.hbTouch))
				{
					if (faction != tempProjectile.faction)
					{
						// Both sides get collision = true, and each one acts on the flag in its
						// own check; the rocket explodes.
						tempProjectile.collision = true;
						collision = true;
					}
				}
			}
		}
		if (collision)
		{
			// Without destroyOnHit the projectile survives a clash. Its hitbox goes off for a
			// hitstun of 5, and the flag is cleared so the clash is handled only once.
			if (destroyOnHit)
			{
				CreateExplosion();
				FPStage.DestroyStageObject(this);
				if (playSounds)
				{
					FPAudio.PlaySfx(sfxExplode);
				}
			}
			else
			{
				hitstun = 5;
				hbTouch.enabled = false;
				collision = false;
			}
		}
		// hitstun counts down on each check, and the hitbox is switched back on once it is spent.
		if (hitstun > 0)
			hitstun -= FPStage.deltaTime;
		else
		{
			if (!hbTouch.enabled)
				hbTouch.enabled = true;
		}
		
		// Terrain is skipped only when collision is still true, which happens only after a
		// destroyOnHit projectile was removed above.
		if (!collision)
		{
			if (!ignoreTerrain)
			{
				if (FPCollision.CheckTerrainCircle(this, 12))
				{
					velocity.x = 0;
					velocity.y = 0;
					// Each update spent touching terrain stops the projectile and adds one to the
					// count; on the fourth such update it explodes, so it sticks for three updates
					// first.
					terrainDelay += 1;
					if (terrainDelay > 3)
					{
						CreateExplosion();
						FPStage.DestroyStageObject(this);
						if (playSounds)
						{
							FPAudio.PlaySfx(sfxExplode);
						}
					}
				}
			}
		}
	}

	void CreateExplosion()
	{
		// The sprite and controller are cleared first, so the projectile vanishes even when
		// explodeType is NONE.
		animator.runtimeAnimatorController = null;
		GetComponent<SpriteRenderer>().sprite = null;
		switch (explodeType)
		{
			case FPExplodeType.NONE:
				break;
			case FPExplodeType.EXPLOSION:
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				break;
			case FPExplodeType.SMOKEBLAST:
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				break;
			case FPExplodeType.WHITEBURST:
			case FPExplodeType.WOODBURST:
			case FPExplodeType.EARTHBURST:
			case FPExplodeType.WATERBURST:
			case FPExplodeType.FIREBURST:
			case FPExplodeType.METALBURST:
				// The element bursts all use WhiteBurst, placed at a random point within half of
				// hbTouch's extent on each axis and configured through SetType.
				WhiteBurst tempBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x + Random.Range(hbTouch.left * 0.5f, hbTouch.right * 0.5f), position.y + Random.Range(hbTouch.bottom * 0.5f, hbTouch.top * 0.5f));
				tempBurst.SetType(explodeType);
				break;
			case FPExplodeType.EGGBOMB:
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

				// Twenty bombs fan out. The angle (i*33)%150+15 stays within 15 to 164 degrees:
				// i=0 gives 15, i=1 gives 48 and i=5 gives 30. Integer division gives speed 3 for
				// i 0 to 14 and 6 for i 15 to 19, plus up to 3 extra upward speed.
				for (int i = 0; i < 20; i++)
				{
					PellerBomb tempBomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID, position.x, position.y + 5);
					tempBomb.direction = direction;
					tempBomb.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 33) % 150 + 15)) * (i / 15 + 1) * 3;
					tempBomb.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 33) % 150 + 15)) * (i / 15 + 1) * 3 + Random.Range(0f, 3f);
					// Each bomb gets its own fuse: 90 + sin(38i degrees)*30 spans 60 to 120, and
					// i=0 gets 90, so the detonations are staggered.
					tempBomb.explodeTimer = 90 + Mathf.Sin(Mathf.Deg2Rad * i * 38) * 30;
					tempBomb.parentObject = parentObject;
					tempBomb.faction = faction;
				}
				// Screen shake is raised to at least 20 and never lowered.
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20);
				break;
			case FPExplodeType.ICEWALL:
				tempBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x + Random.Range(hbTouch.left * 0.5f, hbTouch.right * 0.5f), position.y + Random.Range(hbTouch.bottom * 0.5f, hbTouch.top * 0.5f));
				tempBurst.SetType(explodeType);

				// The ice wall spawns 4 units above the impact, inherits the faction and moves
				// opposite to the projectile's horizontal velocity.
				NeeraIceWall tempIceWall = (NeeraIceWall)FPStage.CreateStageObject(NeeraIceWall.classID, position.x, position.y + 4);
				tempIceWall.faction = faction;
				tempIceWall.velocity.x = velocity.x * -1;
				break;
			case FPExplodeType.BIGEXPLOSION:
				FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 15);
				FPAudio.PlaySfx(sfxExplode);
				break;
		}
	}

	void DoRotation(float degrees)
	{
		// Adds degrees when facing right and subtracts them when facing left, so the same call
		// turns both mirrored orientations the same visual way.
		if (direction == FPDirection.FACING_RIGHT)
		{
			angle += degrees;
		}
		else
		{
			angle -= degrees;
		}
	}

	void UpdateAngle()
	{
		// Points angle along velocity with Atan2; facing left adds 180 to match the scale.x mirror
		// that Update applies.
		angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
		if (direction == FPDirection.FACING_LEFT)
			angle += 180;
	}
}
