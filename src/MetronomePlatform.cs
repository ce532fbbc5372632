/*
 * Swings a platform like a pendulum around its starting point, taking the phase from the shared
 * FPStage.platformTimer so platforms with equal speed and offset stay in step. On one half of each
 * cycle, chosen by type, the swing is cut to a quarter of swingAngle. On that same half, a tick
 * sound plays once if the platform is near the camera. Players standing on the platform are
 * carried by its movement every update, and chain sprites are laid out from the platform to the
 * pivot. Start must run first to clone the chain sprites and record the pivot.
 */
using UnityEngine;

public class MetronomePlatform : FPBaseObject
{

	public static int classID;

	[Header("Platform Movement Settings")]
	public MetronomeTypes type;
	public float amplitude;
	public float angleOffset;
	public AudioClip sfxMetronome;

	private Vector2 pivotPos;
	private float platformAngle;
	private Collider2D colliderPlatform;
	private bool playSound;
	/// <summary>
	/// hasSoundPlayed limits the tick to once per shortened half-cycle.
	/// </summary>
	private bool hasSoundPlayed;

	[Header("Metronome Settings")]
	public FPChildSprite[] chainSprites;
	public float swingAngle = 45;
	public float platformSpeed = 1;
    
	void OnDrawGizmos()
	{

		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.75f);

		Vector3 begin, end;
		float wAngle;
		Sprite wheelSprite;


		wheelSprite = this.GetComponent<SpriteRenderer>().sprite;

		// Angles are in degrees with 270 pointing straight down. The preview arc runs from 270 -
		// swingAngle to 270 + swingAngle in eight steps of swingAngle/4, with sprite boxes at the
		// start, the bottom and the end.
		wAngle = 270f - swingAngle;

		begin.z = 0;
		end.x = 0; end.y = 0; end.z = 0;


		begin.x = Mathf.Cos(wAngle * 0.0174532925f) * amplitude + this.transform.position.x;
		begin.y = Mathf.Sin(wAngle * 0.0174532925f) * amplitude + this.transform.position.y;

		if (wheelSprite != null)
		{
			Gizmos.DrawWireCube(begin, new Vector3(wheelSprite.rect.width, wheelSprite.rect.height, 0));
		}

		for (int i = 0; i < 2; i++)
		{
			for (int v = 0; v < 4; v++)
			{
				begin.x = Mathf.Cos(wAngle * 0.0174532925f) * amplitude + this.transform.position.x;
				begin.y = Mathf.Sin(wAngle * 0.0174532925f) * amplitude + this.transform.position.y;

				wAngle += (swingAngle * 0.25f);

				end.x = Mathf.Cos(wAngle * 0.0174532925f) * amplitude + this.transform.position.x;
				end.y = Mathf.Sin(wAngle * 0.0174532925f) * amplitude + this.transform.position.y;

				Gizmos.DrawLine(begin, end);

			}

			if (wheelSprite != null)
			{
				Gizmos.DrawWireCube(end, new Vector3(wheelSprite.rect.width, wheelSprite.rect.height, 0));
			}

		}
	}
    
	// Use this when the engine first loads.
	void Start()
	{

		for (int i = 0; i < chainSprites.Length; i++)
		{

			chainSprites[i] = GameObject.Instantiate(chainSprites[i]);
			chainSprites[i].parentObject = this;

		}

		pivotPos.x = this.transform.position.x;
		pivotPos.y = this.transform.position.y;
		colliderPlatform = this.GetComponent<Collider2D>();

        base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
		this.objectID = MetronomePlatform.classID;
	}

	void Update()
	{

		Vector2 target = position;

		platformAngle = (FPStage.platformTimer * platformSpeed) + angleOffset;

		float platformAngleReal;

		// LEFT shortens the half where platformAngle % 360 is under 180, and RIGHT shortens the
		// other half. For example, swingAngle 45 at phase 90 gives 11.25° instead of 45°. Entering
		// the full-swing half clears hasSoundPlayed.
		if (type == MetronomeTypes.LEFT && platformAngle % 360 < 180 || 
			type == MetronomeTypes.RIGHT && platformAngle % 360 > 180)
		{
			platformAngleReal = Mathf.Sin(platformAngle * 0.0174532925f) * swingAngle * 0.25f;
			playSound = true;
		}
		else
		{
			platformAngleReal = Mathf.Sin(platformAngle * 0.0174532925f) * swingAngle;
			playSound = false;
			hasSoundPlayed = false;
		}


		float left = FPCamera.stageCamera.left;
		float right = FPCamera.stageCamera.right;
		float top = FPCamera.stageCamera.top;
		float bottom = FPCamera.stageCamera.bottom;

		if (playSound && !hasSoundPlayed)
		{
			// The tick plays only within 100 units of the camera edges. The flag is set either
			// way, so the tick is never played late in the same half.
			if (position.x > left - 100 && position.x < right + 100 &&
				position.y < top + 100 && position.y > bottom - 100)
			{
				FPAudio.PlaySfx(sfxMetronome);
			}



			hasSoundPlayed = true;
		}

		// Angle 0 hangs straight below the pivot. For example, amplitude 100 at 45° gives x =
		// floor(70.71) = 70 and y = floor(-70.71) = -71 relative to the pivot.
		position.x = Mathf.Floor(Mathf.Sin(platformAngleReal * 0.0174532925f) * amplitude);
		position.x += pivotPos.x;

		position.y = Mathf.Floor(Mathf.Cos(platformAngleReal * 0.0174532925f) * -amplitude);
		position.y += pivotPos.y;

		// target becomes the old position minus the new one, which is the negative of this
		// update's movement.
		target.x -= position.x;
		target.y -= position.y;


		FPBaseObject player = null;

		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer playrr = (FPPlayer)player;

			// Players grounded on this collider move by the same amount, and half of that movement
			// is stored as their platform velocity. Moving from x 200 to 203 gives target.x -3,
			// player x +3 and currentPlatformVelocity.x 1.5.
			if (playrr.colliderGround == colliderPlatform)
			{
				playrr.position.x -= target.x;
				playrr.position.y -= target.y;

				playrr.currentPlatformVelocity = target * -0.5f;
			}

		}

		for (int i = 0; i < chainSprites.Length; i++)
		{
			// Chain sprite i sits i/(n-1) of the way from the platform to the pivot, so the first
			// sits at the platform and the last at the pivot.
			chainSprites[i].xOffset = (pivotPos.x - position.x) * ((float)i / (float)(chainSprites.Length - 1));
			chainSprites[i].yOffset = (pivotPos.y - position.y) * ((float)i / (float)(chainSprites.Length - 1));
		}

	}

}
