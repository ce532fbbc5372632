/*
 * A flying enemy that patrols left and right around its spawn point while bobbing on a sine wave,
 * trailing a chain of child body segments that follow the same wave with a lag and slide across to
 * the other side when it turns. Update runs whichever state delegate is set. State_Default moves,
 * fires a burst of projectiles and then a run of dust puffs on one timer, repositions the
 * segments, checks damage and refreshes the flash material. Damage handling switches to
 * State_Frozen or State_Death. State_Death detaches the segments and lets the head fall until it
 * touches terrain, where it bursts into shuffled debris, a core item and an explosion.
 */
using System;
using UnityEngine;

public class DrakeFly : FPBaseEnemy
{

    /// <summary>
    /// Static, so every DrakeFly shares the type ID that the stage returns when Start registers the
    /// type.
    /// </summary>
    public static int classID;

    [HideInInspector] public Animator animator;

    [HeaderAttribute("DrakeFly Settings")]
    public float flySpeed;
    public float flyHeight;
    public float flyRange;

    /// <summary>
    /// Starts out holding prefab references; Start replaces each entry with its own instance,
    /// parented to this object.
    /// </summary>
    public FPChildSprite[] body;
    public float bodySpacing;

    public Sprite tailSprite;

    /// <summary>
    /// Spawn position, captured in Start; it is the centre of both the horizontal patrol and the
    /// vertical bob.
    /// </summary>
    private Vector2 start;
    /// <summary>
    /// Bob phase in degrees, kept in [0, 360) by Action_UpdateSegments.
    /// </summary>
    private float hoverStep = 0;
    /// <summary>
    /// Resting horizontal offset for each body segment, negated on every turn; the segments' actual
    /// xOffset eases toward it.
    /// </summary>
    private float[] targetXOffset;

    [HeaderAttribute("Projectile Settings")]
    public RuntimeAnimatorController projectileAnimator;
    public float shotVelocityX;
    public float shotVelocityY;
    /// <summary>
    /// Shared phase counter for shooting: below 40 it fires projectiles, from 40 to 80 it spawns
    /// dust, and at 80 or more it resets to 0. Starting at 70 makes the first pass show a little
    /// dust before the first volley.
    /// </summary>
    private float shootTimer = 70;

    [HeaderAttribute("Sfx Settings")]
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [HeaderAttribute("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    private float flashTime = 0;
    private bool flashing = false;

    private Renderer render;

    /// <summary>
    /// Draws the weakpoint hitbox and a white wire cube of the flight area in the editor whenever editing DrakeFly.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 point1; point1.z = 0;
        Vector3 point2; point2.z = 0;

        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0f / 255f, 0f / 255f, 255f / 255f);
            
            point1.x = transform.position.x + hbWeakpoint.left; point2.x = transform.position.x + hbWeakpoint.right;
            point1.y = transform.position.y + hbWeakpoint.top;  point2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(point1, point2);

            point1.x = transform.position.x + hbWeakpoint.left; point2.x = transform.position.x + hbWeakpoint.right;
            point1.y = transform.position.y + hbWeakpoint.bottom; point2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(point1, point2);

            point1.x = transform.position.x + hbWeakpoint.left; point2.x = transform.position.x + hbWeakpoint.left;
            point1.y = transform.position.y + hbWeakpoint.top; point2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(point1, point2);

            point1.x = transform.position.x + hbWeakpoint.right; point2.x = transform.position.x + hbWeakpoint.right;
            point1.y = transform.position.y + hbWeakpoint.top; point2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(point1, point2);
        }

