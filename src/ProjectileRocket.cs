/*
 * Drives a rocket through two phases. A startup chosen by rocketType (none, a drop to a height, or
 * an eased glide to startOffset) ends with the Launch animation and sound. Powered flight follows,
 * where velocity.x is forward speed along angle, velocity.y is a separate vertical drift, and an
 * optional targetObject bends the angle toward itself. Each Update then runs CollisionCheck unless
 * timeBeforeCollisions is pending, refreshes the sound-range test and counts the fuse. An
 * other-faction player, a set collision flag or a few updates in terrain detonate it through
 * CreateExplosion, while an other-faction MillaShield reflects it.
 */
using UnityEngine;

public class ProjectileRocket : FPBaseObject
{
	public static int classID;

	[Header("Projectile Settings")]
	public string faction;
	public RuntimeAnimatorController animatorController;
	public FPExplodeType explodeType;
	public FPRocketType rocketType;
	public float explodeTimer = -1.0f;
	public float attackPower = 5.0f;
	public float dropGravity;
	public float mainGravity;
	public Vector2 startOffset;
	public float acceleration;
	public float topSpeed;
	public float targetTrackSpeed;

	public bool ignoreTerrain;

	public FPHitBox hbTouch;

	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public FPBaseObject targetObject;

	[HideInInspector]
	public bool collision;

	private int terrainDelay;
	
	[HideInInspector]
	public Animator animator;

	[HideInInspector]
	public float timeBeforeCollisions;
	private float hitstun;

	private float timeToExplode;
	private float startupTimer;
	private bool startupSequence = true;

	private bool playSounds;
	[Header("Sfx Settings")]
	public float soundRange;
	public AudioClip sfxLaunch;
	public AudioClip sfxExplode;

	public int sfxEnemyHit = FPAudio.SFX_HIT_MEDIUM;

	// Use this for initialization
	void Start()
	{
		animator = GetComponent<Animator>();
		// The controller comes from animatorController; CreateExplosion clears it again to hide
		// the rocket.
		animator.runtimeAnimatorController = animatorController;
		
		base.Start();
		
		// Registration assigns the static classID that ProjectileBasic uses to find rockets.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		collision = false;

		timeToExplode = 0;
		if (GetComponent<SpriteRenderer>() != null)
		{
			GetComponent<SpriteRenderer>().sortingOrder = 2;
		}

		timeBeforeCollisions = 0;
		// Every spawn restarts the startup phase from rest with no target, so any target must be
		// assigned after creation.
		startupSequence = true;
		startupTimer = 0;
		velocity.x = 0;
		velocity.y = 0;

		targetObject = null;
	}

