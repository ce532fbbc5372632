using UnityEngine;

public class FPBossHud : MonoBehaviour
{
	[Header("Hud Prefabs")]
	public GameObject pfHudBase;
	public GameObject pfHudLifePetal;

	[Header("Boss Properties")]
	public float maxHealth;
	public int maxPetals;
    public bool stopTimerOnDeath = false;
	public Vector2 healthBarOffset;
	public Sprite barSprite;

	private FPHudDigit[] hudLifePetals;
	private float hudHealth;
	public float barWidth = 384;
	private bool[] isHudPetalFlashing;

	// State Machine
	public const int STATE_HIDDEN = -1;
	public const int STATE_NORMAL = 0;
	public const int STATE_MOVE_IN = 1;
	public const int STATE_MOVE_OUT = 2;
	[HideInInspector] public int state;
	[HideInInspector] public Vector2 hudPosition;

	// Targeting
	public FPBase360Enemy targetBoss;
	// A rival (a player as a boss) is targeted here instead.
	public PlayerBoss targetPlayerBoss;
	
	void Start()
	{
		hudPosition.x = 320 + healthBarOffset.x;
		hudPosition.y = -334 + healthBarOffset.y;

		// HudBase
		pfHudBase = Instantiate(pfHudBase);

		if(barSprite != null)
		{
			pfHudBase.GetComponent<SpriteRenderer>().sprite = barSprite;
		}

		// HudLifePetals
		GameObject hudLifePetal;
		float tempPetalX = 227;
		hudLifePetals = new FPHudDigit[maxPetals];
		isHudPetalFlashing = new bool[maxPetals];
		for(int i = 0; i < hudLifePetals.Length; i++)
		{
			hudLifePetal = Instantiate(pfHudLifePetal, new Vector3(tempPetalX, 331, 0), new Quaternion());
			hudLifePetals[i] = hudLifePetal.GetComponent<FPHudDigit>();
			// Petals are spread over half the bar width. Example: 384 / 2 / (4 - 1) gives 64 units
			// apart.
			tempPetalX += barWidth/2 / (maxPetals - 1);
		}

		// Init local pos of hud
		hudPosition.x = -320;

		// Init global pos of hud
		pfHudBase.transform.position = hudPosition;

		// The bar waits off screen at x = -320 until MoveIn starts the slide toward the resting x
		// computed above.
		state = STATE_HIDDEN;
	}

	public void MoveIn()
	{
		state = STATE_MOVE_IN;
	}

