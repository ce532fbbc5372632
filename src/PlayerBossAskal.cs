/*
 * Runs a boss fighter as a state machine. Start pools 32 rock objects and sinks the rock spires
 * below the arena. Update and LateUpdate then run the shared player-boss update, apply contact
 * damage, steer the pooled rocks and flash the spires. Each State_ method advances genericTimer
 * and switches state, and most of them call InteractWithObjects for the flinch, KO and damage
 * checks. State_Transition is the hub: once its animation has finished, it reads nextAttack (which
 * the health phases override) to choose the fight loop, rock spawning, spire warps or rock storm.
 * BeginFight alternates two jumps with a dash, and each later dash ends in the next of a jab, a
 * dash punch or a hook punch.
 */
using UnityEngine;

public class PlayerBossAskal : PlayerBoss {

	// Boss Settings
	[Header("Boss Settings")]
	public bool useIntro;
	/// <summary>
	/// Raised one after another by State_Intro; pillarStartY keeps each pillar's resting local y so
	/// the rise can be capped at that value plus pillarHeight.
	/// </summary>
	public GameObject[] pillars;
	float[] pillarStartY;
	int currentPillar;
	public float pillarHeight;
	/// <summary>
	/// Start moves the spires 120 units below the boss's starting height, and State_RockSpireSummon
	/// eases them back up to their scene height.
	/// </summary>
	public FPBaseObject[] rockSpires;
	public GameObject rockStorm;
	public GameObject pfRock;
	public RuntimeAnimatorController projectileAnimator;
	public RuntimeAnimatorController spikesAnimator;
	/// <summary>
	/// Compared in State_Transition case 1: at or below this health, the boss spawns orbiting rocks
	/// instead of going straight back to the fight loop.
	/// </summary>
	public float healthToSpawnRocks;
	/// <summary>
	/// At or below phaseBHealth the spire summon is forced once; at or below phaseCHealth the rock
	/// storm is forced once.
	/// </summary>
	public float phaseBHealth;
	public float phaseCHealth;
	/// <summary>
	/// BeginFight jumps while jumps is below this value and dashes once it is reached, so from zero
	/// the boss makes two jumps per dash.
	/// </summary>
	const int JUMP_THRESHOLD = 2;
	int jumps;
	/// <summary>
	/// Kept between dashes and cycled 0, 1, 2 by State_Dash to pick the move that ends each dash.
	/// </summary>
	int dashes;
	bool rockSpiresSummoned;
	/// <summary>
	/// Holds each spire's scene y, which is the target height when the spires rise.
	/// </summary>
	float[] rockSpireOffset;
	Renderer[] rockSpireRenderer;
	float[] rockSpireFlashTimer;
	int currentSpire;
	/// <summary>
	/// A fixed pool that is instantiated once and shown or hidden, never destroyed here; both
	/// arrays are indexed together.
	/// </summary>
	GameObject[] childRocks = new GameObject[32];
	Vector2[] childRockOffset = new Vector2[32];
	bool rockStormSummoned;
	/// <summary>
	/// Set when rocks are summoned after the storm, so the next fall from a jump becomes an aerial
	/// hook punch and not a ground pound.
	/// </summary>
	bool hookPunchAir;
	/// <summary>
	/// The start point for the warp lerp in State_RockSpire, refreshed at each warp.
	/// </summary>
	Vector2 savedPos;

	// Sounds
	public AudioClip sfxGroundPound;
	public AudioClip[] sfxJab;
	public AudioClip sfxDashPunch;
	public AudioClip sfxHookPunch;
	public AudioClip sfxUppercut;
	public AudioClip sfxWarp;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxRockStorm;


	// Use this for initialization
	void Start () {

		// The boss flinches each time health falls by another 25; for example, starting at 100 the
		// first flinch comes at 75 or below.
		healthToFlinch = health - 25;

		// pillarStartY is only allocated when there are pillars.
		if (pillars.Length > 0) {
			pillarStartY = new float[pillars.Length];
			for (int i = 0; i < pillars.Length; i++) {
				pillarStartY [i] = pillars [i].transform.localPosition.y;
			}
		}

		// Every pooled rock is created up front and left inactive until a spawn step places it.
		for (int i = 0; i < childRocks.Length; i++) {
			childRocks[i] = (GameObject)Instantiate(pfRock);
			childRocks [i].SetActive (false);
		}

		// start.y anchors the spire sink depth below.
		start.y = transform.position.y;

		rockSpireOffset = new float[rockSpires.Length];
		rockSpireRenderer = new Renderer[rockSpires.Length];
		rockSpireFlashTimer = new float[rockSpires.Length];

		for (int i = 0; i < rockSpires.Length; i++) {
			// The scene y is kept as the rise target before the spire is moved 120 units below
			// start.y and its transform is synced to position.
			rockSpireOffset [i] = rockSpires [i].transform.position.y;
			rockSpires [i].position.x = rockSpires [i].transform.position.x;
			rockSpires [i].position.y = start.y - 120;
			rockSpires [i].transform.position = rockSpires [i].position;
			rockSpireRenderer [i] = rockSpires [i].GetComponent<Renderer> ();
		}
			
		base.Start ();

		// The object type is registered before the boss is deactivated and moved 500 units up.
		classID = FPStage.RegisterObjectType (gameObject, this.GetType ().Name, 0);
		objectID = classID;

		gameObject.SetActive (false);
		position.y += 500;
	}


