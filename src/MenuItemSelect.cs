/*
 * Shows the owned items of one category as a centered row of icons, with the equipped powerups
 * stacked under a potion bottle. Start can load potion counts, equipped powerups and ownership
 * flags from FPSaveManager, then builds the equip slots, draws the potion row and fills the
 * bottle. State_Default then moves the cursor along the row and shows the name, bonus and
 * description of the selected item. While the potion category is active it also pulses the first
 * empty bottle segment. Cancel respawns sourceMenu and destroys this menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuItemSelect : MonoBehaviour
{
	// Object State
	public FPObjectState state;
	
	// Prefabs
	[Header ("Prefabs")]
	public FPHudDigit pfPowerupIcon;
	public GameObject pfItemSlot;
	public GameObject pfEquipSlot;
	public GameObject itemWindow;
	public MenuCursor menuCursor;
	public GameObject sourceMenu;

	public GameObject itemCursor;
	FPHudDigit[] equipIcons;
	GameObject[] equipSlots;

	// Items Info
	[Header ("Item Info")]
	public MenuText ItemName;
	public MenuText ItemBonus;
	public MenuText ItemDescription;
	/// <summary>
	/// Fixed at nine: DrawItemSlots writes one entry per owned item, so a category can show at most
	/// nine.
	/// </summary>
	FPHudDigit[] itemIcons = new FPHudDigit[9];
	GameObject[] itemSlots = new GameObject[9];
	
	// Available Items
	[Header ("Item Lists")]
	public bool loadFromFile;
	public FPPowerup[] potionList;
	public bool[] potions;
	public FPPowerup[] amuletList;
	public bool[] amulets;
	public FPPowerup[] charmList;
	public bool[] charms;
	public FPPowerup[] stoneList;
	public bool[] stones;
	/// <summary>
	/// Number of filled item slots; currentSlot wraps within 0 to maxSlots - 1.
	/// </summary>
	int maxSlots;
	int currentSlot;

	// 0 = Potions, 1 = Amulets, 2 = Charms, 3 = Stones
	int currentItemCategory;

	// Timers
	float flashTimer;

	// Potion Slot Stuffs
	[Header ("Potion Slot")]
	public GameObject bottle;
	public SpriteRenderer[] potionSlot;
	public SpriteRenderer[] potionHighlight;
	public GameObject marble;
	public Sprite[] spriteBottom;
	public Sprite[] spriteMiddle;
	public Sprite[] spriteTop;
	/// <summary>
	/// Count per potion type. Type i draws with sprite index i + 1, and index 0 of each sprite
	/// array is the empty booster segment.
	/// </summary>
	public int[] activePotions;
	public FPPowerup[] powerups;

	// Use this for initialization
	void Start ()
	{
		if (loadFromFile)
		{
			activePotions = FPSaveManager.activePotions;
			powerups = FPSaveManager.powerups;

			// CheckItems only sets flags to true, so flags already set in the inspector stay set.
			CheckItems(potionList, potions);
			CheckItems(amuletList, amulets);
			CheckItems(charmList, charms);
			CheckItems(stoneList, stones);
		}

		equipIcons = new FPHudDigit[powerups.Length];
		equipSlots = new GameObject[powerups.Length];
		
		for (int i = 0; i < equipSlots.Length; i++)
		{
			equipSlots[i] = Instantiate<GameObject>(pfEquipSlot);
			equipSlots[i].transform.parent = this.transform;
			// Each equip slot goes 30 units below the bottle, then the bottle moves up 48. With
			// the bottle at y 0 and two powerups, the slots sit at -30 and 18 and the bottle ends
			// at 96.
			equipSlots[i].transform.localPosition = bottle.transform.localPosition + new Vector3(0, -30, 0);
			
			equipIcons[i] = Instantiate<FPHudDigit>(pfPowerupIcon);
			// The icon frame is the powerup's enum value, which State_Default later reads back.
			equipIcons[i].SetDigitValue((int) powerups[i]);
			equipIcons[i].transform.parent = equipSlots[i].transform;
			equipIcons[i].transform.localPosition = new Vector3(0, 0, -1);
			
			bottle.transform.localPosition += new Vector3(0, 48, 0);
		}
		
		DrawItemSlots(potionList, potions);
		DrawPotion();
		
		// Object States
		state = State_Default;
	}
	
	void CheckItems (FPPowerup[] list, bool[] inventory)
	{
		for (int i = 0; i < list.Length; i++)
		{
			if (HasPowerup(list[i]))
			{
				inventory[i] = true;
			}
		}
	}

	void DrawItemSlots (FPPowerup[] list, bool[] inventory)
	{
		maxSlots = 0;

		for (int i = 0; i < inventory.Length; i++)
		{
			if (inventory[i])
			{
				itemSlots[maxSlots] = Instantiate<GameObject>(pfItemSlot);
				itemSlots[maxSlots].transform.parent = itemWindow.transform;

				itemIcons[maxSlots] = Instantiate<FPHudDigit>(pfPowerupIcon);
				itemIcons[maxSlots].SetDigitValue((int) list[i]);
				itemIcons[maxSlots].transform.parent = itemSlots[maxSlots].transform;
				itemIcons[maxSlots].transform.localPosition = new Vector3(0, 0, -1);
				
				maxSlots++;
			}
		}

		for (int i = 0; i < itemSlots.Length; i++)
		{
			if (itemSlots[i] != null)
			{
				// Centers the row: x = 48i - 24·maxSlots + 24, so three slots sit at -48, 0 and
				// 48.
				itemSlots[i].transform.localPosition = new Vector3(i * 48 - (maxSlots * 24f) + 24f, 24, -1);
			}
		}
	}
	
	/// <summary>
	/// Fills 10 bottle segments from the bottom, one per potion unit in type order: segment 0 uses
	/// the bottom sprite, 9 the top and the rest the middle. With activePotions {2,0,1}, segments
	/// 0–1 get type 0 and segment 2 gets type 2. The remaining segments stay empty unless
	/// BOTTLE_BOOSTER is equipped, in which case they show sprite index 0.
	/// </summary>
	void DrawPotion ()
	{
		int slot = 0;

		for (int i = 0; i < activePotions.Length; i++)
		{
			// Units beyond 10 segments are not drawn.
			if (slot > 9)
			{
				break;
			}

			if (activePotions[i] > 0)
			{
				for (int j = 0; j < activePotions[i] && slot < 10; j++)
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

		bool hasBoost = IsPowerupActive(FPPowerup.BOTTLE_BOOSTER);
		
		for (int i = slot; i < 10; i++)
		{
			if (!hasBoost)
			{
				potionSlot[i].sprite = null;
			}
			else if (i == 0)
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
	
	bool HasPowerup (FPPowerup p)
	{
		// Ownership is indexed by the powerup's enum value.
		return FPSaveManager.collectedPowerups[(int) p];
	}
	
	public bool IsPowerupActive (FPPowerup p)
	{
		if (powerups.Length > 0)
		{
			for (int i = 0; i < powerups.Length; i++)
			{
				if (powerups[i] == p)
				{
					return true;
				}
			}
		}

		return false;
	}
	
	void ClearItemSlots ()
	{
		for (int i = 0; i < itemIcons.Length; i++)
		{
			if (itemIcons[i].gameObject != null)
			{
				Destroy(itemIcons[i].gameObject);
			}

			itemIcons[i] = null;
		}

		for (int i = 0; i < itemIcons.Length; i++)
		{
			if (itemSlots[i].gameObject != null)
			{
				Destroy(itemSlots[i].gameObject);
			}

			itemSlots[i] = null;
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
	}
	
	void State_Default ()
	{
		// Needs at least one owned item in the drawn category, because itemSlots[currentSlot] is
		// read without a check.
		itemCursor.transform.position = itemSlots[currentSlot].transform.position + new Vector3(0, 0, -1);

		if (FPStage.menuInput.right)
		{
			currentSlot++;
			if (currentSlot >= maxSlots)
			{
				currentSlot = 0;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
		}
		else if (FPStage.menuInput.left)
		{
			currentSlot--;
			if (currentSlot < 0)
			{
				currentSlot = maxSlots - 1;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
		}
		else if (FPStage.menuInput.cancel)
		{
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			// Destroy takes effect at the end of the frame, so the rest of this state still runs
			// once.
			Instantiate(sourceMenu);
			Destroy(this.gameObject);
		}

		// The selected item is recovered from the icon's digit value.
		ItemName.textMesh.text = FPSaveManager.GetItemName((FPPowerup) itemIcons[currentSlot].digitValue);

		if (FPSaveManager.GetItemBonus((FPPowerup) itemIcons[currentSlot].digitValue) == 0)
		{
			ItemBonus.textMesh.text = "Bonus: None";
		}
		else
		{
			ItemBonus.textMesh.text = "Bonus: " + ((int) (FPSaveManager.GetItemBonus((FPPowerup) itemIcons[currentSlot].digitValue) * 100f)).ToString() + "% ";
		}

		string text = FPSaveManager.GetPotionDescription((FPPowerup) itemIcons[currentSlot].digitValue);
		ItemDescription.textMesh.text = FPStage.WrapText(text, 40);

		if (ItemDescription.textMesh.text == string.Empty)
		{
			ItemDescription.textMesh.text = "Select this to leave the slot empty.";
		}

		// Phase in degrees, advancing 6 per deltaTime unit and wrapping at 360. It drives an alpha
		// of 0.7 ± 0.3.
		flashTimer += 6f * FPStage.deltaTime;
		if (flashTimer >= 360)
		{
			flashTimer -= 360;
		}

		// Clears every highlight, then pulses only the lowest segment without a sprite; a full
		// bottle shows none.
		int potionGap = 1;
		
		if (currentItemCategory == 0)
		{
			int isFirst = 0;
			
			for (int i = 0; i < potionSlot.Length; i++)
			{
				potionHighlight[i].color = new Color(1, 1, 1, 0);

				if (isFirst == 0 && i > potionSlot.Length - potionGap)
				{
					isFirst += 10;
				}
				
				if (isFirst < potionGap)
				{
					if (potionSlot[i].sprite == null)
					{
						potionHighlight[i].color = new Color(1, 1, 1, 0.7f + Mathf.Sin(Mathf.Deg2Rad * flashTimer) * 0.3f);
						isFirst++;
					}
				}
			}
		}
	}
}
