/*
 * Stationary turret enemy that turns to face the nearest player and, on a timer, fires an arcing
 * projectile toward it. Update runs whichever State_ method is stored in state. Each state calls
 * InteractWithObjects, which turns DamageCheck results into a flash, a freeze or the falling
 * death, and ShaderUpdate, which swaps in the flash material while flashTime runs. State_Default
 * and State_Shooting share shootTimer and hand control back and forth. The death fall ends when
 * the body touches terrain, which scatters debris, releases an item and destroys the object.
 */
using System;
using UnityEngine;

public class Turretus : FPBaseEnemy
{
    public Turretus()
	{
	}

	/// <summary>
	/// Draws the weakpoint hitbox as four dark-red edges (top, bottom, left, right) offset from the
	/// transform position, only while that hitbox is marked visible; every point keeps z at 0.
	/// </summary>
	private void OnDrawGizmosSelected()
    {
        Vector3 v; v.z = 0.0f;
        Vector3 v2; v2.z = 0.0f;
        if (this.hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
            v.x = base.transform.position.x + this.hbWeakpoint.left;
            v2.x = base.transform.position.x + this.hbWeakpoint.right;
            v.y = base.transform.position.y + this.hbWeakpoint.top;
            v2.y = base.transform.position.y + this.hbWeakpoint.top;
            Gizmos.DrawLine(v, v2);
            v.x = base.transform.position.x + this.hbWeakpoint.left;
            v2.x = base.transform.position.x + this.hbWeakpoint.right;
            v.y = base.transform.position.y + this.hbWeakpoint.bottom;
            v2.y = base.transform.position.y + this.hbWeakpoint.bottom;
            Gizmos.DrawLine(v, v2);
            v.x = base.transform.position.x + this.hbWeakpoint.left;
            v2.x = base.transform.position.x + this.hbWeakpoint.left;
            v.y = base.transform.position.y + this.hbWeakpoint.top;
            v2.y = base.transform.position.y + this.hbWeakpoint.bottom;
            Gizmos.DrawLine(v, v2);
            v.x = base.transform.position.x + this.hbWeakpoint.right;
            v2.x = base.transform.position.x + this.hbWeakpoint.right;
            v.y = base.transform.position.y + this.hbWeakpoint.top;
            v2.y = base.transform.position.y + this.hbWeakpoint.bottom;
            Gizmos.DrawLine(v, v2);
        }
    }

    private void Start()
    {
        state = State_Default;
        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();
        base.Start();
        // objectID takes the id returned by registering this object's type name.
        Turretus.classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = Turretus.classID;
    }

    private void Update()
    {
        // Invincibility counts down in deltaTime units; it is set to 20 when the turret is killed.
        if (this.invincibility > 0f)
        {
            this.invincibility -= FPStage.deltaTime;
        }
        if (state != null)
        {
            state();
        }
        // Mirrors the sprite through scale.x: -1 when facing left, +1 for any other direction.
        if (this.direction == FPDirection.FACING_LEFT)
        {
            this.scale.x = -1f;
            return;
        }
        this.scale.x = 1f;
    }

    /// <summary>
    /// Turns DamageCheck's result into a reaction; any result other than DAMAGED, KILLED or FROZEN
    /// does nothing.
    /// </summary>
    private void InteractWithObjects()
    {
        int damageResult = this.DamageCheck();
        if (damageResult == DAMAGED)
        {
            this.flashTime = 2f;
            return;
        }
        if (damageResult == KILLED)
        {
            this.flashTime = 2f;
            FPAudio.PlaySfx(sfxKO);
            // From here Update runs State_Death, which no longer calls this method but makes its
            // own DamageCheck.
            state = State_Death;
            this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
            this.invincibility = 20f;
            return;
        }
        if (damageResult != FROZEN)
        {
            return;
        }
        // A freeze resets health to 1 and stops the animator; State_Frozen then builds the ice
        // block.
        this.health = 1f;
        state = State_Frozen;
        animator.speed = 0f;
    }
	
