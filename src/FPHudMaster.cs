/*
 * Builds a head-up display under this object and refreshes it every frame from the object named
 * "Player 1" and the current stage. Start instantiates every graphic while the HUD sits at the
 * origin, parents each one to this transform, keeps the ones that change in fields, and then
 * places the HUD 64 units up so it can slide in. LateUpdate first moves or animates the HUD
 * according to state. It then writes timer, time limit, crystal, energy, life, shield, oxygen and
 * prompt values into FPHudDigit frames and bar scales. It also starts the restart or game-over
 * transition after a knockout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * Displays the HUD.
 */
public class FPHudMaster : MonoBehaviour {

	/* Prefabs */
	[Header("Hud Prefabs")]
	public GameObject pfHudBase;
	public GameObject pfHudDigit;

	public GameObject pfHudEnergyBar;
	public GameObject pfHudEnergyIcon;

	public GameObject pfHudCrystal;
	public GameObject pfHudCrystalBar;
	public GameObject pfHudCrystalIcon;

	public GameObject pfHudLifeIcon;
	public GameObject pfHudLifePetal;
	public GameObject pfHudShield;
	public GameObject pfHudBike;

	public GameObject pfHudTimer;
	public GameObject pfHudTimeLimit;
	public GameObject pfHudTimeLimitDigit;
	public GameObject pfBigHand;
	public GameObject pfLittleHand;

	public GameObject pfHudBonusBar;
	public GameObject pfHudBonusIcon;
	public GameObject pfHudWaterMeter;
	public GameObject pfHudGameOver;

	public MenuText pfText;
	public FPHudDigit pfButton;
	public GameObject pfButtonPrompt;

	/* References */

	GameObject hudTimeLimitBar;
	/// <summary>
	/// Shown only while the player has a water surface; its frame is the player's oxygen level.
	/// </summary>
	FPHudDigit hudWaterMeter;

	/// <summary>
	/// Holds the thousands digit of the crystal count, hudCrystals[0], which is moved out of view
	/// while that digit is zero.
	/// </summary>
	GameObject hudCrystalLastDigit;
	GameObject hudCrystalBar;
	GameObject hudCrystalIcon;

	[HideInInspector]
	public GameObject buttonPrompt;

	/// <summary>
	/// Two prompt icons, each with its own label child: index 0 shows the up input and index 1
	/// shows the jump input.
	/// </summary>
	FPHudDigit[] pfButtonIcons;
	MenuText[] pfButtonIconLabel;
	KeyMapping[] keyMapping;
	/// <summary>
	/// Local x offset of each prompt icon inside buttonPrompt, so the icon sits to the left of the
	/// prompt text.
	/// </summary>
	float buttonXOffset = -44;

	/* Constants */
	public const int STATE_NORMAL = 0;
	public const int STATE_MOVE_IN = 1; // Hud is not on-screen
	public const int STATE_MOVE_OUT = 2; // Hud is on-screen

	/* Information */
	[HideInInspector]
	public int state;
	[HideInInspector]
	public Vector2 hudPosition;
	[HideInInspector]
	public FPPlayer targetPlayer;

	FPHudDigit[] hudEnergy = new FPHudDigit[1];
	[HideInInspector]
	public FPHudDigit[] hudTime = new FPHudDigit[6];
	public FPHudDigit[] hudTimeLimit = new FPHudDigit[6];
	FPHudDigit[] hudCrystals = new FPHudDigit[4];
	[HideInInspector]
	public FPHudDigit[] hudLives = new FPHudDigit[1];
	[HideInInspector]
	public FPHudDigit[] hudLifeIcon = new FPHudDigit[1];
	[HideInInspector]
	public FPHudDigit[] hudBike = new FPHudDigit[1];

