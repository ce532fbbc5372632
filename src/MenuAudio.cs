/*
 * Runs the audio settings menu. Start caches each button's sprite renderer and starting x, selects
 * the first button and sets State_Main as the per-frame state, which Update calls once stage
 * objects are registered. State_Main moves the selection, steps the sound effect, music and voice
 * volumes through FPSaveManager, redraws the slider bars and percentage labels from the stored
 * volumes, and eases the buttons toward their targets. Leaving from the last button saves the
 * preferences, then either creates a settings menu from sourceMenu or reactivates the stage pause
 * menu, and destroys this object.
 */
using System;
using System.Linq;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuAudio : MonoBehaviour {
	
	/// <summary>
	/// Delegate that Update calls each frame; Start points it at State_Main.
	/// </summary>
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
	
	float[] startX;
	float[] targetX;
	
	int buttonCount;
	
	/// <summary>
	/// Countdown reduced by FPStage.deltaTime; while it is positive, State_Main skips the exit
	/// check.
	/// </summary>
	float genericTimer;
	
	void Start () {
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];
		menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			startX[i] = pfButtons[i].transform.position.x;
			targetX[i] = 320+xOffsetRegular;
		}
		// Only the selected button aims at 320 plus the selected offset, and every other button
		// aims at 320 plus the regular offset; UpdateMenuPosition keeps this rule each frame.
		targetX[0] = 320+xOffsetSelected;
		menuSelection = 0;
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
		state = State_Main;
	}
	
	public void ResetMenuPosition () {
		float x, y, z;
		for (int i = 0; i < buttonCount; i++) {
			x = startX[i];
			y = pfButtons[i].transform.position.y;
			z = pfButtons[i].transform.position.z;
			pfButtons[i].transform.position = new Vector3(x, y, z);
		}
	}
	
	void UpdateMenuPosition () {
		float menuSpeed = 5f * FPStage.frameScale;
		
		float x, y, z;
		for (int i = 0; i < buttonCount; i++) {
			// Moves each button 1/menuSpeed of the way to its target; with frameScale 1, menuSpeed
			// is 5, so x 300 heading for 340 becomes (300*4+340)/5 = 308.
			x = (pfButtons[i].transform.position.x * (menuSpeed-1f) + targetX[i]) / menuSpeed;
			y = pfButtons[i].transform.position.y;
			z = pfButtons[i].transform.position.z;
			if (i == menuSelection)
				cursor.transform.position = new Vector3(x-32f, y, z);
			pfButtons[i].transform.position = new Vector3(x, y, z);
			// Targets fall back to the regular offset and only the selected index is raised again
			// below, so the highlight follows menuSelection.
			targetX[i] = 320+xOffsetRegular;
			if (i == menuSelection)
			{
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144f, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[menuSelection] = 320+xOffsetSelected;
			}
		}
	}
	
	void Update () {
		if (FPStage.state != FPStageState.STATE_PAUSED)
			FPStage.UpdateMenuInput();
		
		if (FPStage.objectsRegistered && state != null)
		state();
	}
	
	void State_Main () {
		if (FPStage.menuInput.up) {
			menuSelection--;
			// Selection wraps, so moving up from 0 lands on the last button.
			if (menuSelection < 0)
				menuSelection += buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection >= buttonCount)
				menuSelection -= buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.cancel) {
			// Cancel first jumps to the last (exit) button and sets genericTimer, so the same
			// press cannot also trigger the exit below; if the last button is already selected,
			// the exit runs this frame.
			if (menuSelection < buttonCount-1)
			{
				menuSelection = buttonCount - 1;
				genericTimer = 10;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
		if (FPStage.menuInput.right)
		{
			if (menuSelection == 0)
			{
				// Sound effect and music volumes step by 0.05 within 0 to 0.5, and voices step by
				// 0.1 within 0 to 1.
				FPSaveManager.SetVolumeSfx(Mathf.Min(FPSaveManager.volumeSfx + 0.05f, 0.5f));
				FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
				cursor.Refresh(20);
			} else if (menuSelection == 1)
			{
				FPSaveManager.SetVolumeMusic(Mathf.Min(FPSaveManager.volumeMusic + 0.05f, 0.5f));
				FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
				cursor.Refresh(20);
			} else if (menuSelection == 2)
			{
				FPSaveManager.SetVolumeVoices(Mathf.Min(FPSaveManager.volumeVoices + 0.1f, 1f));
				FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
				cursor.Refresh(20);
			}
		} else if (FPStage.menuInput.left)
		{
			if (menuSelection == 0)
			{
				FPSaveManager.SetVolumeSfx(Mathf.Max(FPSaveManager.volumeSfx - 0.05f, 0f));
				FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
				cursor.Refresh(20);
			} else if (menuSelection == 1)
			{
				FPSaveManager.SetVolumeMusic(Mathf.Max(FPSaveManager.volumeMusic - 0.05f, 0f));
				FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
				cursor.Refresh(20);
			} else if (menuSelection == 2)
			{
				FPSaveManager.SetVolumeVoices(Mathf.Max(FPSaveManager.volumeVoices - 0.1f, 0f));
				FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
				cursor.Refresh(20);
			}
		}
		
		// Both ranges map to x 180 to 400: sfx 0.5 gives 180+0.5*2*220 = 400, and voices 1 gives
		// 180+220 = 400.
		pfSliderBar[0].transform.localPosition = new Vector3(180f+FPSaveManager.volumeSfx*2f*220f, 0f, -1f);
		pfSliderBar[1].transform.localPosition = new Vector3(180f+FPSaveManager.volumeMusic*2f*220f, 0f, -1f);
		pfSliderBar[2].transform.localPosition = new Vector3(180f+FPSaveManager.volumeVoices*220f, 0f, -1f);
		
		// Labels count in tens of percent: 0.25*20 rounds to 5, shown as 50%, and voices multiply
		// by 10 to reach the same scale.
		pfSliderText[0].textMesh.text = Mathf.RoundToInt(FPSaveManager.volumeSfx*20f).ToString()+"0%";
		pfSliderText[1].textMesh.text = Mathf.RoundToInt(FPSaveManager.volumeMusic*20f).ToString()+"0%";
		pfSliderText[2].textMesh.text = Mathf.RoundToInt(FPSaveManager.volumeVoices*10f).ToString()+"0%";
		
		if (genericTimer > 0)
			genericTimer -= FPStage.deltaTime;
		else if (menuSelection == buttonCount-1)
		{
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
			{
				// Preferences are written before leaving by either path.
				FPSaveManager.SavePrefs();
				
				if (sourceMenu != null)
				{
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					MenuSettings g = Instantiate(sourceMenu);
					// The new settings menu starts with its selection on index 1.
					g.menuSelection = 1;
					Destroy(this.gameObject);
				}
				else
				{
					if (FPStage.pauseMenuObj != null)
					{
						FPStage.pauseMenuObj.SetActive(true);
						FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
					}
					// Unity defers Destroy to the end of the frame, so the sound call after it
					// still runs.
					Destroy(this.gameObject);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
		}
		
		UpdateMenuPosition();
	}
	
}
