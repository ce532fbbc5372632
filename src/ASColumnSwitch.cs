/*
 * Runs a floor switch that fires when stepped on from above or when a linked fake card reaches its
 * faked state. Firing sets target offsets on its columns and toggles other switches. While
 * unpressed it cycles sprites 0 to 3 and emits line pulses. While pressed it shows sprite 4, and
 * it can be released once a linked boss HUD reaches state 2.
 */
using UnityEngine;

public class ASColumnSwitch : FPBaseObject
{
	public static int classID;
	
	[Header("Button Settings")]
	public FPHitBox hbTouch;
	public bool pressed;
	public ASColumn[] columns;
	public float[] newColumnOffset;
	public ASColumnSwitch[] switchesToActivate;
	public ASColumnSwitch[] switchesToDeactivate;
	public Sprite[] switchSprites;
	public FPBossHud activateOnBossDeath;
	public float bossDeathTime;
	public ItemFakeStarCard fakeCardActivation;
	
	[Header("Sfx Settings")]
	public AudioClip sfxPress;
	
	private SpriteRenderer spriteRenderer;
	private float animTimer;
	private int currentFrame;
	private float pulseTimer;
	private bool bossDeath;


    void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 0);
		objectID = classID;
		this.gameObject.SetActive(false);
	}
	
	void Update()
	{
		if (pressed)
        {
			spriteRenderer.sprite = switchSprites[4];

			//Activate Boss death code here
			if (activateOnBossDeath != null && activateOnBossDeath.state == 2 && !bossDeath && bossDeathTime > 0)
				bossDeath = true;

			// The countdown starts only once. bossDeathTime ends at or below zero and is never
			// refilled, so the release happens a single time.
			if (bossDeath)
            {
				bossDeathTime -= FPStage.deltaTime;
				if (bossDeathTime <= 0)
                {
					pressed = false;
					bossDeath = false;
				}
            }
        }
		else
        {
			animTimer += FPStage.deltaTime;
			if (animTimer >= 5)
            {
				animTimer = 0;
				currentFrame++;
				if (currentFrame > 3) currentFrame = 0;
				// A new frame every 5 units, wrapping after frame 3.
				spriteRenderer.sprite = switchSprites[currentFrame];
			}

			//Pulse particles
			pulseTimer += FPStage.deltaTime;
			if (pulseTimer > 60)
            {
				// Resetting to -60 against a threshold of 60 spaces the pulses 120 units apart.
				pulseTimer = -60;
				LinePulse linePulse = (LinePulse)FPStage.CreateStageObject(LinePulse.classID, position.x, position.y);
				linePulse.spawnCrystals = false;
				linePulse.maxRadius = 200;
				linePulse.line.startWidth = 2;
				linePulse.line.endWidth = 2;
            }

			FPBaseObject player = null;
			while (FPStage.ForEach(FPPlayer.classID, ref player))
			{
				FPPlayer fpPlayer = (FPPlayer)player;
				// A press needs a grounded player above the switch's center. Every such player
				// triggers its own press and sound in the same frame.
				if (FPCollision.CheckOOBB(this, hbTouch, player, fpPlayer.hbTouch) && fpPlayer.onGround && fpPlayer.position.y > position.y)
				{
					SwitchPress();
					FPAudio.PlaySfx(sfxPress);
				}
			}

			if (fakeCardActivation != null && fakeCardActivation.state == fakeCardActivation.State_Faked)
            {
				fakeCardActivation = null;
				SwitchPress();
			}
		}
	}

	void SwitchPress()
    {
		pressed = true;
		for (int i = 0; i < columns.Length; i++)
        {
			// newColumnOffset is indexed by column, so it must be at least as long as columns.
			columns[i].targetOffset = newColumnOffset[i];
        }

		if (switchesToActivate.Length > 0)
        {
			for (int i = 0; i < switchesToActivate.Length; i++)
            {
				// Switches to activate are unpressed so players can press them again. Switches to
				// deactivate are marked pressed so they ignore players.
				switchesToActivate[i].pressed = false;
			}
        }
		if (switchesToDeactivate.Length > 0)
		{
			for (int i = 0; i < switchesToDeactivate.Length; i++)
			{
				switchesToDeactivate[i].pressed = true;
			}
		}
	}
}
