/*
 * Runs the end-of-stage results screen as a state machine advanced once per unpaused frame. Start
 * records each panel's resting x, spawns digit and powerup objects beside the panels, computes the
 * lives and item bonuses, and merges collected powerups into the save data. Update then steps
 * animationStep through the header slide and time-record check, a staggered panel slide-in, a
 * crystal tally, a button menu, and finally saving and a wipe to the next scene. LateUpdate
 * redraws the digits each frame from the player's stats and the bonus and total fields that Start
 * and Update set. challengeMode changes the header, the layout, which record table is used and
 * which scene is loaded.
 */
using UnityEngine;

public class FPResultsMenu : MonoBehaviour 
{
	/// <summary>
	/// The PF_ constants index objectList, so the inspector array must be ordered to match and hold
	/// at least 14 entries.
	/// </summary>
	public const int PF_HEADER = 0;
	public const int PF_TIMETEXT = 1;
	public const int PF_TIMEPANEL = 2;
	public const int PF_NEWTIMERECORD = 3;
	public const int PF_GEMSTEXT = 4;
	public const int PF_GEMSPANEL = 5;
	public const int PF_LIVESPANEL = 6;
	public const int PF_LIVESBONUS = 7;
	public const int PF_ITEMPANELA = 8;
	public const int PF_ITEMPANELB = 9;
	public const int PF_ITEMPANELC = 10;
	public const int PF_ITEMBONUS = 11;
	public const int PF_TOTALTEXT = 12;
	public const int PF_TOTALPANEL = 13;

	[Header("Results Settings")]
	public FPHudMaster stageHud;

	// Stat HUD Prefab.
	public GameObject pfHudDigit;
	/// <summary>
	/// Used for the two powerup icons, which are also driven through FPHudDigit, with the powerup
	/// enum value cast to int as the digit.
	/// </summary>
	public GameObject pfHudPowerup;

	// Series of MenuObjects presented in the level results screen.
	public GameObject[] objectList;

	/// <summary>
	/// One element per decimal place, with index 0 the most significant digit; LateUpdate fills
	/// them by splitting the value with / and %.
	/// </summary>
	private FPHudDigit[] hudCores = new FPHudDigit[3];
	private FPHudDigit[] hudCrystals = new FPHudDigit[4];
	private FPHudDigit[] hudLivesBonus = new FPHudDigit[3];
	private FPHudDigit[] hudItemIcon = new FPHudDigit[2];
	private FPHudDigit[] hudItemBonus = new FPHudDigit[4];
	private FPHudDigit[] hudTotalCrystals = new FPHudDigit[6];

	[Header("Challenge Mode Settings")]
	public bool challengeMode;
	/// <summary>
	/// Only index 1 is read, and only in challenge mode, where it replaces the header sprite.
	/// </summary>
	public Sprite[] headerSprite;
	/// <summary>
	/// Index into FPSaveManager.challengeRecord, read and written only when challengeMode is set.
	/// </summary>
	public int challengeID;

	[Header("Menu Prefabs")]
	public MenuCursor cursor;
	/// <summary>
	/// Existing scene buttons, one per menu entry; menuSpritesRegular and menuSpritesSelected need
	/// at least as many entries, since they are indexed by button.
	/// </summary>
	public GameObject[] pfButtons;
	public GameObject pfTextBox;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	/// <summary>
	/// Each is added to 320 to give a button's resting x: the regular offset for unselected buttons
	/// and the selected offset for the highlighted one.
	/// </summary>
	public float xOffsetRegular;
	public float xOffsetSelected;
	/// <summary>
	/// Always within 0..buttonCount-1; up and down wrap around at either end.
	/// </summary>
	private int menuSelection;
	private SpriteRenderer[] menuButtons;
	/// <summary>
	/// Per-button x target, built when the menu starts in step 2 and rewritten by
	/// UpdateMenuPosition on every call.
	/// </summary>
	private float[] targetX;
	private int buttonCount;

	/// <summary>
	/// Both bonuses are fixed once by SetBonuses in Start; if stageHud is null they stay 0.
	/// </summary>
	private int livesBonus;
	private int itemBonus;
	/// <summary>
	/// Shown total, which rises during the tally step until it reaches crystals plus both bonuses.
	/// </summary>
	private int totalCrystals;

