/*
 * Runs a boss as a per-frame state machine: Update calls the delegate in state, and each state
 * method advances genericTimer, plays an animator state and assigns the next state. After a
 * proximity-triggered intro the boss jumps at the player several times, morphs into one of three
 * forms, retracts, and repeats while cycling forms 1, 2, 3. Each state calls InteractWithObjects
 * for contact damage, flinch and defeat checks, and ShaderUpdate for hit flashing; forms that
 * attack also call DamageCheck. Animation events call the small helpers at the end to shake the
 * screen, play sounds, warn, drop debris and trigger stomps or acid.
 */
using UnityEngine;

public class MonsterCube : FPBase360Enemy {

	/// <summary>
	/// Set in Start from FPStage.RegisterObjectType and copied into objectID.
	/// </summary>
	public static int classID;

	//Boss settings
	[Header("Boss Settings")]
	public bool skipIntro; //Used for debugging
	public FPHitBox hbAttack;
	public FPHitBox hbLaser;
	public float desperationAttackHealth;
	public RuntimeAnimatorController projectileAnimator;

	//ChildSettings
	[Header("Child Settings")]
	public Renderer[] parts;
	public GameObject laser;
	public BossWeakpoint childWeakpoint;
	public GameObject deathExplosion;
	public int jumpCycles = 2; //How long the cube should jump before morphing.
	public int currentTransformation = 1; //Which cube transformation we're on
	public float morphDuration = 300f; //How long the cubes will last in their other forms.
	public float laserFrequency = 100f;


	//BGM
	[Header("Theme Song")]
	public AudioClip bgmBoss;

	//Sound FX Settings
	[Header("Sfx Settings")]
	public AudioClip sfxBossAlert;
	public AudioClip sfxJump;
	public AudioClip sfxLand;
	public AudioClip sfxMorphA;
	public AudioClip sfxMorphB;
	public AudioClip sfxMorphC;
	public AudioClip sfxSlam;
	public AudioClip sfxLaser;
	public AudioClip sfxSpawn;
	public AudioClip sfxBossFlash;
	public AudioClip sfxKO;
	public AudioClip[] sfxExplode = new AudioClip[3];
	public AudioClip sfxBigExplode;
	public AudioClip sfxBossExplode;

	//Debris Sprites
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	Animator animator;


	/// <summary>
	/// Shared by every state and reset on each transition; its unit is FPStage.deltaTime, so
	/// comparisons such as 30f count frame-scaled ticks.
	/// </summary>
	float genericTimer;
	bool bossActivated;
	float targetX;
	FPPlayer targetPlayer;

	float startHealth;
	float flashTime;
	bool flashing;
	/// <summary>
	/// Next health threshold for a flinch; it starts 50 below the starting health and drops by 50
	/// on each flinch.
	/// </summary>
	float healthToFlinch;

	bool slowdownOnLanding;
	float explodeTimer;

	Vector2 start;
	/// <summary>
	/// Reused per state: in State_Falling it makes the landing burst fire once, and in State_Death
	/// it marks that game speed was restored and gates the one-time dismantle.
	/// </summary>
	bool genericFlag;

	int jumps;

	/// <summary>
	/// Zero means no stomp is pending; Stomp sets it and State_MorphIdle consumes it on its next
	/// frame.
	/// </summary>
	float stompOffset;

	float laserTimer;
	/// <summary>
	/// Counts down from 10 after each laser pulse; the laser hitbox stays on while it is above
	/// zero.
	/// </summary>
	float laserScale;

