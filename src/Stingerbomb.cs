/*
 * Stage projectile that falls under gravity, bounces back off Milla shields, and stops on terrain
 * contact. After a charge countdown it explodes into an Explosion object and repeated pairs of
 * SmallShockwave objects that spread in opposite directions. The state moves Default → Countdown →
 * Explode → destroyed, with explodeTimer shared across those states. ObjectCreated resets the
 * fields so the object can be created again. Sounds play only while it is within soundRange of the
 * stage camera's bounds.
 */
using UnityEngine;

public class StingerBomb : FPBaseObject {

	// Type
	public static int classID;

	// States
	public FPObjectState state;

	// ------------------------------------------------------------------------------------

	// Setup Variables
	[Header("Projectile Settings")]
	public string faction;

	// Variables
	public float explodeTimer;
	/// <summary>
	/// Counts up during Countdown and again, from zero, during Explode. A value of exactly 999 in
	/// Default jumps straight to Countdown.
	/// </summary>
	public float gravityStrength;

	// Components
	public FPHitBox hbTouch;
	/// <summary>
	/// Starts as the template. On landing it is replaced by an instance that follows this object.
	/// </summary>
	public FPChildSprite chargeSprite;

	// --------------------------------------------------------------------------------------
	[Header("Sfx Settings")]

	// Audio Settings
	public float soundRange;
	/// <summary>
	/// Set in Update after the state runs, so each state sees the previous frame's value.
	/// </summary>
	private bool playSounds;

	// Audio and Effects
	public AudioClip sfxHitGround;
	public AudioClip sfxCountdown;
	public AudioClip sfxExplode;

	// --------------------------------------------------------------------------------------

