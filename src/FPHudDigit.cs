using UnityEngine;

/// <summary>
/// A HUD or menu icon that shows one frame of digitFrames (a digit, a petal fill, a powerup, a
/// character portrait) on its SpriteRenderer.
/// </summary>
public class FPHudDigit : MonoBehaviour {

	public Sprite[] digitFrames;
	[HideInInspector]
	public int digitValue;

	/// <summary>
	/// Shows digitFrames[value]. Callers pass raw values (a petal share below zero, ten thousand
	/// crystals in the thousands digit), so a value past either end shows the first or last frame,
	/// and digitValue keeps the frame shown.
	/// </summary>
	public void SetDigitValue (int value) {
		digitValue = Mathf.Clamp(value, 0, digitFrames.Length - 1);
		GetComponent<SpriteRenderer>().sprite = digitFrames[digitValue];
	}
}
