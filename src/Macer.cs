/*
 * Runs an enemy that swings a spiked ball on a chain of child sprites and throws it at the nearest
 * player at intervals. Update calls whichever State_ method is stored in state. In State_Default,
 * the single counter shootTimer decides when the enemy turns to face the player, when the warning
 * appears, when the ball reappears and when it is thrown. Damage results from InteractWithObjects
 * switch to State_Frozen or State_Death, detach the chain and release the ball. State_Death then
 * reuses shootTimer as its explosion clock until the object destroys itself.
 */
using UnityEngine;



public class Macer : FPBaseEnemy

{

	/// <summary>
	/// Starts mid-cycle at 50, so a new Macer is already inside the 30 to 80 facing window and
	/// reaches the warning at 60 after about ten time units at speed 1.
	/// </summary>
	private float shootTimer = 50.0f;

	/// <summary>
	/// Scaled by the cosine of the swing phase when a ball is released, so the actual horizontal
	/// speed depends on where in the swing the throw happens.
	/// </summary>
	public float shotVelocityX = 7;

	public float shotVelocityY = 6;

	public float shotGravity = -0.5f;

	public float shotDuration = 120;

	/// <summary>
	/// Counts down in ShaderUpdate; each hit sets it to 2, so the flash material shows for about
	/// two time units.
	/// </summary>
	private float flashTime = 0;

	/// <summary>
	/// Records whether the flash material is applied, so materials are swapped only on a change and
	/// not every frame.
	/// </summary>
	private bool flashing;

	/// <summary>
	/// Multiplies how fast shootTimer advances, so it stretches or shrinks the whole
	/// swing-and-throw cycle.
	/// </summary>
	public float speed = 1.0f;

	bool hasShot;



	/// <summary>
	/// Shared by every Macer; each Start overwrites it with the ID returned by
	/// FPStage.RegisterObjectType.
	/// </summary>
	public static int classID = 0;



	[HideInInspector]public Animator animator;

	private Renderer render;
	
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip[] sfxExplode = new AudioClip[3];
	public AudioClip sfxBigExplode;

	
	
