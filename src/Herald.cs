/*
 * A boss enemy run as a per-frame state machine. Update calls the method stored in state, and each
 * State_ method picks an animation, moves the body, then runs InteractWithObjects for damage and
 * contact and ShaderUpdate for flashing. After Start registers it, the object waits until the
 * nearest player comes within 400 units, then drops in while game speed is slowed. From there it
 * cycles between running, sliding, jumping into a horizontal charge, and fetching and throwing a
 * baseball at a crosshair that trails the player. genericTimer and crosshairTimer are shared by
 * several states, so each transition resets them to the value the next state expects.
 */
using UnityEngine;

public class Herald : FPBase360Enemy {
	/// <summary>
	/// Static, so every instance shares it; Start fills it from FPStage.RegisterObjectType and
	/// copies it into objectID.
	/// </summary>
	public static int classID;

		               /// <summary>
		               /// walkRange.left and walkRange.right are offsets from the spawn point that
		               /// bound running, and they also drive the slide trigger 480 units inside
		               /// each edge.
		               /// </summary>
		               [Header("Boss Settings")]
		public FPHitBox walkRange; 	
		public float    runSpeed; 	
		public float    jumpPower; 	
		public float    desperationAttackHealth; 	
		public RuntimeAnimatorController projectileAnimator;
		public float 	baseballThrowSpeed;

		   [Header("Child Settings")]
		public GameObject childTorso;
		public GameObject childBaseball;
		public BossWeakpoint childWeakpoint;
		/// <summary>
		/// crosshair[0] is the aim point that trails the player, and Action_ThrowBall aims the ball
		/// at its position; crosshair[1] and [2] only spin, and renderers 0 and 1 pulse in tint.
		/// </summary>
		public GameObject[] crosshair;
		public GameObject deathExplosion;

		[Header("Theme Song")]
		public AudioClip bgmBoss;

             [Header("Sfx Settings")]
		public AudioClip sfxStep; 	
		public AudioClip sfxJump; 	
		public AudioClip sfxLand; 	
		public AudioClip sfxSlide; 	
		public AudioClip sfxThrow; 	
		public AudioClip sfxBlock; 	
		public AudioClip sfxGrunt; 	
		public AudioClip sfxBaseballExplode; 	
		public AudioClip sfxBossFlash; 	
		public AudioClip sfxKO; 	
		public AudioClip sfxBigExplode; 	
		public AudioClip sfxBossExplode; 	
		public AudioClip[] sfxExplode = new AudioClip[3];

	[Header("Debris Sprites")]
		public Sprite[] debrisSprites = new Sprite[4];

		/// <summary>
		/// Set when a player first comes in range; health flinch checks and the death trigger only
		/// run after this.
		/// </summary>
		private bool bossActivated;
		private float startHealth;
		private Animator animator;
		private float walkDirection = -1;
		/// <summary>
		/// Reused by most states as a timer or threshold, so every state entry resets it.
		/// </summary>
		private float genericTimer;
		/// <summary>
		/// Counts up while running or aiming; at 120 it sends Running into a fetch or a throw, and
		/// a throw sets it to -60 so the next one needs 180.
		/// </summary>
		private float crosshairTimer;
		private float crosshairColor;
		private bool wallCollision;
		private float targetX;
		private FPPlayer targetPlayer;
		private float flashTime;
		private bool flashing;
		private bool genericFlag;
		/// <summary>
		/// Next health value that triggers a flinch flash, always a step of 50 below the previous
		/// one.
		/// </summary>
		private float healthToFlinch;
		/// <summary>
		/// True only for the intro drop, so the slowdown and music change at the first landing
		/// happen once.
		/// </summary>
		private bool slowdownOnLanding;
		private float explodeTimer;
		private bool hasBaseball;
		private SpriteRenderer[] crosshairRenderer;
		/// <summary>
		/// Spawn position; run bounds are measured from here, not from the current position.
		/// </summary>
		private Vector2 start;
		/// <summary>
		/// Landing is handled only while this is true, so ground contact during a run-triggered
		/// jump does not play the Land sequence until Action_Jump sets it.
		/// </summary>
		private bool jumpFlag;
		private bool chargeAttack;