	/// <summary>
	/// Petal count decided once in Start from healthMax and the life powerups; maxShields is set
	/// equal to it.
	/// </summary>
	int maxPetals;
	int maxShields;
	FPHudDigit[] hudLifePetals;
	/// <summary>
	/// Tracks which petals currently use the hit material, so each material is swapped once per
	/// change instead of every frame.
	/// </summary>
	bool[] isHudPetalFlashing;
	/// <summary>
	/// Displayed health that eases toward targetPlayer.health by 0.1 per deltaTime unit, only in
	/// STATE_NORMAL; it starts at 0, so petals fill up once the HUD has arrived.
	/// </summary>
	float hudHealth;
	FPHudDigit[] hudShields;
	int hudShieldID;
	int hudShieldHealth;
	/// <summary>
	/// Blink animation clocks: the life icon one goes negative to make a random pause, and the
	/// energy one (below) drives icon frames.
	/// </summary>
	float lifeIconBlinkTimer;
	float bikeIconBlinkTimer;

	float energyBlinkTimer;
	bool isEnergyFull;

	Vector3 hudBonusBarScale = new Vector3(1,1,1);
	Vector3 hudEnergyBarScale;

	/// <summary>
	/// Time remaining, in hundredths of a second, at which the next warning sound plays; 2000
	/// covers the last 20 seconds.
	/// </summary>
	int countdownThreshold;



	GameObject clockBigHand;
	GameObject clockLittleHand;

	GameObject energyBarGraphic;
	FPHudDigit energyGraphic;

	GameObject bonusIconGraphic;
	GameObject bonusBarGraphic;
	FPHudDigit bonusGraphic;

	GameObject gameOverText;


