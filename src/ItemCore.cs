/*
 * Runs a collectible core that waits for a player, can be pulled toward one, then plays a short
 * collect effect and removes itself. Chests launch it in State_Released, where it falls until it
 * touches terrain and becomes magnetic. CollisionCheck moves it from idle to the magnet pull, and
 * from either state to collection, which adds one to the player's cores.
 */
using UnityEngine;

public class ItemCore : FPBaseObject {

	public static int classID = -1;

    public FPObjectState	state;
    float               	spinTimer = 0;
    Animator        	    animator;
    bool                	isMagnetic = false;
    public Vector2      	magnetRange;
    Vector2             	start;
	float               	magnetPos = 0;
	float						magnetAccel = 0;
    FPPlayer            	targetPlayer;
    FPHitBox            	hbItem;
	[Header("Sfx Settings")]
	public AudioClip		sfxCoreGet;
	public AudioClip		sfxCoreBlink;

    void Start() {
        state = State_Idle;
        hbItem.left = -16;
        hbItem.top = 16;
        hbItem.right = 16;
        hbItem.bottom = -16;
        hbItem.enabled = true;
        animator = GetComponent<Animator>();
		
		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 256);
		objectID = classID;
		
		gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the magnet, angle and activation fields, so a new core is not magnetic and has a 100
    /// by 80 range until released.
    /// </summary>
    public override void ObjectCreated() {
        isMagnetic = false;
        magnetRange = new Vector2(100, 80);
        magnetPos = 0;
		angle = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
    }

    void Update() {
        if (state != null)
            state();
    }

	void State_Idle() {
		CollisionCheck();
	}

    public void State_Released() {
        velocity.y -= 0.5f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        if (FPCollision.CheckTerrainCircle(this, 12)) {
            isMagnetic = true;
            magnetRange = new Vector2(80, 80);
            state = State_Idle;
        }
    }

    /// <summary>
    /// Skips the fall and makes the core magnetic at once with a wider 160 by 160 range.
    /// </summary>
    public void State_ReleasedInAir() {
        isMagnetic = true;
        magnetRange = new Vector2(160, 160);
        state = State_Idle;
    }

    /// <summary>
    /// Spins 50 degrees per unit. After the 20 units set in Action_Get, it scatters three sparkles
    /// in widening boxes and destroys itself.
    /// </summary>
    void State_Collected() {
        angle += 50 * FPStage.deltaTime;
        spinTimer -= FPStage.deltaTime;
        if (spinTimer <= 0) {
            FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-16f, 16f), position.y + UnityEngine.Random.Range(-16f, 16f));
            FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-20f, 20f), position.y + UnityEngine.Random.Range(-20f, 20f));
            FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxCoreBlink);
        }
    }
	
	void State_Magnet() {
		velocity.x = 0;
		velocity.y = 0;
		// Position is a blend from start to the player by magnetPos. magnetAccel rises 0.005 per
		// call up to 0.1, and each step divides it by one hundredth of the distance, so the pull
		// speeds up as the core closes in. At distance 100 and accel 0.005 the step is 0.005; at
		// distance 10 and accel 0.1 it is 1.
		position.x = (start.x * (1 - magnetPos)) + (targetPlayer.position.x * magnetPos);
		position.y = (start.y * (1 - magnetPos)) + (targetPlayer.position.y * magnetPos);
		float magnetDis = Vector2.Distance(position, targetPlayer.position);
		magnetAccel = Mathf.Min(magnetAccel + 0.005f, 0.1f);
		magnetPos += magnetAccel / (magnetDis * 0.01f);
		CollisionCheck();
	}
	
	void CollisionCheck() {
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
			FPPlayer playerClass = (FPPlayer)obj;
			
			if (state == State_Idle) {
				if (isMagnetic || (playerClass.shieldID == FPPlayer.SHIELD_EARTH && playerClass.shieldHealth > 0)) {
					if (playerClass.position.x > position.x - magnetRange.x && playerClass.position.x < position.x + magnetRange.x) {
						if (playerClass.position.y > position.y - magnetRange.y && playerClass.position.y < position.y + magnetRange.y) {
							targetPlayer = playerClass;
							start = position;
							state = State_Magnet;
						}
					}
				}
			}
			
			if (state == State_Idle || state == State_Magnet) {
				// && binds tighter than ||, so a core whose magnetPos has reached 1 is collected
				// by the player being checked, even without overlap. Action_Get switches to
				// State_Collected, so later players in the loop skip both checks.
				if (FPCollision.CheckOOBB(this, hbItem, obj, playerClass.hbTouch) && playerClass.state != playerClass.State_KO && (targetPlayer == null || targetPlayer == playerClass) || magnetPos >= 1.0f) {
					Action_Get();
					playerClass.cores += 1;
				}
			}
		}
	}
	
	public void Action_Get() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		// Cores with float positions are detached from their parent transform before the effect.
		if (allowFloatPositions) {
			allowFloatPositions = false;
			transform.parent = null;
		}
		
		FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
		spinTimer = 20;
		angle = UnityEngine.Random.Range(0f, 360f);
        animator.Play("CoreBit");
		FPAudio.PlaySfx(sfxCoreGet);
		
        state = State_Collected;
	}
}
