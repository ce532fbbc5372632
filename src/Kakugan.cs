/*
 * Runs a climbing boss as a state machine, with the current phase stored in the state delegate.
 * States move from Default to Appear to Climb; Slash and Block interrupt Climb, Vanish leads back
 * to Appear, and Death ends the fight. Update runs the state, then handles the one-time armor
 * break and the neck movement for the laser phase. The active states share InteractWithObjects for
 * flinch and KO checks and ShaderUpdate for armor flashing. Each state reuses genericTimer with
 * its own meaning, so every transition resets or offsets it.
 */
using System;
using UnityEngine;

public class Kakugan : FPBase360Enemy
{
	/// <summary>
	/// Editor-only outline that draws each visible hitbox as four lines offset from the transform
	/// position: the attack box in opaque cyan and the detection box in half-transparent white.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		// z is set once and never reassigned, so every outline line lies in the z = 0 plane.
		Vector3 a = default(Vector3);
		a.z = 0f;
		Vector3 b = default(Vector3);
		b.z = 0f;
		if (this.hbAttack.visible)
		{
			Gizmos.color = new Color(0f, 1f, 1f, 1f);
			a.x = base.transform.position.x + this.hbAttack.left;
			b.x = base.transform.position.x + this.hbAttack.right;
			a.y = base.transform.position.y + this.hbAttack.top;
			b.y = base.transform.position.y + this.hbAttack.top;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.hbAttack.left;
			b.x = base.transform.position.x + this.hbAttack.right;
			a.y = base.transform.position.y + this.hbAttack.bottom;
			b.y = base.transform.position.y + this.hbAttack.bottom;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.hbAttack.left;
			b.x = base.transform.position.x + this.hbAttack.left;
			a.y = base.transform.position.y + this.hbAttack.top;
			b.y = base.transform.position.y + this.hbAttack.bottom;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.hbAttack.right;
			b.x = base.transform.position.x + this.hbAttack.right;
			a.y = base.transform.position.y + this.hbAttack.top;
			b.y = base.transform.position.y + this.hbAttack.bottom;
			Gizmos.DrawLine(a, b);
		}
		if (this.hbDetect.visible)
		{
			Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
			a.x = base.transform.position.x + this.hbDetect.left;
			b.x = base.transform.position.x + this.hbDetect.right;
			a.y = base.transform.position.y + this.hbDetect.top;
			b.y = base.transform.position.y + this.hbDetect.top;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.hbDetect.left;
			b.x = base.transform.position.x + this.hbDetect.right;
			a.y = base.transform.position.y + this.hbDetect.bottom;
			b.y = base.transform.position.y + this.hbDetect.bottom;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.hbDetect.left;
			b.x = base.transform.position.x + this.hbDetect.left;
			a.y = base.transform.position.y + this.hbDetect.top;
			b.y = base.transform.position.y + this.hbDetect.bottom;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.hbDetect.right;
			b.x = base.transform.position.x + this.hbDetect.right;
			a.y = base.transform.position.y + this.hbDetect.top;
			b.y = base.transform.position.y + this.hbDetect.bottom;
			Gizmos.DrawLine(a, b);
		}
	}

	private void Start()
	{
		// Kept so State_Default can restore full health when the fight actually begins.
		this.startHealth = this.health;
		// The first flinch threshold is 50 below starting health. For example, 400 health flinches
		// first at 350, and InteractWithObjects then lowers the threshold by 50 after each flinch.
		this.healthToFlinch = this.health - 50f;
		this.state = new FPObjectState(this.State_Default);
		this.start.x = base.transform.position.x;
		this.start.y = base.transform.position.y;
		this.animator = base.GetComponent<Animator>();
		base.Start();
		// classID is static, so each instance's Start overwrites it with the value returned by
		// RegisterObjectType.
		Kakugan.classID = FPStage.RegisterObjectType(base.gameObject, base.GetType().Name, 0);
		this.objectID = Kakugan.classID;
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Invincibility counts down in deltaTime units.
		if (this.invincibility > 0f)
		{
			this.invincibility -= FPStage.deltaTime;
		}
		if (FPStage.objectsRegistered && this.state != null)
		{
			this.state();
		}
		// The target is refreshed after the state has run, so a state always sees the previous
		// frame's nearest player.
		this.targetPlayer = FPStage.FindNearestPlayer(this, 100000f);
		// destroyArmor makes the armor break happen once, on the first frame that health is at or
		// below desperationAttackHealth.
		if (!this.destroyArmor && this.health <= this.desperationAttackHealth)
		{
			this.destroyArmor = true;
			for (int i = 0; i < this.armor.Length; i++)
			{
				((Component)this.armor[i]).GetComponent<SpriteRenderer>().sprite = this.unarmoredSprites[i];
				// Each armor piece is assigned its unarmored sprite, and debris is flung away from
				// the boss centre at 0.1 times the offset, plus 3 upward. For example, a piece 40
				// units to the right gets a velocity of (4, 3).
				Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y);
				debris.velocity.x = (((Component)this.armor[i]).transform.position.x - this.position.x) * 0.1f;
				debris.velocity.y = (((Component)this.armor[i]).transform.position.y - this.position.y) * 0.1f + 3f;
				debris.gravityStrength = -0.7f;
				debris.debrisSprite = this.unarmoredSprites[i];
				debris.playSound = true;
			}
			// The armor break forces the Block animation unless the boss is vanishing or already
			// dying.
			if (this.state != new FPObjectState(this.State_Vanish) && this.state != new FPObjectState(this.State_Death))
			{
				this.state = new FPObjectState(this.State_Block);
				this.animator.Play("Block");
			}
		}
		// While lasers are active, neck segment j sinks by j×deltaTime per frame and is clamped at
		// −48−24j (segment 2 stops at −96). The head sinks by neck.Length with a floor of
		// −56−24×neck.Length. The early return skips the retraction code below.
		if (this.activateLasers)
		{
			int j = 1;
			while (j < this.neck.Length)
			{
				this.neck[j].transform.localPosition = new Vector3(this.neck[j].transform.localPosition.x, Mathf.Max(this.neck[j].transform.localPosition.y - (float)j * FPStage.deltaTime, -48f - (float)j * 24f), this.neck[j].transform.localPosition.z);
				j++;
			}
			this.head.transform.localPosition = new Vector3(this.head.transform.localPosition.x, Mathf.Max(this.head.transform.localPosition.y - (float)this.neck.Length * FPStage.deltaTime, -56f - (float)this.neck.Length * 24f), this.head.transform.localPosition.z);
			return;
		}
		// Otherwise each segment rises by k per frame, not scaled by deltaTime, up to −48, and the
		// head rises up to −56. Index 0 is never moved in either branch.
		for (int k = 1; k < this.neck.Length; k++)
		{
			this.neck[k].transform.localPosition = new Vector3(this.neck[k].transform.localPosition.x, Mathf.Min(this.neck[k].transform.localPosition.y + (float)k, -48f), this.neck[k].transform.localPosition.z);
		}
		this.head.transform.localPosition = new Vector3(this.head.transform.localPosition.x, Mathf.Min(this.head.transform.localPosition.y + (float)this.neck.Length, -56f), this.head.transform.localPosition.z);
	}

	private void InteractWithObjects()
	{
		// When health crosses several thresholds at once, only one flinch happens per call; the
		// next threshold triggers on a later call.
		if (this.bossActivated && this.health <= this.healthToFlinch)
		{
			this.healthToFlinch -= 50f;
			this.childWeakpoint.invincibility = 60f;
			FPAudio.PlaySfx(this.sfxBossFlash);
		}
		// While weakpoint invincibility is above 5, flashTime is refreshed only when the value
		// modulo 4 is below 1, which makes the armor blink instead of staying lit.
		if (this.childWeakpoint.invincibility > 5f && Mathf.Repeat(this.childWeakpoint.invincibility, 4f) < 1f)
		{
			this.flashTime = 2f;
		}
		// The Death-state check keeps the KO from firing again. The 0.25 game speed set here is
		// restored by State_Death once its timer reaches 70.
		if (this.bossActivated && this.state != new FPObjectState(this.State_Death) && this.health <= 0f)
		{
			FPAudio.PlaySfx(this.sfxKO);
			this.genericTimer = 35f;
			if (this.bgmBoss != null)
			{
				FPAudio.StopMusic();
			}
			FPStage.SetGameSpeed(0.25f);
			this.state = new FPObjectState(this.State_Death);
			this.animator.Play("KO");
			this.velocity.x = this.velocity.x * 0.5f;
			this.velocity.y = this.velocity.y * 0.5f;
			this.activateLasers = false;
		}
	}

	/// <summary>
	/// Swaps every armor renderer to the flash material while flashTime is positive and back to the
	/// default once it runs out. The flashing flag limits the material swap to once per transition
	/// rather than every frame.
	/// </summary>
	private void ShaderUpdate()
	{
		if (this != null)
		{
			if (this.flashTime > 0f)
			{
				this.flashTime -= FPStage.deltaTime;
				if (!this.flashing)
				{
					for (int i = 0; i < this.armor.Length; i++)
					{
						((Component)this.armor[i]).GetComponent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					}
					this.flashing = true;
					return;
				}
			}
			else if (this.flashing)
			{
				for (int j = 0; j < this.armor.Length; j++)
				{
					((Component)this.armor[j]).GetComponent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				}
				this.flashing = false;
			}
		}
	}

	private void State_Default()
	{
		// Holds the Appear animation frozen at speed 0 until activation, and keeps the weakpoint
		// hitbox off.
		this.animator.Play("Appear");
		this.animator.speed = 0f;
		this.childWeakpoint.hbWeakpoint.enabled = false;
		// The boss activates when its linked column has fallen. With no column, it activates when
		// the target player is within 300 units horizontally.
		if ((this.parentColumn != null && this.parentColumn.hasFallen) || (this.parentColumn == null && this.targetPlayer != null && this.targetPlayer.position.x > this.position.x - 300f && this.targetPlayer.position.x < this.position.x + 300f))
		{
			this.bossActivated = true;
			FPBossHud component = base.GetComponent<FPBossHud>();
			if (component != null)
			{
				component.MoveIn();
			}
			this.health = this.startHealth;
			// A negative start makes State_Appear wait 20 time units before unfreezing the
			// animator.
			this.genericTimer = -20f;
			this.state = new FPObjectState(this.State_Appear);
			this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			if (this.bgmBoss != null)
			{
				FPAudio.PlayMusic(this.bgmBoss);
			}
		}
	}

	private void State_Appear()
	{
		// The weakpoint becomes hittable and blocking is turned off for the whole appearance.
		this.childWeakpoint.hbWeakpoint.enabled = true;
		this.childWeakpoint.hbBlock.enabled = false;
		this.genericTimer += FPStage.deltaTime;
		this.ClawDamageCheck();
		if (Mathf.Repeat(this.genericTimer, 4f) < 1f)
		{
			FPStage.CreateStageObject(Sparkle.classID, this.position.x + UnityEngine.Random.Range(-100f, 100f), this.position.y + UnityEngine.Random.Range(-100f, 100f));
		}
		if (this.genericTimer >= 0f)
		{
			this.animator.speed = 1f;
		}
		// A normalizedTime of 1 or more means the appear animation has finished. The boss then
		// starts moving diagonally right and down at climbSpeed, with a 60-unit cooldown before it
		// may slash.
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			this.state = new FPObjectState(this.State_Climb);
			this.velocity.x = this.climbSpeed;
			this.velocity.y = -this.climbSpeed;
			this.slashTimer = 60f;
		}
		this.InteractWithObjects();
	}

	private void State_Climb()
	{
		// Below the desperation threshold, the boss plays the fast climb clip and moves at three
		// times speed.
		if (this.health > this.desperationAttackHealth)
		{
			this.animator.CrossFade("Climb", 0.5f * FPStage.frameTime);
			this.climbSpeedScale = 1f;
		}
		else
		{
			this.animator.CrossFade("ClimbFast", 0.5f * FPStage.frameTime);
			this.climbSpeedScale = 3f;
		}
		if (this.canMove)
		{
			this.Process360Movement();
			this.WallCheck();
		}
		if (this.slashTimer > 0f)
		{
			this.slashTimer -= FPStage.deltaTime;
		}
		else
		{
			// Once the slash cooldown expires, any non-KO player inside the detection box triggers
			// a slash. When several players overlap, the last one checked sets the facing. Here
			// scale.x is −1 when the player is to the right.
			FPBaseObject fpbaseObject = null;
			while (FPStage.ForEach(FPPlayer.classID, ref fpbaseObject))
			{
				FPPlayer fpplayer = (FPPlayer)fpbaseObject;
				if (FPCollision.CheckOOBB(this, this.hbDetect, fpbaseObject, fpplayer.hbTouch) && fpplayer.state != new FPObjectState(fpplayer.State_KO))
				{
					if (fpplayer.position.x > this.position.x)
					{
						this.scale.x = -1f;
					}
					else
					{
						this.scale.x = 1f;
					}
					this.state = new FPObjectState(this.State_Slash);
					this.animator.Play("Attack");
				}
			}
		}
		this.genericTimer += FPStage.deltaTime;
		// A climb lasts 300 time units (each slash adds 20, so slashes shorten it). The boss then
		// vanishes, and nextAction alternates between 0 and 1, so every second climb is a laser
		// climb.
		if (this.genericTimer > 300f)
		{
			this.state = new FPObjectState(this.State_Vanish);
			this.animator.Play("Vanish");
			this.genericTimer = 0f;
			this.laserTimer = 0f;
			this.nextAction++;
			if (this.nextAction > 1)
			{
				this.nextAction = 0;
			}
			return;
		}
		else if (this.nextAction == 1 && this.genericTimer < 240f)
		{
			// During the first 240 units of a laser climb, slashTimer is held at 10 so no slash
			// starts. A beam fires from the head every 30 units. laserOffset flips sign each shot,
			// so the x offsets alternate −16, +16, −16, and so on.
			this.activateLasers = true;
			this.slashTimer = 10f;
			this.laserTimer += FPStage.deltaTime;
			if (this.laserTimer > 30f)
			{
				this.laserTimer = 0f;
				ChargeBeam chargeBeam = (ChargeBeam)FPStage.CreateStageObject(ChargeBeam.classID, this.head.transform.position.x, this.head.transform.position.y);
				chargeBeam.direction = FPDirection.FACING_LEFT;
				chargeBeam.angle = 90f;
				chargeBeam.parentObject = this.head;
				chargeBeam.parentOffset = new Vector2(16f * this.laserOffset, -8f);
				this.laserOffset *= -1f;
				FPAudio.PlaySfx(this.sfxShoot);
			}
		}
		else
		{
			this.activateLasers = false;
		}
		this.InteractWithObjects();
		this.ShaderUpdate();
	}

	private void State_Block()
	{
		// The block animation restarts from frame 0 each time it passes the halfway point while
		// the weakpoint is still invincible. It returns to climbing only after a full play with no
		// invincibility.
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			this.state = new FPObjectState(this.State_Climb);
		}
		else if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f && this.childWeakpoint.invincibility > 0f)
		{
			this.animator.Play("Block", -1, 0f);
		}
		this.InteractWithObjects();
		this.ShaderUpdate();
	}

	private void State_Slash()
	{
		// The claw damages players on every frame of the attack animation. When the animation
		// ends, the boss resumes climbing with a fresh 60-unit cooldown and 20 units taken off the
		// current climb.
		this.ClawDamageCheck();
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			this.state = new FPObjectState(this.State_Climb);
			this.slashTimer = 60f;
			this.genericTimer += 20f;
		}
		this.InteractWithObjects();
		this.ShaderUpdate();
	}

	private void State_Vanish()
	{
		this.genericTimer += FPStage.deltaTime;
		// Speed grows with time while vanished; at genericTimer 50 the scale is 5. FacePlayer runs
		// after movement, so the new velocity is applied on the next frame.
		this.climbSpeedScale = this.genericTimer * 0.1f;
		this.Process360Movement();
		this.WallCheck();
		this.FacePlayer();
		if (this.genericTimer < 40f && Mathf.Repeat(this.genericTimer, 4f) < 1f)
		{
			FPStage.CreateStageObject(Sparkle.classID, this.position.x + UnityEngine.Random.Range(-100f, 100f), this.position.y + UnityEngine.Random.Range(-100f, 100f));
		}
		if (this.genericTimer > 100f)
		{
			// Within 50 health above the desperation threshold, the boss reappears with
			// SneakAttack instead of Appear. Here scale.x is 1 when the player is to the right.
			if (this.health <= this.desperationAttackHealth + 50f)
			{
				this.animator.Play("SneakAttack");
			}
			else
			{
				this.animator.Play("Appear");
			}
			if (this.targetPlayer != null)
			{
				if (this.targetPlayer.position.x > this.position.x)
				{
					this.scale.x = 1f;
				}
				else
				{
					this.scale.x = -1f;
				}
			}
			this.genericTimer = 0f;
			this.state = new FPObjectState(this.State_Appear);
			this.climbSpeedScale = 1f;
		}
		this.InteractWithObjects();
	}

	/// <summary>
	/// Plays the death in three phases on genericTimer. Below 70 (slow motion), small explosions
	/// occur every 2 units and sounds every 4. From 70 to 280, at normal speed, big explosions
	/// occur. At 280 and above come the dismantle and cleanup. genericFlag marks the one-time
	/// action at each phase boundary.
	/// </summary>
	private void State_Death()
	{
		this.genericTimer += FPStage.deltaTime;
		if (this.genericTimer < 70f)
		{
			this.genericFlag = false;
			this.groundVel = 0f;
			this.halfHeight = 64f;
			if (Mathf.Repeat(this.genericTimer, 2f) < 0.25f)
			{
				this.flashTime = 2f;
				FPStage.CreateStageObject(Explosion.classID, this.position.x + UnityEngine.Random.Range(-24f, 24f), this.position.y + UnityEngine.Random.Range(-24f, 24f));
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5f);
			}
			if (Mathf.Repeat(this.genericTimer, 4f) < 0.25f)
			{
				// Random.Range with int arguments excludes its maximum, so the index is 0 or 1.
				FPAudio.PlaySfx(this.sfxExplode[global::UnityEngine.Random.Range(0, 2)]);
			}
		}
		else if (this.genericTimer >= 70f && this.genericTimer < 280f)
		{
			if (!this.genericFlag)
			{
				FPStage.SetGameSpeed(1f);
				this.genericFlag = true;
			}
			this.explodeTimer += FPStage.deltaTime;
			if (this.explodeTimer > 8f)
			{
				// Resetting to a random value between −2 and 1 spaces the big explosions 7 to 10
				// units apart.
				this.explodeTimer = UnityEngine.Random.Range(-2f, 1f);
				this.flashTime = 4f;
				Vector2 explosionPos = new Vector2(base.transform.position.x + UnityEngine.Random.Range(-80f, 80f), base.transform.position.y + UnityEngine.Random.Range(-80f, 80f));
				FPStage.CreateStageObject(Explosion.classID, explosionPos.x, explosionPos.y);
				FPAudio.PlayStaticSfx(this.sfxBigExplode);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
			}
		}
		else if (this.genericTimer >= 280f)
		{
			if (this.genericFlag)
			{
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 40f);
				this.genericFlag = false;
				// deathExplosion is replaced by the spawned instance, which is then moved onto the
				// boss.
				this.deathExplosion = UnityEngine.Object.Instantiate<GameObject>(this.deathExplosion);
				this.deathExplosion.transform.position = base.transform.position;
				FPStage.DismantleBoss(base.gameObject, this.animator);
				FPAudio.PlaySfx(this.sfxBossExplode);
				this.velocity = new Vector2(0f, 0f);
				// The timer is pinned to 280, so the cleanup below runs 50 units after the
				// dismantle.
				this.genericTimer = 280f;
			}
			if (this.genericTimer >= 330f)
			{
				// A star card is spawned only when the stage has that object type registered. It
				// is sent to the boss's starting x at its current height.
				if (FPStage.FindObjectType("ItemStarCard") > -1)
				{
					ItemStarCard itemStarCard = (ItemStarCard)FPStage.CreateStageObject(ItemStarCard.classID, this.position.x, this.position.y);
					itemStarCard.targetPosition = new Vector2(this.start.x, this.position.y);
				}
				FPStage.CreateStageObject(Shade.classID, this.position.x, this.position.y);
				FPStage.DestroyStageObject(this);
			}
		}
		this.Process360Movement();
		// While airborne, the boss falls with gravity 0.5 per time unit. On the ground, its
		// vertical and ground speeds are zeroed.
		if (this.onGround)
		{
			this.velocity.y = 0f;
			this.groundVel = 0f;
		}
		else
		{
			this.position.y = this.position.y + this.velocity.y * FPStage.deltaTime;
			this.velocity.y = this.velocity.y - 0.5f * FPStage.deltaTime;
		}
		this.ShaderUpdate();
	}

	/// <summary>
	/// Makes the boss ricochet instead of walk. Touching ground or roof reverses the previous
	/// vertical velocity and clears onGround, and touching a wall reverses the previous horizontal
	/// velocity.
	/// </summary>
	private void WallCheck()
	{
		if (this.onGround || this.colliderGround != null || this.colliderRoof != null)
		{
			this.onGround = false;
			this.velocity.y = -this.prevVelocity.y;
		}
		if (this.colliderWall != null)
		{
			this.velocity.x = -this.prevVelocity.x;
		}
	}

	private void ClawDamageCheck()
	{
		FPBaseObject fpbaseObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref fpbaseObject))
		{
			FPPlayer fpplayer = (FPPlayer)fpbaseObject;
			if (FPCollision.CheckOOBB(this, this.hbAttack, fpbaseObject, fpplayer.hbTouch) && fpplayer.invincibilityTime <= 0f)
			{
				// This adds one damage on each frame of overlap with a player whose invincibility
				// has run out.
				fpplayer.healthDamage++;
				fpplayer.Action_HitSpark(this);
			}
		}
	}

	/// <summary>
	/// Steers toward a point 160 above the target player, or 320 during a laser climb. Velocity is
	/// the unit direction times climbSpeed×climbSpeedScale. For example, a target straight above
	/// gives (0, climbSpeed×scale).
	/// </summary>
	public void FacePlayer()
	{
		if (this.targetPlayer != null)
		{
			Vector2 targetPoint;
			if (this.nextAction == 1 && this.state == new FPObjectState(this.State_Climb))
			{
				targetPoint = new Vector2(this.targetPlayer.position.x, this.targetPlayer.position.y + 320f);
			}
			else
			{
				targetPoint = new Vector2(this.targetPlayer.position.x, this.targetPlayer.position.y + 160f);
			}
			float angleToTarget = Mathf.Atan2(targetPoint.y - this.position.y, targetPoint.x - this.position.x);
			this.velocity.x = Mathf.Cos(angleToTarget) * this.climbSpeed * this.climbSpeedScale;
			this.velocity.y = Mathf.Sin(angleToTarget) * this.climbSpeed * this.climbSpeedScale;
		}
	}

	public void Action_PlaySound(AudioClip sfx)
	{
		FPAudio.PlaySfx(sfx);
	}

	public static int classID;

	[Header("Boss Settings")]
	public FallingColumn parentColumn;

	public float climbSpeed;

	/// <summary>
	/// This single threshold controls the armor break, the fast climb and, within 50 above it, the
	/// sneak-attack reappearance.
	/// </summary>
	public float desperationAttackHealth;

	public FPHitBox hbDetect;

	public FPHitBox hbAttack;

	[Header("Child Settings")]
	public GameObject head;

	/// <summary>
	/// Element 0 is never moved by Update; only indices from 1 up slide.
	/// </summary>
	public GameObject[] neck;

	/// <summary>
	/// Index-matched with unarmoredSprites when the armor breaks.
	/// </summary>
	public SpriteRenderer[] armor;

	public Sprite[] armoredSprites;

	public Sprite[] unarmoredSprites;

	public BossWeakpoint childWeakpoint;

	public GameObject deathExplosion;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	[Header("Theme Song")]
	public AudioClip bgmBoss;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;

	public AudioClip sfxBlock;

	public AudioClip sfxGrunt;

	public AudioClip sfxBossFlash;

	public AudioClip sfxKO;

	public AudioClip[] sfxExplode = new AudioClip[3];

	public AudioClip sfxBigExplode;

	public AudioClip sfxBossExplode;

	private bool bossActivated;

	private float startHealth;

	private Animator animator;

	private float genericTimer;

	private FPPlayer targetPlayer;

	private float flashTime;

	/// <summary>
	/// Multiplies climbSpeed in FacePlayer. Climb sets it to 1 or 3, and Vanish ramps it with time.
	/// </summary>
	private float climbSpeedScale = 1f;

	private bool flashing;

	/// <summary>
	/// Alternates between 0 (normal climb) and 1 (laser climb) each time the boss vanishes.
	/// </summary>
	private int nextAction;

	private bool genericFlag;

	private float healthToFlinch;

	private float explodeTimer;

	[HideInInspector]
	public bool canMove;

	private float slashTimer;

	private Vector2 start;

	private bool destroyArmor;

	private bool activateLasers;

	private float laserTimer;

	/// <summary>
	/// Flipped after each beam so consecutive shots come from opposite sides of the head.
	/// </summary>
	private float laserOffset = -1f;
}
