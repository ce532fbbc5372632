/*
 * A ground enemy whose behaviour is a state delegate that Update calls each frame once stage
 * objects are registered. It idles until a player comes near or it has invincibility left. It then
 * walks toward the nearest player, enters State_Attack (with a warning marker) when a player is
 * inside detectRange and attackDelay has elapsed, and jumps when it meets a wall. States other
 * than Death and Hide route DamageCheck results through InteractWithObjects into flashing,
 * freezing or a falling death; on landing the death scatters debris and hides the body until
 * RespawnCheck restores the values saved in Start. Update also tracks crossings of a water
 * surface, which halves fall acceleration while submerged.
 */
using System;
using System.Linq;
using UnityEngine;
using FP;

public class RifleTrooper : FPBase360Enemy
{
  #region Object properties
  /// <summary>
  /// Shared by every instance; assigned from FPStage.RegisterObjectType in Start and copied into
  /// objectID.
  /// </summary>
  public static int classID;
  [HideInInspector] public Animator animator;

  [Header("RifleTrooper Settings")]
  public bool lineOfSight;
  /// <summary>
  /// Half-width and half-height of the box in which a player triggers an attack; the gizmo draws it
  /// at twice these values.
  /// </summary>
  public Vector2 detectRange;
  /// <summary>
  /// When null, Update skips all water tracking.
  /// </summary>
  public FPWaterSurface targetWaterSurface;
  /// <summary>
  /// Tested against each player's hbTouch only while in State_Attack.
  /// </summary>
  public FPHitBox hbAttack;
  public float walkSpeed;
  public float runSpeed;
  /// <summary>
  /// Cycles 1, 2, 1, 2 as each attack starts.
  /// </summary>
  private int nextAttack = 1;
  /// <summary>
  /// Compared with genericTimer, which grows by FPStage.deltaTime per frame in State_Walk.
  /// </summary>
  public float attackDelay;
  /// <summary>
  /// Only x is read, with its sign chosen by direction; the vertical launch in State_Walk is a
  /// fixed 9.
  /// </summary>
  public Vector2 jumpVelocity;
  public float jumpHeightVariation;
  /// <summary>
  /// When false, RespawnCheck does nothing, so a destroyed trooper stays in State_Hide.
  /// </summary>
  public bool respawnEnabled;
  public RuntimeAnimatorController projectileAnimator;

  /// <summary>
  /// Reused by Walk as the attack cooldown, by Attack as its minimum duration and by Jump; each
  /// transition resets it.
  /// </summary>
  private float genericTimer;
  /// <summary>
  /// Flipped in Update when position.y crosses the water surface; it selects the halved gravity in
  /// every manual fall.
  /// </summary>
  private bool inWater;
  private bool targetPlayer;

  private Renderer render;

  // respawning
  private Vector2 start;
  /// <summary>
  /// Spawn direction, angle and health are captured in Start and restored by RespawnCheck.
  /// </summary>
  private FPDirection startDirection;
  private float startAngle;
  private float startHealth;

  /// <summary>
  /// Set to 2 on any damage; ShaderUpdate counts it down and shows the flash material while it is
  /// positive.
  /// </summary>
  private float flashTime;
  /// <summary>
  /// Tracks whether the flash material is applied, so the material is swapped only on entering or
  /// leaving a flash.
  /// </summary>
  private bool flashing;

  [Header("Sfx Settings")]
  public AudioClip sfxShoot;
  public AudioClip sfxKO;
  public AudioClip sfxExplode;

  /// <summary>
  /// Set while the trooper is outside the camera's activation margin; a respawn needs this flag
  /// plus a later check that finds it back inside.
  /// </summary>
  private bool readyToReset;

  /// <summary>
  /// Shuffled in place on each death, so its order changes between deaths; its length sets both the
  /// debris count and the spread per piece.
  /// </summary>
  [Header("Debris Sprites")]
  public Sprite[] debrisSprites = new Sprite[4];
  #endregion

