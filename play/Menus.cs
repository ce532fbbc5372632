using System;
using UnityEngine;

/// <summary>
/// The menu prefabs: the main menu chain (splash, title, version notes, difficulty, stage select) and the
/// menus the pause menu shares (settings with its controls, audio and display menus, instructions, photo
/// mode), with every object, sprite and prefab their code reads. Menus lie over the 640 by 360 screen, x
/// right from 0 and y down from 0; their buttons slide in from the right to 320 plus their offset.
/// </summary>
public static class Menus
{
	static readonly int PowerupCount = Enum.GetValues(typeof(FPPowerup)).Length;
	static readonly int CharacterCount = Enum.GetValues(typeof(FPCharacterID)).Length;

	// Where the buttons of a list start, before they slide in.
	const float ButtonStartX = 800;

	// ---- The main menu chain ----

	// The logo: the character walks in and pushes a button, the logo appears, knocks the character away
	// and shines; then the next menu fades in.
	public static MenuSplashScreen Splash()
	{
		GameObject root = Build.Object("Splash Screen");
		MenuSplashScreen splash = root.AddComponent<MenuSplashScreen>();
		splash.sfxPushButton = Build.Clip("Push Button", 0.5f);
		splash.sfxLogoAppear = Build.Clip("Logo Appear");
		splash.vaHuh = Build.Clip("Huh", 0.5f);
		splash.vaScream = Build.Clip("Scream");
		splash.sfxKnockAway = Build.Clip("Knock Away", 0.5f);
		splash.sfxHeavyBounce = Build.Clip("Heavy Bounce", 0.5f);
		splash.sfxShine = Build.Clip("Shine");

		splash.logoBase = SpriteObject("Logo Base", root.transform, 320, -160, Named("Logo Base", 256, 96)).gameObject;
		splash.logoSwirl = SpriteObject("Logo Swirl", root.transform, 320, -160, Named("Logo Swirl", 96, 96)).gameObject;
		splash.logoShineBase = SpriteObject("Logo Shine Base", root.transform, 320, -160, Named("Logo Shine Base", 256, 96)).gameObject;
		// Slides right to 1112 across the logo.
		splash.logoShineEffect = SpriteObject("Logo Shine Effect", root.transform, -400, -160, Named("Logo Shine Effect", 64, 96)).gameObject;
		// Sweeps right to 320; sparkles follow 320 to its right.
		splash.whiteLine = SpriteObject("White Line", root.transform, -320, -180, Named("White Line", 640, 2)).gameObject;
		// Walks right to 88, where the button is.
		SpriteRenderer character = SpriteObject("Logo Character", root.transform, -32, -240, Named("Logo Character", 32, 48));
		Animator animator = character.gameObject.AddComponent<Animator>();
		animator.runtimeAnimatorController = Build.Controller("Logo Character");
		splash.logoCharacter = character.gameObject;
		splash.characterAnimator = animator;
		splash.logoFull = Named("Logo Full", 256, 96);
		return Build.Prefab(splash);
	}

	// Press the pause key (the prompt shows its binding) to start.
	public static MenuTitleScreen Title(AudioClip bgmMenu)
	{
		GameObject root = Build.Object("Title Screen");
		MenuTitleScreen title = root.AddComponent<MenuTitleScreen>();
		title.pfStartText = Label("Press Start", root.transform, 296, -300, "Press Start").gameObject;
		title.buttonXOffset = 72;
		title.highlight = SpriteObject("Highlight", root.transform, 320, -300, Named("Highlight", 192, 24)).gameObject;
		title.pfText = TextPrefab("Title Button Label");
		title.pfButton = KeyIcon("Title Button");
		title.sfxStart = Build.Clip("Start");
		title.bgmMenu = bgmMenu;
		return Build.Prefab(title);
	}

