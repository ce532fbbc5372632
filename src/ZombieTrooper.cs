/*
 * Runs an enemy as a delegate-driven state machine: it hides underground until a player enters
 * detectRange, emerges, then walks in a 360-degree ground mode toward the nearest player and jumps
 * on a timer. Update ticks invincibility, runs the current state once stage objects are
 * registered, mirrors the sprite, and handles water entry and exit. The walking, jumping, landing
 * and frozen states call InteractWithObjects for damage and ShaderUpdate for the hit flash. Death
 * scatters debris on terrain contact, and RespawnCheck can restore the starting values once the
 * body has been off screen and comes back into range.
 */
using System;
using UnityEngine;

public class ZombieTrooper : FPBase360Enemy {
	// Public variables
	[Header("ZombieTrooper Settings")]
	public bool underground;
	/// <summary>
	/// Half-width and half-height of the rectangle around the enemy in which a player triggers
	/// emergence.
	/// </summary>
	public Vector2 detectRange;
	public FPWaterSurface targetWaterSurface;
	public FPHitBox hbAttack;
	public float walkSpeed;
	/// <summary>
	/// Time units spent walking between automatic jumps; genericTimer is compared against it.
	/// </summary>
	public float jumpDelay;
	public Vector2 jumpVelocity;
	/// <summary>
	/// Upper bound of a random extra upward speed added to jumpVelocity.y on timed jumps.
	/// </summary>
	public float jumpHeightVariation;
	/// <summary>
	/// When false, a destroyed enemy stays in State_Hide permanently.
	/// </summary>
	public bool respawnEnabled;

	[Header("Sfx Settings")]
	public AudioClip sfxBurrow;
	public AudioClip[] sfxRoar;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	// Hidden variables
	public static int classID;
	/// <summary>
	/// Shared counter reused by several states: emergence progress in State_Appear, time until the
	/// next jump in State_Walk, and the air-time gate in State_Jump.
	/// </summary>
	private float genericTimer;
	/// <summary>
	/// Spawn point used by emergence and by respawn. It is lowered by 64 for enemies that begin
	/// above ground.
	/// </summary>
	private Vector2 start;
	private FPDirection startDirection;
	/// <summary>
	/// Remaining hit-flash time; ShaderUpdate counts it down.
	/// </summary>
	private float flashTime = 0.0f;
	private bool flashing = false;
	/// <summary>
	/// Set while the body is outside the activation area and consumed when it comes back, so a
	/// reset happens only after leaving and returning.
	/// </summary>
	private bool readyToReset = false;
	/// <summary>
	/// Tracks which side of the water surface the enemy was on, so a splash fires only when it
	/// crosses the surface.
	/// </summary>
	private bool inWater = false;
	private bool targetPlayer = false;
	private Renderer render = null;
	/// <summary>
	/// Captured along with startDirection and startHealth so RespawnCheck can restore them.
	/// </summary>
	private float startAngle;
	private float acidTimer;
	private float startHealth;
	[HideInInspector] public Animator animator;