	/// <summary>
	/// Draws a 48 by 48 black square in the editor so the HUD object can be found in the scene
	/// view.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = new Color(0,0,0);
		Gizmos.DrawCube (transform.position, new Vector3(48,48,1));
	}



	// Use this for initialization
	void Start () {

		/* Acquire key references here! */
		targetPlayer = GameObject.Find ("Player 1").GetComponent<FPPlayer>();



		/* Set initial variables */
		hudPosition.x = 0; hudPosition.y = 0;
		// The HUD is held at the origin while its parts are created, so the world positions passed
		// to Instantiate equal their local positions after parenting.
		transform.position = hudPosition;
		hudEnergyBarScale.y = 1; hudEnergyBarScale.z = 1;



		/* Create the HUD graphic */
		GameObject go;
		go = Instantiate(pfHudBase);
		go.transform.parent = transform;



		/** Crystal indicator **/

		go = Instantiate(pfHudCrystal);
		go.transform.parent = transform;

		hudCrystalIcon = Instantiate(pfHudCrystalIcon);
		hudCrystalIcon.transform.parent = transform;

		hudCrystalBar = Instantiate(pfHudCrystalBar);
		hudCrystalBar.transform.parent = transform;



		/*** Lives indicator ***/


		go = Instantiate(pfHudLifeIcon);
		go.transform.parent = transform;
		hudLifeIcon[0] = go.GetComponent<FPHudDigit>();

		go = Instantiate(pfHudBike);
		go.transform.parent = transform;
		hudBike[0] = go.GetComponent<FPHudDigit>();
		// Hidden at first; LateUpdate shows it only while the player is CAROL with the special
		// item.
		hudBike[0].GetComponent<SpriteRenderer>().enabled = false;

		/*** Timer ***/

		/* Create clock hands */
		clockLittleHand = Instantiate(pfLittleHand);
		clockLittleHand.transform.parent = transform;

		clockBigHand = Instantiate(pfBigHand);
		clockBigHand.transform.parent = transform;

		go = Instantiate(pfHudTimer);
		go.transform.parent = transform;

		gameOverText = Instantiate(pfHudGameOver);
		gameOverText.transform.parent = transform;

		/* Create energy system base */
		go = Instantiate(pfHudEnergyIcon, new Vector3(24,-16,0), new Quaternion());
		go.transform.parent = transform;
		hudEnergy[0] = go.GetComponent<FPHudDigit>();
		energyBarGraphic = Instantiate(pfHudEnergyBar);
		energyBarGraphic.transform.parent = transform;

		/* Create bonus time system base */
		bonusIconGraphic = Instantiate(pfHudBonusIcon, new Vector3(320,-336,0), new Quaternion());
		bonusIconGraphic.transform.parent = transform;
		bonusBarGraphic = Instantiate(pfHudBonusBar);
		bonusBarGraphic.transform.parent = transform;

		/* Create timer */
		go = Instantiate(pfHudDigit, new Vector3(507,-31,0), new Quaternion());
		go.transform.parent = transform;
		// The six timer digits form three pairs (minutes, seconds, hundredths), with a 14-unit
		// step inside a pair and a wider gap between pairs.
		hudTime[0] = go.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(521,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudTime[1] = go.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(547,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudTime[2] = go.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(561,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudTime[3] = go.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(587,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudTime[4] = go.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(601,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudTime[5] = go.GetComponent<FPHudDigit>();

		/* Create Time Limit Timer for characters who has such powerup. */
		if (targetPlayer.IsPowerupActive(FPPowerup.TIME_LIMIT)) {
			// Time limit parts are only created when the powerup is active at start; otherwise
			// hudTimeLimit keeps its null entries.
			go = Instantiate (pfHudTimeLimit);
			go.transform.parent = transform;
			hudTimeLimitBar = go;
			go = Instantiate(pfHudTimeLimitDigit, new Vector3(83,-62,0), new Quaternion());
			go.transform.parent = transform;
			hudTimeLimit[0] = go.GetComponent<FPHudDigit>();
			go = Instantiate(pfHudTimeLimitDigit, new Vector3(93,-62,0), new Quaternion());
			go.transform.parent = transform;
			hudTimeLimit[1] = go.GetComponent<FPHudDigit>();
			go = Instantiate(pfHudTimeLimitDigit, new Vector3(109,-62,0), new Quaternion());
			go.transform.parent = transform;
			hudTimeLimit[2] = go.GetComponent<FPHudDigit>();
			go = Instantiate(pfHudTimeLimitDigit, new Vector3(119,-62,0), new Quaternion());
			go.transform.parent = transform;
			hudTimeLimit[3] = go.GetComponent<FPHudDigit>();
			go = Instantiate(pfHudTimeLimitDigit, new Vector3(135,-62,0), new Quaternion());
			go.transform.parent = transform;
			hudTimeLimit[4] = go.GetComponent<FPHudDigit>();
			go = Instantiate(pfHudTimeLimitDigit, new Vector3(145,-62,0), new Quaternion());
			go.transform.parent = transform;
			hudTimeLimit[5] = go.GetComponent<FPHudDigit>();

			countdownThreshold = 2000;
		}

		/* Create crystal count */
		hudCrystalLastDigit = Instantiate(pfHudDigit, new Vector3(345,1000+31,0), new Quaternion());
		// Created at y 1031, out of view; LateUpdate moves it to y -31 once the count reaches
		// 1000.
		hudCrystalLastDigit.transform.parent = transform;
		hudCrystals[0] = hudCrystalLastDigit.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(345+14,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudCrystals[1] = go.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(345+14+14,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudCrystals[2] = go.GetComponent<FPHudDigit>();
		go = Instantiate(pfHudDigit, new Vector3(345+14+14+14,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudCrystals[3] = go.GetComponent<FPHudDigit>();

		go = Instantiate(pfHudDigit, new Vector3(307,-31,0), new Quaternion());
		go.transform.parent = transform;
		hudLives[0] = go.GetComponent<FPHudDigit>();

		/* Handle how many petals to draw on screen */
		if (targetPlayer != null) {
			// MAX_LIFE_UP adds one petal and MAX_LIFE_DOWN removes one; the casts drop any
			// fractional part of healthMax.
			if (targetPlayer.IsPowerupActive(FPPowerup.MAX_LIFE_UP)) {
				maxPetals = (int)targetPlayer.healthMax + 1;
			} else if (targetPlayer.IsPowerupActive(FPPowerup.MAX_LIFE_DOWN)) {
				maxPetals = (int)targetPlayer.healthMax - 1;
			} else {
				maxPetals = (int)targetPlayer.healthMax;
			}
		}

		// Petals start further left and sit closer together as their count grows; for 5 petals
		// they start at x 63 and step by 26, giving 63, 89, 115, 141 and 167.
		float xPos = 88-maxPetals*5;



		/* Create life petal graphics */

		hudLifePetals = new FPHudDigit[maxPetals];
		isHudPetalFlashing = new bool[maxPetals];
		for (int i = 0; i < hudLifePetals.Length; i++) {

			go = Instantiate(pfHudLifePetal, new Vector3(xPos,-31,0), new Quaternion());
			go.transform.parent = transform;
			hudLifePetals[i] = go.GetComponent<FPHudDigit>();
			xPos += 36-maxPetals*2;

		}



		/* Create shield icons */

		xPos = 88-maxPetals*5;

		// Shields reuse the petal positions with z -1, so each shield is drawn over the petal in
		// the same slot.
		maxShields = maxPetals;
		hudShields = new FPHudDigit[maxShields];
		for (int i = 0; i < hudShields.Length; i++) {

			go = Instantiate(pfHudShield, new Vector3(xPos,-31,-1), new Quaternion());
			go.transform.parent = transform;
			hudShields[i] = go.GetComponent<FPHudDigit>();
			xPos += 36-maxPetals*2;

		}
		go = Instantiate(pfHudWaterMeter);
		go.transform.parent = transform;
		hudWaterMeter = go.GetComponent<FPHudDigit>();
		buttonPrompt = Instantiate(pfButtonPrompt);
		buttonPrompt.transform.parent = transform;

		// Icons get sorting order 101 and the prompt's layer so they render with the prompt; each
		// label is parented to its icon so they move and toggle together.
		pfButtonIcons = new FPHudDigit[2];
		pfButtonIconLabel = new MenuText[2];
		for (int i = 0; i < pfButtonIcons.Length; i++) {
			pfButtonIcons[i] = Instantiate<FPHudDigit>(pfButton);
			pfButtonIcons[i].GetComponent<SpriteRenderer>().sortingOrder = 101;
			pfButtonIcons[i].transform.parent = buttonPrompt.transform;
			pfButtonIcons[i].transform.localPosition = new Vector3(buttonXOffset, 0, 0);
			pfButtonIcons[i].gameObject.layer = buttonPrompt.gameObject.layer;
			pfButtonIconLabel[i] = Instantiate<MenuText>(pfText);
			pfButtonIconLabel[i].GetComponent<MeshRenderer>().sortingOrder = 101;
			pfButtonIconLabel[i].transform.parent = pfButtonIcons[i].transform;
			pfButtonIconLabel[i].transform.localPosition = new Vector3(0f, -2f, -2f);	// Bump it since the Button Sprite is drawn at (0,0,-1)
			pfButtonIconLabel[i].gameObject.layer = buttonPrompt.gameObject.layer;
		}

		// Icon 0 is bound to the primary input of the up button and icon 1 to the jump button;
		// LateUpdate picks which one is shown.
		FPStage.ButtonGraphic(pfButtonIcons[0], pfButtonIconLabel[0],
				pfButtonIconLabel[0].GetComponent<TextMesh>(), Controls.buttons.up.primaryInput.ToString());
		FPStage.ButtonGraphic(pfButtonIcons[1], pfButtonIconLabel[1],
				pfButtonIconLabel[1].GetComponent<TextMesh>(), Controls.buttons.jump.primaryInput.ToString());



		/* Begin move-in */
		hudPosition.y = 64;
		// Starting 64 units up, with STATE_MOVE_IN, makes LateUpdate slide the HUD down to y 0.
		transform.position = hudPosition;
		state = STATE_MOVE_IN;
	}



	// Update is called once per frame
	void LateUpdate () {



		/* ID check first */
		if (targetPlayer == null)
			return;



		/* Hud States */
		switch (state) {
		// Health only animates once the HUD is in place; during either move, hudHealth keeps its
		// last value.
		case STATE_NORMAL:
			/* Animate health */
			if (hudHealth < targetPlayer.health) {
				hudHealth += 0.1f * FPStage.deltaTime;
				if (hudHealth > targetPlayer.health) hudHealth = targetPlayer.health;
			} else if (hudHealth > targetPlayer.health) {
				hudHealth -= 0.1f * FPStage.deltaTime;
				if (hudHealth < targetPlayer.health) hudHealth = targetPlayer.health;
			}
			break;

		case STATE_MOVE_IN:
			// Moves down 1.5 units per deltaTime unit, then snaps to exactly 0 and returns to
			// STATE_NORMAL.
			if (hudPosition.y > 0) hudPosition.y -= FPStage.deltaTime * 1.5f;
			if (hudPosition.y <= 0) {
				state = STATE_NORMAL;
				hudPosition.y = 0;
			}
			transform.position = hudPosition;
			break;

		case STATE_MOVE_OUT:
			// Same slide upward, clamped at 80, which also ends in STATE_NORMAL.
			if (hudPosition.y < 80) hudPosition.y += FPStage.deltaTime * 1.5f;
			if (hudPosition.y >= 80) {
				state = STATE_NORMAL;
				hudPosition.y = 80;
			}
			transform.position = hudPosition;
			break;

		}



		/* Handle Clocks */
		hudTime[0].SetDigitValue((int)(FPStage.currentStage.minutes/10));
		// Each pair of digits is the tens and units of one stage clock field.
		hudTime[1].SetDigitValue((int)(FPStage.currentStage.minutes%10));
		hudTime[2].SetDigitValue((int)(FPStage.currentStage.seconds/10));
		hudTime[3].SetDigitValue((int)(FPStage.currentStage.seconds%10));
		hudTime[4].SetDigitValue((int)(FPStage.currentStage.milliSeconds/10));
		hudTime[5].SetDigitValue((int)(FPStage.currentStage.milliSeconds%10));


		/* Time Limit Timer */
		if (targetPlayer.IsPowerupActive(FPPowerup.TIME_LIMIT)) {
			// Converts the stage clock to hundredths of a second, treating milliSeconds as a 0 to
			// 99 count; 1:02.34 gives 6000 + 200 + 34 = 6234.
			int currentTime = FPStage.currentStage.minutes*60*100 + FPStage.currentStage.seconds*100 + FPStage.currentStage.milliSeconds;
			// The target time is in seconds, so it is multiplied by 100 to match currentTime.
			int timeRemaining = FPStage.currentStage.targetTimeInSeconds*100 - currentTime;
			// Digits are tens of minutes, minutes, tens of seconds, seconds, tenths and
			// hundredths; 12345 (123.45 s) shows 0, 2, 0, 3, 4, 5, that is 2:03.45.
			hudTimeLimit[0].SetDigitValue((int)((timeRemaining)/(60*1000)));
			hudTimeLimit[1].SetDigitValue((int)((timeRemaining)/(60*100))%10);
			hudTimeLimit[2].SetDigitValue((int)((timeRemaining)/(100*10))%6);
			hudTimeLimit[3].SetDigitValue((int)((timeRemaining)/100)%10);
			hudTimeLimit[4].SetDigitValue((int)((timeRemaining)/10)%10);
			hudTimeLimit[5].SetDigitValue((int)((timeRemaining))%10);

			// The powerup entries are set to NONE before the bar and digits are destroyed; later
			// frames reach the SetDigitValue calls above only while IsPowerupActive still reports
			// TIME_LIMIT.
			if (timeRemaining <= 0) {

				/* Remove the time limit powerup from player */
				if (targetPlayer.powerups.Length > 0) {
					for (int i = 0; i < targetPlayer.powerups.Length; i++)
						if (targetPlayer.powerups[i] == FPPowerup.TIME_LIMIT) targetPlayer.powerups[i] = FPPowerup.NONE;
				}

				/* Dispose the time limit bar and its digits */
				Destroy(hudTimeLimitBar.gameObject);
				Destroy(hudTimeLimit[0].gameObject);
				Destroy(hudTimeLimit[1].gameObject);
				Destroy(hudTimeLimit[2].gameObject);
				Destroy(hudTimeLimit[3].gameObject);
				Destroy(hudTimeLimit[4].gameObject);
				Destroy(hudTimeLimit[5].gameObject);

			} else if (timeRemaining <= 6000) {
				// In the last 60 seconds the blue channel oscillates as 0.75 +
				// 0.5·sin(timeRemaining/4), which makes the digits flicker.
				for (int i = 0; i < 6; i++) {
					hudTimeLimit[i].GetComponent<SpriteRenderer>().color = new Color(1,1,0.75f + Mathf.Sin (timeRemaining/4f)*0.5f,1);
				}
				// The threshold drops by 100 per sound, giving one beep per second from 20 seconds
				// down; after a larger jump, one beep plays per frame until the threshold catches
				// up.
				if (countdownThreshold >= timeRemaining) {
					countdownThreshold -= 100;
					FPAudio.PlaySfx(FPAudio.SFX_TIMELIMIT);
				}
			}
		}



		// The count is split into thousands, hundreds, tens and units; 1234 gives 1, 2, 3, 4.
		hudCrystals[0].SetDigitValue((int)(targetPlayer.totalCrystals/1000));

		Vector3 lastDigitPos = hudCrystalLastDigit.transform.localPosition;
		Vector3 iconPos = hudCrystalIcon.transform.localPosition;
		// A nonzero thousands digit is brought into view and the icon shifts 12 units left to make
		// room; otherwise the digit is parked at y 1031 and the icon returns to x 335.
		if (hudCrystals[0].digitValue > 0) {
			hudCrystalLastDigit.transform.localPosition = new Vector3(lastDigitPos.x, -31, lastDigitPos.z);
			hudCrystalIcon.transform.localPosition = new Vector3(323, iconPos.y, iconPos.z);
		} else {
			hudCrystalLastDigit.transform.localPosition = new Vector3(lastDigitPos.x, 31 + 1000, lastDigitPos.z);
			hudCrystalIcon.transform.localPosition = new Vector3(335, iconPos.y, iconPos.z);
		}

		hudCrystals[1].SetDigitValue((int)((targetPlayer.totalCrystals/100) % 10));
		hudCrystals[2].SetDigitValue((int)((targetPlayer.totalCrystals/10) % 10));
		hudCrystals[3].SetDigitValue((int)((targetPlayer.totalCrystals) % 10));


		// The bar shrinks as crystals reach the extra-life cost; with a cost of 300 and 120
		// crystals its width is 180/300 = 0.6.
		hudCrystalBar.transform.localScale = new Vector3((float)(targetPlayer.extraLifeCost - targetPlayer.crystals)/((float)targetPlayer.extraLifeCost), 1, 1);

		// Energy 100 fills the bar; anything above is capped at scale 1.
		hudEnergyBarScale.x = Mathf.Min(targetPlayer.energy * 0.01f, 1);
		energyBarGraphic.transform.localScale = hudEnergyBarScale;

		// Zero scale hides the bonus icon and bar without deactivating them; the bonus bar width
		// is not capped.
		if (targetPlayer.bonusBarTimer <= 0) {
			bonusIconGraphic.transform.localScale = new Vector3(0,0,0);
			bonusBarGraphic.transform.localScale = new Vector3(0,0,0);
		} else {
			bonusIconGraphic.transform.localScale = new Vector3(1,1,1);
			hudBonusBarScale.x = targetPlayer.bonusBarTimer*0.01f;
			bonusBarGraphic.transform.localScale = hudBonusBarScale;
		}

		hudShieldID = targetPlayer.shieldID;
		hudShieldHealth = targetPlayer.shieldHealth;

		// While paused, the energy and life icon animations stop and the HUD is parked at
		// (1000,1000); the first unpaused frame puts it back at hudPosition.
		if (FPStage.state != FPStageState.STATE_PAUSED) {




			/* Handle how to display energy */
			if (targetPlayer.energy >= 100) {
				// On the first frame at full energy the blink timer restarts from 0, so frames 2
				// to 6 always play from the start, reaching frame 6 after 16 deltaTime units.
				if (!isEnergyFull) {
					isEnergyFull = true;
					energyBlinkTimer = 0;
				}
				energyBlinkTimer = Mathf.Min(energyBlinkTimer + 0.25f * FPStage.deltaTime, 4);

				hudEnergy[0].SetDigitValue(2+(int)energyBlinkTimer);
			} else {
				if (isEnergyFull) {
					isEnergyFull = false;
				}

				// Below full energy the icon alternates between frames 0 and 1 as the timer wraps
				// through 0 to 4.
				hudEnergy[0].SetDigitValue((int)energyBlinkTimer%2);

				energyBlinkTimer = (energyBlinkTimer + 0.1f * FPStage.deltaTime) % 4;
			}

			/* Handle how to display life icon */
			lifeIconBlinkTimer = lifeIconBlinkTimer + 0.5f * FPStage.deltaTime;

			// After a 6-unit blink the timer is sent to between -150 and -60; while it is
			// negative, (int)timer%3 is zero or negative, so Mathf.Max holds the base frame until
			// it climbs back past 0.
			if (lifeIconBlinkTimer >= 6) {
				lifeIconBlinkTimer = Random.Range(-150f, -60f);
			}

			// Each character owns three consecutive frames starting at 0, 3, 6 or 9; BIKECAROL
			// shares CAROL's frames 3 to 5.
			switch (targetPlayer.characterID) {
			case FPCharacterID.LILAC:
				hudLifeIcon[0].SetDigitValue(Mathf.Max(0, (int)lifeIconBlinkTimer%3));
				break;
			case FPCharacterID.CAROL:
				hudLifeIcon[0].SetDigitValue(Mathf.Max(3, 3 + (int)lifeIconBlinkTimer%3));
				break;
			case FPCharacterID.BIKECAROL:
				hudLifeIcon[0].SetDigitValue(Mathf.Max(3, 3 + (int)lifeIconBlinkTimer%3));
				break;
			case FPCharacterID.MILLA:
				hudLifeIcon[0].SetDigitValue(Mathf.Max(6, 6 + (int)lifeIconBlinkTimer%3));
				break;
			case FPCharacterID.NEERA:
				hudLifeIcon[0].SetDigitValue(Mathf.Max(9, 9 + (int)lifeIconBlinkTimer%3));
				break;
			}

			if (targetPlayer.characterID == FPCharacterID.CAROL && targetPlayer.hasSpecialItem) {
				hudBike[0].GetComponent<SpriteRenderer>().enabled = true;
			} else {
				hudBike[0].GetComponent<SpriteRenderer>().enabled = false;
			}

			transform.position = hudPosition;
		} else {
			// While in pause, move the HUD off-view
			transform.position = new Vector2(1000,1000);
		}

		// Only the units digit of lives is shown, so 12 lives display as 2.
		hudLives[0].SetDigitValue((int)(targetPlayer.lives%10));
		// A full turn of the big hand takes 100 milliSeconds units (3.6 degrees each) and the
		// little hand takes 60 seconds; the negative angles turn them clockwise.
		clockBigHand.transform.rotation = Quaternion.Euler(0,0,FPStage.currentStage.milliSeconds*-3.6f);
		clockLittleHand.transform.rotation = Quaternion.Euler(0,0,FPStage.currentStage.seconds*-6);



		/* Handle how many petals' shown */
		int petalValue;
		for (int i = 0; i < maxPetals; i++) {
			// Each petal holds 10 tenths of health; with hudHealth 2.5 the petals get 10, 10, 5
			// and -5, so values can go negative past the current health.
			petalValue = (int)(hudHealth*10) - i*10;
			if (petalValue > 10) petalValue = 10;
			hudLifePetals[i].SetDigitValue(petalValue);

			hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, hudLifePetals[i].transform.position.y, hudLifePetals[i].transform.position.z);

			// While displayed health differs from real health, petals use the hit material and
			// jitter up to 2 units around y -31 relative to the HUD.
			if (hudHealth != targetPlayer.health) {
				if (!isHudPetalFlashing[i]) {
					isHudPetalFlashing[i] = true;
					hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
				}
				hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, -31+Random.Range(-2f,2f)+hudPosition.y, hudLifePetals[i].transform.position.z);
			} else {
				// On the frame flashing stops, only the material is restored; the steady y
				// position is set on the following frame.
				if (isHudPetalFlashing[i]) {
					isHudPetalFlashing[i] = false;
					hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				} else {
					hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, -31+hudPosition.y, hudLifePetals[i].transform.position.z);
				}
			}
		}

		/* Handle shields */
		for (int i = 0; i < maxShields; i++) {
			// Slots below shieldHealth show frame hudShieldID and the rest frame 5; with
			// shieldHealth 2 and four slots, slots 0 and 1 show the ID.
			if (i > hudShieldHealth-1) {
				hudShields[i].SetDigitValue(5);
			} else {
				hudShields[i].SetDigitValue(hudShieldID);
			}
		}

		if (targetPlayer.targetWaterSurface != null) {
			hudWaterMeter.gameObject.SetActive(true);
			hudWaterMeter.SetDigitValue(targetPlayer.oxygenLevel);
		} else {
			hudWaterMeter.gameObject.SetActive(false);
		}



		/* Handle Prompts */
		if (targetPlayer.buttonPromptAction != string.Empty) {
			// The prompt follows a location supplied by the player, and its text is the action
			// string.
			buttonPrompt.transform.position = targetPlayer.buttonPromptLocation;
			buttonPrompt.GetComponentInChildren<TextMesh>().text = targetPlayer.buttonPromptAction;
			// While knocked out the jump icon is shown; otherwise the up icon is shown.
			if (targetPlayer.state == targetPlayer.State_KO) {
				pfButtonIcons[0].gameObject.SetActive(false);
				pfButtonIconLabel[0].gameObject.SetActive(false);
				pfButtonIcons[1].gameObject.SetActive(true);
				pfButtonIconLabel[1].gameObject.SetActive(true);
			} else  {
				pfButtonIcons[0].gameObject.SetActive(true);
				pfButtonIconLabel[0].gameObject.SetActive(true);
				pfButtonIcons[1].gameObject.SetActive(false);
				pfButtonIconLabel[1].gameObject.SetActive(false);
			}

		} else {
			// Place it out of sight.
			buttonPrompt.transform.position = new Vector3(0, 800, 0);
		}

		// Destruction state. Shift to Restart or Gameover
		if (targetPlayer.state == targetPlayer.State_KO && targetPlayer.invincibilityTime < 60 && targetPlayer.genericTimer >= 20f && targetPlayer.genericTimer < 110) {

			// Setting genericTimer to 110 closes the 20 to 110 window, so this block runs once per
			// knockout.
			targetPlayer.genericTimer = 110;

			FPStage.timeEnabled = false;

			/* Acquire transition to Restart Stage. */
			FPScreenTransition transition = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition>();
			transition.transitionType = FPTransitionTypes.WIPE;
			transition.transitionSpeed = 48;

			// Lives are checked before the deduction below, so with 1 life the stage restarts and
			// the player returns with 0.
			if (targetPlayer.lives <= 0) {
				transition.sceneToLoad = "MainMenu";
				FPSaveManager.menuToLoad = FPSaveManager.MENU_CONTINUE;
			} else {
				/* Restart the level. */
				transition.sceneToLoad = SceneManager.GetActiveScene ().name;
				FPStage.checkpointEnabled = true;
			}

			transition.SetTransitionColor(0,0,0);
			transition.BeginTransition();

			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);

			/* Deduct one life. */
			if (!targetPlayer.IsPowerupActive(FPPowerup.STORY_MODE)) {
				// STORY_MODE skips the life loss, but the KO is still recorded in the save.
				targetPlayer.lives--;
			}
			FPSaveManager.currentSave.Local_KO();

		}
		// Game over text only appears once invincibilityTime exceeds 60, which is past the point
		// where the restart block above can fire.
		if (targetPlayer.state == targetPlayer.State_KO && targetPlayer.invincibilityTime > 60 && targetPlayer.genericTimer >= -1 && targetPlayer.lives <= 0) {
			gameOverText.SetActive(true);
			float x,y,z;
			// Each frame moves the text 10% of the way toward (320,-180); x goes 0, 32, 60.8 and
			// so on.
			x = (gameOverText.transform.localPosition.x*9+320)*0.1f;
			y = (gameOverText.transform.localPosition.y*9-180)*0.1f;
			z = gameOverText.transform.localPosition.z;
			gameOverText.transform.localPosition = new Vector3(x,y,z);
		}

	}
}