  /// <summary>
  /// Draws each visible hitbox as a rectangle offset from the transform (weakpoint red, attack
  /// orange, block green), then the detection box in white.
  /// </summary>
  private void OnDrawGizmosSelected()
  {
    Vector3 a = new Vector3();
    a.z = 0.0f;
    Vector3 b = new Vector3();
    b.z = 0.0f;

    if(hbWeakpoint.visible)
    {
      Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
      a.x = transform.position.x + hbWeakpoint.left;
      b.x = transform.position.x + hbWeakpoint.right;
      a.y = transform.position.y + hbWeakpoint.top;
      b.y = transform.position.y + hbWeakpoint.top;
      Gizmos.DrawLine(a, b);
      a.x = transform.position.x + hbWeakpoint.left;
      b.x = transform.position.x + hbWeakpoint.right;
      a.y = transform.position.y + hbWeakpoint.bottom;
      b.y = transform.position.y + hbWeakpoint.bottom;
      Gizmos.DrawLine(a, b);
      a.x = transform.position.x + hbWeakpoint.left;
      b.x = transform.position.x + hbWeakpoint.left;
      a.y = transform.position.y + hbWeakpoint.top;
      b.y = transform.position.y + hbWeakpoint.bottom;
      Gizmos.DrawLine(a, b);
      a.x = transform.position.x + hbWeakpoint.right;
      b.x = transform.position.x + hbWeakpoint.right;
      a.y = transform.position.y + hbWeakpoint.top;
      b.y = transform.position.y + hbWeakpoint.bottom;
      Gizmos.DrawLine(a, b);
    }

    if(hbAttack.visible)
    {
      Gizmos.color = new Color(1.0f, 0.5f, 0.0f, 1.0f);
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

    if(hbBlock.visible)
    {
      Gizmos.color = new Color(0.0f, 0.75f, 0.0f, 1.0f);
      a.x = transform.position.x + hbBlock.left;
      b.x = transform.position.x + hbBlock.right;
      a.y = transform.position.y + hbBlock.top;
      b.y = transform.position.y + hbBlock.top;
      Gizmos.DrawLine(a, b);
      a.x = transform.position.x + hbBlock.left;
      b.x = transform.position.x + hbBlock.right;
      a.y = transform.position.y + hbBlock.bottom;
      b.y = transform.position.y + hbBlock.bottom;
      Gizmos.DrawLine(a, b);
      a.x = transform.position.x + hbBlock.left;
      b.x = transform.position.x + hbBlock.left;
      a.y = transform.position.y + hbBlock.top;
      b.y = transform.position.y + hbBlock.bottom;
      Gizmos.DrawLine(a, b);
      a.x = transform.position.x + hbBlock.right;
      b.x = transform.position.x + hbBlock.right;
      a.y = transform.position.y + hbBlock.top;
      b.y = transform.position.y + hbBlock.bottom;
      Gizmos.DrawLine(a, b);
    }

    Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    Vector3 vectorPos = new Vector3();
    Vector3 vectorSiz = new Vector3();
    vectorPos.z = 0.0f;
    vectorSiz.z = 1.0f;
    // Doubled because detectRange is a half-extent, matching the plus-or-minus checks in
    // State_Walk.
    vectorSiz.y = detectRange.y * 2.0f;
    vectorSiz.x = detectRange.x * 2.0f;
    vectorPos.y = transform.position.y;
    vectorPos.x = transform.position.x;
    Gizmos.DrawWireCube(vectorPos, vectorSiz);
  }

  /// <summary>
  /// Spawn health, position and direction are recorded before base.Start runs; type registration
  /// follows afterwards.
  /// </summary>
  private void Start()
  {
    startHealth = health;
    start.x = transform.position.x;
    start.y = transform.position.y;
    startDirection = direction;
    startAngle = startAngle;

    state = State_Default;
    animator = GetComponent<Animator>();
    render = GetComponentInParent<Renderer>();

    base.Start();

    classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
    objectID = classID;
  }

  private void Update()
  {
    // Counts down in every state, so the 20 set on death also expires.
    if(invincibility > 0.0f) { invincibility -= FPStage.deltaTime; }

    // update state
    if(FPStage.objectsRegistered)
    {
      // No state runs until FPStage.objectsRegistered, so the trooper stays still before then.
      if(state != null) state();
    }

    // A negative x scale mirrors the sprite to face left.
    if(direction == FPDirection.FACING_LEFT) { scale.x =  -1; }
    else { scale.x =  1; }

    // water platform
    if(targetWaterSurface != null)
    {
      // The surface's y is the boundary. Rising above it splashes at -24; sinking below splashes
      // at +24 and zeroes velocity.y, so the fall restarts from rest under water gravity.
      if(inWater)
      {
        if(position.y > targetWaterSurface.transform.position.y)
        {
          inWater = false;
          targetWaterSurface.CreateSplash(position.x, -24.0f);
          FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
        }
      }
      else if(position.y < targetWaterSurface.transform.position.y - 0.0f)
      {
        inWater = true;
        targetWaterSurface.CreateSplash(position.x, 24.0f);
        FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
        velocity.y = 0.0f;
      }
    }
  }

  /// <summary>
  /// Acts on the DamageCheck result. DAMAGED only flashes. KILLED plays the destroyed animation and
  /// sound, switches to State_Death, stays always active so the fall keeps updating, and sets a
  /// long invincibility. FROZEN sets health to 1, enters State_Frozen and pauses the animator.
  /// </summary>
  private void InteractWithObjects()
  {
    int damageCheck = DamageCheck();

    if(damageCheck == DAMAGED)
    {
      flashTime = 2.0f;
    }
    else if(damageCheck == KILLED)
    {
      flashTime = 2.0f;
      animator.Play("Destroyed");
      FPAudio.PlaySfx(sfxKO);
      state = State_Death;
      activationMode = FPActivationMode.ALWAYS_ACTIVE;
      invincibility = 20.0f;
    }
    else if(damageCheck == FROZEN)
    {
      health = 1.0f;
      state = State_Frozen;
      animator.speed = 0.0f;
    }
  }

  /// <summary>
  /// While flashTime is positive it counts down and applies the flash material once; after that it
  /// restores the default material once. Each branch also requires a Renderer found in the parent
  /// chain.
  /// </summary>
  private void ShaderUpdate()
  {
    if(this != null)
    {
      if(flashTime > 0.0f && GetComponentInParent<Renderer>() != null)
      {
        flashTime -= FPStage.deltaTime;

        if(!flashing)
        {
          render.material = FPResources.material[FPResources.MATERIAL_FLASH];
          flashing = true;
        }
      }
      else if(flashing && GetComponentInParent<Renderer>() != null)
      {
        render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
        flashing = false;
      }
    }
  }

  /// <summary>
  /// Faces the nearest player within 10000. A player at exactly the same x counts as to the right.
  /// Direction is left unchanged while frozen.
  /// </summary>
  private void Pursue()
  {
    if(!frozen)
    {
      FPPlayer player = FPStage.FindNearestPlayer(this, 10000.0f);

      if(player != null)
      {
        if(player.position.x < position.x) { direction = FPDirection.FACING_LEFT; }
        else { direction = FPDirection.FACING_RIGHT; }
      }
    }
  }

  /// <summary>
  /// Switches to State_Walk at once if invincibility remains. Otherwise it waits for a player
  /// within 800 horizontally and between 100 below and 200 above.
  /// </summary>
  private void State_Default()
  {
    InteractWithObjects();
    ShaderUpdate();

    if(invincibility > 0.0f)
    {
      state = State_Walk;
    }
    else
    {
      FPBaseObject go = null;
      while(FPStage.ForEach(FPPlayer.classID, ref go))
      {
        if(go.position.x < position.x + 800 && go.position.x > position.x - 800)
        {
          if(go.position.y < position.y + 200 && go.position.y > position.y - 100)
          {
            state = State_Walk;
            return;
          }
        }
      }
    }
  }

  private void State_Walk()
  {
    InteractWithObjects();
    ShaderUpdate();

    // read terrain
    Process360Movement();
    angle = groundAngle;

    Pursue();

    // Accelerates by 0.35 per deltaTime toward runSpeed in the facing direction. Speed carried the
    // other way is first slowed through zero, so a turn does not reverse it instantly.
    if(direction == FPDirection.FACING_LEFT) { groundVel = Mathf.Max(groundVel  - 0.35f * FPStage.deltaTime, -runSpeed); }
    else { groundVel = Mathf.Min(groundVel + 0.35f * FPStage.deltaTime, runSpeed); }

    // Below a speed of 3 the walk animation plays; otherwise the run animation plays at normal
    // speed.
    if(Mathf.Abs(groundVel) < 3.0f)
    {
      animator.Play("Walking");
      // Walk animation speed follows ground speed. For example, a groundVel of 2 gives a speed of
      // 1. The magnitude is used, so moving left plays it forward too.
      animator.speed = Mathf.Abs(groundVel) * 0.5f;
    }
    else
    {
      animator.Play("Running");
      animator.speed = 1.0f;
    }

    // attack
    genericTimer += 1.0f * FPStage.deltaTime;
    if(genericTimer >= attackDelay)
    {
      FPBaseObject go = null;
      while(FPStage.ForEach(FPPlayer.classID, ref go))
      {
        if(go.position.x < position.x + detectRange.x && go.position.x > position.x - detectRange.x)
        {
          if(go.position.y < position.y + detectRange.y && go.position.y > position.y - detectRange.y)
          {
            Pursue();
            genericTimer = 0.0f;
            state = State_Attack;
            animator.Play("Shooting");
            animator.speed = 1.0f;

            nextAttack++;
            if(nextAttack > 2) { nextAttack = 1; }

            // create a warning
            Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
            warning.parentObject = this;
            warning.warningBoxSize.x = 64.0f;
            warning.warningBoxSize.y = 64.0f;
            warning.top = false;
            warning.left = true;
            warning.right = true;
            warning.bottom = false;
            warning.duration = 120;
            warning.snapToParent = true;
            warning.parentOffset.x = 0.0f;
            warning.parentOffset.y = 0.0f;
            // Returning skips the wall and gravity handling for this frame.
            return;
          }
        }
      }
    }

    // jump if stuck
    if(colliderWall != null)
    {
      // On a wall hit it reverses the previous ground speed and launches a jump of 9 upward with
      // jumpVelocity.x in the facing direction.
      groundVel = -prevGroundVel;
      state = State_Jump;
      animator.Play("Jumping");
      animator.speed = 1.0f;
      velocity.y = 9.0f;
      if(direction == FPDirection.FACING_LEFT) { velocity.x = -jumpVelocity.x; }
      else { velocity.x = jumpVelocity.x; }
      onGround = false;
    }
    // read terrain manually
    else if(onGround)
    {
      // Grounded frames zero velocity.y. Airborne frames integrate it by hand: from 0, one
      // deltaTime of 1 gives -0.5 in air or -0.25 in water.
      velocity.y = 0.0f;
    }
    else
    {
      position.y += velocity.y * FPStage.deltaTime;
      if(inWater) { velocity.y -= 0.25f * FPStage.deltaTime; }
      else { velocity.y -= 0.5f * FPStage.deltaTime; }
    }
  }

  /// <summary>
  /// Brakes by 0.5 per deltaTime to exactly zero from either side. It returns to walking only after
  /// the timer passes 3 and the current animation's normalized time reaches 1.
  /// </summary>
  private void State_Attack()
  {
    InteractWithObjects();
    ShaderUpdate();

    // read terrain
    Process360Movement();
    angle = groundAngle;

    // stop
    if(direction == FPDirection.FACING_RIGHT) { groundVel = Mathf.Max(groundVel - 0.5f * FPStage.deltaTime, 0.0f); }
    else { groundVel = Mathf.Min(groundVel + 0.5f * FPStage.deltaTime, 0.0f); }

    // attack
    genericTimer += 1.0f * FPStage.deltaTime;
    if(genericTimer > 3.0f)
    {
      if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
      {
        genericTimer = 0.0f;
        state = State_Walk;
      }
    }

    // Each player whose hbTouch overlaps hbAttack and whose invincibilityTime is not positive
    // takes 0.5 metal damage. It is knocked back 4 along the facing direction and 3 upward.
    FPBaseObject go = null;
    while(FPStage.ForEach(FPPlayer.classID, ref go))
    {
      FPPlayer player = (FPPlayer)go;

      if(FPCollision.CheckOOBB(this, hbAttack, go, player.hbTouch))
      {
        if(player.invincibilityTime <= 0.0f)
        {
          player.healthDamage += 0.5f;
          player.damageType = FPResources.ELEMENT_METAL;
          if(direction == FPDirection.FACING_RIGHT) { player.hurtKnockbackX = 4.0f; }
          else { player.hurtKnockbackX = -4.0f; }
          player.hurtKnockbackY = 3.0f;
          player.Action_HitSpark(this);
        }
      }
    }

    // read terrain manually
    if(onGround)
    {
      velocity.y = 0.0f;
    }
    else
    {
      position.y += velocity.y * FPStage.deltaTime;
      if(inWater) { velocity.y -= 0.25f * FPStage.deltaTime; }
      else { velocity.y -= 0.5f * FPStage.deltaTime; }
    }
  }

  /// <summary>
  /// Fires three bullets at angle - 6, angle and angle + 6 degrees, spawned 32 ahead and 6 across
  /// the body angle. At angle 0 facing right they start at (x+32, y+6) with speed 20. Facing left
  /// they start at (x-32, y+6) with both velocity components negated.
  /// </summary>
  public void Action_Shoot()
  {
    float horizontalOffset = 6.0f;
    for(int i = 0; i < 3; i++)
    {
      float tempAngle = angle - 6.0f + i * 6.0f;
      ProjectileBasic bullet;

      if(direction == FPDirection.FACING_RIGHT)
      {
        bullet = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + 32.0f * Mathf.Cos(Mathf.Deg2Rad * angle) + horizontalOffset * Mathf.Sin(Mathf.Deg2Rad * angle), position.y + horizontalOffset * Mathf.Cos(Mathf.Deg2Rad * angle) + 32.0f * Mathf.Sin(Mathf.Deg2Rad * angle));
        bullet.velocity.x = Mathf.Cos(Mathf.Deg2Rad * tempAngle) * 20.0f;
        bullet.velocity.y = Mathf.Sin(Mathf.Deg2Rad * tempAngle) * 20.0f;
      }
      else
      {
        bullet = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x -32.0f * Mathf.Cos(Mathf.Deg2Rad * angle) + horizontalOffset * Mathf.Sin(Mathf.Deg2Rad * angle), position.y + horizontalOffset * Mathf.Cos(Mathf.Deg2Rad * angle) - 32.0f * Mathf.Sin(Mathf.Deg2Rad * angle));
        bullet.velocity.x = Mathf.Cos(Mathf.Deg2Rad * tempAngle) * -20.0f;
        bullet.velocity.y = Mathf.Sin(Mathf.Deg2Rad * tempAngle) * -20.0f;
      }
      // Each bullet gets projectileAnimator, the trooper's direction and faction, and this trooper
      // as its parent.
      bullet.animatorController = projectileAnimator;
      bullet.animator = bullet.GetComponent<Animator>();
      bullet.animator.runtimeAnimatorController = bullet.animatorController;
      bullet.direction = direction;
      bullet.angle = tempAngle;
      bullet.explodeType = FPExplodeType.WHITEBURST;
      bullet.sfxExplode = null;
      bullet.parentObject = this;
      bullet.faction = faction;
    }