	/*
	============
	OnDrawGizmosSelected
	============
	*/
	private void OnDrawGizmosSelected() {
		// Draws the weakpoint, attack and block hitboxes as outlines offset from the transform, in
		// red, orange and green, and then the full detection rectangle, which is twice detectRange
		// on each axis.
		Vector3 vertex;
		vertex.z = 0;

		Vector3 vertex2;
		vertex2.z = 0;

		if (hbWeakpoint.visible == true) {
			Gizmos.color = new Color(0.75f, 0, 0, 1);

			vertex.x = transform.position.x + hbWeakpoint.left;
			vertex2.x = transform.position.x + hbWeakpoint.right;

			vertex.y = transform.position.y + hbWeakpoint.top;
			vertex2.y = transform.position.y + hbWeakpoint.top;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbWeakpoint.left;
			vertex2.x = transform.position.x + hbWeakpoint.right;

			vertex.y = transform.position.y + hbWeakpoint.bottom;
			vertex2.y = transform.position.y + hbWeakpoint.bottom;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbWeakpoint.left;
			vertex2.x = transform.position.x + hbWeakpoint.left;

			vertex.y = transform.position.y + hbWeakpoint.top;
			vertex2.y = transform.position.y + hbWeakpoint.bottom;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbWeakpoint.right;
			vertex2.x = transform.position.x + hbWeakpoint.right;

			vertex.y = transform.position.y + hbWeakpoint.top;
			vertex2.y = transform.position.y + hbWeakpoint.bottom;

			Gizmos.DrawLine(vertex, vertex2);
		}

		if (hbAttack.visible == true) {
			Gizmos.color = new Color(1, 0.5f, 0, 1);

			vertex.x = transform.position.x + hbAttack.left;
			vertex2.x = transform.position.x + hbAttack.right;

			vertex.y = transform.position.y + hbAttack.top;
			vertex2.y = transform.position.y + hbAttack.top;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbAttack.left;
			vertex2.x = transform.position.x + hbAttack.right;
			vertex.y = transform.position.y + hbAttack.bottom;
			vertex2.y = transform.position.y + hbAttack.bottom;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbAttack.left;
			vertex2.x = transform.position.x + hbAttack.left;

			vertex.y = transform.position.y + hbAttack.top;
			vertex2.y = transform.position.y + hbAttack.bottom;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbAttack.right;
			vertex2.x = transform.position.x + hbAttack.right;

			vertex.y = transform.position.y + hbAttack.top;
			vertex2.y = transform.position.y + hbAttack.bottom;

			Gizmos.DrawLine(vertex, vertex2);
		}

		if (hbBlock.visible == true) {
			Gizmos.color = new Color(0, 0.75f, 0, 1);

			vertex.x = transform.position.x + hbBlock.left;
			vertex2.x = transform.position.x + hbBlock.right;

			vertex.y = transform.position.y + hbBlock.top;
			vertex2.y = transform.position.y + hbBlock.top;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbBlock.left;
			vertex2.x = transform.position.x + hbBlock.right;

			vertex.y = transform.position.y + hbBlock.bottom;
			vertex2.y = transform.position.y + hbBlock.bottom;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbBlock.left;
			vertex2.x = transform.position.x + hbBlock.left;

			vertex.y = transform.position.y + hbBlock.top;
			vertex2.y = transform.position.y + hbBlock.bottom;

			Gizmos.DrawLine(vertex, vertex2);

			vertex.x = transform.position.x + hbBlock.right;
			vertex2.x = transform.position.x + hbBlock.right;

			vertex.y = transform.position.y + hbBlock.top;
			vertex2.y = transform.position.y + hbBlock.bottom;

			Gizmos.DrawLine(vertex, vertex2);
		}

		Gizmos.color = new Color(1, 1, 1, 1);

		Vector3 vecPos;
		vecPos.z = 0;

		Vector3 vecScale;
		vecScale.z = 1;
		// The gizmo uses the full extent, while State_Default tests position plus or minus
		// detectRange.
		vecScale.y = detectRange.y * 2;
		vecScale.x = detectRange.x * 2;

		vecPos.y = transform.position.y;
		vecPos.x = transform.position.x;

		Gizmos.DrawWireCube(vecPos, vecScale);
	}

