/*
 * Drives a flying enemy that drifts around its start point and drops rockets toward the nearest
 * player. State_Default advances two phase angles to set the position directly, then fires when
 * shootTimer passes 40, and each rocket gets a warning box. Damage moves it to State_Frozen or
 * State_Death; both keep calling DamageCheck, so it can be refrozen or re-killed mid-fall. On
 * hitting terrain while dying, it scatters shuffled debris, launches one last rocket, releases an
 * ItemCore and explodes.
 */
using UnityEngine;

public class Crowitzer : FPBaseEnemy
{
	//----------------------------------
	// Variables
	//----------------------------------
    public static int classID;
    float shootTimer;

    [Header("Crowitzer Settings")]
    public Vector2 moveRange;
    public Vector2 moveSpeed;
    public RuntimeAnimatorController projectileAnimator;
    public float shotRange;

    float flashTime;
    bool flashing;

    bool quickShot;

    Vector2 start;
    Vector2 moveOffset;

    [HideInInspector] public Animator animator;

    [Header("Sfx Settings")]
    public AudioClip sfxShoot;
    public AudioClip sfxRocketLaunch;
    public AudioClip sfxRocketHit;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    Renderer render;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    //----------------------------------
    // Methods
    //----------------------------------
    void OnDrawGizmosSelected()
    {
        // Outlines the weakpoint hitbox in dark red as four edges when it is marked visible. Then
        // it draws the movement area as a white box twice moveRange in size, centred on the
        // current transform.
        Vector3 gizmoPos_1, gizmoPos_2;
        gizmoPos_1.z = 0;
        gizmoPos_2.z = 0;

        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            gizmoPos_1.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.top;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.bottom;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.left;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.top;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);