	void LateUpdate ()
	{
		// With no boss assigned, nothing is shown or updated.
		if(targetBoss == null && targetPlayerBoss == null)
		{
			return;
		}
		float bossHealth = targetBoss != null ? targetBoss.health : targetPlayerBoss.health;

		for(int i = 0; i < hudLifePetals.Length; i++)
		{
			if(FPStage.state == FPStageState.STATE_RUNNING)
			{
				hudLifePetals[i].gameObject.SetActive(true);
			}
			else
			{
				hudLifePetals[i].gameObject.SetActive(false);
			}
		}

		switch(state)
		{
			case STATE_NORMAL:
			{
				// move hudHealth towards the boss health
				if(hudHealth < bossHealth + 1)
				{
					// Move Bar and Health Up Faster than Tracking boss health
					hudHealth += 4 * FPStage.deltaTime;
					if(hudHealth > bossHealth + 1)
					{
						hudHealth = bossHealth + 1;
					}
				}
				else if(hudHealth > bossHealth + 1)
				{
					// The bar drains at a quarter of its refill speed, so losses show gradually.
					hudHealth -= 1 * FPStage.deltaTime;
					if(hudHealth < bossHealth + 1)
					{
						hudHealth = bossHealth + 1;
					}
				}

			}
			break;

			// move the hud in from off screen
			case STATE_MOVE_IN:
				
				// up to the level of the boss health bar
				if(hudPosition.x < 320 + healthBarOffset.x)
				{
					hudPosition.x += FPStage.deltaTime * 30;
				}
				
				// when the bar reaches its resting position,
				// go back to normal state
				if(hudPosition.x >= 320 + healthBarOffset.x)
				{
					// Clamp to the resting x so a large step cannot overshoot it.
					state = STATE_NORMAL;
					hudPosition.x = 320 + healthBarOffset.x;
				}
				
				// set the global position
				pfHudBase.transform.position = hudPosition;

				break;
			// move the bar off the screen
		case STATE_MOVE_OUT:

			if(hudPosition.x > -320)
			{
				hudPosition.x = -320;
			}
			
			// when the bar is off the screen
			if(hudPosition.x <= -320)
			{
				// Leaving snaps straight off screen, then returns to normal so health tracking
				// keeps running while hidden.
				state = STATE_NORMAL;
				hudPosition.x = -320;
			}
			
			// set the position globally
			pfHudBase.transform.position = hudPosition;
			break;
		}

		// During pause, move hud off screen temporarily.
		if( FPStage.state != FPStageState.STATE_PAUSED )
		{
			pfHudBase.transform.position = hudPosition;
		}
		else
		{
			// Only the drawn position moves during pause, so hudPosition is kept and the bar
			// reappears in place afterwards.
			pfHudBase.transform.position = new Vector2(1000, 1000);
		}

		// convert the HUD value which is the bosses life
		// into an update of LifePetal counters.
		int numPetalPts;
		for(int i = 0; i < maxPetals; i++)
		{
			// compute petal score
			int petalMaxPts = (int)(maxHealth/maxPetals);
			// Each petal holds an equal share. Example: maxHealth 100 and 4 petals give 25 points
			// each. With hudHealth 60, petal 0 holds 60 capped to 25, petal 2 holds 10, and petal
			// 3 goes to -15. The digit frame is the share divided by points per frame, so 25 / (6
			// frames - 1) gives 5 points per frame.
			numPetalPts = (int)hudHealth - i * petalMaxPts;
			if(numPetalPts > petalMaxPts) 
			{
				numPetalPts = petalMaxPts;
			}

			// Calculate # of petal pts for each digit
			float petalDigitToPtsRatio = petalMaxPts / (float)(hudLifePetals[i].digitFrames.Length - 1);
			// Set petal to digit value
			hudLifePetals[i].SetDigitValue( (int)(numPetalPts / petalDigitToPtsRatio));
			
			// Set position of petal
			float petalOffset = barWidth/2 / (maxPetals - 1);
			hudLifePetals[i].transform.position = 
				new Vector3(hudPosition.x - barWidth/4 + i * petalOffset, hudPosition.y + 10, -i);

			// hudHealth settles one point above the boss health, so any difference from health + 1
			// means the bar is still moving. While it differs, every petal and the base use the
			// flash material and shake.
			if(hudHealth != bossHealth + 1)
			{
                // Set flashing petals
                if (!isHudPetalFlashing[i])
                {
                    // The flag makes the material swap happen only when flashing starts or stops,
                    // not on every frame.
                    isHudPetalFlashing[i] = true;
                    hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
                    pfHudBase.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
                }

				// Update flashing petal position every frame
				hudLifePetals[i].transform.position = 
					new Vector3(hudPosition.x - barWidth/4 + i * petalOffset, hudPosition.y + 10 + Random.Range(-2f, 2f), -i);
			}
			else
			{
                if (isHudPetalFlashing[i])
                {
                    isHudPetalFlashing[i] = false;
                    hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                    pfHudBase.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                    // Set final position of full petals after flashing once
                    hudLifePetals[i].transform.position =
                        new Vector3(hudPosition.x - barWidth / 4 + i * petalOffset, hudPosition.y + 10, -i);
                }
			}
		}

		// Update state if boss dies
		if(bossHealth <= 0)
		{
			if(stopTimerOnDeath)
			{
				FPStage.timeEnabled = false;
			}
			// This runs on every frame while health is at or below zero, so the bar stays in the
			// leaving state.
			state = STATE_MOVE_OUT;
		}
	}
}