		/// <summary>
		/// Editor gizmos draw walkRange in white and hbBlock in cyan around the current transform,
		/// so in play mode the walkRange box moves with the boss even though the logic anchors it
		/// at start.
		/// </summary>
		void OnDrawGizmosSelected () {
			Vector3 pointA, pointB;
			pointA.z = 0;
			pointB.z = 0;

			if (walkRange.visible) {
				Gizmos.color = new Color(1, 1, 1, 1);
				pointA.x     = this.transform.position.x + walkRange.left;
				pointB.x     = this.transform.position.x + walkRange.right;
				pointA.y     = this.transform.position.y + walkRange.top;
				pointB.y     = this.transform.position.y + walkRange.top;
				Gizmos.DrawLine(pointA, pointB);
				pointA.x     = this.transform.position.x + walkRange.left;
				pointB.x     = this.transform.position.x + walkRange.right;
				pointA.y     = this.transform.position.y + walkRange.bottom;
				pointB.y     = this.transform.position.y + walkRange.bottom;
				Gizmos.DrawLine(pointA, pointB);
				pointA.x     = this.transform.position.x + walkRange.left;
				pointB.x     = this.transform.position.x + walkRange.left;
				pointA.y     = this.transform.position.y + walkRange.top;
				pointB.y     = this.transform.position.y + walkRange.bottom;
				Gizmos.DrawLine(pointA, pointB);
				pointA.x     = this.transform.position.x + walkRange.right;
				pointB.x     = this.transform.position.x + walkRange.right;
				pointA.y     = this.transform.position.y + walkRange.top;
				pointB.y     = this.transform.position.y + walkRange.bottom;
				Gizmos.DrawLine(pointA, pointB);
			}

			if (this.hbBlock.visible) {
				Gizmos.color = new Color(0, 1, 1, 1);
				pointA.x     = this.transform.position.x + this.hbBlock.left;
				pointB.x     = this.transform.position.x + this.hbBlock.right;
				pointA.y     = this.transform.position.y + this.hbBlock.top;
				pointB.y     = this.transform.position.y + this.hbBlock.top;
				Gizmos.DrawLine(pointA, pointB);
				pointA.x     = this.transform.position.x + this.hbBlock.left;
				pointB.x     = this.transform.position.x + this.hbBlock.right;
				pointA.y     = this.transform.position.y + this.hbBlock.bottom;
				pointB.y     = this.transform.position.y + this.hbBlock.bottom;
				Gizmos.DrawLine(pointA, pointB);
				pointA.x     = this.transform.position.x + this.hbBlock.left;
				pointB.x     = this.transform.position.x + this.hbBlock.left;
				pointA.y     = this.transform.position.y + this.hbBlock.top;
				pointB.y     = this.transform.position.y + this.hbBlock.bottom;
				Gizmos.DrawLine(pointA, pointB);
				pointA.x     = this.transform.position.x + this.hbBlock.right;
				pointB.x     = this.transform.position.x + this.hbBlock.right;
				pointA.y     = this.transform.position.y + this.hbBlock.top;
				pointB.y     = this.transform.position.y + this.hbBlock.bottom;
				Gizmos.DrawLine(pointA, pointB);
			}
		}

		// STAGE INIT
		void Start () {
			// healthToFlinch starts 50 below the initial health; for example 300 health gives a
			// first flash at 250.
			startHealth = health;
			healthToFlinch = health - 50;
			this.state = this.State_Default;
			start.x = this.transform.position.x;
			start.y = this.transform.position.y;
			this.animator = GetComponent<Animator>();

			// Parallel array to crosshair; each crosshair object needs a SpriteRenderer or the
			// tint lines in Update get a null entry.
			crosshairRenderer = new SpriteRenderer[crosshair.Length];
			for(int i = 0; i < crosshairRenderer.Length; i++){
				crosshairRenderer[i] = crosshair[i].GetComponent<SpriteRenderer>();
			}

			base.Start();
			
			// The GameObject is deactivated right after registration, so Update and the state
			// machine do not run until it is active again.
			classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
			this.objectID = classID;
			gameObject.SetActive(false);
		}

