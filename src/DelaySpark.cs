/*
 * A spark grows in while aiming at a player, then fires a fan of nine ProjectileBasic bullets and
 * bursts. During launchDelay, scale rises from 0 to 1 and launchAngle tracks the player nearest on
 * x. After that, a bullet spawns once every 6 frames of launchTimer, and the frame after the ninth
 * the spark creates a WhiteBurst and removes itself. Start deactivates the registered template
 * object. Touching players take metal damage on every frame throughout.
 */
using UnityEngine;

public class DelaySpark : FPBaseObject 
{
	public static int classID;
	[Header("Projectile Settings")]
	public string faction;
	public float launchDelay;
	public float launchSpeed;
	public FPHitBox hbTouch;
	private float launchAngle;
	private int launchCount = 0;
	public RuntimeAnimatorController childAnimator;
	[HideInInspector] public FPBaseObject parentObject;
	[HideInInspector] public bool collision = false;
	[HideInInspector] public Animator animator;
	/// <summary>
	/// Counts up through the delay and keeps counting while firing; it paces the bullets.
	/// </summary>
	float launchTimer = 0;
	[Header("Sfx Settings")]
	public float soundRange;
	private bool playSounds;
	public AudioClip sfxShoot;
	public AudioClip sfxExplode;
	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
		this.gameObject.SetActive (false);
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		collision = false;
		launchTimer = 0;
		velocity.x = 0f;
		velocity.y = 0f;
		scale = new Vector3 (0, 0, 1);
		launchCount = 0;
    }
	
	// Update is called once per frame
	void Update () 
	{
		if (launchTimer < launchDelay) 
		{
			launchTimer += FPStage.deltaTime;
			// Scale is the fraction of the delay elapsed, capped at 1; e.g. with delay 30 at timer
			// 15, scale is 0.5.
			scale = new Vector3 (Mathf.Min(launchTimer * (1f / launchDelay), 1), Mathf.Min(launchTimer * (1f / launchDelay), 1), 1);
		} 
		else 
		{
			launchTimer += FPStage.deltaTime;
			// With a step of 1, Repeat(launchTimer, 6) < 1 is true on one frame in six, so the
			// nine bullets span about 54 frames.
			if (Mathf.Repeat (launchTimer, 6) < 1f && launchCount < 9) 
			{
				ProjectileBasic bullet = (ProjectileBasic)FPStage.CreateStageObject (ProjectileBasic.classID, position.x, position.y);
				bullet.animatorController = childAnimator;
				bullet.animator = bullet.GetComponent<Animator> ();
				bullet.animator.runtimeAnimatorController = bullet.animatorController;

				// The bullet count is converted to degrees, so each bullet turns 40 degrees
				// clockwise from the previous one; nine bullets cover 320 degrees.
				bullet.velocity.x = Mathf.Cos (launchAngle + 80 + Mathf.Deg2Rad * (launchCount * -40)) * launchSpeed;
				bullet.velocity.y = Mathf.Sin (launchAngle + 80 + Mathf.Deg2Rad * (launchCount * -40)) * launchSpeed;
				bullet.explodeType = FPExplodeType.METALBURST;
				bullet.parentObject = this;
				bullet.faction = faction;


				launchCount++;
				FPAudio.PlaySfx (sfxShoot);
			}
			else if(launchCount >= 9)
			{
				CreateExplosion ();
				FPStage.DestroyStageObject (this);
				// playSounds still holds the previous frame's result, because the range test runs
				// below.
				if (playSounds) 
				{
					FPAudio.PlaySfx (sfxExplode);
				}
			}
		}

		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange) 
		{
			playSounds = true;
		} 
		else 
		{
			playSounds = false;
		}

		FPBaseObject _tempObj = null;
		float distNearest = 10000f;
		while (FPStage.ForEach(FPPlayer.classID, ref _tempObj))
		{
			FPPlayer _tempObject = (FPPlayer)_tempObj;
			// The nearest player is chosen by horizontal distance only. Aim changes only during
			// the delay, so the fan direction is fixed once firing starts.
			float thisDist = Mathf.Abs(_tempObj.position.x - position.x);
			if (thisDist < distNearest)
			{
				distNearest = thisDist;
				if (launchTimer < launchDelay) 
				{
					launchAngle = Mathf.Atan2 (_tempObject.position.y - position.y, _tempObject.position.x - position.x);
					velocity.x = Mathf.Cos (launchAngle) * launchSpeed;
					velocity.y = Mathf.Sin (launchAngle) * launchSpeed;
				}
			}
			if (FPCollision.CheckOOBB (this, hbTouch, _tempObj, _tempObject.hbTouch) == true && _tempObject.invincibilityTime <= 0f) 
			{
				_tempObject.healthDamage += 0.5f;
				_tempObject.damageType = FPResources.ELEMENT_METAL;
				_tempObject.hurtKnockbackX = velocity.x * 0.6f;
			}
		}
	}

	private void CreateExplosion ()
	{
		FPStage.CreateStageObject (WhiteBurst.classID, position.x, position.y);
	}
}
