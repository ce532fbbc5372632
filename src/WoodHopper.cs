/*
 * Ground enemy that hops toward the nearest player, lands, then extends a tongue sprite that hurts
 * any player it overlaps. Update runs the current State_ method only after FPStage reports its
 * objects registered, then applies gravity or, on ground, zeroes all velocity. The states run in a
 * fixed loop: Default, JumpingPt1, JumpingPt2, Landing, Open, Shooting and back to Default, and
 * most share genericTimer, which each change of state resets. Every state calls
 * InteractWithObjects for damage reactions and ShaderUpdate for the hit flash, and all states
 * except Shooting move through Process360Movement. On death the body falls with terrain collision
 * off until it touches ground, then bursts into debris and an item.
 */
using System;
using UnityEngine;

public class WoodHopper : FPBase360Enemy
{
    public WoodHopper()
    {
    }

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

    /// <summary>
    /// tongueSprite starts as an inspector reference and is replaced by a new instance parented to
    /// this object; the states and the kill reaction all work on that instance.
    /// </summary>
    private void Start()
    {
        state = State_Default;
        tongueSprite = UnityEngine.Object.Instantiate<FPChildSprite>(tongueSprite);
        tongueSprite.parentObject = this;
        animator = GetComponent<Animator>();
        base.Start();
        WoodHopper.classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = WoodHopper.classID;
    }

