using System;
using UnityEngine;

/// <summary>
/// Pulls a player who touches its radius into a rolling state, orbits them around the center while
/// easing their distance toward waterCenter, and launches them along the current angle on any
/// action button.
/// </summary>
public class SAWaterWheel : FPBaseObject
{
	public static int classID;

	[Header("Water Wheel Settings")]
	public float radius=128;
	public float waterCenter=80;
	public float rotationSpeed;
	public AudioClip sfxSplash;
	private FPPlayer targetPlayer;
	private float playerDistance;
	private float playerAngle;

	// Object Methods
	// --------------
	void Start() // Called when the object is created.
	{
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name);
		objectID = classID;
		// Deactivating here means Update only runs if something re-enables the object, so the
		// wheel's behavior depends on how the stage handles inactive objects.
		this.gameObject.SetActive(false); // Disable this object, since it doesn't have visuals.
	}

	void Update() // Called once per frame.
	{
		FPBaseObject o;
		o = null;
		while (FPStage.ForEach(FPPlayer.classID, ref o)) // For each player...
		{
			FPPlayer p;
			p = (FPPlayer)o;

			if (p.targetWaterSurface != this)
			{
				if (FPCollision.CheckCircle(this, this.radius, p, p.halfHeight)) // When player is in its radius...
				{
					p.targetWaterSurface = this;
					p.state = new FPObjectState(p.State_Ball);

					p.gimmickOffset.x = Vector2.Distance(p.position, this.position); // Radius (Distance from wheel to player)
					// 57.29578 converts radians to degrees, so gimmickOffset.y is kept in degrees
					// and converted back with 0.017453292 below.
					p.gimmickOffset.y = 57.29578f * Mathf.Atan2(p.position.y - this.position.y, p.position.x - this.position.x); // Angle (Degrees where player is from wheel)

					// Splash and sfx animation
					CreateSplash(p.gimmickOffset.y);
					FPAudio.PlaySfx(sfxSplash);
				}
			}
			else if (p.state == new FPObjectState(p.State_Ball)) // If the player is balling...
			{
				p.SetPlayerAnimation("Rolling", 0, 0);

				p.position.x = position.x + Mathf.Cos(0.017453292f*p.gimmickOffset.y) * p.gimmickOffset.x; // Radius (Distance from wheel to player)
				p.position.y = position.y + Mathf.Sin(0.017453292f*p.gimmickOffset.y) * p.gimmickOffset.x;

				// Distance moves toward waterCenter by |rotationSpeed| per frame and is clamped so
				// it never overshoots, e.g. 100 with speed 3 and center 80 goes 97, 94, ... down
				// to 80.
				if (p.gimmickOffset.x > waterCenter)
					p.gimmickOffset.x = Mathf.Max(p.gimmickOffset.x-=Mathf.Abs(rotationSpeed), waterCenter);
				else if (p.gimmickOffset.x < waterCenter)
					p.gimmickOffset.x = Mathf.Min(p.gimmickOffset.x+=Mathf.Abs(rotationSpeed), waterCenter);

				// The sign of rotationSpeed sets the spin direction; the wrap below assumes one
				// step is under 360 degrees.
				p.gimmickOffset.y+=rotationSpeed;

				// Keep the angle between 0 and 360.
				if (p.gimmickOffset.y >= 360.0f)
					p.gimmickOffset.y -= 360.0f;
				else if (p.gimmickOffset.y < 0.0f)
					p.gimmickOffset.y += 360.0f;

				// When player presses jump, send out at an angle in the direction they're facing.
				if (p.input.jumpPress || p.input.attackPress || p.input.specialPress || p.input.guardPress)
				{
					p.state = new FPObjectState(p.State_InAir);

					// Launch speed is always 16 along the orbit angle, so an angle of 90 sends the
					// player straight up with no horizontal speed.
					p.velocity.x = Mathf.Cos(0.017453292f * p.gimmickOffset.y) * 16.0f;
					p.velocity.y = Mathf.Sin(0.017453292f *p.gimmickOffset.y) * 16.0f;

					p.jumpReleaseFlag = false;
					p.jumpAbilityFlag = false;
					p.boostCount = 0; // To properly reset in case the player boosts off of it.

					CreateSplash(p.gimmickOffset.y);
					FPAudio.PlaySfx(sfxSplash);
				}
			}
			// In case player leaves the wheel area without pressing jump.
			else if (p.targetWaterSurface == this && !FPCollision.CheckCircle(this, this.radius, p, p.halfHeight))
			{
				p.targetWaterSurface = null;
			}
		}
	}
	void CreateSplash(float orbitAngle)
	{
		// Creates the splash animation and places it at where the player hit or recently left the water wheel.
		float xPos = this.position.x + Mathf.Cos(0.017453292f * orbitAngle) * this.radius;
		float yPos = this.position.y + Mathf.Sin(0.017453292f * orbitAngle) * this.radius;

		Splash s = (Splash)FPStage.CreateStageObject(Splash.classID, xPos, yPos);
		// The splash sprite is rotated so it points outward from the wheel at the hit angle.
		s.angle = orbitAngle - 90.0f;
	}
}