	// Update is called once per frame
	void Update()
	{
		if (startupSequence)
		{
			switch (rocketType)
			{
				// NORMAL skips startup. The rocket enters powered flight on the next Update at
				// zero speed and builds speed through acceleration.
				case FPRocketType.NORMAL:
					startupSequence = false;
					break;
				case FPRocketType.DROP:
					velocity.y += dropGravity * FPStage.deltaTime;
					// DROP compares position.y with startOffset.y as an absolute height. With
					// positive dropGravity it rises until it is above that height, with negative
					// gravity it falls until below it, and zero gravity launches at once.
					if ((dropGravity > 0 && position.y > startOffset.y) || (dropGravity < 0 && position.y < startOffset.y) || dropGravity == 0)
					{
						velocity = new Vector2(0, 0);
						startupSequence = false;
						animator.Play("Launch");
						if (playSounds)
						{
							FPAudio.PlaySfx(sfxLaunch);
						}
					}
					break;
				case FPRocketType.SMOOTH:
					// SMOOTH moves 1/factor of the remaining gap to startOffset on each update.
					// With frameScale 1 the factor is 5, so a gap of 100 becomes 80 and then 64.
					// Once startupTimer passes 30, the rocket launches from wherever it stands.
					float factor = 5.0f * FPStage.frameScale;
					position = (position * (factor - 1.0f) + startOffset) / factor;
					startupTimer += FPStage.deltaTime;
					velocity = new Vector2(0, 0);
					if (startupTimer > 30)
					{
						startupSequence = false;
						animator.Play("Launch");
						if (playSounds)
						{
							FPAudio.PlaySfx(sfxLaunch);
						}
					}
					break;
			}
			// These lines move the rocket by the DROP velocity; SMOOTH zeroes velocity, so only
			// its easing moves it.
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else
		{
			velocity.y += mainGravity * FPStage.deltaTime;
			// Forward speed grows by acceleration on each update and is capped at topSpeed.
			velocity.x = Mathf.Min(velocity.x + acceleration * FPStage.deltaTime, topSpeed);
			if (targetObject != null)
			{
				float targetAngle = Mathf.Atan2(targetObject.position.y - position.y, targetObject.position.x - position.x) * Mathf.Rad2Deg;
				float maxTracking = targetTrackSpeed;
				// The wrap ((targetAngle - angle + 540) % 360) - 180 gives the signed shortest
				// turn: angle 350 and target 10 give (200 % 360) - 180 = 20. The turn is clamped
				// to ±targetTrackSpeed and then scaled by deltaTime.
				angle += Mathf.Max(Mathf.Min((((targetAngle - angle + 540) % 360) - 180), maxTracking), -1 * maxTracking) * FPStage.deltaTime;
			}
			// Heading flips by 180 when facing left, so a left-facing rocket with angle 0 flies
			// toward negative x while scale.x mirrors its sprite.
			float heading = angle;
			if (direction == FPDirection.FACING_LEFT)
				heading += 180;
			position.x += Mathf.Cos(Mathf.Deg2Rad * heading) * velocity.x * FPStage.deltaTime;
			// velocity.y is added on top of the motion along the heading, so mainGravity makes the
			// rocket sag without changing its angle.
			position.y += Mathf.Sin(Mathf.Deg2Rad * heading) * velocity.x * FPStage.deltaTime + velocity.y * FPStage.deltaTime;
		}

		if (direction == FPDirection.FACING_LEFT)
			scale.x = -1;
		else
			scale.x = 1;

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

		// As in ProjectileBasic, any explodeTimer above -1 arms a fuse counted in timeToExplode.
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
				if (faction != tempPlayer.faction)
				{
					// Unlike ProjectileBasic, this adds attackPower*0.1 onto the pending
					// healthDamage. The rocket explodes on touching any player of another faction,
					// even an invincible one.
					if (tempPlayer.invincibilityTime <= 0)
					{
						tempPlayer.healthDamage += (attackPower * 0.1f);
						tempPlayer.hurtKnockbackX = velocity.x * 0.5f;
					}
					CreateExplosion();
					FPStage.DestroyStageObject(this);
					if (playSounds)
					{
						FPAudio.PlaySfx(sfxExplode);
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
		// collision is set from outside, for example by ProjectileBasic when the two meet, and
		// here it always detonates the rocket.
		if (collision)
		{
			CreateExplosion();
			FPStage.DestroyStageObject(this);
			if (playSounds)
			{
				FPAudio.PlaySfx(sfxExplode);
			}
		}
		// Once hitstun is spent, hbTouch is switched back on.
		if (hitstun > 0)
			hitstun -= FPStage.deltaTime;
		else
		{
			if (!hbTouch.enabled)
				hbTouch.enabled = true;
		}

		// While a DROP rocket is still dropping, terrain within radius 24 ends the drop early and
		// launches it instead of exploding. The stick-and-explode terrain rule applies in every
		// other case.
		if (rocketType == FPRocketType.DROP && startupSequence)
		{
			if (!collision)
			{
				if (!ignoreTerrain)
				{
					if (FPCollision.CheckTerrainCircle(this, 24))
					{
						velocity = new Vector2(0, 0);
						startupSequence = false;
						animator.Play("Launch");
						if (playSounds)
						{
							FPAudio.PlaySfx(sfxLaunch);
						}
					}
				}
			}
		}
		else
		if (!collision)
		{
			if (!ignoreTerrain)
			{
				if (FPCollision.CheckTerrainCircle(this, 12))
				{
					velocity.x = 0;
					velocity.y = 0;
					terrainDelay += 1;
					// Each update in contact with terrain at radius 12 stops the rocket dead, and
					// the fourth such update detonates it.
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
		animator.runtimeAnimatorController = null;
		GetComponent<SpriteRenderer>().sprite = null;
		// The explosion cases match ProjectileBasic's, plus WARHEADEXPLOSION, which passes the
		// rocket's faction on to the WarheadExplosion it spawns.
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
				WhiteBurst tempBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x + Random.Range(hbTouch.left * 0.5f, hbTouch.right * 0.5f), position.y + Random.Range(hbTouch.bottom * 0.5f, hbTouch.top * 0.5f));
				tempBurst.SetType(explodeType);
				break;
			case FPExplodeType.EGGBOMB:
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

				// This is the same twenty-bomb spread as in ProjectileBasic: angles of 15 to 164
				// degrees, speed 3 or 6, and fuses of 60 to 120.
				for (int i = 0; i < 20; i++)
				{
					PellerBomb tempBomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID, position.x, position.y + 5);
					tempBomb.direction = direction;
					tempBomb.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 33) % 150 + 15)) * (i / 15 + 1) * 3;
					tempBomb.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 33) % 150 + 15)) * (i / 15 + 1) * 3 + Random.Range(0f, 3f);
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

				// The ice wall spawns 4 units above the rocket, inherits its faction and moves
				// opposite to its horizontal velocity.
				NeeraIceWall tempIceWall = (NeeraIceWall)FPStage.CreateStageObject(NeeraIceWall.classID, position.x, position.y + 4);
				tempIceWall.faction = faction;
				tempIceWall.velocity.x = velocity.x * -1;
				break;
			case FPExplodeType.BIGEXPLOSION:
				FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 15);
				FPAudio.PlaySfx(sfxExplode);
				break;
			case FPExplodeType.WARHEADEXPLOSION:
				WarheadExplosion tempExplosion = (WarheadExplosion)FPStage.CreateStageObject(WarheadExplosion.classID, position.x, position.y);
				tempExplosion.faction = faction;
				FPAudio.PlaySfx(sfxExplode);
				break;
		}
	}

	void DoRotation(float degrees)
	{
		// Adds degrees when facing right and subtracts them when facing left, so the turn looks
		// the same in both mirrored orientations.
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
		// Points angle along velocity with Atan2; facing left adds 180 to match the scale.x
		// mirror.
		angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
		if (direction == FPDirection.FACING_LEFT)
			angle += 180;
	}

	void DustTrail()
	{
		// Spawns one motionless Dust puff at the rocket's position, with no parent, no offset and
		// unit scale.
		Dust tempDust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y);
		tempDust.parentObject = null;
		tempDust.xOffset = 0;
		tempDust.yOffset = 0;
		tempDust.velocity = new Vector2(0, 0);
		tempDust.scale = new Vector3(1, 1, 1);
	}
}