		// STAGE UPDATE
		void Update () {
			if(invincibility > 0){
				invincibility -= FPStage.deltaTime;
			}

			// States run only once the stage has registered its objects.
			if(FPStage.objectsRegistered && this.state != null) {
				this.state();
			}

			// Facing left uses unflipped scale, so the art faces left by default.
			if(this.direction == FPDirection.FACING_LEFT) {
				scale = new Vector3(1, 1, 1);
			} else {
				scale = new Vector3(-1, 1, 1);
			}

			// Refreshed after the state has run, so states act on the previous frame's target; on
			// the first frame it is still null, which State_Default checks for.
			targetPlayer = FPStage.FindNearestPlayer(this, 100000);

			// The crosshair shows while the ball is held or a throw is playing, but never during
			// the death sequence.
			if(hasBaseball || this.state == State_ThrowBall) {
				if (this.state != State_Death) {
	                childBaseball.SetActive(true);
	                crosshairTimer += FPStage.deltaTime;

	                float crosshairSpeed = 5 * FPStage.frameScale;

	                if(hasBaseball) {
	                    // Exponential smoothing toward the player: with frameScale 1 the divisor
	                    // is 5, so the crosshair covers 20% of the remaining gap each frame. Once
	                    // hasBaseball clears at release it freezes where the ball is aimed.
	                    crosshair[0].transform.position = (crosshair[0].transform.position * (crosshairSpeed-1) + targetPlayer.transform.position) / crosshairSpeed;
	                }
	                crosshairColor += FPStage.deltaTime;
	                crosshair[1].transform.localRotation = Quaternion.Euler(0, 0, crosshairColor * 6);
	                crosshair[2].transform.localRotation = Quaternion.Euler(0, 0, crosshairColor * 6);
	                // 0.0174533 converts degrees to radians, so this is sin of 35 degrees per time
	                // unit, mapped to 0..1. Green and blue pulse together, fading the tint between
	                // red and white about every 10.3 time units.
	                float crosshairChangeColor = Mathf.Sin(0.0174533f * crosshairColor * 35) * 0.5f + 0.5f;
	                crosshairRenderer[0].color = new Color(1, crosshairChangeColor, crosshairChangeColor);
	                crosshairRenderer[1].color = new Color(1, crosshairChangeColor, crosshairChangeColor);

	                if(targetPlayer != null) {
	                    targetPlayer.zoomOutFlag = true;
	                }
            	} else {
	                // Parks the crosshair at a fixed point and resets its tint; crosshairTimer
	                // still advances while running so the fetch and throw cycle keeps going.
	                crosshair[0].transform.position = new Vector3(0, 100, 0);
	                crosshairRenderer[0].color = new Color(1, 1, 1);
	                childBaseball.SetActive(false);
	                crosshairColor = 0;
	                if(this.state == State_Running) {
	                    crosshairTimer += FPStage.deltaTime;
	                }
	            }
			} else {
                crosshair[0].transform.position = new Vector3(0, 100, 0);
                crosshairRenderer[0].color = new Color(1, 1, 1);
                childBaseball.SetActive(false);
                crosshairColor = 0;
                if(this.state == State_Running) {
                    crosshairTimer += FPStage.deltaTime;
                }
            }
		}