    //Debug rendering
	void OnDrawGizmosSelected() {
		Vector3 pointA = new Vector3();
		Vector3 pointB = new Vector3();

		if(hbAttack.visible) {
			Gizmos.color = new Color(0f, 1f, 1f, 1f);
			pointA.x = transform.position.x + hbAttack.left; pointB.x = transform.position.x + hbAttack.right;
			pointA.y = transform.position.y + hbAttack.top; pointB.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbAttack.left; pointB.x = transform.position.x + hbAttack.right;
			pointA.y = transform.position.y + hbAttack.bottom; pointB.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbAttack.left; pointB.x = transform.position.x + hbAttack.left;
			pointA.y = transform.position.y + hbAttack.top; pointB.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbAttack.right; pointB.x = transform.position.x + hbAttack.right;
			pointA.y = transform.position.y + hbAttack.top; pointB.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
		if(hbBlock.visible) {
			Gizmos.color = new Color(0f, 1f, 1f, 1f);
			pointA.x = transform.position.x + hbBlock.left; pointB.x = transform.position.x + hbBlock.right;
			pointA.y = transform.position.y + hbBlock.top; pointB.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbBlock.left; pointB.x = transform.position.x + hbBlock.right;
			pointA.y = transform.position.y + hbBlock.bottom; pointB.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbBlock.left; pointB.x = transform.position.x + hbBlock.left;
			pointA.y = transform.position.y + hbBlock.top; pointB.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbBlock.right; pointB.x = transform.position.x + hbBlock.right;
			pointA.y = transform.position.y + hbBlock.top; pointB.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
	}

	void Start() {
		startHealth = health;
		// With a starting health of 300, the first flinch happens at 250, the next at 200, and so
		// on.
		healthToFlinch = health - 50f;
		state = State_Default;

		start.x = transform.position.x;
		start.y = transform.position.y;
		position.x = start.x;
		// Hides the boss below its placed position by its full height plus 32, so State_Intro can
		// raise it back up to start.
		position.y = start.y - halfHeight*2f - 32f;
		transform.position = position;

		animator = GetComponent<Animator>();

		base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 0);
		objectID = classID;
		// Registration happens before deactivation, so the object starts inactive but already has
		// its class ID.
		this.gameObject.SetActive(false);
	}

	void Update() {
		/* Invincibility Timer Management */
		if(invincibility > 0f) {
			invincibility -= FPStage.deltaTime;
		}

		//Because I keep forgetting to do this thanks to FPWarnings, do this before we check
		//if I'm registered.
		if(FPStage.objectsRegistered && state != null) {
			// The state only runs once the stage has registered objects, so no state logic runs
			// before registration finishes.
			state();
		}

		if(direction == FPDirection.FACING_LEFT) {
			scale = new Vector3(1f, 1f, 1f);
		} else {
			scale = new Vector3(-1f, 1f, 1f);
		}

		// Refreshed after the state has run, so each state acts on the player found on the
		// previous frame.
		targetPlayer = FPStage.FindNearestPlayer(this, 100000f);
	}
	
	//Well, damage too...
	void InteractWithObjects() {
		//Activate every fifty points of HP lost
		if(bossActivated && health <= healthToFlinch) {
			healthToFlinch -= 50f;
			childWeakpoint.invincibility = 60f; //Fifty damage shields for one second.
			FPAudio.PlaySfx(sfxBossFlash);
		}

		//Lazy! childWeakpoint doubles as our "On Flinch" notifier.
		if(childWeakpoint.invincibility > 5f && (childWeakpoint.invincibility % 4f) < 1f) {
			flashTime = 2f;
		}

		if(bossActivated && state != State_Death && health <= 0f) {
			FPAudio.PlaySfx(sfxKO);
			// State_Death counts up from 35, so its first phase at quarter speed lasts 35 ticks
			// before the 70 mark restores normal speed.
			genericTimer = 35f;
			if(bgmBoss != null) {
				FPAudio.StopMusic();
			}

			FPStage.SetGameSpeed(0.25f);
			laser.SetActive(false);
			hbLaser.enabled = false;
			angle = 0f;
			state = State_Death;

			// Clears the marker that the contact loop below sets when this boss hurts a player, so
			// defeating it removes that record.
			if(FPSaveManager.previousBoss == "MonsterCube") {
				FPSaveManager.previousBoss = string.Empty;
			}
		}

		//Damage
		FPBaseObject obj = null;
		while(FPStage.ForEach(FPPlayer.classID, ref obj)) {
			FPPlayer player = (FPPlayer)obj; //Typecasting's a pain

			// Contact damage from the body's block box; knockback is 60% of the boss's current
			// velocity, so a boss landing fast knocks harder than one at rest.
			if(FPCollision.CheckOOBB(this, hbBlock, obj, player.hbTouch) && player.invincibilityTime <= 0f) {
				player.healthDamage++;
				player.hurtKnockbackX = velocity.x * 0.6f;
				player.hurtKnockbackY = velocity.y * 0.6f;
				player.Action_HitSpark(this);

				FPSaveManager.previousBoss = "MonsterCube";
			}
		}
	}

	//Because I forgot to add this and I am too lazy to edit like 10 different things
	void ShaderUpdate() {
		// Unity's overloaded equality makes this false once the object has been destroyed.
		if(this != null) {
			if(flashTime > 0f && parts.Length > 0) {
				flashTime -= FPStage.deltaTime;
				// The flashing flag makes materials swap only once when a flash starts and once
				// when it ends, not every frame.
				if(!flashing) {
					for(int i = 0; i < parts.Length; i++)
						parts[i].material = FPResources.material[FPResources.MATERIAL_FLASH]; //We can't use a global shader here

					flashing = true;
				}
			}
			else if(flashing && parts.Length > 0) {
				for(int i = 0; i < parts.Length; i++)
					parts[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];

				flashing = false;
			}
		}
	}

	void State_Default() {
		//If the target player is within a certain distance, emerge from the ground
		//For debugging purposes.
		if(!bossActivated) {
			// The debug path skips the rise, music and intro and puts the boss straight at its
			// start position ready to jump.
			if(skipIntro) {
				bossActivated = true;
				FPBossHud bar = GetComponent<FPBossHud>();
				if(bar != null) {
					bar.MoveIn();
				}

				health = startHealth;
				state = State_Jumping;
				position = start;
			}
			else if(targetPlayer != null) {
				// Activates when the nearest player is within 200 units horizontally of the hidden
				// boss.
				if(targetPlayer.position.x > position.x - 200f && targetPlayer.position.x  < position.x + 200f) {
					bossActivated = true;
					slowdownOnLanding = true;
					FPBossHud bar = GetComponent<FPBossHud>();
					if(bar != null) {
						bar.MoveIn();
					}

					//Start Theme if supplied.
					if(bgmBoss != null) {
						FPAudio.PlayMusic(bgmBoss);
					}

					health = startHealth;
					state = State_Intro;
					// Starts the rise at minus the full depth the boss was lowered in Start;
					// State_Intro raises it toward zero.
					genericTimer = -halfHeight*2f - 32f;
					// Keeps the boss updating for the rest of the fight regardless of where the
					// camera is.
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
				}
			}
		}

		//We've started.
		else {
			animator.Play("Default");
			genericTimer += FPStage.deltaTime;
			if(genericTimer > 30f) {
				// With 40 health left this yields 50, already past State_Jumping's 3-tick wait, so
				// the jump waits only for the animation; with 90 or more health it yields 0 and
				// the full wait applies.
				genericTimer = 90f - Mathf.Min(health, 90f); //Forgot this again. GenericTimer should cap at 90f minus remaining health.
				state = State_Jumping;
			}
		}
	}

	void State_Intro() {
		// Rises 2 units per tick and is capped at 0; with a halfHeight of 64 the timer starts at
		// -160 and the boss surfaces after 80 ticks.
		genericTimer = Mathf.Min( genericTimer + 2f*FPStage.deltaTime, 0f);
		// Smoke spawns whenever the timer's position within each 6-unit band is past 1, so about
		// five sixths of the rise emits smoke.
		if(Mathf.Repeat(genericTimer, 6f) > 1f) {
			FPStage.CreateStageObject(SmokeBlast.classID, start.x + UnityEngine.Random.Range(-halfWidth, halfWidth), start.y - halfHeight);
		}

		// The sine of the negative timer adds a 3-unit side-to-side wobble while emerging.
		position = new Vector3(start.x + Mathf.Sin(genericTimer) * 3f, start.y + genericTimer);
		
		if(genericTimer >= 0f) {
			position.x = start.x;
			genericTimer = 0f;
			state = State_Jumping;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	void State_Jumping() {
		animator.Play("Jump");
		genericTimer += FPStage.deltaTime;

		if(genericTimer > 3f) {
			// Both the tick wait and the finished crouch animation are needed before lift-off.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				onGround = false;
				velocity.y = 20f;

				//Jump towards player if we can
				if(targetPlayer != null) {
					// Horizontal speed is 1% of the distance to the player, at least 4 in either
					// direction: a player 200 units right gives 2, raised to 4; one 1000 units
					// left gives -10. A distance of exactly zero counts as rightward.
					velocity.x = (targetPlayer.position.x - position.x) * 0.01f;
					//Add a hop? Keeps him from appearing to moonjump
					if(velocity.x < 0){
						if(velocity.x > -4f)
							velocity.x = -4f;
					}
					if(velocity.x >= 0){
						if(velocity.x < 4f)
							velocity.x = 4f;
					}
				}

				//Set to Falling state
				genericTimer = 0f;
				genericFlag = false;
				state = State_Falling;
			}
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	void State_Falling() {
		//Yell out some bullets if we've hit the ground after jumping
		if(onGround) {
			if(!genericFlag) {
				genericFlag = true;
				
				//Hot-throw SmallShockwaves to left and right of this instance.
				for(int i = 0; i < 3; i++) { //Three each direction
					SmallShockwave wave = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, transform.position.x + (48*(i)), transform.position.y - halfHeight);
					wave.angle = angle;
					wave.scale = new Vector2(1f, 1f);
					wave.faction = faction;

					SmallShockwave wave2 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, transform.position.x - (48*(i)), transform.position.y - halfHeight);
					wave2.angle = angle;
					wave2.scale = new Vector2(-1f, 1f);
					wave2.faction = faction;
				}

				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20f);
				FPAudio.PlaySfx(sfxLand);
			}

			animator.Play("Land");
			genericTimer += FPStage.deltaTime;
			
			//Proceed to next phase?
			if(genericTimer > 3f) {
				if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
					genericTimer = 0f;
					// jumps starts at 0 and is only compared after landing, so with jumpCycles = 2
					// the boss lands three times before morphing.
					if(jumps < jumpCycles) {
						jumps++;
						state = State_Jumping;
					}
					//Or Transform?
					else {
						jumps = 0;
						state = State_Morph;
					}
				}
			}
		}
		//Continue following physics while not.
		else {
			// Gravity of 0.625 per tick is applied only while airborne; Process360Movement is
			// expected to set onGround on touchdown.
			velocity.y -= 0.625f*FPStage.deltaTime;
			Process360Movement();
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	void State_Morph() {
		genericTimer += FPStage.deltaTime;

		//Shake for a while
		if(genericTimer < 30f) {
			animator.Play("Shake");
		}
		//Then form
		else {
			// The animator state name is built from the form number, so the controller needs
			// Expand1 to Expand3, and likewise Move and Retract states.
			animator.Play("Expand" + currentTransformation);
			if(genericTimer > 33f) {
				if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
					genericTimer = 0f;
					genericFlag = false;
					// Cleared so a stomp or laser pulse queued before this form cannot fire as it
					// starts.
					stompOffset = 0f;
					laserTimer = 0f;
					state = State_MorphIdle;

					//Add Warning object for Laser Go
					if (currentTransformation == 3) {
						// The warning marks the area 224 units above the boss, the same height
						// Acid spawns its balls from, for the whole of morphDuration.
						Warning w = (Warning)(FPStage.CreateStageObject(Warning.classID, position.x, position.y+224f));
						w.parentObject = this;
						w.warningBoxSize.x = 240f;
						w.warningBoxSize.y = 64f;
						w.top = true;
						w.left = false;
						w.right = false;
						w.bottom = true;
						w.duration = morphDuration;
						w.snapToParent = true;
						w.parentOffset.x = 0f;
						w.parentOffset.y = 224f;
					}
				}
			}
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	void State_MorphIdle() {
		animator.Play("Move" + currentTransformation);
		genericTimer += FPStage.deltaTime;

		if(genericTimer >= morphDuration) {
			//Darude it!
			if(currentTransformation == 2) {
				// State_Laser adds 4 per tick, so starting at -60 gives 15 ticks of holding the
				// laser still before it starts sweeping.
				genericTimer = -60f; //Wait a few seconds before stopping
				state = State_Laser;
				FPAudio.PlaySfx(sfxLaser);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
			}
			else {
				genericTimer = 0f;
				state = State_MorphEnd;
				laser.SetActive(false);
				hbLaser.enabled = false;
				angle = 0f;
			}
		}
		else {
			//Stomp!
			if(stompOffset != 0f) {
				StingerBomb bomb = (StingerBomb)FPStage.CreateStageObject(StingerBomb.classID, position.x + stompOffset, position.y - halfHeight + 12f);
				bomb.explodeTimer = 999f; //Stays in place
				bomb.faction = faction;
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20f);
				stompOffset = 0f;
			}

			//Dance in that laser
			if(currentTransformation == 2) {
				laser.SetActive(true);
				onGround = false;
				Vector2 pointA;

				//Float around like a baloon borrowed at a HOV station
				//By hillbilly sorcery
				if(targetPlayer != null){
					// The hover target swings 200 units either side of the player's x with a
					// period of 36 ticks, and stays 160 units above the start height.
					pointA = new Vector2(targetPlayer.position.x + Mathf.Sin((Mathf.Deg2Rad * genericTimer * 10f)) * 200f,
										 start.y + 160f);
				}
				else {
					pointA = new Vector2(start.x + Mathf.Sin((Mathf.Deg2Rad * genericTimer * 10f)) * 200f,
										 start.y + 160f);
				}

				// Velocity changes by at most 0.5 per tick and is capped at 10 per axis, so the
				// boss eases toward the moving target and tends to overshoot.
				if(position.x > pointA.x) {
					velocity.x = Mathf.Max(velocity.x - 0.5f*FPStage.deltaTime, -10f);
				}
				if(position.x < pointA.x) {
					velocity.x = Mathf.Min(velocity.x + 0.5f*FPStage.deltaTime, 10f);
				}

				if(position.y > pointA.y) {
					velocity.y = Mathf.Max(velocity.y - 0.5f*FPStage.deltaTime, -10f);
				}
				if(position.y < pointA.y) {
					velocity.y = Mathf.Min(velocity.y + 0.5f*FPStage.deltaTime, 10f);
				}

				Process360Movement();

				laserTimer += FPStage.deltaTime;
				// Every laserFrequency ticks a pulse resets laserScale to 10.
				if(laserTimer >= laserFrequency) {
					laserTimer = 0f;
					laserScale = 10f;
					FPAudio.PlaySfx(sfxLaser);
					FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
				}
				if(laserScale > 0f) {
					laserScale = Mathf.Max(laserScale -= 0.5f*FPStage.deltaTime, 0f);
					hbLaser.enabled = true;
				}
				else {
					hbLaser.enabled = false;
				}
				// Width stays at 1 while laserScale is at least 1, so after a pulse the beam is
				// full width for 18 ticks, then thins to 0.1 over the last 2; the hitbox stays on
				// for all 20.
				laser.transform.localScale = new Vector3(Mathf.Min(Mathf.Max(0.1f, laserScale), 1f), 10f, 1f);
				
			}

			DamageCheck();
			InteractWithObjects();
			ShaderUpdate();
		}
	}

	void State_Laser() {
		animator.Play("Move" + currentTransformation);
		genericTimer += 4f*FPStage.deltaTime;
		hbLaser.enabled = true;

		//Irritate ball with laser
		if(genericTimer >= 0f) {
			// Over timer values 0 to 360 the sine makes one full swing, tilting the beam up to 40
			// degrees each way, which takes 90 ticks at 4 per tick.
			angle = Mathf.Sin((Mathf.Deg2Rad * genericTimer)) * 40f;
		}

		laser.SetActive(true);
		onGround = false;
		laser.transform.localScale = new Vector3(1f, 10f, 1f);

		// On the frame the sweep ends, damage, interaction and flashing are skipped before
		// State_MorphEnd takes over.
		if(genericTimer >= 360f) {
			genericTimer = 0f;
			state = State_MorphEnd;
			laser.SetActive(false);
			hbLaser.enabled = false;
			angle = 0f;
		}
		else {
			DamageCheck();
			InteractWithObjects();
			ShaderUpdate();
		}
	}

	void State_MorphEnd() {
		animator.Play("Retract" + currentTransformation);
		genericTimer += FPStage.deltaTime;

		if(genericTimer > 3f) {
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
				genericTimer = 0f;
				currentTransformation++;
				if(currentTransformation > 3){
					currentTransformation = 1;
				}
				// The hovering laser form usually ends off the ground, so this picks falling
				// rather than jumping in that case.
				if(onGround) {
					state = State_Jumping;
				}
				else {
					state = State_Falling;
				}
			}
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	void State_Death() {
		animator.Play("Shake");

		genericTimer += FPStage.deltaTime;
		if(genericTimer < 70f) {
			genericFlag = false;
			groundVel = 0f;

			//Explode
			if((genericTimer % 2f) < 0.25f) {
				flashTime = 2f;
				FPStage.CreateStageObject(Explosion.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5f);
			}

			//Also play sounds
			if((genericTimer % 4f) < 0.25f) {
				FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, 2)]);
			}
		}
		else if(genericTimer >= 70f && genericTimer < 220f) {
			// Runs once, when the 70 mark is passed.
			if(!genericFlag) { //Set this so that cooridors remain unslowed by the death scene.
				FPStage.SetGameSpeed(1f);
				genericFlag = true;
			}

			explodeTimer += FPStage.deltaTime;
			if(explodeTimer > 8f) {
				// Resetting to between -2 and 1 makes the next big explosion come 7 to 10 ticks
				// later.
				explodeTimer = UnityEngine.Random.Range(-2f, 1f);
				flashTime = 4f;

				Vector2 pointA = new Vector2(
					transform.position.x + UnityEngine.Random.Range(-80f, 80f),
					transform.position.y + UnityEngine.Random.Range(-80f, 80f)
				);
				FPStage.CreateStageObject(Explosion.classID, pointA.x, pointA.y);
				FPAudio.PlayStaticSfx(sfxBigExplode);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
			}
		}
		else if(genericTimer >= 220f) {
			// genericFlag is only true here if the middle phase ran, and clearing it makes this
			// block run once.
			if(genericFlag) {
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 40f);
				genericFlag = false;

				deathExplosion = (GameObject)Instantiate(deathExplosion);
				deathExplosion.transform.position = transform.position;

				FPStage.DismantleBoss(this.gameObject, animator);
				FPAudio.PlaySfx(sfxBossExplode);
				velocity = new Vector2(0f, 0f);
				genericTimer = 220f; //So explosions de-sync from music
			}
			if(genericTimer >= 270f) {
				// The star card is only spawned when a stage object of that type is registered,
				// and it is sent toward the boss's start point.
				if(FPStage.FindObjectType("ItemStarCard") > -1) {
					ItemStarCard star = ((ItemStarCard)(FPStage.CreateStageObject(ItemStarCard.classID, position.x, position.y)));
					star.targetPosition = new Vector2(start.x, start.y);
				}
				FPStage.CreateStageObject(Shade.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
			}
		}

		//Fall!
		Process360Movement();
		if(onGround) {
			velocity.y = 0f;
			groundVel = 0f;
		}
		else {
			// Gravity here is 0.5 per tick, applied after Process360Movement, with the position
			// also stepped by hand.
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f*FPStage.deltaTime;
		}
		
		ShaderUpdate();
	}

