/*
 * Runs the in-stage pause menu as a three-state machine: navigating the buttons, confirming a
 * Return, Restart or Quit choice, then waiting before a screen wipe loads the chosen scene. Update
 * reads the shared FPStage.menuInput flags, changes the selection or state and refreshes button
 * sprites. It then calls UpdateMenuPosition, which eases the buttons toward targets rebuilt each
 * frame and moves the cursor and text box. The confirm prompt reuses the first three even slots by
 * hiding other buttons and swapping sprites with QuestionIcons, so entering and leaving the prompt
 * must each swap once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPPauseMenu : MonoBehaviour 
{
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public MenuText[] pfText;
	public GameObject pfTextBox;
	public MenuText pfPlayerInfo;
	public FPHudDigit pfCharacterPortrait;
	public GameObject[] pfItemBox;
	public FPHudDigit[] itemIcon;
	
	[Header("Sprites")]
	public Sprite lockSprite;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	public Sprite[] textBoxSprites;
	SpriteRenderer textBoxSpriteRenderer;
	
	public float xOffsetRegular;
	public float xOffsetSelected;

	[Header("Potion Slot")]
	public SpriteRenderer[] potionSlot;
	public Sprite[] spriteBottom;
	public Sprite[] spriteMiddle;
	public Sprite[] spriteTop;

	[Header("Menus")]
	public MenuSettings settingsMenu;
	public MenuInstructions guideMenu;
	public MenuPhoto cameraMenu;

	SpriteRenderer[] menuButtons;
	/// <summary>
	/// startX keeps each button's scene-placed x so ResetMenuPosition can snap the buttons back,
	/// and targetX is the x each button eases toward.
	/// </summary>
	float[] startX;
	float[] targetX;

	string textToDisplay;
	int currentLetter;
	float[] letterDisplayTimer;

	int buttonCount;

	FPPlayer targetPlayer;

	const int STATE_NAVIGATE = 0;
	const int STATE_OPTION_CONFIRM = 1;
	const int STATE_TRANSITION_READY = 2;

	const int MENU_RESUME = 0;
	const int MENU_SETTINGS = 1;
	const int MENU_RETURN = 2;
	const int MENU_GUIDE = 3;
	const int MENU_RESTART = 4;
	const int MENU_CAMERA = 5;
	const int MENU_QUIT = 6;
	const int MENU_OK = 7;
	const int MENU_CANCEL = 8;
	const int MENU_BLANK = 9;

	const int TEXTBOX_SMALL = 0;
	const int TEXTBOX_MEDIUM = 1;
	const int TEXTBOX_LARGE = 2;

	int menuSelection;
	int confirmSelection;

	string sceneToLoad;

	float timer;
	int state;
	
	void Start () 
	{
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];

		transform.position = new Vector3(320, -180, 0);

		menuButtons = new SpriteRenderer[buttonCount];

		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			startX[i] = pfButtons[i].transform.position.x;
			// Odd-indexed buttons sit 48 units further right, so the buttons form two staggered
			// columns: even indices in one and odd indices in the other.
			targetX[i] = 320f + xOffsetRegular + (i % 2 * 48);
		}

		targetX[0] = 320f + xOffsetSelected;
		textBoxSpriteRenderer = pfTextBox.GetComponent<SpriteRenderer>();
		menuSelection = 0;

		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

		GameObject gameMasterObj = GameObject.Find("Stage HUD");
		targetPlayer = gameMasterObj.GetComponent<FPHudMaster>().targetPlayer;

		for (int i = 0; i < itemIcon.Length; i++)
		{
			// Replaces each prefab reference with a fresh instance parented to the menu. The
			// instance is placed one unit nearer on z than its item box, so the icon draws over
			// the box.
			itemIcon[i] = Instantiate(itemIcon[i]);
			itemIcon[i].transform.parent = transform;
			Vector3 offsetPosition = new Vector3(0, 0, -1);
			itemIcon[i].transform.position = pfItemBox[i].transform.position + offsetPosition;

			if (gameMasterObj != null)
				itemIcon[i].SetDigitValue((int)targetPlayer.powerups[i]);
			itemIcon[i].GetComponent<SpriteRenderer>().sprite = itemIcon[i].digitFrames[itemIcon[i].digitValue];
			itemIcon[i].GetComponent<SpriteRenderer>().sortingOrder = 10;
		}

		if (targetPlayer != null)
		{
			DrawPotion();
		}

		sceneToLoad = SceneManager.GetActiveScene().name;
		state = STATE_NAVIGATE;
	}

	/// <summary>
	/// Fills the 10 potion slots in potion-type order, with count potions[i] using sprite index
	/// i+1. Slot 0 takes the bottom piece, slot 9 the top and the rest the middle. With potions
	/// {0,2,1}, slot 0 gets spriteBottom[2], slot 1 gets spriteMiddle[2] and slot 2 gets
	/// spriteMiddle[3]. Any potions beyond ten slots are dropped.
	/// </summary>
	void DrawPotion()
	{
		int slot = 0;
		for (int i = 0; i < targetPlayer.potions.Length; i++)
		{
			if (slot > 9)
				break;

			if (targetPlayer.potions[i] > 0)
			{
				for (int x = 0; x < targetPlayer.potions[i] && slot <= 9; x++)
				{
					if (slot == 0)
					{
						potionSlot[slot].sprite = spriteBottom[i + 1];
					}
					else if (slot >= 9)
					{
						potionSlot[slot].sprite = spriteTop[i + 1];
					}
					else
					{
						potionSlot[slot].sprite = spriteMiddle[i + 1];
					}
					slot++;
				}
			}
		}

		bool boosterActive = targetPlayer.IsPowerupActive(FPPowerup.BOTTLE_BOOSTER);
		// Leftover slots show the empty sprite at index 0 only while the bottle booster is active;
		// otherwise they are cleared.
		for (int i = slot; i < 10; i++)
		{
			if (!boosterActive)
			{
				potionSlot[i].sprite = null;
				continue;
			}
			if (i == 0)
			{
				potionSlot[i].sprite = spriteBottom[0];
			}
			else if (i >= 9)
			{
				potionSlot[i].sprite = spriteTop[0];
			}
			else
			{
				potionSlot[i].sprite = spriteMiddle[0];
			}
		}
	}

	public void ResetMenuPosition()
	{
		for (int i = 0; i < buttonCount; i++)
		{
			float x = startX[i];
			float y = pfButtons[i].transform.position.y;
			float z = pfButtons[i].transform.position.z;
			pfButtons[i].transform.position = new Vector3(x, y, z);
		}
	}

	void UpdateMenuPosition()
	{
		// The easing divisor grows with frameScale, so each call moves a smaller share of the way.
		float interpolation = 5f * FPStage.frameScale;

		for (int i = 0; i < buttonCount; i++)
		{
			// Moves 1/n of the remaining distance. With x=400, target=300 and n=5, the new x is
			// (400*4+300)/5 = 380.
			float x = (pfButtons[i].transform.position.x * (interpolation - 1) + targetX[i]) / interpolation;
			float y = pfButtons[i].transform.position.y;
			float z = pfButtons[i].transform.position.z;
			pfButtons[i].transform.position = new Vector3(x, y, z);

			if (state == STATE_NAVIGATE && i == menuSelection || state != STATE_NAVIGATE && i == confirmSelection)
			{
				cursor.transform.position = new Vector3(x - 32, y, z);
			}

			// Targets are reset to the unselected value on every call, and only the highlighted
			// button gets the selected offset below. A button that loses focus therefore eases
			// back on its own.
			targetX[i] = 320f + xOffsetRegular + (i % 2 * 48);

			if (state == STATE_NAVIGATE)
			{
				// Descriptions are shown only for the column that holds the selection.
				if (i % 2 == menuSelection % 2)
					pfText[i].textMesh.text = pfText[i].paragraph[0];
				else
					pfText[i].textMesh.text = string.Empty;

				if (i == menuSelection)
				{
					if (i % 2 == 0)
					{
						// Even-column selections put the large text box 168 units right of the
						// button. Odd-column selections use the small box 104 units right.
						pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 168, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
						textBoxSpriteRenderer.sprite = textBoxSprites[TEXTBOX_LARGE];
					}
					else
					{
						pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 104, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
						textBoxSpriteRenderer.sprite = textBoxSprites[TEXTBOX_SMALL];
					}
					targetX[menuSelection] = 320f + xOffsetSelected + (i % 2 * 48);
				}
			}
			else if (state != STATE_NAVIGATE && i == confirmSelection)
			{
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[confirmSelection] = 320f + xOffsetSelected + (i % 2 * 48);
			}
		}
	}

	void ShowQuestion()
	{
		// Leaves only slots 0, 2 and 4 active, and shows their second paragraph as prompt text.
		pfButtons[MENU_SETTINGS].SetActive(false);
		pfButtons[MENU_GUIDE].SetActive(false);
		for(int i = MENU_CAMERA; i < pfButtons.Length; i++)
		{
			pfButtons[i].SetActive(false);
		}

		for (int i = 0; i < buttonCount; i++)
		{
			pfText[i].textMesh.text = pfText[i].paragraph[1];
		}
		textBoxSpriteRenderer.sprite = textBoxSprites[TEXTBOX_MEDIUM];

		QuestionIcons();
	}

	void HideQuestion()
	{
		pfButtons[MENU_SETTINGS].SetActive(true);
		pfButtons[MENU_GUIDE].SetActive(true);
		for(int i = MENU_CAMERA; i < pfButtons.Length; i++)
		{
			pfButtons[i].SetActive(true);
		}
	}

	/// <summary>
	/// Swaps slots 0↔9, 2↔7 and 4↔8 in both sprite arrays. Running it twice restores the originals,
	/// which is why leaving the prompt calls it again.
	/// </summary>
	void QuestionIcons()
	{
		Sprite[] tempSprites = new Sprite[3];
		tempSprites[0] = menuSpritesRegular[0];
		tempSprites[1] = menuSpritesRegular[2];
		tempSprites[2] = menuSpritesRegular[4];

		menuSpritesRegular[0] = menuSpritesRegular[9];
		menuSpritesRegular[2] = menuSpritesRegular[7];
		menuSpritesRegular[4] = menuSpritesRegular[8];

		menuSpritesRegular[9] = tempSprites[0];
		menuSpritesRegular[7] = tempSprites[1];
		menuSpritesRegular[8] = tempSprites[2];

		tempSprites[0] = menuSpritesSelected[0];
		tempSprites[1] = menuSpritesSelected[2];
		tempSprites[2] = menuSpritesSelected[4];

		menuSpritesSelected[0] = menuSpritesSelected[9];
		menuSpritesSelected[2] = menuSpritesSelected[7];
		menuSpritesSelected[4] = menuSpritesSelected[8];

		menuSpritesSelected[9] = tempSprites[0];
		menuSpritesSelected[7] = tempSprites[1];
		menuSpritesSelected[8] = tempSprites[2];
	}

	void Update () 
	{
		switch (state)
		{
			case STATE_NAVIGATE:
			{
				pfPlayerInfo.textMesh.text = FPSaveManager.gameMode + "\n" + FPStage.stageNameString;
				if (FPCamera.stageCamera.targetPlayer != null)
				{
					pfCharacterPortrait.SetDigitValue((int)FPCamera.stageCamera.targetPlayer.characterID);
				}
				else
				{
					pfCharacterPortrait.SetDigitValue((int)FPSaveManager.character);
				}

				// Directional moves are ignored until timer reaches 4. It restarts at 0 on each
				// confirm, but confirm and cancel are still read during the wait.
				if (timer < 4)
				{
					timer += FPStage.frame;
				}
				else if (FPStage.menuInput.up)
				{
					// Up and down move by 2, staying in the same column, while left and right move
					// by 1. Both wrap around buttonCount: with 7 buttons, selection 1 moved up
					// gives -1, which wraps to 6.
					menuSelection -= 2;
					if (menuSelection < 0)
					{
						menuSelection += buttonCount;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				else if (FPStage.menuInput.down)
				{
					menuSelection += 2;
					if (menuSelection >= buttonCount)
					{
						menuSelection -= buttonCount;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				else if (FPStage.menuInput.left)
				{
					menuSelection--;
					if (menuSelection < 0)
					{
						menuSelection += buttonCount;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				else if (FPStage.menuInput.right)
				{
					menuSelection++;
					if (menuSelection >= buttonCount)
					{
						menuSelection -= buttonCount;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}

				// Every sprite is reset to regular before the current selection is re-highlighted
				// below, so a stale highlight never remains.
				for (int i = 0; i < buttonCount; i++)
				{
					menuButtons[i].sprite = menuSpritesRegular[i];
				}

				// Cancel or pause resumes play just as MENU_RESUME does. Cancel also needs no
				// hidden buttons restored, since no prompt is open in this state.
				if (FPStage.menuInput.cancel || InputControl.GetButtonDown(Controls.buttons.pause, false))
				{
					menuSelection = MENU_RESUME;
					FPStage.SetStageRunning(true);
					FPAudio.ResumeSfx();

					if (FPAudio.currentJingle > 0)
					{
						FPAudio.ResumeJingle();
					}
					else
					{
						FPAudio.ResumeMusic();
					}

					HideQuestion();

					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
				else if (FPStage.menuInput.confirm)
				{
					timer = 0f;
					switch (menuSelection)
					{
						case MENU_RESUME:
							FPStage.SetStageRunning(true);
							FPAudio.ResumeSfx();

							if (FPAudio.currentJingle > 0)
							{
								FPAudio.ResumeJingle();
							}
							else
							{
								FPAudio.ResumeMusic();
							}

							HideQuestion();

							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;

						case MENU_RETURN:
							// Return is allowed only when checkpoints are on and the player is not
							// KO. The same condition shows lockSprite on the button below.
							if (FPStage.checkpointEnabled && FPCamera.stageCamera.targetPlayer.state != FPCamera.stageCamera.targetPlayer.State_KO)
							{
								sceneToLoad = SceneManager.GetActiveScene().name;
								state = STATE_OPTION_CONFIRM;

								ResetMenuPosition();
								ShowQuestion();
								confirmSelection = 2;
								FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							}
							break;

						case MENU_RESTART:
							sceneToLoad = SceneManager.GetActiveScene().name;
							state = STATE_OPTION_CONFIRM;

							ResetMenuPosition();
							ShowQuestion();
							confirmSelection = 2;
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;

						case MENU_QUIT:
							sceneToLoad = "MainMenu";
							FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
							state = STATE_OPTION_CONFIRM;

							ResetMenuPosition();
							ShowQuestion();
							confirmSelection = 2;
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;

						case MENU_SETTINGS:
							gameObject.SetActive(false);
							Instantiate(settingsMenu);
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;

						case MENU_GUIDE:
							gameObject.SetActive(false);
							Instantiate(guideMenu);
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;

						case MENU_CAMERA:
							gameObject.SetActive(false);
							Instantiate(cameraMenu);
							FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
							break;
					}
				}

				menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

				if (!FPStage.checkpointEnabled || FPCamera.stageCamera.targetPlayer.state == FPCamera.stageCamera.targetPlayer.State_KO)
				{
					menuButtons[MENU_RETURN].sprite = lockSprite;
				}

				break;
			}
			case STATE_OPTION_CONFIRM:
				if (FPStage.menuInput.up)
				{
					// In the prompt the selection toggles between slot 2 (OK) and slot 4 (cancel).
					// From 2, up gives 0, which is below 2 and so jumps to 4; from 4, down gives
					// 6, which wraps to 2.
					confirmSelection -= 2;
					if (confirmSelection < 2)
					{
						confirmSelection = 4;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}
				else if (FPStage.menuInput.down)
				{
					confirmSelection += 2;
					if (confirmSelection > 4)
					{
						confirmSelection = 2;
					}
					FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
				}

				for (int i = 0; i < buttonCount; i++)
				{
					menuButtons[i].sprite = menuSpritesRegular[i];
				}

				if (FPStage.menuInput.confirm)
				{
					// Only Restart clears checkpointEnabled; Return and Quit keep it.
					if (confirmSelection == 2)
					{
						cursor.optionSelected = true;
						FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
						timer = 0f;
						state = STATE_TRANSITION_READY;

						FPSaveManager.currentSave.Local_Restart();

						if (menuSelection == MENU_RESTART)
						{
							FPStage.checkpointEnabled = false;
						}
					}
					else
					{
						// Picking slot 4 leaves the prompt exactly as cancel does, undoing the
						// sprite swap and restoring the hidden buttons.
						state = STATE_NAVIGATE;
						ResetMenuPosition();
						HideQuestion();
						QuestionIcons();
						confirmSelection = 2;
					}
				}
				else if (FPStage.menuInput.cancel)
				{
					state = STATE_NAVIGATE;
					ResetMenuPosition();
					HideQuestion();
					QuestionIcons();
					confirmSelection = 2;
				}

				menuButtons[confirmSelection].sprite = menuSpritesSelected[confirmSelection];
				break;

			case STATE_TRANSITION_READY:
				// Waits 30 frame units after confirming, then starts a black wipe to sceneToLoad.
				if (timer < 30)
				{
					timer += FPStage.frame;
				}
				else
				{
					FPStage.deltaTime = 1f;
					FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
					transition.transitionType = FPTransitionTypes.WIPE;
					transition.transitionSpeed = 48f;
					transition.sceneToLoad = sceneToLoad;
					transition.SetTransitionColor(0f, 0f, 0f);
					transition.BeginTransition();

					FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
					// Disabling the component stops Update, so the transition is begun only once.
					enabled = false;
				}
				break;
		}

		UpdateMenuPosition();
	}
}
