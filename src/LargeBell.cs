/*
 * Swings a bell like a pendulum when an explosion touches its weakpoint, releasing its crystals or
 * petals once and playing a hit sound on its own AudioSource. Update runs the shared damage check,
 * where a kill also releases the contents. It then steps the swing and tests explosions only while
 * invincibility has run out.
 */
using System;
using UnityEngine;

public class LargeBell : FPBaseEnemy
{
	public static int classID;

	[Header("Bell Settings")]
	public bool containsCrystals;
	public bool containsPetals;

	[Header("Sfx Settings")]
	public AudioClip sfxHit;
	[HideInInspector] public AudioSource audioChannel;

	// Object Methods
	// --------------
	void Start() // Called when the object is created.
	{
		// Create the individual AudioSource
		GameObject audioContainer = new GameObject("BellAudioSource");
		audioContainer.transform.parent = this.gameObject.transform;

		// A child object holds a separate AudioSource, so Stop then PlayOneShot restarts only this
		// bell's hit sound.
		audioChannel = audioContainer.AddComponent<AudioSource>();

		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject,GetType().Name);
		objectID = classID;
	}

	void OnDrawGizmosSelected() // Called when the object's Gizmos are selected in the Unity editor.
	{
		Vector3 point1;
		Vector3 point2;

		point2.z = 0.0f;
		point1.z = 0.0f;

		// Weakpoint
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

			point1.x = transform.position.x+hbWeakpoint.left;
			point2.x = transform.position.x+hbWeakpoint.right;
			point1.y = transform.position.y+hbWeakpoint.top;
			point2.y = transform.position.y+hbWeakpoint.top;
			Gizmos.DrawLine(point1,point2);

			point1.x = transform.position.x+hbWeakpoint.left;
			point2.x = transform.position.x+hbWeakpoint.right;
			point1.y = transform.position.y+hbWeakpoint.bottom;
			point2.y = transform.position.y+hbWeakpoint.bottom;
			Gizmos.DrawLine(point1,point2);

			point1.x = transform.position.x+hbWeakpoint.left;
			point2.x = transform.position.x+hbWeakpoint.left;
			point1.y = transform.position.y+hbWeakpoint.top;
			point2.y = transform.position.y+hbWeakpoint.bottom;
			Gizmos.DrawLine(point1,point2);

			point1.x = transform.position.x+hbWeakpoint.right;
			point2.x = transform.position.x+hbWeakpoint.right;
			point1.y = transform.position.y+hbWeakpoint.top;
			point2.y = transform.position.y+hbWeakpoint.bottom;
			Gizmos.DrawLine(point1,point2);
		}
	}
	
	void Update() // Called once per frame.
	{
		if (invincibility>0.0f)
		{
			invincibility-=FPStage.deltaTime;
		}
		// health is set to 0 before every DamageCheck; in the KILLED case the cleared flags keep
		// each release to once.
		health=0;

		// Shields don't do anything.
		int damageResult =DamageCheck();
		
		switch(damageResult)
		{
			default:
			{
				break;
			}
			case KILLED:
			{
				if (containsCrystals) // "100" health
				{
					Action_ReleaseCrystals();
					containsCrystals = false;
				}

				if (containsPetals) // "50" health
				{
					Action_ReleasePetals();
					containsPetals = false;
				}
				
				// Hit sfx
				audioChannel.Stop();
				audioChannel.PlayOneShot(sfxHit);
				break;
			}
		}

		// angle moves by 0.3 of velocity.x per deltaTime while a constant 0.3 per deltaTime pull
		// acts toward 0; past 60 degrees either way, outward velocity is cut.
		angle += velocity.x*0.3f*(FPStage.deltaTime);
		if(angle>0.0f)
			velocity.x -= 0.3f*(FPStage.deltaTime);
		else if(angle<0.0f)
			velocity.x += 0.3f*(FPStage.deltaTime);

		if((angle>60.0f && velocity.x>0.0f) || (angle<-60.0f && velocity.x<0.0f))
			velocity.x=0.0f;

		// Damping is per frame, not scaled by deltaTime: a speed of 6 falls to 5.88 after one
		// frame.
		velocity.x*=0.98f;

		// Snaps to rest within 1 degree of centre at speeds under 1, so small swings end.
		if(angle>-1.0f && angle<1.0f && Mathf.Abs(velocity.x)<1.0f)
		{
			velocity.x=0.0f;
			angle=0.0f;
		}
		
		// Hit detection
		FPBaseObject o;
		o = null;

		if (invincibility<=0.0f)
		{
			while(FPStage.ForEach(Explosion.classID,ref o))
			{
				Explosion obj = (Explosion) o;

				if(FPCollision.CheckOOBB(this, hbWeakpoint, o, obj.hbTouch))
				{
					velocity.y=4.5f;
					// Random.Range with ints excludes the upper bound, so this is 0*12-6 = -6 or
					// 1*12-6 = +6, an even chance of swinging either way.
					velocity.x=UnityEngine.Random.Range(0, 2) * 12.0f - 6.0f;

					// Override when hit y possible
					activationMode=FPActivationMode.ALWAYS_ACTIVE;

					if (containsCrystals) // "100" health
					{
						Action_ReleaseCrystals();
						containsCrystals = false;
					}

					if (containsPetals) // "50" health
					{
						Action_ReleasePetals();
						containsPetals = false;
					}

					// Hit sfx
					audioChannel.Stop();
					audioChannel.PlayOneShot(sfxHit);

					// Further explosions cannot restart the swing until these 20 units count down.
					invincibility=20.0f;
				}
			}
		}

		// Volume
		audioChannel.volume = FPSaveManager.volumeSfx;
	}

	private void Action_ReleaseCrystals()
	{
		// This local shadows the bell's own angle field, so the spread leaves the bell's rotation
		// alone.
		float angle;

		angle=235.0f;
		while(angle<=305.0f)
		{
			ItemCrystal o;

			o = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y-120.0f);
			o.state = o.State_Released;
			// Three items spawn at 235, 270 and 305 degrees, turned into radians by 0.017453292,
			// at speed 5: velocities of about (-2.87,-4.10), (0,-5) and (2.87,-4.10).
			o.velocity.x = Mathf.Cos(angle*0.017453292f) * 5.0f;
			o.velocity.y = Mathf.Sin(angle*0.017453292f) * 5.0f;
			angle+=35.0f;
		}
	}

	private void Action_ReleasePetals()
	{
		float angle;

		angle=235.0f;
		while(angle<=305.0f)
		{
			ItemPetal o;

			o = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y-120.0f);
			o.state = o.State_Released;
			o.velocity.x = Mathf.Cos(angle*0.017453292f) * 5.0f;
			o.velocity.y = Mathf.Sin(angle*0.017453292f) * 5.0f;
			angle+=35.0f;
		}
	}
}