        // The white box is centred on the current transform and spans flyRange on each side and
        // flyHeight above and below, so it matches the patrol and bob extent when the object is at
        // its start point.
        Gizmos.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        Vector3 point3; point3.z = 0;
        Vector3 size; size.z = 1;
        size.y = flyHeight * 2;
        size.x = flyRange * 2;
        point3.y = transform.position.y;
        point3.x = transform.position.x;
        Gizmos.DrawWireCube(point3, size);
    }

    /// <summary>
    /// Draws green wire spheres at the body segment positions in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.5f, 204f / 255f, 0.5f, 255f / 255f);

        for (int i = 0; i < body.Length; i++)
        {
            Vector3 point; 
            if (direction == FPDirection.FACING_RIGHT)
            {
                // Segments trail behind the head: to its left when facing right, to its right when
                // facing left, at whole multiples of bodySpacing.
                point.x = transform.position.x - ((i + 1) * bodySpacing);
            }
            else
            {
                point.x = transform.position.x + ((i + 1) * bodySpacing);
            }

            point.y = transform.position.y;
            point.z = transform.position.z;
            Gizmos.DrawWireSphere(point, 16);
        }
    }

    private void Start()
    {
        // One target per segment, so this array must stay the same length as body.
        targetXOffset = new float[body.Length];
        for (int i = 0; i < body.Length; i++)
        {
            body[i] = Instantiate(body[i]);
            body[i].parentObject = this;
            body[i].transform.parent = transform;
            // Segment i sits (i+1)·bodySpacing from the head, for example 20, 40 and 60 with a
            // spacing of 20. The sign is flipped when facing right so the chain starts out
            // trailing behind.
            body[i].xOffset = (i + 1f) * bodySpacing;
            targetXOffset[i] = (i + 1f) * bodySpacing;
            if (direction == FPDirection.FACING_RIGHT)
            {
                body[i].xOffset *= -1;
                targetXOffset[i] *= -1;
            }
            // Depth steps of 0.01 per segment (0.01, 0.02, …) give each segment its own depth
            // value so they layer in a fixed order.
            body[i].zOffset = i * 0.01f + 0.01f;

            // The last segment in the chain gets the tail sprite instead of the prefab's sprite.
            if (i == body.Length-1)
            {
                body[i].GetComponent<SpriteRenderer>().sprite = tailSprite;
            }
        }

        start.x = transform.position.x;
        start.y = transform.position.y;

        state = State_Default;

        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();

        // base.Start runs only after the segments and start point are set up; the type is
        // registered afterwards and its ID copied into objectID.
        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    private void Update()
    {

        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        // No state runs until the stage reports that its objects are registered.
        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }

        // Facing left mirrors the whole object, including the parented segments, through a
        // negative X scale.
        if (direction == FPDirection.FACING_LEFT)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Generic method to interface with other objects in the scene.
    /// </summary>
    private void InteractWithObjects()
    {
        switch (DamageCheck())
        {
            case DAMAGED:
                // A flash of 2 time units is counted down by ShaderUpdate.
                flashTime = 2;
                break;
            case KILLED:
                flashTime = 2;
                for (int i = 0; i < body.Length; i++)
                {
                    body[i].detachFromParent = true;
                    body[i].parentObject = null;
                    // Freed segments keep half of the head's velocity, plus a random ±2 on each
                    // axis so they scatter.
                    body[i].velocity.x = velocity.x * 0.5f + UnityEngine.Random.Range(-2f, 2f);
                    body[i].velocity.y = velocity.y * 0.5f + UnityEngine.Random.Range(-2f, 2f);
                }
                // This gives the falling head a downward kick before State_Death applies its
                // downward-accumulating gravity.
                velocity.y -= 3;
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                break;
            case FROZEN:
                // Health is set to 1 before the state is swapped to State_Frozen. Setting the
                // animator speed to 0 pauses the animation in place.
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
            default:
                break;
        }
    }

    private void ShaderUpdate()
    {
        if (this != null)
        {
            // The material is swapped only when the flash starts and when it ends, with the
            // flashing flag tracking which material is set. This keeps the material from being
            // reassigned every frame.
            if ((flashTime > 0) && (GetComponentInParent<Renderer>() != null))
            {
                flashTime -= FPStage.deltaTime;

                if (!flashing)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else
            {
                if ((flashing) && (GetComponentInParent<Renderer>() != null))
                {
                    render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                    flashing = false;
                }
            }
        }
    }

    ///////////////////////////////
    // Object states & behaviors //
    ///////////////////////////////
    private void State_Default()
    {
        if (direction == FPDirection.FACING_LEFT)
        {
            // Patrols at flySpeed per unit of stage time. It turns only after passing start.x ±
            // flyRange, so the head can overshoot the bound by up to one step.
            position.x -= flySpeed * FPStage.deltaTime;

            if (position.x < start.x - flyRange)
            {
                direction = FPDirection.FACING_RIGHT;
                Action_FlipDirection();
            }
        }
        else
        {
            position.x += flySpeed * FPStage.deltaTime;

            if (position.x > start.x + flyRange)
            {
                direction = FPDirection.FACING_LEFT;
                Action_FlipDirection();
            }
        }

        // With a step of 1 per update, the timer climbs from 0 to 40 and fires one projectile each
        // time it lands in the first unit of a 4-unit window: at 4, 8, …, 40, ten shots in all.
        // The shootTimer > 0 test holds fire through the negative stretch set by
        // Action_FlipDirection.
        if (shootTimer < 40)
        {
            shootTimer += FPStage.deltaTime;

            if (shootTimer > 0 && Mathf.Repeat(shootTimer, 4) < 1)
            {
                float spawnX;
                if (direction == FPDirection.FACING_LEFT)
                {
                    spawnX = -20;
                }
                else
                {
                    spawnX = 20;
                }

                // Shots spawn 20 units ahead of the head in its facing direction and 20 units
                // below it.
                ProjectileBasic proj = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + spawnX, position.y - 20);
                proj.animatorController = projectileAnimator;
                proj.animator = proj.GetComponent<Animator>();
                proj.animator.runtimeAnimatorController = proj.animatorController;
                proj.direction = direction;
                proj.angle = 0;
                // shotVelocityX is given for a right-facing shot and negated when facing left. The
                // vertical speed is used as set.
                proj.velocity.x = shotVelocityX;
                if (direction == FPDirection.FACING_LEFT)
                {
                    proj.velocity.x *= -1;
                }
                proj.velocity.y = shotVelocityY;
                proj.explodeType = FPExplodeType.NONE;
                proj.sfxExplode = null;
                proj.parentObject = this;
                proj.faction = faction;
            }
        }
        else if (shootTimer < 80)
        {
            // Between 40 and 80 the timer spawns dust every 8 units (at 48, 56, 64, 72 and 80 with
            // a step of 1), moving at 30% of the shot velocity.
            shootTimer += FPStage.deltaTime;

            if (Mathf.Repeat(shootTimer, 8) < 1)
            {
                float spawnX;
                if (direction == FPDirection.FACING_LEFT)
                {
                    spawnX = -20;
                }
                else
                {
                    spawnX = 20;
                }

                Dust dus = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + spawnX, position.y - 20);
                dus.parentObject = null;
                dus.velocity.x = shotVelocityX * 0.3f;
                if (direction == FPDirection.FACING_LEFT)
                {
                    dus.velocity.x *= -1;
                }
                dus.velocity.y = shotVelocityY * 0.3f;
                dus.xOffset = 0;
                dus.yOffset = 0;
                dus.scale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            // Once the timer passes 80 the cycle restarts at 0, so the next volley begins right
            // away.
            shootTimer = 0;
        }
        
        // Segments are placed before the damage check, so a kill in this frame detaches them from
        // positions that are already up to date.
        Action_UpdateSegments();
        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Frozen()
    {
        // The ice block sprites are created only once, on the first frozen update that has
        // freezeTimer running, and the frozen flag stops them from being added again.
        if (frozen == false && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;

            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Death()
    {
        // Negative y here counts as gravity, since the death arc speeds up along -y and the object
        // is removed once y passes 100.
        velocity.y -= 0.2f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        // Contact is tested with a terrain circle of radius 24 around the head.
        if (FPCollision.CheckTerrainCircle(this, 24))
        {
            // Shuffles the debris sprites in place, swapping each slot with a random slot at or
            // after it. This changes the order kept in the array for later deaths too.
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Sprite temp = debrisSprites[i];
                int randIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randIndex];
                debrisSprites[randIndex] = temp;
            }
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

            ItemCore coreItem = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
            coreItem.state = coreItem.State_Released;
            // The core item keeps 20% of the head's horizontal speed and starts with no vertical
            // speed.
            coreItem.velocity.x = velocity.x * 0.2f;
            coreItem.velocity.y = 0;

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        if (position.y > 100)
        {
            FPStage.DestroyStageObject(this);
        }

        ShaderUpdate();
    }

    //////////////
    // Generics //
    //////////////
    private void Action_UpdateSegments()
    {
        // Advances 4 degrees per unit of time, so one full bob takes 90 units.
        hoverStep += 4 * FPStage.deltaTime;
        if (hoverStep >= 360)
        {
            hoverStep -= 360;
        }
        // The head's y stays within start.y ± flyHeight, matching the gizmo box height.
        position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * -hoverStep) * flyHeight;
        float hoverOffset = (start.y - position.y);

        for (int i = 0; i < body.Length; i++)
        {
            // Subtracting the head's own bob (hoverOffset) leaves each segment's offset following
            // the same wave shifted by 30 degrees per index. Because sin(-h + 30) equals the
            // head's value at h - 30, segment i repeats the head's height from 7.5·(i+1) time
            // units earlier.
            body[i].yOffset = hoverOffset + Mathf.Sin(Mathf.Deg2Rad * (-hoverStep + ((i + 1) * 30))) * flyHeight;
            // Offsets move toward their target at flySpeed and are clamped with Max/Min so they
            // stop exactly on it. After a turn they slide across the head to the new trailing
            // side.
            if (body[i].xOffset > targetXOffset[i])
            {
                body[i].xOffset = Mathf.Max(body[i].xOffset - (flySpeed * FPStage.deltaTime), targetXOffset[i]);
            }
            else if (body[i].xOffset < targetXOffset[i]) {
                body[i].xOffset = Mathf.Min(body[i].xOffset + (flySpeed * FPStage.deltaTime), targetXOffset[i]);
            }
            
            // A segment is mirrored while its offset lies on the side the head faces, which
            // happens while it is still crossing over after a turn.
            if (direction == FPDirection.FACING_RIGHT)
            {
                if (body[i].xOffset >= 0)
                {
                    body[i].transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    body[i].transform.localScale = new Vector3(1, 1, 1);
                }
            }
            else
            {
                if (body[i].xOffset < 0)
                {
                    body[i].transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    body[i].transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
    }

    private void Action_FlipDirection()
    {
        // Negative, so after each turn no shot fires until the timer climbs back above 0: a pause
        // of 20 units before a fresh volley.
        shootTimer = -20;

        for (int i = 0; i < body.Length; i++)
        {
            targetXOffset[i] *= -1;
        }
    }

    private void Action_ReleaseCrystals()
    {
        // j takes the values 55, 90 and 125, releasing three crystals in an upward fan at speed 5.
        for (float j = 55; j <= 125; j += 35)
        {
            ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
            crystal.state = crystal.State_Released;
            crystal.velocity.x = Mathf.Cos(j * Mathf.Deg2Rad) * 5;
            crystal.velocity.y = Mathf.Sin(j * Mathf.Deg2Rad) * 5;
        }
    }

    private void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // The base horizontal speed is spread evenly over the lanes, -8 + (index + 0.5)·16/length.
        // With 4 sprites the bases are -6, -2, 2 and 6, and each gets a random ±8 on top.
        debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length);
        // Pieces thrown wider sideways go up less: vertical speed is a random 8–20 minus 0.75
        // times the horizontal speed's size.
        debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }

}