	void UpdatePhysics() {
		Process360Movement();
		
		if(onGround) {
			velocity.y = 0f;
		}
		else {
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f*FPStage.deltaTime;
		}
	}

	/// <summary>
	/// Checks hbAttack and then hbLaser against each player's touch box, so one player overlapping
	/// both in the same frame has healthDamage raised twice.
	/// </summary>
	void DamageCheck() {
		FPBaseObject obj = null;
		while(FPStage.ForEach(FPPlayer.classID, ref obj)) {
			FPPlayer player = (FPPlayer)obj; //Typecasting's a pain

			if(FPCollision.CheckOOBB(this, hbAttack, obj, player.hbTouch) && player.invincibilityTime <= 0f) {
				player.healthDamage++;
				player.Action_HitSpark(this);
			}
			
			player = (FPPlayer)obj;
			if(FPCollision.CheckOOBB(this, hbLaser, obj, player.hbTouch) && player.invincibilityTime <= 0f) {
				player.healthDamage++;
				player.Action_HitSpark(this);
			}
		}
	}

	/// <summary>
	/// Only records the offset; the bomb is spawned by State_MorphIdle while it is in that state.
	/// </summary>
	void Stomp(float offset) {
		stompOffset = offset;
	}

	void Acid(float offsetX) {
		// Fifteen balls are spread by cosines of 0 to 168 degrees in 12-degree steps, giving
		// horizontal speeds from 3 down to about -2.9, with random upward speed between 5 and 8.
		for(int i = 0; i < 15; i++) {
			AcidBall ball = (AcidBall)FPStage.CreateStageObject(AcidBall.classID, position.x + offsetX, position.y + 224f);
			ball.velocity.x = Mathf.Cos((Mathf.Deg2Rad * i * 12f)) * 3f;
			ball.velocity.y = UnityEngine.Random.Range(5f, 8f);
			ball.splitOnImpact = true;
			ball.parentObject = childWeakpoint;
		}
		FPStage.CreateStageObject(WhiteBurst.classID, position.x + offsetX, position.y + 224f);
		FPAudio.PlaySfx(sfxSpawn);
	}

