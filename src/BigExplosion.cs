/*
 * Plays a large explosion. On each creation it fans shrapnel child sprites outward, then each
 * frame moves them under gravity and drops a trail particle behind each piece per unit of stage
 * time. While this runs, it hurts players touching its hitbox. After particleLength trail steps it
 * stops moving and damaging, waits 50 time units and removes itself. Start allocates the arrays
 * that ObjectCreated fills, so Start has to run first.
 */
using UnityEngine;

public class BigExplosion : FPBaseObject {

	public static int classID = -1;

	public FPChildSprite pfParticle;

	public FPChildSprite[] shrapnel;

	public Sprite[] shrapnelFrames;

	public FPHitBox hbTouch;

	[HideInInspector]
	public bool animationFinished = false;

	Vector2[] shrapnelPosition;
	Vector2[] shrapnelVelocity;
	FPChildSprite[] particle;
	Animator animator;

	private float particleTimer = 0;
	private float decayTimer = 0;
	[HideInInspector]
	public int currentParticle = 0;
	private int particleLength = 16;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		animationFinished = false;

		shrapnelPosition = new Vector2[shrapnel.Length];
		shrapnelVelocity = new Vector2[shrapnel.Length];

		// There is one slot per shrapnel piece per trail step, indexed as i * particleLength +
		// step. For example, 6 pieces give 96 slots.
		particle = new FPChildSprite[(shrapnel.Length) * particleLength];

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;

		// Hides this instance right after registering the type.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		animator.Play("ExplosionBig", -1, 0);

		for (int i = 0; i < shrapnel.Length; i++) {
			// Spreads the pieces across 150 degrees, plus up to 30 degrees of jitter. With 6
			// pieces they are spaced 30 degrees apart, so piece 2 lands between 60 and 90 degrees.
			// The spacing assumes at least two pieces.
			float shrapnelAngle = Random.Range(0F, 30F) + (i * (150F / (shrapnel.Length - 1)));
			float rads = Mathf.Deg2Rad * shrapnelAngle;
			float speed = 16;
			shrapnelVelocity[i] = new Vector2(Mathf.Cos(rads) * speed, Mathf.Sin(rads) * speed);
			// Pieces start 20 units out along their launch direction, moving at speed 16.
			shrapnelPosition[i] = new Vector2(Mathf.Cos(rads) * 20, Mathf.Sin(rads) * 20);

			// Destroys trail particles left from a previous use of this object, so each reuse
			// starts with an empty trail.
			for (int j = 0; j < particleLength; j++) {
				if (particle[(i * particleLength) + j] != null) {
					Destroy(particle[(i * particleLength) + j].gameObject);
					particle[(i * particleLength) + j] = null;
				}
			}
		}

		particleTimer = 0;
		decayTimer = 0;

		currentParticle = 0;
	}
	
	// Update is called once per frame
	void Update () {

		if (currentParticle < particleLength) {
			particleTimer += FPStage.deltaTime;
			for (int i = 0; i < shrapnel.Length; i++) {
				shrapnelPosition[i].x += shrapnelVelocity[i].x * FPStage.deltaTime;
				shrapnelPosition[i].y += shrapnelVelocity[i].y * FPStage.deltaTime;
				// A gravity of 0.3 per time unit bends each piece back down.
				shrapnelVelocity[i].y -= 0.3F * FPStage.deltaTime;
				shrapnel[i].xOffset = shrapnelPosition[i].x;
				shrapnel[i].yOffset = shrapnelPosition[i].y;
				shrapnel[i].zOffset = 1;

				// Each time a full time unit has built up, every piece drops a particle at its
				// current offset into the slot for the current step.
				if (particleTimer >= 1) {
					particle[(i * particleLength) + currentParticle] = Instantiate(pfParticle);
					particle[(i * particleLength) + currentParticle].parentObject = this;
					particle[(i * particleLength) + currentParticle].transform.SetParent(transform);
					particle[(i * particleLength) + currentParticle].xOffset = shrapnel[i].xOffset;
					particle[(i * particleLength) + currentParticle].yOffset = shrapnel[i].yOffset;
					particle[(i * particleLength) + currentParticle].zOffset = shrapnel[i].zOffset;
				}
			}

			// Subtracting instead of zeroing keeps the leftover fraction of time, but at most one
			// step advances per frame.
			if (particleTimer >= 1) {
				particleTimer -= 1;
				currentParticle += 1;
			}

			FPBaseObject gb = null;
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				// Players touching the explosion who aren't invincible take 2 damage. They are
				// knocked 12 units straight away from the explosion's centre.
				if (FPCollision.CheckOOBB(this, hbTouch, gb, thisPlayer.hbTouch)) {
					if (thisPlayer.invincibilityTime <= 0) {
						thisPlayer.healthDamage += 2F;
						float enemyAngle = Mathf.Atan2(thisPlayer.position.y - position.y, thisPlayer.position.x - position.x);
						thisPlayer.hurtKnockbackX = Mathf.Cos(enemyAngle) * 12F;
						thisPlayer.hurtKnockbackY = Mathf.Sin(enemyAngle) * 12F;
					}
				}
			}
		}
		else {
			decayTimer += FPStage.deltaTime;
			if (decayTimer > 50) {
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