	#region Base Logic

	void InteractWithObjects () {
	
		// Only one 25-point step is consumed per call, so a hit that crosses two thresholds causes
		// a second flinch on the next call.
		if (health <= healthToFlinch) {
			healthToFlinch -= 25;
			invincibility = 30;
			Action_PlayVoice (vaHit [Random.Range (0, vaHit.Length)]);
			flashTime = 30;
		}

		// Runs only on the first call at zero health, because state becomes State_KO at the end of
		// this block.
		if (state != State_KO && health <= 0) {
			if (frozen) {
				defrostTimer = 0;
				DestroyIceBlock ();
				animator.speed = 1;
				frozen = false;
			}

			// Each visible orbiting rock becomes a smoke blast so none is left floating after the
			// KO.
			for (int i = 0; i < childRocks.Length; i++) {
				if (childRocks [i].activeSelf) {
					FPStage.CreateStageObject (SmokeBlast.classID, childRocks[i].transform.position.x, childRocks[i].transform.position.y);
					childRocks [i].SetActive (false);
				}
			}

			Action_PlaySound (sfxKO);
			Action_PlayVoice (vaKO);
			genericTimer = 35;

			if (bgmBoss != null)
				FPAudio.StopMusic ();

			FPStage.SetGameSpeed (0.25f);
			// The KO launch keeps a quarter less of the current speed, adds the knockback and is
			// forced to at least 3 either way. Example: velocity 2 with knockback 0.5 gives 2.0,
			// which is raised to 3.
			velocity.x = velocity.x * 0.75f + hurtKnockbackX;
			velocity.y = 8;
			if (velocity.x < 3 && velocity.x > -3) {
				if (hurtKnockbackX > 0)
					velocity.x = 3;
				else
					velocity.x = -3;
			}
			genericTimer = -20;
			invincibility = 200;
			hitStun = 0;
			state = State_KO;
		}

		// A damaging hit gives a short 2-tick flash; a kill keeps the boss active wherever it is.
		switch (DamageCheck ()) {
		case DAMAGED: 
			flashTime = 2;
			break;
		case KILLED:
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		}
	}

	#endregion

	#region Unity Callbacks

