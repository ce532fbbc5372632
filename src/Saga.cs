/*
 * A stationary enemy that registers its type in Start and then deactivates its object. In
 * State_Default it shows and hides itself on a 180-unit cycle taken from the shared
 * FPStage.platformTimer shifted by displayOffset, so instances with different offsets appear at
 * different times. DamageCheck results make it flash, freeze in an ice block, or fall. On landing,
 * the fall scatters shuffled debris, releases three crystals and an explosion, and destroys the
 * object.
 */
using System;
using UnityEngine;
using FP;

public class Saga : FPBaseEnemy
{
  #region Object properties
  /// <summary>
  /// Assigned from FPStage.RegisterObjectType in Start; shared by every instance and copied into
  /// objectID.
  /// </summary>
  public static int classID;

  private float flashTime;
  private bool flashing;
  private bool hasShot;

  private Animator animator;
  private SpriteRenderer spriteRenderer;
  private Renderer render;
  private BoxCollider2D boxCollider;

  [Header("Saga Settings")]
  public float displayOffset;

  [Header("Sfx Settings")]
  public AudioClip sfxKO;
  public AudioClip sfxExplode;

  [Header("Debris Sprites")]
  public Sprite[] debrisSprites = new Sprite[4];
  #endregion

  /// <summary>
  /// Draws the weakpoint hitbox in red when it is visible.
  /// </summary>
  private void OnDrawGizmosSelected()
  {
    // hitboxes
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
  }

  private void Start()
  {
    state = State_Default;
    animator = GetComponent<Animator>();
    spriteRenderer = GetComponent<SpriteRenderer>();
    render = GetComponentInParent<Renderer>();
    boxCollider = GetComponent<BoxCollider2D>();

    base.Start();

    classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
    objectID = classID;
    // Registration comes before deactivation, so classID is set even while the object is inactive.
    gameObject.SetActive(false);
  }

  private void Update()
  {
    if(invincibility > 0.0f) { invincibility -= FPStage.deltaTime; }

    // update state
    if(FPStage.objectsRegistered)
    {
      if(state != null) state();
    }
  }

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
      FPAudio.PlaySfx(sfxKO);
      state = State_Death;
      activationMode = FPActivationMode.ALWAYS_ACTIVE;
    }
    else if(damageCheck == FROZEN)
    {
      health = 1.0f;
      state = State_Frozen;
      animator.speed = 0.0f;
    }
  }

  private void ShaderUpdate()
  {
    if(this != null)
    {
      if(flashTime > 0.0f &&  GetComponentInParent<Renderer>() != null)
      {
        flashTime -= FPStage.deltaTime;

        if(!flashing)
        {
          render.material = FPResources.material[FPResources.MATERIAL_FLASH];
          flashing = true;
        }
      }
      else if(flashing &&  GetComponentInParent<Renderer>() != null)
      {
        render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
        flashing = false;
      }
    }
  }

  private void State_Default()
  {
    // Phases by the timer modulo 180. Up to 75 it is hidden with no collider; from 75 to 150 it is
    // visible and collidable; above 150 it plays Hide and is disabled once that finishes. Timer
    // 100 with offset 0 gives 100, which is visible.
    float animationTiming = (FPStage.platformTimer + displayOffset) % 180.0f;

    if(animationTiming > 150.0f)
    {
      animator.Play("Hide");
      if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
      {
        spriteRenderer.enabled = false;
        boxCollider.enabled = false;
      }
    }
    else if(animationTiming > 75.0f)
    {
      // Plays Move when the animator is not in Default or the sprite was hidden.
      if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Default") || !spriteRenderer.enabled)
      {
        animator.Play("Move");
      }
      spriteRenderer.enabled = true;
      boxCollider.enabled = true;
    }
    else
    {
      spriteRenderer.enabled = false;
      boxCollider.enabled = false;
    }

    InteractWithObjects();
    ShaderUpdate();
  }

  /// <summary>
  /// Builds one ice block scaled to 0.8 with no vertical offset; the frozen flag stops it being
  /// rebuilt.
  /// </summary>
  private void State_Frozen()
  {
    if(frozen == false && freezeTimer > 0.0f)
    {
      // create ice block
      iceBlock = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
      iceBlock.parentObject = this;
      iceBlock.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
      iceBlock.yOffset = 0.0f;
      frozen = true;
    }

    InteractWithObjects();
    ShaderUpdate();
  }

  /// <summary>
  /// Falls under 0.3 gravity using its own velocity, without a KO animation or further damage
  /// checks.
  /// </summary>
  private void State_Death()
  {
    velocity.y -= 0.3f * FPStage.deltaTime;

    position.x += velocity.x * FPStage.deltaTime;
    position.y += velocity.y * FPStage.deltaTime;

    // hit ground
    if(FP.FPCollision.CheckTerrainCircle(this, 24.0f))
    {
      // Fisher-Yates shuffle; the integer Random.Range excludes the array length.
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

      Action_ReleaseCrystals();

      FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
      // Destroyed instead of hidden, so this enemy never respawns.
      FPStage.DestroyStageObject(this);

      FPAudio.PlaySfx(sfxExplode);
    }

    ShaderUpdate();
  }

  /// <summary>
  /// Launches at 55, 90 and 125 degrees with speed 5: velocities about (2.87, 4.10), (0, 5) and
  /// (-2.87, 4.10).
  /// </summary>
  private void Action_ReleaseCrystals()
  {
    for(float angle = 55.0f; angle <= 125.0f; angle += 35.0f)
    {
      ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
      crystal.state = crystal.State_Released;
      crystal.velocity.x = Mathf.Cos(angle * Mathf.Deg2Rad) * 5.0f;
      crystal.velocity.y = Mathf.Sin(angle * Mathf.Deg2Rad) * 5.0f;
    }
  }

  /// <summary>
  /// Uses the same spread as the trooper: with 4 sprites the base horizontal speeds are -6, -2, 2
  /// and 6, each randomised by up to 8 either way. Upward speed is reduced by 0.75 times the
  /// horizontal magnitude.
  /// </summary>
  private void Action_Debris(int sprite)
  {
    // make debris
    Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
    debris.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
    debris.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
    debris.gravityStrength = -0.7f;
    debris.debrisSprite = debrisSprites[sprite];
  }

  private void Action_PlaySound(AudioClip sfx)
  {
    FPAudio.PlaySfx(sfx);
  }
}