    private void Update()
    {
        if (this.invincibility > 0f)
        {
            this.invincibility -= FPStage.deltaTime;
        }
        // Nothing in the state machine runs until FPStage has registered its objects.
        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }
        if (this.direction == FPDirection.FACING_LEFT)
        {
            this.scale.x = -1f;
        }
        else
        {
            this.scale.x = 1f;
        }
        // On ground all motion is zeroed after the state has run. In the air, gravity of 0.375 per
        // deltaTime unit is applied and falling speed is capped at 24.
        if (this.onGround)
        {
            this.velocity.x = 0f;
            this.groundVel = 0f;
            this.velocity.y = 0f;
            return;
        }
        this.velocity.y = this.velocity.y - 0.375f * FPStage.deltaTime;
        if (this.velocity.y < -24f)
        {
            this.velocity.y = -24f;
        }
    }

    /// <summary>
    /// Besides flashing, a kill plays Destroyed, destroys the tongue instance and clears onGround
    /// so the death movement starts airborne.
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
            FPAudio.PlaySfx(this.sfxKO);
            this.animator.Play("Destroyed");
            Destroy(this.tongueSprite.gameObject);
            this.onGround = false;
            state = State_Death;
            this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
            this.invincibility = 20f;
            return;
        }
        if (damageResult != FROZEN)
        {
            return;
        }
        this.health = 1f;
        state = State_Frozen;
        this.animator.speed = 0f;
    }

    /// <summary>
    /// Swaps to the flash material once while flashTime is positive and back to default once it
    /// expires. The parent Renderer is fetched on each swap.
    /// </summary>
    private void ShaderUpdate()
    {
        if (this != null)
        {
            if (this.flashTime > 0f)
            {
                this.flashTime -= FPStage.deltaTime;
                if (!this.flashing)
                {
                    base.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    this.flashing = true;
                    return;
                }
            }
            else if (this.flashing)
            {
                base.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                this.flashing = false;
            }
        }
    }

    /// <summary>
    /// Changes direction only when a player is found within 10000; a player at the same x makes the
    /// hopper face right.
    /// </summary>
    private void LookAtPlayer()
    {
        FPPlayer fpplayer = FPStage.FindNearestPlayer(this, 10000f);
        if (fpplayer != null)
        {
            if (fpplayer.position.x < position.x)
            {
                this.direction = FPDirection.FACING_LEFT;
                return;
            }
            this.direction = FPDirection.FACING_RIGHT;
        }
    }

    private void State_Default()
    {
        // genericTimer starts at 50, so the first frame already passes 30 and the hopper jumps at
        // once; later waits last the full 30 units. The tongue is hidden on every frame of this
        // state.
        this.genericTimer += FPStage.deltaTime;
        this.tongueSprite.childSprite.enabled = false;
        if (this.genericTimer > 30f)
        {
            this.genericTimer = 0f;
            this.LookAtPlayer();
            this.animator.Play("Jumping");
            state = State_JumpingPt1;
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
        base.Process360Movement();
    }

    private void State_JumpingPt1()
    {
        this.genericTimer += FPStage.deltaTime;
        // After 15 units of crouching it launches with vy 12 and vx ±5 by facing. onGround is
        // cleared so Update's ground branch does not zero the launch velocity.
        if (this.genericTimer > 15f)
        {
            this.genericTimer = 0f;
            this.velocity.y = 12f;
            if (this.direction == FPDirection.FACING_LEFT)
            {
                this.velocity.x = -5f;
            }
            else if (this.direction == FPDirection.FACING_RIGHT)
            {
                this.velocity.x = 5f;
            }
            this.onGround = false;
            state = State_JumpingPt2;
            FPAudio.PlaySfx(this.sfxJump);
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
        base.Process360Movement();
    }

    private void State_JumpingPt2()
    {
        // While airborne, each frame takes another 0.5 off vy on top of Update's gravity, and the
        // Jumping animation is held on its last frame (normalized time 1).
        if (this.onGround)
        {
            this.genericTimer = 0f;
            this.animator.Play("Landing");
            state = State_Landing;
            FPAudio.PlaySfx(this.sfxLand);
        }
        else
        {
            this.velocity.y -= 0.5f;
            this.animator.Play("Jumping", -1, 1f);
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
        base.Process360Movement();
    }

    private void State_Landing()
    {
        // Waits 20 units after landing, then turns toward the player again so the tongue points to
        // the player's current side.
        this.genericTimer += FPStage.deltaTime;
        if (this.genericTimer > 20f)
        {
            this.genericTimer = 0f;
            this.hasShot = false;
            this.animator.Play("Open");
            this.LookAtPlayer();
            state = State_Open;
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
        base.Process360Movement();
    }

    private void State_Open()
    {
        this.genericTimer += FPStage.deltaTime;
        // The tongue is shown at zero scale, tongueScale starts at 10, and genericTimer is 0 for
        // the hold phase of State_Shooting. The tongue and useScaling stay this way until
        // State_Shooting ends.
        if (this.genericTimer > 18f)
        {
            this.genericTimer = 0f;
            this.animator.Play("Shooting");
            this.tongueSprite.childSprite.enabled = true;
            this.tongueSprite.childSprite.sprite = this.tongueSpriteFrames[0];
            this.tongueSprite.transform.localScale = new Vector3(0f, 0f, 0f);
            this.tongueScale = 10f;
            state = State_Shooting;
            this.useScaling = false;
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
        base.Process360Movement();
    }

    /// <summary>
    /// Three phases, chosen by hasShot and genericTimer. First, extend: tongueScale grows by 20 per
    /// deltaTime unit from 10 to 160, taking 7.5 units. Then hold, while genericTimer climbs to 10.
    /// Then retract to 10 and return to Default. hbAttack.right follows tongueScale, and the
    /// sprite's x scale is tongueScale*0.0125, so 160 gives 2.0 and 10 gives 0.125. This state
    /// makes no Process360Movement call.
    /// </summary>
    private void State_Shooting()
    {
        FPBaseObject fpbaseObject = null;
        this.hbAttack.right = this.tongueScale;
        this.tongueSprite.xOffset = 18f;
        this.tongueSprite.transform.localScale = new Vector3(this.tongueScale * 0.0125f, 1f, 1f);
        if (this.direction == FPDirection.FACING_LEFT)
        {
            this.tongueSprite.angle = -10f;
        }
        else if (this.direction == FPDirection.FACING_RIGHT)
        {
            this.tongueSprite.angle = 10f;
        }
        if (!this.hasShot)
        {
            this.tongueScale += 20f * FPStage.deltaTime;
            if (this.tongueScale >= 160f)
            {
                this.hasShot = true;
                this.hbAttack.enabled = true;
                FPAudio.PlaySfx(this.sfxShoot);
            }
        }
        else if (this.hasShot && this.genericTimer < 10f)
        {
            this.genericTimer += FPStage.deltaTime;
            // Cycles through frames 0–2, moving on every 2 units of genericTimer, so
            // tongueSpriteFrames needs at least three entries.
            this.tongueSprite.childSprite.sprite = this.tongueSpriteFrames[(int)(this.genericTimer * 0.5f) % 3];
            // The body is tilted ±10 only for the overlap checks below, matching the tongue's
            // angle, and is set back to 0 after them.
            if (this.direction == FPDirection.FACING_LEFT)
            {
                this.angle = -10f;
            }
            else if (this.direction == FPDirection.FACING_RIGHT)
            {
                this.angle = 10f;
            }
            // On each frame of the hold phase, every overlapping player whose invincibilityTime
            // has run out takes 0.5 healthDamage and gets a hit spark.
            while (FPStage.ForEach(FPPlayer.classID, ref fpbaseObject))
            {
                FPPlayer fpplayer = (FPPlayer)fpbaseObject;
                if (FPCollision.CheckOOBB(this, this.hbAttack, fpbaseObject, fpplayer.hbTouch) && fpplayer.invincibilityTime <= 0f)
                {
                    fpplayer.healthDamage += 0.5f;
                    fpplayer.Action_HitSpark(this);
                }
            }
            this.angle = 0f;
        }
        else
        {
            // The hitbox is turned off as soon as retraction starts; once the scale is back to 10,
            // the settings made in State_Open are undone.
            this.hbAttack.enabled = false;
            this.tongueScale -= 20f * FPStage.deltaTime;
            this.tongueSprite.childSprite.sprite = this.tongueSpriteFrames[0];
            if (this.tongueScale <= 10f)
            {
                this.hasShot = false;
                this.animator.Play("Default");
                this.tongueSprite.childSprite.enabled = false;
                this.genericTimer = 0f;
                state = State_Default;
                this.useScaling = true;
            }
        }
        this.InteractWithObjects();
        this.ShaderUpdate();
    }

    private void State_Frozen()
    {
        // The ice sprites are created once, while freezeTimer is positive. The frozen body keeps
        // falling: each frame takes 0.5 off vy in addition to Update's gravity, and it still moves
        // through Process360Movement.
        if (!this.frozen && this.freezeTimer > 0f)
        {
            this.iceBlockBack = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            this.iceBlockBack.parentObject = this;
            this.iceBlock = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            this.iceBlock.parentObject = this;
            this.frozen = true;
        }
        this.velocity.y -= 0.5f;
        base.Process360Movement();
        this.InteractWithObjects();
        this.ShaderUpdate();
    }

    private void State_Death()
    {
        // Terrain collision is switched off for the death fall; the burst below is set off by the
        // radius-24 terrain circle check or by onGround.
        this.terrainCollision = false;
        base.Process360Movement();
        this.angle -= this.deathSpinSpeed;
        int damageResult = this.DamageCheck();
        if (damageResult == KILLED)
        {
            this.flashTime = 2f;
            FPAudio.PlaySfx(this.sfxKO);
        }
        else if (damageResult == FROZEN)
        {
            this.health = 1f;
            state = State_Frozen;
            this.animator.speed = 0f;
        }
        if (FPCollision.CheckTerrainCircle(this, 24f) || this.onGround)
        {
            // Each slot swaps with a random slot at or after it, so the order of debris sprites
            // changes with each death.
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
            // The item keeps 20% of the horizontal speed and is thrown upward at 5.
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
    /// Each piece gets a random vx of -6..6 and a vy of 4..6 plus 3 per index, so with 4 sprites
    /// the last piece starts at 13..15 upward; all share gravityStrength -0.7.
    /// </summary>
    private void Action_Debris(int sprite)
    {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y);
        debris.velocity.x = UnityEngine.Random.Range(-6f, 6f);
        debris.velocity.y = UnityEngine.Random.Range(4f, 6f) + (float)sprite * 3f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = this.debrisSprites[sprite];
    }
	
	/// <summary>
	/// Type id that Start writes from FPStage registration.
	/// </summary>
	public static int classID;
	/// <summary>
	/// Remaining flash time in deltaTime units; set to 2 on each damage or kill.
	/// </summary>
	[HideInInspector]
	private float flashTime;

	[HideInInspector]
	private bool flashing;

	/// <summary>
	/// True once the tongue is fully out; it picks between the hold and retract phases.
	/// </summary>
	[HideInInspector]
	private bool hasShot;

	[HideInInspector]
	public Animator animator;
	/// <summary>
	/// Inspector reference that Start replaces with a live instance.
	/// </summary>
	[Header("WoodHopper Settings")]
	public FPChildSprite tongueSprite;

	/// <summary>
	/// Tongue length in hitbox units, running from 10 to 160 during State_Shooting.
	/// </summary>
	private float tongueScale;

	/// <summary>
	/// Attack box whose right edge tracks tongueScale; enabled only from full extension until
	/// retraction starts.
	/// </summary>
	public FPHitBox hbAttack;
	[Header("Sfx Settings")]
	public AudioClip sfxJump;

	public AudioClip sfxLand;

	public AudioClip sfxShoot;

	public AudioClip sfxKO;

	public AudioClip sfxExplode;

	/// <summary>
	/// Timer shared by the staged waits, counting up and reset at each change of state; it starts
	/// at 50 so the first jump comes at once.
	/// </summary>
	[HideInInspector]
	private float genericTimer = 50f;
	/// <summary>
	/// Tongue animation frames: index 0 while extending and retracting, indices 0–2 while holding.
	/// </summary>
	public Sprite[] tongueSpriteFrames = new Sprite[1];
    /// <summary>
    /// One debris piece is spawned per entry on death.
    /// </summary>
    [Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
}
