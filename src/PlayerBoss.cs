using UnityEngine;

/// <summary>
/// A rival character fought as a boss. It moves with the player's physics, animations and sounds,
/// but its own State_ methods set its input, and it is hurt like an enemy: its InteractWithObjects
/// calls DamageCheck and acts on the code it returns. The subclass Update and LateUpdate call
/// PlayerBossUpdate and PlayerBossLateUpdate first.
/// </summary>
public class PlayerBoss : FPPlayer {
	/// <summary>
	/// Shared by every boss type; each one overwrites it when it registers.
	/// </summary>
	public static new int classID;

	[Header("Boss Settings")]
	// Half-size of the box around the boss that a player must enter to wake it.
	public Vector2 bossActivation;
	public AudioClip bgmBoss;
	// Drops a star card at the start point once the KO has played out.
	public bool hasStarCard;
	public bool cannotBeFrozen;
	[HideInInspector]
	public bool bossActivated;
	[HideInInspector]
	public FPPlayer targetPlayer;
	// Where the boss was placed, kept before any subclass moves it.
	[HideInInspector]
	public Vector2 start;
	[HideInInspector]
	public float healthToFlinch;
	// Enemy-style invincibility against attacks, apart from the player's invincibilityTime.
	[HideInInspector]
	public float invincibility;
	[HideInInspector]
	public bool frozen;
	[HideInInspector]
	public float freezeTimer;
	[HideInInspector]
	public float defrostTimer;
	[HideInInspector]
	public FPChildSprite iceBlock, iceBlockBack;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	private Renderer render;
	private bool flashing;

	/// <summary>
	/// Result codes from DamageCheck, the same as FPBase360Enemy's. FROZEN only sets freezeTimer;
	/// the caller has to apply the freeze itself.
	/// </summary>
	protected const int NO_DAMAGE = 0, DAMAGED = 1, KILLED = 2, BLOCKED = 3, FROZEN = 4;

	/// <summary>
	/// The player's setup without its stage role: no camera target, checkpoint, loadout or player
	/// registration. The subclass registers PlayerBoss.classID after calling this.
	/// </summary>
	protected new void Start () {
		state = new FPObjectState (State_Init);

		if (childSprite != null) {
			childSprite = Instantiate (childSprite);
			childSprite.parentObject = this;
			childAnimator = childSprite.GetComponent<Animator> ();
		}

		animator = GetComponent<Animator> ();
		render = GetComponent<Renderer> ();
		spriteRenderer = GetComponent<SpriteRenderer> ();

		// Voice, interruptible and uninterruptible channels, as the player has.
		audioChannel = new AudioSource[3];
		for (int i = 0; i < 3; i++) {
			GameObject audioObj = new GameObject ("PlayerAudioSource");
			audioObj.transform.parent = gameObject.transform;
			audioChannel[i] = audioObj.AddComponent<AudioSource> ();
			audioChannel[i].volume = FPSaveManager.volumeSfx;
		}
		audioChannel[0].volume = FPSaveManager.volumeVoices;

		base.Start ();

		start = new Vector2 (transform.position.x, transform.position.y);
	}

	/// <summary>
	/// Runs the boss's state in place of the pad (no inputMethod), then what FPPlayer.Update does
	/// for every player: hitstun, movement for the player states that do not move themselves,
	/// attack stats and facing.
	/// </summary>
	protected void PlayerBossUpdate () {
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}
		inWater = targetWaterSurface != null;

		if (state != null) {
			state ();
		}

		// A hurt or guard ends in the player's ground or air state; the boss goes back through
		// State_Init instead, where its own Update picks its next state.
		if (state == State_Ground || state == State_InAir) {
			state = State_Init;
		}

		// The boss states call Process360Movement themselves; hurt, KO and victory are player
		// states that leave it to Update.
		if (hitStun > 0) {
			hitStun -= FPStage.deltaTime;
		} else if (state == State_Hurt || state == State_KO || state == State_Victory) {
			Process360Movement ();
		}

		if (attackStats != null) {
			attackStats ();
		}

		// State_KO stops its timer at 20 after the bounce. A boss keeps counting, and at 50 the
		// star card it holds comes down where the fight started.
		if (state == State_KO && genericTimer >= 20) {
			genericTimer += FPStage.deltaTime;
			if (hasStarCard && genericTimer > 50) {
				hasStarCard = false;
				if (FPStage.FindObjectType ("ItemStarCard") > -1) {
					FPStage.CreateStageObject (ItemStarCard.classID, start.x, start.y + 80);
					FPStage.CreateStageObject (WhiteBurst.classID, start.x, start.y + 80);
				}
			}
		}

