/*
 * Runs a display-settings menu as a per-frame state machine: Update refreshes menu input and then
 * calls the current state delegate, which Start sets to State_Main. State_Main moves the selection
 * with up/down, changes the selected setting with left/right, redraws every slider bar and label
 * from the saved values, and finally calls UpdateMenuPosition to ease the buttons sideways. The
 * last button works as the exit: confirm or cancel there saves prefs and either spawns sourceMenu
 * or reactivates the pause menu, then destroys this object. The arrays menuButtons, startX and
 * targetX are built in Start and indexed in step with pfButtons.
 */
using UnityEngine;

public class MenuDisplay : MonoBehaviour
{
	
	public FPObjectState state;
	
	[Header("Prefabs")]
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public MenuText[] pfText;

	public GameObject pfTextBox;
	public GameObject[] pfSliderBar;
	public MenuText[] pfSliderText;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	public float xOffsetRegular;
	public float xOffsetSelected;
	
	[Header("Menus")]
	public MenuSettings sourceMenu;
	
	int menuSelection;
	
	SpriteRenderer[] menuButtons;
	
	/// <summary>
	/// startX keeps each button's x from Start so ResetMenuPosition can snap back to it; targetX is
	/// the x each button eases toward.
	/// </summary>
	float[] startX;
	float[] targetX;
	
	int buttonCount;
	
	/// <summary>
	/// While positive, genericTimer blocks the exit check, so a cancel that just jumped to the exit
	/// row cannot also close the menu until it counts down.
	/// </summary>
	float genericTimer;
	
	void Start()
	{
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];
		
