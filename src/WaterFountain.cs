/*
 * Makes a water column that bobs on a sine wave, animates its sprite frames and pushes upward
 * anything overlapping its hbTouch box. Each frame it lifts and splashes every touching player and
 * every touching MeteorRoller. An optional back sprite is copied in Start and mirrors the front
 * frame.
 */
using UnityEngine;
using System;

public class WaterFountain : FPBaseObject
{
	//Class Meta
	public static int classID;

	//Fountain Settings
	[Header("Fountain Settings")]
	public Sprite[] sprites;
	public FPChildSprite backSprite;
	public float hoverSpeed;
	public float hoverHeight;
	public float hoverAngleOffset;
	public float fountainStrength;
	public float fountainMaxVelocity;
	public FPHitBox hbTouch;

	//Sounds
	[Header("Sfx Settings")]
	public AudioClip sfxSplash;
	[HideInInspector]
	public bool spawnParticles;

	private float startY;
	private float frameTimer;
	private SpriteRenderer front;
	private SpriteRenderer back;

	//Initialization
	void Start ()
	{
		startY = transform.position.y;
		front = GetComponent<SpriteRenderer>();
		
		if(backSprite != null)
		{
			// The prefab is instantiated and parented to this object. Its renderer is then kept on
			// the front sprite's frame.
			backSprite = Instantiate(backSprite);
			backSprite.parentObject = this;
			back = backSprite.GetComponent<SpriteRenderer>();
		}

		base.Start ();
		WaterFountain.classID = FPStage.RegisterObjectType (this.gameObject, this.GetType().Name);
		objectID = WaterFountain.classID;
	}

	void OnDrawGizmosSelected ()
	{
		Vector3 pos1;
		Vector3 pos2;
		
		pos1.z = 0.0F;
		pos2.z = 0.0F;
		
		if(hbTouch.visible == true)
		{
			Gizmos.color = new Color(0.0F, 0.0F, 0.75F, 1.0F);
			pos1.x = transform.position.x + hbTouch.left;
			pos2.x = transform.position.x + hbTouch.right;
			pos1.y = transform.position.y + hbTouch.top;
			pos2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbTouch.left;
			pos2.x = transform.position.x + hbTouch.right;
			pos1.y = transform.position.y + hbTouch.bottom;
			pos2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbTouch.left;
			pos2.x = transform.position.x + hbTouch.left;
			pos1.y = transform.position.y + hbTouch.top;
			pos2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (pos1, pos2);
			pos1.x = transform.position.x + hbTouch.right;
			pos2.x = transform.position.x + hbTouch.right;
			pos1.y = transform.position.y + hbTouch.top;
			pos2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (pos1, pos2);
		}
	}

	//Main Loop
	void Update ()
	{
		// Frames advance at half a frame per unit of deltaTime and wrap at the array length. With
		// 4 sprites, 3.9 + 0.5 = 4.4 wraps to 0.4, which is frame 0. sprites must not be empty.
		frameTimer = frameTimer + (0.5F * FPStage.deltaTime);

		if(frameTimer >= sprites.Length)
		{
			frameTimer = frameTimer - sprites.Length;
		}

		front.sprite = sprites[(int)frameTimer % sprites.Length];
		
		if(back != null)
		{
			back.sprite = front.sprite;
		}
		
		FPBaseObject targetObject = null;
		// Height is set from the angle before it advances, so the bob starts at startY +
		// sin(offset)*hoverHeight.
		position.y = startY + (Mathf.Sin((0.01745329251F * hoverAngleOffset)) * hoverHeight);
		hoverAngleOffset += hoverSpeed * FPStage.deltaTime;

		if(hoverAngleOffset >= 360.0F)
		{
			hoverAngleOffset -= 360.0F;
		}

		while(FPStage.ForEach(FPPlayer.classID, ref targetObject) == true)
		{
			FPPlayer player = (FPPlayer)targetObject;

			//Check if the Player object is touching the water fountain
			if(FPCollision.CheckAABB(this, hbTouch, targetObject, player.hbTouch) == true)
			{
				//Bounce the player
				if(player.currentAnimation == "Jumping" || player.currentAnimation == "DoubleJump" || player.currentAnimation == "Pounce" || player.currentAnimation == "Floating")
				{
					player.SetPlayerAnimation ("Spring");
				}

				// Delegates compare equal when they share target and method, so this matches a
				// player currently in that dive state and turns it into a spring bounce.
				if(player.state == new FPObjectState(player.State_Lilac_DivekickPt2))
				{
					player.state = new FPObjectState(player.State_InAir);
					player.SetPlayerAnimation ("Spring");
				}

				player.jumpReleaseFlag = false;
				player.jumpAbilityFlag = false;
				player.boostCount = 0;

				// A grounded player's ground speed becomes horizontal air speed so the lift can
				// carry them off the floor.
				if(player.onGround == true)
				{
					player.angle = 0.0F;
					player.velocity.x = player.groundVel;
					player.onGround = false;
				}

				// Lift is only added while below the limit, so speed can overshoot it by up to one
				// step. With a limit of 10, a strength of 1.5 and a speed of 9, the result is
				// 10.5.
				if(player.velocity.y < fountainMaxVelocity)
				{
					player.velocity.y += fountainStrength;
				}

				// A splash attached to the player is spawned every overlapping frame. It drifts
				// outward by half its x offset and upward by 0.2 times its y offset plus 1.
				float randomX = UnityEngine.Random.Range(-15.0F, 15.0F);
				float randomY = UnityEngine.Random.Range(-20.0F, 30.0F);
				TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, player.position.x + randomX, player.position.y + randomY);
				splash.parentObject = player;
				splash.velocity.x = randomX * 0.5F;
				splash.velocity.y = (randomY * 0.2F) + 1.0F;
				splash.xOffset = randomX;
				splash.yOffset = randomY;
			}
		}
		
		targetObject = null;

		while(FPStage.ForEach(MeteorRoller.classID, ref targetObject) == true)
		{
			MeteorRoller enemy = (MeteorRoller)targetObject;

			//Check if the enemy is touching the water fountain
			if(FPCollision.CheckAABB(this, hbTouch, targetObject, enemy.hbWeakpoint) == true)
			{
				//Bounce the enemy
				if(enemy.onGround == true)
				{
					enemy.angle = 0.0F;
					enemy.velocity.x = enemy.groundVel;
					enemy.onGround = false;
				}
				
				// Enemies get a hard cap at half the player limit. An enemy already rising faster
				// than that is slowed down to it.
				enemy.velocity.y = Mathf.Min(enemy.velocity.y + fountainStrength, fountainMaxVelocity * 0.5F);

				float randomX = UnityEngine.Random.Range(-15.0F, 15.0F);
				float randomY = UnityEngine.Random.Range(-20.0F, 30.0F);
				TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, enemy.position.x + randomX, enemy.position.y + randomY);
				splash.parentObject = enemy;
				splash.velocity.x = randomX * 0.5F;
				splash.velocity.y = (randomY * 0.2F) + 1.0F;
				splash.xOffset = randomX;
				splash.yOffset = randomY;
			}
		}
	}
}