	/// <summary>
	/// Steps 0 to 4 have cases in Update; after step 4 the value becomes 5, which has no case, so
	/// the switch does nothing from then on.
	/// </summary>
	private int animationStep;
	/// <summary>
	/// Counts FPStage.deltaTime units within a step. It is not reset between steps 0 and 1, so step
	/// 1's thresholds count from the start of step 0.
	/// </summary>
	private float genericTimer;
	/// <summary>
	/// Sums the amounts added by the tally so that the tally sound plays only after more than 5
	/// have been added, not on every frame.
	/// </summary>
	private int tallyTimer;
	
	/// <summary>
	/// Holds the starting x of each objectList entry; step 2 later overwrites its first entries
	/// with the button start positions, so pfButtons.Length must not exceed objectList.Length.
	/// </summary>
	private float[] startX;
	/// <summary>
	/// Marks which objectList entries step 1 slides left. All start false and, once set, stay true.
	/// </summary>
	private bool[] isActive;

	// Use this for initialization
	void Start () 
	{
	
		// Load the starting positions for each menu object.
		startX = new float[objectList.Length];
		// Sized to match objectList so that the PF_ indices can be used directly on both arrays.
		isActive = new bool[objectList.Length];
		for( int o = 0; o < objectList.Length; o++ )
		{
			startX[o] = objectList[o].transform.position.x;
		}

		// In challenge mode the lives panels are never set active in step 1, and the item panels
		// and bonus are moved up 48 local units.
		if ( challengeMode )
		{
			objectList[PF_HEADER].GetComponent<SpriteRenderer>().sprite = headerSprite[1];
			objectList[PF_ITEMPANELA].transform.localPosition += new Vector3( 0, 48, 0 );
			objectList[PF_ITEMPANELB].transform.localPosition += new Vector3( 0, 48, 0 );
			objectList[PF_ITEMPANELC].transform.localPosition += new Vector3( 0, 48, 0 );
			objectList[PF_ITEMBONUS].transform.localPosition += new Vector3( 0, 48, 0 );
		}

		GameObject digitObject;
		// Every digit is spawned at a fixed offset from its panel, with 14 units between
		// neighbouring digits. Step 1 reapplies the same offsets each frame so the digits follow
		// their sliding panel, so a change here must be matched there.
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_GEMSPANEL].transform.position.x-14, objectList[PF_GEMSPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		// Parented to the results menu so the spawned digits belong to it rather than sitting
		// loose at the scene root.
		digitObject.transform.parent = transform;
		hudCores[0] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_GEMSPANEL].transform.position.x, objectList[PF_GEMSPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudCores[1] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_GEMSPANEL].transform.position.x+14, objectList[PF_GEMSPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudCores[2] = digitObject.GetComponent<FPHudDigit>();

		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_GEMSPANEL].transform.position.x+66, objectList[PF_GEMSPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudCrystals[0] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_GEMSPANEL].transform.position.x+80, objectList[PF_GEMSPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudCrystals[1] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_GEMSPANEL].transform.position.x+94, objectList[PF_GEMSPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudCrystals[2] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_GEMSPANEL].transform.position.x+108, objectList[PF_GEMSPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudCrystals[3] = digitObject.GetComponent<FPHudDigit>();

		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_LIVESBONUS].transform.position.x+8, objectList[PF_LIVESBONUS].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudLivesBonus[0] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_LIVESBONUS].transform.position.x+22, objectList[PF_LIVESBONUS].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudLivesBonus[1] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_LIVESBONUS].transform.position.x+36, objectList[PF_LIVESBONUS].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudLivesBonus[2] = digitObject.GetComponent<FPHudDigit>();

		// The powerup icons come from pfHudPowerup, but both are read as FPHudDigit so that
		// LateUpdate can set the icon by number.
		digitObject = Instantiate( pfHudPowerup, new Vector3( objectList[PF_ITEMPANELA].transform.position.x, objectList[PF_ITEMPANELB].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudItemIcon[0] = digitObject.GetComponent<FPHudDigit>();

		digitObject = Instantiate( pfHudPowerup, new Vector3( objectList[PF_ITEMPANELB].transform.position.x, objectList[PF_ITEMPANELC].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudItemIcon[1] = digitObject.GetComponent<FPHudDigit>();

		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_ITEMBONUS].transform.position.x-6, objectList[PF_ITEMBONUS].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudItemBonus[0] = digitObject.GetComponent<FPHudDigit>();
		
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_ITEMBONUS].transform.position.x+8, objectList[PF_ITEMBONUS].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudItemBonus[1] = digitObject.GetComponent<FPHudDigit>();
		
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_ITEMBONUS].transform.position.x+22, objectList[PF_ITEMBONUS].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudItemBonus[2] = digitObject.GetComponent<FPHudDigit>();
		
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_ITEMBONUS].transform.position.x+36, objectList[PF_ITEMBONUS].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudItemBonus[3] = digitObject.GetComponent<FPHudDigit>();

		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_TOTALPANEL].transform.position.x+66, objectList[PF_TOTALPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudTotalCrystals[0] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_TOTALPANEL].transform.position.x+80, objectList[PF_TOTALPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudTotalCrystals[1] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_TOTALPANEL].transform.position.x+94, objectList[PF_TOTALPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudTotalCrystals[2] = digitObject.GetComponent<FPHudDigit>();
			
		digitObject = Instantiate( pfHudDigit, new Vector3( objectList[PF_TOTALPANEL].transform.position.x+108, objectList[PF_TOTALPANEL].transform.position.y, 0 ), default(Quaternion) ) as GameObject;
		digitObject.transform.parent = transform;
		hudTotalCrystals[3] = digitObject.GetComponent<FPHudDigit>();

		// Has to run after the digits above are created, because it may disable the renderers of
		// hudItemIcon and hudItemBonus.
		SetBonuses();

		// Transfer collected powerups to global savefile here.
		if ( stageHud != null )
		{
			// Only sets flags to true, so powerups already saved are never cleared. The loop is
			// bounded by the save array, so the player's array must be at least that long.
			for ( int p = 0; p < FPSaveManager.collectedPowerups.Length; p++ )
			{
				if ( stageHud.targetPlayer.collectedPowerups[p] )
				{
					FPSaveManager.collectedPowerups[p] = true;
				}
			}
		}

		// Returns game speed to 1 so the results timing runs at normal rate.
		FPStage.SetGameSpeed( 1.0f );
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While the stage is paused the whole sequence freezes, including genericTimer.
		if ( FPStage.state != FPStageState.STATE_PAUSED )
		{
			genericTimer += FPStage.deltaTime;

			switch ( animationStep )
			{
				case 0:
					// Set on every frame of step 0 so the results screen cannot be paused.
					FPStage.currentStage.disablePausing = true;
		
					if ( genericTimer > 30 )
					{
						// Level clear header text box.
						float targetX = startX[0] - FPCamera.stageCamera.xSize;
						Vector3 temp = objectList[0].transform.position;
						// Moves 20% of the remaining distance per frame. For example, x=400 with a
						// target of 80 gives (1600+80)*0.2 = 336, and the next frame gives 272.
						// The target is the start x shifted left by the camera's xSize.
						temp.x = ( temp.x * 4 + targetX ) * 0.2f;
						objectList[0].transform.position = temp;
					}
		
					if ( genericTimer > 80 )
					{
						// The clear time is counted in hundredths of a second: 1'23"45 gives 45 +
						// 2300 + 6000 = 8345.
						int time = FPStage.currentStage.milliSeconds + FPStage.currentStage.seconds * 100 + FPStage.currentStage.minutes * 6000;
						int record;
						if ( challengeMode )
						{
							record = FPSaveManager.challengeRecord[challengeID];
						}
						else
						{
							record = FPSaveManager.timeRecord[FPStage.currentStage.stageID];
						}

						string objectString;
						string zeroMinutes = "0";
						string zeroSeconds = "0";
						string zeroMilliSeconds = "0";
						// A record of 0 means no time has been saved yet, so every field shows
						// dashes.
						if ( record == 0 )
						{
							zeroMinutes = "--";
							zeroSeconds = "--";
							zeroMilliSeconds = "--";
						}
						else
						{
							// record/6000 is integer division, so Floor has nothing left to round.
							// With 8345 this gives minutes 1 and seconds 83%60 = 23, and 45
							// hundredths, each padded to two characters.
							if ( Mathf.Floor( record/6000 ) < 10 )
							{
								zeroMinutes += Mathf.Floor( record/6000 );
							}
							else
							{
								zeroMinutes = Mathf.Floor( record/6000 ).ToString();
							}
							if ( Mathf.Floor( record/100 )%60 < 10 )
							{
								zeroSeconds += Mathf.Floor( record/100 )%60;
							}
							else
							{
								zeroSeconds = ( Mathf.Floor( record/100 )%60 ).ToString();
							}
							if ( record%100 < 10 )
							{
								zeroMilliSeconds += record%100;
							}
							else
							{
								zeroMilliSeconds = ( record%100 ).ToString();
							}
						}
						// Shows the record stored before this run; any new record is written only
						// after this text is built.
						objectString = "TIME\n\nRecord:     " + zeroMinutes + "'" + zeroSeconds + "\"" + zeroMilliSeconds;
						objectList[PF_TIMETEXT].GetComponent<TextMesh>().text = objectString;

						if ( challengeMode )
						{
							// A time of 100 or less (one second or under) never counts as a
							// record. Neither does a time that ties or loses to an existing
							// record; in those cases the new-record sprite is hidden. Otherwise
							// the time is stored, including when no record existed before.
							if ( time <= 100 || ( time >= record && record > 0 ) )
							{
								objectList[PF_NEWTIMERECORD].GetComponent<SpriteRenderer>().enabled = false;
							}
							else
							{
								FPSaveManager.challengeRecord[challengeID] = time;
							}
						}
						else
						{
							if ( time <= 100 || ( time >= record && record > 0 ) )
							{
								objectList[PF_NEWTIMERECORD].GetComponent<SpriteRenderer>().enabled = false;
							}
							else
							{
								FPSaveManager.timeRecord[FPStage.currentStage.stageID] = time;
							}
						}

						if ( challengeMode )
						{
							// Challenge mode relabels the gems heading.
							objectString = "REWARD";
							objectList[PF_GEMSTEXT].GetComponent<TextMesh>().text = objectString;
						}

						// genericTimer carries on from its current value, so on its first frame
						// step 1 is already past its 80 threshold.
						animationStep++;
					}
		
					break;
				
				case 1:
					
					// Each active object slides left at a constant 50 units per deltaTime and is
					// clamped at startX minus the camera width, unlike the eased header slide.
					for ( int o = 0; o < isActive.Length; o++ )
					{
						if ( isActive[o] )
						{
							float targetX = startX[o] - FPCamera.stageCamera.xSize;
							Vector3 temp = objectList[o].transform.position;
							temp.x = Mathf.Max(temp.x-50*FPStage.deltaTime, targetX);
							objectList[o].transform.position = temp;
						} 
					}

					// Each threshold from 80 to 120 activates a further group of panels,
					// staggering their entrance. The digits are re-snapped to their panel every
					// frame with z-1 so they move with the panel and draw in front of it.
					if ( genericTimer > 80 )
					{
						isActive[PF_TIMETEXT] = true;
						isActive[PF_TIMEPANEL] = true;
						isActive[PF_NEWTIMERECORD] = true;

						if ( stageHud != null )
						{
							// Reuses the gameplay HUD's six time digits, placed in three pairs on
							// the time panel, instead of spawning new ones.
							stageHud.hudTime[0].transform.position = new Vector3( objectList[PF_TIMEPANEL].transform.position.x+15, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1 );
							stageHud.hudTime[1].transform.position = new Vector3( objectList[PF_TIMEPANEL].transform.position.x+29, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1 );
							stageHud.hudTime[2].transform.position = new Vector3( objectList[PF_TIMEPANEL].transform.position.x+55, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1 );
							stageHud.hudTime[3].transform.position = new Vector3( objectList[PF_TIMEPANEL].transform.position.x+69, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1 );
							stageHud.hudTime[4].transform.position = new Vector3( objectList[PF_TIMEPANEL].transform.position.x+95, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1 );
							stageHud.hudTime[5].transform.position = new Vector3( objectList[PF_TIMEPANEL].transform.position.x+109, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1 );
						}
					}

					if ( genericTimer > 90 )
					{
						isActive[PF_GEMSTEXT] = true;
						isActive[PF_GEMSPANEL] = true;

						hudCores[0].transform.position = new Vector3( objectList[PF_GEMSPANEL].transform.position.x-14, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1 );
						hudCores[1].transform.position = new Vector3( objectList[PF_GEMSPANEL].transform.position.x, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1 );
						hudCores[2].transform.position = new Vector3( objectList[PF_GEMSPANEL].transform.position.x+14, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1 );
						hudCrystals[0].transform.position = new Vector3( objectList[PF_GEMSPANEL].transform.position.x+66, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1 );
						hudCrystals[1].transform.position = new Vector3( objectList[PF_GEMSPANEL].transform.position.x+80, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1 );
						hudCrystals[2].transform.position = new Vector3( objectList[PF_GEMSPANEL].transform.position.x+94, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1 );
						hudCrystals[3].transform.position = new Vector3( objectList[PF_GEMSPANEL].transform.position.x+108, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1 );
					}
		
					// The lives panel and lives bonus are never activated in challenge mode, so
					// they stay at their starting x.
					if ( !challengeMode )
					{
		
						if ( genericTimer > 100 )
						{
							isActive[PF_LIVESPANEL] = true;
							isActive[PF_LIVESBONUS] = true;
	
							if ( stageHud != null )
							{
								stageHud.hudLives[0].transform.position = new Vector3( objectList[PF_LIVESPANEL].transform.position.x+14, objectList[PF_LIVESPANEL].transform.position.y, objectList[PF_LIVESPANEL].transform.position.z-1 );
								// The life icon sits 10 units left of the panel and one unit lower
								// than the lives count.
								stageHud.hudLifeIcon[0].transform.position = new Vector3( objectList[PF_LIVESPANEL].transform.position.x-10, objectList[PF_LIVESPANEL].transform.position.y-1, objectList[PF_LIVESPANEL].transform.position.z-1 );
							}

							hudLivesBonus[0].transform.position = new Vector3( objectList[PF_LIVESBONUS].transform.position.x+8, objectList[PF_LIVESBONUS].transform.position.y, objectList[PF_LIVESBONUS].transform.position.z-1 );
							hudLivesBonus[1].transform.position = new Vector3( objectList[PF_LIVESBONUS].transform.position.x+22, objectList[PF_LIVESBONUS].transform.position.y, objectList[PF_LIVESBONUS].transform.position.z-1 );
							hudLivesBonus[2].transform.position = new Vector3( objectList[PF_LIVESBONUS].transform.position.x+36, objectList[PF_LIVESBONUS].transform.position.y, objectList[PF_LIVESBONUS].transform.position.z-1 );
						}
					}
		
					if ( genericTimer > 110 )
					{
						isActive[PF_ITEMPANELA] = true;
						isActive[PF_ITEMPANELB] = true;
						isActive[PF_ITEMBONUS] = true;

						hudItemIcon[0].transform.position = new Vector3( objectList[PF_ITEMPANELA].transform.position.x, objectList[PF_ITEMPANELA].transform.position.y, objectList[PF_ITEMPANELA].transform.position.z-1 );
						hudItemIcon[1].transform.position = new Vector3( objectList[PF_ITEMPANELB].transform.position.x, objectList[PF_ITEMPANELB].transform.position.y, objectList[PF_ITEMPANELB].transform.position.z-1 );
						hudItemBonus[0].transform.position = new Vector3( objectList[PF_ITEMBONUS].transform.position.x-6, objectList[PF_ITEMBONUS].transform.position.y, objectList[PF_ITEMBONUS].transform.position.z-1 );
						hudItemBonus[1].transform.position = new Vector3( objectList[PF_ITEMBONUS].transform.position.x+8, objectList[PF_ITEMBONUS].transform.position.y, objectList[PF_ITEMBONUS].transform.position.z-1 );
						hudItemBonus[2].transform.position = new Vector3( objectList[PF_ITEMBONUS].transform.position.x+22, objectList[PF_ITEMBONUS].transform.position.y, objectList[PF_ITEMBONUS].transform.position.z-1 );
						hudItemBonus[3].transform.position = new Vector3( objectList[PF_ITEMBONUS].transform.position.x+36, objectList[PF_ITEMBONUS].transform.position.y, objectList[PF_ITEMBONUS].transform.position.z-1 );

					}
		
					if ( genericTimer > 120 )
					{
						isActive[PF_TOTALTEXT] = true;
						isActive[PF_TOTALPANEL] = true;

						hudTotalCrystals[0].transform.position = new Vector3( objectList[PF_TOTALPANEL].transform.position.x+66, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1 );
						hudTotalCrystals[1].transform.position = new Vector3( objectList[PF_TOTALPANEL].transform.position.x+80, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1 );
						hudTotalCrystals[2].transform.position = new Vector3( objectList[PF_TOTALPANEL].transform.position.x+94, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1 );
						hudTotalCrystals[3].transform.position = new Vector3( objectList[PF_TOTALPANEL].transform.position.x+108, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1 );

						// In challenge mode the timer jumps to at least 240, which cuts the wait
						// before the 270 cutoff that ends the step.
						if ( challengeMode )
						{
							genericTimer = Mathf.Max(genericTimer, 240);
						}
					}
		
					if ( genericTimer > 270 )
					{
						// The timer is reset here so the tally step starts counting from zero.
						genericTimer = 0;
						animationStep++;
					}
		
					break;
				
				case 2:

					// Without a stageHud the target stays 0, so nothing is tallied and the step
					// only waits.
					int targetTotal = 0;
					if ( stageHud != null )
					{
						targetTotal = stageHud.targetPlayer.totalCrystals + livesBonus + itemBonus;
					}

					// The timer is reset to 0 on each tally frame and refilled by deltaTime, so
					// the total rises by one increment per frame. The 130-unit wait only begins
					// once the total reaches its target.
					if ( totalCrystals < targetTotal && genericTimer > 0 )
					{
						genericTimer = 0;

						// Adds a twentieth of what remains, with a minimum of 1, so the count
						// slows as it nears the target: from 0 to 1000 it adds 50, then 47, and
						// the last 19 are added one at a time.
						int tally = Mathf.Max((targetTotal - totalCrystals) / 20, 1);
						totalCrystals = Mathf.Min(totalCrystals + tally, targetTotal);

						tallyTimer += tally;
						if ( tallyTimer > 5 )
						{
							tallyTimer = 0;
							FPAudio.PlaySfx( FPAudio.SFX_TALLY );
						}
					}
					
					// Below 130 this adds deltaTime a second time, on top of the update at the top
					// of Update, so the timer runs at double rate in that range.
					if ( genericTimer < 130 )
					{
						genericTimer += FPStage.deltaTime;
					}
		
					if ( genericTimer >= 130 && genericTimer < 160 )
					{
						// Jumping straight to 160 takes the timer out of the 130–160 window, so
						// the music resumes exactly once.
						genericTimer = 160;
						FPAudio.ResumeMusic();
					}
		
					if ( genericTimer > 180 )
					{
						// After which we go to the default next animation step and initialize the menu.
						buttonCount = pfButtons.Length;
						targetX = new float[pfButtons.Length];
						menuButtons = new SpriteRenderer[buttonCount];
						for ( int b = 0; b < buttonCount; b++ )
						{
							menuButtons[b] = pfButtons[b].GetComponent<SpriteRenderer>();
							// Reuses startX for the buttons' starting x, since the slide-in no
							// longer needs those entries.
							startX[b] = pfButtons[b].transform.position.x;
							targetX[b] = 320+xOffsetRegular;
						}
		
						// Button 0 starts selected, so it gets the selected offset and the
						// selected sprite.
						targetX[0] = 320+xOffsetSelected;
						menuSelection = 0;
						for ( int m = 0; m < buttonCount; m++ )
						{
							menuButtons[m].sprite = menuSpritesRegular[m];
						}
						menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
						genericTimer = 0;
						animationStep++;
					}
					break;

				case 3:
			
					// Positions are eased before input is read, so a selection change shows up in
					// the layout on the following frame.
					UpdateMenuPosition();
		
					FPStage.UpdateMenuInput();
					// With a single button, up and down are ignored and only confirm does
					// anything.
					if ( buttonCount > 1 && FPStage.menuInput.up )
					{
						menuSelection--;
						if ( menuSelection < 0 )
						{
							// Wraps from the first button to the last; for example, with 3
							// buttons, -1 becomes 2.
							menuSelection += buttonCount;
						}
						FPAudio.PlayMenuSfx( FPAudio.SFX_MOVE );
					}
					else if ( buttonCount > 1 && FPStage.menuInput.down )
					{
						menuSelection++;
						if ( menuSelection >= buttonCount )
						{
							menuSelection -= buttonCount;
						}
						FPAudio.PlayMenuSfx( FPAudio.SFX_MOVE );
					}
					else if ( FPStage.menuInput.confirm )
					{
						// menuSelection is not read by step 4; the destination depends only on
						// challengeMode.
						cursor.optionSelected = true;
						genericTimer = 0;
						animationStep++;

						FPAudio.PlayMenuSfx( FPAudio.SFX_SELECT );
					}
		
					// Every button is reset to its regular sprite, and then only the current
					// selection gets the highlighted sprite.
					for ( int m = 0; m < buttonCount; m++ )
					{
						menuButtons[m].sprite = menuSpritesRegular[m];
					}
					menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
					break;
				
				case 4:
					
					// The 50-unit wait runs at double rate, because the top of Update also adds
					// deltaTime.
					if ( genericTimer < 50 )
					{
						genericTimer += FPStage.deltaTime;
					}
					else
					{
						// Fade out.
						// Leave the stage completely.
						FPStage.deltaTime = 1.0f;
						// The game is saved to the current slot before the scene change starts.
						FPSaveManager.SaveToFile(FPSaveManager.fileSlot);

						// Looks up a scene object by its exact name "Screen Transition"; the
						// lookup will not find one if the object is absent or renamed.
						FPScreenTransition screenTransition = GameObject.Find( "Screen Transition" ).GetComponent<FPScreenTransition>();
						screenTransition.transitionType = FPTransitionTypes.WIPE;
						screenTransition.transitionSpeed = 48;
						if ( challengeMode )
						{
							screenTransition.sceneToLoad = "ArenaMenu";
							FPSaveManager.menuToLoad = FPSaveManager.MENU_ARENA;
						}
						else
						{
							screenTransition.sceneToLoad = "MainMenu";
							FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
						}
						screenTransition.SetTransitionColor( 0, 0, 0 );
						screenTransition.BeginTransition();

						FPStage.checkpointEnabled = false;

						FPAudio.PlayMenuSfx( FPAudio.SFX_NEXT );

						// Moves to step 5, which has no case, so the save and transition run only
						// once.
						animationStep++;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Eases each button 20% of the way toward its targetX on each call. The cursor sits 32 units
	/// left of the selected button, and the text box 96 units right of it.
	/// </summary>
	private void UpdateMenuPosition()
	{
		for ( int b = 0; b < buttonCount; b++ )
		{
			float tempX = ( pfButtons[b].transform.position.x * 4.0f + targetX[b] ) * 0.2f;
			float tempY = pfButtons[b].transform.position.y;
			float tempZ = pfButtons[b].transform.position.z;

			if( b == menuSelection )
			{
				cursor.transform.position = new Vector3( tempX-32.0f, tempY, tempZ );
			}

			pfButtons[b].transform.position = new Vector3( tempX, tempY, tempZ );
			// Every target is reset to the regular offset, and only the selected button is given
			// the selected offset again, so a button that loses the selection drifts back.
			targetX[b] = 320+xOffsetRegular;

			if ( b == menuSelection )
			{
				pfTextBox.transform.position = new Vector3( pfButtons[b].transform.position.x+96, pfButtons[b].transform.position.y, pfTextBox.transform.position.z );
				targetX[menuSelection] = 320+xOffsetSelected;
			}
		}
	}

	/// <summary>
	/// Runs after Update each frame, so the digits show values changed in the same frame; Start has
	/// already filled the digit arrays before it.
	/// </summary>
	private void LateUpdate ()
	{
		int crystalScore = 0;
		int coreScore = 0;
		if ( stageHud != null )
		{
			crystalScore = stageHud.targetPlayer.totalCrystals;
			coreScore = stageHud.targetPlayer.cores;
		}

		// Splits the value into decimal places: 1234 gives 1, 2, 3 and 4.
		hudCrystals[0].SetDigitValue( crystalScore / 1000 );
		hudCrystals[1].SetDigitValue( crystalScore % 1000 / 100 );
		hudCrystals[2].SetDigitValue( crystalScore % 100 / 10 );
		hudCrystals[3].SetDigitValue( crystalScore % 10 / 1 );

		// Only three places are shown for cores, because % 1000 drops the thousands.
		hudCores[0].SetDigitValue( coreScore % 1000 / 100 );
		hudCores[1].SetDigitValue( coreScore % 100 / 10 );
		hudCores[2].SetDigitValue( coreScore % 10 / 1 );

		// In challenge mode the lives bonus digits are not updated.
		if ( !challengeMode )
		{
			hudLivesBonus[0].SetDigitValue( livesBonus / 100 );
			hudLivesBonus[1].SetDigitValue( livesBonus % 100 / 10 );
			hudLivesBonus[2].SetDigitValue( livesBonus % 10 / 1 );
		}

		if ( stageHud != null )
		{
			// Iconic powerup panels.
			hudItemIcon[0].SetDigitValue( (int)(stageHud.targetPlayer.powerups[0]) );
			hudItemIcon[1].SetDigitValue( (int)(stageHud.targetPlayer.powerups[1]) );
		}

		hudItemBonus[0].SetDigitValue( itemBonus / 1000 );
		hudItemBonus[1].SetDigitValue( itemBonus % 1000 / 100 );
		hudItemBonus[2].SetDigitValue( itemBonus % 100 / 10 );
		hudItemBonus[3].SetDigitValue( itemBonus % 10 / 1 );

		hudTotalCrystals[0].SetDigitValue( totalCrystals / 1000 );
		hudTotalCrystals[1].SetDigitValue( totalCrystals % 1000 / 100 );
		hudTotalCrystals[2].SetDigitValue( totalCrystals % 100 / 10 );
		hudTotalCrystals[3].SetDigitValue( totalCrystals % 10 / 1 );
	}

	/// <summary>
	/// Computes livesBonus first and then itemBonus, which scales the crystals plus the lives
	/// bonus. If stageHud is null both stay 0 and the item panels stay visible.
	/// </summary>
	private void SetBonuses ()
	{
		if ( stageHud != null )
		{
			// Important to note Life bonus is calculated BEFORE item bonus is calculated.
			if ( challengeMode )
			{
				livesBonus = 0;
			}
			else if ( stageHud.targetPlayer.IsPowerupActive( FPPowerup.STOCK_DRAIN ) )
			{
				livesBonus = Mathf.Max(( stageHud.targetPlayer.lives + 1 ) * 50, 0);
			}
			else if ( stageHud.targetPlayer.IsPowerupActive( FPPowerup.MINUS_STOCK ) )
			{
				livesBonus = Mathf.Max(( stageHud.targetPlayer.lives ) * 50, 0);
			}
			else if ( stageHud.targetPlayer.IsPowerupActive( FPPowerup.EXTRA_STOCK ) )
			{
				livesBonus = Mathf.Max(( stageHud.targetPlayer.lives - 2 ) * 50, 0);
			}
			else
			{
				livesBonus = Mathf.Max(( stageHud.targetPlayer.lives - 1 ) * 50, 0);
			}
			
			// Because livesBonus is added here, the item multipliers also apply to the lives
			// bonus.
			int preBonus = stageHud.targetPlayer.totalCrystals + livesBonus;

			// Item Bonus = Crystals * Multiplier.
			itemBonus = 0;

			for ( int p = 0; p < stageHud.targetPlayer.powerups.Length; p++ )
			{
				// Each slot adds its own product, truncated to an int. If preBonus is 300 and two
				// slots each return 0.1, the bonus is 30 + 30 = 60.
				itemBonus += (int)(preBonus * FPSaveManager.GetItemBonus(stageHud.targetPlayer.powerups[p]));
			}

			// If player has no powerups we don't display the item bonus.
			if ( stageHud.targetPlayer.powerups.Length >= 2 && (int)(stageHud.targetPlayer.powerups[0]) == 0 && (int)(stageHud.targetPlayer.powerups[1]) == 0 )
			{
				objectList[PF_ITEMPANELA].GetComponent<SpriteRenderer>().enabled = false;
				objectList[PF_ITEMPANELB].GetComponent<SpriteRenderer>().enabled = false;
				objectList[PF_ITEMPANELC].GetComponent<SpriteRenderer>().enabled = false;
				objectList[PF_ITEMBONUS].GetComponent<SpriteRenderer>().enabled = false;
				hudItemIcon[0].GetComponent<SpriteRenderer>().enabled = false;
				hudItemIcon[1].GetComponent<SpriteRenderer>().enabled = false;
				hudItemBonus[0].GetComponent<SpriteRenderer>().enabled = false;
				hudItemBonus[1].GetComponent<SpriteRenderer>().enabled = false;
				hudItemBonus[2].GetComponent<SpriteRenderer>().enabled = false;
				hudItemBonus[3].GetComponent<SpriteRenderer>().enabled = false;
			}
		}
	}

}
