/*
 * Swings the object's angle back and forth around its starting angle, hurts players who touch its
 * hitbox, destroys junk cubes it overlaps and spins an optional blade child. The swing is a sine
 * of turnOffset, which moves forward at moveSpeed degrees per tick.
 */
using UnityEngine;

public class SABuzzSaw : FPBaseObject 
{
	public static int classID;

	public BossWeakpoint blade;

	public FPHitBox hbTouch;

	public float moveSpeed;
	public float radius;

	float startAngle;
	float turnOffset;

	void OnDrawGizmosSelected()
	{
		Vector3 point1;
		Vector3 point2;
		point1.z = 0.0f;
		point2.z = 0.0f;

		if (hbTouch.visible == true)
		{
			Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 1.0f);
			point1.x = transform.position.x + hbTouch.left;
			point2.x = transform.position.x + hbTouch.right;
			point1.y = transform.position.y + hbTouch.top;
			point2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(point1, point2);
			point1.x = transform.position.x + hbTouch.left;
			point2.x = transform.position.x + hbTouch.right;
			point1.y = transform.position.y + hbTouch.bottom;
			point2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(point1, point2);
			point1.x = transform.position.x + hbTouch.left;
			point2.x = transform.position.x + hbTouch.left;
			point1.y = transform.position.y + hbTouch.top;
			point2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(point1, point2);
			point1.x = transform.position.x + hbTouch.right;
			point2.x = transform.position.x + hbTouch.right;
			point1.y = transform.position.y + hbTouch.top;
			point2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(point1, point2);
		}
	}

	void Start()
	{
		// The angle set in the scene is kept as the centre of the swing.
		startAngle = angle;

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
		gameObject.SetActive(false);
	}

	void Update()
	{
		turnOffset += moveSpeed * FPStage.deltaTime;

		// Wrapping at 360 leaves the sine unchanged and keeps turnOffset from growing without
		// limit.
		if (turnOffset >= 360.0f)
		{
			turnOffset -= 360.0f;
		}

		// 0.017453292 turns degrees into radians, and radius is the largest swing in degrees. For
		// example, radius 45 with turnOffset 90 gives startAngle + 45, and turnOffset 270 gives
		// startAngle - 45.
		angle = startAngle + Mathf.Sin(0.017453292f * turnOffset) * radius;

		FPBaseObject checkObject = null;

		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			FPPlayer player = (FPPlayer)checkObject;

			if (FPCollision.CheckOOBB(this, hbTouch, checkObject, player.hbTouch) && player.invincibilityTime <= 0.0f)
			{
				player.damageType = FPResources.ELEMENT_METAL;
				player.healthDamage += 0.5f;
				player.Action_HitSpark(this);
			}
		}

		checkObject = null;

		while (FPStage.ForEach(SAJunkCube.classID, ref checkObject))
		{
			SAJunkCube junkCube = (SAJunkCube)checkObject;

			// The test uses the cube's hbSolid, which is only filled in for cubes tagged "Terrain
			// Solid".
			if (FPCollision.CheckOOBB(this, hbTouch, checkObject, junkCube.hbSolid))
			{
				junkCube.Action_Destroy();
			}
		}

		if (blade != null)
		{
			// The blade turns 10 degrees per tick on top of its current local z rotation.
			blade.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, blade.transform.localEulerAngles.z + (10.0f * FPStage.deltaTime));
		}
	}
}
