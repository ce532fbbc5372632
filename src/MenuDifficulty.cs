/*
 * Runs a difficulty menu as a state machine. Update refreshes menu input and calls whichever
 * State_ method is stored in state, and each state reassigns state to switch screens. Rows 0–4
 * form the main list: rows 0–2 use fixed item pairs, row 3 opens the custom submenu and row 4 goes
 * back. Rows 5–8 form the custom submenu: rows 5 and 6 open the item panel for a slot, row 7
 * confirms and row 8 returns. The previewed pair is written to FPSaveManager.powerups before
 * State_Go slides everything away, spawns nextMenu and destroys this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuDifficulty : MonoBehaviour
{
	// Object State
	public FPObjectState state;

	// You just can't customize shit like you wanna.
	public bool disableCustomItems;
	
	// Prefabs
	[Header ("Prefabs")]
	public MenuCursor cursor;
	public GameObject pfHeader;
	/// <summary>
	/// Indexed by row. Start also reads menuSpritesRegular and menuSpritesSelected at every index
	/// up to pfButtons.Length, so both arrays must be at least as long.
	/// </summary>
	public GameObject[] pfButtons;
	public MenuText[] pfText;
	public GameObject pfTextBox;
	public GameObject itemPanel;
	public GameObject itemPanelSlot;
	public GameObject pfItemPanelCursor;

	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	
	// Items to be shown
	[Header ("Items")]
	public GameObject[] itemIcon;
	public FPPowerup[] easyItems;
	public FPPowerup[] normalItems;
	public FPPowerup[] hardItems;
	/// <summary>
	/// Two indices into customItemList, one per custom slot. State_ItemPanel swaps them rather than
	/// letting both slots hold the same index.
	/// </summary>
	public int[] customItems;
	/// <summary>
	/// Parallel to customItemIconList: entry i is drawn in panel slot i, and GetItemIcon returns
	/// the icon at the matching index.
	/// </summary>
	public FPPowerup[] customItemList;
	public Sprite[] customItemIconList;

	/// <summary>
	/// Recomputed on each UpdateMenuPosition call from the highlighted row, so confirm saves
	/// whatever pair was last previewed.
	/// </summary>
	FPPowerup firstItem;
	FPPowerup secondItem;
	/// <summary>
	/// The panel rests at itemPanelStart and eases 160 units up to itemPanelEnd while
	/// State_ItemPanel runs.
	/// </summary>
	Vector2 itemPanelStart;
	Vector2 itemPanelEnd;

	// Items Info
	[Header ("Item Info")]
	public MenuText ItemName;
	public MenuText ItemBonus;
	public MenuText ItemDescription;

	// Cursor Stuff
	int menuSelection;
	int itemSelection;
	SpriteRenderer[] menuButtons;
	float[] startX;
	[Header ("Difficulty Menu")]
	public float xOffsetRegular;
	public float xOffsetSelected;
	[Header ("Custom Menu")]
	public float customMenuXOffsetRegular;
	public float customMenuXOffsetSelected;
	/// <summary>
	/// Per-row x that UpdateMenuPosition eases toward; the targets are rewritten on every call from
	/// the offset fields.
	/// </summary>
	float[] targetX;
	int buttonCount;
	/// <summary>
	/// After cancel it counts down from 10 so confirm handling is skipped for a moment; State_Go
	/// uses it to count up.
	/// </summary>
	float genericTimer;

	// Scene Change
	[Header ("Menus")]
	public GameObject nextMenu;
	public GameObject sourceMenu;

	// Use this for initialization
	void Start ()
	{
		buttonCount = pfButtons.Length;

		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];

		menuButtons = new SpriteRenderer[buttonCount];

		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			startX[i] = pfButtons[i].transform.position.x;

			// Rows below 5 use the difficulty offsets, and later rows use the custom-menu offsets.
			if (i < 5)
			{
				targetX[i] = 320f + xOffsetRegular;
			}
			else
			{
				targetX[i] = 320f + customMenuXOffsetRegular;
			}
		}

		targetX[0] = 320f + xOffsetSelected;

		// Row 1 starts highlighted, which UpdateMenuPosition previews with normalItems.
		menuSelection = 1;

		for (int i = 0; i < buttonCount; i++)
		{
			if (menuButtons[i] != null)
			{
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}

		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

		itemPanelStart = new Vector2(itemPanel.transform.localPosition.x, itemPanel.transform.localPosition.y);
		itemPanelEnd = new Vector2(itemPanel.transform.localPosition.x, itemPanel.transform.localPosition.y + 160f);

		for (int i = 0; i < customItemList.Length; i++)
		{
			GameObject newObj = Instantiate<GameObject>(itemPanelSlot);
			newObj.transform.parent = itemPanel.transform;
			// Slot i sits at x = -216 + 32i, so slot 3 is at -120. State_ItemPanel uses the same
			// formula for its cursor, so the cursor lines up with the slot whose index equals
			// itemSelection.
			newObj.transform.localPosition = new Vector3(-216f + (i * 32f), -32f, 0);
			// A slot with no icon stays empty, and GetItemIcon returns null for that item.
			if (customItemIconList[i] != null)
			{
				GameObject icon = new GameObject("ItemIcon");
				icon.transform.parent = newObj.transform;
				icon.transform.localPosition = new Vector3(0, 0, 0);
				icon.layer = newObj.layer;
				SpriteRenderer spriteIcon = icon.AddComponent<SpriteRenderer>();
				spriteIcon.sprite = customItemIconList[i];
				spriteIcon.sortingOrder = 3;
			}
		}
		
		// Object States
		state = State_Main;
	}

	/// <summary>
	/// Puts every button back at the x it had in Start while keeping its y and z. The targets are
	/// left alone, so UpdateMenuPosition slides the buttons in again.
	/// </summary>
	public void ResetMenuPosition ()
	{
		for (int i = 0; i < buttonCount; i++)
		{
			float posX = startX[i];
			float posY = pfButtons[i].transform.position.y;
			float posZ = pfButtons[i].transform.position.z;

			pfButtons[i].transform.position = new Vector3(posX, posY, posZ);
		}
	}

	void UpdateMenuPosition ()
	{
		// Easing divisor: each call covers 1/smooth of the remaining distance, scaled by
		// FPStage.frameScale.
		float smooth = 5f * FPStage.frameScale;

		for (int i = 0; i < buttonCount; i++)
		{
			// Weighted step toward the target. With smooth 5, x 0 and target 100, x becomes
			// (0·4+100)/5 = 20, then (20·4+100)/5 = 36.
			float posX = (pfButtons[i].transform.position.x * (smooth - 1f) + targetX[i]) / smooth;
			float posY = pfButtons[i].transform.position.y;
			float posZ = pfButtons[i].transform.position.z;
			
			if (i == menuSelection)
			{	
				// The cursor sits 32 units to the left of the highlighted button.
				cursor.transform.position = new Vector3(posX - 32, posY, posZ);
			}

			pfButtons[i].transform.position = new Vector3(posX, posY, posZ);

			if (i < 5)
			{
				targetX[i] = 320f + xOffsetRegular;
			}
			else
			{
				// While the main list is active, rows 7 and 8 are parked far right at x 800. Rows
				// 5 and 6 keep the custom offset.
				if (i >= 7 && i <= 8 && state == State_Main)
				{
					targetX[i] = 800;
				}
				else
				{
					targetX[i] = 320f + customMenuXOffsetRegular;
				}
			}

			if (i == menuSelection)
			{
				// The text box follows the highlighted button, 112 units to its right.
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 112, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);

				if (i < 5)
				{
					targetX[menuSelection] = 320f + xOffsetSelected;
				}
				else
				{
					targetX[menuSelection] = 320f + customMenuXOffsetSelected;
				}
			}
		}

		// Rows 4, 7 and 8 have no case, so the previous pair stays previewed; moving onto Back or
		// Confirm keeps the last selection.
		switch (menuSelection)
		{
			case 0:
				firstItem = easyItems[0];
				secondItem = easyItems[1];
				break;
			case 1:
				firstItem = normalItems[0];
				secondItem = normalItems[1];
				break;
			case 2:
				firstItem = hardItems[0];
				secondItem = hardItems[1];
				break;
			case 3:
			case 5:
			case 6:
				firstItem = GetItemFromList(customItems[0]);
				secondItem = GetItemFromList(customItems[1]);
				break;
		}

		itemIcon[0].GetComponent<SpriteRenderer>().sprite = GetItemIcon(firstItem);
		itemIcon[1].GetComponent<SpriteRenderer>().sprite = GetItemIcon(secondItem);

		pfText[0].textMesh.text = FPSaveManager.GetItemName(firstItem);
		pfText[1].textMesh.text = FPSaveManager.GetItemName(secondItem);

		// An empty item name is replaced by a prompt.
		if (pfText[0].textMesh.text == string.Empty)
		{
			pfText[0].textMesh.text = " -Select an Item- ";
		}

		if (pfText[1].textMesh.text == string.Empty)
		{
			pfText[1].textMesh.text = " -Select an Item- ";
		}

		// The panel eases back toward itemPanelStart on each call, so it drops back down once
		// State_ItemPanel stops running.
		itemPanel.transform.localPosition = new Vector2((itemPanel.transform.localPosition.x * (smooth - 1f) + itemPanelStart.x) / smooth, (itemPanel.transform.localPosition.y * (smooth - 1f) + itemPanelStart.y) / smooth);
	}

	/// <summary>
	/// Returns the first index in customItemList holding item. It returns 0 when the item is
	/// absent, which cannot be told apart from a match at index 0.
	/// </summary>
	int GetItemPos (FPPowerup item)
	{
		for (int i = 0; i < customItemList.Length; i++)
		{
			if (customItemList[i] == item)
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// Returns customItemList[id] when 0 ≤ id &lt; Length, otherwise FPPowerup.NONE; for example,
	/// id -1 or id equal to Length gives NONE.
	/// </summary>
	FPPowerup GetItemFromList (int id)
	{
		for (int i = 0; i < customItemList.Length; i++)
		{
			if (i == id)
			{
				return customItemList[i];
			}
		}

		return FPPowerup.NONE;
	}

	/// <summary>
	/// Returns the icon of the first matching customItemList entry, or null when the item is not in
	/// that list.
	/// </summary>
	Sprite GetItemIcon (FPPowerup item)
	{
		for (int i = 0; i < customItemList.Length; i++)
		{
			if (customItemList[i] == item)
			{
				return customItemIconList[i];
			}
		}

		return null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Input is refreshed only while the stage is not paused. The state runs only once stage
		// objects are registered.
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput();
		}
		
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	void State_Main ()
	{
		int menuMin = 0;
		int menuMax = 4;
		// Wraps within rows 0–4: up from 0 gives -1 + 5 = 4, and down from 4 gives 5 - 5 = 0.
		int menuRange = menuMax - menuMin + 1;

		if (FPStage.menuInput.up)
		{
			menuSelection--;
			if (menuSelection < menuMin)
			{
				menuSelection += menuRange;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			if (menuSelection > menuMax)
			{
				menuSelection -= menuRange;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel)
		{
			// The first cancel jumps to Back and starts a 10-unit lockout, so the same press
			// cannot also trigger Back. A later cancel while on Back leaves the menu.
			if (menuSelection < menuMax)
			{
				menuSelection = menuMax;
				genericTimer = 10f;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}

		// Hides row 3 and steps over it in the direction of travel, so down from 2 lands on 4 and
		// up from 4 lands on 2.
		if (disableCustomItems)
		{
			pfButtons[3].gameObject.SetActive(false);

			if (menuSelection == 3 && FPStage.menuInput.up)
			{
				menuSelection--;
			}

			if (menuSelection == 3 && FPStage.menuInput.down)
			{
				menuSelection++;
			}
		}

		// Clears every highlight, then highlights only the current row.
		for (int i = 0; i < buttonCount; i++)
		{
			if (menuButtons[i] != null)
			{
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}

		if (menuButtons[menuSelection] != null)
		{
			menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		}

		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			// Rows 0–2 save the previewed pair immediately.
			if (FPStage.menuInput.confirm && menuSelection < 3)
			{
				FPSaveManager.powerups[0] = firstItem;
				FPSaveManager.powerups[1] = secondItem;

				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

				state = State_Go;
			}
			else if (FPStage.menuInput.confirm && menuSelection == 3)
			{
				// Enters the submenu on row 5 and hides the text box.
				state = State_ItemSelect;
				menuSelection = 5;
				pfTextBox.GetComponent<SpriteRenderer>().enabled = false;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
			else if (menuSelection == 4)
			{
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

					// Going back spawns sourceMenu and destroys this menu.
					Instantiate<GameObject>(sourceMenu);
					Destroy(this.gameObject);
				}
			}
		}

		UpdateMenuPosition();
	}

	void State_ItemSelect ()
	{
		// Wraps within rows 5–8, the same way State_Main wraps within 0–4; cancel jumps to row 8
		// with the same lockout.
		int menuMin = 5;
		int menuMax = 8;
		int menuRange = menuMax - menuMin + 1;

		if (FPStage.menuInput.up)
		{
			menuSelection--;
			if (menuSelection < menuMin)
			{
				menuSelection += menuRange;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			if (menuSelection > menuMax)
			{
				menuSelection -= menuRange;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel)
		{
			if (menuSelection < menuMax)
			{
				menuSelection = menuMax;
				genericTimer = 10f;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}

		for (int i = 0; i < buttonCount; i++)
		{
			if (menuButtons[i] != null)
			{
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}

		if (menuButtons[menuSelection] != null)
		{
			menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		}

		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			if (menuSelection == 5)
			{
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					state = State_ItemPanel;
					// The panel cursor starts on the item the slot already holds.
					itemSelection = customItems[0];
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
			else if (menuSelection == 6)
			{
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					state = State_ItemPanel;
					itemSelection = customItems[1];
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
			else if (FPStage.menuInput.confirm && menuSelection == 7)
			{
				// Confirming the custom menu saves the pair previewed from customItems.
				FPSaveManager.powerups[0] = firstItem;
				FPSaveManager.powerups[1] = secondItem;

				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

				state = State_Go;
			}
			else if (menuSelection == 8)
			{
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					state = State_Main;
					// Returning puts the highlight back on the Custom row.
					menuSelection = 3;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
		}

		UpdateMenuPosition();

		// The text box shows only beside rows 7 and 8.
		if (menuSelection <= 6)
		{
			pfTextBox.GetComponent<SpriteRenderer>().enabled = false;
		}
		else
		{
			pfTextBox.GetComponent<SpriteRenderer>().enabled = true;
		}
	}

	/// <summary>
	/// Does not call UpdateMenuPosition, so the buttons and the preview stay frozen while the panel
	/// eases to itemPanelEnd.
	/// </summary>
	void State_ItemPanel ()
	{
		float smooth = 5f * FPStage.frameScale;

		itemPanel.transform.localPosition = new Vector2((itemPanel.transform.localPosition.x * (smooth - 1f) + itemPanelEnd.x) / smooth, (itemPanel.transform.localPosition.y * (smooth - 1f) + itemPanelEnd.y) / smooth);

		// Uses the same x formula as the slots built in Start; z -1 places the cursor in front of
		// them.
		pfItemPanelCursor.transform.localPosition = new Vector3(-216f + (itemSelection * 32f), -32f, -1);

		ItemName.textMesh.text = FPSaveManager.GetItemName(GetItemFromList(itemSelection));

		if (FPSaveManager.GetItemBonus(GetItemFromList(itemSelection)) == 0)
		{
			ItemBonus.textMesh.text = "Bonus: None";
		}
		else
		{
			// Shows the bonus fraction as a truncated whole percentage, so 0.255 displays as 25%.
			ItemBonus.textMesh.text = "Bonus: " + ((int) (FPSaveManager.GetItemBonus(GetItemFromList(itemSelection)) * 100f)).ToString() + "% ";
		}

		string text = FPSaveManager.GetItemDescription(GetItemFromList(itemSelection));
		ItemDescription.textMesh.text = FPStage.WrapText(text, 48);

		if (ItemDescription.textMesh.text == string.Empty)
		{
			ItemDescription.textMesh.text = "Select this to leave the slot empty.";
		}

		// Wraps across customItemList: left from 0 goes to Length - 1, and right from the last
		// entry goes to 0.
		if (FPStage.menuInput.left)
		{
			itemSelection--;
			if (itemSelection < 0)
			{
				itemSelection += customItemList.Length;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
		}
		else if (FPStage.menuInput.right)
		{
			itemSelection++;
			if (itemSelection >= customItemList.Length)
			{
				itemSelection -= customItemList.Length;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
		}

		if (FPStage.menuInput.confirm)
		{
			// Row 5 edits slot 0 and row 6 edits slot 1.
			int id = menuSelection - 5;

			if (id == 0)
			{
				// If the picked item already sits in the other slot, that slot takes this slot's
				// old item, so the two swap. With customItems {2,4}, picking 4 for slot 0 gives
				// {4,2}.
				if (customItems[1] == itemSelection)
				{
					customItems[1] = customItems[0];
				}
			}
			else if (id == 1)
			{
				if (customItems[0] == itemSelection)
				{
					customItems[0] = customItems[1];
				}
			}

			customItems[id] = itemSelection;

			state = State_ItemSelect;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}
		else if (FPStage.menuInput.cancel)
		{
			// Cancel returns without changing customItems.
			state = State_ItemSelect;
		}
	}
	
	/// <summary>
	/// Reached only after powerups are saved. It overwrites the offsets so the difficulty rows ease
	/// toward x -180 and the custom rows toward 820–836. It raises the header 10 units each frame,
	/// spawns nextMenu once the timer passes 10 (jumping to 20 so this happens only once), and
	/// destroys itself after 40.
	/// </summary>
	void State_Go ()
	{
		genericTimer += FPStage.deltaTime;

		xOffsetRegular = -500f;
		xOffsetSelected = -500f - 16f;
		customMenuXOffsetRegular = 500f + 16f;
		customMenuXOffsetSelected = 500f;
		
		pfHeader.transform.localPosition += new Vector3(0, 10, 0);
		
		if (genericTimer > 10 && genericTimer < 20)
		{
			Instantiate<GameObject>(nextMenu);
			genericTimer = 20;
		}
		else if (genericTimer > 40)
		{
			Destroy(this.gameObject);
		}
		
		UpdateMenuPosition();
	}
}
