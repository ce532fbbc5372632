/*
 * A 360-degree movement enemy whose living state only runs damage checks, the flash and
 * Process360Movement. Its flash spans several renderers at once. Update runs the current state
 * only once FPStage.objectsRegistered is true, then mirrors the scale by facing. A kill plays the
 * Destroyed animation and hands over to a falling, spinning State_Death that replays KO every
 * frame; freezing stops the animator and builds ice once. When it hits terrain it scatters debris
 * with a screen shake, spawns a Shade object and an explosion, and removes itself.
 */
using System;
using UnityEngine;

public class Burro : FPBase360Enemy {

    // Static
    public static int classID;

    /// <summary>
    /// Cached in Start. The damage and death paths play clips on it by name, and freezing sets its
    /// speed to 0.
    /// </summary>
    [HideInInspector] public Animator animator;

    [Header("Burro Settings")]
    public Renderer[] parts;
    public FPHitBox hbAttack;

    // Generic
    private Single genericTimer = 0.0f;
    /// <summary>
    /// Spawn position and facing, recorded in Start.
    /// </summary>
    private Vector2 start;
    private FPDirection startDirection;

    // Shader
    private Single flashTime = 0.0f;
    private Boolean flashing = false;
    
    // Sfx Settings
    [Header("Sfx Settings")]
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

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
            // The weakpoint box is dark red and the attack box below is orange, so the two can be
            // told apart when both are visible.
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

        // Attack
        if (hbAttack.visible) {
            Vector3 start = new Vector3();
            Vector3 end = new Vector3();
            start.z = 0;
            end.z = 0;
            Gizmos.color = new Color(1, 0.5f, 0, 1);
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
        start.x = transform.position.x;
        start.y = transform.position.y;
        startDirection = direction;

        state = State_Default;
        animator = GetComponent<Animator>();

        // base.Start runs after the state and animator are set; registration then fills classID
        // and objectID.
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
        if (FPStage.objectsRegistered && state != null)
            state();

        // Mirrors the object horizontally when facing left, whichever state ran.
        if (direction == FPDirection.FACING_LEFT)
            scale.x = -1.0f;
        else
            scale.x = 1.0f;
    }

    // Shared
    private void InteractWithObjects() {
        // One DamageCheck result per frame decides the reaction; any other result falls through.
        switch (DamageCheck()) {
            case DAMAGED:
                flashTime = 2.0f;
                break;
            case KILLED:
                flashTime = 2.0f;
                // Destroyed is played once here; State_Death then plays KO on every frame.
                animator.Play("Destroyed");
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                // 20 units of invincibility cover the fall, though State_Death still reads
                // DamageCheck.
                invincibility = 20.0f;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                // Stopping the animator holds the current pose while frozen.
                animator.speed = 0.0f;
                break;
        }
    }

    private void ShaderUpdate() { // Handles flashing
        if (this != null) {
            // Materials change once on each edge: every part gets the flash material when flashing
            // starts and the default material when flashTime runs out.
            if (flashTime > 0 && parts.Length > 0) {
                flashTime -= FPStage.deltaTime;
                if (!flashing) {
                    for (int i = 0; i < parts.Length; i++) {
                        parts[i].material = FPResources.material[FPResources.MATERIAL_FLASH];
                    }
                    flashing = true;
                }
            } else if (flashing && parts.Length > 0) {
                for (int i = 0; i < parts.Length; i++) {
                    parts[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                }
                flashing = false;
            }
        }
    }

    // States
    private void State_Default() {
        InteractWithObjects();
        ShaderUpdate();
        // Movement runs after the damage check and flash update each frame.
        Process360Movement();
    }

    private void State_Frozen() {
        // Ice is built once per freeze, 20 units up, with the back piece given a zOffset of 8.
        if (!frozen && freezeTimer > 0) {
            // Ice block
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 20;
            iceBlockBack.zOffset = 8;
            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 20;

            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Death() {
        // Called every frame of the fall.
        animator.Play("KO");
        // Perform standard falling actions
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        switch (DamageCheck()) {
            case KILLED:
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                // Clearing frozen lets a later freeze build new ice sprites.
                frozen = false;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }

        // Contact with terrain within radius 24 ends the fall.
        if (FPCollision.CheckTerrainCircle(this, 24)) {
            // Shuffle debris sprites
            for (int i = 0; i < debrisSprites.Length; i++) {
                Sprite temp = debrisSprites[i];
                // Swaps with a random index from i to the end (the int overload excludes its top
                // value), which is a Fisher–Yates shuffle.
                int rand = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[rand];
                debrisSprites[rand] = temp;
            }
            for (int i = 0; i < debrisSprites.Length; i++) {
                Action_Debris(i);
            }

            // Pickup capsule
            FPStage.CreateStageObject(Shade.classID, position.x, position.y);

            // Create explosion
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    // Behaviour Functions
    private void Action_Debris(int sprite) {
        // Raises the target player's screenShake to at least 10 without cutting a larger shake;
        // this runs once per debris piece.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
        Debris temp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // A random -8 to 8 plus a lane centre of -8 + (sprite + 0.5) * 16 / length; with 4 sprites
        // the lanes centre at -6, -2, 2 and 6.
        temp.velocity.x = UnityEngine.Random.Range(-8, 8.0f) - 8 + ((float)sprite + 0.5f) * (16.0f / debrisSprites.Length);
        // Upward speed of 8 to 20, less three quarters of the sideways speed.
        temp.velocity.y = UnityEngine.Random.Range(8, 20.0f) - Mathf.Abs(temp.velocity.x) * 0.75f;
        temp.gravityStrength = -0.7f;
        temp.debrisSprite = debrisSprites[sprite];
        temp.playSound = true;
    }
}
