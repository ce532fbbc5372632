/*
 * An enemy that repeatedly picks a target point, flies toward it while easing its speed up and
 * back down, then stops, faces the nearest player and fires at most one charged diagonal
 * projectile. Control cycles State_Default → State_Move → State_Shooting → State_Default, with
 * speedRatio, accel and the two timers carrying progress between frames. Update also orbits the
 * pod objects, faster as speed rises. Each state calls InteractWithObjects and ShaderUpdate, and
 * Turn shows turning sprites while turnTime runs. A kill switches to State_Death, which falls
 * until terrain contact and then bursts into debris.
 */
using UnityEngine;

public class FlyingSaucer : FPBaseEnemy
{
	[Header("FlyingSaucer Settings")]
	public GameObject[] pods;
	public GameObject chargeEffect;
	public SpriteRenderer[] spriteRenderer;
	public Sprite[] sprites;
	public RuntimeAnimatorController projectileAnimator;
	
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	public float shotVelocityX = 6;
	public float shotVelocityY = -6;
	
	// Local variables
	public static int classID;
	[HideInInspector] public Animator animator;
	
	// Misc
	private float genericTimer = 0;
	private float shootTimer = 0;

	private float flashTime = 0;
	/// <summary>
	/// Degrees added to every pod's orbit angle; it grows by 6 × (1 + speedRatio) per unit of time,
	/// so pods orbit about twice as fast at full speed.
	/// </summary>
	private float podRotation = 0;
	private bool flashing = false;
	
	/// <summary>
	/// Fraction of cruising speed: State_Move raises it by 0.05 per unit of time until accel is
	/// set, then lowers it back to 0.
	/// </summary>
	private float speedRatio = 0;
	private Vector2 start;
	private float targetAngle;
	/// <summary>
	/// accel is false while speeding up and true while slowing down. turnTime is set to 12 on each
	/// facing change and counted down by Turn.
	/// </summary>
	private bool accel = false;
	private float turnTime = 0;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	private Renderer render;

	void OnDrawGizmosSelected()
	{
		Vector3 p1;
		Vector3 p2;
		p1.z = 0;
		p2.z = 0;
		
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color (0.75f, 0, 0, 1);
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine (p1, p2);
			
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.bottom;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (p1, p2);
			
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.left;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (p1, p2);
			
			p1.x = transform.position.x + hbWeakpoint.right;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (p1, p2);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		state = State_Default;
		start.x = transform.position.x;
		start.y = transform.position.y;
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		
		base.Start ();
		
		classID = FPStage.RegisterObjectType (this.gameObject, this.GetType().Name);
		objectID = classID;
		this.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}
		
