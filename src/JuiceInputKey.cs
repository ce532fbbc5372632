/*
 * Binding enums for joystick buttons, key modifiers, joysticks, mouse axes and device class.
 * Button1 is 0 and Button20 is 19, so None = 20 follows it; Joystick None = 12 follows Joystick11
 * = 11.
 */
using UnityEngine;

public enum JoystickButton {
	Button1,
	Button2,
	Button3,
	Button4,
	Button5,
	Button6,
	Button7,
	Button8,
	Button9,
	Button10,
	Button11,
	Button12,
	Button13,
	Button14,
	Button15,
	Button16,
	Button17,
	Button18,
	Button19,
	Button20,
	None = 20
};

/// <summary>
/// Bit flags combined by OR: CtrlShift is 1 | 4 = 5 and CtrlAltShift is 7.
/// </summary>
public enum KeyModifier {
	NoModifier = 0,
	Ctrl = 1,
	Alt = 2,
	Shift = 4,
	CtrlAlt = Ctrl | Alt,
	CtrlShift = Ctrl | Shift,
	AltShift = Alt | Shift,
	CtrlAltShift = Ctrl | Alt | Shift
};

public enum Joystick {
	AllJoysticks,
	Joystick1,
	Joystick2,
	Joystick3,
	Joystick4,
	Joystick5,
	Joystick6,
	Joystick7,
	Joystick8,
	Joystick9,
	Joystick10,
	Joystick11,
	None = 12
};

public enum MouseAxis {
	MouseLeft,
	MouseRight,
	MouseUp,
	MouseDown,
	WheelUp,
	WheelDown,
	None
};

public enum InputDevice {
	Any,
	KeyboardAndMouse,
	Joystick
};