	//Functions Called by animator
	void ScreenShake(float intensity) {
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, intensity); 
	}
	void PlaySound(AudioClip clip) {
		FPAudio.PlaySfx(clip);
	}
	void PlaySoundForward(AudioClip clip) {
		// Clips only play while the animation runs forward, so an event hit with a negative
		// AnimationSpeed stays silent.
		if(animator.GetFloat("AnimationSpeed") > 0f) {
			FPAudio.PlaySfx(clip);
		}
	}
	void CreateWarning() {
		// The 64 by 200 warning follows the boss for 120 ticks, and its open side is chosen from
		// the facing direction.
		Warning w = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		w.parentObject = this;
		w.warningBoxSize.x = 64f;
		w.warningBoxSize.y = 200f;
		w.top = false;
		if(direction == FPDirection.FACING_RIGHT) {
			w.left = true;
			w.right = false;
		}
		else {
			w.left = false;
			w.right = true;
		}
		w.bottom = false;
		w.duration = 120f;
		w.snapToParent = true;
		w.parentOffset.x = 0f;
		w.parentOffset.y = 0f;
	}

	//Throws a piece of debris using the given debris sprite; its speed leans further right the higher the index.
	void Action_Debris(int sprite) {
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
		// With four sprites each index adds (index + 0.5) * 4: index 0 centres the random range on
		// -6 (from -14 to 2) and index 3 centres it on 6.
		debris.velocity.x = (UnityEngine.Random.Range(-8f, 8f) - 8f) + (sprite + 0.5f)*(16f/debrisSprites.Length);
		// Faster sideways throws get less upward speed, at 0.75 per unit of horizontal speed.
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x)*0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
