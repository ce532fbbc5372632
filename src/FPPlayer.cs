using UnityEngine;

// Our PLAYER class, with variables relevant to the player
public partial class FPPlayer : FPBase360 {
    /// <summary>
    /// This is shared by all instances and is reassigned whenever a player starts.
    /// </summary>
    public static int classID;

    [HideInInspector]
    public float inputLock;
    [HideInInspector]
    public float skidTimer;
    [HideInInspector]
    public float pushTimer;
    [HideInInspector]
    public float genericTimer;
    [HideInInspector]
    public float barTimer;
    // Used to keep track of timing for picking up consecutive crystals when crystal bonus is possible
    [HideInInspector]
    public int crystalBonus;
    [HideInInspector]
    public float crystalBonusTimer;
    [HideInInspector]
    public float bonusBarTimer;

    [HideInInspector]
    public float idleTimer;
    [HideInInspector]
    public float voiceTimer;

    private int nextIdlePose;
    private float bikeExhaustTimer;

    private float healthRegenTimer;

    [HideInInspector]
    public float invincibilityTime;
    [HideInInspector]
    public float guardTime;
    /// <summary>
    /// These are frame-based durations measured in FPStage.deltaTime units.
    /// </summary>
    public const float GUARD_TIME = 25f;
    public const float GUARD_VULNERABILITY_PERIOD = 15f;

    private float jumpBuffer;
    private float specialAttackBuffer;
    private float guardBuffer;
    [HideInInspector]

    // Timer for control prompt text
    public float buttonPromptTimer;

	// Player's variables for physics

    [Header("Player Physics Stats")]
	public float topSpeed;
	public float acceleration;
	public float deceleration;
	public float airAceleration;
    public float skidDeceleration;
    public float skidThreshold;
    public float gravityStrength;
    public float jumpStrength;
    public float jumpRelease;
    public float climbingSpeed;
    // How long the player is compelled to stay in the battle stance. If hit,
    // the timer is reset
    public float fightStanceTime;
    public int idlePoses;
    [HideInInspector]
    public bool jumpReleaseFlag;
    // Used for flagging if the player is able to perform an action while in the air,
    // triple jump for lilac and flashblink for milla
    [HideInInspector]
    public bool jumpAbilityFlag;
    [HideInInspector]
    public bool directionLock;
    [HideInInspector]
    public bool superArmor;
    [HideInInspector]
    public bool hangingLeftEdge;
    [HideInInspector]
    public bool hangingRightEdge;

    [HideInInspector]
    public Vector2 currentPlatformVelocity;
    [HideInInspector]
    public FPBaseObject targetGimmick;
    [HideInInspector]
    public FPBaseObject targetWaterSurface;
    [HideInInspector]
    public Vector2 gimmickOffset;

    [Header("Player Info Stats")]

    public FPCharacterID characterID;
    // Object prefab that appears as the player's sprite
    public FPChildSprite childSprite;
    // When the guard button is pressed while in another character's stage, runs checks
    // to see if that stage's player is a compatible character
    public FPPlayer swapCharacter;
    public string faction;
    public int crystals;
    public int totalCrystals;
    public int extraLifeCost;
    public int lives;
    public float health;
    private const int CHANNEL_VOICE = 0;
    private const int CHANNEL_ATTACKSFX = 1;
    private const int CHANNEL_SFX = 2;
    // Also in the "audioChannel" array for Carol, this one is designed to be looped forever for continous bike idling
    private const int CHANNEL_BIKEIDLE = 3;
    // Seperate from bike idle in order to keep both sounds playing, for only if both are present
    private const int CHANNEL_BIKEMOVE = 4;
    // Changes UI element for health bar to reflect this change
    public float healthMax;
    public float energy;
    public float energyRecoverRate;

    // Machine credits
    public int goldGems;
    public int cores;
    public bool hasSpecialItem;

