/*
 * Drives a stage-select menu with two selectable entries, plus a HUD for the saved character, two
 * powerup slots and the best time of the selected stage. Start builds the arrays and spawns the
 * time digits and item icons, and Update polls input and calls the state delegate. Every frame,
 * State_Main refreshes the HUD from FPSaveManager, handles movement and confirm, and eases the
 * buttons through UpdateMenuPosition. Confirming entry 0 switches to State_Transition, which waits
 * and then wipes to the scene at sceneToLoad[selectedStage].
 */
using UnityEngine;
public class MenuStageSelect : MonoBehaviour {

	public FPObjectState state;

	[Header("Prefabs")]
	#region
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public GameObject pfTextBox;
	public GameObject pfHudDigit;
	public GameObject pfTimePanel;
	public GameObject pfBlankTimeRecord;
	public FPHudDigit pfCharacterPortrait;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	public float xOffsetRegular;
	public float xOffsetSelected;
	#endregion

	[Header("Items")]
	#region
	public GameObject pfHudPowerup;
	public GameObject[] itemSlot;
	public MenuText[] pfText;
	#endregion

	[Header("Stage Loading")]
	#region
	public bool debugMode;
	public int[] stageID;
	public string[] sceneToLoad;
	/// <summary>
	/// Indexes both stageID and sceneToLoad, so the two arrays are read in parallel. It stays 0
	/// unless the debug keys change it.
	/// </summary>
	private int selectedStage;
	#endregion

	[Header("Menus")]
	#region
	public GameObject sourceMenu;
	private int menuSelection;
	#endregion

	private SpriteRenderer[] menuButtons;
	private float[] startX;
	private float[] targetX;
	private int buttonCount;

	private float genericTimer;

	/// <summary>
	/// Six digits, holding the minute, second and frame pairs of the time record.
	/// </summary>
	private FPHudDigit[] hudTime = new FPHudDigit[6];
	private FPHudDigit[] hudItemIcon = new FPHudDigit[2];

	// Use this for initialization
	void Start() {
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];

		menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			
			startX[i] = pfButtons[i].transform.position.x;
			targetX[i] = 320 + xOffsetRegular;
		}
		
		targetX[0] = 320 + xOffsetSelected;

		menuSelection = 0;

		// Confirm and back are ignored for the first 30 steps after the menu starts.
		genericTimer = 30f;

		for (int i = 0; i < buttonCount; i++) {
			if (menuButtons[i] != null) {
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}
		
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

		// The digits sit at fixed X offsets from the time panel: pairs 14 apart with wider gaps
		// between pairs (15/29, 55/69, 95/109). Each is one unit lower in Z than the panel.
		GameObject digitObj = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 15,
		                                                                      pfTimePanel.transform.position.y,
		                                                                      pfTimePanel.transform.position.z - 1),
		                                              new Quaternion());
		digitObj.transform.parent = this.transform;
		hudTime[0] = digitObj.GetComponent<FPHudDigit>();

		digitObj = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 29,
		                                                           pfTimePanel.transform.position.y,
		                                                           pfTimePanel.transform.position.z - 1),
		                                   new Quaternion());
		digitObj.transform.parent = this.transform;
		hudTime[1] = digitObj.GetComponent<FPHudDigit>();

		digitObj = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 55,
		                                                           pfTimePanel.transform.position.y,
		                                                           pfTimePanel.transform.position.z - 1),
		                                   new Quaternion());
		digitObj.transform.parent = this.transform;
		hudTime[2] = digitObj.GetComponent<FPHudDigit>();

		digitObj = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 69,
		                                                           pfTimePanel.transform.position.y,
		                                                           pfTimePanel.transform.position.z - 1),
		                                   new Quaternion());
		digitObj.transform.parent = this.transform;
		hudTime[3] = digitObj.GetComponent<FPHudDigit>();

		digitObj = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 95,
		                                                           pfTimePanel.transform.position.y,
		                                                           pfTimePanel.transform.position.z - 1),
		                                   new Quaternion());
		digitObj.transform.parent = this.transform;
		hudTime[4] = digitObj.GetComponent<FPHudDigit>();

		digitObj = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 109,
		                                                           pfTimePanel.transform.position.y,
		                                                           pfTimePanel.transform.position.z - 1),
		                                   new Quaternion());
		digitObj.transform.parent = this.transform;
		hudTime[5] = digitObj.GetComponent<FPHudDigit>();

		// The powerup icons also carry FPHudDigit and are set through SetDigitValue with the
		// powerup's integer value.
		digitObj = (GameObject)Instantiate(pfHudPowerup, new Vector3(itemSlot[0].transform.position.x,
		                                                             itemSlot[0].transform.position.y,
		                                                             0),
		                                   new Quaternion());
		digitObj.transform.parent = this.transform;
		hudItemIcon[0] = digitObj.GetComponent<FPHudDigit>();

		digitObj = (GameObject)Instantiate(pfHudPowerup, new Vector3(itemSlot[1].transform.position.x,
		                                                             itemSlot[1].transform.position.y,
		                                                             0),
		                                   new Quaternion());
		digitObj.transform.parent = this.transform;
		hudItemIcon[1] = digitObj.GetComponent<FPHudDigit>();

		state = State_Main;
	}
	
	public void ResetMenuPosition() {
		for (int i = 0; i < buttonCount; i++) {
			float x = startX[i];
			float y = pfButtons[i].transform.position.y;
			float z = pfButtons[i].transform.position.z;
			
			pfButtons[i].transform.position = new Vector3(x, y, z);
		}
	}
	
	void UpdateMenuPosition() {
		float w = (5f * FPStage.frameScale);
		for (int i = 0; i < buttonCount; i++) {
			// Same easing as the settings menu: each call covers 1/w of the distance to targetX.
			float x = (pfButtons[i].transform.position.x * (w-1) + targetX[i]) / w;
			float y = pfButtons[i].transform.position.y;
			float z = pfButtons[i].transform.position.z;
			
			if (i == menuSelection) {
				cursor.transform.position = new Vector3(x - 32, y, z);
			}
			
			pfButtons[i].transform.position = new Vector3(x, y, z);
			targetX[i] = 320 + xOffsetRegular;
			
			if (i == menuSelection) {
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 0x90, pfButtons[i].transform.position.y, 
				                                           pfTextBox.transform.position.z);
				targetX[menuSelection] = 320 + xOffsetSelected;
			}
		}

		// Also eases this object's Y toward 0 by the factor (w-1)/w per call. At w 5, a Y of 100
		// becomes 80, then 64.
		transform.position = new Vector3(transform.position.x, (transform.position.y * (w-1)) / w, transform.position.z);
	}
	
	// Update is called once per frame
	void Update() {
		if (FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}
		
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
	}
	
	private void State_Main() {
		int minButton = 0;
		// Only indices 0 and 1 can be selected, however many buttons exist. With a range of 2, up
		// on 0 gives -1 + 2 = 1.
		int maxButton = 1;
		int buttonRange = maxButton - minButton + 1;

		pfCharacterPortrait.SetDigitValue((int)FPSaveManager.character);
		
		FPPowerup powerup1 = FPSaveManager.powerups[0];
		FPPowerup powerup2 = FPSaveManager.powerups[1];

		hudItemIcon[0].SetDigitValue((int)powerup1);
		hudItemIcon[1].SetDigitValue((int)powerup2);

		pfText[0].textMesh.text = FPSaveManager.GetItemName(powerup1);
		pfText[1].textMesh.text = FPSaveManager.GetItemName(powerup2);

		// An empty item name is replaced with placeholder text.
		if (pfText[0].textMesh.text == string.Empty) {
			pfText[0].textMesh.text = " -No Item- ";
		}

		if (pfText[1].textMesh.text == string.Empty) {
			pfText[1].textMesh.text = " -No Item- ";
		}

		// The record r splits as minutes r / 6000, seconds (r % 6000) / 100 and frames r % 100.
		// For example, 12345 gives 2, 3 and 45, shown as the digits 0 2 0 3 4 5.
		int menuTimeMins = FPSaveManager.timeRecord[stageID[selectedStage]] / 6000;
		int menuTimeSecs = (FPSaveManager.timeRecord[stageID[selectedStage]] % 6000) / 100;
		int menuTimeFrames = FPSaveManager.timeRecord[stageID[selectedStage]] % 100;

		hudTime[0].SetDigitValue(menuTimeMins / 10);
		hudTime[1].SetDigitValue(menuTimeMins % 10);
		hudTime[2].SetDigitValue(menuTimeSecs / 10);
		hudTime[3].SetDigitValue(menuTimeSecs % 10);
		hudTime[4].SetDigitValue(menuTimeFrames / 10);
		hudTime[5].SetDigitValue(menuTimeFrames % 10);

		// A record of 0 or less counts as none: the digits are hidden and the blank-record object
		// is shown instead.
		if (FPSaveManager.timeRecord[stageID[selectedStage]] <= 0) {
			for (int i = 0; i < hudTime.Length; i++) {
				hudTime[i].GetComponent<SpriteRenderer>().enabled = false;
			}

			pfBlankTimeRecord.SetActive(true);
		} else {
			for (int i = 0; i < hudTime.Length; i++) {
				hudTime[i].GetComponent<SpriteRenderer>().enabled = true;
			}

			pfBlankTimeRecord.SetActive(false);
		}

		if (FPStage.menuInput.up) {
			menuSelection--;
			if (menuSelection < minButton) {
				menuSelection += buttonRange;
			}
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection > maxButton) {
				menuSelection -= buttonRange;
			}
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.cancel) {
			// The first cancel moves to entry 1 and arms a 10-step delay. A cancel made while on
			// entry 1 leaves the menu through the branch below.
			if (menuSelection < maxButton) {
				menuSelection = maxButton;
				genericTimer = 10f;
				
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}
		
		for (int i = 0; i < buttonCount; i++) {
			// Buttons without a SpriteRenderer are skipped.
			if (menuButtons[i] != null) {
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}
		
		if (menuButtons[menuSelection] != null) {
			menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		}
		
		if (genericTimer > 0f) {
			genericTimer -= FPStage.deltaTime;
		} else if (FPStage.menuInput.confirm && menuSelection == 0) {
			// Confirming entry 0 clears the checkpoint flag, switches to State_Transition with its
			// timer starting from 0, marks the cursor as selected and fades the music.
			FPStage.checkpointEnabled = false;

			genericTimer = 0;
			state = State_Transition;
			cursor.optionSelected = true;
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			FPAudio.FadeMusic(0.03f);

		} else if (menuSelection == 1) {
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				
				Instantiate(sourceMenu);
				Destroy(this.gameObject);
			}
		}

		// Holding a number key picks selectedStage 0 to 9. The time record above shows the new
		// stage from the next frame.
		if (debugMode) {
			if (Input.GetKey(KeyCode.Alpha1)) {
				selectedStage = 1;
			}
			if (Input.GetKey(KeyCode.Alpha2)) {
				selectedStage = 2;
			}
			if (Input.GetKey(KeyCode.Alpha3)) {
				selectedStage = 3;
			}
			if (Input.GetKey(KeyCode.Alpha4)) {
				selectedStage = 4;
			}
			if (Input.GetKey(KeyCode.Alpha5)) {
				selectedStage = 5;
			}
			if (Input.GetKey(KeyCode.Alpha6)) {
				selectedStage = 6;
			}
			if (Input.GetKey(KeyCode.Alpha7)) {
				selectedStage = 7;
			}
			if (Input.GetKey(KeyCode.Alpha8)) {
				selectedStage = 8;
			}
			if (Input.GetKey(KeyCode.Alpha9)) {
				selectedStage = 9;
			}
			if (Input.GetKey(KeyCode.Alpha0)) {
				selectedStage = 0;
			}
		}

		UpdateMenuPosition();
	}

	private void State_Transition() {
		// Waits 30 steps after confirm before starting the wipe.
		if (genericTimer < 30f) {
			genericTimer += FPStage.deltaTime;
		} else {
			FPStage.deltaTime = 1;
			
			FPScreenTransition screenTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			
			screenTransition.transitionType = FPTransitionTypes.WIPE;
			screenTransition.transitionSpeed = 48f;
			// The scene comes from the same selectedStage index that the time record used.
			screenTransition.sceneToLoad = sceneToLoad[selectedStage];
			screenTransition.SetTransitionColor(0, 0, 0);
			screenTransition.BeginTransition();

			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			
			// Disabling the component stops Update, so the transition and its sound start only
			// once.
			this.enabled = false;
		}
	}
}