	[Header("Macer Settings")]
	public FPChildSprite[] chainSprites;
	/// <summary>
	/// Also replaced by an instance in Start; this is the ball held while swinging, whereas thrown
	/// balls are separate MacerBall objects spawned at its position.
	/// </summary>
	public MacerBall spikeballSprite;
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Editor-only red outline of the weakpoint hitbox, offset from the transform position, drawn
	/// only when the hitbox is flagged visible.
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
	}

	/// <summary>
	/// Instantiates the chain and ball copies and points their parentObject at this enemy, so each
	/// Macer owns its own set; the ball also takes this enemy's faction.
	/// </summary>
	void Start ()
	{
		for (int i = 0; i < chainSprites.Length; i ++)
		{
			chainSprites[i] = Object.Instantiate(chainSprites[i]);
			chainSprites[i].parentObject = this;
		}

		spikeballSprite = Object.Instantiate(spikeballSprite);
		spikeballSprite.parentObject = this;
		spikeballSprite.faction = this.faction;

		state = State_Default;

		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}
	

	void Update ()
	{
		// Invincibility ticks down before the state runs, and states are skipped until FPStage
		// reports that objects are registered.
		if (invincibility > 0) invincibility -= FPStage.deltaTime;
		if (FPStage.objectsRegistered && state != null) state();
		if (direction == FPDirection.FACING_LEFT)  transform.localScale = new Vector3(-1, 1, 1);
		else transform.localScale = new Vector3(1, 1, 1);
	}
	

	/// <summary>
	/// A plain hit only flashes, while a kill or a freeze both detach every chain link and release
	/// the ball through Action_DetachSpikeball.
	/// </summary>
	void InteractWithObjects ()
	{
		int damageResult = DamageCheck();
		
		if (damageResult == DAMAGED) flashTime = 2;
		if (damageResult == KILLED)
		{
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);
			// Reset because State_Death reuses shootTimer to time the final explosion.
			shootTimer = 0;
			state = State_Death;

			// Switched to ALWAYS_ACTIVE so the death sequence keeps updating.
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			foreach (FPChildSprite i in chainSprites)
			{
				i.detachFromParent = true;
				i.parentObject = null;
			}
			// Once an earlier detach has destroyed the ball, Unity's null comparison skips a
			// second detach, for example when a frozen Macer is later killed.
			if (spikeballSprite != null) Action_DetachSpikeball();
		}
		if (damageResult == FROZEN)
		{
			health = 1;
			state = State_Frozen;
			animator.speed = 0;
			foreach (FPChildSprite i in chainSprites)
			{
				i.detachFromParent = true;
				i.parentObject = null;
			}
			if (spikeballSprite != null) Action_DetachSpikeball();
		}
	}

	/// <summary>
	/// Called at the end of each state, so a flash set by that frame's damage check shows at once.
	/// </summary>
	void ShaderUpdate ()
	{
		if (this != null)
		{
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing) {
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
		// Phase of the current loop in [0,1); only the fraction is kept because normalizedTime
		// keeps growing across loops.
		float normalTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
		
		shootTimer += speed * FPStage.deltaTime;
		Action_SwingSpikeball();
		if (shootTimer > 30 && shootTimer < 80)
		{
			if (!frozen)
			{
				FPPlayer player = FPStage.FindNearestPlayer(this);
				if (player != null)
				{
					if (player.position.x < position.x) direction = FPDirection.FACING_LEFT;
					else direction = FPDirection.FACING_RIGHT;
				}
			}
		}
		

		// Re-shows the chain and ball once per cycle: shootTimer must be past 80, the phase must
		// be at least 0.75, and the ball must still be hidden from the last throw; a white burst
		// marks where the ball appears.
		if (shootTimer > 80 && normalTime >= 0.75f && spikeballSprite.GetComponent<SpriteRenderer>().enabled == false)
		{
			for (int i = 0; i < chainSprites.Length; i ++)
			{
				chainSprites[i].childSprite.enabled = true;
			}
			spikeballSprite.GetComponent<SpriteRenderer>().enabled = true;
			spikeballSprite.hbBlock.enabled = true;
			WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, spikeballSprite.position.x, spikeballSprite.position.y);
			burst.scale.x = 1;
			burst.scale.y = 1;
		}
		else
		{
			// Otherwise the ball blocks only while it is visible and its depth is at or below
			// zero; Action_SwingSpikeball moves that depth with the sine of the phase, so the ball
			// blocks for part of each rotation.
			if (spikeballSprite.GetComponent<SpriteRenderer>().enabled == true && spikeballSprite.transform.position.z <= 0)
				spikeballSprite.hbBlock.enabled = true;
			else
				spikeballSprite.hbBlock.enabled = false;
		}
		
		// Ramps the animation with the timer: 0 at shootTimer 0, 0.6 at 80 and full speed from
		// about 133.3, so the swing starts slowly after each throw.
		animator.speed = Mathf.Min(shootTimer * 0.0075f, 1);
		
		// Adding 10 pushes the timer past 70 in the same frame, so the warning spawns only once
		// per cycle; for example, 61.2 becomes 71.2.
		if (shootTimer > 60 && shootTimer < 70)
		{
			shootTimer += 10;
			Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
			warning.parentObject = this;
			warning.warningBoxSize.x = 0x40;
			warning.warningBoxSize.y = 0x40;
			warning.top = false;
			warning.left = true;
			warning.right = true;
			warning.bottom = false;
			warning.duration = 90;
			warning.snapToParent = true;
			warning.parentOffset.x = 0;
			warning.parentOffset.y = 0;
		}
		
		// Throws only after 160 and near the start of a loop (phase at most 0.1), so a throw can
		// wait for the loop to wrap around.
		if (shootTimer > 160 && normalTime <= 0.1f)
		{
			shootTimer = 0;
			Action_Throw();
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	

	void State_Frozen ()
	{
		// Builds the two ice sprites only on the first frame where frozen is still false and
		// freezeTimer is positive; setting frozen prevents building them again.
		if (frozen == false && freezeTimer > 0) {
			iceBlockBack = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3 (1.25f, 1.25f, 1);

			iceBlock = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3 (1.25f, 1.25f, 1);
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	

	void State_Death ()
	{
		animator.speed = 0;
		shootTimer += FPStage.deltaTime;
		
		// Fires on frames where the timer lies in the first unit of each 6-unit window, spawning
		// smoke within 24 units and a clip chosen by truncating a float drawn from 0 to 2.
		if (Mathf.Repeat(shootTimer, 6) < 1)
		{
			FPStage.CreateStageObject(SmokeBlast.classID, position.x + Random.Range(-24.0f, 24.0f), position.y + Random.Range(-24.0f, 24.0f));

			flashTime = 2;
			FPAudio.PlaySfx(sfxExplode[(int)Random.Range(0.0f, 2.0f)]);
		}
		
		// After 10 units, an in-place shuffle swaps each slot i with a random slot from i to the
		// end, then spawns one debris piece per sprite before the final explosion and removal.
		if (shootTimer > 10)
		{
			for (int i = 0; i < debrisSprites.Length; i ++)
			{
				Sprite temp = debrisSprites[i];
				int ind = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[ind];
				debrisSprites[ind] = temp;
			}
			for (int i = 0; i < debrisSprites.Length; i ++) Action_Debris(i);
			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
		
		ShaderUpdate();
	}
	
	/// <summary>
	/// Cosine of the phase angle drives horizontal offset; sine drives depth, scale and brightness,
	/// so links grow and brighten together when the sine is positive.
	/// </summary>
	void Action_SwingSpikeball ()
	{
		float normalTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
		// The tint ranges from 0.5 to 1.5 as the sine goes from -1 to 1.
		float ima = (Mathf.Sin(Mathf.Deg2Rad * normalTime * 360) * 0.5f) + 1;
		
		for (int i = 0; i < chainSprites.Length; i ++)
		{
			// With three links, link 0 swings by up to 12 units and link 2 by up to 36, while the
			// ball sits at (3+2)*12 = 60.
			chainSprites[i].xOffset = Mathf.Cos(Mathf.Deg2Rad * normalTime * 360) * (i + 1) * 12;
			if (direction == FPDirection.FACING_LEFT) chainSprites[i].xOffset *= -1;

			chainSprites[i].yOffset = -4;
			chainSprites[i].zOffset = Mathf.Sin(Mathf.Deg2Rad * normalTime * 360) * -(i + 1);

			chainSprites[i].childSprite.color = new Color(ima, ima, ima, 1);
			chainSprites[i].transform.localScale = new Vector3(1 + chainSprites[i].zOffset * -0.05f, 1 + chainSprites[i].zOffset * -0.05f, 1);
		}
		
		if (direction == FPDirection.FACING_LEFT) spikeballSprite.position.x = position.x + Mathf.Cos(Mathf.Deg2Rad * normalTime * 360) * ((chainSprites.Length + 2) * -12);
		else spikeballSprite.position.x = position.x + Mathf.Cos(Mathf.Deg2Rad * normalTime * 360) * ((chainSprites.Length + 2) * 12);
		spikeballSprite.position.y = position.y - 4;
		// The transform carries only the depth; the next lines read that depth, so the ball's
		// scale and blocking follow it.
		spikeballSprite.transform.position = new Vector3(position.x, position.y, transform.position.z - Mathf.Sin(Mathf.Deg2Rad * normalTime * 360) * (chainSprites.Length + 2));
		spikeballSprite.GetComponent<SpriteRenderer>().color = new Color(ima, ima, ima, 1);
		spikeballSprite.scale = new Vector3(1 + spikeballSprite.transform.position.z * -0.05f, 1 + spikeballSprite.transform.position.z * -0.05f, 1);

		spikeballSprite.velocity.x = Mathf.Cos(Mathf.Deg2Rad * normalTime * 360) * -shotVelocityX;
	}
	
	/// <summary>
	/// Released at phase 0.1 or less, where the cosine is near 1; for example, phase 0.05 gives
	/// about 0.95*7, roughly 6.7 horizontal, mirrored when facing left.
	/// </summary>
	void Action_Throw ()
	{
		float normalTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
		
		MacerBall newBall = (MacerBall)FPStage.CreateStageObject(MacerBall.classID, spikeballSprite.position.x, spikeballSprite.position.y);
		newBall.parentObject = null;
		newBall.velocity.x = Mathf.Cos(Mathf.Deg2Rad * normalTime * 360) * shotVelocityX;
		if (direction == FPDirection.FACING_LEFT)
			newBall.velocity.x *= -1;
		newBall.velocity.y = shotVelocityY;
		newBall.explodeTimer = shotDuration;
		
		// This warning follows the thrown ball on all four sides for 200 time units.
		Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		warning.parentObject = newBall;
		warning.warningBoxSize.x = 0x40;
		warning.warningBoxSize.y = 0x40;
		warning.top = true;
		warning.left = true;
		warning.right = true;
		warning.bottom = true;
		warning.duration = 200;
		warning.snapToParent = true;
		warning.parentOffset.x = 0;
		warning.parentOffset.y = 0;
		
		// Hides the held ball and chain until State_Default shows them again after shootTimer
		// passes 80.
		for (int i = 0; i < chainSprites.Length; i ++)
		{
			chainSprites[i].childSprite.enabled = false;
		}
		spikeballSprite.GetComponent<SpriteRenderer>().enabled = false;
		spikeballSprite.hbBlock.enabled = false;
		
		FPAudio.PlaySfx(sfxShoot);
		// Restarts the animation at phase 0 so the next swing begins from the top.
		animator.Play("Default", -1, 0);
	}
	
	/// <summary>
	/// Throws a free ball only if the held one is currently shown; in every case the held ball's
	/// object is then destroyed.
	/// </summary>
	void Action_DetachSpikeball ()
	{
		if (spikeballSprite.GetComponent<SpriteRenderer>().enabled == true)
		{
			float normalTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
			
			MacerBall newBall = (MacerBall)FPStage.CreateStageObject(MacerBall.classID, spikeballSprite.position.x, spikeballSprite.position.y);
			newBall.parentObject = null;
			newBall.velocity.x = Mathf.Cos(Mathf.Deg2Rad * normalTime * 360) * shotVelocityX;
			if (direction == FPDirection.FACING_LEFT)
				newBall.velocity.x *= -1;
			newBall.velocity.y = shotVelocityY;
			newBall.explodeTimer = shotDuration;
		}
		
		Destroy(spikeballSprite.gameObject);
	}
	
	/// <summary>
	/// Spreads the pieces in a fan: the centre for index i is -8 + (i+0.5)*16/count, so 4 sprites
	/// give -6, -2, 2 and 6, each plus up to ±8; faster sideways pieces rise less.
	/// </summary>
	void Action_Debris (int sprite)
	{
		Debris deb = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		deb.velocity.x = (Random.Range(-8.0f, 8.0f) - 8) + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
		deb.velocity.y = Random.Range(8.0f, 20.0f) - (Mathf.Abs(deb.velocity.x) * 0.75f);
		deb.gravityStrength = -0.7f;
		deb.debrisSprite = debrisSprites[sprite];
		deb.playSound = true;
	}
}
