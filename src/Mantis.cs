/*
 * Runs a ground enemy that walks along terrain with 360-degree movement, turning at the edges of
 * walkRange measured from its spawn point, hopping when terrain lies ahead and punching on a
 * timer. Update calls the state delegate. State_Default handles walking and switches to State_Jump
 * or State_Punch, both of which return to State_Default. Damage from InteractWithObjects leads to
 * State_Frozen or State_Death, where the body falls and spins until it meets terrain, then bursts
 * into debris, releases an ItemCore and destroys itself.
 */
using UnityEngine;



public class Mantis : FPBase360Enemy

{

	private float genericTimer = 0;
	/// <summary>
	/// Spawn point recorded in Start; the walkRange bounds are offsets from this point, not from
	/// the current position.
	/// </summary>
	Vector2 start;
	float flashTime = 0;
	bool flashing = false;

	/// <summary>
	/// Builds up on every State_Default frame, and a punch starts once it passes 60 while the
	/// Mantis is grounded.
	/// </summary>
	private float punchTimer = 0;

	public static int classID = 0;

	[HideInInspector]public Animator animator;
	[HideInInspector] public SpriteRenderer spriteRenderer;

	[Header("Mantis Settings")]
	public FPHitBox hbAttack;
	/// <summary>
	/// Only the sign matters: negative walks left, and zero or positive walks right; State_Default
	/// flips it at the walkRange bounds.
	/// </summary>
	public float moveDirection;
	public FPHitBox walkRange;
	public float maxWalkSpeed;
	/// <summary>
	/// Selects the shorter hitStun in SetPlayerKnockback.
	/// </summary>
	[HideInInspector] public bool knockbackEnabled;