	void Start () {

		// Set state
		state = new FPObjectState(State_Default);

		// Base
		base.Start();

		// Register Object and Class
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 32);
		// Every instance's Start registers the type and stores the returned id as its objectID.
		this.objectID = StingerBomb.classID;

	}

	// --------------------------------------------------------------------------------------

	// Object Created
	public override void ObjectCreated () {

		// Variables
		this.faction = "";
		// Restores the fields from creation so a created object starts fresh in State_Default.
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		this.transform.localScale = new Vector3(1f, 1f, 1f);

		// Variables
		this.explodeTimer = 0f;

		// State
		this.state = new FPObjectState(this.State_Default);
	}

	// --------------------------------------------------------------------------------------

	// Update is called once per frame
	void Update () {

		// Invoke State
		if (this.state != null) {
			this.state.Invoke();
		}

		// Check Sound
		if (
			(this.position.x >= FPCamera.stageCamera.left -
				this.soundRange) && (
			this.position.x <= FPCamera.stageCamera.right + this.soundRange) && (
			this.position.y <= FPCamera.stageCamera.top + this.soundRange) && (
			this.position.y >= FPCamera.stageCamera.bottom - this.soundRange)) {
			// The check covers the camera rectangle widened by soundRange on every side.
			this.playSounds = true;
		} else {
			this.playSounds = false;
		}
	}

	// --------------------------------------------------------------------------------------

	// Default
	void State_Default () {

		// Start countdown
		if (this.explodeTimer == 999f) {
			// With 999 the first countdown frame skips the fade and, being over 40, explodes at
			// once.
			this.state = new FPObjectState(this.State_Countdown);
			return;
		}

		// Gravity
		this.velocity.y += this.gravityStrength * FPStage.deltaTime;

		// Travel
		this.position.x += this.velocity.x * FPStage.deltaTime;
		this.position.y += this.velocity.y * FPStage.deltaTime;

		// MillaShield
		FPBaseObject obj = null;
		// Walks every MillaShield. Each one overlapping the touch hitbox reverses both velocity
		// parts and turns the angle 180 degrees.
		while (FPStage.ForEach(MillaShield.classID, ref obj)) {
			MillaShield shield = (MillaShield)obj;
			if (FPCollision.CheckOOBB(this, this.hbTouch, obj, shield.hbBlock)) {
				FPAudio.PlaySfx(shield.sfxBlock);
				this.velocity.x *= -1f;
				this.velocity.y *= -1f;
				this.angle += 180f;
			}
		}

		// Check Wall
		if (FPCollision.CheckTerrainCircle(this, 12f)) {
			// Backs out along the incoming velocity, 10% per step for up to 8 steps, while still
			// overlapping. This runs before velocity is zeroed, so it uses the impact speed.
			for (int i = 0; i < 8; i++) {
				if (FPCollision.CheckTerrainCircle(this, 12f)) {
					this.position.x -= this.velocity.x * 0.1f;
					this.position.y -= this.velocity.y * 0.1f;
				}
			}

			// Stop
			this.velocity.x = 0f;
			this.velocity.y = 0f;

			// Play sound
			if (this.playSounds) {
				FPAudio.PlaySfx(this.sfxHitGround);
			}

			// Create child sprite
			this.chargeSprite = (FPChildSprite)Instantiate(this.chargeSprite);
			this.chargeSprite.parentObject = this;
			this.chargeSprite.childSprite =
				this.chargeSprite.GetComponent<SpriteRenderer>();
			// The charge sprite starts fully transparent and fades in during the countdown.
			this.chargeSprite.childSprite.color = new Color(1f, 1f, 1f, 0f);

			// Set State
			this.state = new FPObjectState(this.State_Countdown);
		}
	}

	// --------------------------------------------------------------------------------------

	// Countdown
	void State_Countdown () {

		// Timer
		this.explodeTimer += FPStage.deltaTime;

		// Bounce
		if (this.explodeTimer < 999f) {
			// Over 40 units alpha rises 0.025 per unit while scale shrinks by the same amount; at
			// 20, alpha is 0.5 and scale is 0.5.
			this.chargeSprite.childSprite.color =
				new Color(1f, 1f, 1f, explodeTimer * 0.025f);
			this.chargeSprite.transform.localScale = new Vector3(
				1f - explodeTimer * 0.025f, 1f - explodeTimer * 0.025f, 1f);
		}

		// Explode
		if (this.explodeTimer >= 40f) {

			// Remove child
			this.explodeTimer = 0f;
			// The timer is reset for the explode phase, and both sprites are hidden by zero scale
			// rather than destroyed.
			this.chargeSprite.transform.localScale = new Vector3(0, 0f, 1f);

			// Hide object
			this.transform.localScale = new Vector3(0, 0f, 1f);

			// Change state
			this.state = new FPObjectState(this.State_Explode);

			// Create explosion
			FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);

			// Play sound
			if (this.playSounds) {
				FPAudio.PlaySfx(this.sfxExplode);
			}
		}
	}

	// --------------------------------------------------------------------------------------

	// Explode
	void State_Explode () {

		// Timer
		this.explodeTimer += FPStage.deltaTime;

		// Shockwave
		if (Mathf.Repeat(this.explodeTimer, 6f) < 1f) {
			// Mathf.Repeat(timer, 6) < 1 spawns a pair about every 6 units. 0.0174532924 turns
			// degrees into radians. The pair sits 13 off the bomb, perpendicular to its angle,
			// with one moving forward 5·timer and one moving back. At angle 0 they are at x ±
			// 5·timer and y − 13.
			SmallShockwave shockwave = ((SmallShockwave)FPStage.CreateStageObject(
				SmallShockwave.classID,
				this.position.x + (Mathf.Cos(0.0174532924f * this.angle) * this.explodeTimer * 5f) + (
					Mathf.Sin(0.0174532924f * this.angle) * -13f),
				this.position.y - (
					Mathf.Cos(0.0174532924f * this.angle) * 13f) + (
					Mathf.Sin(0.0174532924f * this.angle) * this.explodeTimer * 5f)));
			shockwave.angle = this.angle;
			shockwave.scale = new Vector2(1f, 1f);
			shockwave.faction = this.faction;
			shockwave = ((SmallShockwave)FPStage.CreateStageObject(
				SmallShockwave.classID,
				this.position.x + (Mathf.Cos(0.0174532924f * this.angle) * this.explodeTimer * -5f) + (
					Mathf.Sin(0.0174532924f * this.angle) * -13f),
				this.position.y - (
					Mathf.Cos(0.0174532924f * this.angle) * 13f) + (
					Mathf.Sin(0.0174532924f * this.angle) * this.explodeTimer * -5f)));
			shockwave.angle = this.angle;
			// The second shockwave is mirrored on x to face the other way.
			shockwave.scale = new Vector2(-1f, 1f);
			shockwave.faction = this.faction;
		}

		// Delete explosion
		if (this.explodeTimer > 40f) {
			// The bomb is destroyed once the explode timer passes 40.
			FPStage.DestroyStageObject(this);
		}
	}

	// --------------------------------------------------------------------------------------

}
