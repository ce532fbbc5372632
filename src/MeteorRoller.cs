using UnityEngine;

/// <summary>
/// Burning rock that rolls along the ground in the way it faces, turning back at walls, and burns
/// players touching hbWeakpoint. Moving trains carry it and water fountains lift it. It is hit,
/// frozen and destroyed through the base DamageCheck like other 360 enemies.
/// </summary>
public class MeteorRoller : FPBase360Enemy {

	public static int classID;

	[HideInInspector]
	public Animator animator;

	[Header("MeteorRoller Settings")]
	public float rollSpeed = 3;
	public float acceleration = 0.1f;
	public float gravityStrength = -0.375f;

	[Header("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private Renderer render;
	private float flashTime = 0;
	private bool flashing = false;

	// Use this for initialization
	new void Start () {

		state = State_Default;
		animator = GetComponent<Animator>();
		render = GetComponent<Renderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update () {

		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}

		if (FPStage.objectsRegistered && state != null) {
			state();
		}

		if (direction == FPDirection.FACING_LEFT) {
			scale.x = -1;
		}
		else {
			scale.x = 1;
		}
	}

	private void InteractWithObjects () {
		switch (DamageCheck()) {
			case DAMAGED:
				flashTime = 2;
				break;
			case KILLED:
				flashTime = 2;
				animator.Play("KO");
				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20;
				break;
			case FROZEN:
				// Held at 1 health so the next hit on the ice destroys it.
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}
	}

	private void HurtPlayers () {
		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;
			if (FPCollision.CheckOOBB(this, hbWeakpoint, gb, thisPlayer.hbTouch) && faction != thisPlayer.faction) {
				if (thisPlayer.invincibilityTime <= 0) {
					thisPlayer.healthDamage = Mathf.Max(thisPlayer.healthDamage, 1f);
					// Pushes the player away from the rock.
					if (thisPlayer.position.x < position.x) {
						thisPlayer.hurtKnockbackX = -4;
					}
					else {
						thisPlayer.hurtKnockbackX = 4;
					}
				}
			}
		}
	}

	private void ShaderUpdate () {
		if (flashTime > 0 && render != null) {
			flashTime -= FPStage.deltaTime;
			if (!flashing) {
				render.material = FPResources.material[1];
				flashing = true;
			}
		}
		else if (flashing && render != null) {
			render.material = FPResources.material[0];
			flashing = false;
		}
	}

	private void State_Default () {
		animator.Play("Default");

		if (onGround) {
			// Ground speed eases toward rollSpeed in the facing direction.
			float targetSpeed = rollSpeed;
			if (direction == FPDirection.FACING_LEFT) {
				targetSpeed = -rollSpeed;
			}
			if (groundVel < targetSpeed) {
				groundVel = Mathf.Min(groundVel + acceleration * FPStage.deltaTime, targetSpeed);
			}
			else if (groundVel > targetSpeed) {
				groundVel = Mathf.Max(groundVel - acceleration * FPStage.deltaTime, targetSpeed);
			}
		}
		else {
			velocity.y += gravityStrength * FPStage.deltaTime;
		}

		InteractWithObjects();
		HurtPlayers();
		ShaderUpdate();
		Process360Movement();

		// A wall turns it around.
		if (colliderWall != null) {
			groundVel = -prevGroundVel;
			velocity.x = -prevVelocity.x;
			if (direction == FPDirection.FACING_LEFT) {
				direction = FPDirection.FACING_RIGHT;
			}
			else {
				direction = FPDirection.FACING_LEFT;
			}
		}
		if (onGround) {
			angle = groundAngle;
		}
	}

	private void State_Frozen () {
		if (!frozen && freezeTimer > 0) {
			iceBlockBack = Instantiate(FPResources.childSprite[1]);
			iceBlockBack.parentObject = this;
			iceBlockBack.zOffset = 8;
			iceBlock = Instantiate(FPResources.childSprite[0]);
			iceBlock.parentObject = this;
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death () {
		animator.Play("KO");
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		switch (DamageCheck()) {
			case KILLED:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;
			case FROZEN:
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}

		// The falling rock bursts on the first terrain it meets.
		if (FPCollision.CheckTerrainCircle(this, 24)) {
			for (int i = 0; i < debrisSprites.Length; i++) {
				Action_Debris(i);
			}
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}

		ShaderUpdate();
	}

	private void Action_Debris (int sprite) {
		Debris temp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Pieces fan across -8 to +8 with random jitter; wider pieces fly lower.
		temp.velocity.x = Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length);
		temp.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(temp.velocity.x) * 0.75f;
		temp.gravityStrength = -0.7f;
		temp.debrisSprite = debrisSprites[sprite];
		temp.playSound = true;
	}
}