    public const int SHIELD_WOOD = 0;
    public const int SHIELD_EARTH = 1;
    public const int SHIELD_WATER = 2;
    public const int SHIELD_FIRE = 3;
    public const int SHIELD_METAL = 4;

    public int shieldID;
    public int shieldHealth;

    // Powerups are special items that have effects applied to the player on stage start
    public FPPowerup[] powerups;

    // Get animator components
    [HideInInspector]
    public Animator childAnimator;
    [HideInInspector]
    public float attackHitstun;
    [HideInInspector]
    public float attackPower;
    // Used for applying knockback to enemies
    [HideInInspector]
    public float attackEnemyInvTime;
    [HideInInspector]
    public Vector2 attackKnockback;
    // Used for making the player uncontrollable
    [HideInInspector]
    public float hitStun;
    [HideInInspector]
    public int nextAttack;
    [HideInInspector]
    public bool hideChildObject;
    [HideInInspector]
    public float healthDamage;
    // Potions carried into the stage. Currently in use is potions[0] for extra lives and potions[2] for crystals
    public int[] potions;
    [HideInInspector]
    public float hurtKnockbackX;
    [HideInInspector]
    public float hurtKnockbackY;
    [HideInInspector]
    public bool cubeSpawned;
    // Used for Carol when calculating the bike trick damage
    [HideInInspector]
    public Vector2 jumpDiscStart;
    [HideInInspector]
    public Vector2 jumpDiscEnd;
    protected bool combo;
    // Tags for checking what groups of enemies have been bonused already
    private Vector2 bonusPosition;
    [HideInInspector]
    public int bonusTags;

    // Carol-specific variables
    // RPM meter for the boost gauge
    private float rpm;
    [HideInInspector]
    public float millaCubeEnergy;
    protected bool useSpecialItem;
    [HideInInspector]
    public bool isTalking;
    [HideInInspector]
    public int crystalsToPetalDrop;
    private bool charmActivated;
    [HideInInspector]
    public Vector3 buttonPromptLocation;
    [HideInInspector]
    public string buttonPromptAction;
    [HideInInspector]
    public bool allowLadderXMovement;
    // Used to trigger 1 frame of blinking, and to keep track of speed when blink is done
    private bool blinkDashFlag;
    private float storedVelocity;

    // Oxygen meter and appendant variables handling its refilling and depleting
    [HideInInspector]
    public int oxygenLevel;
    private float oxygenTimer;
    private bool guardEffectFlag;

    // Hitboxes stay attached to the gameObject at all times
    [Header("Player Hitboxes")]
    public FPHitBox hbAttack;
    public FPHitBox hbHurt;
    public FPHitBox hbTouch;
    /// <summary>
    /// Draws attack, hurt and touch boxes in red, green and blue as offsets from the transform.
    /// Their edges are read directly, so top and bottom are in world units, not scaled by the
    /// sprite.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        // Only z is set here, because every line below fills in x and y before it is drawn.
        Vector3 a; a.z = 0.0f;
        Vector3 b; b.z = 0.0f;

        #region hitboxAttack
        if (hbAttack.visible)
        {
            Gizmos.color = new Color(0.75f, 0f, 0f, 1f);

            a.x = transform.position.x + hbAttack.left;
            b.x = transform.position.x + hbAttack.right;
            a.y = transform.position.y + hbAttack.top;
            b.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbAttack.left;
            b.x = transform.position.x + hbAttack.right;
            a.y = transform.position.y + hbAttack.bottom;
            b.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbAttack.left;
            b.x = transform.position.x + hbAttack.left;
            a.y = transform.position.y + hbAttack.top;
            b.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbAttack.right;
            b.x = transform.position.x + hbAttack.right;
            a.y = transform.position.y + hbAttack.top;
            b.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(a, b);
        }
        #endregion

