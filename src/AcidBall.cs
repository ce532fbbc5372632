using UnityEngine;

/// <summary>
/// Pooled acid projectile. The large version splits into two small balls on impact; a Milla shield
/// reflects it and takes ownership.
/// </summary>
public class AcidBall : FPBase360 {
	//This object's Class ID
	public static int classID;

	//The current state of this object. I won't be including all the possible states here,
	//but I'll be sure to include the most common ones for different kinds of objects.
	public FPObjectState state;

	//These are the settings for this object. The header will let you collapse settings under them.
	[Header ("Projectile Settings")]
	public string faction;
	public float gravityStrength;
	public FPHitBox hbTouch;
	public bool splitOnImpact;
	[HideInInspector] public FPBaseObject parentObject;
	[HideInInspector] public bool collision;
	[HideInInspector] public Animator animator;

	bool playSounds;
	[Header ("Sfx Settings")]
	public float soundRange;
	AudioSource audioChannel;
	public AudioClip sfxExplode;

	public float explodeTimer = -1;

	void Start () {
		//This sets the initial state for the object.
		state = State_Default;

		animator = GetComponent<Animator>();

		//We need to call this from Start(), since Awake() would not be called before the Level loads
		base.Start();
		// Registered with an objectLimit pool size, so instances come from CreateStageObject and
		// are reset in ObjectCreated.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, FPStage.objectLimit);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		collision = false;
		// Pooled balls always come out small. The split children, created via this path, can
		// therefore never split again.
		splitOnImpact = false;
		state = State_Default;
		// Reset to 0 so the split and destroy countdown starts fresh.
		explodeTimer = 0;
	}

	//Update is called once per frame
	void Update () {
		// soundRange widens the camera rectangle used to decide whether sounds play.
		if(position.x >= FPCamera.stageCamera.left - soundRange &&
				position.x <= FPCamera.stageCamera.right + soundRange &&
				position.y <= FPCamera.stageCamera.top + soundRange &&
				position.y >= FPCamera.stageCamera.bottom - soundRange) {
			playSounds = true;
		} else {
			playSounds = false;
		}

		if (FPStage.objectsRegistered && state != null) {
			//This will call whatever function "state" is set to, and will continue to do so every frame
			//unless state is set to something else.
			state();
		}
	}

	//Default state. This performs normally (for an acid ball)
	void State_Default () {
		if(splitOnImpact) {
			animator.Play("Large");
		} else {
			animator.Play("Small");
		}

		//This increases or decreases velocity by the specified amount
		velocity.y += gravityStrength * FPStage.deltaTime;

		//This processes movement in four directions by the length of degreesToMove (xVel for x, YVel for y)
		Process360Movement();

		if(splitOnImpact) {
			//Detect collision with the player
			FPBaseObject inspObject = null;
			while(FPStage.ForEach(FPPlayer.classID, ref inspObject)) {
				FPPlayer p = (FPPlayer)inspObject;
				if(FPCollision.CheckOOBB(this, hbTouch, inspObject, p.hbTouch)) {
					// Contact damage from the large ball only applies while invincibilityTime is
					// at least -5.
					if (p.invincibilityTime >= -5) {
						p.healthDamage = Mathf.Max(p.healthDamage, 0.5f);
						p.damageType = FPResources.ELEMENT_WOOD;
					}
				}
			}
		}

		//Detect collision with a Milla parry
		FPBaseObject shieldObject = null;
		while(FPStage.ForEach(MillaShield.classID, ref shieldObject)) {
			MillaShield m = (MillaShield)shieldObject;
			if(FPCollision.CheckOOBB(this, hbTouch, shieldObject, m.hbBlock)) {
				// Reflects only shots from another faction. Reversing velocity and adopting the
				// shield owner's faction stops it from being reflected again by the same side.
				if(faction != m.parentObject.faction) {
					FPAudio.PlaySfx(m.sfxBlock);
					velocity.x = -velocity.x;
					velocity.y = -velocity.y;
					parentObject = m.parentObject;
					faction = m.parentObject.faction;
					FPStage.CreateStageObject(HitBlock.classID, (m.position.x + position.x) * 0.5f + Random.Range(-10f, 10f), (m.position.y + position.y) * 0.5f + Random.Range(-10f, 10f));
				}
			}
		}

		if(collision) {
			state = State_Explode;
			FPAudio.PlaySfx(sfxExplode);
		}

		if(colliderGround != null) {
			// Ground contact explodes it only while moving down or still, so it can rise off a
			// surface.
			if(velocity.y <= 0) {
				state = State_Explode;
				FPAudio.PlaySfx(sfxExplode);
			}
		}
	}

	//State for exploding.
	void State_Explode () {
		//Play the appropriate explosion animation
		if(splitOnImpact) {
			animator.Play("Large_Explode");
			//Detect collision with the player
			FPBaseObject inspObject = null;
			while(FPStage.ForEach(FPPlayer.classID, ref inspObject)) {
				FPPlayer p = (FPPlayer)inspObject;
				if(FPCollision.CheckOOBB(this, hbTouch, inspObject, p.hbTouch)) {
					if (p.invincibilityTime <= 0) {
						p.healthDamage = Mathf.Max(p.healthDamage, 0.5f);
					}
				}
			}
		} else {
			animator.Play("Small_Explode");
		}

		// The large ball spawns its two children exactly once, on the frame explodeTimer crosses
		// 3: one at (-2, 4) and one at (2, 4).
		if (explodeTimer < 3) {
			explodeTimer += FPStage.deltaTime;
			if (splitOnImpact && explodeTimer >= 3) {
				AcidBall acidBall1 = (AcidBall) FPStage.CreateStageObject(classID, position.x, position.y);
				acidBall1.velocity.x = -2;
				acidBall1.velocity.y = 4;
				AcidBall acidBall2 = (AcidBall)FPStage.CreateStageObject(classID, position.x, position.y);
				acidBall2.velocity.x = 2;
				acidBall2.velocity.y = 4;
			}
		}

		// Destroyed only after the timer reaches 3 and the explode animation has finished.
		if(explodeTimer >= 3) {
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
