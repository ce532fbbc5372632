/*
 * A mine idles until a player enters its detection box, then chases the nearest player with a
 * limited turn rate and rising speed. It explodes on touching that player, on hitting terrain, or
 * after 200 frames of chasing. State_Default scans players against hbDetect. State_Follow steers,
 * beeps and flashes faster with age, and counts decayTimer. Explode shakes the camera, spawns a
 * BigExplosion and removes the mine. Update refreshes the beep volume and whether the mine is
 * within soundRange of the camera before running the state. OnDrawGizmosSelected outlines both
 * hitboxes in the editor.
 */
using UnityEngine;

public class KakuganMine : FPBaseObject
{
    public static int classID;
    private FPObjectState state;
    [Header("Mine Settings")]
    public FPHitBox hbDetect;
    public FPHitBox hbTouch;
    public float turnSpeed;
    public float maxSpeed;
    [HideInInspector] public Animator animator;
    /// <summary>
    /// Accumulates toward a beep at 20.
    /// </summary>
    float beepTimer = 0f;
    FPPlayer targetPlayer = null;
    [Header("Sfx Settings")]
    public float soundRange;
    AudioSource audioChannel;
    public AudioClip sfxTrigger;
    public AudioClip sfxBeep;
    public AudioClip sfxExplode;
    bool playSounds = false;
    /// <summary>
    /// Heading in degrees; it is turned toward targetAngle by at most turnSpeed per frame.
    /// </summary>
    float moveAngle = 0f;
    float targetAngle = 0f;
    float moveSpeed = 0f;
    /// <summary>
    /// Frames spent chasing; it drives beep rate, animation speed and the 200-frame explosion
    /// limit.
    /// </summary>
    float decayTimer = 0f;
    float flashTime = 0f;
    bool flashing = false;
    private void OnDrawGizmosSelected()
    {
        Vector3 _tempPos;
        _tempPos.z = 0;
        Vector3 _tempPos2;
        _tempPos2.z = 0;
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
            _tempPos.x = transform.position.x + hbTouch.left;
            _tempPos2.x = transform.position.x + hbTouch.right;
            _tempPos.y = transform.position.y + hbTouch.top;
            _tempPos2.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(_tempPos, _tempPos2);
            _tempPos.x = transform.position.x + hbTouch.left;
            _tempPos2.x = transform.position.x + hbTouch.right;
            _tempPos.y = transform.position.y + hbTouch.bottom;
            _tempPos2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_tempPos, _tempPos2);
            _tempPos.x = transform.position.x + hbTouch.left;
            _tempPos2.x = transform.position.x + hbTouch.left;
            _tempPos.y = transform.position.y + hbTouch.top;
            _tempPos2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_tempPos, _tempPos2);
            _tempPos.x = transform.position.x + hbTouch.right;
            _tempPos2.x = transform.position.x + hbTouch.right;
            _tempPos.y = transform.position.y + hbTouch.top;
            _tempPos2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(_tempPos, _tempPos2);
        }
        if (hbDetect.visible)
        {
            Gizmos.color = new Color(1f, 1f, 1f, 1f);
            _tempPos.x = transform.position.x + hbDetect.left;
            _tempPos2.x = transform.position.x + hbDetect.right;
            _tempPos.y = transform.position.y + hbDetect.top;
            _tempPos2.y = transform.position.y + hbDetect.top;
            Gizmos.DrawLine(_tempPos, _tempPos2);
            _tempPos.x = transform.position.x + hbDetect.left;
            _tempPos2.x = transform.position.x + hbDetect.right;
            _tempPos.y = transform.position.y + hbDetect.bottom;
            _tempPos2.y = transform.position.y + hbDetect.bottom;
            Gizmos.DrawLine(_tempPos, _tempPos2);
            _tempPos.x = transform.position.x + hbDetect.left;
            _tempPos2.x = transform.position.x + hbDetect.left;
            _tempPos.y = transform.position.y + hbDetect.top;
            _tempPos2.y = transform.position.y + hbDetect.bottom;
            Gizmos.DrawLine(_tempPos, _tempPos2);
            _tempPos.x = transform.position.x + hbDetect.right;
            _tempPos2.x = transform.position.x + hbDetect.right;
            _tempPos.y = transform.position.y + hbDetect.top;
            _tempPos2.y = transform.position.y + hbDetect.bottom;
            Gizmos.DrawLine(_tempPos, _tempPos2);
        }
    }

    // Use this for initialization
    void Start ()
	{
		// The beep plays on its own child AudioSource, so its pitch can be randomized per beep and
		// its volume follows volumeSfx each frame.
		GameObject audioSource = new GameObject ("KakuganMineAudioSource");
		audioSource.transform.parent = this.gameObject.transform;
		audioChannel = audioSource.AddComponent<AudioSource>();	
		audioChannel.clip = sfxBeep;
		audioChannel.playOnAwake = false;

		state = new FPObjectState (State_Default);
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 64);
		objectID = classID;
		this.gameObject.SetActive (false);
	}

	public override void ObjectCreated()
	{
		// XY_RANGE while idle; the trigger switches it to ALWAYS_ACTIVE for the chase.
		activationMode = FPActivationMode.XY_RANGE;
		state = new FPObjectState (State_Default);
		moveSpeed = 0;
		decayTimer = 0;
		beepTimer = 0;
    }
	
	// Update is called once per frame
	void Update () 
	{
		audioChannel.volume = FPSaveManager.volumeSfx;
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange) 
		{
			playSounds = true;
		} 
		else 
		{
			playSounds = false;
		}
		if(FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	private void State_Default ()
	{
		animator.speed = 1f;
		FPBaseObject _tempObj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref _tempObj))
		{
			FPPlayer _tempObject = (FPPlayer)_tempObj;
			// Any player inside hbDetect triggers the chase. If several overlap, the last one
			// visited sets the starting heading.
			if (FPCollision.CheckOOBB (this, hbDetect, _tempObj, _tempObject.hbTouch) == true) 
			{
				moveAngle = Mathf.Atan2 (_tempObject.position.y - position.y, _tempObject.position.x - position.x) * Mathf.Rad2Deg;
				state = new FPObjectState (State_Follow);
				FPAudio.PlaySfx (sfxTrigger);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
			}
		}
	}

	private void State_Follow ()
	{
		// Each frame the mine retargets the nearest player within 10000. If none is found, it
		// keeps its old targetAngle.
		targetPlayer = FPStage.FindNearestPlayer (this, 10000);
		if (targetPlayer != null) 
		{
			targetAngle = Mathf.Atan2 (targetPlayer.position.y - position.y, targetPlayer.position.x - position.x) * Mathf.Rad2Deg;
			if (FPCollision.CheckOOBB (this, hbTouch, targetPlayer, targetPlayer.hbTouch)) 
			{
				Explode ();
			}
		}

		// ((target - move + 540) % 360) - 180 gives the shorter signed turn. For example, target
		// 10 with heading 350 gives 200 % 360 - 180 = 20, which is then clamped to plus or minus
		// turnSpeed.
		moveAngle += Mathf.Max (Mathf.Min (((targetAngle - moveAngle + 540) % 360) - 180, turnSpeed), (-1 * turnSpeed)) * FPStage.deltaTime;
		// Speed rises by 0.25 plus deltaTime each frame (1.25 at a step of 1) until maxSpeed.
		moveSpeed = Mathf.Min (moveSpeed + 0.25f + FPStage.deltaTime, maxSpeed);
		position.x += Mathf.Cos (Mathf.Deg2Rad * moveAngle) * moveSpeed * FPStage.deltaTime;
		position.y += Mathf.Sin (Mathf.Deg2Rad * moveAngle) * moveSpeed * FPStage.deltaTime;
		// After 140 frames the beep builds faster, e.g. decayTimer 150 adds 2.5 per frame, so a
		// beep every 8 frames instead of 20.
		if (this.decayTimer > 140f) 
		{
			beepTimer += (1 + (this.decayTimer * 0.01f)) * FPStage.deltaTime;
		} 
		else 
		{
			beepTimer += FPStage.deltaTime;
		}
		if (beepTimer >= 20f) 
		{
			beepTimer = 0;
			// Each beep also flashes the LOWFLASH material for 3 frames; the flashing flag avoids
			// reassigning the material every frame.
			this.flashTime = 3f;

			if(playSounds)
			{
				audioChannel.pitch = UnityEngine.Random.Range(0.95f,1.05f);
				audioChannel.Play();
			}
		}
		if (this != null) 
		{
			if (flashTime > 0f) 
			{
				flashTime -= FPStage.deltaTime;
				if(!flashing)
				{
					GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_LOWFLASH];
					flashing = true;
				}
			} 
			else if (flashing)
			{
				GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
		decayTimer += FPStage.deltaTime;
		// Animation speed climbs from 1 to 2 over the 200-frame chase.
		animator.speed = 1 + (decayTimer * 0.005f);
		if ((decayTimer > 200f) || FPCollision.CheckTerrainCircle (this, 32f)) 
		{
			Explode ();
		}

	}

	private void Explode ()
	{
		// Shake is raised to at least 15 but never lowers a stronger shake already running.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake,15f);
		FPAudio.PlaySfx (sfxExplode);
		FPStage.CreateStageObject (BigExplosion.classID, position.x, position.y);
		FPStage.DestroyStageObject (this);
	}
}