	// Confirm or cancel goes on.
	public static MenuVersionNotes VersionNotes()
	{
		GameObject root = Build.Object("Version Notes");
		MenuVersionNotes notes = root.AddComponent<MenuVersionNotes>();
		Label("Header", root.transform, 320, -40, "Version Notes");
		Label("Version", root.transform, 320, -80, "Version " + FPSaveManager.versionID.ToString("0.0"));
		notes.cursor = Cursor(root.transform, 560, -330);
		return Build.Prefab(notes);
	}

	// Easy, Normal, Hard, Custom Items and Back; the custom list picks the two starting items from a panel.
	public static MenuDifficulty Difficulty()
	{
		GameObject root = Build.Object("Difficulty Menu");
		MenuDifficulty menu = root.AddComponent<MenuDifficulty>();
		menu.pfHeader = Label("Header", root.transform, 320, -40, "Select Difficulty").gameObject;
		menu.cursor = Cursor(root.transform, ButtonStartX - 32, -96);

		string[] names = { "Easy", "Normal", "Hard", "Custom Items", "Back", "Item 1", "Item 2", "Start", "Back" };
		menu.pfButtons = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// 0-4 the main list, 5-8 the custom list beside it.
			float y = i < 5 ? -96 - i * 32 : -96 - (i - 5) * 32;
			menu.pfButtons[i] = i == 5 || i == 6 ? Button(names[i], root.transform, ButtonStartX, y, null) : Button(names[i], root.transform, ButtonStartX, y, names[i]);
		}
		menu.menuSpritesRegular = Sprites("Difficulty Button", names.Length);
		menu.menuSpritesSelected = Sprites("Difficulty Button Selected", names.Length);
		menu.xOffsetRegular = -192;
		menu.xOffsetSelected = -176;
		menu.customMenuXOffsetRegular = 64;
		menu.customMenuXOffsetSelected = 80;
		menu.pfTextBox = SpriteObject("Text Box", root.transform, ButtonStartX, -96, Named("Difficulty Text Box", 160, 24)).gameObject;

		// The starting items of each difficulty.
		menu.easyItems = new[] { FPPowerup.EXTRA_STOCK, FPPowerup.STRONG_REVIVALS };
		menu.normalItems = new[] { FPPowerup.NONE, FPPowerup.NONE };
		menu.hardItems = new[] { FPPowerup.MINUS_STOCK, FPPowerup.MAX_LIFE_DOWN };
		// The custom item slots (buttons 5 and 6) show the chosen items' icons and names.
		menu.itemIcon = new GameObject[2];
		menu.pfText = new MenuText[2];
		for (int i = 0; i < 2; i++)
		{
			Transform slot = menu.pfButtons[5 + i].transform;
			menu.itemIcon[i] = SpriteObject("Item Icon", slot, ButtonStartX + 16, slot.position.y, null).gameObject;
			menu.pfText[i] = Text("Item Name", slot, ButtonStartX + 40, slot.position.y, "");
		}

