/*
 * A floating enemy that bobs above its spawn height while a ring of orb objects circles it. The
 * orbs are created in Start and linked back through parentObject. Each Update ticks invincibility
 * down, runs the current state delegate and mirrors the sprite by facing. The living and frozen
 * states pass DamageCheck results through InteractWithObjects, which switches states. On a kill
 * the orbs are flung sideways and detached, and the body falls and spins; when it touches terrain
 * it bursts into debris, a released ItemCore and an explosion, then removes itself.
 */
using System;
using UnityEngine;

public class Bubblorbiter : FPBaseEnemy {

    // Static
    public static int classID;

    [Header("Bubblorbiter Settings")]
    public BubblorbiterOrb pfOrb;

    [Header("Sfx Settings")]
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    // Orbit
    public float bounceHeight = 24;
    /// <summary>
    /// Horizontal reach of each orb. The breathing in State_Default scales it between half and one
    /// and a half times this value, so 100 gives 50 to 150.
    /// </summary>
    public float orbRadius = 100;
    /// <summary>
    /// Sizes the orbs array in Start and spaces the orbs 360 / numberOfOrbs degrees apart.
    /// </summary>
    public Int32 numberOfOrbs;
    /// <summary>
    /// Spawn height recorded in Start. The bob never goes below it and peaks at startY + 2 *
    /// bounceHeight.
    /// </summary>
    private Single startY;
    private BubblorbiterOrb[] orbs;
    /// <summary>
    /// Phase in degrees shared by the bob and the orbit, kept in the range 0 to below 360.
    /// </summary>
    private Single bounceTimer;

    // Flash Shader
    private Renderer render;
    /// <summary>
    /// Set to 2 on each hit; ShaderUpdate counts it down and shows the flash material while it is
    /// above zero.
    /// </summary>
    private Single flashTime = 0.0f;
    /// <summary>
    /// Tracks which material is applied, so each swap happens once on the change rather than every
    /// frame.
    /// </summary>
    private Boolean flashing = false;

    // Debris
    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    

