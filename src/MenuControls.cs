using UnityEngine;
using System.Collections.ObjectModel;

public class MenuControls : MonoBehaviour
{
	public FPObjectState state;
	
	[Header("Prefabs")]
	public MenuText pfText;
	public FPHudDigit pfButton;
	MenuText[] pfButtonNames;
	public GameObject pfTextbox;
	public GameObject pfOkay, pfCancel, pfDefault;
	public MenuText pfDescription;
	public Sprite[] rowSprite;
	public Sprite[] highlightSprite;
	
	public Sprite[] okaySprite, cancelSprite, defaultSprite;
	
	public string[] buttonNames;
	public GameObject buttonHighlight;
	public GameObject[] pfBgRow;
	FPHudDigit[] pfButtonIcons;
	MenuText[] pfButtonIconLabel;
	
	[Header("Settings Menu")]
	public MenuSettings settingsMenu;
	
	KeyMapping[] keyMapping;
	
	float buttonOffsetX;
	float buttonOffsetY;
	float genericTimer;
	
	int totalButtons;
	
	int selectedRow;
	int selectedColumn;
	int selectedOption;
	
	float controlTimer;
	int controlSecondsLeft;
	
	CustomInput currentInput;
	
	void Start()
	{
		pfButtonNames = new MenuText[buttonNames.Length];
		pfButtonIcons = new FPHudDigit[buttonNames.Length * 3];
		pfButtonIconLabel = new MenuText[buttonNames.Length * 3];
		keyMapping = new KeyMapping[9];
		
		ReadOnlyCollection<KeyMapping> displayKeys = InputControl.getKeysList();
		buttonOffsetY = 56 - 144;
		
		foreach (KeyMapping displayKey in displayKeys)
		{
			keyMapping[totalButtons] = new KeyMapping(displayKey);
			totalButtons++;
		}
		
		for (int i = 0; i < keyMapping.Length; i++)
		{
			pfButtonIcons[i*3] = (FPHudDigit)Instantiate(pfButton);
			pfButtonIcons[i*3].transform.parent = gameObject.transform;
			pfButtonIcons[i*3].transform.position = new Vector3(224, buttonOffsetY, 0.0f);
			
			pfButtonIconLabel[i*3] = (MenuText)Instantiate(pfText);
			pfButtonIconLabel[i*3].transform.parent = gameObject.transform;
			pfButtonIconLabel[i*3].transform.position = new Vector3(224, buttonOffsetY, 0.0f);
			FPStage.ButtonGraphic(pfButtonIcons[i*3], pfButtonIconLabel[i*3], pfButtonIconLabel[i*3].GetComponent<TextMesh>(), keyMapping[i].primaryInput.ToString());
			
			pfButtonIcons[i*3+1] = (FPHudDigit)Instantiate(pfButton);
			pfButtonIcons[i*3+1].transform.parent = gameObject.transform;
			pfButtonIcons[i*3+1].transform.position = new Vector3(304, buttonOffsetY, 0.0f);
			
			pfButtonIconLabel[i*3+1] = (MenuText)Instantiate(pfText);
			pfButtonIconLabel[i*3+1].transform.parent = gameObject.transform;
			pfButtonIconLabel[i*3+1].transform.position = new Vector3(304, buttonOffsetY, 0.0f);
			FPStage.ButtonGraphic(pfButtonIcons[i*3+1], pfButtonIconLabel[i*3+1], pfButtonIconLabel[i*3+1].GetComponent<TextMesh>(), keyMapping[i].secondaryInput.ToString());
			
			pfButtonIcons[i*3+2] = (FPHudDigit)Instantiate(pfButton);
			pfButtonIcons[i*3+2].transform.parent = gameObject.transform;
			pfButtonIcons[i*3+2].transform.position = new Vector3(384, buttonOffsetY, 0.0f);
			
			pfButtonIconLabel[i*3+2] = (MenuText)Instantiate(pfText);
			pfButtonIconLabel[i*3+2].transform.parent = gameObject.transform;
			pfButtonIconLabel[i*3+2].transform.position = new Vector3(384, buttonOffsetY, 0.0f);
			FPStage.ButtonGraphic(pfButtonIcons[i*3+2], pfButtonIconLabel[i*3+2], pfButtonIconLabel[i*3+2].GetComponent<TextMesh>(), keyMapping[i].thirdInput.ToString());
			
			pfButtonNames[i] = (MenuText)Instantiate(pfText);
			pfButtonNames[i].transform.parent = gameObject.transform;
			pfButtonNames[i].transform.position = new Vector3(164, buttonOffsetY, 0.0f);
			pfButtonNames[i].GetComponent<TextMesh>().text = buttonNames[i];
			pfButtonNames[i].GetComponent<TextMesh>().anchor = TextAnchor.MiddleRight;
			pfButtonNames[i].GetComponent<TextMesh>().alignment = TextAlignment.Right;
			
			buttonOffsetY -= 24;
		}
		
		state = State_Main;
	}
	
