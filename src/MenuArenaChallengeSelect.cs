/*
 * Drives the arena challenge list. Start creates a label only for each unlocked challenge and maps
 * visible slots to challenge indices through slotID. Update runs the current state delegate.
 * State_Challenge browses the list and shows description, reward and best time. State_Options
 * chooses Start (0) or Back (1). State_Transition waits, then loads the chosen scene. The list and
 * info panels shift 16 left when entering options and 16 back when leaving, and
 * UpdateChallengeListPosition eases them toward those targets every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuArenaChallengeSelect : MonoBehaviour {

	// -------------------------------------------------------------------------------

	// States
	public FPObjectState state;

	// Prefabs
	public GameObject challengeListPanel, highlight, infoPanel;
	[Header("Prefabs")]
	public GameObject[] pfButtons;
	public GameObject pfTextBox;
	public Sprite[] menuSpritesRegular, menuSpritesSelected;
	public float[] xOffsetRegular, xOffsetSelected;

	// Info Panel
	[Header("Info Panel")]
	public MenuText textDescription;
	public MenuText textReward;
	public MenuText textRecord;

	// Challenge settings
	[Header("Challenge Settings")]
	public MenuText pfChallengeLabel;
	public MenuText challengeNames;
	// Attributes
	public int[] challengeRewards;
	/// <summary>
	/// These arrays run parallel to challengeRewards, whose length sets the number of challenges,
	/// and are indexed by challenge index, not by visible slot. An unlock requirement of -1 means
	/// always unlocked.
	/// </summary>
	public int[] challengeUnlockRequirement;
	public string[] challengeScene;
	public int[] challengeSpawnID;

	// Menus
	[Header("Menus")]
	public MenuArena arenaMenu;

	// Local variables
	private int menuSelection;
	private SpriteRenderer[] menuButtons;
	private float[] startX, targetX;
	private int buttonCount;
	private MenuText[] challengeList;
	/// <summary>
	/// slotID[s] is the challenge index shown in slot s. Only entries below totalSlots are filled.
	/// </summary>
	private int[] slotID;
	private int totalSlots;
	private int challengeSelection;
	/// <summary>
	/// Rest positions are captured in Start. The two panel targets are later moved by ±16 on state
	/// changes.
	/// </summary>
	private float highlightStartY, listTargetX, infoTargetX;
	private float genericTimer;
	const int OFFSET_ARENA = 1;

	// -------------------------------------------------------------------------------

	void Start () {

		// Setup challenge list
		this.challengeList = new MenuText[this.challengeRewards.Length];
		this.slotID = new int[this.challengeRewards.Length];
		// Runs from the last index down, so slot 0 holds the highest unlocked index. With
		// challenges 0–2 all unlocked, slotID is 2, 1, 0.
		for (int i = this.challengeList.Length - 1; i >= 0; i--) {

			// Load challenge
			bool unlocked = false;
			if (this.challengeUnlockRequirement[i] == -1) {
				unlocked = true;
			} else if (FPSaveManager.arenaUnlock[this.challengeUnlockRequirement[i]]) {
				unlocked = true;
			}

			// Check
			if (unlocked) {

				// Setup list entry
				this.challengeList[i] =
					Instantiate(this.pfChallengeLabel);
				// Parenting to the panel makes the labels move with it when the panel scrolls.
				this.challengeList[i].transform.parent =
					this.challengeListPanel.transform;
				// Each label sits 32 below the previous one, starting 10 above the highlight's y:
				// slot 0 at y+10, slot 1 at y−22.
				this.challengeList[i].transform.localPosition = new Vector3(
					this.highlight.transform.localPosition.x,
					this.highlight.transform.localPosition.y +
					(this.totalSlots * -32f) + 10f, 0);
				this.challengeList[i].GetComponent<TextMesh>().text =
					this.challengeNames.paragraph[i];

				// Record ID
				this.slotID[this.totalSlots] = i;

				// Update total slots
				this.totalSlots++;
			}
		}

		// Grab values
		this.highlightStartY = this.highlight.transform.localPosition.y;
		// Targets start at the panels' current positions, so there is no slide until a state
		// change shifts them.
		this.listTargetX = this.challengeListPanel.transform.localPosition.x;
		this.infoTargetX = this.infoPanel.transform.localPosition.x;

		// Initialize variables
		this.buttonCount = this.pfButtons.Length;
		this.startX = new float[this.pfButtons.Length];
		this.targetX = new float[this.pfButtons.Length];
		this.menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < this.buttonCount; i++) {
			this.menuButtons[i] =
				this.pfButtons[i].GetComponentInChildren<SpriteRenderer>();
			this.startX[i] = this.pfButtons[i].transform.position.x;
			this.targetX[i] = this.xOffsetRegular[i];
		}

		// Initial state
		this.menuSelection = 0;
		// Starts in list browsing. menuSelection is only drawn as selected once State_Options
		// runs.
		this.state = new FPObjectState(this.State_Challenge);

	}

	// -------------------------------------------------------------------------------

	void Update () {

		// Update input
		if (FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}

		// Invoke state
		if (FPStage.objectsRegistered) {
			if (this.state != null) {
				this.state.Invoke();
			}
		}
	}

	void UpdateMenuPosition () {

		// Same easing rule as MenuArena, but in local space: each frame covers 1/speed of the gap
		// to the target.
		float speed = 5f * FPStage.frameScale;

		for (int i = 0; i < this.buttonCount; i++) {

			// Animate transition
			float newX =
				((this.pfButtons[i].transform.localPosition.x * (speed - 1f)) +
					this.targetX[i]) / speed;
			float newY = this.pfButtons[i].transform.localPosition.y;
			float newZ = this.pfButtons[i].transform.localPosition.z;
			this.pfButtons[i].transform.localPosition = new Vector3(newX, newY, newZ);

			// Reset Targets
			this.targetX[i] = this.xOffsetRegular[i];

			// Set helper to menu selection
			if (i == this.menuSelection) {
				// FPObjectState is built from a method, so it is a delegate type, and == compares
				// target and method. This is true exactly while the current state is
				// State_Options.
				if (this.state == new FPObjectState(State_Options)) {

					// Show Text Box
					this.pfTextBox.transform.position = new Vector3(
						this.pfButtons[i].transform.position.x + 144f,
						this.pfButtons[i].transform.position.y,
						this.pfTextBox.transform.position.z);
					this.targetX[this.menuSelection] = this.xOffsetSelected[i];
				} else {

					// Hide Text Box
					this.pfTextBox.transform.position = new Vector3(-300f, 1000f,
						this.pfTextBox.transform.position.z);
				}
			}
		}
	}

	void UpdateChallengeListPosition () {

		float speed = 5f * FPStage.frameScale;
		// The panel's y eases toward 32 per selected slot, while the highlight jumps to
		// highlightStartY − 32 per slot, matching the label spacing from Start.
		float offset = this.challengeSelection * 32f;

		// Move panel
		this.challengeListPanel.transform.localPosition = new Vector3(
			((this.challengeListPanel.transform.localPosition.x *
			(speed - 1f)) + this.listTargetX) / speed,
			((this.challengeListPanel.transform.localPosition.y *
			(speed - 1f)) + offset) / speed,
			this.challengeListPanel.transform.localPosition.z);
		this.highlight.transform.localPosition = new Vector3(
			this.highlight.transform.localPosition.x,
			this.highlightStartY - (this.challengeSelection * 32f),
			this.highlight.transform.localPosition.z);

		// Move info panel
		this.infoPanel.transform.localPosition = new Vector3(
				((this.infoPanel.transform.localPosition.x *
				(speed - 1f)) + this.infoTargetX) / speed,
				this.infoPanel.transform.localPosition.y,
				this.infoPanel.transform.localPosition.z);
	}

	// -------------------------------------------------------------------------------

	void State_Challenge () {

		// Reset buttons
		for (int i = 0; i < buttonCount; i++) {
			// While browsing, every button shows its regular sprite.
			this.menuButtons[i].sprite =
				this.menuSpritesRegular[i];
		}

		// Update UI
		UpdateChallengeListPosition();

		// Update description
		this.textDescription.textMesh.text =
			FPStage.WrapText(
				this.textDescription.paragraph[this.slotID[this.challengeSelection]],
				26);

		// Calculate reward
		if (FPSaveManager.challengeRecord[
			1 + this.slotID[this.challengeSelection]] <= 0) {
			this.textReward.textMesh.text =
				this.challengeRewards[this.slotID[this.challengeSelection]].ToString();
		} else {
			this.textReward.textMesh.text = (this.challengeRewards[
				this.slotID[this.challengeSelection]] / 4).ToString();
		}

		// Load record
		if (FPSaveManager.challengeRecord[
			1 + this.slotID[this.challengeSelection]] <= 0) {
			this.textRecord.textMesh.text = "--'--\"--";
		} else {

			// Parse time
			int ms =
				FPSaveManager.challengeRecord[1 + this.slotID[this.challengeSelection]] %
				100;
			int sec =
			(FPSaveManager.challengeRecord[1 + this.slotID[this.challengeSelection]] /
				100) %
				60;
			int min =
			(FPSaveManager.challengeRecord[1 + this.slotID[this.challengeSelection]] /
				6000) %
				100;

			// Correct ms
			string milliSeconds;
			// Pads each part to two digits, so 5 becomes "05".
			if (ms > 9)
				milliSeconds = ms.ToString();
			else
				milliSeconds = "0" + ms.ToString();

			// Correct sec
			string seconds;
			if (sec > 9)
				seconds = sec.ToString();
			else
				seconds = "0" + sec.ToString();

			// Correct min
			string minutes;
			if (min > 9)
				minutes = min.ToString();
			else
				minutes = "0" + min.ToString();

			// Update UI
			this.textRecord.textMesh.text = minutes + "'" + seconds + "\"" + milliSeconds;
		}

		// Update menus
		if (FPStage.menuInput.up) {

			// Update selection
			this.challengeSelection--;
			// Selection wraps across the visible slots: up from slot 0 goes to totalSlots − 1.
			if (this.challengeSelection < 0) {
				this.challengeSelection += this.totalSlots;
			}

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {

			// Update selection
			this.challengeSelection++;
			if (this.challengeSelection >= this.totalSlots) {
				this.challengeSelection -= this.totalSlots;
			}

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.right) {

			// Move to options
			this.state = new FPObjectState(this.State_Options);
			this.menuSelection = 0;
			// Right and confirm both enter options and slide both panels 16 left. They differ only
			// in the sound played.
			this.listTargetX -= 16f;
			this.infoTargetX -= 16f;

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.confirm) {

			// Move to options
			this.state = new FPObjectState(this.State_Options);
			this.menuSelection = 0;
			this.listTargetX -= 16f;
			this.infoTargetX -= 16f;

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		} else if (FPStage.menuInput.cancel) {

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

			// Go back to menu
			Instantiate(this.arenaMenu);

			// Destroy this
			Destroy(this.gameObject);
		}

		// Update Menu Position
		this.UpdateMenuPosition();
	}

	// -------------------------------------------------------------------------------

	void State_Options () {

		// Update UI
		UpdateChallengeListPosition();

		// Update buttons
		for (int i = 0; i < buttonCount; i++) {
			this.menuButtons[i].sprite =
				this.menuSpritesRegular[i];
		}
		this.menuButtons[menuSelection].sprite =
			this.menuSpritesSelected[menuSelection];

		// Switch menu selection
		if (FPStage.menuInput.up) {

			// Change menu selection
			this.menuSelection--;
			if (this.menuSelection < 0) {
				// Option selection wraps over all buttons.
				this.menuSelection += this.buttonCount;
			}

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {

			// Change menu selection
			this.menuSelection++;
			if (this.menuSelection >= this.buttonCount) {
				this.menuSelection -= this.buttonCount;
			}

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.left || FPStage.menuInput.cancel) {

			// Move to challenge
			this.state = new FPObjectState(this.State_Challenge);
			// Restores the 16 shift from entering options, so the panels ease back to their rest
			// spots.
			this.listTargetX += 16f;
			this.infoTargetX += 16f;

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (this.menuSelection == 0 && FPStage.menuInput.confirm) {

			// Disable checkpoints
			FPStage.checkpointEnabled = false;

			// Move to transition
			this.genericTimer = 0f;
			this.state = new FPObjectState(this.State_Transition);

			// Play confirm sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			FPAudio.FadeMusic(0.03f);
		} else if (this.menuSelection == 1 && FPStage.menuInput.confirm) {

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

			// Go back to menu
			Instantiate(this.arenaMenu);

			// Destroy this
			Destroy(this.gameObject);
		}

		// Update Menu Position
		this.UpdateMenuPosition();
	}

	void State_Transition () {

		// Go to stage after delay
		if (this.genericTimer < 30f) {
			// Waits 30 units of FPStage.deltaTime before loading.
			this.genericTimer += FPStage.deltaTime;
		} else {

			// Restore latency
			FPStage.deltaTime = 1f;

			// Start transition
			FPScreenTransition trans =
				GameObject.Find("Screen Transition")
				.GetComponent<FPScreenTransition>();
			trans.transitionType = FPTransitionTypes.WIPE;
			trans.transitionSpeed = 48f;
			// The scene and the spawn ID are chosen through slotID. The component is then
			// disabled, so Update stops and the transition begins only once.
			trans.sceneToLoad = this.challengeScene[this.slotID[this.challengeSelection]];
			trans.SetTransitionColor(0f, 0f, 0f);
			trans.BeginTransition();
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);

			// Configure challenge spawn ID
			FPSaveManager.currentArenaChallenge =
				this.challengeSpawnID[this.slotID[this.challengeSelection]];

			// Remove menu control
			this.enabled = false;
		}

		// Update Menu Position
		this.UpdateMenuPosition();
	}
}
