// Stand-in for the input manager asset's KeyMapping: a named button with up to three inputs (primary,
// secondary, third), held when any of them is. It has no per-button sensitivity or dead zone.
using UnityEngine;

public class KeyMapping
{
	public string name;
	public CustomInput primaryInput;
	public CustomInput secondaryInput;
	public CustomInput thirdInput;

	public KeyMapping(string name, CustomInput primaryInput, CustomInput secondaryInput, CustomInput thirdInput)
	{
		this.name = name;
		this.primaryInput = primaryInput;
		this.secondaryInput = secondaryInput;
		this.thirdInput = thirdInput;
	}

	/// <summary>
	/// A copy with the same name and inputs, so a menu can change the copy's inputs without touching
	/// the binding itself.
	/// </summary>
	public KeyMapping(KeyMapping other) : this(other.name, other.primaryInput, other.secondaryInput, other.thirdInput)
	{
	}

	/// <summary>
	/// The strongest of the three inputs this frame (0 when none is held).
	/// </summary>
	public float getInput(bool exactKeyModifiers)
	{
		float value = 0;
		if (primaryInput != null) value = Mathf.Max(value, primaryInput.getInput(exactKeyModifiers));
		if (secondaryInput != null) value = Mathf.Max(value, secondaryInput.getInput(exactKeyModifiers));
		if (thirdInput != null) value = Mathf.Max(value, thirdInput.getInput(exactKeyModifiers));
		return value;
	}

	/// <summary>
	/// Non-zero on the frame any of the three inputs goes down.
	/// </summary>
	public float getInputDown(bool exactKeyModifiers)
	{
		float value = 0;
		if (primaryInput != null) value = Mathf.Max(value, primaryInput.getInputDown(exactKeyModifiers));
		if (secondaryInput != null) value = Mathf.Max(value, secondaryInput.getInputDown(exactKeyModifiers));
		if (thirdInput != null) value = Mathf.Max(value, thirdInput.getInputDown(exactKeyModifiers));
		return value;
	}
}