		// INTERACT WITH OTHER OBJECTS
		void InteractWithObjects () {
			if(bossActivated){
				// Only one 50-point step per call: a hit from 260 to 190 against a threshold of
				// 250 flashes now (threshold 200) and again next frame (threshold 150).
				if(health <= healthToFlinch){
					healthToFlinch -= 50;
					childWeakpoint.invincibility = 60f;
					FPAudio.PlaySfx(this.sfxBossFlash);
				}
			}
			// While the weakpoint's invincibility is above 5, flash only when it is less than 1
			// past a multiple of 4, which gives a blink rather than a solid flash.
			if((childWeakpoint.invincibility > 5) && (childWeakpoint.invincibility % 4) < 1){
				flashTime = 2f;
			}
			if(bossActivated && (this.state != State_Death) && (health <= 0)){
				FPAudio.PlaySfx(this.sfxKO);
				// Death starts its timer at 35, so the first phase of State_Death (until 70) lasts
				// 35 time units at quarter game speed.
				genericTimer = 35f;
				if(bgmBoss != null){
					FPAudio.StopMusic();
				}
				FPStage.SetGameSpeed(0.25f);
				this.state = State_Death;
				if(FPSaveManager.previousBoss == "Herald"){
					FPSaveManager.previousBoss = "";
				}
			}

            FPBaseObject foundObject = null;
			while(FPStage.ForEach(FPPlayer.classID, ref foundObject)) {
                FPPlayer obj = (FPPlayer)foundObject;

                // Contact damage comes from hbBlock touching each player's hbTouch; knockback is
                // 60% of the boss's own velocity, and previousBoss records this boss when a hit
                // lands.
                if(FPCollision.CheckOOBB(this, hbBlock, foundObject, obj.hbTouch)){
                    if(obj.invincibilityTime <= 0) {
                        obj.healthDamage++;
                        obj.hurtKnockbackX = velocity.x * 0.6f;
                        obj.hurtKnockbackY = velocity.y * 0.6f;
                        obj.Action_HitSpark(this);
                        FPSaveManager.previousBoss = "Herald";
                    }
                }
            }
		}

		// SHADER UPDATE
		void ShaderUpdate() {
			// Materials are swapped only on the change between flashing and not flashing, tracked
			// by the flashing flag, so they are not reassigned every frame.
			if(this != null){
				if(flashTime > 0){
					flashTime -= FPStage.deltaTime;
					if(flashing == false) {
						childWeakpoint.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
						childTorso.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
						flashing = true;
					}
				} else if(flashing == true){
					childWeakpoint.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					childTorso.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					flashing = false;
				}
			}
		}

		void State_Default () {
			if(bossActivated == false){
				// Activation needs only horizontal closeness (within 400 either way); vertical
				// distance is ignored.
				if((targetPlayer != null) && (targetPlayer.position.x > (position.x - 400)) && (targetPlayer.position.x < (position.x + 400))){
					this.bossActivated = true;
					this.slowdownOnLanding = true;
					FPBossHud bossHud = GetComponent<FPBossHud>();
					if(bossHud != null){
						bossHud.MoveIn();
					}
					// Health is refilled to its starting value, and ALWAYS_ACTIVE keeps the boss
					// updating even if it leaves the normal activation area.
					this.health = this.startHealth;
					jumpFlag = true;
					state = State_Falling;
					this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				}
			} else {
				animator.Play("Default");
				genericTimer += FPStage.deltaTime;
				if(genericTimer > 30){
					// Leaves genericTimer at 90 minus health, capped at 90, on entering Running,
					// where 100 triggers a jump; health 40 leaves 50, so the first jump comes
					// after 50 units instead of 100.
					genericTimer = 90 - Mathf.Min(health, 90);
					this.state = State_Running;
				}
				InteractWithObjects();
				ShaderUpdate();
			}
		}