		if (state != null)
		{
			state();
		}

		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1f;
		}
		else
		{
			scale.x = 1;
		}

		if (!frozen)
		{
			// Spaces the pods evenly on an ellipse with radii 28 and 20 centred at local (−8, −8),
			// with the y term offset 30 degrees. Example with two pods at rotation 0: pod 0 sits
			// at (20, −18) and pod 1 at (−36, 2).
			for (int i = 0; i < pods.Length;)
			{
				float x = Mathf.Cos(Mathf.Deg2Rad*(podRotation + i*(360f/pods.Length)))*28f - 8;
				float y = Mathf.Sin(Mathf.Deg2Rad*(podRotation + i*(360f/pods.Length)-30))*20f - 8;
				float z = pods[i].transform.localPosition.z;
				pods[i].transform.localPosition = new Vector3(x, y, z);
				
				++i;
			}
		}
		
		podRotation += (1 + speedRatio)*6*FPStage.deltaTime;
	}
	
	void InteractWithObjects()
	{
		switch (DamageCheck())
		{
		case DAMAGED:
			flashTime = 2;
			break;
			
		case KILLED:
			flashTime = 2;
			FPAudio.PlaySfx (sfxKO);
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			invincibility = 20;
			chargeEffect.SetActive(false);
			break;

		case FROZEN:
			health = 1;
			state = State_Frozen;
			chargeEffect.SetActive(false);
			break;
			
		default:
			break;
		}
	}
	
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

	/// <summary>
	/// Shows sprites 2 and 3 while turnTime runs down and sprites 0 and 1 otherwise, so sprites
	/// needs at least four entries and spriteRenderer two.
	/// </summary>
	void Turn ()
	{
		if (turnTime > 0)
		{
			turnTime -= FPStage.deltaTime;
			
			spriteRenderer[0].sprite = sprites[2];
			spriteRenderer[1].sprite = sprites[3];
		}
		else
		{
			spriteRenderer[0].sprite = sprites[0];
			spriteRenderer[1].sprite = sprites[1];
		}
	}

	void State_Default ()
	{
		// Fallback target: a random point within 64 units of the spawn point on each axis.
		Vector2 target = new Vector2(start.x + Random.Range (-64f, 64f), start.y + Random.Range (-64f, 64f));

		FPPlayer player = FPStage.FindNearestPlayer (this, 10000);
		
		if (player != null && player.state != player.State_KO)
		{
			// With a player found that is not KO, the target lies within 150 units of it
			// horizontally and 60–120 units higher in y.
			target = new Vector2(player.position.x + Random.Range(-150f, 150f), player.position.y + Random.Range(60f, 120f));
		}

		// Heading in radians plus ±10 degrees of jitter. This state lasts a single frame before
		// handing over to State_Move with accel cleared.
		targetAngle = Mathf.Atan2(target.y - position.y, target.x - position.x) + Mathf.Deg2Rad*(Random.Range (-10f, 10f));
		accel = false;
		state = State_Move;
	}
	
	void State_Move ()
	{
		// Horizontal speed peaks at 8 and vertical at 6, so travel is flatter than the heading. At
		// deltaTime 1 per frame, speedRatio takes about 20 frames to reach 1 and about 20 more to
		// return to 0.
		velocity.x = Mathf.Cos(targetAngle) * 8 * speedRatio;
		velocity.y = Mathf.Sin(targetAngle) * 6 * speedRatio;
		
		if (!accel)
		{
			if (speedRatio >= 1)
			{
				accel = true;
			}
			else
			{
				speedRatio += 0.05f * FPStage.deltaTime;
			}
			
			// Facing follows the sign of velocity.x only while accelerating, and each flip
			// restarts the turning sprites.
			if (velocity.x < 0 && direction == FPDirection.FACING_RIGHT)
			{
                direction = FPDirection.FACING_LEFT;
				turnTime = 12;
			}
			else if (velocity.x > 0 && direction == FPDirection.FACING_LEFT)
			{
                direction = FPDirection.FACING_RIGHT;
				turnTime = 12;
			}
		}
		else
		{
			if (speedRatio <= 0 && accel)
			{									
				// Once stopped, scans every player and faces the one with the smallest horizontal
				// distance.
				FPBaseObject player = null;

				float absRange = 10000;
				
				while (FPStage.ForEach(FPPlayer.classID, ref player))
				{
					float range = Mathf.Abs(player.position.x - position.x);
					
					if (!frozen && range < absRange)
					{
						absRange = range;
						
						if (player.position.x < position.x && direction == FPDirection.FACING_RIGHT)
						{
							direction = FPDirection.FACING_LEFT;
							turnTime = 12;
						}
						else if (player.position.x > position.x && direction == FPDirection.FACING_LEFT)
						{
							direction = FPDirection.FACING_RIGHT;
							turnTime = 12;
						}
					}
				}

				velocity = new Vector2(0, 0);
				speedRatio = 0;
				state = State_Shooting;

				chargeEffect.transform.localScale = new Vector3(1, 1, 1);
				chargeEffect.SetActive(true);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;

				// The warning is skipped when terrain is within 32 units, the same test that makes
				// State_Shooting cancel the attack.
				if (!FPCollision.CheckTerrainCircle(this, 32))
				{
					Warning warning = FPStage.CreateStageObject(Warning.classID, position.x, position.y) as Warning;
					warning.parentObject = this;
					warning.warningBoxSize.x = 64f;
					warning.warningBoxSize.y = 64f;
					warning.top = true;
					warning.left = true;
					warning.right = true;
					warning.bottom = false;
					warning.duration = 80;
					warning.snapToParent = true;
					warning.parentOffset.x = 0f;
					warning.parentOffset.y = 0f;
				}
			}
			else
			{
				speedRatio -= 0.05f * FPStage.deltaTime;
			}
		}

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		Turn ();
		InteractWithObjects();
		ShaderUpdate();
	}

	void State_Shooting ()
	{
		// 999 both stops charging, which needs genericTimer below 50, and ends the state this same
		// frame through the > 80 check.
		if (FPCollision.CheckTerrainCircle(this, 32))
		{
			genericTimer = 999;
		}

		// The effect shrinks linearly as charge builds, e.g. shootTimer 15 gives scale 0.5.
		if (genericTimer < 50 && chargeEffect.activeSelf)
		{
			shootTimer += FPStage.deltaTime;
		}

		chargeEffect.transform.localScale = new Vector3(1 - shootTimer/30, 1 - shootTimer/30, 1);
		
		// At deltaTime 1 per frame the shot fires on about frame 31, and the state ends after
		// about 81.
		if (shootTimer > 30)
		{
			ProjectileBasic proj = FPStage.CreateStageObject(ProjectileBasic.classID,
				chargeEffect.transform.position.x, chargeEffect.transform.position.y) as ProjectileBasic;
			proj.animatorController = projectileAnimator;
			proj.animator = proj.GetComponent<Animator>();
			proj.animator.runtimeAnimatorController = proj.animatorController;
			proj.direction = direction;
			proj.angle = 0;
			// Vertical speed is always shotVelocityY while shotVelocityX is mirrored to the
			// facing, so the defaults give a 45-degree shot with negative y.
			proj.velocity.y = shotVelocityY;
			if (direction == FPDirection.FACING_LEFT)
			{
				proj.velocity.x = -shotVelocityX;
			}
			else
			{
				proj.velocity.x = shotVelocityX;
			}
			proj.explodeType = FPExplodeType.METALBURST;
			proj.sfxExplode = sfxProjectileHit;
			proj.parentObject = this;
			proj.faction = faction;
			
			FPAudio.PlaySfx (sfxShoot);
			// Resetting to 24 rather than 0 keeps shootTimer below 30 on later frames, and
			// the hidden charge effect stops it from advancing.
			shootTimer = 24;
			chargeEffect.SetActive(false);
		}

		genericTimer += FPStage.deltaTime;
		
		// Ending resets both timers and restores XY_RANGE activation, so the next attack charges
		// from zero.
		if (genericTimer > 80)
		{
			shootTimer = 0;
			genericTimer = 0;
			state = State_Default;
			chargeEffect.SetActive(false);
			activationMode = FPActivationMode.XY_RANGE;
		}

		Turn ();
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Frozen ()
	{
		if (!frozen && freezeTimer > 0)
		{
			FPChildSprite iceBlockBack0 = FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK];
			iceBlockBack = Instantiate(iceBlockBack0) as FPChildSprite;
			iceBlockBack.parentObject = this;
			iceBlockBack.xOffset = 4;
			iceBlockBack.yOffset = -10;
			
			FPChildSprite iceBlock0 = FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK];
			iceBlock = Instantiate(iceBlock0) as FPChildSprite;
			iceBlock.parentObject = this;
			iceBlock.xOffset = 4;
			iceBlock.yOffset = -10;
			
			iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;
			
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Death ()
	{
		// Falls and spins; DamageCheck still runs, so repeat kills flash and a freeze interrupts
		// the fall.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		switch (DamageCheck())
		{
			case KILLED:
				flashTime = 2;
				FPAudio.PlaySfx (sfxKO);
				frozen = false;
				break;
			
			case FROZEN:
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;

			default:
				break;
		}
		
		// On terrain contact within 24 units, the debris sprites are shuffled in place and
		// scattered, then a Shade and an explosion are spawned and this object is destroyed.
		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			for (int i = 0; i < debrisSprites.Length; ++i)
			{
				Sprite sprite = debrisSprites[i];
				
				int randomIndex = Random.Range (i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = sprite;
			}
			
			// Splatter enemy in all directions
			for (int i = 0; i < debrisSprites.Length; ++i)
			{
				Action_Debris(i);
			}
			
			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx (sfxExplode);
		}

		ShaderUpdate();
	}

	void Action_Debris(int sprite)
	{
		Debris debris = FPStage.CreateStageObject(Debris.classID, position.x, position.y) as Debris;
		// Each index gets its own lane: with four sprites the centres are −6, −2, 2 and 6, spread
		// by ±8. Vertical speed of 8–20 is reduced by 0.75 × |vx|.
		debris.velocity.x = Random.Range(-8f, 8f) - 8f + ((sprite + 0.5f)*(16f/debrisSprites.Length));
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x)*0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
