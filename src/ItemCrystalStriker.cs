/*
 * Runs a strength-tester prize machine. Damage dealt to the linked gong pushes a meter upward, and
 * when the meter reaches the top the machine opens and fires crystals. Update runs the current
 * state delegate each frame, State_Idle and then State_Open, and `timer` and `accel` are reused
 * with different meanings in each. Update also raises the stage camera's look offset while its
 * target player stands just above the machine.
 */
using UnityEngine;
using System;

public class ItemCrystalStriker : FPBaseObject 
{
	//Class Meta
	public static int classID;

	//Item Box Settings
	[Header("Item Box Settings")]
	public BossWeakpoint gong;
	public GameObject meter;
	public GameObject arrow;
	public GameObject leftCase;
	public GameObject rightCase;
	private FPObjectState state;
	private FPPlayer playerClassRef;
	private float timer;
	private float accel;
	private Vector2 gongOffset;
	private float gongShakeTimer;
	private float gongStartHealth;
	private int crystalsReleased;
	
	//Sounds
	[Header("Sfx Settings")]
	public AudioClip sfxGongHit;
	public AudioClip sfxMeter;
	public AudioClip sfxHitTop;
	public AudioClip sfxPrize;
	
	//Debris Sprites
	[Header("Debris Sprites")]
	public Sprite debrisSprites;
	
	//Initialization
	void Start ()
	{
		// The gong's health is padded by 100 so hits show up as lost health without emptying it;
		// gongStartHealth keeps the unpadded value, which State_Idle also uses as the meter's full
		// height.
		state = new FPObjectState(State_Idle);
		gongOffset.x = gong.transform.localPosition.x;
		gongOffset.y = gong.transform.localPosition.y;
		gongStartHealth = gong.health;
		gong.health += 100;

		base.Start ();
		ItemCrystalStriker.classID = FPStage.RegisterObjectType (this.gameObject, this.GetType().Name);
		objectID = ItemCrystalStriker.classID;

		// The object switches itself off once registration is done.
		gameObject.SetActive (false);
	}
	
	//Main Loop
	void Update ()
	{
		if(state != null)
		{
			state ();
		}
		
		FPBaseObject targetObject = null;
		
		while(FPStage.ForEach(FPPlayer.classID, ref targetObject) == true)
		{
			FPPlayer player = (FPPlayer)targetObject;

			// The box is 100 units to either side and from the machine's y up to 100 above it, and
			// the player must be grounded.
			if(FPCamera.stageCamera.targetPlayer == player && player.onGround == true && player.position.x < position.x + 100.0F && player.position.x > position.x - 100.0F && player.position.y < position.y + 100.0F && player.position.y > position.y)
			{
				FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
			}
		}
	}

	void State_Idle ()
	{
		float delta = 0.0F;

		// Health lost since the last frame is doubled into `delta`, and the gong is refilled, so
		// each hit is measured once.
		if(gong.health < gongStartHealth + 100.0F)
		{
			delta += (gongStartHealth + 100.0F - gong.health) * 2.0F;
			gong.health = gongStartHealth + 100.0F;
		}

		if(delta > 0.0F)
		{
			// A 10-damage hit gives delta 20, so accel becomes at most -2. Because of Min, a
			// weaker hit never cancels a stronger one still in effect.
			accel = Mathf.Min(accel, -delta * 0.1F);
			delta = 0.0F;
		}

		if(timer > 0.0F)
		{
			// While the meter is above zero, accel creeps up by 0.04 per unit of deltaTime, so the
			// rise slows and then turns into a fall.
			accel += 0.04F * FPStage.deltaTime;

			if(timer < 0.0F)
			{
				timer = 0.0F;
			}
		}

		else
		{
			// At or below zero the meter may still be pushed up, but it never falls further.
			if(accel > 0.0F)
			{
				accel = 0.0F;
			}
		}

		timer -= accel * FPStage.deltaTime;
		meter.transform.localScale = new Vector3(1.0F, Mathf.Min(timer * (1.0F / gongStartHealth), 1.0F));

		// The meter counts as full at gongStartHealth, the same value that scales it above.
		if(timer >= gongStartHealth)
		{
			state = new FPObjectState(State_Open);
			timer = 0.0F;
			FPAudio.PlaySfx (sfxHitTop);
			FPAudio.PlaySfx (sfxPrize);
		}
	}

	void State_Open ()
	{
		meter.transform.localScale = new Vector3(1.0F, 1.0F, 1.0F);
		
		timer += FPStage.deltaTime;
		accel += FPStage.deltaTime;

		// The case halves slide apart along a sine of timer*12 degrees. The timer is capped at 10,
		// so they peak at ±24 near timer 7.5 and settle at about ±20.8.
		leftCase.transform.localPosition = new Vector3(Mathf.Sin(0.0174532924F * Mathf.Min(timer, 10F) * 12F) * -24F, 248F, -1F);
		rightCase.transform.localPosition = new Vector3(Mathf.Sin(0.0174532924F * Mathf.Min(timer, 10F) * 12F) * 24F, 248F, -1F);

		// accel is reset to -5, so after the first release each further release comes 15 units of
		// deltaTime later. crystalsReleased caps it at five releases.
		if(accel > 10.0F && crystalsReleased < 5)
		{
			accel = -5.0F;
			Action_ReleaseCrystals ();
			crystalsReleased++;
			FPStage.CreateStageObject (WhiteBurst.classID, position.x, position.y + 248.0F);
		}
	}

	void Action_ReleaseCrystals ()
	{
		// Five angles from 45 to 135 degrees, measured from the object's z rotation. Each gets a
		// crystal 6 units out from the top of the machine, moving outward at speed 6, plus one
		// glass shard with a random jitter of ±3 on each axis.
		for (float i = 45.0F; i <= 135.0F; i += 22.5F)
		{
			ItemCrystal newCrystal = (ItemCrystal)FPStage.CreateStageObject (ItemCrystal.classID, position.x + (Mathf.Cos((base.transform.eulerAngles.z + i) * 0.0174532924F) * 6.0F), position.y + 248.0F + (Mathf.Sin((base.transform.eulerAngles.z + i) * 0.0174532924F) * 6.0F));
			newCrystal.state = new FPObjectState(newCrystal.State_Released);
			newCrystal.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + i) * 0.0174532924F) * 6.0F;
			newCrystal.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + i) * 0.0174532924F) * 6.0F;

			Glass glass = (Glass)FPStage.CreateStageObject (Glass.classID, position.x, position.y);
			glass.velocity.x = Mathf.Cos((base.transform.eulerAngles.z + i) * 0.0174532924F) * 3.0F + UnityEngine.Random.Range(-3.0F, 3.0F);
			glass.velocity.y = Mathf.Sin((base.transform.eulerAngles.z + i) * 0.0174532924F) * 3.0F + UnityEngine.Random.Range(-3.0F, 3.0F);
			glass.gravityStrength = -0.7F;
			glass.debrisSprite = debrisSprites;
		}
	}

	void Action_CrystalRing ()
	{
		FPStage.CreateStageObject (LinePulse.classID, position.x, position.y);
	}
}
