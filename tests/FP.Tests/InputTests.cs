using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Keys through InputControl and Controls to the player, the controls menu's rebinding and its save.
/// </summary>
public class InputTests : IDisposable
{
	static string ControlsFile
	{
		get { return Application.persistentDataPath + "/Controls.txt"; }
	}

	// The bindings are static: every test leaves the defaults behind.
	public void Dispose()
	{
		if (File.Exists(ControlsFile)) File.Delete(ControlsFile);
		Controls.load();
	}

	// The stage of play/ once its title card has ended and the player has control.
	static FPPlayer Playing()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// Pause, Settings (right of Resume), then Controls (the first entry); Z confirms.
	static MenuControls OpenControlsMenu()
	{
		Playing();
		Game.Press(KeyCode.Return, 10);
		Game.Press(KeyCode.RightArrow, 5);
		Game.Press(KeyCode.Z, 15);
		Game.Press(KeyCode.Z, 15);
		MenuControls menu = Game.Find<MenuControls>();
		Assert.NotNull(menu);
		return menu;
	}

	// On the first row (Up) and column (its first input): the next key pressed becomes Up.
	static void BindUpTo(KeyCode key)
	{
		Game.Press(KeyCode.Z, 15);
		Game.Press(key, 15);
	}

	[Fact]
	public void HeldKeyReachesThePlayersInputUntilReleased()
	{
		FPPlayer player = Playing();
		Game.Run(1, KeyCode.Z, KeyCode.RightArrow, KeyCode.UpArrow);
		Assert.True(player.input.jumpPress && player.input.jumpHold);
		Assert.True(player.input.right && player.input.up);
		Assert.False(player.input.left || player.input.down);

		Game.Run(1, KeyCode.Z, KeyCode.RightArrow, KeyCode.UpArrow);
		Assert.False(player.input.jumpPress);
		Assert.True(player.input.jumpHold && player.input.right);

		Game.Run(1);
		Assert.False(player.input.jumpHold || player.input.right || player.input.up);
	}

	[Fact]
	public void ControlsMenuRebindsAButtonAndOkKeepsItForTheNextLoad()
	{
		OpenControlsMenu();
		BindUpTo(KeyCode.I);
		// Left from the first column wraps to OK.
		Game.Press(KeyCode.LeftArrow, 15);
		Game.Press(KeyCode.Z, 2);
		Assert.Null(Game.Find<MenuControls>());
		Assert.NotNull(Game.Find<MenuSettings>());
		Assert.Equal("I", Controls.buttons.up.primaryInput.ToString());
		Assert.True(File.Exists(ControlsFile));

		// load() sets the defaults, then reads the saved bindings.
		Controls.load();
		Game.Run(1, KeyCode.I);
		Assert.True(InputControl.GetButton(Controls.buttons.up));
	}

	[Fact]
	public void ControlsMenuCancelKeepsTheOldBindings()
	{
		OpenControlsMenu();
		BindUpTo(KeyCode.I);
		// Cancel goes to the Cancel choice.
		Game.Press(KeyCode.X, 15);
		Game.Press(KeyCode.Z, 2);
		Assert.NotNull(Game.Find<MenuSettings>());
		Assert.Equal("UpArrow", Controls.buttons.up.primaryInput.ToString());
		Assert.False(File.Exists(ControlsFile));
	}
}
