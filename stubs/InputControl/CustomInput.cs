// Stand-in for the input manager asset's CustomInput: the base of one bound input (a keyboard key or a
// joystick axis/button) with the modifier keys it needs. It reads the engine's Input only; it does not
// handle the mouse axes, key sensitivity or gravity, or any device other than keyboard and joystick.
using UnityEngine;

public abstract class CustomInput
{
	public KeyModifier modifiers;

	/// <summary>
	/// How far the input is held this frame: 0 when released, up to 1 when held (with its modifiers).
	/// </summary>
	public abstract float getInput(bool exactKeyModifiers);

	/// <summary>
	/// Like getInput, but only on the frame the input goes down; 0 on every other frame.
	/// </summary>
	public abstract float getInputDown(bool exactKeyModifiers);

	public abstract override string ToString();

	/// <summary>
	/// Whether the modifier keys held now satisfy this input's modifiers: exactly the same set when
	/// exactKeyModifiers, otherwise at least its own (others may be held too).
	/// </summary>
	protected bool checkModifiers(bool exactKeyModifiers)
	{
		KeyModifier held = heldModifiers();
		if (exactKeyModifiers)
		{
			return held == modifiers;
		}
		return (held & modifiers) == modifiers;
	}

	/// <summary>
	/// The modifier keys held this frame, either side of the keyboard.
	/// </summary>
	public static KeyModifier heldModifiers()
	{
		KeyModifier held = KeyModifier.NoModifier;
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			held |= KeyModifier.Ctrl;
		}
		if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
		{
			held |= KeyModifier.Alt;
		}
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			held |= KeyModifier.Shift;
		}
		return held;
	}

	/// <summary>
	/// The modifiers as a prefix for ToString, for example "Ctrl+Shift+".
	/// </summary>
	protected string modifiersPrefix()
	{
		string prefix = "";
		if ((modifiers & KeyModifier.Ctrl) != 0)
		{
			prefix += "Ctrl+";
		}
		if ((modifiers & KeyModifier.Alt) != 0)
		{
			prefix += "Alt+";
		}
		if ((modifiers & KeyModifier.Shift) != 0)
		{
			prefix += "Shift+";
		}
		return prefix;
	}
}
