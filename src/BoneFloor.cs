/*
 * Shakes a floor piece and plays a sound when a grounded player touches it. collisionCheck latches
 * on first contact, so standing still triggers once. The latch clears only after the player stops
 * touching and the shake has finished. The shake jitters around startPos within ±bounceTimer/8
 * while bounceTimer counts down from 20.
 */
using UnityEngine;

public class BoneFloor : FPBaseObject
{
	public static int classID;

	[Header("Sfx Settings")]
	public AudioClip sfxBone;
	[HideInInspector] private Vector3 startPos;
	[HideInInspector] private bool collisionCheck;

	public FPHitBox hbCollision;

	private int state;

	private float bounceTimer;

	private const int STATE_IDLE = 0, STATE_BOUNCE = 1;

	private void Start()
	{
		// Rest point the shake jitters around and returns to.
		startPos = transform.position;

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	private void OnDrawGizmos()
	{
		if (useRotation)
		{
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}
	private void Update()
	{
		FPBaseObject currentObject = null;

		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			FPPlayer p = (FPPlayer)currentObject;

			if (FPCollision.CheckOOBB(this, hbCollision, currentObject, p.hbTouch))
			{
				if (!collisionCheck && p.onGround)
				{
					bounceTimer = 20f;
					state = STATE_BOUNCE;
					FPAudio.PlaySfx(sfxBone);
					collisionCheck = true;
				}
			}
			else if (collisionCheck && state == STATE_IDLE)
			{
				collisionCheck = false;
			}
		}

		switch (state)
		{
			case (STATE_IDLE):
				break;
			case (STATE_BOUNCE):
				// For example, at bounceTimer 20 the offset can be up to ±2.5 on each axis,
				// shrinking to zero as the timer runs out.
				position.x = startPos.x + Random.Range(-bounceTimer * 0.125f, bounceTimer * 0.125f);
				position.y = startPos.y + Random.Range(-bounceTimer * 0.125f, bounceTimer * 0.125f);

				if (bounceTimer <= 0f)
				{
					bounceTimer = 0;
					// Snaps exactly back to rest before returning to idle.
					position.x = startPos.x;
					position.y = startPos.y;
					state = STATE_IDLE;
				}
				bounceTimer -= FPStage.deltaTime;
				break;
		}
	}
}
