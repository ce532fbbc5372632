/*
 * Runs a bouncing, spinning bomb as a small state machine. Update sets whether sounds may play
 * from the camera distance, then calls the current state delegate once FPStage reports objects
 * registered. State_Default applies gravity, bounces off floors and walls, counts down an optional
 * fuse and damages touching players. A MillaShield of another faction reflects it. Fuse end, the
 * collision flag or terrain contact switch it to State_Explode, which keeps hurting players inside
 * hbTouch until removal. CreateExplosion spawns the effect that explodeType selects.
 */
using UnityEngine;

public class PellerBomb : FPBase360
{
	public static int classID;

	public FPObjectState state;

	[Header("Projectile Settings")]
	public string faction;
	public FPExplodeType explodeType;
	public float explodeTimer = -1.0f;
	public float gravityStrength;

	public bool ignoreTerrain;

	public FPHitBox hbTouch;

	[HideInInspector]
	public FPBaseObject parentObject;

	[HideInInspector]
	public bool collision;

	[HideInInspector]
	public Animator animator;
	
	private bool playSounds;
	[Header("Sfx Settings")]
	public float soundRange;
	AudioSource audioChannel;

	public AudioClip sfxBounce;
	public AudioClip[] sfxExplode;

	// Use this for initialization
	void Start()
	{
		// Bounce sounds play through an AudioSource on a child object, so each bomb can set its
		// own random pitch and replay the bounce clip.
		GameObject audioSource = new GameObject("PellerBombAudioSource");
		audioSource.transform.parent = gameObject.transform;
		audioChannel = audioSource.AddComponent<AudioSource>();
		audioChannel.clip = sfxBounce;
		audioChannel.playOnAwake = false;

		state = State_Default;

		animator = GetComponent<Animator>();

		base.Start();
		
		// Registration assigns the static classID shared by every PellerBomb; the EGGBOMB spawners
		// in the projectile classes create bombs through this id.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Per-spawn reset. The hitbox starts disabled, and State_Default turns it on either on the
		// last fuse frame or at once when no fuse is set.
		collision = false;

		hbTouch.enabled = false;
		state = State_Default;
	}

	// Update is called once per frame
	void Update()
	{
		audioChannel.volume = FPSaveManager.volumeSfx;
		// Sounds are allowed only while the bomb is inside the camera rectangle grown by
		// soundRange on every side.
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange &&
			position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			playSounds = true;
		}
		else
		{
			playSounds = false;
		}

		if (FPStage.objectsRegistered)
		{
			if (state != null)
				state();
		}
	}

	void State_Default()
	{
		animator.Play("Default");

		velocity.y += gravityStrength * FPStage.deltaTime;

		// Spin grows with vertical speed and is not scaled by deltaTime: at velocity.y = -3 the
		// angle advances 3*2+2 = 8 degrees per update.
		angle += Mathf.Abs(velocity.y) * 2.0f + 2.0f;

		Process360Movement();

		// A downward landing always relaunches with velocity.y = 5, so the bounce height is fixed.
		// A wall hit instead reverses and amplifies horizontal speed, so prevVelocity.x 2 becomes
		// -3.
		if (velocity.y < 0 && onGround)
		{
			onGround = false;
			velocity.y = 5.0f;
			if (playSounds)
			{
				audioChannel.pitch = Random.Range(0.9f, 1.1f);
				audioChannel.Play();
			}
		}
		else if (colliderWall != null)
		{
			velocity.x = prevVelocity.x * -1.5f;
			if (playSounds)
			{
				audioChannel.pitch = Random.Range(0.9f, 1.1f);
				audioChannel.Play();
			}
		}

		// An explodeTimer of -1 or less means no fuse. With a fuse, the hitbox stays off until the
		// timer reaches deltaTime, so the bomb hurts only on its final fuse frame and in
		// State_Explode.
		if (explodeTimer > -1)
		{
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer <= FPStage.deltaTime)
			{
				hbTouch.enabled = true;
			}
			if (explodeTimer < 0)
			{
				FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
				CreateExplosion();
				state = State_Explode;
				return;
			}
		}
		else
		{
			hbTouch.enabled = true;
		}


		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer tempPlayer = (FPPlayer)obj;
			if (FPCollision.CheckOOBB(this, hbTouch, obj, tempPlayer.hbTouch))
			{
				// Contact damage is a fixed 0.5 plus knockback of 60% of the bomb's horizontal
				// speed, and the bomb is removed together with its explosion effect.
				if (tempPlayer.invincibilityTime >= -5)
				{
					tempPlayer.healthDamage += 0.5f;
					tempPlayer.hurtKnockbackX = velocity.x * 0.6f;
					CreateExplosion();
					FPStage.DestroyStageObject(this);
					FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
				}
			}
		}
		obj = null;
		while (FPStage.ForEach(MillaShield.classID, ref obj))
		{
			MillaShield tempMillaShield = (MillaShield)obj;
			if (FPCollision.CheckOOBB(this, hbTouch, obj, tempMillaShield.hbBlock))
			{
				// Reflection happens only when factions differ; adopting the shield owner's
				// faction keeps the same shield from reflecting it again on the next frame.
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
		if (collision)
		{
			CreateExplosion();
			state = State_Explode;
			FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
		}

		if (!ignoreTerrain)
		{
			// Terrain contact is tested as a circle of radius 12 around the bomb.
			if (FPCollision.CheckTerrainCircle(this, 12))
			{
				CreateExplosion();
				state = State_Explode;
				FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
			}
		}
	}

	void State_Explode()
	{
		animator.Play("Explode");
		
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer tempPlayer = (FPPlayer)obj;
			if (FPCollision.CheckOOBB(this, hbTouch, obj, tempPlayer.hbTouch))
			{
				if (tempPlayer.invincibilityTime <= 0)
				{
					tempPlayer.healthDamage += 1;
					tempPlayer.hurtKnockbackX = velocity.x * 0.6f;
				}
			}
		}
		
		// explodeTimer now counts up from whatever value it held when detonation began, for
		// example just below 0 after the fuse or -1 with no fuse. The lingering damage lasts until
		// it reaches 3.
		explodeTimer += FPStage.deltaTime;
		if (explodeTimer >= 3)
			FPStage.DestroyStageObject(this);
	}

	void CreateExplosion()
	{
		// Only NONE, EXPLOSION, SMOKEBLAST and WHITEBURST are handled here; any other explodeType
		// spawns nothing.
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
				FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				break;
		}
	}
}