		// The panel of custom items, 32 apart from -216; slot 0 leaves the slot empty.
		menu.customItemList = new[] {
			FPPowerup.NONE, FPPowerup.EXTRA_STOCK, FPPowerup.CHEAPER_STOCKS, FPPowerup.REGENERATION, FPPowerup.STRONG_REVIVALS,
			FPPowerup.EASY_GUARDING, FPPowerup.MAX_LIFE_UP, FPPowerup.MORE_PETALS, FPPowerup.POWERUP_START, FPPowerup.MINUS_STOCK,
			FPPowerup.MAX_LIFE_DOWN, FPPowerup.DOUBLE_DAMAGE, FPPowerup.NO_GUARDING, FPPowerup.TIME_LIMIT
		};
		menu.customItemIconList = new Sprite[menu.customItemList.Length];
		for (int i = 1; i < menu.customItemList.Length; i++)
			menu.customItemIconList[i] = Named(menu.customItemList[i].ToString(), 24, 24);
		menu.customItems = new int[2];
		// Rises 160 from below the screen when opened.
		GameObject panel = Build.Object("Item Panel", 320, -480, root.transform);
		panel.AddComponent<SpriteRenderer>().sprite = Named("Item Panel", 480, 140);
		menu.itemPanel = panel;
		menu.pfItemPanelCursor = SpriteObject("Item Panel Cursor", panel.transform, 104, -512, Named("Item Panel Cursor", 28, 28)).gameObject;
		menu.ItemName = Text("Item Name", panel.transform, 104, -430, "");
		menu.ItemBonus = Text("Item Bonus", panel.transform, 440, -430, "");
		menu.ItemDescription = Text("Item Description", panel.transform, 104, -450, "");
		Build.Done(panel);
		GameObject slotPrefab = Build.Object("Item Panel Slot");
		slotPrefab.AddComponent<SpriteRenderer>().sprite = Named("Item Panel Slot", 28, 28);
		menu.itemPanelSlot = Build.Prefab(slotPrefab);
		return Build.Prefab(menu);
	}

	// Start or Back, with the character's portrait, the starting items and the stage's best time.
	public static MenuStageSelect StageSelect()
	{
		GameObject root = Build.Object("Stage Select");
		MenuStageSelect menu = root.AddComponent<MenuStageSelect>();
		Label("Header", root.transform, 320, -40, "Stage Select");
		menu.cursor = Cursor(root.transform, ButtonStartX - 32, -256);
		menu.pfButtons = new[] { Button("Start", root.transform, ButtonStartX, -256, "Start"), Button("Back", root.transform, ButtonStartX, -288, "Back") };
		menu.menuSpritesRegular = Sprites("Stage Button", 2);
		menu.menuSpritesSelected = Sprites("Stage Button Selected", 2);
		menu.xOffsetRegular = -192;
		menu.xOffsetSelected = -176;
		menu.pfTextBox = SpriteObject("Text Box", root.transform, ButtonStartX, -256, Named("Stage Text Box", 160, 24)).gameObject;

		menu.pfCharacterPortrait = Digit(SpriteObject("Character Portrait", root.transform, 160, -150, null).gameObject, "Portrait", CharacterCount);
		// The best time: six digits over the panel, or the blank record while there is none.
		menu.pfTimePanel = SpriteObject("Time Panel", root.transform, 400, -100, Named("Time Panel", 128, 24)).gameObject;
		Label("Best Time", menu.pfTimePanel.transform, 400, -80, "Best Time");
		menu.pfBlankTimeRecord = Label("Blank Time Record", root.transform, 460, -100, "--'--\"--").gameObject;
		menu.pfHudDigit = DigitPrefab("Time Digit", 10).gameObject;
		menu.pfHudPowerup = DigitPrefab("Item Icon", PowerupCount).gameObject;
		menu.itemSlot = new[] { SpriteObject("Item Slot 1", root.transform, 400, -150, null).gameObject, SpriteObject("Item Slot 2", root.transform, 400, -180, null).gameObject };
		menu.pfText = new[] { Text("Item 1", root.transform, 424, -150, ""), Text("Item 2", root.transform, 424, -180, "") };

		// The one stage: its FPStage.stageID (StageScene) keys the time record.
		menu.stageID = new[] { 1 };
		menu.sceneToLoad = new[] { Scenes.Stage };
		return Build.Prefab(menu);
	}

	// ---- The menus the pause menu shares ----

	// Controls, Audio, Display and Back. Back returns to sourceMenu, or without one to the pause menu.
	public static MenuSettings Settings(GameObject sourceMenu = null)
	{
		GameObject root = Build.Object("Settings Menu");
		MenuSettings menu = root.AddComponent<MenuSettings>();
		Label("Header", root.transform, 320, -40, "Settings");
		string[] names = { "Controls", "Audio", "Display", "Back" };
		menu.pfButtons = Buttons(root.transform, names);
		menu.menuSpritesRegular = Sprites("Settings Button", names.Length);
		menu.menuSpritesSelected = Sprites("Settings Button Selected", names.Length);
		menu.xOffsetRegular = -192;
		menu.xOffsetSelected = -176;
		menu.cursor = Cursor(root.transform, ButtonStartX - 32, -96);
		menu.pfTextBox = SpriteObject("Text Box", root.transform, ButtonStartX, -96, null).gameObject;
		// The text box shows the selected button's description.
		menu.textboxSprites = new[] {
			Named("Change the controls.", 240, 24), Named("Change the volume.", 240, 24),
			Named("Change the screen settings.", 240, 24), Named("Save the settings and go back.", 240, 24)
		};
		menu.sourceMenu = sourceMenu;
		Build.Prefab(menu);

		menu.controlsMenu = Controls(menu);
		menu.audioMenu = Audio(menu);
		menu.displayMenu = Display(menu);
		return menu;
	}

	// Nine rows (Up ... Pause) of three inputs each, then OK, Cancel and Default.
	static MenuControls Controls(MenuSettings settings)
	{
		GameObject root = Build.Object("Controls Menu");
		MenuControls menu = root.AddComponent<MenuControls>();
		Label("Header", root.transform, 320, -40, "Controls");
		menu.buttonNames = new[] { "Up", "Down", "Left", "Right", "Jump", "Attack", "Special", "Guard", "Pause" };
		menu.pfBgRow = new GameObject[menu.buttonNames.Length];
		for (int i = 0; i < menu.pfBgRow.Length; i++)
			menu.pfBgRow[i] = SpriteObject("Row " + (i + 1), root.transform, 304, -88 - i * 24, null).gameObject;
		menu.rowSprite = new[] { Named("Row", 400, 24), Named("Row Selected", 400, 24) };
		menu.buttonHighlight = SpriteObject("Button Highlight", root.transform, 224, -88, null).gameObject;
		menu.highlightSprite = new[] { Named("Highlight", 72, 24), Named("Highlight Waiting", 72, 24) };
		menu.buttonHighlight.GetComponent<SpriteRenderer>().sprite = menu.highlightSprite[0];
		menu.pfOkay = Button("OK", root.transform, 544, -120, "OK");
		menu.pfCancel = Button("Cancel", root.transform, 544, -152, "Cancel");
		menu.pfDefault = Button("Default", root.transform, 544, -184, "Default");
		menu.okaySprite = new[] { Named("OK", 64, 24), Named("OK Selected", 64, 24) };
		menu.cancelSprite = new[] { Named("Cancel", 64, 24), Named("Cancel Selected", 64, 24) };
		menu.defaultSprite = new[] { Named("Default", 64, 24), Named("Default Selected", 64, 24) };
		// Points at OK, Cancel or Default; shown only there.
		SpriteRenderer textbox = SpriteObject("Text Box", root.transform, 496, -120, Named("Controls Text Box", 24, 24));
		textbox.enabled = false;
		menu.pfTextbox = textbox.gameObject;
		// One line for each row, then for OK, Cancel and Default.
		menu.pfDescription = Text("Description", root.transform, 320, -320,
			"Look up, climb, and move up in menus.", "Crouch, and move down in menus.", "Move left.", "Move right.",
			"Jump, and confirm in menus.", "Attack, and cancel in menus.", "Special move.", "Guard.", "Pause the game.",
			"Keep these controls and go back.", "Go back without keeping the changes.", "Set every control to its default.");
		menu.pfText = TextPrefab("Controls Button Label");
		menu.pfButton = KeyIcon("Controls Button");
		menu.settingsMenu = settings;
		return Build.Prefab(menu);
	}

	// Sound effects, music and voices volumes, and Back.
	static MenuAudio Audio(MenuSettings settings)
	{
		GameObject root = Build.Object("Audio Menu");
		MenuAudio menu = root.AddComponent<MenuAudio>();
		Label("Header", root.transform, 320, -40, "Audio");
		string[] names = { "Sound Effects", "Music", "Voices", "Back" };
		menu.pfButtons = Buttons(root.transform, names);
		Sliders(menu.pfButtons, 3, out menu.pfSliderBar, out menu.pfSliderText, null);
		menu.menuSpritesRegular = Sprites("Audio Button", names.Length);
		menu.menuSpritesSelected = Sprites("Audio Button Selected", names.Length);
		menu.xOffsetRegular = -192;
		menu.xOffsetSelected = -176;
		menu.cursor = Cursor(root.transform, ButtonStartX - 32, -96);
		menu.pfTextBox = SpriteObject("Text Box", root.transform, ButtonStartX, -96, Named("Audio Text Box", 240, 24)).gameObject;
		menu.sourceMenu = settings;
		return Build.Prefab(menu);
	}

	// Screen filter, window size, auto zoom and frame rate, and Back.
	static MenuDisplay Display(MenuSettings settings)
	{
		GameObject root = Build.Object("Display Menu");
		MenuDisplay menu = root.AddComponent<MenuDisplay>();
		Label("Header", root.transform, 320, -40, "Display");
		string[] names = { "Screen Filter", "Window Size", "Auto Zoom", "Frame Rate", "Back" };
		menu.pfButtons = Buttons(root.transform, names);
		// The value names, indexed as MenuDisplay reads them.
		Sliders(menu.pfButtons, 4, out menu.pfSliderBar, out menu.pfSliderText, new[] {
			new[] { "Off", "On" },
			new[] { "640x360", "1280x720", "1920x1080", "Fullscreen" },
			new[] { "Low", "Medium", "High", "Smooth" },
			new[] { "60 FPS", "300 FPS" }
		});
		menu.menuSpritesRegular = Sprites("Display Button", names.Length);
		menu.menuSpritesSelected = Sprites("Display Button Selected", names.Length);
		menu.xOffsetRegular = -192;
		menu.xOffsetSelected = -176;
		menu.cursor = Cursor(root.transform, ButtonStartX - 32, -96);
		menu.pfTextBox = SpriteObject("Text Box", root.transform, ButtonStartX, -96, Named("Display Text Box", 240, 24)).gameObject;
		menu.sourceMenu = settings;
		return Build.Prefab(menu);
	}

	// Three pages of moves with the current key of each drawn in; left and right turn the pages, confirm or
	// cancel leaves to sourceMenu, or without one to the pause menu.
	public static MenuInstructions Instructions(GameObject sourceMenu = null)
	{
		GameObject root = Build.Object("Instructions");
		MenuInstructions menu = root.AddComponent<MenuInstructions>();
		Label("Header", root.transform, 320, -40, "Instructions");
		menu.numberOfPages = 3;
		GameObject pages = Build.Object("Pages", 0, 0, root.transform);
		Transform page1 = Build.Done(Build.Object("Page 1", 0, 0, pages.transform)).transform;
		Transform page2 = Build.Done(Build.Object("Page 2", 640, 0, pages.transform)).transform;
		Transform page3 = Build.Done(Build.Object("Page 3", 1280, 0, pages.transform)).transform;
		// Each placeholder gives its key icon's place.
		menu.buttonUp = new[] { Placeholder("Up", page1, 120, -100, "Look up") };
		menu.buttonDown = new[] { Placeholder("Down", page1, 120, -140, "Crouch") };
		menu.buttonLeft = new[] { Placeholder("Left", page1, 120, -180, "Move left") };
		menu.buttonRight = new[] { Placeholder("Right", page1, 120, -220, "Move right") };
		menu.buttonJump = new[] { Placeholder("Jump", page2, 760, -100, "Jump") };
		menu.buttonAttack = new[] { Placeholder("Attack", page2, 760, -180, "Attack") };
		menu.buttonSpecial = new[] { Placeholder("Special", page3, 1400, -100, "Special") };
		menu.buttonGuard = new[] { Placeholder("Guard", page3, 1400, -180, "Guard") };
		// The current character's moves, shown by Start.
		menu.spritesLilac = new[] { HiddenSprite("Lilac Moves", page3, 1120, -280) };
		menu.spritesCarol = new[] { HiddenSprite("Carol Moves", page3, 1120, -280) };
		menu.spritesMilla = new[] { HiddenSprite("Milla Moves", page3, 1120, -280) };
		menu.spritesNeera = new[] { HiddenSprite("Neera Moves", page3, 1120, -280) };
		Build.Done(pages);
		menu.instructionPages = pages;
		menu.pageLabel = Text("Page Label", root.transform, 560, -340, "");
		menu.pfText = TextPrefab("Instructions Button Label");
		menu.pfButton = KeyIcon("Instructions Button");
		menu.sfxPage = Build.Clip("Page", 0.3f);
		menu.bgmMenu = Build.Clip("Menu BGM", 120);
		menu.sourceMenu = sourceMenu;
		return Build.Prefab(menu);
	}

	// Pose, Capture, Album and Exit over the frozen stage. The album is not in this code: its button opens a
	// second photo menu (as this one), which opens this one in turn.
	public static MenuPhoto Photo(GameObject sourceMenu = null)
	{
		MenuPhoto photo = PhotoMenu(sourceMenu);
		MenuPhoto album = PhotoMenu(sourceMenu);
		photo.albumMenu = album.gameObject;
		album.albumMenu = photo.gameObject;
		return photo;
	}

	static MenuPhoto PhotoMenu(GameObject sourceMenu)
	{
		GameObject root = Build.Object("Photo Menu");
		MenuPhoto menu = root.AddComponent<MenuPhoto>();
		// The interface, hidden while a photo is taken.
		GameObject buttons = Build.Object("Interface", 0, 0, root.transform);
		Label("Header", buttons.transform, 320, -40, "Photo Mode");
		string[] names = { "Pose", "Capture", "Album", "Exit" };
		menu.pfButtons = Buttons(buttons.transform, names);
		menu.pfTextBox = SpriteObject("Text Box", buttons.transform, ButtonStartX, -96, Named("Photo Text Box", 240, 24)).gameObject;
		Build.Done(buttons);
		menu.hideGameObject = buttons;
		menu.menuSpritesRegular = Sprites("Photo Button", names.Length);
		menu.menuSpritesSelected = Sprites("Photo Button Selected", names.Length);
		menu.lockSprite = Named("Locked", 128, 24);
		menu.xOffsetRegular = -192;
		menu.xOffsetSelected = -176;
		menu.screenshotPreview = SpriteObject("Screenshot Preview", root.transform, 480, -120, null);
		menu.sfxCamera = Build.Clip("Camera", 0.5f);
		// Ground and air poses for each character, by FPCharacterID.
		menu.poseList = new MenuPhotoPose[CharacterCount];
		for (int i = 0; i < CharacterCount; i++)
		{
			menu.poseList[i] = new MenuPhotoPose();
			menu.poseList[i].groundSprites = Sprites((FPCharacterID)i + " Ground Pose", 3);
			menu.poseList[i].airSprites = Sprites((FPCharacterID)i + " Air Pose", 2);
		}
		GameObject cameraObject = Build.Object("Photo Camera", 320, -180, root.transform);
		menu.targetCamera = cameraObject.AddComponent<Camera>();
		menu.targetCamera.orthographic = true;
		Build.Done(cameraObject);
		menu.lookForPlayer = true;
		menu.sourceMenu = sourceMenu;
		return Build.Prefab(menu);
	}

	// ---- Parts ----

	// A child with a sprite renderer (a blank sprite unless given).
	static SpriteRenderer SpriteObject(string name, Transform parent, float x, float y, Sprite sprite)
	{
		GameObject go = Build.Object(name, x, y, parent);
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = sprite != null ? sprite : Build.BlankSprite();
		Build.Done(go);
		return renderer;
	}

	// Text shown as it is.
	static TextMesh Label(string name, Transform parent, float x, float y, string text)
	{
		GameObject go = Build.Object(name, x, y, parent);
		go.AddComponent<MeshRenderer>();
		TextMesh textMesh = go.AddComponent<TextMesh>();
		textMesh.text = text;
		Build.Done(go);
		return textMesh;
	}

	// A MenuText at (x, y) showing its first paragraph.
	static MenuText Text(string name, Transform parent, float x, float y, params string[] paragraph)
	{
		MenuText text = Build.Text(name, parent, paragraph);
		text.transform.position = new Vector3(x, y, 0);
		text.GetComponent<TextMesh>().text = paragraph[0];
		return text;
	}

	// A button: its sprite renderer (for menuSpritesRegular/Selected) and the label its art shows.
	static GameObject Button(string name, Transform parent, float x, float y, string label)
	{
		GameObject go = Build.Object(name, x, y, parent);
		go.AddComponent<SpriteRenderer>();
		if (label != null)
			Label("Label", go.transform, x, y, label);
		return Build.Done(go);
	}

	// A list of buttons, 32 apart from y -96.
	static GameObject[] Buttons(Transform parent, string[] names)
	{
		GameObject[] buttons = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
			buttons[i] = Button(names[i], parent, ButtonStartX, -96 - i * 32, names[i]);
		return buttons;
	}

	// A slider handle (placed by the menu along its button's row) and a value text for each of the first
	// count buttons; values[i] are the value names of slider i, when the menu shows names.
	static void Sliders(GameObject[] buttons, int count, out GameObject[] bars, out MenuText[] texts, string[][] values)
	{
		bars = new GameObject[count];
		texts = new MenuText[count];
		for (int i = 0; i < count; i++)
		{
			Transform row = buttons[i].transform;
			bars[i] = SpriteObject("Slider Bar", row, ButtonStartX + 180, row.position.y, Named("Slider Bar", 8, 16)).gameObject;
			texts[i] = Text("Slider Text", row, ButtonStartX + 420, row.position.y, values != null ? values[i] : new[] { "" });
		}
	}

	static MenuCursor Cursor(Transform parent, float x, float y)
	{
		GameObject go = Build.Object("Cursor", x, y, parent);
		go.AddComponent<SpriteRenderer>().sprite = Named("Cursor", 16, 16);
		go.AddComponent<Animator>().runtimeAnimatorController = Build.Controller("Cursor");
		MenuCursor cursor = go.AddComponent<MenuCursor>();
		Build.Done(go);
		return cursor;
	}

	// An icon showing one of frames sprites (FPHudDigit) on the object's sprite renderer.
	static FPHudDigit Digit(GameObject go, string name, int frames)
	{
		FPHudDigit digit = go.AddComponent<FPHudDigit>();
		digit.digitFrames = Sprites(name, frames);
		return digit;
	}

	static FPHudDigit DigitPrefab(string name, int frames)
	{
		GameObject go = Build.Object(name);
		go.AddComponent<SpriteRenderer>();
		return Build.Prefab(Digit(go, name, frames));
	}

	// The icon of a control prompt: the key cap (frame 0) or the pad button (frame 1).
	static FPHudDigit KeyIcon(string name)
	{
		GameObject go = Build.Object(name);
		go.AddComponent<SpriteRenderer>();
		FPHudDigit digit = go.AddComponent<FPHudDigit>();
		digit.digitFrames = new[] { Named("Key", 24, 24), Named("Pad Button", 24, 24) };
		return Build.Prefab(digit);
	}

	// The label over a control prompt's icon.
	static MenuText TextPrefab(string name)
	{
		MenuText text = Build.Text(name, null);
		return Build.Prefab(text);
	}

	// Where MenuInstructions puts a key icon, with the text beside it.
	static GameObject Placeholder(string name, Transform page, float x, float y, string text)
	{
		Label(name + " Text", page, x + 40, y, text);
		return Build.Done(Build.Object(name + " Key", x, y, page));
	}

	static GameObject HiddenSprite(string name, Transform parent, float x, float y)
	{
		GameObject go = Build.Object(name, x, y, parent);
		go.AddComponent<SpriteRenderer>().sprite = Named(name, 96, 96);
		return go;
	}

	static Sprite Named(string name, int width, int height)
	{
		Sprite sprite = Build.BlankSprite(width, height);
		sprite.name = name;
		return sprite;
	}

	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
			sprites[i] = Named(name + " " + i, 16, 16);
		return sprites;
	}
}
