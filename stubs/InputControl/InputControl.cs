// Stand-in for the input manager asset's InputControl: the list of named buttons (KeyMapping) and axes
// (Axis) and the calls that read them from the engine's Input each frame. It keeps no settings of its
// own (the game's Controls class saves the bindings), has no mouse axes, per-device filtering,
// sensitivity or smoothing, and reads joysticks only as the engine's Input reports them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class InputControl
{
	/// <summary>
	/// A joystick axis counts as pressed in a direction only from this value on; below it the axis
	/// reads as no direction.
	/// </summary>
	public static float joystickThreshold = 0.2f;

	static List<KeyMapping> keys = new List<KeyMapping>();
	static List<Axis> axes = new List<Axis>();

	static InputControl()
	{
		// The bindings are set up by the game's Controls class, so a caller that reads the key list
		// before anything has touched Controls still finds them.
		RuntimeHelpers.RunClassConstructor(typeof(Controls).TypeHandle);
	}

	/// <summary>
	/// Sets the three inputs of the button with this name, adding the button if there is none yet.
	/// An existing button is changed in place, so everything holding it sees the new inputs.
	/// </summary>
	public static KeyMapping setKey(string name, CustomInput primary, CustomInput secondary, CustomInput third)
	{
		for (int i = 0; i < keys.Count; i++)
		{
			if (keys[i].name == name)
			{
				keys[i].primaryInput = primary;
				keys[i].secondaryInput = secondary;
				keys[i].thirdInput = third;
				return keys[i];
			}
		}
		KeyMapping key = new KeyMapping(name, primary, secondary, third);
		keys.Add(key);
		return key;
	}

	/// <summary>
	/// Sets the two buttons of the axis with this name, adding the axis if there is none yet.
	/// </summary>
	public static Axis setAxis(string name, KeyMapping negative, KeyMapping positive)
	{
		for (int i = 0; i < axes.Count; i++)
		{
			if (axes[i].name == name)
			{
				axes[i].negative = negative;
				axes[i].positive = positive;
				return axes[i];
			}
		}
		Axis axis = new Axis(name, negative, positive);
		axes.Add(axis);
		return axis;
	}

	/// <summary>
	/// The buttons in the order they were first set.
	/// </summary>
	public static ReadOnlyCollection<KeyMapping> getKeysList()
	{
		return keys.AsReadOnly();
	}

	public static bool GetButton(KeyMapping key, bool exactKeyModifiers = false)
	{
		return key.getInput(exactKeyModifiers) != 0;
	}

	public static bool GetButtonDown(KeyMapping key, bool exactKeyModifiers = false)
	{
		return key.getInputDown(exactKeyModifiers) != 0;
	}

	/// <summary>
	/// -1 to 1: the positive button's value minus the negative button's.
	/// </summary>
	public static float GetAxis(Axis axis, bool exactKeyModifiers = false)
	{
		return axis.getValue(exactKeyModifiers);
	}

	/// <summary>
	/// The input held right now, for binding it to a button: a keyboard key or mouse button (with the
	/// modifier keys held with it), else a joystick button, else a joystick axis past the threshold;
	/// a modifier key held alone counts as a key itself. Null when nothing is held.
	/// </summary>
	public static CustomInput currentInput()
	{
		KeyModifier modifiers = CustomInput.heldModifiers();
		KeyCode modifierKey = KeyCode.None;
		foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
		{
			if (key == KeyCode.None || key >= KeyCode.JoystickButton0 || !Input.GetKey(key))
			{
				continue;
			}
			if (isModifierKey(key))
			{
				if (modifierKey == KeyCode.None)
				{
					modifierKey = key;
				}
				continue;
			}
			return new KeyboardInput(key, modifiers);
		}
		for (int i = 0; i < (int)JoystickButton.None; i++)
		{
			if (Input.GetKey(KeyCode.JoystickButton0 + i))
			{
				return new JoystickInput((JoystickButton)i, Joystick.AllJoysticks, modifiers);
			}
		}
		foreach (JoystickAxis axis in Enum.GetValues(typeof(JoystickAxis)))
		{
			JoystickInput input = new JoystickInput(axis, Joystick.AllJoysticks, modifiers);
			if (input.getInput(true) != 0)
			{
				return input;
			}
		}
		if (modifierKey != KeyCode.None)
		{
			return new KeyboardInput(modifierKey, KeyModifier.NoModifier);
		}
		return null;
	}

	static bool isModifierKey(KeyCode key)
	{
		return key == KeyCode.LeftControl || key == KeyCode.RightControl
			|| key == KeyCode.LeftAlt || key == KeyCode.RightAlt
			|| key == KeyCode.LeftShift || key == KeyCode.RightShift;
	}
}
