using UnityEngine;
using System;
using System.IO;

/// <summary>
/// The game's buttons and axes, built on InputControl. The bindings are loaded on first use: the
/// defaults (the same as the controls menu's Default choice), then whatever save() last kept in
/// Controls.txt under persistentDataPath.
/// </summary>
public static class Controls
{
	public struct Buttons
	{
		public KeyMapping up;
		public KeyMapping down;
		public KeyMapping left;
		public KeyMapping right;
		public KeyMapping jump;
		public KeyMapping attack;
		public KeyMapping special;
		public KeyMapping guard;
		public KeyMapping pause;
	}

	public struct Axes
	{
		public Axis horizontal;
		public Axis vertical;
	}

	public static Buttons buttons;
	public static Axes axes;

	static Controls()
	{
		load();
	}

	static string filePath
	{
		get { return Application.persistentDataPath + "/Controls.txt"; }
	}

	/// <summary>
	/// Sets every button to its default inputs, then to the saved ones if a save exists. The buttons
	/// are changed in place, so references to them stay valid.
	/// </summary>
	public static void load()
	{
		// The order here is the order of InputControl.getKeysList, which the controls menu shows row
		// by row.
		buttons.up = InputControl.setKey("Up", new KeyboardInput(KeyCode.UpArrow, KeyModifier.NoModifier), new JoystickInput(JoystickAxis.Axis2Negative, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.W, KeyModifier.NoModifier));
		buttons.down = InputControl.setKey("Down", new KeyboardInput(KeyCode.DownArrow, KeyModifier.NoModifier), new JoystickInput(JoystickAxis.Axis2Positive, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.S, KeyModifier.NoModifier));
		buttons.left = InputControl.setKey("Left", new KeyboardInput(KeyCode.LeftArrow, KeyModifier.NoModifier), new JoystickInput(JoystickAxis.Axis1Negative, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.A, KeyModifier.NoModifier));
		buttons.right = InputControl.setKey("Right", new KeyboardInput(KeyCode.RightArrow, KeyModifier.NoModifier), new JoystickInput(JoystickAxis.Axis1Positive, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.D, KeyModifier.NoModifier));
		buttons.jump = InputControl.setKey("Jump", new KeyboardInput(KeyCode.Z, KeyModifier.NoModifier), new JoystickInput(JoystickButton.Button2, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.Mouse1, KeyModifier.NoModifier));
		buttons.attack = InputControl.setKey("Attack", new KeyboardInput(KeyCode.X, KeyModifier.NoModifier), new JoystickInput(JoystickButton.Button1, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.Mouse0, KeyModifier.NoModifier));
		buttons.special = InputControl.setKey("Special", new KeyboardInput(KeyCode.C, KeyModifier.NoModifier), new JoystickInput(JoystickButton.Button3, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.Mouse2, KeyModifier.NoModifier));
		buttons.guard = InputControl.setKey("Guard", new KeyboardInput(KeyCode.Space, KeyModifier.NoModifier), new JoystickInput(JoystickButton.Button4, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.None, KeyModifier.NoModifier));
		buttons.pause = InputControl.setKey("Pause", new KeyboardInput(KeyCode.Return, KeyModifier.NoModifier), new JoystickInput(JoystickButton.Button10, Joystick.AllJoysticks, KeyModifier.NoModifier), new KeyboardInput(KeyCode.None, KeyModifier.NoModifier));

		// Down is the negative vertical direction, so the player's input reads a positive vertical
		// value as up.
		axes.horizontal = InputControl.setAxis("Horizontal", buttons.left, buttons.right);
		axes.vertical = InputControl.setAxis("Vertical", buttons.down, buttons.up);

		if (!File.Exists(filePath))
		{
			return;
		}

		// One line per button: "Name=primary;secondary;third".
		foreach (string line in File.ReadAllLines(filePath))
		{
			string[] pair = line.Split('=');
			string[] inputs = pair[1].Split(';');
			InputControl.setKey(pair[0], ReadInput(inputs[0]), ReadInput(inputs[1]), ReadInput(inputs[2]));
		}
	}

	/// <summary>
	/// Keeps the current bindings of every button in Controls.txt, read back by the next load().
	/// </summary>
	public static void save()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		StreamWriter writer = new StreamWriter(filePath);
		foreach (KeyMapping key in InputControl.getKeysList())
		{
			writer.WriteLine(key.name + "=" + WriteInput(key.primaryInput) + ";" + WriteInput(key.secondaryInput) + ";" + WriteInput(key.thirdInput));
		}
		writer.Close();
	}

	/// <summary>
	/// "Keyboard,Z,NoModifier", "JoystickAxis,Axis1Negative,AllJoysticks,NoModifier" or
	/// "JoystickButton,Button2,AllJoysticks,NoModifier".
	/// </summary>
	static string WriteInput(CustomInput input)
	{
		if (input is JoystickInput)
		{
			JoystickInput joystickInput = (JoystickInput)input;
			if (joystickInput.joystickButton != JoystickButton.None)
			{
				return "JoystickButton," + joystickInput.joystickButton + "," + joystickInput.joystick + "," + input.modifiers;
			}
			return "JoystickAxis," + joystickInput.joystickAxis + "," + joystickInput.joystick + "," + input.modifiers;
		}
		return "Keyboard," + ((KeyboardInput)input).key + "," + input.modifiers;
	}

	static CustomInput ReadInput(string text)
	{
		string[] part = text.Split(',');
		switch (part[0])
		{
			case "JoystickButton":
				return new JoystickInput((JoystickButton)Enum.Parse(typeof(JoystickButton), part[1]), (Joystick)Enum.Parse(typeof(Joystick), part[2]), (KeyModifier)Enum.Parse(typeof(KeyModifier), part[3]));
			case "JoystickAxis":
				return new JoystickInput((JoystickAxis)Enum.Parse(typeof(JoystickAxis), part[1]), (Joystick)Enum.Parse(typeof(Joystick), part[2]), (KeyModifier)Enum.Parse(typeof(KeyModifier), part[3]));
			default:
				return new KeyboardInput((KeyCode)Enum.Parse(typeof(KeyCode), part[1]), (KeyModifier)Enum.Parse(typeof(KeyModifier), part[2]));
		}
	}
}
