/*
 * A beam charges in place, then fires in a straight line, damaging any player it touches. In
 * State_Default, chargeTime falls from 1 to 0 while the sprite shrinks with it and follows
 * parentObject's transform at parentOffset. At zero it switches animation and material, spawns a
 * Warning bound to itself, sets its velocity from angle and facing, and enters State_Fire.
 * State_Fire extends the beam back to full length before moving it and removes it when
 * explodeTimer runs out. Update checks contact damage every frame in either state.
 */
using UnityEngine;

public class ChargeBeam : FPBaseObject 
{
	public static int classID;
	public FPObjectState state;
	public float speed;
    [HeaderAttribute("Projectile Settings")]
    public float explodeTimer = 200f;
	/// <summary>
	/// Reused across states: the shrinking charge in State_Default, then the 0 to 1 extension in
	/// State_Fire.
	/// </summary>
	private float chargeTime = 1f;
	public FPHitBox hbTouch;
	[Header("Sfx Settings")]
	public AudioClip sfxBeam;
	[HideInInspector] public GameObject parentObject = null;
	public Vector2 parentOffset;
	[HideInInspector] public Animator animator;
	Renderer render;
	// Use this for initialization
	void Start ()
	{
		state = new FPObjectState (State_Default);
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer> ();
		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		chargeTime = 1f;
		state = new FPObjectState (State_Default);
		this.explodeTimer = 200f;
		// The additive material is used during the charge; it is replaced with
		// FPResources.material[FPResources.MATERIAL_DEFAULT] when the beam fires.
		render.material = Resources.Load<Material>("MatAdd");
		parentObject = null;
		parentOffset = new Vector2 (0,0);
    }
	
	// Update is called once per frame
	void Update () 
	{
		if (state != null) 
		{
			state ();
		}
		FPBaseObject _tempObj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref _tempObj))
		{
			FPPlayer _tempObject = (FPPlayer)_tempObj;
			// Contact deals 1 damage per frame while the player has no invincibility, pushes them
			// by 60% of the beam's x velocity, and places a spark near the midpoint with up to 20
			// units of random offset.
			if (FPCollision.CheckOOBB (this, hbTouch, _tempObj, _tempObject.hbTouch) == true && _tempObject.invincibilityTime <= 0.0f) 
			{
				_tempObject.healthDamage += 1;
				_tempObject.hurtKnockbackX = velocity.x * 0.6f;
				FPStage.CreateStageObject (HitSpark.classID, (_tempObject.position.x + position.x) * 0.5f + Random.Range(-20f, 20f), (_tempObject.position.y + position.y) * 0.5f + Random.Range(-20f, 20f));
			}
		}
	
	}

	private void State_Default ()
	{
		if (chargeTime > 0.0f) 
		{
			// At 0.05 per frame, the charge takes 20 frames to go from 1 to 0.
			chargeTime -= 0.05f * FPStage.deltaTime;
            scale.x = chargeTime;
            scale.y = chargeTime;
			if (parentObject != null) 
			{
				position.x = parentObject.transform.position.x + parentOffset.x;
				position.y = parentObject.transform.position.y + parentOffset.y;
			}
		} 
		else 
		{
			animator.Play ("Charge Beam");
			state = new FPObjectState(State_Fire);
			this.scale.y = 1;
			chargeTime = 0f;
			render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			// The warning's duration of 200 matches explodeTimer's starting value; the edges
			// flagged below depend on the beam's direction.
			Warning warning = (Warning)FPStage.CreateStageObject (Warning.classID, position.x, position.y);
			warning.parentObject = this;
			warning.warningBoxSize.x = 64;
			warning.warningBoxSize.y = 64;
			warning.top = false;
			warning.left = false;
			warning.right = false;
			warning.bottom = false;
			warning.duration = 200f;
			warning.snapToParent = true;
			warning.parentOffset.x = 0;
			warning.parentOffset.y = 0;
			if (direction == FPDirection.FACING_RIGHT) 
			{
				//both of these are backwards because the sprite is already facing the other way natively
				velocity.x = Mathf.Cos (Mathf.Deg2Rad * angle) * speed;
				velocity.y = Mathf.Sin (Mathf.Deg2Rad * angle) * speed;
				warning.left = true;
			} 
			else 
			{
				velocity.x = Mathf.Cos (Mathf.Deg2Rad * (angle + 180f)) * speed;
				velocity.y = Mathf.Sin (Mathf.Deg2Rad * (angle + 180f)) * speed;
				warning.right = true;
			}
			// A downward beam flags the warning's top edge, an upward one its bottom edge, and a
			// level beam neither.
			if (velocity.y < 0f) {
				warning.top = true;
			} else if (velocity.y > 0f) {
				warning.bottom = true;
			}
			FPAudio.PlaySfx (sfxBeam);
		}
	}

	private void State_Fire ()
	{
		if (chargeTime >= 1) 
		{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		} 
		else 
		{
			// The beam grows by 1% of its speed per frame and does not move until full, e.g. speed
			// 10 gives 0.1 per frame, so 10 frames. The hitbox's right edge grows with it up to
			// 100.
			chargeTime = Mathf.Min (chargeTime + (Mathf.Sqrt (Mathf.Pow (velocity.x, 2) + Mathf.Pow (velocity.y, 2)) * 0.01f), 1f);
			scale.x = chargeTime;
			this.hbTouch.right = chargeTime * 100;
			if (direction == FPDirection.FACING_RIGHT) 
			{
				scale.x *= -1.0f;
			}
		}
		// Setting explodeTimer to -1 or below disables the timed removal.
		if (explodeTimer > -1) {
			this.explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0f) {
				FPStage.DestroyStageObject (this);
			}
		}
	}
}