        #region hitboxHurt
        if (hbHurt.visible)
        {
            Gizmos.color = new Color(0f, 0.75f, 0f, 1f);

            a.x = transform.position.x + hbHurt.left;
            b.x = transform.position.x + hbHurt.right;
            a.y = transform.position.y + hbHurt.top;
            b.y = transform.position.y + hbHurt.top;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbHurt.left;
            b.x = transform.position.x + hbHurt.right;
            a.y = transform.position.y + hbHurt.bottom;
            b.y = transform.position.y + hbHurt.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbHurt.left;
            b.x = transform.position.x + hbHurt.left;
            a.y = transform.position.y + hbHurt.top;
            b.y = transform.position.y + hbHurt.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbHurt.right;
            b.x = transform.position.x + hbHurt.right;
            a.y = transform.position.y + hbHurt.top;
            b.y = transform.position.y + hbHurt.bottom;
            Gizmos.DrawLine(a, b);
        }
        #endregion

        #region hitboxTouch
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0f, 0f, 0.75f, 1f);

            a.x = transform.position.x + hbTouch.left;
            b.x = transform.position.x + hbTouch.right;
            a.y = transform.position.y + hbTouch.top;
            b.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbTouch.left;
            b.x = transform.position.x + hbTouch.right;
            a.y = transform.position.y + hbTouch.bottom;
            b.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbTouch.left;
            b.x = transform.position.x + hbTouch.left;
            a.y = transform.position.y + hbTouch.top;
            b.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbTouch.right;
            b.x = transform.position.x + hbTouch.right;
            a.y = transform.position.y + hbTouch.top;
            b.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(a, b);
        }
        #endregion

        // Blink check debug
        if (effectSpawnX != 0 || effectSpawnY != 0)
        {
            Gizmos.color = new Color(0f, 1f, 1f, 1f);
            Gizmos.DrawWireSphere(new Vector3(transform.position.x + effectSpawnX, transform.position.y + effectSpawnY, transform.position.z), 3.0f);
        }

    }

    // Audio for player
    [Header("Player Sound FX")]
    // Audio clips for action prompts
    public AudioClip sfxJump;
    public AudioClip sfxSkid;
    public AudioClip sfxHurt;
    public AudioClip sfxKO;
    public AudioClip sfxLilacBlink;
    public AudioClip sfxUppercut;
    public AudioClip sfxBoostCharge;
    public AudioClip sfxBoostLaunch;
    public AudioClip sfxBigBoostLaunch;
    public AudioClip sfxBoostRebound;
    public AudioClip sfxBoostExplosion;
    public AudioClip sfxDivekick1;
    public AudioClip sfxDivekick2;
    public AudioClip sfxCyclone;
    public AudioClip sfxCarolAttack1;
    public AudioClip sfxCarolAttack2;
    public AudioClip sfxCarolAttack3;
    public AudioClip sfxPounce;
    // Audio clips for use
    public AudioClip sfxWallCling;
    public AudioClip sfxRolling;
    public AudioClip sfxMillaShieldSummon;
    public AudioClip sfxMillaShieldFire;
    public AudioClip sfxMillaSuperShield;
    public AudioClip sfxMillaCubeSpawn;
    public AudioClip sfxShieldBlock;
    public AudioClip sfxShieldHit;
    public AudioClip sfxShieldBreak;

    [Header("Voice Sound FX")]
    // Character voices
    public AudioClip[] vaAttack;
    public AudioClip[] vaHardAttack;
    public AudioClip[] vaSpecialA;
    public AudioClip[] vaSpecialB;
    public AudioClip[] vaHit;
    public AudioClip vaKO;
    public AudioClip[] vaIdle;
    public AudioClip[] vaRevive;
    public AudioClip[] vaStart;
    public AudioClip[] vaItemGet;
    public AudioClip[] vaClear;
    public AudioClip[] vaJackpotClear;
    public AudioClip[] vaLowDamageClear;
    public AudioClip[] vaExtra;

    [Header("Vehicle Sound FX")]
    public AudioClip sfxIdle;
    public AudioClip sfxMove;

    [Header("Player Music")]
    public AudioClip bgmResults;

    // Used to check the direction of special attacks so that Lilac can climb the right walls
    [HideInInspector]
    public int specialAttackDirection;
    [HideInInspector]
    public int boostCount;
    [HideInInspector]
    public float effectSpawnX;
    [HideInInspector]
    public float effectSpawnY;
    [HideInInspector]
    public FPPlayerInput input;

    [HideInInspector]
    public Animator animator;

    [HideInInspector]
    public string currentAnimation;
    private float runThreshold;
    [HideInInspector]
    public float flashTime;
    private bool flashing;
    [HideInInspector]
    public bool hasSwitchedAnimators;
    private Renderer render;

    // Different states of updating, inputs, animations and logic
    public FPObjectState inputMethod;
    public FPObjectState state;
    public FPObjectState attackStats;
    [HeaderAttribute("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    private float speedMultiplier = 1;
    private float jumpMultiplier = 1;
    [HideInInspector]
    public AudioSource[] audioChannel;
    [HideInInspector]
    public bool zoomOutFlag;
    [HideInInspector]
    public bool manualCamera;

    [HideInInspector]
    public float screenShake;

    [HideInInspector]
    public bool airDrag = true;

    [HideInInspector]
    public int attackSfx = 5;
    [HideInInspector]
    public int damageType = -1;

    /// <summary>
    /// Indexed by powerup slot, with room for 50 entries.
    /// </summary>
    public bool[] collectedPowerups = new bool[50];

    void Start()
    {
        // Establish player's current state being the spawn state
        state = new FPObjectState(State_Init);

        // Attack stats keep track of the amount of knockback dealt to enemies hit, and how long it
        // is dealt for. These variables are also use for code reference to see if an enemy has been
        // hit, and update the required variables to make the situation play out normally
        attackStats = new FPObjectState(AttackStats_Idle);

        jumpReleaseFlag = false;
        jumpAbilityFlag = false;
        
        // Instantiate our child sprite instance, if set in editor
        if (childSprite != null)
        {
            // This replaces the prefab reference with the spawned instance, so after Start
            // childSprite points to the scene object.
            childSprite = Instantiate(childSprite);
            childSprite.parentObject = this;

            childAnimator = childSprite.GetComponent<Animator>();

            if (characterID == FPCharacterID.BIKECAROL)
            {

                // BIKECAROL's child sprite is created but hidden.
                childSprite.GetComponent<SpriteRenderer>().enabled = false;

            }

        }

        // Reference Animator component of child sprite object
        animator = GetComponent<Animator>();
        render = GetComponent<Renderer>();

        // Set target for the camera look at script, obsolete as there can be multiple
        // other players
        FPCamera.SetCameraTarget("Player 1");

        // Carol's forms get two extra looping channels, CHANNEL_BIKEIDLE and CHANNEL_BIKEMOVE.
        // Every other character has only three, so indexes 3 and 4 must never be used for them.
        if (characterID == FPCharacterID.CAROL || characterID == FPCharacterID.BIKECAROL)
        {
            audioChannel = new AudioSource[5];

            for (int i = 0; i < 5; i++)
            {
                GameObject audioObj = new GameObject("PlayerAudioSource");
                audioObj.transform.parent = this.gameObject.transform;
                audioChannel[i] = audioObj.AddComponent<AudioSource>();
                audioChannel[i].volume = FPSaveManager.volumeSfx;
            }

            // Channel 0 is CHANNEL_VOICE, so it uses the voice volume instead of the SFX volume
            // set in the loop.
            audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;
            audioChannel[CHANNEL_BIKEIDLE].clip = sfxIdle;
            audioChannel[CHANNEL_BIKEMOVE].clip = sfxMove;

        }
        else
        {

            audioChannel = new AudioSource[3];

            for (int i = 0; i < 3; i++)
            {
                GameObject audioObj = new GameObject("PlayerAudioSource");
                audioObj.transform.parent = this.gameObject.transform;
                audioChannel[i] = audioObj.AddComponent<AudioSource>();
                audioChannel[i].volume = FPSaveManager.volumeSfx;
            }

            audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;

        }

        if (potions.Length > 0)
        {
            for (int i = 0; i < potions.Length; i++)
            {
                // The switch tests the potion's slot (FPSaveManager.POTION_*): slot 0 adds a life
                // per four units, slot 2 lowers the stock cost by 15 per unit.
                switch (i)
                {
                    case FPSaveManager.POTION_EXTRA_STOCK:
                        // Lives, crystals and health are granted only on a fresh start. A
                        // checkpoint restart keeps what the player already has, so applying them
                        // again would stack them.
                        if (!FPStage.checkpointEnabled)
                        {
                            lives += potions[i] / 4;
                        }
                        break;
                    case FPSaveManager.POTION_CHEAPER_STOCKS:
                        // extraLifeCost always changes, even on a checkpoint restart, because it
                        // is a rate and not a stock. crystals moves by the same amount so the
                        // progress toward the next life stays the same.
                        extraLifeCost -= potions[i] * 15;
                        if (!FPStage.checkpointEnabled)
                        {
                            crystals -= potions[i] * 15;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Indexes 6 and 7 are read without a length check, so a non-empty potions array
            // shorter than 8 throws here. Each level adds 5% speed or 4% jump, so potions[6] = 2
            // gives a speed multiplier of 1.1.
            speedMultiplier = 1f + potions[FPSaveManager.POTION_SPEED_UP] * 0.05f;
            jumpMultiplier = 1f + potions[FPSaveManager.POTION_JUMP_UP] * 0.04f;
        }

        // Reads potions[0] (the extra-stock slot) even when the array is empty, so potions must hold
        // at least one entry. Each level past a multiple of four takes off a quarter of extraLifeCost; for
        // example, potions[0] = 6 and extraLifeCost = 100 take 2 * 100 * 0.25 = 50 crystals.
        if (!FPStage.checkpointEnabled && potions[FPSaveManager.POTION_EXTRA_STOCK] > 0)
        {
            crystals -= (int)((potions[FPSaveManager.POTION_EXTRA_STOCK] % 4) * extraLifeCost * 0.25);
        }
        #region powerups
        if (powerups.Length > 0)
        {
            for (int i = 0; i < powerups.Length; i++)
            {
                // This is essentially what each cartridge does, be it by deducting lives or by affecting the
                // max health count

                switch (powerups[i])
                {
                    case FPPowerup.EXTRA_STOCK:
                        if (!FPStage.checkpointEnabled)
                        {
                            lives++;
                        }
                        break;
                    case FPPowerup.MINUS_STOCK:
                        if (!FPStage.checkpointEnabled)
                        {
                            lives--;
                        }
                        break;
                    case FPPowerup.CHEAPER_STOCKS:
                        extraLifeCost -= 50;
                        if (!FPStage.checkpointEnabled)
                        {
                            crystals -= 50;
                        }
                        break;
                    // Each stock costs 50 crystals more.
                    case FPPowerup.PRICY_STOCKS:
                        extraLifeCost += 50;
                        if (!FPStage.checkpointEnabled)
                        {
                            crystals += 50;
                        }
                        break;
                    case FPPowerup.MAX_LIFE_UP:
                        healthMax += 1;
                        if (!FPStage.checkpointEnabled)
                        {
                            health += 1;
                        }
                        break;
                    case FPPowerup.MAX_LIFE_DOWN:
                        healthMax -= 1;
                        if (!FPStage.checkpointEnabled)
                        {
                            health -= 1;
                        }
                        break;
                    case FPPowerup.POWERUP_START:
                        hasSpecialItem = true;
                        break;
                    case FPPowerup.STOCK_DRAIN:
                        if (!FPStage.checkpointEnabled)
                        {
                            lives = 0;
                        }
                        break;
                    case FPPowerup.EXPENSIVE_STOCKS:
                        extraLifeCost += 100;
                        if (!FPStage.checkpointEnabled)
                        {
                            crystals += 100;
                        }
                        break;
                    // Health becomes 0 even on a checkpoint restart, so the next damage that
                    // reaches the player counts as lethal.
                    case FPPowerup.ONE_HIT_KO:
                        health = 0;
                        break;
                    // This sets the multiplier outright, so it overrides the potion bonus worked
                    // out above rather than stacking with it.
                    case FPPowerup.SPEED_UP:
                        speedMultiplier = 1.2f;
                        break;
                    case FPPowerup.JUMP_UP:
                        jumpMultiplier = 1.2f;
                        break;

                }
            }
        }
        #endregion

        // Runs after the potion and powerup changes so base setup sees the adjusted stats.
        // Registration must follow base.Start, and objectID is copied from classID.
        base.Start();

        // This needs to stay here or the spawning logic breaks
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;

        if (!FPStage.checkpointEnabled)
        {
         
            // Only a fresh start records the spawn, with what the player holds there, as the checkpoint, so a
            // restart keeps the saved checkpoint.
            FPStage.checkpointPos = position;
            FPStage.checkpointTotalCrystals = totalCrystals;
            FPStage.checkpointCores = cores;

        }

    }

    // Update every frame
    void Update()
    {

        // Null checks on the states prevent errors when exiting playmode.
        if (inputMethod != null)
        {
            inputMethod();
        }

        if (state != null)
        {
            state();
        }

        // While in hitstun, energy does not regenerate and Process360Movement does not run, but
        // the input and state delegates above still run every frame.
        if (hitStun > 0)
        {
            hitStun -= FPStage.deltaTime;
        }

        else
        {

            // Energy (SP Charge) regeneration until the value reaches 100
            if (energy < 100)
            {

                // This can overshoot 100 by up to one frame's worth of recovery, because the check
                // only stops further additions.
                energy += energyRecoverRate * FPStage.deltaTime;

            }

            Process360Movement();

        }

        // Attack states update is moved after all action states to make sure the hit count updates smoothly
        if (attackStats != null)
        {
            // This runs after movement, so the hitboxes are tested at this frame's new position.
            attackStats();
        }

        // Camera zooms in or out depending on the player's speed. This only happens if the camera is set
        // to target this player
        if (FPCamera.stageCamera.targetPlayer == this && !manualCamera)
        {

            // Slow down the camera's smoothing
            if (onGround)
            {

                // The camera's vertical slack is 48 while airborne and drains by 4 per frame on
                // the ground, which takes 12 frames to reach 0. It can go below 0 if the current
                // value is not a multiple of 4.
                if (FPCamera.stageCamera.ySlack > 0)
                    FPCamera.stageCamera.ySlack -= 4.0f;

            }

            else
            {

                FPCamera.stageCamera.ySlack = 48;

            }

            // autoZoom of 3 or more gives a smooth mode scaled by deltaTime. Lower values use
            // fixed speed thresholds that are applied per frame, not per time.
            if (FPSaveManager.autoZoom >= 3)
            {

                float i;

                if (!onGround)
                {
                    // i is speed divided by 10, so a speed of 15 gives i = 1.5, which is the
                    // largest zoom target this branch aims for.
                    i = Mathf.Sqrt(velocity.x * velocity.x + velocity.y * velocity.y) / 10f;
                }

                else
                {

                    i = Mathf.Abs(groundVel) / 10f;

                }

                if (zoomOutFlag || FPCamera.stageCamera.zoom < Mathf.Min(i, 1.5f))
                {

                    // The zoom eases toward 2.0, closing 1.25% of the gap per unit of deltaTime.
                    FPCamera.stageCamera.zoom += (2.0f - FPCamera.stageCamera.zoom) * 0.0125f * FPStage.deltaTime;

                }

                else if (onGround && i < 5f)
                {

                    // Min with a negative constant makes sure the zoom always shrinks by at least
                    // a small step, so it reaches 1.0 instead of only approaching it. The clamp
                    // that follows stops it at 1.0.
                    FPCamera.stageCamera.zoom += Mathf.Min((1.0f - FPCamera.stageCamera.zoom) * 0.025f, -0.00025f) * FPStage.deltaTime;

                    if (FPCamera.stageCamera.zoom < 1.0f)
                    {

                        FPCamera.stageCamera.zoom = 1.0f;

                    }

                }

                // zoomOutFlag lasts only one frame in this mode, so whatever sets it has to set it
                // again each frame to keep zooming out.
                zoomOutFlag = false;
            }

            else
            {

                float currentSpeed = 0f;

                if (!onGround)
                {

                    currentSpeed = Mathf.Sqrt(velocity.x * velocity.x + velocity.y * velocity.y);

                }

                else
                {

                    // The +1 gives ground speed a small bias toward zooming out.
                    currentSpeed = Mathf.Abs(groundVel) + 1f;

                }
                // Lilac's blink covers a large distance, so its speed is halved for the camera
                if (state == State_Lilac_Blink)
                {
                    currentSpeed *= 0.5f;

                }
                // The zoom-out threshold drops as autoZoom rises: 32 at 0, 25 at 1 and 18 at 2.
                // The release threshold below (13, 10 or 7) is lower, which leaves a gap so the
                // zoom does not flicker.
                if (currentSpeed >= 32 - (FPSaveManager.autoZoom * 7))
                {

                    zoomOutFlag = true;

                }

                if (zoomOutFlag && FPCamera.stageCamera.zoom < 1.5f)
                {

                    // This step is not scaled by deltaTime, so its speed depends on the frame
                    // rate. It stops adding once the zoom reaches 1.5.
                    FPCamera.stageCamera.zoom += (2.0f - FPCamera.stageCamera.zoom) * 0.0125f;

                }
                else if (!zoomOutFlag)
                {

                    FPCamera.stageCamera.zoom += Mathf.Min((1.0f - FPCamera.stageCamera.zoom) * 0.025f, -0.00625f);

                    if (FPCamera.stageCamera.zoom < 1.0f)
                    {

                        FPCamera.stageCamera.zoom = 1.0f;

                    }

                }
                // Zoom in if speed is under this, allows you to zoom out and zoom in as you speed up past the given speed
                if (currentSpeed <= 13 - (FPSaveManager.autoZoom * 3))
                {

                    zoomOutFlag = false;

                }

            }

        }

        // A direction of 0 means facing left, so the sprite is mirrored.
        if (direction == 0)
        {

            scale.x = -1f;

        }

        else
        {

            scale.x = 1f;

        }

        // If player can fall below a fixed destination and KO

        if (state != State_KO && FPCamera.stageCamera.enableFallingKO && position.y < FPCamera.stageCamera.newYboundaryB - halfHeight)
        {

                            nextAttack = 0;
                            genericTimer = 20f;
                            // The long invincibility keeps hits from landing while the KO plays
                            // out.
                            invincibilityTime = 200f;
                            velocity.x = 0;
                            state = State_KO;
                            shieldHealth = 0;
                            shieldID = 0;
                            Action_PlaySoundUninterruptable(sfxKO);
                            Action_PlayVoice(vaKO);

                            // Music and the timer stop only when no lives are left and this player
                            // is the one the camera follows.
                            if (lives == 0 && FPCamera.stageCamera.targetPlayer == this)
                            {

                                FPAudio.FadeMusic();
                                FPStage.timeEnabled = false;

                            }

                        }

        // Player has been damaged by the value of "healthDamage". Set by various objects that can hurt

        else if (healthDamage > 0)
        {

            // A shield takes the hit first if it has health left
            if (shieldHealth > 0)
            {

                Action_ShieldHurt();

            }

            else
            {

                // A damageType of -1 marks the hit as having no specific type before Action_Hurt
                // runs.
                damageType = -1;
                Action_Hurt();

            }

        }

    }

}