    FPAudio.PlaySfx(sfxShoot);
  }

  /// <summary>
  /// Opens the weakpoint while airborne and holds groundVel at 0. On landing it restarts the
  /// Landing animation from its first frame, returns to walking and aligns to the ground angle.
  /// </summary>
  private void State_Jump()
  {
    hbWeakpoint.enabled = true;

    InteractWithObjects();
    ShaderUpdate();
    genericTimer += 1.0f * FPStage.deltaTime;

    Process360Movement();
    groundVel = 0.0f;

    if(onGround)
    {
      genericTimer = 0.0f;
      velocity.y = 0.0f;
      animator.Play("Landing", -1, 0.0f);
      state = State_Walk;
      angle = groundAngle;
    }
    // manual movement
    else
    {
      position.y += velocity.y * FPStage.deltaTime;
      // Fall acceleration is 0.1875 in water and 0.375 in air.
      if(inWater) { velocity.y -= 0.5f * 0.375f * FPStage.deltaTime; }
      else { velocity.y -= 0.75f * 0.5f * FPStage.deltaTime; }
    }
  }

  /// <summary>
  /// Builds the front and back ice blocks once, when not yet frozen and freezeTimer is positive;
  /// the back block is sorted at -2.
  /// </summary>
  private void State_Frozen()
  {
    if(frozen == false && freezeTimer > 0.0f)
    {
      // create ice block
      iceBlockBack = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
      iceBlockBack.parentObject = this;
      iceBlockBack.yOffset = 6.0f;
      iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;
      iceBlock = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
      iceBlock.parentObject = this;
      iceBlock.yOffset = 6.0f;
      frozen = true;
    }

    InteractWithObjects();
    ShaderUpdate();
  }

  /// <summary>
  /// Falls under 0.3 gravity using its own velocity while still running DamageCheck. A further kill
  /// replays the flash and sound and clears frozen; a freeze moves it to State_Frozen. Terrain
  /// within radius 24 triggers the breakup.
  /// </summary>
  private void State_Death()
  {
    animator.Play("KO");

    velocity.y -= 0.3f * FPStage.deltaTime;

    position.x += velocity.x * FPStage.deltaTime;
    position.y += velocity.y * FPStage.deltaTime;

    int damageCheck = DamageCheck();

    if(damageCheck == KILLED)
    {
      flashTime = 2.0f;
      FPAudio.PlaySfx(sfxKO);
      frozen = false;
    }
    else if(damageCheck == FROZEN)
    {
      health = 1.0f;
      state = State_Frozen;
      animator.speed = 0.0f;
    }

    // hit ground
    if(FP.FPCollision.CheckTerrainCircle(this, 24.0f))
    {
      // Fisher-Yates shuffle: the integer Random.Range excludes its maximum, so each slot swaps
      // with itself or a later slot.
      for(int i = 0; i < debrisSprites.Length; i++)
      {
        Sprite swapSprite = debrisSprites[i];
        int swapIndex = UnityEngine.Random.Range(i, debrisSprites.Length);

        debrisSprites[i] = debrisSprites[swapIndex];
        debrisSprites[swapIndex] = swapSprite;
      }

      for(int i = 0; i < debrisSprites.Length; i++)
      {
        Action_Debris(i);
      }


      // Spawns an eyeball Shade and an explosion, then hides instead of being destroyed, so
      // RespawnCheck can bring it back.
      Shade eyeball = (Shade)FPStage.CreateStageObject(Shade.classID, position.x, position.y);
      eyeball.isEyeball = true;

      FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

      state = State_Hide;

      FPAudio.PlaySfx(sfxExplode);
    }

    ShaderUpdate();
  }

  /// <summary>
  /// Holds the Hide animation and does nothing else until RespawnCheck resets it.
  /// </summary>
  private void State_Hide()
  {
    animator.Play("Hide");

    RespawnCheck();
  }

  /// <summary>
  /// Keeps screen shake at 10 or more. Each slot gets a base horizontal speed of (sprite + 0.5) *
  /// 16 / Length - 8, plus up to 8 either way; with 4 sprites the bases are -6, -2, 2 and 6. Upward
  /// speed of 8 to 20 is reduced by 0.75 times the horizontal magnitude.
  /// </summary>
  private void Action_Debris(int sprite)
  {
    // shake
    FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);

    // make debris
    Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
    debris.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
    debris.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
    debris.gravityStrength = -0.7f;
    debris.debrisSprite = debrisSprites[sprite];
    debris.playSound = true;
  }

  private void Action_PlaySound(AudioClip a)
  {
    FPAudio.PlaySfx(a);
  }

  /// <summary>
  /// The test area is the camera rectangle widened by activationRange minus 40 on each side; with
  /// left 0 and activationRange.x 200, any x below -160 is outside. Being outside arms the flag; a
  /// later check inside restores the spawn state and walks again.
  /// </summary>
  private void RespawnCheck()
  {
    if(respawnEnabled)
    {
      float stageLeft = FPCamera.stageCamera.left;
      float stageRight = FPCamera.stageCamera.right;
      float stageTop = FPCamera.stageCamera.top;
      float stageBottom = FPCamera.stageCamera.bottom;

      if
      (
        position.x < stageLeft - activationRange.x + 40.0f ||
        position.x > stageRight + activationRange.x - 40.0f ||
        position.y > stageTop + activationRange.y - 40.0f ||
        position.y < stageBottom - activationRange.y + 40.0f
      )
      {
        readyToReset = true;
      }
      else if(readyToReset)
      {
        readyToReset = false;

        position.x = start.x;
        position.y = start.y;
        velocity.x = 0.0f;
        velocity.y = 0.0f;
        groundVel = 0.0f;
        direction = startDirection;
        angle = startAngle;
        health = startHealth;
        state = State_Walk;
      }
    }
  }
}
