/*
 * Runs a star card that plays the stage-complete sequence when touched, then vanishes in smoke,
 * shakes the camera and hands control back with stage time running again. If the camera's target
 * character is listed in replaceWithRealCard, the card swaps itself for a real ItemStarCard
 * instead. spinSpeed is raised on pickup, eased back later, and drives the animator speed every
 * frame.
 */
using UnityEngine;

public class ItemFakeStarCard : FPBaseObject {

	public static int classID = -1;

    public FPObjectState		state;
    float						genericTimer = 0;
    float						sparkleTimer = 0;
    Animator            	    animator;
	FPBaseObject				parentObject;
    FPHitBox					hbItem;
	[Header("Stage Completion")]
	public FPHudMaster			stageHud;
	public FPCharacterID[]		replaceWithRealCard;
	[Header("Sfx Settings")]
	public AudioClip		sfxCardGet;
	public AudioClip		sfxVanish;
	public AudioClip		sfxAlarm;

    void Start() {
        state = State_Idle;
        hbItem.left = -16;
        hbItem.top = 24;
        hbItem.right = 16;
        hbItem.bottom = -24;
        hbItem.enabled = true;
        animator = GetComponent<Animator>();
		
		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 4);
		objectID = classID;
	}

    void Update() {
        if (state != null)
            state();
			
		animator.speed = spinSpeed;
	}
	
	void State_Idle() {
		sparkleTimer += FPStage.deltaTime;
		if (sparkleTimer > 12) {
			sparkleTimer = 0;
			Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-12f, 12f), position.y + UnityEngine.Random.Range(-16f, 16f));
			sparkle.spriteRenderer.sprite = null;
			sparkle.animator.Play("SparkleSmall");
		}
		
        FPBaseObject obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
			// The swap check runs inside the player loop and breaks out of it after destroying the
			// card, so no touch test follows.
			if (replaceWithRealCard.Length > 0 && FPCamera.stageCamera.targetPlayer != null) {
				bool cancel = false;
				for (int i = 0; i < replaceWithRealCard.Length; i++) {
					if (FPCamera.stageCamera.targetPlayer.characterID == replaceWithRealCard[i]) {
						FPStage.CreateStageObject(ItemStarCard.classID, transform.position.x, transform.position.y);
						FPStage.DestroyStageObject(this);
                        cancel = true;
                        break;
					}
				}
                if (cancel)
                    break;
			}
			
            FPPlayer playerClass = (FPPlayer)obj;
            if (state == State_Idle && FPCollision.CheckOOBB(this, hbItem, obj, playerClass.hbTouch)) {
                if (playerClass.state != playerClass.State_KO) {
					// Stage time stops and the HUD leaves. Upward velocity is clamped to zero
					// while falling speed is kept, and parentObject makes the card follow this
					// player until it vanishes.
					FPStage.timeEnabled = false;
					stageHud.state = FPHudMaster.STATE_MOVE_OUT;
					playerClass.velocity.y = Mathf.Min(playerClass.velocity.y, 0);
					playerClass.state = playerClass.State_Victory;
					parentObject = playerClass;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					
					FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
					spinSpeed = 3;
					FPAudio.PlaySfx(sfxCardGet);
					FPAudio.PlayMusic(playerClass.bgmResults);
					FPAudio.PlayJingle(FPAudio.JINGLE_STAGE_COMPLETE);
					FPAudio.currentJingle = 1;
					
					state = State_Collected;
					targetPlayer = playerClass;
                }
            }
        }
    }
	
	FPPlayer targetPlayer;
	float spinSpeed = 1;
	
    /// <summary>
    /// Falls under gravity until it touches terrain, then waits in State_Idle.
    /// </summary>
    public void State_Released() {
        velocity.y -= 0.5f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        if (FPCollision.CheckTerrainCircle(this, 12)) {
            state = State_Idle;
        }
    }

    void State_Collected() {
		sparkleTimer += FPStage.deltaTime;
		if (sparkleTimer > 12) {
			sparkleTimer = 0;
			Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-12f, 12f), position.y + UnityEngine.Random.Range(-16f, 16f));
			sparkle.spriteRenderer.sprite = null;
			sparkle.animator.Play("SparkleSmall");
		}
		
		// genericTimer drives the sequence: spin slows after 50 (3 down to 1 takes 80 calls),
		// smoke and silence after 120, the alarm after 240, camera shake from 300 and release
		// after 400. Each step jumps the timer to 200 or 300 so it runs once, which leaves a quiet
		// gap of 40 units after the vanish.
		if (genericTimer < 50) {
			genericTimer += FPStage.deltaTime;
		} else {
			if (spinSpeed > 1)
				spinSpeed = Mathf.Max(spinSpeed - 0.025f, 1);
			
			genericTimer += FPStage.deltaTime;
			if (genericTimer > 120 && genericTimer < 200) {
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				// Moving to x -999 with parentObject cleared hides the card, since the follow code
				// below no longer moves it.
				position.x = -999;
				parentObject = null;
				
				FPAudio.StopMusic();
				FPAudio.StopJingle();
				FPAudio.PlaySfx(sfxVanish);
	
				genericTimer = 200;
			} else if (genericTimer > 240 && genericTimer < 300) {
				targetPlayer.state = targetPlayer.State_Ball;
				targetPlayer.SetPlayerAnimation("LookUp", 0, 0);
				genericTimer = 300;
				FPAudio.PlaySfx(sfxAlarm);
			} else if (genericTimer >= 300) {
				FPCamera.stageCamera.lookOffsetY = 60;
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 6);
				if (genericTimer > 400) {
					targetPlayer.state = targetPlayer.State_Ground; 
					genericTimer = 0;
					FPStage.timeEnabled = true;
					stageHud.state = FPHudMaster.STATE_MOVE_IN;
					state = State_Faked;
					activationMode = FPActivationMode.XY_RANGE;
				}
			}
		}
		
		if (parentObject != null) {
			// Eases 10 percent per call toward a point above the player that rises with the timer:
			// 60 plus half of genericTimer, so 85 at timer 50.
			position.x = (position.x * 9 + parentObject.position.x) * 0.1f;
			position.y = (position.y * 9 + parentObject.position.y + 60 + genericTimer * 0.5f) * 0.1f;
		}
    }
	
	/// <summary>
	/// Final state: the card no longer reacts to players.
	/// </summary>
	public void State_Faked() {

	}
}
