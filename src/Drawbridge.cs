/*
 * Rotates a bridge between its starting angle and that angle plus angleChange, toggling the target
 * each time the linked lever drops below its rest height. Update eases angle toward the target at
 * a growing speed, plays a move sound on an interval and a stop sound on arrival, then starts a
 * timed flash that ShaderUpdate applies by swapping the renderer material.
 */
using System;
using UnityEngine;

public class Drawbridge : FPBaseObject
{
	public static int classID;

	[Header("Drawbridge Settings")]
	public DrawbridgeLever parentLever;
	public float angleChange; // Angle will be added to initial on activation and subtracted on next
	public AudioClip sfxMove;
	public AudioClip sfxStop;
	private bool trigger;
	private float startAngle;
	private float targetAngle;
	private float accel;
	private float sfxTimer=0.0f;
	private float flashTime;
	private bool flashing;
	private float invincibility;
	
	// Object Methods
	// --------------
	void Start() // Called when the object is created.
	{
		startAngle = angle;
		targetAngle = angle;

		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject,GetType().Name);
		objectID = classID;
	}

	void ShaderUpdate()
	{
		if (invincibility>0.0f)
			invincibility-=FPStage.deltaTime;

		if (this!=null)
		{
			// Flash animation
			if (flashTime>0.0f)
			{
				flashTime-=FPStage.deltaTime;

				if (!flashing)
				{
					GetComponentInParent<Renderer>().material = Resources.Load<Material>("MatLowFlash");
					flashing=true;
				}
			}
			else
			{
				if (flashing == true)
				{
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					flashing=false;
				}
			}
		}
	}

	void Update() // Called once per frame.
	{
		if (parentLever!=null)
		{
			if (!trigger && parentLever.position.y < parentLever.startY) // Every time lever is pushed, toggle angle between start and start+angleChange.
			{
				// trigger stays set until the lever is back at or above startY, so holding it down
				// toggles only once.
				trigger = true;

				if (targetAngle == startAngle)
					targetAngle = startAngle+angleChange;
				else
					targetAngle = startAngle;
			}
			else if (trigger && parentLever.position.y >= parentLever.startY)
			{
				trigger=false;
			}
		}

		if (angle>targetAngle)
		{
			// Speed grows by 0.2 per unit of deltaTime each frame; with deltaTime 1 the steps are
			// 0.2, 0.4 and 0.6. Max keeps the angle from passing the target.
			accel+=(FPStage.deltaTime*0.2f);
			angle=Mathf.Max(angle-accel,targetAngle);

			sfxTimer+=FPStage.deltaTime;

			if (sfxTimer>8.0f)
			{
				sfxTimer-=8.0f;
				FPAudio.PlaySfx(sfxMove);
			}
		}
		else if (angle<targetAngle)
		{
			accel+=(FPStage.deltaTime*0.2f);
			angle=Mathf.Min(angle+accel,targetAngle);

			sfxTimer+=FPStage.deltaTime;

			if (sfxTimer>8.0f)
			{
				sfxTimer-=8.0f;
				FPAudio.PlaySfx(sfxMove);
			}
		}
		else
		{
			// accel above zero marks the arrival frame, so the stop sound and flash start once per
			// move.
			if (accel>0.0f)
			{
				accel=0.0f;

				FPAudio.PlaySfx(sfxStop);

				invincibility=8.0f;
				flashing = false;
			}
		}

		// Flash animation
		if (invincibility>0.0f)
		{
			if ((Mathf.Repeat(invincibility, 4.0f) < 1.0f))
				flashTime=2.0f;
		}

		ShaderUpdate();
	}
}
