/*
 * An enemy that drifts around its spawn point on two independent sine waves while evenly spaced
 * child arms rotate around it. In a recurring window of shootTimer, it fires projectiles and dust
 * outward from every arm. Update runs the current state delegate, and every state calls
 * InteractWithObjects to turn DamageCheck results into state changes and ShaderUpdate to drive the
 * hit flash. After a kill, State_Death lets the body fall and spin until it touches terrain, then
 * bursts into debris, an item and an explosion and destroys itself.
 */
using UnityEngine;

public class FlashMouth : FPBaseEnemy
{
	[Header("FlashMouth Settings")]
	public FPChildSprite[] arms;
	public Vector2 moveRange;
	public Vector2 moveSpeed;
	/// <summary>
	/// Sine phase in degrees for each axis, advanced by moveSpeed per unit of FPStage.deltaTime and
	/// wrapped below 360.
	/// </summary>
	private Vector2 moveOffset;
	public float rotationSpeed;
	public float targetAngle;
	public RuntimeAnimatorController projectileAnimator;
	public float shotRange;
	
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	
	// Local variables
	public static int classID;
	[HideInInspector] public Animator animator;
	
	// Misc
	private float shootTimer = 0;
	/// <summary>
	/// Time left on the hit flash; ShaderUpdate counts it down and uses flashing so the material is
	/// swapped only when the flash starts or ends.
	/// </summary>
	private float flashTime = 0;
	private bool flashing = false;
	private Vector2 start;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private Renderer render;
	private Collider2D colliderB;

	/// <summary>
	/// Outlines the weakpoint hitbox in dark red when it is visible, and draws the drift area as a
	/// white wire box of 2 × moveRange centred on the current transform position.
	/// </summary>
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
		
