/*
 * Moves a pooled laser that first stretches out, then flies along its velocity, expires on a
 * countdown and hurts players it overlaps. ObjectCreated resets the charge, timer and x scale each
 * time the laser is created from the pool. The spawner sets angle and velocity after creation.
 */
using System;
using UnityEngine;

public class ASCannonLaser : FPBaseObject
{
	public static int classID = 0;
	public float speed;
	public FPHitBox hbTouch;

	float chargeTime;

	[Header("Projectile Settings")]
	public float explodeTimer = 200;

	private void OnDrawGizmosSelected()
	{
		Vector3 start;
		start.z = 0;
		Vector3 end;
		end.z = 0;

		if (hbTouch.visible)
		{
			Gizmos.color = new Color(1, 0.5f, 0, 1);
			start.x = base.transform.position.x + hbTouch.left;
			end.x = base.transform.position.x + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.top;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbTouch.left;
			end.x = base.transform.position.x + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.bottom;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbTouch.left;
			end.x = base.transform.position.x + hbTouch.left;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hbTouch.right;
			end.x = base.transform.position.x + hbTouch.right;
			start.y = base.transform.position.y + hbTouch.top;
			end.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);
		}
	}

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 32);
		objectID = classID;
		this.gameObject.SetActive(false);
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		//Reset values (This is a pooled object btw)
		chargeTime = 0;
		explodeTimer = 200;
		scale.x = 0;
	}

	void Update()
	{
		if (chargeTime >= 2)
		{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else
		{
			// Charge grows by 1% of the velocity's length each frame, not scaled by deltaTime, and
			// is capped at 2. At speed 20 it gains 0.2 per frame and is full after 10 frames, with
			// hbTouch.right at 200.
			chargeTime = Mathf.Min(chargeTime + Mathf.Sqrt(Mathf.Pow(velocity.x, 2) + Mathf.Pow(velocity.y, 2)) * 0.01f, 2);
			scale.x = chargeTime;
			hbTouch.right = chargeTime * 100;

			if (direction == FPDirection.FACING_LEFT)
				scale.x *= -1;
		}

		// Only values above -1 count down. The laser is destroyed once the timer drops below zero,
		// about 200 units after each creation.
		if (explodeTimer > -1)
		{
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0)
			{
				FPStage.DestroyStageObject(this);
				return;
			}
		}
		
		FPBaseObject player = null;
		while(FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer fpPlayer = (FPPlayer)player;
			// Players with invincibility time left are skipped. Every other overlapping player
			// takes 2 damage, and a hit spark appears near the midpoint, jittered by up to 20 on
			// each axis.
			if (FPCollision.CheckOOBB(this, hbTouch, player, fpPlayer.hbTouch) && fpPlayer.invincibilityTime <= 0)
			{
				fpPlayer.healthDamage += 2;
				// Knockback strength comes from horizontal speed only: at angle 0 and speed 20 it
				// is 8 along x.
				fpPlayer.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * angle) * Mathf.Abs(velocity.x) * .4f;
				fpPlayer.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * angle) * Mathf.Abs(velocity.x) * .4f;
				FPStage.CreateStageObject(HitSpark.classID, (fpPlayer.position.x + position.x) / 2 + UnityEngine.Random.Range(-20f, 20f), (fpPlayer.position.y + position.y) / 2 + UnityEngine.Random.Range(-20f, 20f));
			}
		}
	}
}