	// Update is called once per frame
	void Update () {

		// The shared player-boss update runs first; the hit checks and rock steering below use its
		// results for this frame.
		PlayerBossUpdate ();

		// State_Init is a one-tick pick: State_Default waits for the player until the boss has
		// been activated, otherwise the fight resumes in State_Transition.
		if (state == State_Init) {
			// Play Idle Animation
			if (onGround)
				SetPlayerAnimation ("Idle");
			else
				SetPlayerAnimation ("Jumping", 1, 0.5f);
			if (!bossActivated) {
				state = State_Default;
			} else {
				state = State_Transition;
			}
		}

		targetPlayer = FPStage.FindNearestPlayer (this, 100000);
		if (targetPlayer.state == targetPlayer.State_KO && targetPlayer.genericTimer >= -1) {
			Action_PlayVoice (vaClear [Random.Range (0, vaClear.Length)]);
			isTalking = true;
			voiceTimer = 240;
		}

		// The hook punch hits many times. Fresh targets take 0.5 damage; targets already hurt, on
		// the ground or in the air with invincibility at or below 57 take 0.1 more and have their
		// invincibility cleared so the next tick can hit again.
		if (attackStats == AttackStats_HookPunch) {
			FPBaseObject checkTarget = null;
			while (FPStage.ForEach (FPPlayer.classID, ref checkTarget)) {
				FPPlayer checkObject = (FPPlayer)checkTarget;
				if (FPCollision.CheckOOBB (this, hbAttack, checkTarget, checkObject.hbTouch)) {
					if (checkObject.invincibilityTime <= 0) {
						checkObject.superArmor = false;
						if (checkObject.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD) {
							checkObject.hitStun = 4;
						}
						// Vector2.Angle is unsigned (0 to 180), so the cosine gives the side: a
						// player straight right gets 5, straight left gets -5 and straight above
						// gets 0.
						checkObject.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, (checkObject.position - position))) * 5;
						checkObject.hurtKnockbackY = 1;
						checkObject.healthDamage += 0.5f;
						checkObject.Action_HitSpark (this);
					} else if (checkObject.state == checkObject.State_Hurt || checkObject.state == checkObject.State_Ground || checkObject.state == checkObject.State_InAir) {
						if (checkObject.invincibilityTime <= 57) {
							checkObject.superArmor = false;
							if (checkObject.guardTime <= FPPlayer.GUARD_VULNERABILITY_PERIOD) {
								checkObject.hitStun = 4;
							}
							checkObject.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, (checkObject.position - position))) * 5;
							checkObject.hurtKnockbackY = 1;
							checkObject.healthDamage += 0.1f;
							checkObject.invincibilityTime = 0;
							checkObject.Action_HitSpark (this);
						}
					}
				}
			}
		} else if (state != State_Frozen && state != State_KO) {
			FPBaseObject checkTarget = null;
			while (FPStage.ForEach (FPPlayer.classID, ref checkTarget)) {
				FPPlayer checkObject = (FPPlayer)checkTarget;
				if (FPCollision.CheckOOBB (this, hbAttack, checkTarget, checkObject.hbTouch)) {
					if (checkObject.invincibilityTime <= 0) {
						checkObject.hitStun = 4;
						checkObject.hurtKnockbackX = attackKnockback.x;
						if (direction == FPDirection.FACING_LEFT)
							checkObject.hurtKnockbackX *= -1;
						checkObject.hurtKnockbackY = attackKnockback.y;					
						checkObject.healthDamage += 0.5f;
						checkObject.Action_HitSpark (this);
						hitStun = 4;
					}
				}
			}
		}

		// Each active rock eases toward the boss plus its offset, mirrored in x when facing left.
		for (int i = 0; i < childRocks.Length; i++) {
			if (childRocks [i] != null) {
				if (childRocks [i].activeSelf) {
					Vector3 newPos;
					// The sine of the integer index (in radians) gives each rock its own lag
					// between 5 and 15 frames' worth. Each frame it moves 1/thisScale of the
					// remaining distance; for rock 0, where thisScale is 10, a rock 100 units away
					// moves 10.
					float thisScale = (10 + Mathf.Sin (i) * 5) * FPStage.frameScale;
					if (direction == FPDirection.FACING_LEFT) {
						newPos.x = ((childRocks [i].transform.position.x * (thisScale - 1) + position.x - childRockOffset [i].x) / thisScale);
					} else {
						newPos.x = ((childRocks [i].transform.position.x * (thisScale - 1) + position.x + childRockOffset [i].x) / thisScale);
					}
					newPos.y = ((childRocks [i].transform.position.y * (thisScale - 1) + position.y + childRockOffset [i].y) / thisScale);
					newPos.z = childRocks [i].transform.position.z;
					childRocks [i].transform.position = newPos;
				}
			}
		}
	}

	void LateUpdate () {

		PlayerBossLateUpdate ();

		// Clears a leftover ice block when something other than State_Frozen has taken over the
		// state.
		if (frozen) {
			if (state != State_Frozen) {
				defrostTimer = 0;
				DestroyIceBlock ();
				animator.speed = 1;
				frozen = false;
			}
		}

		// During KO the storm particles stop spawning, and each frame adds -0.375 to every live
		// particle's z velocity.
		if (state == State_KO) {
			ParticleSystem particles = rockStorm.GetComponent<ParticleSystem> ();
			if (particles != null) {
				particles.Stop ();
				ParticleSystem.Particle[] particleArray = new ParticleSystem.Particle[particles.particleCount];
				int count = particles.GetParticles (particleArray);
				for (int i = 0; i < count; i++) {
					float gravity = -0.375f;
					particleArray[i].velocity += new Vector3(0,0, gravity);
				}
				particles.SetParticles (particleArray, count);
			}
		}

		for (int i = 0; i < rockSpires.Length; i++) {
			if (rockSpireFlashTimer [i] > 0) {
				rockSpireFlashTimer [i] -= FPStage.deltaTime;
				// While a timer runs, the material swaps every 2.5 ticks between the hit material
				// and the default one, which makes the spire blink.
				if (rockSpireFlashTimer [i] % 5 < 2.5f)
					rockSpireRenderer [i].material = FPResources.material [FPResources.MATERIAL_PLAYERHIT];
				else
					rockSpireRenderer [i].material = FPResources.material [FPResources.MATERIAL_DEFAULT];
			} else {
				rockSpireRenderer [i].material = FPResources.material [FPResources.MATERIAL_DEFAULT];
			}
		}
	}

	#endregion

	#region States

	public void State_Frozen () {
		// The ice block sprites are created once per freeze, only when freezeTimer is positive.
		if (!frozen) {
			if (freezeTimer > 0) {
				iceBlockBack = (FPChildSprite)Instantiate (FPResources.childSprite [FPResources.CHILDSPRITE_ICEBLOCKBACK]);
				iceBlockBack.parentObject = this;
				iceBlockBack.yOffset = 6;
				iceBlock = (FPChildSprite)Instantiate (FPResources.childSprite [FPResources.CHILDSPRITE_ICEBLOCK]);
				iceBlock.parentObject = this;
				iceBlock.yOffset = 6;
				frozen = true;
			}
		}
		// The animator is held still for 60 ticks, then the ice is removed and State_Init picks
		// the next state.
		if (defrostTimer < 60) {
			defrostTimer += FPStage.deltaTime;
			animator.speed = 0;
		} else {
			defrostTimer = 0;
			DestroyIceBlock ();
			animator.speed = 1;
			frozen = false;
			state = State_Init;
		}
		InteractWithObjects ();
	}

	/// <summary>
	/// When the player is at exactly the same x, the current facing is kept.
	/// </summary>
	public void Action_FacePlayer () {
		if (targetPlayer != null) {
			if (position.x > targetPlayer.position.x)
				direction = FPDirection.FACING_LEFT;
			else if (position.x < targetPlayer.position.x)
				direction = FPDirection.FACING_RIGHT;
			else
				return;
		}
	}

	#endregion

	#region States

	/// <summary>
	/// These set the hit values read by the contact check in Update; they are assigned as the
	/// attackStats delegate, and Update compares that delegate to AttackStats_HookPunch.
	/// </summary>
	public void AttackStats_GroundPound () {
		attackPower = 5;
		attackHitstun = 4;
		attackEnemyInvTime = 5;

		attackKnockback.x = 0;
		attackKnockback.y = -12;

		attackSfx = FPAudio.SFX_HIT_HEAVY;
	}

	public void AttackStats_Jab () {
		attackPower = 3;
		attackHitstun = 4;
		attackEnemyInvTime = 5;

		attackKnockback.x = 6;
		attackKnockback.y = 0;

		attackSfx = FPAudio.SFX_HIT_HEAVY;
	}

	public void AttackStats_DashPunch () {
		attackPower = 5;
		attackHitstun = 8;
		attackEnemyInvTime = 15;

		attackKnockback.x = 12;
		attackKnockback.y = 0;

		attackSfx = FPAudio.SFX_HIT_HEAVY;
	}

	public void AttackStats_HookPunch () {
		attackPower = 3;
		attackHitstun = 2;
		attackEnemyInvTime = 3;

		attackKnockback.x = 0;
		attackKnockback.y = 0;

		attackSfx = FPAudio.SFX_HIT_DEEP;
	}

	void State_Default () {
		// The sprite is cleared so the boss is not drawn while waiting.
		spriteRenderer.sprite = null;
		if (!bossActivated) {
			if (targetPlayer != null) {
				// Activation needs the player strictly inside a box of half-size bossActivation
				// around the boss.
				if (targetPlayer.position.x > position.x - bossActivation.x && targetPlayer.position.x < position.x + bossActivation.x) {
					if (targetPlayer.position.y > position.y - bossActivation.y && targetPlayer.position.y < position.y + bossActivation.y) {
						if (bgmBoss != null)
							FPAudio.PlayMusic (bgmBoss);
						isTalking = true;
						voiceTimer = 240;
						if (useIntro) {
							state = State_Intro;
						} else {
							state = State_Transition;
						}
					}
				}
			}
		}
	}

	void State_Intro () {
		// Raises the current pillar 8 units per tick up to its cap with screen shake, then moves
		// to the next one; after the last pillar the boss falls straight into the landing of a
		// ground pound.
		if (pillars [currentPillar].transform.localPosition.y < pillarStartY [currentPillar] + pillarHeight) {
			pillars [currentPillar].transform.localPosition = new Vector3 (pillars [currentPillar].transform.localPosition.x, Mathf.Min (pillars [currentPillar].transform.localPosition.y + 8, pillarStartY [currentPillar] + pillarHeight), pillars [currentPillar].transform.localPosition.z);
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 10);
		} else {
			currentPillar++;
			if (currentPillar >= pillars.Length) {
				Action_FacePlayer ();
				state = State_GroundPoundB;
			}
		}
	}

	void State_Transition () {
		attackStats = AttackStats_Jab;
		// The phase checks override nextAttack; the storm check comes second, so it wins when both
		// phases apply.
		if (!rockSpiresSummoned && health <= phaseBHealth) {
			nextAttack = 2;
		}
		if (!rockStormSummoned && health <= phaseCHealth) {
			nextAttack = 3;
		}
		genericTimer += FPStage.deltaTime;
		// Waits more than 3 ticks so the animation set by the previous state has started before
		// its end (normalizedTime of 1 or more) is tested.
		if (genericTimer > 3)
		{
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				genericTimer = 0;
				switch (nextAttack) {
				case 0:
					state = State_BeginFight;
					// BeginFight acts once its timer passes 180. A value of 200 means a jump on
					// the next tick, and 150 leaves 30 more ticks before a dash.
					if (bossActivated) {
						SetPlayerAnimation ("FightStance");
						if (jumps < JUMP_THRESHOLD)
							genericTimer = 200;
						else
							genericTimer = 150;
					} else {
						// First entry: the HUD slides in and the boss stays invincible for 150
						// ticks; a timer of 30 leaves 150 ticks before the first move.
						SetPlayerAnimation ("Uppercut");
						FPBossHud bossHud = GetComponent<FPBossHud> ();
						if (bossHud != null) {
							bossHud.MoveIn ();
						}
						genericTimer = 30;
						flashTime = 150;
						invincibility = 150;
						Action_PlayVoice (vaStart [Random.Range (0, vaStart.Length)]);

					}
					break;
				// After a hook punch, rocks are spawned only at low enough health; otherwise there
				// is a 60-tick pause back in BeginFight.
				case 1:
					if (health > healthToSpawnRocks) {
						SetPlayerAnimation ("FightStance");
						genericTimer = 120;
						nextAttack = 0;
						state = State_BeginFight;
					} else {
						SetPlayerAnimation ("Uppercut");
						state = State_SpawnRocks;
					}
					// Setting jumps to 1 leaves one jump before the next dash.
					jumps = 1;
					break;
				case 2:
					SetPlayerAnimation ("Uppercut");
					state = State_RockSpireSummon;
					nextAttack = 0;
					Action_PlayVoice (vaStart [Random.Range (0, vaStart.Length)]);

					break;
				// The storm shows its particle object and is marked as summoned, so it is forced
				// only once.
				case 3:
					SetPlayerAnimation ("Uppercut");
					state = State_RockStorm;
					invincibility = 150;
					flashTime = 150;
					nextAttack = 0;
					rockStorm.SetActive (true);
					rockStormSummoned = true;
					Action_PlayVoice (vaExtra [0]);
					FPAudio.PlaySfx (sfxRockStorm);
					break;
				}
			}
		}
		InteractWithObjects ();
	}

	void State_BeginFight () {
		genericTimer += FPStage.deltaTime;
		Action_FacePlayer ();
		if (genericTimer > 180) {
			if (targetPlayer != null) {
				if (!bossActivated) {
					bossActivated = true;
					FPStage.timeEnabled = true;
				}
				genericTimer = 0;
				// The jumps counter is reset just before dashing, so the cycle repeats as two
				// jumps and then a dash with a warning box.
				if (jumps < JUMP_THRESHOLD) {
					Action_Jump ();
					jumps++;
				} else {
					jumps = 0;
					Action_Dash ();
					CreateWarning ();
				}
			}
		}
		InteractWithObjects ();
	}

	void State_Jumping () {
		InteractWithObjects ();
		Process360Movement ();
		RotatePlayerUpright ();
		genericTimer += FPStage.deltaTime;
		// On the ground only ground forces are applied; the fall checks below need the boss to be
		// airborne.
		if (onGround) {
			ApplyGroundForces ();
			return;
		}
		SetPlayerAnimation ("Jumping");
		animator.speed = 1;
		ApplyAirForces ();
		ApplyGravityForce ();

		// Once more than 20 ticks have passed and the boss is falling, the descent picks an aerial
		// hook punch, a spire warp (only after a dash-eligible jump count with spires up) or a
		// ground pound.
		if (genericTimer > 20 && velocity.y < 0) {
			genericTimer = 0;
			if (hookPunchAir) {
				Action_FacePlayer ();
				state = State_HookPunchAir;
				SetPlayerAnimation ("HookPunchAir");
				velocity.x = 0f;
				hookPunchAir = false;
				Action_PlayVoice (vaSpecialB [Random.Range (0, vaSpecialB.Length)]);

			} else if (rockSpiresSummoned && jumps >= JUMP_THRESHOLD) {
				state = State_RockSpire;
				// The current position becomes the start of the warp lerp.
				savedPos = position;
				SetPlayerAnimation ("AirShoot");
				FPAudio.PlaySfx (sfxWarp);
			} else {
				state = State_GroundPoundA;
				SetPlayerAnimation ("GroundPound");
				velocity.x = 0f;
			}
		}
	}

	void State_GroundPoundA () {
		attackStats = AttackStats_GroundPound;
		genericTimer += FPStage.deltaTime;
		// Waits for the wind-up animation to finish, then starts a fixed -20 plunge.
		if (genericTimer > 3) {
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				genericTimer = 0;
				velocity.y = -20;
				SetPlayerAnimation ("GroundPound_Loop");
				state = State_GroundPoundB;
			}
		}
		InteractWithObjects ();
	}

	void State_GroundPoundB () {
		attackStats = AttackStats_GroundPound;
		// Sideways input is cleared so the plunge is vertical, and velocity.y is reset to -20
		// every airborne tick.
		input.left = false;
		input.right = false;
		if (!onGround) {
			velocity.y = -20;
			Process360Movement ();
			SetPlayerAnimation ("GroundPound_Loop");
		} else {
			SetPlayerAnimation ("GroundPound_End");
			// The landing bomb, with its long explodeTimer, appears only once the fight has begun,
			// so the intro landing does not make one.
			if (bossActivated) {
				var newBomb = (StingerBomb)FPStage.CreateStageObject (StingerBomb.classID, position.x, position.y - halfHeight + 12);
				newBomb.explodeTimer = 999;
				newBomb.faction = faction;
			}
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 20);
			state = State_Transition;
		}
		InteractWithObjects ();
	}

	void State_Dash () {
		InteractWithObjects ();
		Process360Movement ();
		RotatePlayerUpright ();

		genericTimer += FPStage.deltaTime;

		// Input is forced in the facing direction so the physics helpers drive the dash.
		if (direction == FPDirection.FACING_RIGHT) {
			input.right = true;
			input.left = false;
		} else {
			input.right = false;
			input.left = true;
		}

		if (onGround) {
			ApplyGroundForces ();
		} else {
			ApplyAirForces ();
			ApplyGravityForce ();
		}
			
		// Each case ends the dash either after a timeout or when a player is within the given
		// range: 160 for the jab combo, 320 for the dash punch, 240 for the hook punch.
		switch (dashes) {
		case 0:
			if (genericTimer > 60 || FPStage.FindNearestPlayer (this, 160) != null) {
				genericTimer = 0;
				SetPlayerAnimation ("JabCombo");
				// The jab runs through State_Transition, which sets AttackStats_Jab; nextAttack is
				// left as it is.
				state = State_Transition;
				dashes++;
				Action_PlayVoice (vaAttack [Random.Range (0, vaAttack.Length)]);
			}
			break;
		case 1:
			if (genericTimer > 40 || FPStage.FindNearestPlayer (this, 320) != null) {
				SetPlayerAnimation ("DashPunch");
				state = State_DashPunch;
				dashes++;
				Action_PlayVoice (vaHardAttack [Random.Range (0, vaHardAttack.Length)]);
			}
			break;
		case 2: 
			if (genericTimer > 60 || FPStage.FindNearestPlayer (this, 240) != null) {
				SetPlayerAnimation ("HookPunch");
				state = State_HookPunch;
				dashes = 0;
				// nextAttack 1 makes the next transition consider spawning rocks.
				nextAttack = 1;
				Action_PlayVoice (vaSpecialB [Random.Range (0, vaSpecialB.Length)]);
			}
			break;
		}
	}

	void State_DashPunch () {
		attackStats = AttackStats_DashPunch;
		InteractWithObjects ();
		Process360Movement ();
		RotatePlayerUpright ();
		genericTimer += FPStage.deltaTime;

		// The boss drives forward for the first half of the punch animation and then coasts.
		if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.5f) {
			input.right = false;
			input.left = false;
		} else if (direction == FPDirection.FACING_RIGHT) {
			input.right = true;
			input.left = false;
		} else {
			input.right = false;
			input.left = true;
		}

		if (onGround) {
			ApplyGroundForces ();
		} else {
			ApplyAirForces ();
			ApplyGravityForce ();
		}

		// When the animation ends, ground speed is cleared and a skid plays on the way back to the
		// hub.
		if (genericTimer > 3) {
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				groundVel = 0;
				SetPlayerAnimation ("Skid");
				state = State_Transition;
			}
		}
	}

	void State_HookPunch () {
		attackStats = AttackStats_HookPunch;
		InteractWithObjects ();
		Process360Movement ();
		RotatePlayerUpright ();
		genericTimer += FPStage.deltaTime;

		input.right = false;
		input.left = false;
		if (onGround) {
			ApplyGroundForces ();
		} else {
			ApplyAirForces ();
			ApplyGravityForce ();
		}

		// The hook punch holds in place for 100 ticks while Update applies its repeated hits.
		if (genericTimer > 100) {
			genericTimer = 0;
			groundVel = 0;
			SetPlayerAnimation ("HookPunch_End");
			state = State_Transition;
		}

	}

	void State_SpawnRocks () {
		// This counts calls, not FPStage.deltaTime, unlike the other states.
		genericTimer++;
		if (!rockStormSummoned) {
			// Before the storm, rocks 0 to 11 appear one every 5 ticks from tick 40 (rock i at 40
			// + 5i), starting 100 units below the boss.
			for (int i = 0; i < 12; i++) {
				if (genericTimer >= 40 + i * 5) {
					if (!childRocks [i].activeSelf) {
						childRocks [i].transform.localPosition = (position + new Vector2 (0, -100));
						childRocks [i].SetActive (true);
						// The offsets lie on a spiral of 55 degrees and 3 extra units per rock,
						// shifted 40 back and 16 up. For example, rock 0 gets (-30, 16).
						childRockOffset [i] = new Vector2 (-40 + Mathf.Cos (Mathf.Deg2Rad * (0 + i * 55)) * (10 + i * 3), 16 + 
							Mathf.Sin (Mathf.Deg2Rad * (0 + i * 55)) * (10 + i * 3));
					}
				}
			}
		} else {
			// After the storm, the full pool is summoned once in the 40–50 window; the timer jumps
			// to 50 so this cannot repeat.
			if (genericTimer > 40 && genericTimer < 50) {
				Action_SummonAllRocks ();
				genericTimer = 50;
				hookPunchAir = true;
			}		
		}
		// Action_Jump changes the state, so this runs only once.
		if (genericTimer >= 100) {
			nextAttack = 0;
			Action_Jump ();
		}
		InteractWithObjects ();
	}

	void State_RockSpireSummon () {
		genericTimer += FPStage.deltaTime;
		for (int i = 0; i < rockSpires.Length; i++) {
			// Spire i starts rising at tick 40 + 20i and closes a tenth of the gap each frame.
			// Until then its flash timer is topped up to 40 so it blinks as a warning.
			if (genericTimer >= 40 + i * 20) {
				float thisScale = 10 * FPStage.frameScale;
				rockSpires [i].position.y = ((rockSpires [i].position.y * (thisScale - 1) + rockSpireOffset [i]) / thisScale);
			}
			if (genericTimer < 40 + i * 20) {
				if (rockSpireFlashTimer [i] <= 35)
					rockSpireFlashTimer [i] = 40;
			}
		}
		// After 150 ticks the boss starts warping between spires from its current position.
		if (genericTimer >= 150) {
			genericTimer = 0;
			state = State_RockSpire;
			savedPos = position;
			SetPlayerAnimation ("AirShoot");
			FPAudio.PlaySfx (sfxWarp);
		}
		if (targetPlayer != null) {
			targetPlayer.zoomOutFlag = true;
		}
		InteractWithObjects ();						
	}

	void State_RockSpire () {
		genericTimer += FPStage.deltaTime;
		// Here nextAttack counts warps. Below 2, each finished animation after 10 ticks moves to
		// the next spire, wrapping around. At 2, the boss ground pounds from the current spire and
		// the spires count as summoned. Entered at 0, this visits three spires.
		if (nextAttack >= 2) {
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				if (genericTimer >= 10) {
					Action_FacePlayer ();
					genericTimer = 0;
					nextAttack = 0;
					rockSpiresSummoned = true;
					onGround = false;
					SetPlayerAnimation ("GroundPound");
					state = State_GroundPoundA;
					return;
				}
			}
		} else {
			if (genericTimer >= 10) {
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
					genericTimer = 0;
					Action_FacePlayer ();
					animator.Play ("AirShoot", -1, 0f);
					currentSpire++;
					if (currentSpire >= rockSpires.Length)
						currentSpire -= rockSpires.Length;
					nextAttack++;
					savedPos = position;
					FPAudio.PlaySfx (sfxWarp);
				}
			}		
		}
		for (int i = 0; i < rockSpires.Length; i++) {
			// The target spire blinks briefly whenever its flash timer has run out.
			if (i == currentSpire && rockSpireFlashTimer[i] <= 0) {
				rockSpireFlashTimer [i] = 5;
			}
		}
		Vector2 startPos = savedPos;
		Vector2 endPos = rockSpires [currentSpire].position;
		// The boss reaches the spire in 10 ticks; at genericTimer 5 it is halfway between savedPos
		// and the spire.
		float posLerp = Mathf.Min (genericTimer * 0.1f, 1);
		position.x = startPos.x * (1 - posLerp) + endPos.x * posLerp;
		position.y = startPos.y * (1 - posLerp) + endPos.y * posLerp;
		InteractWithObjects ();						
	}

	void State_HookPunchAir () {
		attackStats = AttackStats_HookPunch;
		InteractWithObjects ();
		// No movement or gravity runs here, so the boss stays where it is for 120 ticks while the
		// hook punch hits, then starts a ground pound.
		genericTimer += FPStage.deltaTime;
		input.right = false;
		input.left = false;

		if (genericTimer > 120) {
			genericTimer = 0;
			state = State_GroundPoundA;
			SetPlayerAnimation ("GroundPound");
		}
		if (targetPlayer != null) {
			targetPlayer.zoomOutFlag = true;
		}	
	}

	void State_RockStorm () {
		// Shakes the screen from tick 20 to 150, then leads into the rock spawn with the jump
		// count reset.
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= 150) {
			Action_FacePlayer ();
			genericTimer = 0;
			animator.Play ("Uppercut", -1, 0f);
			state = State_SpawnRocks;
			jumps = 0;
		} else if (genericTimer > 20) {
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 20);
		}
		InteractWithObjects ();
	}

	void Action_SummonAllRocks () {
		// Every pooled rock starts at the boss and is given a spiral offset of radius 40 + 3i at
		// 55-degree steps, with no shift, so the rocks surround the boss.
		for (int i = 0; i < childRocks.Length; i++) {
			childRocks [i].transform.localPosition = position;
			childRocks [i].SetActive (true);
			childRockOffset [i] = new Vector2 (Mathf.Cos (Mathf.Deg2Rad * (0 + i * 55)) * (40 + i * 3), Mathf.Sin (Mathf.Deg2Rad * (0 + i * 55)) * (40 + i * 3));
		}	
	}

	/// <summary>
	/// Screen shake is only ever raised to the given amount, never lowered.
	/// </summary>
	void Action_Shake (float amount) {
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, amount);
	}

	void Action_Jump () {
		onGround = false;
		SetPlayerAnimation ("Jumping");
		// A random horizontal speed from 7 to 9 in the facing direction, with an upward speed of
		// 12.
		velocity.x = Random.Range (7f, 9f);
		if (direction == FPDirection.FACING_LEFT)
			velocity.x *= -1;
		velocity.y = 12;
		state = State_Jumping;
		FPAudio.PlaySfx (sfxJump);
	}

	void Action_Dash () {
		Action_FacePlayer ();
		// On the ground the dash uses groundVel; in the air it sets velocity.x. Either way the
		// speed is 12 toward the player.
		if (onGround) {
			groundVel = 12;
			if (direction == FPDirection.FACING_LEFT)
				groundVel *= -1;
		} else {
			velocity.x = 12;
			if (direction == FPDirection.FACING_LEFT)
				velocity.x *= -1;
		}
		SetPlayerAnimation ("TopSpeed");
		state = State_Dash;
	}

	void Action_ThrowRocks (int amount) {
		int spawned = 0;
		Vector2 initialVelocity = new Vector2 (26, 4);

		// The launch velocity depends on the current animation; any animation not listed keeps
		// (26, 4).
		switch (currentAnimation) {
		case "GroundPound_End":
			initialVelocity = new Vector2 (0, 10);
			break;
		case "JabCombo":
			initialVelocity = new Vector2 (26, 4);
			break;
		case "DashPunch":
			initialVelocity = new Vector2 (36, 4);
			break;
		case "HookPunch":
			initialVelocity = new Vector2 (36, 3);
			break;
		case "HookPunchAir":
			initialVelocity = new Vector2 (30, -10);
			break;
		}
		// Active rocks are turned into projectiles in index order, and each one is hidden as it is
		// launched, until amount of them have been thrown.
		for (int i = 0; i < childRocks.Length; i++) {
			if (childRocks [i].activeSelf) {
				ProjectileBasic newObject = (ProjectileBasic)FPStage.CreateStageObject (ProjectileBasic.classID, childRocks[i].transform.position.x, childRocks[i].transform.position.y);
				newObject.animatorController = projectileAnimator;
				newObject.animator = newObject.GetComponent<Animator> ();
				newObject.animator.runtimeAnimatorController = newObject.animatorController;
				newObject.direction = direction;
				newObject.angle = 0;
				newObject.velocity.x = initialVelocity.x * (0.5f + spawned / amount);
				newObject.velocity.y = initialVelocity.y;
				newObject.explodeType = FPExplodeType.EXPLOSION;
				newObject.sfxExplode = sfxProjectileHit;
				newObject.parentObject = this;
				newObject.faction = faction;
				if (direction == FPDirection.FACING_LEFT)
					newObject.velocity.x *= -1;
				childRocks [i].SetActive (false);
				spawned++;
			}
			if (spawned >= amount)
				break;
		}
	}

	void Action_Spikes () {
		// Three spikes at 230, 270 and 310 degrees, on an ellipse of 5 across by 10 high, spread
		// down-left, straight down and down-right.
		for (int i = 0; i < 3; i++) {
			ProjectileBasic newObject = (ProjectileBasic)FPStage.CreateStageObject (ProjectileBasic.classID, position.x + Mathf.Cos (Mathf.Deg2Rad * (230 + i * 40)) * 5, position.y + Mathf.Sin (Mathf.Deg2Rad * (230 + i * 40)) * 10);
			newObject.animatorController = spikesAnimator;
			newObject.animator = newObject.GetComponent<Animator> ();
			newObject.animator.runtimeAnimatorController = newObject.animatorController;
			newObject.direction = direction;
			newObject.angle = 0;
			newObject.velocity.x = Mathf.Cos (Mathf.Deg2Rad * (230 + i * 40)) * 5;
			newObject.velocity.y = Mathf.Sin (Mathf.Deg2Rad * (230 + i * 40)) * 10;
			newObject.explodeType = FPExplodeType.EXPLOSION;
			newObject.sfxExplode = sfxProjectileHit;
			newObject.parentObject = this;
			newObject.faction = faction;
		}
	}

	void CreateWarning () {
		Warning newWarning = (Warning)FPStage.CreateStageObject (Warning.classID, position.x, position.y);
		newWarning.parentObject = this;
		newWarning.warningBoxSize.x = 64;
		newWarning.warningBoxSize.y = 64;
		newWarning.top = false;
		// When facing right the left flag is set, and when facing left the right flag is set; the
		// 64-square box follows the boss for 120 ticks.
		if (direction == FPDirection.FACING_RIGHT) {
			newWarning.left = true;
			newWarning.right = false;
		} else {
			newWarning.left = false;
			newWarning.right = true;
		}
		newWarning.bottom = false;
		newWarning.duration = 120;

		newWarning.snapToParent = true;
		newWarning.parentOffset.x = 0;
		newWarning.parentOffset.y = 0;
	}
	#endregion
}
