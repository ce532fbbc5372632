/*
 * Runs the options menu: Update polls input and calls the state delegate, and State_Main moves the
 * selection, swaps the button sprites, opens the controls, audio or display menu (instantiating it
 * and destroying itself), or saves preferences and leaves. UpdateMenuPosition then eases every
 * button toward a target X, gives the selected one its own offset, and places the cursor and text
 * box beside it. Start must run first, because it fills the renderer and position arrays that both
 * of them read.
 */
using UnityEngine;
public class MenuSettings : MonoBehaviour {

	public FPObjectState state;

	[Header("Prefabs")]
	#region
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public Sprite[] textboxSprites;
	public GameObject pfTextBox;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	public float xOffsetRegular;
	public float xOffsetSelected;
	#endregion

	[Header("Menus")]
	#region
	public MenuControls controlsMenu;
	public MenuAudio audioMenu;
	public MenuDisplay displayMenu;
	public GameObject sourceMenu;
	#endregion

	[HideInInspector]
	public int menuSelection;

	private SpriteRenderer[] menuButtons;
	private float[] startX;
	private float[] targetX;
	private int buttonCount;

	private SpriteRenderer textboxRenderer;
	private float genericTimer;

	void Start() {
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];
		textboxRenderer = pfTextBox.GetComponent<SpriteRenderer>();

		menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();

			startX[i] = pfButtons[i].transform.position.x;
			targetX[i] = 0x140 + xOffsetRegular;
		}

		// Index 0 starts at the selected offset because menuSelection starts at 0.
		// UpdateMenuPosition reassigns every target each frame, so this only matters for the first
		// frame.
		targetX[0] = 0x140 + xOffsetSelected;

		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i].sprite = menuSpritesRegular[i];
		}

		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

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
			// Each call covers 1/w of the remaining distance. With frameScale 1, w is 5, so a
			// button at 400 heading to 320 lands at (400*4+320)/5 = 384.
			float x = (pfButtons[i].transform.position.x * (w-1) + targetX[i]) / w;
			float y = pfButtons[i].transform.position.y;
			float z = pfButtons[i].transform.position.z;

			if (i == menuSelection) {
				cursor.transform.position = new Vector3(x - 32, y, z);
			}

			pfButtons[i].transform.position = new Vector3(x, y, z);
			// Targets go back to the regular offset on every pass, so only the button selected now
			// keeps the selected offset. The previously selected button slides back.
			targetX[i] = 0x140 + xOffsetRegular;

			if (i == menuSelection) {
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 0x90, pfButtons[i].transform.position.y, 
				                                           pfTextBox.transform.position.z);
				targetX[menuSelection] = 0x140 + xOffsetSelected;
				textboxRenderer.sprite = textboxSprites[i];
			}
		}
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
		if (FPStage.menuInput.up) {
			menuSelection--;
			if (menuSelection < 0) {
				// Wraps around: with four buttons, up on 0 gives -1 + 4 = 3.
				menuSelection += buttonCount;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection >= buttonCount) {
				menuSelection -= buttonCount;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.cancel) {
			// The first cancel jumps to the last button and arms a 10-step delay. A cancel made
			// while already on the last button skips this and is handled as leaving, further down.
			if (menuSelection < buttonCount-1) {
				menuSelection = buttonCount-1;
				genericTimer = 10f;

				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}

		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i].sprite = menuSpritesRegular[i];
		}

		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

		// While the delay runs, no confirm or leave action happens. This stops the cancel that
		// moved the cursor from also exiting in the same frame.
		if (genericTimer > 0f) {
			genericTimer -= FPStage.deltaTime;
		} else if (FPStage.menuInput.confirm && menuSelection == 0) {
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			
			Instantiate(controlsMenu);
			Destroy(this.gameObject);
		} else if (FPStage.menuInput.confirm && menuSelection == 1) {
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			
			Instantiate(audioMenu);
			Destroy(this.gameObject);
		} else if (FPStage.menuInput.confirm && menuSelection == 2) {
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			
			Instantiate(displayMenu);
			Destroy(this.gameObject);
		} else if (menuSelection == buttonCount-1) {
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
				// Preferences are saved on every exit from the last button, whether the menu
				// returns to sourceMenu or to the pause menu.
				FPSaveManager.SavePrefs();
				if (sourceMenu != null) {
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					
					Instantiate(sourceMenu);
					Destroy(this.gameObject);
				} else {
					// Without a source menu, the pause menu object is reactivated and its buttons
					// are reset so they can slide in again.
					if (FPStage.pauseMenuObj != null) {
						FPStage.pauseMenuObj.SetActive(true);
						FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
					}

					Destroy(this.gameObject);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
		}

		UpdateMenuPosition();
	}
}