    /// <summary>
    /// The flash material is applied once when flashTime is first positive, and the default
    /// material returns on the first call after it runs out; flashing keeps the material from being
    /// reassigned every frame. The parent Renderer is looked up again on each call and the swap is
    /// skipped if none is found, though the material is set on the render reference cached in
    /// Start.
    /// </summary>
    private void ShaderUpdate()
    {
        if (this != null)
        {
            if (this.flashTime > 0f && GetComponentInParent<Renderer>() != null)
            {
                this.flashTime -= FPStage.deltaTime;
                if (!this.flashing)
                {
                    this.render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    this.flashing = true;
                    return;
                }
            }
            else if (this.flashing && GetComponentInParent<Renderer>() != null)
            {
                this.render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                this.flashing = false;
            }
        }
    }

    private void State_Default()
    {
        FPPlayer fpplayer = FPStage.FindNearestPlayer(this, 10000f);
        if (fpplayer != null)
        {
            // A player at exactly the same x makes the turret face right.
            if (fpplayer.position.x < position.x)
            {
                this.direction = FPDirection.FACING_LEFT;
            }
            else
            {
                this.direction = FPDirection.FACING_RIGHT;
            }
        }
        // shootTimer starts at 40, so the first shot cycle begins after 60 more units of
        // deltaTime; later cycles wait the full 100, because the timer is reset to 0 on each
        // switch.
        this.shootTimer += FPStage.deltaTime;
        if (this.shootTimer > 100f)
        {
            this.shootTimer = 0f;
            this.hasShot = false;
            this.animator.Play("Shooting");
            state = State_Shooting;
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
    }

    /// <summary>
    /// The timer was reset to 0 on entry: the projectile spawns once the timer passes 22.5, hasShot
    /// stops repeats, and past 45 the state returns to default.
    /// </summary>
    private void State_Shooting()
    {
        this.shootTimer += FPStage.deltaTime;
        if (!this.hasShot && this.shootTimer > 22.5f)
        {
            // Spawned 16 above the turret, then moved 32 along the facing. At default settings, a
            // turret at (100,50) facing left gives a projectile at (68,66) with velocity (-7,6).
            ProjectileBasic projectileBasic = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, this.position.x, this.position.y + 16f);
            projectileBasic.animatorController = this.projectileAnimator;
            projectileBasic.animator = projectileBasic.GetComponent<Animator>();
            projectileBasic.animator.runtimeAnimatorController = projectileBasic.animatorController;
            projectileBasic.direction = this.direction;
            projectileBasic.angle = 0f;
            projectileBasic.velocity.y = this.shotVelocityY;
            projectileBasic.explodeType = FPExplodeType.EXPLOSION;
            projectileBasic.sfxExplode = this.sfxProjectileHit;
            projectileBasic.parentObject = this;
            projectileBasic.faction = this.faction;
            if (this.direction == FPDirection.FACING_LEFT)
            {
                projectileBasic.position.x -= 32f;
                projectileBasic.velocity.x = -this.shotVelocityX;
            }
            else
            {
                projectileBasic.position.x += 32f;
                projectileBasic.velocity.x = this.shotVelocityX;
            }
            FPAudio.PlaySfx(this.sfxShoot);
            this.hasShot = true;
        }
        if (this.shootTimer > 45f)
        {
            this.shootTimer = 0f;
            this.animator.Play("Default");
            state = State_Default;
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
    }

    /// <summary>
    /// The ice block sprites are created once, guarded by frozen, and only while freezeTimer is
    /// positive; the only state change made here comes through InteractWithObjects.
    /// </summary>
    private void State_Frozen()
    {
        if (!this.frozen && this.freezeTimer > 0f)
        {
            this.iceBlockBack = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            this.iceBlockBack.parentObject = this;
            this.iceBlockBack.yOffset = 6f;
            this.iceBlock = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            this.iceBlock.parentObject = this;
            this.iceBlock.yOffset = 6f;
            this.iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;
            this.frozen = true;
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
    }

    private void State_Death()
    {
        // Gravity of 0.3 per deltaTime unit is applied before position is integrated, so the body
        // falls in an accelerating arc from its current velocity.
        this.velocity.y = this.velocity.y - 0.3f * FPStage.deltaTime;
        this.position.x = this.position.x + this.velocity.x * FPStage.deltaTime;
        this.position.y = this.position.y + this.velocity.y * FPStage.deltaTime;
        this.angle -= this.deathSpinSpeed;
        // Hits still register during the fall: another KILLED only flashes and clears frozen,
        // while FROZEN sends the body back to State_Frozen.
        int damageResult = this.DamageCheck();
        if (damageResult == KILLED)
        {
            this.flashTime = 2f;
            FPAudio.PlaySfx(this.sfxKO);
            this.frozen = false;
        }
        else if (damageResult == FROZEN)
        {
            this.health = 1f;
            state = State_Frozen;
            this.animator.speed = 0f;
        }
        if (FPCollision.CheckTerrainCircle(this, 24f))
        {
            // Shuffle: each slot swaps with a random slot at or after it (integer Random.Range
            // excludes the maximum), so each debris index gets a random sprite.
            for (int i = 0; i < this.debrisSprites.Length; i++)
            {
                Sprite sprite = this.debrisSprites[i];
                int randomIndex = UnityEngine.Random.Range(i, this.debrisSprites.Length);
                this.debrisSprites[i] = this.debrisSprites[randomIndex];
                this.debrisSprites[randomIndex] = sprite;
            }
            for (int j = 0; j < this.debrisSprites.Length; j++)
            {
                this.Action_Debris(j);
            }
            // The released item keeps 20% of the horizontal speed, so vx 10 becomes 2, and is
            // thrown upward at 5.
            ItemCore itemCore = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, this.position.x, this.position.y);
            itemCore.state = itemCore.State_Released;
            itemCore.velocity.x = this.velocity.x * 0.2f;
            itemCore.velocity.y = 5f;
            FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(this.sfxExplode);
        }
        this.ShaderUpdate();
    }

    /// <summary>
    /// Horizontal speed fans the pieces out by index. With 4 sprites, ((index+0.5)*16/4)-8 gives
    /// -6, -2, 2 and 6, plus a random -8..8. Vertical speed is a random 8..20 minus 0.75 of |vx|,
    /// so pieces thrown wider rise less; vx 6 gives vy 3.5..15.5. This method is only called from
    /// the loop over debrisSprites, so an empty array never reaches the division.
    /// </summary>
    private void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y);
        debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + ((float)sprite + 0.5f) * (16f / (float)this.debrisSprites.Length);
        debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = this.debrisSprites[sprite];
        debris.playSound = true;
    }
	
	/// <summary>
	/// Static type id that Start fills in from FPStage registration; it holds the most recent
	/// registration.
	/// </summary>
	public static int classID;
	/// <summary>
	/// Remaining flash time in deltaTime units; set to 2 on every damage, kill or repeat kill.
	/// </summary>
	private float flashTime;

	/// <summary>
	/// True while the flash material is on, so ShaderUpdate changes materials only when the state
	/// changes.
	/// </summary>
	private bool flashing;

	/// <summary>
	/// Set once the single projectile of a shooting cycle has spawned; cleared when a new cycle
	/// begins.
	/// </summary>
	private bool hasShot;
	[HideInInspector]
	public Animator animator;
	/// <summary>
	/// Animator controller given to every projectile this turret fires.
	/// </summary>
	[Header("Turretus Settings")]
	public RuntimeAnimatorController projectileAnimator;
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	private Renderer render;

	/// <summary>
	/// Shared by State_Default and State_Shooting; it starts at 40 so the first cycle fires sooner.
	/// </summary>
	private float shootTimer = 40f;
	/// <summary>
	/// Size of each shot's horizontal speed, with the sign taken from the facing; the Y value is
	/// used as-is, so a positive value launches the shot upward.
	/// </summary>
	public float shotVelocityX = 7;
	public float shotVelocityY = 6;
    /// <summary>
    /// One debris piece is spawned per entry on death; the array is shuffled in place each time.
    /// </summary>
    [Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
}