    // Editor
    private void OnDrawGizmosSelected() {
        // Weakpoint
        if (hbWeakpoint.visible) {
            // Draws the weakpoint rectangle as four world-space lines, each hitbox edge offset
            // from the transform position.
            Vector3 start = new Vector3();
            Vector3 end = new Vector3();
            start.z = 0;
            end.z = 0;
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
    }

    private void Start() {
        // Setup orbs
        startY = transform.position.y;
        // One orb per slot, each given this enemy as parent so State_Default can notice when an
        // orb no longer belongs to it.
        orbs = new BubblorbiterOrb[numberOfOrbs];
        for (int i = 0; i < numberOfOrbs; i++) {
            orbs[i] = Instantiate(pfOrb);
            orbs[i].parentObject = this;
        }
        
        // Setup state
        state = State_Default;

        // Find renderer
        render = GetComponentInParent<Renderer>();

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
        
        // Scaling based on direction
        if (direction == FPDirection.FACING_LEFT)
            scale.x = -1.0f;
        else
            scale.x = 1.0f;
    }

    // Shared
    private void InteractWithObjects() {
        // The DamageCheck result picks the reaction; any other result leaves the state unchanged.
        switch (DamageCheck()) {
            case DAMAGED:
                flashTime = 2.0f;
                break;
            case KILLED:
                // Orb orbit behaviour
                for (int i = 0; i < numberOfOrbs; i++) {
                    if (orbs[i] == null) continue;
                    // Orbs fly outward on the side they sit: xOffset 50 gives 6 + 5 = 11, and
                    // xOffset -50 gives -6 - 5 = -11. An orb at exactly 0 goes left at -6.
                    if (orbs[i].xOffset > 0) {
                        orbs[i].velocity.x = 6.0f + orbs[i].xOffset * 0.1f;
                    } else {
                        orbs[i].velocity.x = -6.0f + orbs[i].xOffset * 0.1f;
                    } 
                    // Clearing both links means the orb stops following and this array stops
                    // updating it.
                    orbs[i].parentObject = null;
                    orbs[i] = null;
                }
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                // Long invincibility for the fall; State_Death still calls DamageCheck itself.
                invincibility = 20.0f;
                break;
            case FROZEN:
                // Freezing resets health to 1 and hands control to State_Frozen, which builds the
                // ice once.
                health = 1;
                state = State_Frozen;
                break;
        }
    }

    private void ShaderUpdate() { // Handles flashing
        if (this != null) {
            // The lookup only guards against a missing renderer; the material is swapped on the
            // render field cached in Start.
            if (flashTime > 0 && GetComponentInParent<Renderer>() != null) {
                flashTime -= FPStage.deltaTime;
                if (!flashing) {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            } else if (flashing && GetComponentInParent<Renderer>() != null) {
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    // States
    private void State_Default() {
        
        // Facing direction
        FPPlayer player = FPStage.FindNearestPlayer(this, 10000.0f);
        if (player != null) {
            if (player.position.x < position.x) direction = FPDirection.FACING_LEFT;
            else direction = FPDirection.FACING_RIGHT;
        }
        // Bounce behaviour
        bounceTimer += 3.0f * FPStage.deltaTime;
        // bounceTimer grows 3 degrees per unit of deltaTime, so one bob cycle takes 120 units.
        // Subtracting 360 rather than zeroing keeps the overshoot.
        if (bounceTimer >= 360) {
            bounceTimer -= 360;
        }
        // startY + bounceHeight minus a sine swing: with bounceHeight 24, a phase of 90 gives
        // startY and a phase of 270 gives startY + 48.
        position.y = startY + bounceHeight - (Mathf.Sin(bounceTimer * Mathf.Deg2Rad) * bounceHeight);
        // Orb orbit behaviour
        for (int i = 0; i < numberOfOrbs; i++) {
            if (orbs[i] != null) {
                // An orb whose parent changed is dropped from this slot, and the slot is never
                // refilled.
                if (orbs[i].parentObject != this) {
                    orbs[i] = null;
                } else {
                    // Orbs sit at even angles around the shared phase; with 3 orbs, i = 0, 1 and 2
                    // add 0, 120 and 240 degrees.
                    float tempAngle = bounceTimer + (float)i * (360.0f / (float)numberOfOrbs);
                    // Sine of the orb angle times a radius that itself breathes with the bob
                    // phase, between 0.5 and 1.5 times orbRadius.
                    orbs[i].xOffset = Mathf.Sin(tempAngle * Mathf.Deg2Rad) * (orbRadius + (Mathf.Sin(bounceTimer * Mathf.Deg2Rad) * orbRadius * 0.5f));
                    // The higher the body rises above startY, the further down the orbs are
                    // pushed, starting from 20 below.
                    orbs[i].yOffset = -Mathf.Abs(position.y - startY) - 20.0f;
                    // Cosine of the same angle gives a depth offset of up to 10 either way.
                    orbs[i].zOffset = Mathf.Cos(tempAngle * Mathf.Deg2Rad) * 10.0f;
                }
            }
        }

        // Damage is checked after movement, and ShaderUpdate then starts any new flash in the same
        // frame.
        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Frozen() {
        // Ice sprites are built only on the first frozen frame while freezeTimer is running;
        // setting frozen stops repeats.
        if (!frozen && freezeTimer > 0) {
            // Ice block
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;
            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;
            // Sorting order 5 draws the front ice piece above sprites with a lower order.
            iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 5;

            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Death() {
        // Perform standard falling actions
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        // Later hits only flash and clear frozen, so a later freeze builds fresh ice; freezing
        // here returns to State_Frozen.
        switch (DamageCheck()) {
            case KILLED:
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                break;
        }

        // Touching terrain within a radius of 24 ends the fall.
        if (FPCollision.CheckTerrainCircle(this, 24)) {
            // Shuffle debris sprites
            for (int i = 0; i < debrisSprites.Length; i++) {
                Sprite tempSprite = debrisSprites[i];
                // A Fisher–Yates shuffle. Range with int bounds excludes its top value, so each
                // slot swaps with itself or a later slot.
                int rand = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[rand];
                debrisSprites[rand] = tempSprite;
            }
            for (int i = 0; i < debrisSprites.Length; i++) {
                // Pieces spawn in shuffled order, so each sprite lands in a random lane every
                // time.
                Action_Debris(i);
            }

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
    private void Action_Debris(int sprite) {
        Debris temp = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // The float overload of Range spans -8 to 8. Each lane is centred at -8 + (sprite + 0.5) *
        // 16 / length, so with 4 sprites lane 0 centres at -6 and lane 3 at 6, fanning debris from
        // left to right.
        temp.velocity.x = UnityEngine.Random.Range(-8, 8.0f) - 8 + ((float)sprite + 0.5f) * (16.0f / debrisSprites.Length);
        // Faster sideways pieces rise less: vx = -6 takes 4.5 off the upward roll of 8 to 20.
        temp.velocity.y = UnityEngine.Random.Range(8, 20.0f) - Mathf.Abs(temp.velocity.x) * 0.75f;
        temp.gravityStrength = -0.7f;
        temp.debrisSprite = debrisSprites[sprite];
        temp.playSound = true;
    }
}
