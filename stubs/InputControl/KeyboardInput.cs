// Stand-in for the input manager asset's KeyboardInput: one key (KeyCode, mouse buttons included) with
// its modifier keys, read from the engine's Input.GetKey/GetKeyDown. KeyCode.None is never held. It does
// not tell left and right modifier keys apart.
using UnityEngine;

public class KeyboardInput : CustomInput
{
	public KeyCode key;

	public KeyboardInput(KeyCode key, KeyModifier modifiers)
	{
		this.key = key;
		this.modifiers = modifiers;
	}

	public override float getInput(bool exactKeyModifiers)
	{
		if (key != KeyCode.None && Input.GetKey(key) && checkModifiers(exactKeyModifiers))
		{
			return 1;
		}
		return 0;
	}

	public override float getInputDown(bool exactKeyModifiers)
	{
		if (key != KeyCode.None && Input.GetKeyDown(key) && checkModifiers(exactKeyModifiers))
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// The key's name with its modifiers, for example "Z", "UpArrow" or "Ctrl+C".
	/// </summary>
	public override string ToString()
	{
		return modifiersPrefix() + key.ToString();
	}
}
