/*
 * An enemy that hangs as a pendulum from its start point, spawns a chain of segment objects and
 * periodically drops a StingerBomb. State_Default and State_Shooting alternate on shootTimer. Both
 * swing the body through SwingUpdate, then run contact damage, DamageCheck and the flash.
 * SwingUpdate also kills the cocoon once SegmentCheck finds every segment present and out of
 * health. Either kind of death sets releaseChildObjects and drops the body under gravity; on
 * hitting terrain it scatters debris, three crystals, an ItemCore and an explosion.
 */
using System;
using UnityEngine;

public class Cocoon : FPBaseEnemy {

    // Static
    public static int classID;

    [HideInInspector] public Animator animator;

    // Swingin settings
    [Header("Cocoon Settings")]
    public Int32 segments;
    /// <summary>
    /// Phase in degrees for the swing, advanced by swingSpeed on each SwingUpdate call and kept
    /// below 360.
    /// </summary>
    public Single swingOffset;
    /// <summary>
    /// Peak swing angle in degrees on either side of straight down.
    /// </summary>
    public Single swingIntensity;
    public Single swingSpeed;
    /// <summary>
    /// Pivot of the pendulum, taken from the spawn position in Start.
    /// </summary>
    [HideInInspector] public Single startX;
    [HideInInspector] public Single startY;
    private Single offsetX;
    private Single offsetY;

    // Hitboxes
    public FPHitBox hbAttack;

    // Flash Shader
    private Single flashTime = 0.0f;
    private Boolean flashing = false;

    // Shoot
    [HideInInspector] public Boolean shootFlag;
    /// <summary>
    /// Limits each Shooting visit to one bomb.
    /// </summary>
    private Boolean hasShot = false;
    /// <summary>
    /// Starting at 50 brings the first shot forward: only 10 more units are needed to pass the 60
    /// threshold.
    /// </summary>
    private Single shootTimer = 50.0f;
    
    // Sfx Settings
    [Header("Sfx Settings")]
    public AudioClip sfxShoot;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    // Child Objects
    public CocoonSegment pfSegment;
    private CocoonSegment[] segmentRef;
    private Boolean createChildObjects = false;
    /// <summary>
    /// Raised on both death paths.
    /// </summary>
    [HideInInspector] public Boolean releaseChildObjects = false;