		void State_GetBall () {
			animator.Play("Baseball");
			animator.speed = 1f;

			genericTimer += FPStage.deltaTime;

			// Slows toward zero at 0.2 per time unit while the pickup animation plays.
			if(groundVel < 0) {
				groundVel += 0.2f * FPStage.deltaTime;
			} else if(groundVel > 0){
				groundVel -= 0.2f * FPStage.deltaTime;
			}

			// Needs both 5 time units and a finished animation; hasBaseball itself is set by
			// Action_GetBall, not here.
			if(genericTimer > 5) {
				if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
					this.state = State_Running;
				}
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_ThrowBall () {
			animator.Play("Throw");
			animator.speed = 1f;

			// Keeps turning toward the player until the ball leaves the hand, then holds that
			// facing for the follow-through.
			if(hasBaseball) {
				FacePlayer();
			}

			if(groundVel < 0) {
				groundVel += 0.2f * FPStage.deltaTime;
			} else if(groundVel > 0){
				groundVel -= 0.2f * FPStage.deltaTime;
			}

			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				// Negative start so the next throw cycle needs 180 time units of running rather
				// than 120.
				crosshairTimer = -60;
				this.state = State_Running;
				FacePlayer();
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Running () {
			animator.Play("Run");
			// Run animation speed follows ground speed; at 10 units of speed it plays at 1.5x.
			animator.speed = Mathf.Abs(groundVel) * 0.15f;

			// The return skips movement and physics for this frame so the new state starts from a
			// clean frame.
			if(crosshairTimer >= 120) {
                crosshairTimer = 0;
                genericTimer = 0;

                if(hasBaseball) {
					this.state = State_ThrowBall;
					FacePlayer();
                } else {
                	this.state = State_GetBall;
                }
                return;
			}

			if((walkDirection > 0) && groundVel < runSpeed){
				// Starting from a standstill or a slow speed jumps straight to 2, then adds 0.2
				// per time unit until runSpeed.
				if((groundVel >= 0) && groundVel < 2f) {
					groundVel = 2f;
				}
				groundVel += 0.2f * FPStage.deltaTime;
				direction = FPDirection.FACING_RIGHT;
			} else if ((walkDirection < 0) && groundVel > -runSpeed){
				if((groundVel <= 0) && groundVel > -2f) {
					groundVel = -2f;
				}
				groundVel -= 0.2f * FPStage.deltaTime;
				direction = FPDirection.FACING_LEFT;
			}

			// Wall collision
			if(colliderWall != null) {
				// Probes a circle 128 units ahead and 144 up. If that spot is free of terrain the
				// boss jumps the wall into a charge; otherwise it turns around. The offset is
				// undone afterwards so the real position is unchanged.
				if((walkDirection > 0) && (prevGroundVel > 0)) {
					position.x += 128;
					position.y += 144;
					if(FPCollision.CheckTerrainCircle(this,4) == false) {
						this.state = State_Jumping;
						groundVel = 0;
						jumpFlag = false;
						chargeAttack = true;
					} else {
						walkDirection = -walkDirection;
					}
					position.x -= 128;
					position.y -= 144;
				} else if((walkDirection < 0) && (prevGroundVel < 0)){
					position.x -= 128;
					position.y += 144;
					if(FPCollision.CheckTerrainCircle(this,4) == false) {
						this.state = State_Jumping;
						groundVel = 0;
						jumpFlag = false;
						this.chargeAttack = true;
					} else {
						walkDirection = -walkDirection;
					}
					position.x += 128;
					position.y -= 144;
				}
			}

			if(onGround){
				// Bounds are checked against start, so the boss turns back whenever it runs past
				// either edge of walkRange.
				if(this.position.x < (this.start.x + walkRange.left)){
					this.walkDirection = 1;
					direction = FPDirection.FACING_RIGHT;
				} else if(this.position.x > (this.start.x + walkRange.right)){
					this.walkDirection = -1;
					direction = FPDirection.FACING_LEFT;
				}

				this.genericTimer += FPStage.deltaTime;
				// Every 100 time units on the ground forces a jump that can become a charge.
				if(genericTimer > 100){
					this.genericTimer = 0;
					this.state = State_Jumping;
					groundVel = 0;
					jumpFlag = false;
					chargeAttack = true;
				}

				// Only without the ball: a slide starts once the boss is within 480 units of the
				// range edge it is running toward.
				if((hasBaseball != true) && ((walkDirection < 0 && position.x < (start.x + walkRange.left + 480)) || (walkDirection > 0 && position.x > (start.x + walkRange.right - 480 )))){
					animator.Play("Slide");
					state = State_SlideStart;
					animator.speed = 1f;
				}
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_SlideStart() {
			groundVel = 0;
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				// Launch speed 24 in the walk direction; State_Slide then bleeds off 0.5 per time
				// unit, so the slide lasts about 48 time units.
				groundVel = walkDirection * 24;
				animator.Play("Slide_Loop");
				state = State_Slide;
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Slide () {
			if(groundVel < 0) {
				// Min and Max clamp at zero so the speed never flips sign from overshoot.
				groundVel = Mathf.Min(groundVel + (0.5f * FPStage.deltaTime), 0);
			} else if(groundVel > 0){
				groundVel = Mathf.Max(groundVel - (0.5f * FPStage.deltaTime), 0);
			} else {
				genericTimer = 0;
				state = State_Running;
				animator.Play("Run");
			}

			genericTimer += FPStage.deltaTime;

			// A shockwave spawns each time genericTimer passes 0, then it is set to -2, so roughly
			// one every 2 time units, placed 64 units ahead in the facing direction.
			if(genericTimer > 0) {
				genericTimer = -2;
				SmallShockwave shockwave = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x, position.y - halfHeight);
				shockwave.angle = angle;
				shockwave.faction = faction;
				if(direction == FPDirection.FACING_LEFT) {
					shockwave.scale = new Vector2(-1, 1);
					shockwave.position.x -= 64;
				} else {
					shockwave.scale = new Vector2(1, 1);
					shockwave.position.x += 64;
				}
				ScreenShake(3);
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Jumping() {
			animator.Play("Jump");
			animator.speed = 1f;

			// Ground contact becomes a landing only when jumpFlag is set; two shockwaves go out 32
			// units to each side, mirrored by scale.
			if(onGround && jumpFlag) {
				state = State_Landing;
				animator.Play("Land");

				SmallShockwave shockwave1 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x + 32, position.y - halfHeight);
				shockwave1.angle = angle;
				shockwave1.scale = new Vector2(1, 1);
				shockwave1.faction = faction;

				SmallShockwave shockwave2 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x - 32, position.y - halfHeight);
				shockwave2.angle = angle;
				shockwave2.scale = new Vector2(-1, 1);
				shockwave2.faction = faction;
				ScreenShake(20);
			}
			if(!onGround) {
				velocity.x = 0;
			}
			// At the top of the jump (vertical velocity no longer upward), a pending charge
			// without the ball switches to the Charge state.
			if(chargeAttack == true && hasBaseball == false && onGround == false && velocity.y <= 0) {
				state = State_Charge;
				genericTimer = 0;
				animator.Play("Charge");
				animator.speed = 1;
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Landing() {
			groundVel = 0;
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				jumpFlag = false;
				state = State_Running;
				if(slowdownOnLanding) {
					if(bgmBoss != null){
						FPAudio.PlayMusic(bgmBoss);
					}
					FPStage.SetGameSpeed(1f);
					slowdownOnLanding = false;
				}
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Charge () {
			// Cleared at once so the charge cannot retrigger from Jumping. This state calls
			// neither UpdatePhysics nor gravity, so the body hangs in the air: still for 15 time
			// units, dashing at 15 per unit until 40, then falling.
			chargeAttack = false;
			genericTimer += FPStage.deltaTime;
			if(genericTimer >= 40){
				genericTimer = 0;
				state = State_Falling;
			} else if (genericTimer >= 15) {
				velocity.x = walkDirection * 15;
				Process360Movement();
			}
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Falling() {
			animator.Play("Jump_Loop");
			animator.speed = 1f;

			if(onGround && jumpFlag) {
				state = State_Landing;
				animator.Play("Land");

				SmallShockwave shockwave1 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x + 32, position.y - halfHeight);
				shockwave1.angle = angle;
				shockwave1.scale = new Vector2(1, 1);
				shockwave1.faction = faction;

				SmallShockwave shockwave2 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x - 32, position.y - halfHeight);
				shockwave2.angle = angle;
				shockwave2.scale = new Vector2(-1, 1);
				shockwave2.faction = faction;
				ScreenShake(20);

				// During the intro only, music stops and the game slows to half speed;
				// State_Landing restores both once the Land animation finishes.
				if(slowdownOnLanding) {
					if(bgmBoss != null){
						FPAudio.StopMusic();
					}
					FPStage.SetGameSpeed(0.5f);
				}
				FPAudio.PlaySfx(this.sfxLand);
			}
			if(!onGround) {
				velocity.x = 0;
			}

			UpdatePhysics();
			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Death () {
			animator.Play("Defeated");
			genericTimer += FPStage.deltaTime;
			// Phase 1 (35 to 70, at quarter speed): small explosions and flashes whenever the
			// timer is less than 0.25 past an even value, with sound every 4 units.
			if(genericTimer < 70){
				genericFlag = false;
				groundVel = 0;
				if((genericTimer % 2) < 0.25f) {
					flashTime = 2f;
					FPStage.CreateStageObject(Explosion.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
					FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5f);
				}
				if((genericTimer % 4) < 0.25f) {
					FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, 2)]);
				}
			} else if(genericTimer >= 70 && genericTimer < 220){
				if(!genericFlag){
					FPStage.SetGameSpeed(1f);
					genericFlag = true;
				}
				explodeTimer += FPStage.deltaTime;
				if(explodeTimer > 8) {
					explodeTimer = UnityEngine.Random.Range(-2f, 1f);
					flashTime = 4f;
					Vector2 explodePosition = new Vector2(this.transform.position.x + UnityEngine.Random.Range(-80f, 80f), this.transform.position.y + UnityEngine.Random.Range(-80f, 80f));
					FPStage.CreateStageObject(Explosion.classID, explodePosition.x, explodePosition.y);
					FPAudio.PlayStaticSfx(sfxBigExplode);
					FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
				}
			} else if(genericTimer >= 220) {
				// genericFlag is true only on the first frame of phase 3, so the dismantle, sound
				// and shake happen once; the timer is pinned to 220 so the final step waits
				// exactly 50 more units.
				if(genericFlag){
					FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 40f);
					genericFlag = false;
					deathExplosion = (GameObject)GameObject.Instantiate(deathExplosion);
					deathExplosion.transform.position = this.transform.position;
					FPStage.DismantleBoss(this.gameObject, this.animator);
					FPAudio.PlaySfx(sfxBossExplode);
					velocity = new Vector2(0, 0);
					genericTimer = 220f;
				}
				if(genericTimer >= 270){
					if(bgmBoss != null) {
						// A star card drops only when bgmBoss is set and FindObjectType for
						// ItemStarCard returns a value above -1; a Shade is always spawned before
						// the boss removes itself.
						if(FPStage.FindObjectType("ItemStarCard") > -1){
							FPStage.CreateStageObject(ItemStarCard.classID, position.x, position.y);
						}
					}
					FPStage.CreateStageObject(Shade.classID, position.x, position.y);
					FPStage.DestroyStageObject(this);
				}
			}

			Process360Movement();
			if(onGround) {
				velocity.y = 0;
				groundVel = 0;
			} else {
				position.y += velocity.y * FPStage.deltaTime;
				velocity.y -= 0.5f * FPStage.deltaTime;
			}

			ShaderUpdate();
		}

		void UpdatePhysics() {
			// Shared movement step: Process360Movement handles ground motion, and while airborne
			// this adds 0.5 per time unit of downward acceleration by hand.
			Process360Movement();
			if(onGround) {
				velocity.y = 0;
			} else {
				position.y += velocity.y * FPStage.deltaTime;
				velocity.y -= 0.5f * FPStage.deltaTime;
			}
		}

		void ScreenShake(float intensity) {
			// Uses Max so a weaker shake never cuts short a stronger one already running.
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, intensity);
		}

		private void Action_GetBall () {
			// This is where hasBaseball is set to true; State_GetBall only waits for the
			// animation.
			hasBaseball = true;
 			childBaseball.SetActive(true);
		}

		public void Action_ThrowBall () {
			hasBaseball = false;

			ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, childBaseball.transform.position.x, childBaseball.transform.position.y);
			shot.animatorController = projectileAnimator;
			shot.animator = shot.GetComponent<Animator>();
			shot.animator.runtimeAnimatorController = shot.animatorController;
			shot.direction = direction;
			// Aims from the ball toward the crosshair. explodeTimer is distance divided by speed,
			// so the ball detonates on reaching the crosshair: 300 units at speed 10 gives 30 time
			// units.
			shot.angle = Mathf.Atan2(crosshair[0].transform.position.y - childBaseball.transform.position.y, crosshair[0].transform.position.x - childBaseball.transform.position.x);
			shot.velocity.x = Mathf.Cos(shot.angle) * baseballThrowSpeed;
			shot.velocity.y = Mathf.Sin(shot.angle) * baseballThrowSpeed;
			shot.explodeType = FPExplodeType.BIGEXPLOSION;
			shot.explodeTimer = Vector3.Distance(crosshair[0].transform.position, childBaseball.transform.position) / (baseballThrowSpeed);
			shot.sfxExplode = this.sfxBaseballExplode;
			shot.parentObject = this;
			shot.faction = faction;

		}

		public void Action_Jump () {
			onGround = false;
			// jumpFlag set here is what lets State_Jumping or State_Falling treat the next ground
			// contact as a landing.
			velocity.y = jumpPower;
			jumpFlag = true;
			velocity.x = walkDirection * 12f;
		}

	    /// <summary>
	    /// Also sets walkDirection, so the next run heads toward the player.
	    /// </summary>
	    public void FacePlayer() {
			if(targetPlayer != null) {
				if(targetPlayer.position.x < this.position.x) {
					this.direction = FPDirection.FACING_LEFT;
					walkDirection = -1;
				} else {
					this.direction = FPDirection.FACING_RIGHT;
					walkDirection = 1;
				}
			}
		}

		private void PlaySound(AudioClip clip){
			FPAudio.PlaySfx(clip);
		}

		private void PlaySoundForward(AudioClip clip){
			// Plays only while the animator's AnimationSpeed parameter is positive, so the sound
			// is skipped when the animation runs backward.
			if(animator.GetFloat("AnimationSpeed") > 0){
				FPAudio.PlaySfx(clip);
			}
		}
        
        private void CreateWarning () {
            Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
            warning.parentObject = this;
            warning.warningBoxSize.x = 64;
            warning.warningBoxSize.y = 200;
            warning.top = false;
			// The enabled warning edge is opposite the facing: facing right turns on the left
			// edge, facing left the right edge.
			if(direction == FPDirection.FACING_RIGHT) {
				warning.left = true;
				warning.right = false;
			} else {
				warning.left = false;
				warning.right = true;
			}
            warning.bottom = false;
            warning.duration = 120;
            warning.snapToParent = true;
            warning.parentOffset.x = 0;
            warning.parentOffset.y = 0;
		}

		private void Action_Debris(int sprite) {
			Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);	
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
			// Spreads pieces by index: with 4 sprites the base x speed runs -6, -2, 2, 6 for
			// sprites 0 to 3, plus up to 8 either way. Upward speed is 8 to 20 minus 0.75 times
			// the horizontal speed, and sprite must be a valid debrisSprites index.
			debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite+0.5f) * (16f/debrisSprites.Length);
			debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
			debris.gravityStrength = -0.7f;
			debris.debrisSprite = debrisSprites[sprite];
			debris.playSound = true;
		}
}
