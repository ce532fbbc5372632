/*
 * Catches a player who touches its hitbox: it snaps them to its own position, sends them downward
 * at speed 20 with hitstun, then shakes itself and the camera for 24 ticks before playing a launch
 * sound. targetPlayer remembers the player caught last, so staying inside the hitbox does not
 * catch them again. Junk cube debris that overlaps the hitbox is removed.
 */
using UnityEngine;

public class SAJunkCompressor : FPBaseObject 
{
	public static int classID;

	public FPHitBox hbTouch;
	public AudioClip sfxTouch;
	public AudioClip sfxLaunch;

	Vector2 start;
	float shakeTimer;
	FPPlayer targetPlayer;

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
		start.x = transform.position.x;
		start.y = transform.position.y;

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
		gameObject.SetActive(false);
	}

	void Update()
	{
		FPBaseObject checkObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			FPPlayer player = (FPPlayer)checkObject;

			if (FPCollision.CheckOOBB(this, hbTouch, checkObject, player.hbTouch))
			{
				// A player is caught only once per entry. targetPlayer is cleared when that player
				// leaves the hitbox, so they can be caught again later.
				if (targetPlayer != player)
				{
					// A knocked-out player keeps their KO state but is still moved and launched.
					if (player.state != new FPObjectState(player.State_KO))
					{
						player.SetPlayerAnimation("Rolling", 0.0f, 0.0f);
						player.state = new FPObjectState(player.State_InAir);
					}

					player.position = position;
					player.onGround = false;
					player.hitStun = 24.0f;
					player.velocity.x = 0;
					player.velocity.y = -20.0f;
					targetPlayer = player;
					// shakeTimer 24 matches the player's hitStun, so the shaking lasts as long as
					// the stun.
					shakeTimer = 24.0f;

					FPAudio.PlaySfx(sfxTouch);
				}
			}
			else if (targetPlayer == player)
			{
				targetPlayer = null;
			}
		}

		if (shakeTimer > 0.0f)
		{
			shakeTimer -= FPStage.deltaTime;

			// The camera's target player gets a shake of at least 5 for as long as the timer runs.
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5.0f);

			if (shakeTimer > 0.0f)
			{
				// The offset traces a circle of radius 5 around the start position, with
				// shakeTimer used directly as radians.
				position.x = start.x + (Mathf.Sin(shakeTimer) * 5.0f);
				position.y = start.y + (Mathf.Cos(shakeTimer) * 5.0f);
			}
			else
			{
				// On the last shake frame the compressor returns to its exact start position and
				// plays the launch sound once.
				position = start;
				FPAudio.PlaySfx(sfxLaunch);
			}
		}

		checkObject = null;
		while (FPStage.ForEach(SAJunkCubeDebris.classID, ref checkObject))
		{
			SAJunkCubeDebris junkCubeDebris = (SAJunkCubeDebris)checkObject;

			if (FPCollision.CheckOOBB(this, hbTouch, checkObject, junkCubeDebris.hbTouch))
			{
				FPStage.DestroyStageObject(junkCubeDebris);
			}
		}
	}
}