            gizmoPos_1.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_2.x = transform.position.x + hbWeakpoint.right;
            gizmoPos_1.y = transform.position.y + hbWeakpoint.top;
            gizmoPos_2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gizmoPos_1, gizmoPos_2);
        }

        Gizmos.color = new Color(1, 1, 1, 1);
        Vector3 position, size;
        position.z = 0;
        size.z = 1;
		size.y = moveRange.y * 2;
        size.x = moveRange.x * 2;
        position.y = transform.position.y;
        position.x = transform.position.x;
        Gizmos.DrawWireCube(position, size);
    }

    void Start()
    {
        state = new FPObjectState(State_Default);

        // start anchors the oscillation, and position is recomputed from it every frame rather
        // than accumulated.
        start = new Vector2(transform.position.x, transform.position.y);

        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();

        base.Start();

        classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 0);
        objectID = classID;

        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        if (state != null)
            state();

        // The sprite is mirrored with scale.x = -1 when facing right. Facing only changes in the
        // firing block of State_Default.
        if (direction == FPDirection.FACING_RIGHT)
        {
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }
    }

    private void InteractWithObjects()
    {
        switch (DamageCheck())
        {
            case DAMAGED:
                flashTime = 2;
                break;
            // A kill switches to the falling death state, keeps the object updating with
            // ALWAYS_ACTIVE, and grants 20 units of invincibility.
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                invincibility = 20;
                break;
            // Freezing sets health to 1 and pauses the animator; State_Frozen builds the ice
            // blocks on its first frame.
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
        }
    }

    void ShaderUpdate()
    {
        if (this != null)
        {
            // The presence check uses GetComponentInParent, while the material is written through
            // the render reference cached in Start.
            if (flashTime > 0 && GetComponentInParent<Renderer>())
            {
                flashTime -= FPStage.deltaTime;
                if (!flashing)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else if (flashing && GetComponentInParent<Renderer>())
            {
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    void State_Default()
    {
		FPPlayer player;

        // Two independent phases in degrees are each wrapped below 360. With different moveSpeed
        // values the path traces a Lissajous figure within ±moveRange of start. Example:
        // moveSpeed.x of 2 completes one horizontal sweep every 180 units of deltaTime.
        moveOffset.x += moveSpeed.x * FPStage.deltaTime;
        if (moveOffset.x >= 360)
        {
            moveOffset.x -= 360;
        }

        moveOffset.y += moveSpeed.y * FPStage.deltaTime;
        if (moveOffset.y >= 360)
        {
            moveOffset.y -= 360;
        }

        position.x = start.x + (Mathf.Sin(Mathf.Deg2Rad * moveOffset.x) * moveRange.x);
        position.y = start.y + (Mathf.Sin((Mathf.Deg2Rad * moveOffset.y)) * moveRange.y);

        shootTimer += FPStage.deltaTime;

        if (shootTimer > 40)
        {
            ProjectileRocket rocket;

            rocket = (ProjectileRocket)FPStage.CreateStageObject(ProjectileRocket.classID, position.x, position.y - 24);
            player = FPStage.FindNearestPlayer(this, 10000);

            if (player != null)
            {
                if (player.position.x > position.x)
                {
                    direction = FPDirection.FACING_RIGHT;
                }
                else if (player.position.x < position.x)
                {
                    direction = FPDirection.FACING_LEFT;
                }

                // Mathf.Min keeps the target height at least 100 units below the Crowitzer, so a
                // player above that line is clamped to position.y - 100. With no player found,
                // startOffset and facing stay as they were.
                rocket.startOffset = new Vector2(0, Mathf.Min(player.position.y, position.y - 100));
            }

            rocket.animatorController = projectileAnimator;
            rocket.animator = rocket.GetComponent<Animator>();
            rocket.animator.runtimeAnimatorController = rocket.animatorController;
            rocket.direction = direction;
            rocket.angle = 0;
            rocket.explodeType = FPExplodeType.EXPLOSION;
            rocket.rocketType = FPRocketType.DROP;
            rocket.dropGravity = -0.375f;
            rocket.sfxLaunch = sfxRocketLaunch;
            rocket.sfxExplode = sfxRocketHit;
            rocket.parentObject = this;
            rocket.faction = faction;

            Warning warning;

            // The warning is created at (-800, 800), and snapToParent moves it onto the rocket as
            // a 64 by 64 box with all four sides drawn.
            warning = (Warning)FPStage.CreateStageObject(Warning.classID, -800, 800);

            warning.parentObject = rocket;
            warning.warningBoxSize.x = 64;
            warning.warningBoxSize.y = 64;
            warning.top = true;
            warning.left = true;
            warning.right = true;
            warning.bottom = true;
            warning.duration = 60;
            warning.snapToParent = true;
            warning.parentOffset.x = 0;
            warning.parentOffset.y = 0;
            

            // Shots come in pairs. After a normal shot the timer restarts at 0, so the next shot
            // comes 40 units later. After the quick one it restarts at -80, so the gap is 120
            // units. One pair repeats every 160 units.
            if (quickShot)
            {
                quickShot = false;
                shootTimer = 0 - 80;
            }
            else
            {
                quickShot = true;
                shootTimer = 0;
            }

            animator.Play("Default");
            animator.Play("Missile");
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Frozen()
    {
        // The ice blocks are built once per freeze, because frozen is set afterward, and only
        // while freezeTimer is positive. Both are stretched to 1.2 on y, and the front block draws
        // at sorting order 5.
        if (!frozen && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;
            iceBlockBack.transform.localScale = new Vector3(1, 1.2f, 1);

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;
            iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 5;
            iceBlock.transform.localScale = new Vector3(1, 1.2f, 1);

            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Death()
    {
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        // Damage is still checked while falling. A repeat kill replays the KO sound and clears
        // frozen, and FROZEN can catch the body in mid-air.
        switch (DamageCheck())
        {
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
        }

        if (FPCollision.CheckTerrainCircle(this, 24))
        {
            // This is a Fisher–Yates shuffle done in place, so the pairing of sprites and throw
            // directions differs on each death. The reordered array stays on the component.
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Sprite tempSprite = debrisSprites[i];
                int randomIndex = Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randomIndex];
                debrisSprites[randomIndex] = tempSprite;
            }

            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

            ProjectileRocket rocket;

            // The final rocket is type NORMAL, launched from the body with no warning. Its launch
            // sound is played directly here.
            rocket = (ProjectileRocket)FPStage.CreateStageObject(ProjectileRocket.classID, position.x, position.y);
            rocket.animatorController = projectileAnimator;
            rocket.animator = rocket.GetComponent<Animator>();
            rocket.animator.runtimeAnimatorController = rocket.animatorController;
            rocket.direction = direction;
            rocket.angle = 0;
            rocket.explodeType = FPExplodeType.EXPLOSION;
            rocket.rocketType = FPRocketType.NORMAL;
            FPAudio.PlaySfx(sfxRocketLaunch);
            rocket.sfxExplode = sfxRocketHit;
            rocket.parentObject = this;
            rocket.faction = faction;

            ItemCore gearObject;

            // The ItemCore is thrown up at 5, with a fifth of the body's horizontal velocity.
            gearObject = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
            gearObject.state = gearObject.State_Released;
            gearObject.velocity.x = velocity.x * 0.2f;
            gearObject.velocity.y = 5;

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    void Action_Debris(int sprite)
    {
		Debris debris;

		debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // This fans the pieces evenly: the centre term runs from -8 + 8/n to 8 - 8/n, so 4 sprites
        // centre on -6, -2, 2 and 6, each with up to ±8 of noise added. A piece loses 0.75 of its
        // sideways speed from its rise, so vx of 10 gives vy between 0.5 and 12.5.
        debris.velocity.x = Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16f / debrisSprites.Length));
        debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
}
