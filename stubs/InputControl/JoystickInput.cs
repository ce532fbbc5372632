// Stand-in for the input manager asset's JoystickInput: one joystick button, or one direction of a
// joystick axis, on one joystick or on all of them, with its modifier keys. Buttons are read from the
// engine's joystick KeyCodes, axes from Input.GetAxisRaw("Joystick Axis N") (or "Joystick J Axis N");
// an axis the engine's Input does not know (the engine stand-in has none) reads 0, as does an axis below
// InputControl.joystickThreshold. It does not calibrate, invert or rescale axes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class JoystickInput : CustomInput
{
	public JoystickAxis joystickAxis;
	// None when this input is an axis direction.
	public JoystickButton joystickButton = JoystickButton.None;
	public Joystick joystick;

	// Each axis's raw value on the last frame it was read and on the frame before, shared by every
	// input on that axis, for getInputDown.
	static Dictionary<string, (int frame, float current, float previous)> axisSamples = new Dictionary<string, (int frame, float current, float previous)>();
	// Axis names the engine's Input rejected; they read 0 from then on.
	static HashSet<string> missingAxes = new HashSet<string>();

	public JoystickInput(JoystickAxis joystickAxis, Joystick joystick, KeyModifier modifiers)
	{
		this.joystickAxis = joystickAxis;
		this.joystick = joystick;
		this.modifiers = modifiers;
	}

	public JoystickInput(JoystickButton joystickButton, Joystick joystick, KeyModifier modifiers)
	{
		this.joystickButton = joystickButton;
		this.joystick = joystick;
		this.modifiers = modifiers;
	}

	public override float getInput(bool exactKeyModifiers)
	{
		if (!checkModifiers(exactKeyModifiers))
		{
			return 0;
		}
		if (joystickButton != JoystickButton.None)
		{
			return Input.GetKey(buttonKeyCode()) ? 1 : 0;
		}
		return axisValue(sampleAxis().current);
	}

	public override float getInputDown(bool exactKeyModifiers)
	{
		if (!checkModifiers(exactKeyModifiers))
		{
			return 0;
		}
		if (joystickButton != JoystickButton.None)
		{
			return Input.GetKeyDown(buttonKeyCode()) ? 1 : 0;
		}
		(int frame, float current, float previous) sample = sampleAxis();
		return axisValue(sample.previous) == 0 ? axisValue(sample.current) : 0;
	}

	/// <summary>
	/// "Joystick Button 2" or "Joystick Axis 1 -", with "Joystick 1" instead of "Joystick" for one
	/// joystick. Button1 is shown as 1 although the engine numbers it JoystickButton0.
	/// </summary>
	public override string ToString()
	{
		string device = joystick == Joystick.AllJoysticks ? "Joystick" : "Joystick " + (int)joystick;
		if (joystickButton != JoystickButton.None)
		{
			return modifiersPrefix() + device + " Button " + ((int)joystickButton + 1);
		}
		return modifiersPrefix() + device + " Axis " + axisNumber() + (axisIsPositive() ? " +" : " -");
	}

	/// <summary>
	/// JoystickButton0 onwards is the button on any joystick; the engine numbers one joystick's buttons
	/// 20 to a joystick after those (Joystick1Button0 is JoystickButton0 + 20).
	/// </summary>
	KeyCode buttonKeyCode()
	{
		return KeyCode.JoystickButton0 + (int)joystick * 20 + (int)joystickButton;
	}

	int axisNumber()
	{
		return (int)joystickAxis / 2 + 1;
	}

	bool axisIsPositive()
	{
		return (int)joystickAxis % 2 == 0;
	}

	/// <summary>
	/// A raw axis value in this input's direction, 0 below the threshold.
	/// </summary>
	float axisValue(float raw)
	{
		float value = axisIsPositive() ? raw : -raw;
		return value < InputControl.joystickThreshold ? 0 : value;
	}

	/// <summary>
	/// Reads the axis from the engine once a frame.
	/// </summary>
	(int frame, float current, float previous) sampleAxis()
	{
		string axisName = joystick == Joystick.AllJoysticks ? "Joystick Axis " + axisNumber() : "Joystick " + (int)joystick + " Axis " + axisNumber();
		int frame = EngineHost.frameCount;
		(int frame, float current, float previous) sample;
		if (!axisSamples.TryGetValue(axisName, out sample))
		{
			sample = (-1, 0, 0);
		}
		if (sample.frame != frame)
		{
			// A frame skipped since the last read counts as released, as nothing was read then.
			float previous = sample.frame == frame - 1 ? sample.current : 0;
			sample = (frame, readAxis(axisName), previous);
			axisSamples[axisName] = sample;
		}
		return sample;
	}

	static float readAxis(string axisName)
	{
		if (missingAxes.Contains(axisName))
		{
			return 0;
		}
		try
		{
			return Input.GetAxisRaw(axisName);
		}
		catch (ArgumentException)
		{
			missingAxes.Add(axisName);
			return 0;
		}
	}
}
