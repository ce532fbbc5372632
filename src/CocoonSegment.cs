/*
 * Hangs one segment of a swinging chain below a Cocoon. Each frame CheckParent places it on an arc
 * whose radius grows with segmentID, and the Cocoon's swing values set the angle. A kill swaps in
 * the destroyed sprite and moves to State_Deactivated, which keeps following the parent but skips
 * damage checks. Once the Cocoon sets releaseChildObjects, or the parent reference is null, the
 * segment takes a share of the parent's velocity. It then falls and spins until it touches
 * terrain, where it bursts into debris and an explosion.
 */
using UnityEngine;

public class CocoonSegment : FPBaseEnemy
{
	//----------------------------------
	// Variables
	//----------------------------------
    public static int classID;
    [HideInInspector] public Cocoon parentObject;
	[HideInInspector] public int segmentID;
    
	private float offsetX;
	private float offsetY;
    private float flashTime;
    private bool flashing;

    [Header("Sfx Settings")]
    public AudioClip sfxHit;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    public Sprite destroyedSprite;
    public Sprite[] debrisSprites = new Sprite[4];

    private SpriteRenderer spriteRenderer;

	//----------------------------------
	// Methods
	//----------------------------------
	void Start()
    {
        state = new FPObjectState(State_Default);

        spriteRenderer = GetComponent<SpriteRenderer>();

        base.Start();

        classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 128);
        objectID = classID;
    }

    private void Update()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        if (state != null)
            state();
    }

    private void InteractWithObjects()
    {
		switch (DamageCheck())
        {
            case DAMAGED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxHit);
                break;
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                spriteRenderer.sprite = destroyedSprite;

                FPStage.CreateStageObject(SmokeBlast.classID, transform.position.x, transform.position.y);
                state = State_Deactivated;
                break;
        }
    }

    void ShaderUpdate()
    {
        if (this != null)
        {
            // The flashing flag makes each material swap happen once per flash, not on every
            // frame.
            if (flashTime > 0 && GetComponentInParent<Renderer>())
            {
                flashTime -= FPStage.deltaTime;
                if (!flashing)
                {
                    GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else if (flashing && GetComponentInParent<Renderer>())
            {
                GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    void CheckParent()
    {
        if (parentObject != null)
        {
            // The phase lags 15 degrees per segment, and its sine times swingIntensity gives the
            // swing angle in degrees. The segment sits segmentID*28 units from the start point
            // along that angle, hanging below it. Example: segmentID 2, swingOffset 120,
            // swingIntensity 30 gives phase 90 and angle 30, so x = startX + 28 and y ≈ startY -
            // 48.5. Segment 0 always stays on the start point.
            position.x = parentObject.startX + Mathf.Sin(Mathf.Sin((parentObject.swingOffset - (segmentID * 15)) * 0.0174532925f) * 0.0174532925f * parentObject.swingIntensity) * segmentID * 28;
            position.y = parentObject.startY - Mathf.Cos(Mathf.Sin((parentObject.swingOffset - (segmentID * 15)) * 0.0174532925f) * 0.0174532925f * parentObject.swingIntensity) * segmentID * 28;
        }

        // Release runs after this frame's position update. Velocity scales with depth in the
        // chain, so segment 3 gets 0.6 of the parent's velocity. Clearing parentObject sends the
        // next CheckParent into the death branch.
        if (parentObject != null && parentObject.releaseChildObjects)
        {
            velocity.x = parentObject.velocity.x * segmentID * 0.2f;
            velocity.y = parentObject.velocity.y * segmentID * 0.2f;

			parentObject = null;
        }
        else if (parentObject == null)
        {
            health = 0;
            state = State_Death;
        }
    }

    void State_Default()
    {
        CheckParent();
        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Deactivated()
    {
        CheckParent();
        ShaderUpdate();
    }

    void State_Death()
    {
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        if (FPCollision.CheckTerrainCircle(this, 24))
        {
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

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
        debris.velocity.x = Random.Range(-6f, 6f);
        // Later debris pieces are thrown higher: index 3 leaves at 13 to 15, against 4 to 6 for
        // index 0.
        debris.velocity.y = Random.Range(4f, 6f) + (sprite * 3);
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
    }
}
