/*
 * Runs a wall cannon through state methods that Update calls once per frame. With a nonzero
 * startOffset, Start moves the cannon off its placed spot and turns it to startAngle. It then
 * waits until a player is inside the detectRange box around its placed spot, slides back and turns
 * to its set angle. From there it loops: it counts up to delay and raises a warning, plays the
 * charge clip to its end, then plays the fire clip numberOfShots times. ShootLaser spawns one
 * laser along the current angle, with screen shake and sound.
 */
using System;
using UnityEngine;

public class ASCannon : FPBaseObject
{
	public static int classID = 0;
	public FPObjectState state;

	private Animator animator;

	[Header("Start Settings")]
	public Vector2 startOffset; //The cannon will appear from this offset and then move back into position
	public Vector2 detectRange;
	public float startAngle;

	private Vector2 start;
	private float currentPos;
	private float targetAngle;

	private float accel = 0.05f;


    [Header("Cannon Settings")]
    public float delay;
	public int numberOfShots; //Number of lasers the cannon will shoot in one cycle
	public float shootTimer;
	public Transform laserSpawnLocation;
	public AudioClip sfxCannon;

	private int shotsFired;
	
	private AudioSource audioChannel;
	

	
	
	
	


	

	

	
	
	void Start()
	{
		//Create audio source object--------------------------------------
		GameObject audio = new GameObject("ASCannonAudioSource");
		audio.transform.parent = this.gameObject.transform;
		audioChannel = audio.AddComponent<AudioSource>();
		audioChannel.clip = sfxCannon;
		audioChannel.playOnAwake = false;
		//----------------------------------------------------------------

		animator = GetComponent<Animator>();
		// A zero offset skips the intro, so the cannon starts in State_Default at its placed
		// position and angle.
		if (startOffset.x != 0 || startOffset.y != 0) //Do start animation
		{
			// The inspector angle becomes the target to turn to once the cannon is home. start
			// keeps the placed position, which State_Hide and State_Appear both measure from.
			targetAngle = angle;
			angle = startAngle;
			start.x = transform.position.x;
			start.y = transform.position.y;
			transform.position = new Vector3(start.x + startOffset.x, start.y + startOffset.y, transform.position.z);
			position.x = transform.position.x;
			position.y = transform.position.y;
			state = State_Hide;
		}
		else //Default state
		{
			state = State_Default;
		}


		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 0);
		objectID = classID;
		this.gameObject.SetActive(false);
	}

	
	void Update()
	{
        audioChannel.volume = FPSaveManager.volumeSfx;
        if (state != null)
			state();
	}


	void State_Hide()
	{
		animator.Play("AS_shipcannon_appear");
		animator.speed = 0;
		angle = startAngle;

		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			//Check if player is within the start ranges, start sequence if true
			if (player.position.x < start.x + detectRange.x && player.position.x > start.x - detectRange.x
				&& player.position.y < start.y + detectRange.y && player.position.y > start.y - detectRange.y)
			{
				state = State_Appear;
			}
		}
	}
	void State_Appear()
	{
		Vector2 s = start + startOffset;
		Vector2 o = -startOffset;
		// currentPos climbs 0.05 per deltaTime unit, clamped to 0..1, so the slide takes 20 units,
		// or 20 frames at a deltaTime of 1.
		currentPos = Mathf.Min(Mathf.Max(currentPos + accel * FPStage.deltaTime, 0), 1);
		// Linear blend from start+offset back to start: with start.y 50 and offset.y -64, a
		// currentPos of 0.5 gives y = -14*0.5 + 50*0.5 = 18.
		position.x = s.x * (1 - currentPos) + (s.x + o.x) * currentPos;
		position.y = s.y * (1 - currentPos) + (s.y + o.y) * currentPos;

		if (currentPos >= 1)
		{
			// Turning starts only after the slide is done, at 5 degrees per unit. It clamps to
			// targetAngle, so the final else branch is reached exactly.
			if (angle < targetAngle)
				angle = Mathf.Min(angle += 5 * FPStage.deltaTime, targetAngle);
			else if (angle > targetAngle)
				angle = Mathf.Max(angle -= 5 * FPStage.deltaTime, targetAngle);
			else
			{
				state = State_Default;
				animator.speed = 1;
			}
		}
	}

	void State_Default()
	{
		shootTimer += FPStage.deltaTime;
		if (shootTimer > delay)
		{
			shootTimer = 0;
			state = State_Charge;
            animator.Play("AS_shipcannon_charge");
            // The cannon stays ALWAYS_ACTIVE through charge and fire, and State_Fire sets XY_RANGE
            // back when the burst ends.
            activationMode = FPActivationMode.ALWAYS_ACTIVE;
			
			Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
			warning.parentObject = this;
			warning.warningBoxSize.x = 64;
			warning.warningBoxSize.y = 64;
			warning.top = true; //|12|34|
			warning.left = true;//|_____|
			warning.right = false;//|____|
			warning.bottom = true;//|12|34|
			warning.duration = 30;
			warning.snapToParent = true;
			// The warning sits 216 units out along the aim, so at angle 90 the offset is (0, 216).
			warning.parentOffset.x = (Mathf.Cos(Mathf.Deg2Rad * angle) * 216);
			warning.parentOffset.y = (Mathf.Sin(Mathf.Deg2Rad * angle) * 216);
		}
	}
	void State_Charge()
	{
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			state = State_Fire;
            animator.Play("AS_shipcannon_fire");
			
		}
	}
	void State_Fire()
	{
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			// The first fire play counts as one shot. With numberOfShots 3, the clip restarts at
			// shotsFired 0 and 1 and the burst ends at 2, for three plays in all. A value of 0 or
			// 1 gives a single play.
			if (shotsFired < numberOfShots - 1)
			{
				animator.Play("AS_shipcannon_fire", -1, 0);
				shotsFired++;
			}
			else
			{
				shotsFired = 0;
				state = State_Default;
                animator.Play("AS_shipcannon");
				activationMode = FPActivationMode.XY_RANGE;
				
			}
		}
	}
	
	public void ShootLaser()
	{
		ASCannonLaser laser = (ASCannonLaser)FPStage.CreateStageObject(ASCannonLaser.classID, laserSpawnLocation.position.x, laserSpawnLocation.position.y);
		laser.angle = angle;
		laser.velocity.x = Mathf.Cos(Mathf.Deg2Rad * laser.angle) * laser.speed;
		laser.velocity.y = Mathf.Sin(Mathf.Deg2Rad * laser.angle) * laser.speed;

		// Screen shake is raised to at least 10 and never lowered here.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		audioChannel.pitch = UnityEngine.Random.Range(.9f, 1.1f);
		audioChannel.Play();
	}
}