		Gizmos.color = new Color (1, 1, 1, 1);
		Vector3 pos;
		Vector3 size;
		pos.z = 0;
		size.z = 1;
		size.y = moveRange.y*2;
		size.x = moveRange.x*2;
		pos.y = transform.position.y;
		pos.x = transform.position.x;
		Gizmos.DrawWireCube (pos, size);
	}

	// Use this for initialization
	void Start ()
	{
		state = State_Default;

		for (int i = 0; i < arms.Length; i++)
		{
			// Replaces each prefab reference with a new instance parented to this enemy, so
			// State_Default moves the copies.
			arms[i] = Instantiate(arms[i]) as FPChildSprite;
			arms[i].parentObject = this;
		}

		start = new Vector2(transform.position.x, transform.position.y);
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		colliderB = GetComponent<Collider2D>();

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
	}

	/// <summary>
	/// A hit starts a flash of 2. A kill disables the collider before switching to State_Death with
	/// long invincibility, and a freeze pins health at 1 and pauses the animator.
	/// </summary>
	void InteractWithObjects()
	{
		switch (DamageCheck())
		{
		case DAMAGED:
			flashTime = 2;
			break;
			
		case KILLED:
			flashTime = 2;
			colliderB.enabled = false;
			FPAudio.PlaySfx (sfxKO);
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			invincibility = 20;
			break;
			
		case FROZEN:
			health = 1;
			state = State_Frozen;
			animator.speed = 0;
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

	void State_Default ()
	{
		// Keeps targetAngle in [0, 360) for either sign of rotationSpeed, as long as one frame
		// moves it by less than 360.
		targetAngle += rotationSpeed*FPStage.deltaTime;
		
		if (targetAngle >= 360)
		{
			targetAngle -= 360;
		}
		else if (targetAngle < 0)
		{
			targetAngle += 360;
		}

		moveOffset.x += moveSpeed.x * FPStage.deltaTime;
		if (moveOffset.x >= 360)
		{
			moveOffset.x -= 360;
		}
		
		moveOffset.y += moveSpeed.y * FPStage.deltaTime;
		if (moveOffset.y >= 360)
		{
			moveOffset.y -= 360;
		}
		
		// Example: moveRange.x = 32 and moveOffset.x = 90 give sin 90° = 1, so position.x =
		// start.x + 32; at 270 it is start.x − 32.
		position.x = start.x + Mathf.Sin(Mathf.Deg2Rad*moveOffset.x)*moveRange.x;
		position.y = start.y + Mathf.Sin(Mathf.Deg2Rad*moveOffset.y)*moveRange.y;

		shootTimer += FPStage.deltaTime;
		for (int i = 0; i < arms.Length; i++)
		{
			// With four arms and targetAngle 10, the arms sit at 10, 100, 190 and 280 degrees.
			arms[i].angle = targetAngle + i*(360f/arms.Length);
			float magnitude = 12f;

			if (shootTimer > 4)
			{
				// Shots travel at the arm's angle plus 180: dust appears 45 units out moving at 6,
				// and the projectile 50 units out moving at magnitude 12. This runs on every frame
				// of the firing window, so each arm emits a stream.
				float absDist = arms[i].angle + 180;

				Dust dust = FPStage.CreateStageObject(Dust.classID, (position.x + Mathf.Cos(Mathf.Deg2Rad*absDist)*45f), (position.y + Mathf.Sin(Mathf.Deg2Rad*absDist)*45f)) as Dust;
				dust.parentObject = null;
				
				dust.velocity.x = Mathf.Cos(Mathf.Deg2Rad*absDist)*magnitude*0.5f;
				dust.velocity.y = Mathf.Sin(Mathf.Deg2Rad*absDist)*magnitude*0.5f;
				dust.xOffset = 0;
				dust.yOffset = 0;
				dust.scale = new Vector3(1f, 1f, 1f);
				
				ProjectileBasic proj = FPStage.CreateStageObject(ProjectileBasic.classID, (position.x + Mathf.Cos(Mathf.Deg2Rad*absDist)*50f), (position.y + Mathf.Sin(Mathf.Deg2Rad*absDist)*50f)) as ProjectileBasic;
				proj.animatorController = projectileAnimator;
				proj.animator = proj.GetComponent<Animator>();
				proj.animator.runtimeAnimatorController = proj.animatorController;
				proj.direction = direction;
				proj.angle = absDist + 180;
				proj.velocity.x = Mathf.Cos(Mathf.Deg2Rad*absDist)*magnitude;
				proj.velocity.y = Mathf.Sin(Mathf.Deg2Rad*absDist)*magnitude;
				proj.explodeType = FPExplodeType.FIREBURST;
				proj.sfxExplode = null;
				proj.parentObject = this;
				proj.faction = faction;
			}
		}

		if (shootTimer > 6)
		{
			shootTimer = 0;
		}

		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Frozen ()
	{
		// The frozen flag keeps the two ice block children from being created more than once per
		// freeze.
		if (!frozen && freezeTimer > 0)
		{
			FPChildSprite iceBlockBack0 = FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK];
			iceBlockBack = Instantiate(iceBlockBack0) as FPChildSprite;
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			
			FPChildSprite iceBlock0 = FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK];
			iceBlock = Instantiate(iceBlock0) as FPChildSprite;
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
			
			iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 5;
			
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}

	void State_Death ()
	{
		// Falls under 0.3 gravity per unit of time while spinning. DamageCheck still runs, so
		// repeat kills flash and replay the KO sound, and a freeze interrupts the fall.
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
		
		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			// Shuffles debrisSprites in place by swapping each slot with a random slot at or after
			// it (Unity's integer Random.Range excludes the upper bound), so which sprite gets
			// which lane varies each time.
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
			
			ItemCore item = FPStage.CreateStageObject(ItemCore.classID, position.x, position.y) as ItemCore;
			item.state = item.State_Released;
			item.velocity.x = velocity.x*0.2f;
			item.velocity.y = 5.0f;
			
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx (sfxExplode);
		}

		ShaderUpdate();
	}
	
	void Action_Debris(int sprite)
	{
		Debris debris = FPStage.CreateStageObject(Debris.classID, position.x, position.y) as Debris;
		// Each index gets its own horizontal lane: with four sprites the centres are −6, −2, 2 and
		// 6, spread by ±8. Vertical speed of 8–20 drops by three quarters of the horizontal speed,
		// e.g. vx = −6 gives 3.5–15.5.
		debris.velocity.x = Random.Range(-8f, 8f) - 8f + ((sprite + 0.5f)*(16f/debrisSprites.Length));
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x)*0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