	/*##########################################################################
	MENU UPDATE
	##########################################################################*/
	
	void Update()
	{
		if(FPStage.state != FPStageState.STATE_PAUSED) { FPStage.UpdateMenuInput(); }
		
		if(FPStage.objectsRegistered && state != null) { state(); }
	}
	
	/*##########################################################################
	##########################################################################*/
	
	void State_Main()
	{
		int optionCount = 4;
		
		if(FPStage.menuInput.down)
		{
			selectedRow = (selectedRow + 1) % totalButtons;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		else if(FPStage.menuInput.up)
		{
			selectedRow = (selectedRow + totalButtons - 1) % totalButtons;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		else if(FPStage.menuInput.right)
		{
			selectedColumn = (selectedColumn + 1) % optionCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		else if(FPStage.menuInput.left)
		{
			selectedColumn = (selectedColumn + optionCount - 1) % optionCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		buttonHighlight.GetComponent<SpriteRenderer>().enabled = true;
		buttonHighlight.transform.position = new Vector3(224 + (selectedColumn * 80), 56 - 144 - (selectedRow * 24), 0.0f);
		
		for (int i = 0; i < pfBgRow.Length; i++)
		{
			if (i == selectedRow)
			{
				pfBgRow[i].GetComponent<SpriteRenderer>().sprite = rowSprite[1];
			}
			else
			{
				pfBgRow[i].GetComponent<SpriteRenderer>().sprite = rowSprite[0];
			}
		}
		
		if (selectedColumn == 3)
		{
			selectedOption = 0;
			state = State_Confirm;
			buttonHighlight.GetComponent<SpriteRenderer>().enabled = false;
		}
		
		if (genericTimer > 0.0f)
		{
			genericTimer -= FPStage.deltaTime;
		}
		
		else
		{
			if(FPStage.menuInput.confirm)
			{
				buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[1];
				genericTimer = 10;
				controlSecondsLeft = 9;
				controlTimer = 0;
				state = State_ChangeKey;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				return;
			}
			
			else if(FPStage.menuInput.cancel)
			{
				genericTimer = 10;
				selectedOption = 1;
				state = State_Confirm;
				buttonHighlight.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		pfDescription.textMesh.text = pfDescription.paragraph[selectedRow];
	}
	
	void State_ChangeKey()
	{
		if (genericTimer > 0.0f)
		{
			genericTimer -= FPStage.deltaTime;
			currentInput = InputControl.currentInput();
		}
		
		else
		{
			controlTimer += FPStage.deltaTime;
			if (controlTimer >= 60)
			{
				controlTimer = 0;
				controlSecondsLeft--;
			}
			
			pfDescription.textMesh.text = "Wait " + controlSecondsLeft + " seconds to clear.";
			
			currentInput = InputControl.currentInput();
			float down = 0.0f;
			
			if (currentInput != null)
			{
				down = currentInput.getInputDown(false);
			}
			
			if (currentInput != null && down != 0.0f)
			{
				if (currentInput.modifiers == KeyModifier.NoModifier && currentInput is KeyboardInput && ((KeyboardInput)currentInput).key == KeyCode.Escape)
				{
					if (selectedColumn > 0)
					{
						Action_SetInput(new KeyboardInput(KeyCode.None, KeyModifier.NoModifier));
					}
					buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[0];
					genericTimer = 10.0f;
					state = State_Main;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
				else 
				{
					Action_SetInput(currentInput);
					buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[0];
					genericTimer = 10.0f;
					state = State_Main;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
			else if (controlSecondsLeft <= 0)
			{
				if (selectedColumn > 0)
				{
					Action_SetInput(new KeyboardInput(KeyCode.None, KeyModifier.NoModifier));
				}
				buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[0];
				genericTimer = 10.0f;
				state = State_Main;
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}
	
	void State_Confirm()
	{
		int optionCount = 3;
		
		pfOkay.GetComponent<SpriteRenderer>().sprite = okaySprite[0];
		pfCancel.GetComponent<SpriteRenderer>().sprite = cancelSprite[0];
		pfDefault.GetComponent<SpriteRenderer>().sprite = defaultSprite[0];
		
		for (int i = 0; i < pfBgRow.Length; i++)
		{
			pfBgRow[i].GetComponent<SpriteRenderer>().sprite = rowSprite[0];
		}
		
		pfDescription.textMesh.text = pfDescription.paragraph[9 + selectedOption];
		
		if(FPStage.menuInput.down)
		{
			selectedOption = (selectedOption + 1) % optionCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		else if(FPStage.menuInput.up)
		{
			selectedOption = (selectedOption + optionCount - 1) % optionCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		
		
		if(FPStage.menuInput.right)
		{
			pfTextbox.GetComponent<SpriteRenderer>().enabled = false;
			selectedColumn = 0;
			state = State_Main;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			return;
		}
		
		else if(FPStage.menuInput.left)
		{
			pfTextbox.GetComponent<SpriteRenderer>().enabled = false;
			selectedColumn = 2;
			state = State_Main;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			return;
		}
		
		switch (selectedOption)
		{
			case 0:
			{
				pfOkay.GetComponent<SpriteRenderer>().sprite = okaySprite[1];
				pfTextbox.transform.position = new Vector3(pfTextbox.transform.position.x, pfOkay.transform.position.y, pfTextbox.transform.position.z);
				pfTextbox.GetComponent<SpriteRenderer>().enabled = true;
				break;
			}
			
			case 1:
			{
				pfCancel.GetComponent<SpriteRenderer>().sprite = cancelSprite[1];
				pfTextbox.transform.position = new Vector3(pfTextbox.transform.position.x, pfCancel.transform.position.y, pfTextbox.transform.position.z);
				pfTextbox.GetComponent<SpriteRenderer>().enabled = true;
				break;
			}
			
			case 2:
			{
				pfDefault.GetComponent<SpriteRenderer>().sprite = defaultSprite[1];
				pfTextbox.transform.position = new Vector3(pfTextbox.transform.position.x, pfDefault.transform.position.y, pfTextbox.transform.position.z);
				pfTextbox.GetComponent<SpriteRenderer>().enabled = true;
				break;
			}
		}
		
		if (genericTimer > 0.0f)
		{
			genericTimer -= FPStage.deltaTime;
		}
		
		else if(FPStage.menuInput.confirm || (selectedOption == 1 && FPStage.menuInput.cancel))
		{
			switch (selectedOption)
			{
				case 0:
				{
					Action_SaveControls();
					
					Instantiate(settingsMenu);
					Destroy(gameObject);
					break;
				}
				
				case 1:
				{
					Instantiate(settingsMenu);
					Destroy(gameObject);
					break;
				}
				
				case 2:
				{
					Action_DefaultControls();
					break;
				}
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}
	}
	
	void Action_SetInput(CustomInput input)
	{
		switch (selectedColumn)
		{
			case 0:
			{
				if (input != null)
				{
					keyMapping[selectedRow].primaryInput = input;
				}
				FPStage.ButtonGraphic(pfButtonIcons[selectedRow*3], pfButtonIconLabel[selectedRow*3], pfButtonIconLabel[selectedRow*3].GetComponent<TextMesh>(), input.ToString());
				break;
			}
			case 1:
			{
				keyMapping[selectedRow].secondaryInput = input;
				FPStage.ButtonGraphic(pfButtonIcons[selectedRow*3+1], pfButtonIconLabel[selectedRow*3+1], pfButtonIconLabel[selectedRow*3+1].GetComponent<TextMesh>(), input.ToString());
				break;
			}
			case 2:
			{
				keyMapping[selectedRow].thirdInput = input;
				FPStage.ButtonGraphic(pfButtonIcons[selectedRow*3+2], pfButtonIconLabel[selectedRow*3+2], pfButtonIconLabel[selectedRow*3+2].GetComponent<TextMesh>(), input.ToString());
				break;
			}
		}
	}
	
	void Action_SaveControls()
	{
		InputControl.setKey("Up", keyMapping[0].primaryInput, keyMapping[0].secondaryInput, keyMapping[0].thirdInput);
		InputControl.setKey("Down", keyMapping[1].primaryInput, keyMapping[1].secondaryInput, keyMapping[1].thirdInput);
		InputControl.setKey("Left", keyMapping[2].primaryInput, keyMapping[2].secondaryInput, keyMapping[2].thirdInput);
		InputControl.setKey("Right", keyMapping[3].primaryInput, keyMapping[3].secondaryInput, keyMapping[3].thirdInput);
		InputControl.setKey("Jump", keyMapping[4].primaryInput, keyMapping[4].secondaryInput, keyMapping[4].thirdInput);
		InputControl.setKey("Attack", keyMapping[5].primaryInput, keyMapping[5].secondaryInput, keyMapping[5].thirdInput);
		InputControl.setKey("Special", keyMapping[6].primaryInput, keyMapping[6].secondaryInput, keyMapping[6].thirdInput);
		InputControl.setKey("Guard", keyMapping[7].primaryInput, keyMapping[7].secondaryInput, keyMapping[7].thirdInput);
		InputControl.setKey("Pause", keyMapping[8].primaryInput, keyMapping[8].secondaryInput, keyMapping[8].thirdInput);
		Controls.save();
	}
	
	void Action_DefaultControls()
	{
		keyMapping[0].primaryInput = new KeyboardInput(KeyCode.UpArrow, KeyModifier.NoModifier);
		keyMapping[1].primaryInput = new KeyboardInput(KeyCode.DownArrow, KeyModifier.NoModifier);
		keyMapping[2].primaryInput = new KeyboardInput(KeyCode.LeftArrow, KeyModifier.NoModifier);
		keyMapping[3].primaryInput = new KeyboardInput(KeyCode.RightArrow, KeyModifier.NoModifier);
		keyMapping[4].primaryInput = new KeyboardInput(KeyCode.Z, KeyModifier.NoModifier);
		keyMapping[5].primaryInput = new KeyboardInput(KeyCode.X, KeyModifier.NoModifier);
		keyMapping[6].primaryInput = new KeyboardInput(KeyCode.C, KeyModifier.NoModifier);
		keyMapping[7].primaryInput = new KeyboardInput(KeyCode.Space, KeyModifier.NoModifier);
		keyMapping[8].primaryInput = new KeyboardInput(KeyCode.Return, KeyModifier.NoModifier);
		
		keyMapping[0].secondaryInput = new JoystickInput(JoystickAxis.Axis2Negative, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[1].secondaryInput = new JoystickInput(JoystickAxis.Axis2Positive, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[2].secondaryInput = new JoystickInput(JoystickAxis.Axis1Negative, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[3].secondaryInput = new JoystickInput(JoystickAxis.Axis1Positive, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[4].secondaryInput = new JoystickInput(JoystickButton.Button2, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[5].secondaryInput = new JoystickInput(JoystickButton.Button1, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[6].secondaryInput = new JoystickInput(JoystickButton.Button3, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[7].secondaryInput = new JoystickInput(JoystickButton.Button4, Joystick.AllJoysticks, KeyModifier.NoModifier);
		keyMapping[8].secondaryInput = new JoystickInput(JoystickButton.Button10, Joystick.AllJoysticks, KeyModifier.NoModifier);
		
		keyMapping[0].thirdInput = new KeyboardInput(KeyCode.W, KeyModifier.NoModifier);
		keyMapping[1].thirdInput = new KeyboardInput(KeyCode.S, KeyModifier.NoModifier);
		keyMapping[2].thirdInput = new KeyboardInput(KeyCode.A, KeyModifier.NoModifier);
		keyMapping[3].thirdInput = new KeyboardInput(KeyCode.D, KeyModifier.NoModifier);
		keyMapping[4].thirdInput = new KeyboardInput(KeyCode.Mouse1, KeyModifier.NoModifier);
		keyMapping[5].thirdInput = new KeyboardInput(KeyCode.Mouse0, KeyModifier.NoModifier);
		keyMapping[6].thirdInput = new KeyboardInput(KeyCode.Mouse2, KeyModifier.NoModifier);
		keyMapping[7].thirdInput = new KeyboardInput(KeyCode.None, KeyModifier.NoModifier);
		keyMapping[8].thirdInput = new KeyboardInput(KeyCode.None, KeyModifier.NoModifier);
		
		for (int i = 0; i < keyMapping.Length; i++)
		{
			FPStage.ButtonGraphic(pfButtonIcons[i*3], pfButtonIconLabel[i*3], pfButtonIconLabel[i*3].GetComponent<TextMesh>(), keyMapping[i].primaryInput.ToString());
			FPStage.ButtonGraphic(pfButtonIcons[i*3+1], pfButtonIconLabel[i*3+1], pfButtonIconLabel[i*3+1].GetComponent<TextMesh>(), keyMapping[i].secondaryInput.ToString());
			FPStage.ButtonGraphic(pfButtonIcons[i*3+2], pfButtonIconLabel[i*3+2], pfButtonIconLabel[i*3+2].GetComponent<TextMesh>(), keyMapping[i].thirdInput.ToString());
			pfButtonNames[i].GetComponent<TextMesh>().text = buttonNames[i];
		}
	}
}
