/*
 * Shows a paged instruction screen. Start replaces each placeholder in the eight button arrays
 * with a graphic for that action's primary binding, then enables the sprites for the current
 * character. State_Main moves between pages with left and right until confirm or cancel switches
 * to State_Go. Update eases instructionPages every frame so page n sits at x = -640n. State_Go
 * either respawns sourceMenu with menu music or, when there is none, reactivates the pause menu,
 * then destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuInstructions : MonoBehaviour
{
	// Object State
	public FPObjectState state;

	// Pages stuff
	public int numberOfPages;

	// Prefabs
	[Header ("Prefabs")]
	public MenuText pfText;
	public FPHudDigit pfButton;
	public float buttonXOffset;

	public GameObject instructionPages;
	public MenuText pageLabel;

	// Button prefabs
	[Header ("Button Icons")]
	public GameObject[] buttonUp;
	public GameObject[] buttonDown;
	public GameObject[] buttonLeft;
	public GameObject[] buttonRight;
	public GameObject[] buttonJump;
	public GameObject[] buttonAttack;
	public GameObject[] buttonSpecial;
	public GameObject[] buttonGuard;
	/// <summary>
	/// Filled in order by SpawnButtons through currentButton.
	/// </summary>
	FPHudDigit[] pfButtonIcons;
	MenuText[] pfButtonIconLabel;
	KeyMapping[] keyMapping;

	// Character-specific prefabs
	[Header ("Character Sprites")]
	public GameObject[] spritesLilac;
	public GameObject[] spritesCarol;
	public GameObject[] spritesMilla;
	public GameObject[] spritesNeera;
	
	// Sounds
	[Header ("Audio")]
	public AudioClip sfxPage;
	public AudioClip bgmMenu;

	// Scene Change
	[Header ("Next Menu")]
	public GameObject sourceMenu;
	
	float genericTimer;

	int totalButtons;
	int currentButton;
	int currentPage;

	// Use this for initialization
	void Start ()
	{
		int totalButtons = buttonUp.Length + buttonDown.Length + buttonLeft.Length + buttonRight.Length + buttonJump.Length + buttonAttack.Length + buttonSpecial.Length + buttonGuard.Length;

		pfButtonIcons = new FPHudDigit[totalButtons];
		pfButtonIconLabel = new MenuText[totalButtons];

		// A shared write index across all SpawnButtons calls, so the call order decides the array
		// order. The arrays are sized to the total of all eight lists.
		currentButton = 0;

		SpawnButtons(buttonUp, Controls.buttons.up.primaryInput);
		SpawnButtons(buttonDown, Controls.buttons.down.primaryInput);
		SpawnButtons(buttonLeft, Controls.buttons.left.primaryInput);
		SpawnButtons(buttonRight, Controls.buttons.right.primaryInput);
		SpawnButtons(buttonJump, Controls.buttons.jump.primaryInput);
		SpawnButtons(buttonAttack, Controls.buttons.attack.primaryInput);
		SpawnButtons(buttonSpecial, Controls.buttons.special.primaryInput);
		SpawnButtons(buttonGuard, Controls.buttons.guard.primaryInput);

		// BIKECAROL uses Carol's sprites; any other character enables none.
		switch (FPSaveManager.character)
		{
			case FPCharacterID.LILAC:
				for (int i = 0; i < spritesLilac.Length; i++)
				{
					if (spritesLilac[i] != null)
					{
						spritesLilac[i].SetActive(true);
					}
				}
				break;
			case FPCharacterID.CAROL:
			case FPCharacterID.BIKECAROL:
				for (int i = 0; i < spritesCarol.Length; i++)
				{
					if (spritesCarol[i] != null)
					{
						spritesCarol[i].SetActive(true);
					}
				}
				break;
			case FPCharacterID.MILLA:
				for (int i = 0; i < spritesMilla.Length; i++)
				{
					if (spritesMilla[i] != null)
					{
						spritesMilla[i].SetActive(true);
					}
				}
				break;
			case FPCharacterID.NEERA:
				for (int i = 0; i < spritesNeera.Length; i++)
				{
					if (spritesNeera[i] != null)
					{
						spritesNeera[i].SetActive(true);
					}
				}
				break;
		}
		
		// Object States
		state = State_Main;
	}

	/// <summary>
	/// For each placeholder, creates an icon and a label under the same parent at the same local
	/// position, lets FPStage.ButtonGraphic fill them from the key's name, then destroys the
	/// placeholder.
	/// </summary>
	void SpawnButtons (GameObject[] b, CustomInput key)
	{
		for (int i = 0; i < b.Length; i++)
		{
			pfButtonIcons[currentButton] = Instantiate<FPHudDigit>(pfButton);
			pfButtonIcons[currentButton].transform.parent = b[i].transform.parent;
			pfButtonIcons[currentButton].transform.localPosition = b[i].transform.localPosition;

			pfButtonIconLabel[currentButton] = Instantiate<MenuText>(pfText);
			pfButtonIconLabel[currentButton].transform.parent = b[i].transform.parent;
			pfButtonIconLabel[currentButton].transform.localPosition = b[i].transform.localPosition;
			
			FPStage.ButtonGraphic(pfButtonIcons[currentButton], pfButtonIconLabel[currentButton], pfButtonIconLabel[currentButton].GetComponent<TextMesh>(), key.ToString());
			
			Destroy(b[i].gameObject);

			currentButton++;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput();
		}
		
		// Object States
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}

		float smooth = 5f * FPStage.frameScale;
		// With smooth 5, page 1 and x 0, the pages move to (0 - 640)/5 = -128, then (-512 - 640)/5
		// = -230.4. The y and z positions are forced to 0.
		float pageMove = (instructionPages.transform.localPosition.x * (smooth - 1f) - (currentPage * 640f)) / smooth;
		instructionPages.transform.localPosition = new Vector3(pageMove, 0, 0);
	}
	
	void State_Main ()
	{
		if (FPStage.menuInput.right)
		{
			// Paging has no wraparound; at either end nothing happens and no sound plays.
			if (currentPage < numberOfPages - 1)
			{
				currentPage++;
				FPAudio.PlaySfx(sfxPage);
			}
		}
		if (FPStage.menuInput.left)
		{
			if (currentPage > 0)
			{
				currentPage--;
				FPAudio.PlaySfx(sfxPage);
			}
		}
		
		pageLabel.textMesh.text = "Page " + (currentPage + 1).ToString() + "/" + numberOfPages.ToString();

		if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
		{
			state = State_Go;
			genericTimer = 0;
		}
	}
	
	void State_Go ()
	{
		genericTimer += FPStage.deltaTime;
		
		// The timer is reset to 0 and then increased before this check, so the exit happens on the
		// first State_Go frame with a positive deltaTime.
		if (genericTimer > 0)
		{
			if (sourceMenu != null)
			{
				Instantiate<GameObject>(sourceMenu);
				FPAudio.PlayMusic(bgmMenu);
				Destroy(this.gameObject);
			}
			else
			{
				// With no source menu, control returns to the pause menu, which is reactivated and
				// has its positions reset.
				if (FPStage.pauseMenuObj != null)
				{
					FPStage.pauseMenuObj.SetActive(true);
					FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
				}

				Destroy(this.gameObject);
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}
}
