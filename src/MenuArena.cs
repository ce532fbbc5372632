/*
 * Drives the arena main menu. Start counts unlocked and completed challenges for four categories
 * from save data and records button positions. Update refreshes menu input and runs the state
 * delegate, which is always State_Main. State_Main moves the selection over two columns of three
 * buttons (0–2 and 3–5), refreshes the labels, the description and the button sprites, and eases
 * the buttons toward their targets. Confirm on 0 opens the challenge menu and confirm on 5 opens
 * the item menu. Confirm or cancel on 2 leaves the menu. Each of these destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuArena : MonoBehaviour
{
	// -------------------------------------------------------------------------------

	// States
	public FPObjectState state;

	// Prefabs
	[Header("Prefabs")]
	public GameObject[] pfButtons;
	public GameObject pfTextBox;
	public SpriteRenderer[] shadow;
	public Sprite[] menuSpritesRegular, menuSpritesSelected;
	/// <summary>
	/// Per-button target x for the normal and the selected look, indexed like pfButtons and
	/// menuSpritesRegular/Selected.
	/// </summary>
	public float[] xOffsetRegular, xOffsetSelected;
	public MenuText description;

	// Unlock list
	[Header("Challenge List")]
	public int[] arenaUnlockRequirement;
	/// <summary>
	/// Like arenaUnlockRequirement, each entry is an index into FPSaveManager.arenaUnlock, or -1
	/// for always unlocked. An array's length sets how many challenges that category has.
	/// </summary>
	public int[] bossUnlockRequirement;
	public int[] homeRunUnlockRequirement;
	public int[] raceUnlockRequirement;
	// Required amount of unlocked or completed challenges
	private int unlockedArenas, unlockedBosses, unlockedHomeRun, unlockedRaces;
	/// <summary>
	/// Computed once in Start and shown as completed/unlocked. Challenge i of a category reads
	/// challengeRecord[offset + i] using the OFFSET constants below; boss challenge 2 reads index
	/// 33.
	/// </summary>
	private int completedArenas, completedBosses, completedHomeRun, completedRaces;
	// offsets
	const int OFFSET_ARENA = 1, OFFSET_BOSS = 31, OFFSET_HOMERUN = 71, OFFSET_RACE = 81;

	// Text displays
	[Header("Labels")]
	public MenuText labelArenaBattle = null;
	public MenuText labelBossBattle = null;
	public MenuText labelHomeRun = null;
	public MenuText labelRace = null;

	// Menus
	[Header("Menus")]
	public MenuArenaChallengeSelect challengeMenu;
	public MenuItemSelect itemMenu;

	// Local variables
	private int menuSelection;
	private SpriteRenderer[] menuButtons;
	private float[] startX, targetX;
	private int buttonCount;
	private float genericTimer;

	// -------------------------------------------------------------------------------

	void Start () {

		// Load total number of completed challenges
		for (int i = 0; i < this.arenaUnlockRequirement.Length; i++) {

			// Calculate number of unlocked challenges
			if ((this.arenaUnlockRequirement[i] == -1) ||
				(FPSaveManager.arenaUnlock[this.arenaUnlockRequirement[i]])) {
				// The -1 test comes first, so short-circuiting keeps -1 from being used as an
				// arenaUnlock index.
				unlockedArenas++;
			}

			// Calculate number of completed challenges
			if (FPSaveManager.challengeRecord[OFFSET_ARENA + i] > 0) {
				// A positive record counts as completed. This test is separate from the unlock
				// test.
				completedArenas++;
			}
		}

		// Boss Battle
		for (int i = 0; i < this.bossUnlockRequirement.Length; i++) {

			// Calculate number of unlocked challenges
			if ((this.bossUnlockRequirement[i] == -1) ||
				(FPSaveManager.arenaUnlock[this.bossUnlockRequirement[i]])) {
				unlockedBosses++;
			}

			// Calculate number of completed challenges
			if (FPSaveManager.challengeRecord[OFFSET_BOSS + i] > 0) {
				completedBosses++;
			}
		}

		// Home Run
		for (int i = 0; i < this.homeRunUnlockRequirement.Length; i++) {

			// Calculate number of unlocked challenges
			if ((this.homeRunUnlockRequirement[i] == -1) ||
				(FPSaveManager.arenaUnlock[this.homeRunUnlockRequirement[i]])) {
				unlockedHomeRun++;
			}

			// Calculate number of completed challenges
			if (FPSaveManager.challengeRecord[OFFSET_HOMERUN + i] > 0) {
				completedHomeRun++;
			}
		}

		// Race
		for (int i = 0; i < this.raceUnlockRequirement.Length; i++) {

			// Calculate number of unlocked challenges
			if ((this.raceUnlockRequirement[i] == -1) ||
				(FPSaveManager.arenaUnlock[this.raceUnlockRequirement[i]])) {
				unlockedRaces++;
			}

			// Calculate number of completed challenges
			if (FPSaveManager.challengeRecord[OFFSET_RACE + i] > 0) {
				completedRaces++;
			}
		}

		// Initialize variables
		this.buttonCount = this.pfButtons.Length;
		this.startX = new float[this.pfButtons.Length];
		this.targetX = new float[this.pfButtons.Length];
		this.menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < this.buttonCount; i++) {
			this.menuButtons[i] =
				pfButtons[i].GetComponentInChildren<SpriteRenderer>();
			// Original positions are kept so ResetMenuPosition can snap the buttons back later.
			this.startX[i] = this.pfButtons[i].transform.position.x;
			this.targetX[i] = this.xOffsetRegular[i];
		}
		// Button 0 starts aiming at its selected offset to match menuSelection 0.
		// UpdateMenuPosition replaces that target after one easing step.
		this.targetX[0] = this.xOffsetSelected[0];

		// Initial state
		this.menuSelection = 0;
		for (int i = 0; i < this.buttonCount; i++) {
			this.menuButtons[i].sprite = this.menuSpritesRegular[i];
		}
		this.menuButtons[this.menuSelection].sprite =
			this.menuSpritesSelected[this.menuSelection];

		// Initial state
		this.state = new FPObjectState(this.State_Main);

	}

	// -------------------------------------------------------------------------------

	public void ResetMenuPosition () {
		// Snaps each button's x back to the value recorded in Start and leaves y and z alone. It
		// needs Start to have filled startX and buttonCount.
		for (int i = 0; i < this.buttonCount; i++) {
			float newX = this.startX[i];
			float newY = this.pfButtons[i].transform.position.y;
			float newZ = this.pfButtons[i].transform.position.z;
			this.pfButtons[i].transform.position = new Vector3(newX, newY, newZ);
		}
	}

	void UpdateMenuPosition () {

		// Each frame x becomes (x·(speed−1) + target)/speed, covering 1/speed of the remaining
		// gap. With frameScale 1, speed is 5, so x 100 toward target 0 goes to 80, then 64.
		float speed = 5f * FPStage.frameScale;

		for (int i = 0; i < this.buttonCount; i++) {

			// Animate transition
			float newX =
				((this.pfButtons[i].transform.position.x * (speed - 1f)) +
					this.targetX[i]) / speed;
			float newY = this.pfButtons[i].transform.position.y;
			float newZ = this.pfButtons[i].transform.position.z;
			this.pfButtons[i].transform.position = new Vector3(newX, newY, newZ);

			// Reset Targets
			this.targetX[i] = this.xOffsetRegular[i];

			// Set helper to menu selection
			if (i == this.menuSelection) {

				// Enable shadow
				if (this.shadow[i] != null) {
					this.shadow[i].enabled = true;
				}

				// Show Text Box
				if (this.menuSelection == 2 || this.menuSelection == 5) {
					// Only buttons 2 and 5 show the text box, placed 144 to the right of the
					// button. Any other selection parks it at (-300, 1000).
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
			} else {

				// Disable shadow
				if (this.shadow[i] != null) {
					this.shadow[i].enabled = false;
				}
			}
		}
	}

	void Update () {

		// Update input
		if (FPStage.state != FPStageState.STATE_PAUSED) {
			// Input is refreshed only while the stage isn't paused. The state runs only once
			// FPStage.objectsRegistered is true.
			FPStage.UpdateMenuInput();
		}

		// Invoke State
		if (FPStage.objectsRegistered) {
			if (this.state != null) {
				this.state.Invoke();
			}
		}
	}

	void State_Main () {

		// Switch menu selection
		if (FPStage.menuInput.up) {

			// Change menu selection
			this.menuSelection--;
			// Up wraps within a column: from 3 it goes to 2 and is turned into 5, and from 0 it
			// goes to -1 and becomes 2.
			if (this.menuSelection == 2) {
				this.menuSelection = 5;
			} else if (this.menuSelection < 0) {
				this.menuSelection = 2;
			}

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {

			// Change menu selection
			this.menuSelection++;
			// Down also wraps within a column: 2 goes to 3 and becomes 0, and 5 goes to 6 and
			// becomes 3.
			if (this.menuSelection == 3) {
				this.menuSelection = 0;
			} else if (this.menuSelection > 5) {
				this.menuSelection = 3;
			}

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		// Left and Right
		if (FPStage.menuInput.right && this.menuSelection < 3) {
			// Left and right move between columns on the same row; 1 goes to 4 and 4 goes back to
			// 1.
			this.menuSelection += 3;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.left && this.menuSelection > 2) {
			this.menuSelection -= 3;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.cancel && this.menuSelection != 2) {
			// Cancel only moves the cursor to 2. The timer of 10 makes the check below take its
			// first branch, so the same cancel press cannot also leave the menu.
			this.menuSelection = 2;
			this.genericTimer = 10f;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		// Calculate progress
		this.labelArenaBattle.textMesh.text =
			this.completedArenas.ToString() + "/" + this.unlockedArenas.ToString();
		this.labelBossBattle.textMesh.text =
			this.completedBosses.ToString() + "/" + this.unlockedBosses.ToString();
		this.labelHomeRun.textMesh.text =
			this.completedHomeRun.ToString() + "/" + this.unlockedHomeRun.ToString();
		this.labelRace.textMesh.text =
			this.completedRaces.ToString() + "/" + this.unlockedRaces.ToString();

		// Update textbox
		this.description.paragraph[this.menuSelection] =
			this.description.paragraph[this.menuSelection].Replace("<br>", "\n");
		this.description.textMesh.text =
			this.description.paragraph[this.menuSelection];

		// Reset buttons
		for (int i = 0; i < buttonCount; i++) {
			// All sprites are reset first, so only the current selection ends up with its selected
			// sprite.
			this.menuButtons[i].sprite =
				this.menuSpritesRegular[i];
		}
		this.menuButtons[this.menuSelection].sprite =
			this.menuSpritesSelected[this.menuSelection];

		// Check input
		if (this.genericTimer > 0f) {
			this.genericTimer -= FPStage.deltaTime;
		} else if (FPStage.menuInput.confirm && this.menuSelection == 0) {

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

			// Load challenge menu
			Instantiate(this.challengeMenu);

			// Destroy this object
			Destroy(this.gameObject);
		} else if (FPStage.menuInput.confirm && this.menuSelection == 5) {

			// Play sound
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

			// Load item menu
			Instantiate(this.itemMenu);

			// Destroy this object
			Destroy(this.gameObject);
		} else if (this.menuSelection == 2) {
			// If a pause menu object exists, it is reactivated and its buttons are reset.
			// Otherwise a black wipe at speed 48 loads the MainMenu scene with MENU_MAIN as the
			// menu to open.
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {

				// Return to main menu
				if (FPStage.pauseMenuObj != null) {
					FPStage.pauseMenuObj.SetActive(true);
					FPStage.pauseMenuObj.GetComponent<FPPauseMenu>()
						.ResetMenuPosition();
				} else {
					FPScreenTransition transitionControl = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
					transitionControl.transitionType = FPTransitionTypes.WIPE;
					transitionControl.transitionSpeed = 48;
					transitionControl.sceneToLoad = "MainMenu";
					FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
					transitionControl.SetTransitionColor(0, 0, 0);
					transitionControl.BeginTransition();
				}
				// Both ways out destroy this menu.
				Destroy(this.gameObject);

				// Play sound
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}

		// Update Menu Position
		UpdateMenuPosition();
	}
}
