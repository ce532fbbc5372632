/*
 * Runs a collectible crystal with the same idle, magnet and collect flow as the core, but it
 * credits the player through FPSaveManager.AddCrystal. Once it lands or is released in air, its
 * magnet box is 64000 by 36000, so almost any player on the stage pulls it in. Collecting it
 * starts a short curving flight that ends in a sparkle.
 */
using UnityEngine;

public class ItemCrystal : FPBaseObject {

	public static int classID = -1;

    public FPObjectState	state;
    float                	spinAngle = 0;
    float                	spinVelocity = 0;
    float               	spinTimer = 0;
    Animator        	    animator;
    bool                	isMagnetic = false;
    public Vector2      	magnetRange;
    Vector2             	start;
    float                	magnetPos = 0;
	float						magnetAccel = 0;
    FPPlayer            	targetPlayer;
    FPHitBox            	hbItem;
	[Header("Sfx Settings")]
	public AudioClip		sfxCrystalGet;

    void Start() {
        state = State_Idle;
        spinAngle = 0;
        hbItem.left = -16;
        hbItem.top = 16;
        hbItem.right = 16;
        hbItem.bottom = -16;
        hbItem.enabled = true;
        animator = GetComponent<Animator>();
		
		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 256);
		objectID = classID;
    }

    public override void ObjectCreated() {
        isMagnetic = false;
        magnetRange = new Vector2(100, 80);
        magnetPos = 0;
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
            magnetRange = new Vector2(64000, 36000);
            state = State_Idle;
        }
    }

    public void State_ReleasedInAir() {
        isMagnetic = true;
        magnetRange = new Vector2(64000, 36000);
        state = State_Idle;
    }

    void State_Collected() {
        // Velocity points along spinAngle, which turns 24 degrees per unit: at 0 the crystal moves
        // straight down, at 90 to the right. Speed starts at 8 and loses 0.075 per unit, so after
        // the 15-unit timer it is about 6.9, which gives a curling path.
        velocity.x = Mathf.Sin(spinAngle * 0.017453292f) * spinVelocity;
        velocity.y = Mathf.Cos(spinAngle * 0.017453292f) * -spinVelocity;

        if (spinVelocity > 0)
	        spinVelocity -= 0.075f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        spinAngle += 24 * FPStage.deltaTime;
        spinTimer -= FPStage.deltaTime;
        if (spinTimer <= 0) {
			FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
        }
    }
	
	void State_Magnet() {
		velocity.x = 0;
		velocity.y = 0;
		// Same pull as the core: a blend from start to the player whose step grows as magnetAccel
		// rises to 0.1 and the distance shrinks.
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
			
			// Capture needs isMagnetic, or an earth shield with health left, and the player inside
			// magnetRange on both axes around the crystal.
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
				// Because && binds tighter than ||, reaching magnetPos 1 collects the crystal for
				// the current player without overlap. The crystal is credited before Action_Get
				// changes the state, and that change stops later players in the loop from
				// collecting it again.
				if (FPCollision.CheckOOBB(this, hbItem, obj, playerClass.hbTouch) && playerClass.state != playerClass.State_KO && (targetPlayer == null || targetPlayer == playerClass) || magnetPos >= 1.0f) {
					FPSaveManager.AddCrystal(playerClass);
					Action_Get();
				}
			}
		}
	}
	
	public void Action_Get() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		if (allowFloatPositions) {
			allowFloatPositions = false;
			transform.parent = null;
		}
		
		FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
		spinTimer = 15;
		// The random start angle of 0 to 180 degrees sets which way the collect flight begins.
		spinAngle = UnityEngine.Random.Range(0f, 180f);
		spinVelocity = 8;
        animator.Play("CrystalBit");
		FPAudio.PlaySfx(sfxCrystalGet);
		
        state = State_Collected;
	}
}