    // Debris Shards
    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];


    // Editor
    private void OnDrawGizmosSelected() {
        // Weakpoint
        if (hbWeakpoint.visible) {
            Vector3 start = new Vector3();
            Vector3 end = new Vector3();
            start.z = 0;
            end.z = 0;
            // The weakpoint and attack boxes share this dark red.
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            start.x = transform.position.x + hbWeakpoint.left; end.x = transform.position.x + hbWeakpoint.right; start.y = transform.position.y + hbWeakpoint.top; end.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbWeakpoint.left; end.x = transform.position.x + hbWeakpoint.right; start.y = transform.position.y + hbWeakpoint.bottom; end.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbWeakpoint.left; end.x = transform.position.x + hbWeakpoint.left; start.y = transform.position.y + hbWeakpoint.top; end.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbWeakpoint.right; end.x = transform.position.x + hbWeakpoint.right; start.y = transform.position.y + hbWeakpoint.top; end.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
        }

        // Shoot
        if (hbAttack.visible) {
            Vector3 start = new Vector3();
            Vector3 end = new Vector3();
            start.z = 0;
            end.z = 0;
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            start.x = transform.position.x + hbAttack.left; end.x = transform.position.x + hbAttack.right; start.y = transform.position.y + hbAttack.top; end.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbAttack.left; end.x = transform.position.x + hbAttack.right; start.y = transform.position.y + hbAttack.bottom; end.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbAttack.left; end.x = transform.position.x + hbAttack.left; start.y = transform.position.y + hbAttack.top; end.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + hbAttack.right; end.x = transform.position.x + hbAttack.right; start.y = transform.position.y + hbAttack.top; end.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(start, end);
        }
    }

    private void Start() {
        startX = transform.position.x;
        startY = transform.position.y;

        state = State_Default;
        // Slots start empty; State_Default fills them.
        segmentRef = new CocoonSegment[segments];
        animator = GetComponent<Animator>();

        base.Start();
        // Register
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    void Update() {
        // Invincibility timer
        if (invincibility > 0.0f)
            invincibility -= FPStage.deltaTime;

        // Update states
        if (state != null)
            state();
    }

    // Shared
    private void InteractWithObjects() {
        FPBaseObject temp = null;
        // ForEach walks every player, handing each back through temp until it returns false.
        while (FPStage.ForEach(FPPlayer.classID, ref temp)) {
            FPPlayer tempPlayer = (FPPlayer)temp;
            // Contact damage: each player touching hbAttack while not invincible takes 0.5
            // healthDamage on every call, so damage builds up with each frame of overlap.
            if (FPCollision.CheckOOBB(this, hbAttack, temp, tempPlayer.hbTouch) && tempPlayer.invincibilityTime <= 0) {
                tempPlayer.healthDamage += 0.5f;
            }
        }

        switch (DamageCheck()) {
            case DAMAGED:
                flashTime = 2.0f;
                break;
            case KILLED:
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                animator.Play("Destroyed");
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                // Raised here and in SwingUpdate, the two ways this cocoon dies.
                releaseChildObjects = true;
                invincibility = 20.0f;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                // Stops the animation while frozen.
                animator.speed = 0.0f;
                break;
        }
    }

    private void ShaderUpdate() { // Handles flashing
        if (this != null) {
            // The renderer is looked up at each swap rather than cached.
            if (flashTime > 0) {
                flashTime -= FPStage.deltaTime;
                if (!flashing) {
                    GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            } else if (flashing) {
                GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    // Swingin'
    private void SwingUpdate() {
        // Calculate Positions
        offsetX = Mathf.Sin(Mathf.Sin((swingOffset - ((float)segments * 15.0f)) * Mathf.Deg2Rad) * Mathf.Deg2Rad * swingIntensity) * (float)segments * 28.0f;
        offsetY = -Mathf.Cos(Mathf.Sin((swingOffset - ((float)segments * 15.0f)) * Mathf.Deg2Rad) * Mathf.Deg2Rad * swingIntensity) * (float)segments * 28.0f;
        position.x = startX + offsetX;
        position.y = startY + offsetY;
        // Advances once per call rather than by deltaTime, and wraps modulo 360.
        swingOffset = (swingOffset + swingSpeed) % 360;
        // When every segment has spawned and lost its health, the cocoon dies without DamageCheck.
        // Health goes to 0 and the same death setup runs, but without the flash or invincibility.
        if (!SegmentCheck()) {
            health = 0;
            FPAudio.PlaySfx(sfxKO);
            animator.Play("Destroyed");
            state = State_Death;
            releaseChildObjects = true;
            activationMode = FPActivationMode.ALWAYS_ACTIVE;
        }   
    }

    private Boolean SegmentCheck() {
        // Returns true as soon as any slot is empty or still has health. It returns false only
        // when all slots are filled and none has health above 0. With segments at 0 the loop is
        // skipped and the result is false.
        for (int i = 0; i < segments; i++) {
            if (segmentRef[i] == null) {
                return true;
            } else if (segmentRef[i].health > 0) {
                return true;
            }
        }
        return false;
    }

    // States
    private void State_Default() {
        // Spawning Segments
        shootTimer += FPStage.deltaTime;
        // Past 60 units the cocoon enters the Shooting state and animation, with the timer and
        // shot flag reset.
        if (shootTimer > 60.0f) {
            shootTimer = 0;
            hasShot = false;
            animator.Play("Shooting");
            state = State_Shooting;
        }

        // Empty slots are refilled on each Default frame, and each new segment gets its parent and
        // index; State_Shooting does no refilling.
        for (int i = 0; i < segments; i++) {
            if (segmentRef[i] == null) {
                segmentRef[i] = Instantiate<CocoonSegment>(pfSegment);
                segmentRef[i].parentObject = this;
                segmentRef[i].segmentID = i;
            }
        }
        SwingUpdate();

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Shooting() {
        shootTimer += FPStage.deltaTime;

        // One bomb per Shooting visit: it drops from 16 below the body at a downward speed of 12
        // and takes this enemy's faction.
        if (shootFlag == true && hasShot == false) {
            StingerBomb temp = (StingerBomb)FPStage.CreateStageObject(StingerBomb.classID, position.x, position.y - 16);
            temp.velocity.y = -12;
            temp.faction = faction;
            FPAudio.PlaySfx(sfxShoot);
            hasShot = true;
        }

        // After 45 units the cocoon returns to State_Default with the timer at 0, so the next shot
        // waits a full 60.
        if (shootTimer > 45.0f) {
            shootTimer = 0;
            state = State_Default;
            hasShot = false;
        }

        SwingUpdate();

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Frozen() {
        if (!frozen && freezeTimer > 0) {
            // Ice block
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            // Both ice pieces are stretched 1.25 times vertically and set 12 units down around the
            // hanging body.
            iceBlockBack.transform.localScale = new Vector3(1, 1.25f, 1);
            iceBlockBack.yOffset = -12;
            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.transform.localScale = new Vector3(1, 1.25f, 1);
            iceBlock.yOffset = -12;

            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Death() {
        // Falls under gravity of 0.3 per unit of time and spins by deathSpinSpeed each frame.
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        // Later hits only flash; freezing during the fall returns to State_Frozen.
        switch (DamageCheck()) {
            case KILLED:
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }

        // Ends the fall on terrain contact within radius 24.
        if (FPCollision.CheckTerrainCircle(this, 24)) {
            // Shuffle debris sprites
            for (int i = 0; i < debrisSprites.Length; i++) {
                Sprite tempSprite = debrisSprites[i];
                // Fisher–Yates: each slot swaps with itself or a later one, since the int Range
                // excludes its top value.
                int rand = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[rand];
                debrisSprites[rand] = tempSprite;
            }
            for (int i = 0; i < debrisSprites.Length; i++) {
                Action_Debris(i);
            }

            // Crystals are released after the debris and before the ItemCore.
            Action_ReleaseCrystals();

            // Pickup capsule
            ItemCore temp = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
            temp.state = temp.State_Released;
            temp.velocity.x = velocity.x * 0.2f;
            temp.velocity.y = 5.0f;

            // Create explosion
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    // Behaviour Functions
    private void Action_ReleaseCrystals() {
        // Three crystals at 55, 90 and 125 degrees with speed 5, giving roughly (2.87, 4.10), (0,
        // 5) and (-2.87, 4.10), a spread aimed upward.
        for (float i = 55; i <= 125; i += 35) {
            ItemCrystal temp = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
            temp.state = temp.State_Released;
            temp.velocity.x = Mathf.Cos(i * Mathf.Deg2Rad) * 5.0f;
            temp.velocity.y = Mathf.Sin(i * Mathf.Deg2Rad) * 5.0f;
        }
    }

    private void Action_Debris(int sprite) {
        Debris temp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Each piece raises the target player's screenShake to at least 10, never lowering a
        // stronger shake.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
        // Lane centre of -8 + (sprite + 0.5) * 16 / length plus a random -8 to 8; with 4 sprites,
        // lane 1 centres at -2, giving -10 to 6.
        temp.velocity.x = UnityEngine.Random.Range(-8, 8.0f) - 8 + ((float)sprite + 0.5f) * (16.0f / debrisSprites.Length);
        // Upward roll of 8 to 20, minus 0.75 of the sideways speed.
        temp.velocity.y = UnityEngine.Random.Range(8, 20.0f) - Mathf.Abs(temp.velocity.x) * 0.75f;
        temp.gravityStrength = -0.7f;
        temp.debrisSprite = debrisSprites[sprite];
    }
}