	/*
	============
	Start
	============
	*/
	private void Start() {
		// Set start vars
		startHealth = health;

		// The spawn point is taken from the transform before base.Start runs.
		start.x = transform.position.x;
		start.y = transform.position.y;

		startDirection = direction;
		startAngle = angle;

		// Buried enemies begin hidden; others skip detection and walk immediately.
		state = new FPObjectState(State_Default);

		if (underground == false) {
			// Above-ground enemies record a start point 64 units lower, so emergence and respawn
			// begin from there.
			start.y -= 64;
			state = new FPObjectState(State_Walk);
		}

		// Get animator
		animator = GetComponent<Animator>();

		// Get mesh renderer
		render = GetComponentInParent<Renderer>();

		// Base script start
		base.Start();

		// Set class ID + Register object type
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	/*
	============
	Update
	============
	*/
	private void Update() {
		// Invincibility decreases every frame in every state, and the death path sets it to 20.
		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;

		// States do not run until the stage has registered its objects, because they query other
		// object types by class ID.
		if (FPStage.objectsRegistered == true)
			if (state != null)
				state();

		// A negative horizontal scale mirrors the sprite when facing left.
		if (direction == FPDirection.FACING_LEFT) {
			scale.x = -1.0f;
		} else {
			scale.x = 1.0f;
		}

		// Delegate equality compares method and target, so this condition is false while the
		// current state is State_Default; a hidden enemy makes no splashes.
		if (targetWaterSurface != null && state != new FPObjectState(State_Default)) {
			// Rising above the surface while in water makes an upward splash; dropping below it
			// makes a downward splash and zeroes vertical speed on entry.
			if (inWater == true) {
				if (position.y > targetWaterSurface.transform.position.y) {
					inWater = false;
					targetWaterSurface.CreateSplash(position.x, -24);

					FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
				}
			} else {
				if (position.y < targetWaterSurface.transform.position.y) {
					inWater = true;
					targetWaterSurface.CreateSplash(position.x, 24);

					FPAudio.PlaySfx(targetWaterSurface.sfxSplash);

					velocity.y = 0;
				}
			}
		}
	}

	/*
	============
	InteractWithObjects
	============
	*/
	private void InteractWithObjects() {
		// DamageCheck decides the outcome; other results leave the state unchanged.
		switch (DamageCheck()) {
			case DAMAGED:
				flashTime = 2.0f;
				break;
			// On a kill the enemy switches to the falling death state, stays active even off
			// screen so it can finish, and gets 20 units of invincibility.
			case KILLED:
				flashTime = 2.0f;
				animator.Play("Destroyed");
				FPAudio.PlaySfx(sfxKO);
				state = new FPObjectState(State_Death);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20;
				break;
			// Freezing holds health at 1 and pauses the animator until State_Frozen takes over.
			case FROZEN:
				health = 1;
				state = new FPObjectState(State_Frozen);
				animator.speed = 0;
				break;
		}
	}

	/*
	============
	ShaderUpdate
	============
	*/
	private void ShaderUpdate() {
		if (this != null) {
			// The flash material is assigned once when the flash starts and the default material
			// is restored once when flashTime runs out; the flashing flag prevents reassigning it
			// every frame.
			if (flashTime > 0.0f && GetComponentInParent<Renderer>() != null) {
				flashTime -= FPStage.deltaTime;
				if (flashing == false) {
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			} else if (flashing == true && GetComponentInParent<Renderer>() != null) {
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	/*
	============
	Pursue
	============
	*/
	private void Pursue() {
		// A frozen enemy keeps its facing. Otherwise it turns toward the nearest player found
		// within 10000 units.
		if (frozen == false) {
			// This local variable hides the targetPlayer field of the same name inside this
			// method.
			FPPlayer targetPlayer = FPStage.FindNearestPlayer(this, 10000.0f);
			if (targetPlayer != null) {
				if (targetPlayer.position.x < position.x) {
					direction = FPDirection.FACING_LEFT;
				} else {
					direction = FPDirection.FACING_RIGHT;
				}
			}
		}
	}

	/*
	============
	State_Default
	============
	*/
	// Stay underground...
	private void State_Default() {
		// Animation
		animator.Play("Hide");

		// While buried the enemy has no weakpoint and cannot be hit.
		hbWeakpoint.enabled = false;

		// Find nearest player within certain range
		FPBaseObject targetObject = null;
		// Each player is tested against the detection rectangle; any player inside it triggers
		// emergence.
		while (FPStage.ForEach(FPPlayer.classID, ref targetObject)) {
			if (targetObject.position.x < (position.x + detectRange.x) && targetObject.position.x > (position.x - detectRange.x) && targetObject.position.y < (position.y + detectRange.y) && targetObject.position.y > (position.y - detectRange.y)) {
				WhiteBurst twink;

				// The enemy is placed 600 units to the side opposite its facing and 600 up, and a
				// burst effect is created there before State_Appear takes over positioning.
				if (direction == FPDirection.FACING_LEFT) {
					position.x = start.x + 600;
				} else {
					position.x = start.x - 600;
				}

				position.y = start.y + 600;
				twink = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				twink.scale.x = 1.0f;
				twink.scale.y = 1.0f;

				hbWeakpoint.enabled = true;

				genericTimer = 0;
				FPAudio.PlaySfx(sfxBurrow);
				FPAudio.PlaySfx(sfxRoar[UnityEngine.Random.Range(0, sfxRoar.Length)]);
				state = new FPObjectState(State_Appear);
			}
		}
	}

	/*
	============
	State_Appear
	============
	*/
	// Spawn from the ground...
	private void State_Appear() {
		// Emergence moves the body out from start along angle + 90 degrees by genericTimer units.
		// The timer grows 3 per time unit, so at angle 0 the body rises straight up about 32 units
		// over roughly 11 time units.
		if (genericTimer < 32.0f) {
			animator.Play("Emerge");
			animator.speed = 1;

			float finalAngle = angle + 90.0f;
			// genericTimer stays below 32 in this branch, so the cap of 64 never limits it.
			float value = Mathf.Min(genericTimer, 64.0f);

			genericTimer += 3.0f * FPStage.deltaTime;

			position.x = start.x + Mathf.Cos(Mathf.Deg2Rad * finalAngle) * value;
			position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * finalAngle) * value;
		} else {
			// Walking begins only once the emerge clip has played to its end.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
				state = new FPObjectState(State_Walk);
		}
	}

	/*
	============
	State_Land
	============
	*/
	private void State_Land() {
		hbWeakpoint.enabled = true;

		InteractWithObjects();
		ShaderUpdate();

		// Walking resumes once the landing clip has played to its end.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			state = new FPObjectState(State_Walk);
	}

	/*
	============
	State_Walk
	============
	*/
	// Walk around in a 360 environment, spot stuff and jump
	private void State_Walk() {
		// Animation
		animator.Play("Walking");

		hbWeakpoint.enabled = true;

		InteractWithObjects();
		ShaderUpdate();

		// Process 360 movement
		if (invincibility <= 1)
			Process360Movement();

		// The sprite angle follows the ground angle reported by the 360 movement.
		angle = groundAngle;

		// Pursue player
		Pursue();

		// Movement
		if (direction == FPDirection.FACING_RIGHT) {
			// Speed decays toward zero by 0.25 per time unit in the facing direction and never
			// crosses zero. Steady walking comes from Action_Step, which resets the speed to
			// walkSpeed.
			groundVel = Mathf.Max(groundVel - 0.25f * FPStage.deltaTime, 0.0f);
		} else {
			groundVel = Mathf.Min(groundVel + 0.25f * FPStage.deltaTime, 0.0f);
		}

		// Jumping
		genericTimer += FPStage.deltaTime;
		// Each jumpDelay units the enemy jumps forward, randomly higher by up to
		// jumpHeightVariation.
		if (genericTimer >= jumpDelay) {
			genericTimer = 0;
			state = new FPObjectState(State_Jump);
			animator.Play("Jumping");
			// ... get direction forward * state velocity
			if (direction == FPDirection.FACING_LEFT) {
				velocity.x = -jumpVelocity.x;
			} else {
				velocity.x = jumpVelocity.x;
			}

			// For example, jumpVelocity.y 8 with variation 2 gives a launch speed between 8 and
			// 10.
			velocity.y = jumpVelocity.y + UnityEngine.Random.Range(0, jumpHeightVariation);
			onGround = false;

			// The roar plays only when the enemy is within 150 units of the camera view.
			float tolerance = 150;
			if (position.x >= FPCamera.stageCamera.left - tolerance && position.x <= FPCamera.stageCamera.right + tolerance && position.y <= FPCamera.stageCamera.top + tolerance && position.y >= FPCamera.stageCamera.bottom - tolerance)
				FPAudio.PlaySfx(sfxRoar[UnityEngine.Random.Range(0, sfxRoar.Length)]);

			// The warning box is 64 by 64, clamped to the left and right edges, follows this
			// enemy, and expires after 60 units.
			Warning twink = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
			twink.parentObject = this;
			twink.warningBoxSize.x = 64;
			twink.warningBoxSize.y = 64;
			twink.top = false;
			twink.left = true;
			twink.right = true;
			twink.bottom = false;
			twink.duration = 60;
			twink.snapToParent = true;
			twink.parentOffset.x = 0;
			twink.parentOffset.y = 0;

			// Returning here skips the wall check and the gravity step on the frame of the jump.
			return;
		}

		// Change direction upon wall collision
		if (colliderWall != null) {
			// Hitting a wall reverses the previous ground speed and forces a jump with fixed
			// upward speed 9.
			groundVel = -prevGroundVel;

			state = new FPObjectState(State_Jump);
			animator.Play("Jumping");

			velocity.y = 9.0f;

			if (direction == FPDirection.FACING_LEFT) {
				velocity.x = -jumpVelocity.x;
			} else {
				velocity.x = jumpVelocity.x;
			}

			onGround = false;
		} else {
			// Gravity while on air
			if (onGround == true) {
				// Gravity applies only in the air: 0.5 per time unit, halved in water.
				velocity.y = 0;
			} else {
				position.y += velocity.y * FPStage.deltaTime;

				if (inWater == true) {
					velocity.y -= 0.25f * FPStage.deltaTime;
				} else {
					velocity.y -= 0.5f * FPStage.deltaTime;
				}
			}
		}
	}

	/*
	============
	Action_Step
	============
	*/
	private void Action_Step() {
		// Resets ground speed to walkSpeed in the facing direction and drops an acid ball moving
		// at half that speed, which gives the walk its stepping motion when this is called.
		if (direction == FPDirection.FACING_RIGHT) {
			groundVel = walkSpeed;
		} else {
			groundVel = -walkSpeed;
		}

		AcidBall twink = (AcidBall)FPStage.CreateStageObject(AcidBall.classID, position.x, position.y);
		twink.velocity.x = groundVel * 0.5f;
		twink.velocity.y = 0;
		twink.parentObject = this;
	}

	/*
	============
	State_Jump
	============
	*/
	// Jump in a direction and fall back down
	private void State_Jump() {
		hbWeakpoint.enabled = true;

		InteractWithObjects();
		ShaderUpdate();

		// The jump is gated twice: the counter must reach 3 and the jump clip must have finished
		// before movement and landing are processed.
		genericTimer += FPStage.deltaTime;

		if (genericTimer >= 3.0f) {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
				Process360Movement();

				// Ground speed is cleared so the body does not slide along the ground after
				// landing.
				groundVel = 0;

				if (onGround == true) {
					genericTimer = 0;
					velocity.y = 0.0f;

					animator.Play("Landing", -1, 0);

					state = new FPObjectState(State_Land);

					angle = groundAngle;

					// Landing throws two acid balls, one left and one right, each at speed 2
					// sideways and 4 up, both set to split on impact.
					AcidBall twink = (AcidBall)FPStage.CreateStageObject(AcidBall.classID, position.x, position.y);
					twink.velocity.x = -2;
					twink.velocity.y = 4;
					twink.splitOnImpact = true;
					twink.parentObject = this;

					twink = (AcidBall)FPStage.CreateStageObject(AcidBall.classID, position.x, position.y);
					twink.velocity.x = 2;
					twink.velocity.y = 4;
					twink.splitOnImpact = true;
					twink.parentObject = this;
				} else {
					position.y += velocity.y * FPStage.deltaTime;

					if (inWater == true) {
						// Airborne gravity here is 0.375 per time unit, or 0.1875 in water, which
						// is lighter than the 0.5 used while walking.
						velocity.y -= 0.1875f * FPStage.deltaTime;
					} else {
						velocity.y -= 0.375f * FPStage.deltaTime;
					}

					acidTimer += FPStage.deltaTime;

					// An acid ball drops every 4 time units in the air at half the horizontal
					// speed.
					if (acidTimer >= 4) {
						acidTimer = 0;

						AcidBall twink = (AcidBall)FPStage.CreateStageObject(AcidBall.classID, position.x, position.y);
						twink.velocity.x = velocity.x * 0.5f;
						twink.velocity.y = 0;
						twink.splitOnImpact = true;
					}

					FPBaseObject targetObject = null;
					while (FPStage.ForEach(FPPlayer.classID, ref targetObject)) {
						FPPlayer targetPlayer = (FPPlayer)targetObject;
						// Contact damage applies while airborne to each player whose touch box
						// overlaps the attack box, unless that player's invincibilityTime is below
						// -5. healthDamage is raised to at least 0.5 and never lowered.
						if (FPCollision.CheckOOBB(this, hbAttack, targetObject, targetPlayer.hbTouch)) {
							if (targetPlayer.invincibilityTime >= -5) {
								targetPlayer.healthDamage = Mathf.Max(targetPlayer.healthDamage, 0.5f);
							}
						}
					}
				}
			}
		}
	}

	/*
	============
	State_Frozen
	============
	*/
	private void State_Frozen() {
		// The ice-block sprites are created once, when a freeze has started but the frozen flag is
		// not yet set.
		if (frozen == false && freezeTimer > 0) {
			iceBlockBack = (FPChildSprite)UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;

			iceBlock = (FPChildSprite)UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	/*
	============
	State_Death
	============
	*/
	private void State_Death() {
		animator.Play("KO");

		// The corpse falls under gravity of 0.3 per time unit while keeping its horizontal speed.
		velocity.y -= 0.3f * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// Being hit again while dying replays the KO sound; a freeze switches the corpse to the
		// frozen state.
		switch (DamageCheck()) {
			case KILLED:
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;
			case FROZEN:
				health = 1;
				state = new FPObjectState(State_Frozen);
				animator.speed = 0;
				break;
		}

		// On touching terrain within a radius of 24, the debris sprite order is shuffled in place
		// so each sprite takes a random slot in the spread. Then one debris piece is created per
		// sprite, followed by a shade, an explosion, and the hidden state.
		if (FPCollision.CheckTerrainCircle(this, 24.0f)) {
			for (int i = 0; i < debrisSprites.Length; i++) {
				Sprite temp = debrisSprites [i];
				int randomIndex = UnityEngine.Random.Range (i, debrisSprites.Length);
				debrisSprites [i] = debrisSprites [randomIndex];
				debrisSprites [randomIndex] = temp;
			}

			for (int i = 0; i < debrisSprites.Length; i++)
				Action_Debris (i);

			Shade twink = (Shade)FPStage.CreateStageObject (Shade.classID, position.x, position.y);
			twink.isEyeball = true;

			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

			state = new FPObjectState(State_Hide);
			FPAudio.PlaySfx(sfxExplode);
		}

		ShaderUpdate();
	}

	/*
	============
	State_Hide
	============
	*/
	private void State_Hide() {
		// State_Hide shows the hidden animation with no weakpoint and does nothing else except
		// wait for a respawn.
		animator.Play("Hide");
		hbWeakpoint.enabled = false;

		RespawnCheck();
	}

	/*
	============
	Action_Debris
	============
	*/
	private void Action_Debris(int sprite) {
		// Screen shake is raised to at least 10 and never lowered.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);

		Debris twink = (Debris)FPStage.CreateStageObject (Debris.classID, position.x, position.y);
		// Debris pieces spread evenly across a base range of -8 to 8 by slot index, plus a random
		// value from -8 to 8. With 4 sprites, the base speeds are -6, -2, 2 and 6.
		twink.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8 + (((float)sprite + 0.5f) * (16.0f / debrisSprites.Length));
		// Pieces thrown further sideways rise less: with a horizontal speed of 6, the upward speed
		// falls between 3.5 and 15.5.
		twink.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(twink.velocity.x) * 0.75f;
		twink.gravityStrength = -0.7f;
		twink.debrisSprite = debrisSprites [sprite];
		twink.playSound = true;
	}

	/*
	============
	RespawnCheck
	============
	*/
	private void RespawnCheck() {
		if (respawnEnabled == true) {
			float sLeft = FPCamera.stageCamera.left;
			float sRight = FPCamera.stageCamera.right;
			float sTop = FPCamera.stageCamera.top;
			float sBottom = FPCamera.stageCamera.bottom;

			// The enemy is considered gone once it lies outside the camera view widened by
			// activationRange minus 40 on each side.
			if (position.x < sLeft - activationRange.x + 40 || position.x > sRight + activationRange.x - 40 || position.y > sTop + activationRange.y - 40 || position.y < sBottom - activationRange.y + 40) {
				readyToReset = true;
			} else {
				// The reset happens only on the first check back inside the area after having been
				// outside it. Position, speeds, facing, angle and health return to their start
				// values, and the enemy always goes back to State_Default, even if it began above
				// ground.
				if (readyToReset == true) {
					readyToReset = false;
					position.x = start.x;
					position.y = start.y;
					velocity.x = 0;
					velocity.y = 0;
					groundVel = 0;
					direction = startDirection;
					angle = startAngle;
					health = startHealth;
					state = new FPObjectState(State_Default);
				}
			}
		}
	}
}
