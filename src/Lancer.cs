/*
 * Runs a boss enemy as a state machine. Update calls the current `state` delegate each frame, then
 * flips the sprite scale to match `direction` and refreshes the nearest player. Start hides the
 * boss at y 9000, detaches its lance blades and spawns their chain links, then deactivates the
 * object. Once a player comes near, the boss falls into place and State_Appear cycles through walk
 * or dash, a lance shot (Shooting, Hold, Retract) and a flip jump. `genericTimer` and `shootTimer`
 * are shared and reused by each state, as a clock or as the current lance length.
 * InteractWithObjects handles flinching and the switch to State_Death, and ShaderUpdate turns
 * `flashTime` into the head's flash material.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Networking;

public class Lancer : FPBase360Enemy
{
	// This value is assigned within FPStage on runtime.
	public static int classID;
	
	[Header("Boss Settings")]
	public bool extraAttacks; //determine wether to perform movement attacks or not
	/// <summary>
	/// Offsets from the boss position. They become leftBoundary and rightBoundary at activation,
	/// and State_Dash measures them from start.x.
	/// </summary>
	public FPHitBox walkRange;
	/// <summary>
	/// Height above start.y that the boss falls from at activation and climbs back to when it
	/// retreats.
	/// </summary>
	public float startYOffset;
	/// <summary>
	/// Spawn position, recorded in Start before the boss is moved to y 9000. Falling stops at
	/// start.y, and dash and SetDirection steer relative to start.x.
	/// </summary>
	Vector2 start;
	/// <summary>
	/// Set once at activation; State_Appear zeroes groundVel past them and WallCheck turns
	/// walkDirection back inside them.
	/// </summary>
	float leftBoundary;
	float rightBoundary;
	public float walkSpeed;
	/// <summary>
	/// The walk lasts Max(walkDuration, 40); wings stay open and flames fire only while the timer
	/// is below walkDuration - 40. With 160, flames run for 120 time units and the wings close over
	/// the last 40.
	/// </summary>
	public float walkDuration;
	/// <summary>
	/// State_Hold counts genericTimer down from lanceDistance and ends once it drops below
	/// lanceDistance - lanceDuration, so the lance stays out for lanceDuration.
	/// </summary>
	public float lanceDuration;
	public bool walkWhileLancing; //determine wether the boss can move while using the lance attacks
	public float jumpSpeed;
	/// <summary>
	/// Once health is at or below this, two lances fire per shot, lances 0 and 2 tilt, and the boss
	/// may retreat.
	/// </summary>
	public float desperationAttackHealth;
	public bool retreatAtDesperationAttack;
	/// <summary>
	/// Index of the next lance to load; it wraps to 0 after the last lance.
	/// </summary>
	int nextLance;
	/// <summary>
	/// 0 picks State_Walking and 1 picks State_Dash; it toggles only when extraAttacks is true.
	/// </summary>
	int extraAttack;
	
	[Header("Activation Points")]
	public Vector2[] activationPoint;
	public int currentActivationPoint;
	
	[Header("Child Settings")]
	public LancerBlade[] lance;
	public SpriteRenderer[] lanceSprites;
	public GameObject[] wingTip;
	public BossWeakpoint head;
	public GameObject deathExplosion;
	
	/// <summary>
	/// Holds each lance's body sprite while that sprite is cleared during a shot; it is written
	/// back on retract or on death.
	/// </summary>
	Sprite[] savedSprites;
	
	/// <summary>
	/// Resting local y of each wing tip, captured in Start; wingOpen is added to it each walking
	/// frame.
	/// </summary>
	float[] wingTipOffset;
	/// <summary>
	/// Kept between -24 (fully open) and 0 (closed).
	/// </summary>
	float wingOpen; //how much is the wings open
	
	float shootTimer; //timer used for shooting flames
	
	FPHitBox hbAttack; //hitbox used to deal damage with the lance
	
	[Header("Projectile Settings")]
	public RuntimeAnimatorController flameAnimator; //assign the animator variant you want instead of using the FPAnimatorDatabase
	public RuntimeAnimatorController chainFireAnimator; //assign the animator variant you want instead of using the FPAnimatorDatabase
	public float flameGravityA;
	public float flameGravityB;
	/// <summary>
	/// Amount genericTimer, used as the lance length, changes per time unit while extending or
	/// retracting.
	/// </summary>
	public float lanceSpeed;
	/// <summary>
	/// Maximum lance reach. It also sets the link count as lanceDistance / 16 truncated, so 200
	/// gives 12 links.
	/// </summary>
	public float lanceDistance;
	public float lanceDelay;
	public FPChildSprite pfChain; //assign the object prefab to be creater instead of using the FPObjectPrefabDatabase
	
	FPChildSprite[] chainSprites;
	/// <summary>
	/// Chain link index where Action_ChainFire spawns flames. It starts at chain length - 3 and
	/// walks toward the boss.
	/// </summary>
	int currentChain;
	
	[Header("Theme Song")]
	public AudioClip bgmBoss;
	
	[Header("Sfx Settings")]
	public AudioClip sfxStep;
	public AudioClip sfxShoot;
	public AudioClip sfxFlame;
	public AudioClip sfxBlock;
	public AudioClip sfxBossFlash;
	public AudioClip sfxKO;
	public AudioClip[] sfxExplode = new AudioClip[3];
	public AudioClip sfxBigExplode;
	public AudioClip sfxBossExplode;
	
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	//standard internal variables for enemies 
	bool bossActivated;
	/// <summary>
	/// Health restored when the boss activates.
	/// </summary>
	float startHealth;
	Animator animator;
	/// <summary>
	/// Shared clock for every state; in Shooting, Hold and Retract it is the current lance length
	/// instead.
	/// </summary>
	float genericTimer;
	/// <summary>
	/// Edge latch so walkDirection flips only once per wall contact, not every frame the wall stays
	/// touched.
	/// </summary>
	bool wallCollision;
	float targetX;
	FPPlayer targetPlayer;
	float flashTime;
	bool flashing;
	int nextAction;
	bool genericFlag;
	/// <summary>
	/// Next health level that triggers a flinch. It moves down 50 at a time.
	/// </summary>
	float healthToFlinch;
	float explodeTimer;
	/// <summary>
	/// Sign of the next flip jump; it alternates -1, +1, -1.
	/// </summary>
	int nextJump = -1;
	float walkDirection = 1;
	
	/// <summary>
	/// Draws walkRange in white (only when marked visible) and hbAttack in red, both offset from
	/// the current transform position.
	/// </summary>
	void OnDrawGizmosSelected() //used to draw useful information within the editor
	{
		Vector3 gizmos1;
		Vector3 gizmos2;
		gizmos1.z = 0;
		gizmos2.z = 0;
		if (walkRange.visible == true)
		{
			Gizmos.color = new Color(1, 1, 1, 1);
			gizmos1.x = transform.position.x + walkRange.left;
			gizmos2.x = transform.position.x + walkRange.right;
			gizmos1.y = transform.position.y + walkRange.top;
			gizmos2.y = transform.position.y + walkRange.top;
			Gizmos.DrawLine(gizmos1, gizmos2);
			gizmos1.x = transform.position.x + walkRange.left;
			gizmos2.x = transform.position.x + walkRange.right;
			gizmos1.y = transform.position.y + walkRange.bottom;
			gizmos2.y = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(gizmos1, gizmos2);
			gizmos1.x = transform.position.x + walkRange.left;
			gizmos2.x = transform.position.x + walkRange.left;
			gizmos1.y = transform.position.y + walkRange.top;
			gizmos2.y = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(gizmos1, gizmos2);
			gizmos1.x = transform.position.x + walkRange.right;
			gizmos2.x = transform.position.x + walkRange.right;
			gizmos1.y = transform.position.y + walkRange.top;
			gizmos2.y = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(gizmos1, gizmos2);
		}
		
		Gizmos.color = new Color(1, 0, 0, 1);
		gizmos1.x = transform.position.x + hbAttack.left;
		gizmos2.x = transform.position.x + hbAttack.right;
		gizmos1.y = transform.position.y + hbAttack.top;
		gizmos2.y = transform.position.y + hbAttack.top;
		Gizmos.DrawLine(gizmos1, gizmos2);
		gizmos1.x = transform.position.x + hbAttack.left;
		gizmos2.x = transform.position.x + hbAttack.right;
		gizmos1.y = transform.position.y + hbAttack.bottom;
		gizmos2.y = transform.position.y + hbAttack.bottom;
		Gizmos.DrawLine(gizmos1, gizmos2);
		gizmos1.x = transform.position.x + hbAttack.left;
		gizmos2.x = transform.position.x + hbAttack.left;
		gizmos1.y = transform.position.y + hbAttack.top;
		gizmos2.y = transform.position.y + hbAttack.bottom;
		Gizmos.DrawLine(gizmos1, gizmos2);
		gizmos1.x = transform.position.x + hbAttack.right;
		gizmos2.x = transform.position.x + hbAttack.right;
		gizmos1.y = transform.position.y + hbAttack.top;
		gizmos2.y = transform.position.y + hbAttack.bottom;
		Gizmos.DrawLine(gizmos1, gizmos2);
	}
	
	void Start()
	{
		startHealth = health;
		// First flinch comes 50 below the starting health, for example at 250 when health starts
		// at 300.
		healthToFlinch = health - 50;
		
		// One slot per lance body sprite, filled when a lance is fired.
		savedSprites = new Sprite[lanceSprites.Length];
		
		// Recorded before the move to y 9000, so start keeps the placed position.
		start.x = transform.position.x;
		start.y = transform.position.y;
		// Both the logical position and the transform are sent to 9000 so the boss is out of view
		// until it activates.
		position.y = 9000;
		
		transform.position = new Vector3(transform.position.x, 9000, transform.position.z);
		
		wingTipOffset = new float[wingTip.Length];
		for (int i = 0; i < wingTip.Length; i++)
		{
			wingTipOffset[i] = wingTip[i].transform.localPosition.y;
		}
		
		for (int i = 0; i < lance.Length; i++)
		{
			lance[i].parent.transform.parent = null; //this: this is used to remove the blades from the parent transform, allowing them to position without being affected by the parent rotation
			// The blade's offsets at this moment are its rest point; Action_SetChain extends from
			// origin along the lance angle.
			lance[i].origin.x = lance[i].parent.xOffset;
			lance[i].origin.y = lance[i].parent.yOffset;
			
			// Each lance gets one chain link per 16 units of reach.
			lance[i].chain = new FPChildSprite[(int)(lanceDistance / 16)];
			for (int chain = 0; chain < lance[i].chain.Length; chain++)
			{
				lance[i].chain[chain] = Instantiate(pfChain);
				lance[i].chain[chain].parentObject = this;
				// Later links get a slightly higher zOffset: link 0 at 1 and link 3 at 1.3.
				lance[i].chain[chain].zOffset = 1 + chain * 0.1f;
			}
		}
		
		state = State_Default;
		animator = GetComponent<Animator>();
		// Runs after `state` and the animator are assigned, before the type is registered.
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0); //required
		objectID = classID; //required
		// The object ends inactive, and Unity does not call Update on inactive objects.
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		// Invincibility counts down even while no state runs.
		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;
		
		// No state runs until the stage has registered its objects.
		if (FPStage.objectsRegistered && state != null)
			state();
		
		if (direction == FPDirection.FACING_LEFT)
			scale.x = -1;
		else
			scale.x = 1;
		// Refreshed after the state has run, so each state acts on the player found on the
		// previous frame.
		targetPlayer = FPStage.FindNearestPlayer(this, 100000);
	}
	
	void InteractWithObjects()
	{
		// Only one threshold is used per call. A hit that crosses two thresholds causes a second
		// flinch on the next frame.
		if (bossActivated == true && health <= healthToFlinch) //flinch at special percentages
		{
			healthToFlinch -= 50;
			
			// A flinch at desperation health while retreat is enabled keeps the head invincible
			// for 600, covering the retreat; otherwise 60.
			if (health <= desperationAttackHealth && retreatAtDesperationAttack == true)
				head.invincibility = 600;
			else
				head.invincibility = 60;
			
			FPAudio.PlaySfx(sfxBossFlash);
		}
		// While the head is invincible, flashing is triggered whenever invincibility mod 4 is
		// below 1, which gives a blink.
		if (head.invincibility > 5 && Mathf.Repeat(head.invincibility, 4) < 1)
		{
			flashTime = 2;
		}
		
		// The state test keeps this block from running again once State_Death is active.
		if (bossActivated == true && state != State_Death && health <= 0)
		{
			FPAudio.PlaySfx(sfxKO);
			
			// State_Death starts its clock at 35, so its first phase (under 70) lasts 35 time
			// units.
			genericTimer = 35;
			
			// Puts back any body sprite cleared by a shot and hides blades and chains, so none
			// stay out after death.
			for (int i = 0; i < lance.Length; i++)
			{
				if (lance[i].loaded == true)
				{
					lanceSprites[i].sprite = savedSprites[i];
					lance[i].parent.childSprite.enabled = false;
					lance[i].loaded = false;
				}
				for (int chain = 0; chain < lance[i].chain.Length; chain++)
					lance[i].chain[chain].childSprite.enabled = false;
			}
			if (bgmBoss != null)
				FPAudio.StopMusic();
			// Slow motion lasts until State_Death's timer passes 70, where it sets speed back to
			// 1.
			FPStage.SetGameSpeed(0.25f);
			state = State_Death;
		}
	}
	
	/// <summary>
	/// Changes the head's material only on transitions, using `flashing` as a latch: flash material
	/// while flashTime is positive, default material when it runs out.
	/// </summary>
	void ShaderUpdate()
	{
		// Unity's overloaded comparison makes this false once the object has been destroyed.
		if (this != null)
		{
			if (flashTime > 0)
			{
				flashTime -= FPStage.deltaTime;
				if (flashing == false)
				{
					head.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else
			
			if (flashing == true)
			{
				// Reached only when flashTime has run out and the flash material is still applied.
				head.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}
	
	/// <summary>
	/// While inactive, waits for a player within 300 units on x. Once active, this branch waits and
	/// then picks a movement attack.
	/// </summary>
	void State_Default() //we always like to start off on a default state
	{
		if (bossActivated == false)
		{
			if (targetPlayer != null && targetPlayer.position.x > position.x - 300 && targetPlayer.position.x < position.x + 300)
			{
				// Boundaries are taken from the transform's current x. y is not used, so the 9000
				// offset does not matter here.
				leftBoundary = transform.position.x + walkRange.left;
				rightBoundary = transform.position.x + walkRange.right;
				
				bossActivated = true;
				FPBossHud bossHud = gameObject.GetComponent<FPBossHud>();
				if (bossHud != null)
				{
					bossHud.MoveIn();
				}
				health = startHealth;
				// From here the boss keeps running even off screen.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				// The fall starts startYOffset above the spawn point and ends at start.y in
				// State_Falling.
				position.y = start.y + startYOffset;
				animator.Play("Falling");
				state = State_Falling;
				for (int i = 0; i < lance.Length; i++)
				{
					for (int chain = 0; chain < lance[i].chain.Length; chain++)
						lance[i].chain[chain].childSprite.enabled = false;
				}
			}
			else
			if (targetPlayer != null && currentActivationPoint < activationPoint.Length && targetPlayer.position.x > position.x + 600)
			{
				// At most one activation point is used per frame, and they stop once
				// currentActivationPoint reaches the array length.
				position.x = activationPoint[currentActivationPoint].x;
				position.y = activationPoint[currentActivationPoint].y;
				currentActivationPoint ++;
			}
		}
		else
		{
			animator.Play("Default");
			genericTimer += FPStage.deltaTime;
			
			if (genericTimer > 30)
			{
				// The timer carries into the chosen state. At health 40 it becomes 50, so a walk
				// starts 50 units in; at 90 or more it starts at 0.
				genericTimer = 90 - Mathf.Min(health, 90); //this: This allows the boss to perform his attacks more often
				switch(extraAttack)
				{
					case 0:
						state = State_Walking; //this: perform walk attack
						break;
					
					case 1:
						state = State_Dash; //this: perform dash attack
						break;
				}
				if (extraAttacks == true)
					extraAttack = (extraAttack + 1) % 2;
			}
			InteractWithObjects();
			ShaderUpdate();
		}
	}
	
	public void State_Falling()
	{
		// Drops 20 per time unit and is clamped so it lands exactly on start.y.
		position.y = Mathf.Max(position.y -= 20 * FPStage.deltaTime, start.y);
		if (position.y <= start.y)
		{
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 15);
			animator.Play("Appear");
			state = State_Appear;
		}
	}
	
	/// <summary>
	/// Hub state. After the entry animation finishes, nextAction cycles 0 (walk or dash), 1 (fire
	/// lances), 2 (flip jump) and back to 0. The other attack states return here.
	/// </summary>
	void State_Appear()
	{
		Process360Movement(); //this: used to make the boss idle in place while in the air
		
		// Stops a flip jump's slide at the walk boundaries.
		if ((groundVel > 0 && position.x >= rightBoundary) || (groundVel < 0 && position.x <= leftBoundary))
			groundVel = 0;
		
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5)
		{
			// Actions wait until the current animation has played once.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				genericTimer = 0;
				
				switch(nextAction)
				{
					case 0:
						switch(extraAttack)
						{
							case 0:
								state = State_Walking;
								break;
							
							case 1:
								state = State_Dash;
								break;
						}
						if (extraAttacks == true)
							extraAttack = (extraAttack + 1) % 2;
						
						// Set after leaving, so the return from the walk or dash leads to a lance
						// shot.
						nextAction = 1;
						break;
					
					case 1:
						animator.Play("Shoot");
						FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5);
						// With three lances and nextLance 0, lance 0 loads and nextLance becomes
						// 1. At desperation health lance 1 also loads and nextLance becomes 2.
						lance[nextLance].loaded = true;
						nextLance ++;
						if (nextLance >= lance.Length)
							nextLance = 0;
						
						if (health <= desperationAttackHealth) //fire an extra lance at desperation health
						{
							lance[nextLance].loaded = true;
							nextLance ++;
							if (nextLance >= lance.Length)
								nextLance = 0;
						}
						
						// Each loaded lance swaps its body sprite for the detached blade, which
						// Action_SetChain then moves.
						for (int i = 0; i < lance.Length; i++)
						{
							if (lance[i].loaded == true)
							{
								savedSprites[i] = lanceSprites[i].sprite;
								lanceSprites[i].sprite = null;
								lance[i].parent.childSprite.enabled = true;
							}
						}
						state = State_Shooting;
						nextAction = 2;
						break;
					
					case 2:
						genericTimer = 0;
						// Jumps alternate sides because nextJump flips sign each time.
						groundVel = nextJump * jumpSpeed;
						nextJump *= -1;
						animator.Play("Flip");
						state = State_Appear;
						nextAction = 0;
						break;
				}
			}
		}
		
		// The angle test makes this tilt happen once. It assumes at least three lances.
		if (health <= desperationAttackHealth && lance[0].parent.angle == 0)
		{
			lance[0].parent.angle = 5;
			lanceSprites[0].transform.localRotation = Quaternion.Euler(0, 0, 5);
			lance[2].parent.angle = -5;
			lanceSprites[2].transform.localRotation = Quaternion.Euler(0, 0, -5);
		}
		
		if (health <= desperationAttackHealth && retreatAtDesperationAttack == true)
		{
			animator.Play("Retreat");
			state = State_Retreat;
			genericTimer = 0;
		}
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Walk attack. Wings open and two flames fire every 3 time units, then the wings close and the
	/// boss flip-jumps back to State_Appear.
	/// </summary>
	void State_Walking()
	{
		animator.Play("Walking");
		
		Process360Movement();
		
		if (colliderWall != null && wallCollision == false)
		{
			wallCollision = true;
			walkDirection = -walkDirection;
		}
		else
		if (colliderWall == null && wallCollision == true)
			wallCollision = false;
		
		// Gravity is applied here by hand at 0.5 per time unit when off the ground.
		if (onGround == true)
		{
			velocity.y = 0;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
		}
		
		genericTimer += FPStage.deltaTime;
		if (genericTimer < walkDuration - 40)
		{
			// Opens the wings by 4 per time unit, so they are fully open (-24) after 6 units.
			wingOpen = Mathf.Max(wingOpen -= 4 * FPStage.deltaTime, -24);
			if (wingOpen <= -24)
			{
				shootTimer += FPStage.deltaTime;
				if (shootTimer >= 3)
				{
					shootTimer = 0;
					// Flame A leaves wing tip 0 angled forward and down. Flame B leaves wing tip 2
					// angled backward and up. This needs at least three wing tips.
					ProjectileBasic flameA = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, wingTip[0].transform.position.x, wingTip[0].transform.position.y - 32);
					flameA.animatorController = flameAnimator; //this: assigns the animator variant you want instead of using the FPAnimatorDatabase
					flameA.animator = flameA.GetComponent<Animator>();
					flameA.animator.runtimeAnimatorController = flameA.animatorController;
					flameA.direction = direction;
					flameA.angle = 0;
					flameA.velocity.x = 4;
					if (direction == FPDirection.FACING_LEFT)
						flameA.velocity.x *= -1;
					flameA.velocity.y = -4;
					flameA.gravityStrength = flameGravityA;
					flameA.explodeType = FPExplodeType.NONE;
					flameA.sfxExplode = null;
					flameA.parentObject = this;
					flameA.faction = faction;
					
					float offset;
					// Moves flame B 12 units toward the boss's back for either facing.
					if (direction == FPDirection.FACING_LEFT)
						offset = 12;
					else
						offset = -12;
					
					ProjectileBasic flameB = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, wingTip[2].transform.position.x + offset, wingTip[2].transform.position.y);
					flameB.animatorController = flameAnimator; //this: assigns the animator variant you want instead of using the FPAnimatorDatabase
					flameB.animator = flameB.GetComponent<Animator>();
					flameB.animator.runtimeAnimatorController = flameB.animatorController;
					flameB.direction = direction;
					flameB.angle = 0;
					flameB.velocity.x = -4;
					if (direction == FPDirection.FACING_LEFT)
						flameB.velocity.x *= -1;
					flameB.velocity.y = 4;
					flameB.gravityStrength = flameGravityB;
					flameB.explodeType = FPExplodeType.NONE;
					flameB.sfxExplode = null;
					flameB.parentObject = this;
					flameB.faction = faction;
				}
			}
		}
		else
		{
			shootTimer = 0;
			wingOpen = Mathf.Min(wingOpen += 4 * FPStage.deltaTime, 0);
		}
		if (health <= desperationAttackHealth && retreatAtDesperationAttack == true)
		{
			animator.Play("Retreat");
			state = State_Retreat;
			wingOpen = 0;
			genericTimer = 0;
		}
		// Wing tips follow wingOpen every walking frame, including the frame the boss switches to
		// retreat.
		for (int i = 0; i < wingTip.Length; i++)
		{
			wingTip[i].transform.localPosition = new Vector3(wingTip[i].transform.localPosition.x, wingTipOffset[i] + wingOpen, wingTip[i].transform.localPosition.z);
		}
		// The 40 minimum leaves time for the wings to close even when walkDuration is small.
		if (genericTimer > Mathf.Max(walkDuration, 40))
		{
			genericTimer = 0;
			groundVel = nextJump * jumpSpeed;
			nextJump *= -1;
			animator.Play("Flip");
			state = State_Appear;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Extends loaded lances. genericTimer (0 when entering from State_Appear) grows by lanceSpeed
	/// each time unit. With distance 200 and speed 10 it reaches full length in 20 units.
	/// </summary>
	void State_Shooting()
	{
		genericTimer += lanceSpeed * FPStage.deltaTime;
		if (genericTimer >= lanceDistance)
		{
			genericTimer = lanceDistance;
			state = State_Hold;
			// Chain fire starts three links short of the tip.
			currentChain = lance[0].chain.Length - 3;
			shootTimer = 0;
		}
		
		// Runs after the clamp, so the final frame draws the lance at full length.
		Action_SetChain();
		LanceCollision();
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Holds the lances out. Every 0.9 time units it fires two links' worth of stationary flames,
	/// one link further inward each call.
	/// </summary>
	void State_Hold()
	{
		shootTimer += FPStage.deltaTime;
		if (shootTimer >= 0.9f)
		{
			shootTimer = 0;
			Action_ChainFire();
			Action_ChainFire();
		}
		
		// Counts down from lanceDistance. The reset afterwards gives State_Retract the full length
		// to pull back.
		genericTimer -= FPStage.deltaTime;
		if (genericTimer < lanceDistance - lanceDuration)
		{
			shootTimer = 0;
			genericTimer = lanceDistance;
			animator.Play("Default");
			state = State_Retract;
			return;
		}
		else
		for (int i = 0; i < lance.Length; i++)
		{
			if (lance[i].loaded == true)
			{
				// Blade height mixes the body sprite's height over the boss with origin.y at 3 to
				// 1, so it follows the bob. A sprite 20 above with origin.y 4 gives (60 + 4) / 4 =
				// 16.
				float distance = ((lanceSprites[i].transform.position.y - position.y) * 3 + lance[i].origin.y) * 0.25f;
				lance[i].parent.yOffset = distance + Mathf.Sin(Mathf.Deg2Rad * lance[i].parent.angle) * lanceDistance;
				for (int chain = 0; chain < lance[i].chain.Length; chain++)
				{
					// Only link heights are updated here. Each link sits 16 more units back,
					// capped at lanceDistance, and keeps the x set by the last Action_SetChain.
					float chainDistance = Mathf.Max(-lanceDistance, (chain + 1) * -16);
					lance[i].chain[chain].yOffset = lance[i].parent.yOffset + Mathf.Sin(Mathf.Deg2Rad * lance[i].parent.angle) * chainDistance;
				}
			}
		}
		if (walkWhileLancing == true)
		{
			animator.Play("Walking");
			
			Process360Movement();
			
			if (colliderWall != null && wallCollision == false)
			{
				wallCollision = true;
				walkDirection = -walkDirection;
			}
			else
			if (colliderWall == null && wallCollision == true)
				wallCollision = false;
			
			if (onGround == true)
			{
				velocity.y = 0;
			}
			else
			{
				position.y += velocity.y * FPStage.deltaTime;
				velocity.y -= 0.5f * FPStage.deltaTime;
			}
		}
		else
			animator.Play("Default");
		LanceCollision();
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Pulls lances back at lanceSpeed. At length 0 it restores body sprites, hides blades and
	/// links, and returns to State_Appear, whose next action is the flip jump.
	/// </summary>
	void State_Retract()
	{
		genericTimer -= lanceSpeed * FPStage.deltaTime;
		if (genericTimer <= 0)
		{
			genericTimer = 0;
			
			// A final pass at length 0 puts blades and links back on their origins before they are
			// hidden.
			Action_SetChain();
			for (int i = 0; i < lance.Length; i++)
			{
				if (lance[i].loaded == true)
				{
					lanceSprites[i].sprite = savedSprites[i];
					lance[i].parent.childSprite.enabled = false;
					lance[i].loaded = false;
				}
				for (int chain = 0; chain < lance[i].chain.Length; chain++)
					lance[i].chain[chain].childSprite.enabled = false;
			}
			
			animator.Play("Shoot");
			state = State_Appear;
			return;
		}
		
		Action_SetChain();
		LanceCollision();
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Until the timer passes 5 and the animation has finished, the boss only turns to face
	/// start.x. Then it charges at 12 per time unit, dropping a shockwave every 4 units.
	/// </summary>
	public void State_Dash()
	{
		animator.Play("Dash");
		genericTimer += FPStage.deltaTime;
		
		bool leaveState = false;
		
		if (genericTimer > 5 && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			if (direction == FPDirection.FACING_RIGHT)
			{
				groundVel = 12f;
				// The dash ends past the walkRange edge measured from start.x, or after 120 time
				// units if that edge is never reached.
				if (position.x > start.x + walkRange.right || genericTimer > 120)
					leaveState = true;
			}
			else
			{
				groundVel = -12f;
				if (position.x < start.x + walkRange.left || genericTimer > 120)
					leaveState = true;
			}
			
			shootTimer += FPStage.deltaTime;
			if (shootTimer >= 4)
			{
				shootTimer = 0;
				SmallShockwave wave = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x, position.y - halfHeight);
				wave.angle = angle;
				wave.scale = scale;
				wave.faction = faction;
			}
			
			Process360Movement();
		}
		else
		{
			if (position.x > start.x)
				direction = FPDirection.FACING_LEFT;
			else
				direction = FPDirection.FACING_RIGHT;
		}
		
		if (leaveState == true)
		{
			animator.Play("Dash_End");
			genericTimer = 0;
			groundVel = 0;
			state = State_Appear;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Tells the boss HUD to move out every frame. After the animation finishes, rises 20 per time
	/// unit to start.y + startYOffset and is then destroyed.
	/// </summary>
	public void State_Retreat()
	{
		FPBossHud bossHud = gameObject.GetComponent<FPBossHud>();
		if (bossHud != null)
		{
			bossHud.state = FPBossHud.STATE_MOVE_OUT;
		}
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				position.y += 20 * FPStage.deltaTime;
				if (position.y >= start.y + startYOffset)
					FPStage.DestroyStageObject(this);
			}
		}
		ShaderUpdate();
	}
	
	/// <summary>
	/// Death sequence from 35 to 270. Below 70: small explosions in slow motion. From 70 to 220:
	/// normal speed and big explosions. At 220: dismantle. At 270: drops and removal. genericFlag
	/// latches the one-time steps.
	/// </summary>
	void State_Death()
	{
		animator.Play("Defeated");
		
		genericTimer += FPStage.deltaTime;
		
		if (genericTimer < 70)
		{
			genericFlag = false;
			groundVel = 0;
			// True for about a quarter unit in every 2, so a few explosions fire per cycle.
			if (Mathf.Repeat(genericTimer, 2) < 0.25f)
			{
				flashTime = 2;
				FPStage.CreateStageObject(Explosion.classID,
					position.x + UnityEngine.Random.Range(-24f, 24f),
					position.y + UnityEngine.Random.Range(-24f, 24f));
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5);
			}
			if (Mathf.Repeat(genericTimer, 4) < 0.25f)
			{
				// The integer Random.Range excludes its upper bound, so only clips 0 and 1 are
				// picked.
				FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, 2)]);
			}
		}
		else
		if (genericTimer >= 70 && genericTimer < 220)
		{
			if (genericFlag == false)
			{
				FPStage.SetGameSpeed(1.00f);
				genericFlag = true;
			}
			
			explodeTimer += FPStage.deltaTime;
			if (explodeTimer > 8)
			{
				// The next big explosion comes 7 to 10 time units later.
				explodeTimer = UnityEngine.Random.Range(-2f, 1f);
				flashTime = 4;
				
				Vector2 gizmos1 = new Vector2(transform.position.x + UnityEngine.Random.Range(-80f, 80f), transform.position.y + UnityEngine.Random.Range(-80f, 80f));
				FPStage.CreateStageObject(Explosion.classID,
					gizmos1.x,
					gizmos1.y);
				FPAudio.PlayStaticSfx(sfxBigExplode);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
			}
		}
		else
		if (genericTimer >= 220)
		{
			if (genericFlag == true)
			{
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 40);
				genericFlag = false;
				
				// The field is replaced by the spawned copy.
				deathExplosion = Instantiate(deathExplosion);
				deathExplosion.transform.position = transform.position;
				FPStage.DismantleBoss(gameObject, animator);
				FPAudio.PlaySfx(sfxBossExplode);
				
				velocity = new Vector2(0, 0);
				// Pins the clock at 220 after the one-time step, so the final 50 units are
				// measured from here.
				genericTimer = 220;
			}
			
			if (genericTimer >= 270)
			{
				if (bgmBoss != null && FPStage.FindObjectType("ItemStarCard") > -1)
				{
					FPStage.CreateStageObject(ItemStarCard.classID, position.x, position.y);
				}
				
				FPStage.CreateStageObject(Shade.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
			}
		}
		
		// Movement and gravity continue during death, so the body settles onto the ground.
		Process360Movement();
		
		if (onGround == true)
		{
			velocity.y = 0;
			groundVel = 0;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
		}
		ShaderUpdate();
	}
	
	/// <summary>
	/// Sets groundVel only when walkDirection agrees with facing. Distance 1, walkDirection -1 and
	/// walkSpeed 3 while facing left give -3.
	/// </summary>
	void Movement(float distance)
	{
		if ((walkDirection > 0 && direction == FPDirection.FACING_RIGHT)
			|| (walkDirection < 0 && direction == FPDirection.FACING_LEFT))
			groundVel = distance * walkDirection * walkSpeed;
	}
	/// <summary>
	/// Same as Movement, but applies only when walkDirection opposes facing, so the boss moves
	/// backward.
	/// </summary>
	void BackMovement(float distance)
	{
		if ((walkDirection < 0 && direction == FPDirection.FACING_RIGHT)
			|| (walkDirection > 0 && direction == FPDirection.FACING_LEFT))
			groundVel = distance * walkDirection * walkSpeed;
	}
	/// <summary>
	/// Sends walkDirection back inward once the boss is outside its boundaries. It is gated on
	/// activation because the boundaries are set then.
	/// </summary>
	void WallCheck()
	{
		if (bossActivated == true && position.x < leftBoundary)
		{
			walkDirection = 1;
		}
		if (bossActivated == true && position.x > rightBoundary)
		{
			walkDirection = -1;
		}
	}
	
	/// <summary>
	/// A player at exactly the same x makes the boss face left.
	/// </summary>
	void LookAtPlayer()
	{
		if (targetPlayer != null)
		{
			if (targetPlayer.position.x <= position.x)
				direction = FPDirection.FACING_LEFT;
			else
				direction = FPDirection.FACING_RIGHT;
		}
	}
	
	/// <summary>
	/// Judges facing from where the boss will be 10 time units ahead. At x 100 with groundVel -2
	/// and start.x 90, 80 &lt; 90 gives facing right.
	/// </summary>
	void SetDirection()
	{
		if (position.x + (groundVel * 10) < start.x)
			direction = FPDirection.FACING_RIGHT;
		else
			direction = FPDirection.FACING_LEFT;
	}
	
	/// <summary>
	/// Builds one hitbox per loaded lance, 104 wide from 32 past the blade's horizontal offset and
	/// 16 tall around its height. It turns the boss to the lance angle so the oriented check
	/// follows the tilt, then restores the angle.
	/// </summary>
	void LanceCollision()
	{
		float restAngle = angle;
		for (int i = 0; i < lance.Length; i++)
		{
			if (lance[i].loaded == true)
			{
				FPBaseObject obj = null;
				
				hbAttack.left = Mathf.Abs(lance[i].parent.xOffset) + 32;
				hbAttack.right = hbAttack.left + 104;
				hbAttack.top = lance[i].parent.yOffset + 8;
				hbAttack.bottom = lance[i].parent.yOffset - 8;
				hbAttack.enabled = true; //this is used to tell the code to use 90 degree collision walls instead of 360
				angle = lance[i].parent.angle;
				
				while (FPStage.ForEach(FPPlayer.classID, ref obj))
				{
					FPPlayer player = (FPPlayer)obj;
					if (FPCollision.CheckOOBB(this, hbAttack, obj, player.hbTouch) && player.invincibilityTime <= 0)
					{
						// Every frame a lance overlaps a player who is not invincible adds 0.5
						// damage.
						player.healthDamage += 0.5f;
						// The spark sits three quarters of the way from the blade to the player,
						// plus up to 20 units of jitter.
						FPStage.CreateStageObject(HitSpark.classID,
						(((player.position.x * 3) + lance[i].parent.transform.position.x) * 0.25f) + UnityEngine.Random.Range(-20f, 20f),
						(((player.position.y * 3) + lance[i].parent.transform.position.y) * 0.25f) + UnityEngine.Random.Range(-20f, 20f));
						//hit player
					}
				}
				angle = restAngle;
			}
		}
	}
	
	/// <summary>
	/// Places each loaded blade genericTimer units along its angle from origin, mirrored on x when
	/// facing left. Links trail 16 units apart back toward the boss, capped at the current length.
	/// At length 40 the links sit 16, 32, 40, 40 and so on, bunching at the origin.
	/// </summary>
	void Action_SetChain()
	{
		for (int i = 0; i < lance.Length; i++)
		{
			if (lance[i].loaded == true)
			{
				lance[i].parent.xOffset = lance[i].origin.x + Mathf.Cos(Mathf.Deg2Rad * lance[i].parent.angle) * genericTimer;
				
				if (direction == FPDirection.FACING_LEFT)
					lance[i].parent.xOffset *= -1;
				lance[i].parent.yOffset = lance[i].origin.y + Mathf.Sin(Mathf.Deg2Rad * lance[i].parent.angle) * genericTimer;
				
				for (int chain = 0; chain < lance[i].chain.Length; chain++)
				{
					lance[i].chain[chain].childSprite.enabled = true;
					
					float distance;
					if (direction == FPDirection.FACING_RIGHT)
					{
						distance = Mathf.Max(-genericTimer, (chain + 1) * -16);
						lance[i].chain[chain].yOffset = lance[i].parent.yOffset + Mathf.Sin(Mathf.Deg2Rad * lance[i].parent.angle) * distance;
					}
					else
					{
						distance = Mathf.Min(genericTimer, (chain + 1) * 16);
						lance[i].chain[chain].yOffset = lance[i].parent.yOffset - Mathf.Sin(Mathf.Deg2Rad * lance[i].parent.angle) * distance;
					}
					lance[i].chain[chain].xOffset = lance[i].parent.xOffset + Mathf.Cos(Mathf.Deg2Rad * lance[i].parent.angle) * distance;
					lance[i].chain[chain].angle = lance[i].parent.angle;
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns a motionless, gravity-free flame at link currentChain of every loaded lance, then
	/// steps one link inward. With 12 links it uses 9 down to 1 and then restarts at 9, so link 0
	/// is never used.
	/// </summary>
	void Action_ChainFire()
	{
		for (int i = 0; i < lance.Length; i++)
		{
			if (lance[i].loaded == true)
			{
				ProjectileBasic flame = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, lance[i].chain[currentChain].transform.position.x, lance[i].chain[currentChain].transform.position.y);
				flame.animatorController = chainFireAnimator; //this: assigns the animator variant you want instead of using the FPAnimatorDatabase
				flame.animator = flame.GetComponent<Animator>();
				flame.animator.runtimeAnimatorController = flame.animatorController;
				flame.direction = direction;
				flame.angle = 0;
				flame.velocity.x = 0;
				flame.velocity.y = 0;
				flame.gravityStrength = 0;
				flame.explodeType = FPExplodeType.NONE;
				flame.sfxExplode = null;
				flame.parentObject = this;
				flame.faction = faction;
			}
		}
		currentChain -= 1;
		if (currentChain <= 0)
			currentChain = lance[0].chain.Length - 3;
	}
	/// <summary>
	/// Fires three pairs of flames, at i = 0, 20 and 40 degrees plus offset. Each pair starts 20
	/// units out around (position.x, head height) on opposite sides and moves outward at 4. Only
	/// velocity x is mirrored when facing left.
	/// </summary>
	void Action_FireSpin(float offset)
	{
		int offsetValue = 20;
		for (int i = 0; i < 60; i += offsetValue)
		{
			ProjectileBasic flame = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * (i + offset)) * 20, head.transform.position.y + Mathf.Sin(Mathf.Deg2Rad * (i + offset)) * 20);
			flame.animatorController = flameAnimator; //this: assigns the animator variant you want instead of using the FPAnimatorDatabase
			flame.animator = flame.GetComponent<Animator>();
			flame.animator.runtimeAnimatorController = flame.animatorController;
			flame.direction = direction;
			flame.angle = 0;
			flame.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i + offset)) * 4;
			if (direction == FPDirection.FACING_LEFT)
				flame.velocity.x *= -1;
			flame.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i + offset)) * 4;
			flame.gravityStrength = 0.25f;
			flame.explodeType = FPExplodeType.NONE;
			flame.sfxExplode = null;
			flame.parentObject = this;
			flame.faction = faction;
			
			ProjectileBasic flame2 = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * (i + 180 + offset)) * 20, head.transform.position.y + Mathf.Sin(Mathf.Deg2Rad * (i + 180 + offset)) * 20);
			flame2.animatorController = chainFireAnimator; //this: assigns the animator variant you want instead of using the FPAnimatorDatabase
			flame2.animator = flame2.GetComponent<Animator>();
			flame2.animator.runtimeAnimatorController = flame2.animatorController;
			flame2.direction = direction;
			flame2.angle = 0;
			flame2.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i + 180 + offset)) * 4;
			if (direction == FPDirection.FACING_LEFT)
				flame2.velocity.x *= -1;
			flame2.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i + 180 + offset)) * 4;
			flame2.gravityStrength = 0.25f;
			flame2.explodeType = FPExplodeType.NONE;
			flame2.sfxExplode = null;
			flame2.parentObject = this;
			flame2.faction = faction;
		}
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
	}
	
	/// <summary>
	/// Plays the given clip through FPAudio.
	/// </summary>
	void PlaySound(AudioClip clip)
	{
		FPAudio.PlaySfx(clip);
	}
	
	/// <summary>
	/// Spawns a 64 by 200 warning box that follows the boss for 120. The open side flag depends on
	/// facing.
	/// </summary>
	void CreateWarning()
	{
		Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		warning.parentObject = this;
		warning.warningBoxSize.x = 64;
		warning.warningBoxSize.y = 200;
		warning.top = false;
		if (direction == FPDirection.FACING_RIGHT)
		{
			warning.left = true;
			warning.right = false;
		}
		else
		{
			warning.left = false;
			warning.right = true;
		}
		warning.bottom = false;
		warning.duration = 120;
		warning.snapToParent = true;
		warning.parentOffset.x = 0;
		warning.parentOffset.y = 0;
	}
	/// <summary>
	/// Spawns a burst at the boss's feet, stretched 3 wide and 0.5 tall.
	/// </summary>
	void Shockwave()
	{
		WhiteBurst wave = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y - halfHeight);
		wave.scale.x = 3;
		wave.scale.y = 0.5f;
	}
	void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		// The sprite index spreads debris across x. With 4 sprites the centre speeds are -6, -2, 2
		// and 6, plus up to 8 at random.
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16f / debrisSprites.Length));
		// Pieces thrown sideways faster get less upward speed, 0.75 per unit of horizontal speed.
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