		menuButtons = new SpriteRenderer[buttonCount];
		
		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			startX[i] = pfButtons[i].transform.position.x;
			// Every button targets 320 + xOffsetRegular except the selected one, which targets 320
			// + xOffsetSelected; button 0 starts selected.
			targetX[i] = 320 + xOffsetRegular;
		}

		targetX[0] = 320 + xOffsetSelected;
		menuSelection = 0;
		
		for (int i = 0; i < buttonCount; i++)
		{
			// menuSpritesRegular and menuSpritesSelected are indexed by button, so each needs at
			// least buttonCount entries.
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
		state = State_Main;
	}
	
	/// <summary>
	/// Snaps every button back to its Start x, keeping its current y and z.
	/// </summary>
	public void ResetMenuPosition()
	{
		for (int i = 0; i < buttonCount; i++)
		{
        	float interpolatedX = startX[i];
        	float startY = pfButtons[i].transform.position.y;
        	float startZ = pfButtons[i].transform.position.z;
			
			pfButtons[i].transform.position = new Vector3(interpolatedX, startY, startZ);
		}
	}

	void UpdateMenuPosition()
	{
        float holdFrames = 5 * FPStage.frameScale;
		
		for (int i = 0; i < buttonCount; i++)
		{
        	// Each frame closes 1/holdFrames of the remaining gap, e.g. holdFrames 5, x 300 and
        	// target 340 give (300*4 + 340)/5 = 308.
        	float interpolatedX = (pfButtons[i].transform.position.x * (holdFrames - 1) + targetX[i]) / holdFrames;
			
			float startY = pfButtons[i].transform.position.y;
			float startZ = pfButtons[i].transform.position.z;
			
			if (i == menuSelection)
			{
				cursor.transform.position = new Vector3(interpolatedX - 32, startY, startZ);
			}
			
			pfButtons[i].transform.position = new Vector3(interpolatedX, startY, startZ);
			// Targets are reset to the regular offset on each pass and the selected one is raised
			// again below, so a deselected button eases back on its own.
			targetX[i] = 320 + xOffsetRegular;
			
			if (i == menuSelection)
			{
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
		        targetX[menuSelection] = 320 + xOffsetSelected;
			}
		}
	}
	
	void Update()
	{	
		if(FPStage.state != FPStageState.STATE_PAUSED) { FPStage.UpdateMenuInput(); }

		if(FPStage.objectsRegistered && state != null) { state(); }
	}

	void State_Main()
	{
		// Up from row 0 wraps to buttonCount - 1; down from the last row wraps to 0.
		if(FPStage.menuInput.up)
		{
			menuSelection--;
			if (menuSelection < 0)
			{
				menuSelection += buttonCount;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		else if(FPStage.menuInput.down)
		{
			menuSelection++;
			if (menuSelection >= buttonCount)
			{
				menuSelection -= buttonCount;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		else if(FPStage.menuInput.cancel && menuSelection < buttonCount - 1)
		{
			menuSelection = buttonCount - 1;
			genericTimer = 10;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		

		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		

		if(FPStage.menuInput.right)
		{
			switch(menuSelection)
			{
				case 0:
				{
					// Values are clamped: screenFiltering 0..1, screenSize 1..4, autoZoom 0..3.
					FPSaveManager.screenFiltering = Mathf.Min(FPSaveManager.screenFiltering + 1, 1);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					FPCamera.stageCamera.UpdateScreenFilter();
					break;
				}
				case 1:
				{
					FPSaveManager.screenSize = Mathf.Min(FPSaveManager.screenSize + 1, 4);
					FPSaveManager.SetResolution(FPSaveManager.screenSize);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					break;
				}
				case 2:
				{
					FPSaveManager.autoZoom = Mathf.Min(FPSaveManager.autoZoom + 1, 3);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					break;
				}
				case 3:
				{
					FPSaveManager.targetFPS = Mathf.Min(FPSaveManager.screenFiltering + 300, 300);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					Application.targetFrameRate = FPSaveManager.targetFPS;
					break;
				}
			}
		}
		
		else if(FPStage.menuInput.left)
		{
			switch(menuSelection)
			{
				case 0:
				{
					FPSaveManager.screenFiltering = Mathf.Max(FPSaveManager.screenFiltering - 1, 0);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					FPCamera.stageCamera.UpdateScreenFilter();
					break;
				}
				case 1:
				{
					FPSaveManager.screenSize = Mathf.Max(FPSaveManager.screenSize - 1, 1);
					FPSaveManager.SetResolution(FPSaveManager.screenSize);
					FPSaveManager.SavePrefs();
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					break;
				}
				case 2:
				{
					FPSaveManager.autoZoom = Mathf.Max(FPSaveManager.autoZoom - 1, 0);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					break;
				}
				case 3:
				{
					FPSaveManager.targetFPS = Mathf.Max(FPSaveManager.screenFiltering - 300, 60);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
					cursor.Refresh();
					Application.targetFrameRate = FPSaveManager.targetFPS;
					break;
				}
			}
		}
		
		// Slider bars map each value onto x 184..400; for example screenSize 3 gives 184 + 2 *
		// 0.33333334 * 216 = 328.
		pfSliderBar[0].transform.localPosition = new Vector3(184 + FPSaveManager.screenFiltering * 216, 0, -1);
		pfSliderBar[1].transform.localPosition = new Vector3(184 + (FPSaveManager.screenSize - 1) * 0.33333334f * 216, 0, -1);
		pfSliderBar[2].transform.localPosition = new Vector3(184 + FPSaveManager.autoZoom * 0.33333334f * 216, 0, -1);
		pfSliderBar[3].transform.localPosition = new Vector3(184 + ((FPSaveManager.targetFPS - 60) / 240) * 216f, 0, -1);
		
		// Each label is picked by using the setting as a paragraph index; screenSize is shifted
		// down by one because its range starts at 1.
		pfSliderText[0].textMesh.text = pfSliderText[0].paragraph[FPSaveManager.screenFiltering];
		pfSliderText[1].textMesh.text = pfSliderText[1].paragraph[FPSaveManager.screenSize - 1];
		pfSliderText[2].textMesh.text = pfSliderText[2].paragraph[FPSaveManager.autoZoom];
		
		if (FPSaveManager.targetFPS <= 60)
		{
			pfSliderText[3].textMesh.text = pfSliderText[3].paragraph[0];
		}
		
		else
		{
			pfSliderText[3].textMesh.text = pfSliderText[3].paragraph[1];
		}
		
		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else if(menuSelection == buttonCount - 1)
		{
			// Reached only with the exit row selected and genericTimer run out; prefs are saved
			// before either way out.
			if(FPStage.menuInput.confirm || FPStage.menuInput.cancel)
			{
				FPSaveManager.SavePrefs();
				
				if (sourceMenu != null)
				{
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					MenuSettings settingsMenuObj = (MenuSettings)Instantiate(sourceMenu);
					settingsMenuObj.menuSelection = 2;
					Destroy(this.gameObject);
				}
				else
				{
					// With no sourceMenu, the pause menu object is shown again and its buttons are
					// reset to their start positions.
					if(FPStage.pauseMenuObj != null)
					{
						FPStage.pauseMenuObj.SetActive(true);
						FPPauseMenu pauseMenu = FPStage.pauseMenuObj.GetComponent<FPPauseMenu>();
						pauseMenu.ResetMenuPosition();
					}
					
					Destroy(this.gameObject);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
		}
		
		// Runs after the selection change so the easing and cursor follow the row chosen this
		// frame.
		UpdateMenuPosition();
	}
}