	[Header("Sfx Settings")]
	public AudioClip sfxWalk;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Outlines the weakpoint in red, the attack box in orange and the walk range in white; the
	/// walk range is drawn around the current transform, but at runtime it is measured from start.
	/// </summary>
	void OnDrawGizmosSelected ()
	{
		Vector3 a;
		Vector3 b;
		a.z = 0;
		b.z = 0;
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0.00f, 0.00f, 1.00f);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.bottom;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.left;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.right;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
		}
		if (hbAttack.visible)
		{
			Gizmos.color = new Color(1.00f, 0.50f, 0.00f, 1.00f);
			a.x = transform.position.x + hbAttack.left;
			b.x = transform.position.x + hbAttack.right;
			a.y = transform.position.y + hbAttack.top;
			b.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbAttack.left;
			b.x = transform.position.x + hbAttack.right;
			a.y = transform.position.y + hbAttack.bottom;
			b.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbAttack.left;
			b.x = transform.position.x + hbAttack.left;
			a.y = transform.position.y + hbAttack.top;
			b.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbAttack.right;
			b.x = transform.position.x + hbAttack.right;
			a.y = transform.position.y + hbAttack.top;
			b.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(a, b);
		}
		if (walkRange.visible)
		{
			Gizmos.color = new Color(1.00f, 1.00f, 1.00f, 1.00f);
			a.x = transform.position.x + walkRange.left;
			b.x = transform.position.x + walkRange.right;
			a.y = transform.position.y + walkRange.top;
			b.y = transform.position.y + walkRange.top;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + walkRange.left;
			b.x = transform.position.x + walkRange.right;
			a.y = transform.position.y + walkRange.bottom;
			b.y = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + walkRange.left;
			b.x = transform.position.x + walkRange.left;
			a.y = transform.position.y + walkRange.top;
			b.y = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + walkRange.right;
			b.x = transform.position.x + walkRange.right;
			a.y = transform.position.y + walkRange.top;
			b.y = transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(a, b);
		}
	}

	/// <summary>
	/// Records the spawn position before anything moves, and finishes by deactivating its own
	/// GameObject, so it stays idle until reactivated.
	/// </summary>
	void Start ()
	{

		start.x = transform.position.x;
		start.y = transform.position.y;

		state = State_Default;

		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;

		gameObject.SetActive(false);
	}
	

	void Update ()
	{
		if (invincibility > 0) invincibility -= FPStage.deltaTime;
		if (FPStage.objectsRegistered && state != null) state();
		// Mirrors through scale.x: 1 when facing left and -1 when facing right.
		if (direction == FPDirection.FACING_LEFT)  scale.x = 1;
		else scale.x = -1;
	}
	

	/// <summary>
	/// On a kill the animation resets to Default, and the object stays active for the death fall
	/// with 20 units of invincibility.
	/// </summary>
	void InteractWithObjects ()
	{
		int damageResult = DamageCheck();
		if (damageResult == DAMAGED) flashTime = 2;
		if (damageResult == KILLED)
		{
			flashTime = 2;
			animator.Play("Default");
			FPAudio.PlaySfx(sfxKO);
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			invincibility = 20;
		
		}
		if (damageResult == FROZEN)
		{
			health = 1;
			state = State_Frozen;
			animator.speed = 0;
		}
	}
	

	/// <summary>
	/// Looks up the child renderer on each swap instead of caching it.
	/// </summary>
	void ShaderUpdate ()
	{
		if (this != null)
		{
			if (flashTime > 0)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing) {
					GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing)
			{
				GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	
	void State_Default ()
	{
		// Walk animation speed follows ground speed with a floor of 0.5; for example, groundVel 2
		// gives 0.7.
		animator.speed = Mathf.Max(0.5f, (Mathf.Abs(groundVel) * 0.35f));


		InteractWithObjects();
		ShaderUpdate();

		// Moves along the terrain first, then copies groundAngle so the sprite tilts with the
		// slope.
		Process360Movement();
		angle = groundAngle;

		// Ground speed is reset to full walking speed every frame; because facing tracks the
		// player, Reverse plays whenever the Mantis walks away from the way it faces.
		if (moveDirection < 0)
		{
			groundVel = -maxWalkSpeed;

			if (direction == FPDirection.FACING_RIGHT) animator.Play("Reverse");
			else animator.Play("Default");
		}
		else
		{
			groundVel = maxWalkSpeed;

			if (direction == FPDirection.FACING_LEFT) animator.Play("Reverse");
			else animator.Play("Default");
		}

		if (!frozen)
		{
			FPPlayer player = FPStage.FindNearestPlayer(this);
			if (player != null)
			{
				if (player.position.x < position.x) direction = FPDirection.FACING_LEFT;
				else direction = FPDirection.FACING_RIGHT;
			}
		}

		// Off the ground, it applies its own vertical motion with gravity of 0.375 per time unit.
		if (onGround)
		{
			velocity.y = 0;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.015f * 25 * FPStage.deltaTime;
		}

		bool terrainColWall = false;
		// Crossing a bound while still heading outward negates prevGroundVel and points
		// moveDirection back inside; the next frame sets groundVel from moveDirection again.
		if (position.x < (start.x + walkRange.left))
		{
			if (groundVel < 0)
				groundVel = -prevGroundVel;

			moveDirection = 1;
		}
		else if (position.x > (start.x + walkRange.right))
		{
			if (groundVel > 0)
				groundVel = -prevGroundVel;

			moveDirection = -1;
		}
		
		// Probes with a radius-8 circle placed 96 units ahead and 32 up; position is shifted and
		// restored around the check, so each offset must be undone before anything else reads
		// position.
		position.y += 32;

		if (moveDirection > 0)
		{
			position.x += 96;
			if (FPCollision.CheckTerrainCircle(this, 8))
				terrainColWall = true;
			position.x -= 96;
		}
		else
		{
			position.x -= 96;
			if (FPCollision.CheckTerrainCircle(this, 8))
				terrainColWall = true;
			position.x += 96;
		}

		position.y -= 32;
		

		// Terrain ahead while grounded starts a jump with upward speed 9, which under 0.375
		// gravity rises for about 24 units.
		if (terrainColWall && onGround)
		{
			state = State_Jump;
			animator.Play("Jump");
			animator.speed = 1;

			velocity.y = 9;
			onGround = false;
		}
			

		punchTimer += FPStage.deltaTime;
		

		if (punchTimer > 60 && onGround)
		{
			punchTimer = 0;
			animator.Play("Punch");
			animator.speed = 1;

			state = State_Punch;
		}
	}
	

	void State_Jump ()
	{
		InteractWithObjects();
		ShaderUpdate();

		// No movement is processed until 30% of the Jump animation has played, which gives the
		// jump a wind-up.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.3f)
		{
			Process360Movement();
			
			// In the air it accelerates by 0.25 per unit toward ±maxWalkSpeed in moveDirection,
			// with groundVel held at 0.
			if (moveDirection < 0)
				velocity.x = Mathf.Max(velocity.x - (0.25f * FPStage.deltaTime), -maxWalkSpeed);
			else
				velocity.x = Mathf.Min(velocity.x + (0.25f * FPStage.deltaTime), maxWalkSpeed);
			
			groundVel = 0;
			
			// Landing resets vertical speed and restarts walking from the first frame.
			if (onGround)
			{
				velocity.y = 0;

				animator.Play("Default", -1, 0);

				state = State_Default;
			}
			else
			{
				position.y += velocity.y * FPStage.deltaTime;
				velocity.y -= 0.015f * 25 * FPStage.deltaTime;
			}
		}
	}
	

	void State_Punch ()
	{
		InteractWithObjects();
		ShaderUpdate();
		
		// Bleeds off horizontal speed by 0.25 per unit toward zero during the punch.
		if (velocity.x > 0)
			velocity.x = Mathf.Max(velocity.x - (0.25f * FPStage.deltaTime), 0);
		else if (velocity.x < 0)
			velocity.x = Mathf.Min(velocity.x + (0.25f * FPStage.deltaTime), 0);
		

		FPBaseObject baseObj = null;
		// Each frame, every player is tested for overlap between hbAttack and that player's
		// hbTouch.
		while (FPStage.ForEach(FPPlayer.classID, ref baseObj))
		{
			FPPlayer player = (FPPlayer)baseObj;
			if (FPCollision.CheckOOBB(this, hbAttack, baseObj, player.hbTouch))
			{
				// A player who is not invincible takes 0.5 damage, and knockback applies only
				// while guardTime is within GUARD_VULNERABILITY_PERIOD.
				if (player.invincibilityTime <= 0)
				{
					if (player.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD) SetPlayerKnockback(player);
					player.healthDamage += 0.5f;
					player.Action_HitSpark(this);
				}
				else if (player.state == player.State_Hurt && player.invincibilityTime <= 48)
				{
					// A player already hurt, with invincibility at or below 48, is hit again and
					// has invincibility cleared, so later frames of the same punch can still land.
					if (player.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD) SetPlayerKnockback(player);
					player.healthDamage += 0.5f;
					player.invincibilityTime = 0;
					player.Action_HitSpark(this);
				}
			}
		}
		
		// Returns to walking once the Punch animation has played through once.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			animator.Play("Default", -1, 0);

			state = State_Default;
		}
	}
	
	/// <summary>
	/// Gives hitStun 4 when knockbackEnabled and 15 otherwise, and pushes the player 10 units in
	/// the facing direction.
	/// </summary>
	void SetPlayerKnockback (FPPlayer playerClassRef)
	{
		if (knockbackEnabled) playerClassRef.hitStun = 4;
		else playerClassRef.hitStun = 15;
		if (direction == FPDirection.FACING_RIGHT) playerClassRef.hurtKnockbackX = 10;
		else playerClassRef.hurtKnockbackX = -10;
	}

	void State_Frozen ()
	{
		// Builds the ice once, twice as wide as tall and raised by 6, with the back block sorted
		// behind at -2.
		if (frozen == false && freezeTimer > 0) {
			iceBlockBack = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3 (2, 1, 1);
			iceBlockBack.yOffset = 6;
			iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;

			iceBlock = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3 (2, 1, 1);
			iceBlock.yOffset = 6;
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Death ()
	{
		// Falls with gravity 0.3 per unit, drifts by its velocity and spins by deathSpinSpeed
		// every frame.
		velocity.y -= 0.015f * 20 * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		// Damage is still checked while falling: another kill only re-flashes and clears frozen,
		// and a freeze sends it to State_Frozen.
		int damageResult = DamageCheck();
		if (damageResult == KILLED)
		{
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);
			frozen = false;
		}
		if (damageResult == FROZEN)
		{
			health = 1;
			state = State_Frozen;
			animator.speed = 0;
		}

		// Ends on the first frame it is not rising and a radius-16 circle touches terrain.
		if (velocity.y <= 0 && FPCollision.CheckTerrainCircle(this, 16))
		{
			// Each slot i swaps with a random slot from i to the end, so each fan position in
			// Action_Debris still gets exactly one sprite.
			for (int i = 0; i < debrisSprites.Length; i ++)
			{
				Sprite temp = debrisSprites[i];
				int ind = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[ind];
				debrisSprites[ind] = temp;
			}
			for (int i = 0; i < debrisSprites.Length; i ++) Action_Debris(i);

			// Releases the core with 20% of the body's horizontal speed and an upward speed of 5.
			ItemCore core = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
				core.state = core.State_Released;
				core.velocity.x = velocity.x * 0.2f;
				core.velocity.y = 5;

			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		
		ShaderUpdate();
	}
	
	void Action_Debris (int sprite)
	{
		// Raises the target player's screen shake to at least 10, leaving any larger value
		// unchanged.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);

		Debris deb = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Same fan spread as in Macer: with 4 sprites the centres are -6, -2, 2 and 6, each plus
		// up to ±8 at random.
		deb.velocity.x = (Random.Range(-8.0f, 8.0f) - 8) + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
		deb.velocity.y = Random.Range(8.0f, 20.0f) - (Mathf.Abs(deb.velocity.x) * 0.75f);
		deb.gravityStrength = -0.7f;
		deb.debrisSprite = debrisSprites[sprite];
		deb.playSound = true;
	}
}