		// Facing left, the sprite is mirrored.
		if (direction == FPDirection.FACING_LEFT) {
			scale.x = -1f;
		} else {
			scale.x = 1f;
		}
	}

	/// <summary>
	/// The timers and flash of FPPlayer.LateUpdate that a boss uses, then the base update.
	/// </summary>
	protected void PlayerBossLateUpdate () {
		if (energy < 0) {
			energy = 0;
		} else if (energy > 100) {
			energy = 100;
		}
		if (health < 0) {
			health = 0;
		}
		if (invincibilityTime > 0) {
			invincibilityTime -= FPStage.deltaTime;
		}
		if (voiceTimer > 0) {
			voiceTimer -= FPStage.deltaTime;
		} else {
			isTalking = false;
		}

		// Same cycle as the player's flash: material 2 first, then 2, 0 and 3 over 7.5 units, and
		// material 0 again when it ends.
		if (flashTime > 0) {
			flashTime -= FPStage.deltaTime;
			if (!flashing) {
				render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
				flashing = true;
			} else if (flashTime % 7.5f < 2.5f) {
				render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
			} else if (flashTime % 7.5f > 5f) {
				render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
			} else {
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			}
		} else if (flashing) {
			render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			flashing = false;
		}

		base.LateUpdate ();
	}

	/// <summary>
	/// The grounded animation of the player's ground state, from skid and speed: skidding, idle
	/// (the fight stance is kept), walking below topSpeed, running, and top speed above 14.
	/// </summary>
	public void ApplyGroundAnimation () {
		if (!onGround) {
			return;
		}
		if (skidTimer > 0) {
			skidTimer -= FPStage.deltaTime;
			SetPlayerAnimation ("Skidding");
		} else if (groundVel == 0) {
			if (currentAnimation != "FightStance") {
				SetPlayerAnimation ("Idle");
			}
		} else if (Mathf.Abs (groundVel) > 14) {
			SetPlayerAnimation ("TopSpeed");
		} else if (Mathf.Abs (groundVel) < topSpeed) {
			SetPlayerAnimation ("Walking");
			animator.speed = 1 + (Mathf.Abs (groundVel) * 0.25f);
		} else {
			SetPlayerAnimation ("Running");
			animator.speed = 1 + ((Mathf.Abs (groundVel) - topSpeed) * 0.125f);
		}
		SetChildAnimatorSpeed (animator.speed);
	}

	/// <summary>
	/// FPBase360Enemy.DamageCheck for a boss: the attacks of players, other rival bosses and their
	/// projectiles land on hbTouch (the box enemies hit players on). At most one hit per call.
	/// Fireballs come before the invincibility gate, as for enemies.
	/// </summary>
	public int DamageCheck () {
		FPBaseObject o = null;

		while (FPStage.ForEach (BoostFireball.classID, ref o)) {
			BoostFireball fp = (BoostFireball)o;
			if (FPCollision.CheckOOBB (this, hbTouch, fp, fp.hbTouch)) {
				fp.enemyCollision = true;
				return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 2, FPAudio.SFX_HIT_MEDIUM);
			}
		}

		if (invincibility > 0) {
			return NO_DAMAGE;
		}

		o = null;
		while (FPStage.ForEach (NeeraFreeze.classID, ref o)) {
			NeeraFreeze fp = (NeeraFreeze)o;
			if (fp.faction != faction && FPCollision.CheckOOBB (this, hbTouch, fp, fp.hbTouch)) {
				fp.enemyCollision = true;
				if (cannotBeFrozen) {
					return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 2, FPAudio.SFX_HIT_DEEP);
				}
				// Freezing does not change health. It only stores the duration and reports FROZEN.
				invincibility = fp.attackEnemyInvTime;
				freezeTimer = fp.freezeTime;
				return FROZEN;
			}
		}

		o = null;
		while (FPStage.ForEach (FPPlayer.classID, ref o)) {
			FPPlayer fp = (FPPlayer)o;
			if (fp.faction != faction && FPCollision.CheckOOBB (o, fp.hbAttack, this, hbTouch)) {
				if (fp.hitStun <= 0) {
					fp.hitStun = fp.attackHitstun;
				}
				return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 3, fp.attackSfx);
			}
		}

		// Rival bosses on other factions (arena allies made hostile) hit each other.
		string[] bossStrings = {"PlayerBossLilac", "PlayerBossCarol", "PlayerBossMilla", "PlayerBossNeera"};
		for (int i = 0; i < bossStrings.Length; i++) {
			int bossPlayer = FPStage.FindObjectType (bossStrings[i]);
			if (bossPlayer > -1) {
				o = null;
				while (FPStage.ForEach (bossPlayer, ref o)) {
					PlayerBoss fp = (PlayerBoss)o;
					if (fp.faction != faction && FPCollision.CheckOOBB (o, fp.hbAttack, this, hbTouch)) {
						if (fp.hitStun <= 0) {
							fp.hitStun = fp.attackHitstun;
						}
						return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 3, fp.attackSfx);
					}
				}
			}
		}

		o = null;
		while (FPStage.ForEach (BoostExplosion.classID, ref o)) {
			BoostExplosion fp = (BoostExplosion)o;
			if (fp.faction != faction && FPCollision.CheckOOBB (this, hbTouch, fp, fp.hbAttack)) {
				return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 2, FPAudio.SFX_HIT_MEDIUM);
			}
		}

		o = null;
		while (FPStage.ForEach (CarolJumpDisc.classID, ref o)) {
			CarolJumpDisc fp = (CarolJumpDisc)o;
			if (fp.faction != faction && FPCollision.CheckOOBB (this, hbTouch, fp, fp.hbTouch)) {
				fp.hitStun = fp.attackHitStun;
				fp.targetEnemy = this;
				return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 2, FPAudio.SFX_HIT_MEDIUM);
			}
		}

		o = null;
		while (FPStage.ForEach (MillaShield.classID, ref o)) {
			MillaShield fp = (MillaShield)o;
			if (fp.faction != faction && FPCollision.CheckOOBB (o, fp.hbAttack, this, hbTouch)) {
				return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 2, fp.superShield ? FPAudio.SFX_HIT_HEAVY : FPAudio.SFX_HIT_MEDIUM);
			}
		}

		o = null;
		while (FPStage.ForEach (MillaCube.classID, ref o)) {
			MillaCube fp = (MillaCube)o;
			if (fp.faction != faction && FPCollision.CheckOOBB (this, hbTouch, fp, fp.hbTouch)) {
				fp.enemyCollision = true;
				return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 2, FPAudio.SFX_HIT_MEDIUM);
			}
		}

		o = null;
		while (FPStage.ForEach (NeeraIceWall.classID, ref o)) {
			NeeraIceWall fp = (NeeraIceWall)o;
			if (fp.faction != faction && FPCollision.CheckOOBB (this, hbTouch, fp, fp.hbTouch)) {
				fp.enemyCollision = true;
				return TakeHit (fp, fp.attackPower, fp.attackEnemyInvTime, fp.attackKnockback, 2, FPAudio.SFX_HIT_DEEP);
			}
		}

		if (FPStage.FindObjectType ("ProjectileBasic") > -1) {
			o = null;
			while (FPStage.ForEach (ProjectileBasic.classID, ref o)) {
				ProjectileBasic fp = (ProjectileBasic)o;
				// A projectile never hits the boss that fired it, nor before timeBeforeCollisions.
				if (fp.faction != faction && fp.parentObject != this && fp.timeBeforeCollisions <= 0 && FPCollision.CheckOOBB (this, hbTouch, fp, fp.hbTouch)) {
					fp.collision = true;
					return TakeHit (fp, fp.attackPower, 3, fp.velocity * 0.5f, 2, fp.sfxEnemyHit);
				}
			}
		}

		return NO_DAMAGE;
	}

	/// <summary>
	/// One landed hit: health and invincibility as an enemy takes them, the attack's knockback kept
	/// for the KO launch, and a spark between the boss and the attacker (weight 3 for melee, 2 for
	/// the rest).
	/// </summary>
	int TakeHit (FPBaseObject source, float power, float invTime, Vector2 knockback, float weight, int sfx) {
		Vector2 orig = new Vector2 (position.x + (hbTouch.left + hbTouch.right) * 0.5f, position.y + (hbTouch.bottom + hbTouch.top) * 0.5f);
		invincibility = invTime;
		health -= power;
		hurtKnockbackX = knockback.x;
		hurtKnockbackY = knockback.y;
		FPStage.CreateStageObject (HitSpark.classID, (source.position.x + orig.x * weight) / (weight + 1) + Random.Range (-10f, 10f), (source.position.y + orig.y * weight) / (weight + 1) + Random.Range (-10f, 10f));
		if (health <= 0) {
			return KILLED;
		}
		FPAudio.PlaySfx (sfx);
		return DAMAGED;
	}

	/// <summary>
	/// Removes both ice sprites. Only when the front block exists are shards spawned and freezing
	/// disabled, as for enemies.
	/// </summary>
	public void DestroyIceBlock () {
		if (iceBlockBack != null) {
			Destroy (iceBlockBack.gameObject);
		}
		if (iceBlock != null) {
			Destroy (iceBlock.gameObject);
			for (int i = 0; i < 8; ++i) {
				Glass g = FPStage.CreateStageObject (Glass.classID, position.x + Mathf.Cos (i * 45 * Mathf.Deg2Rad) * 10f, position.y + Mathf.Sin (i * 45 * Mathf.Deg2Rad) * 10f) as Glass;
				g.velocity.x = Mathf.Cos (i * 45 * Mathf.Deg2Rad) * 8f + Random.Range (-5f, 5f);
				g.velocity.y = Mathf.Sin (i * 45 * Mathf.Deg2Rad) * 8f + Random.Range (3f, 6f);
				g.gravityStrength = -0.7f;
				g.debrisSprite = Resources.Load<Sprite> ("IceBlockDebris");
			}
			FPAudio.PlaySfx (FPAudio.SFX_GLASSBREAK);
			cannotBeFrozen = true;
		}
	}
}
