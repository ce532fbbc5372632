using System;
using UnityEngine;

/// <summary>
/// The photo-mode poses of one character (MenuPhoto.poseList, indexed by character), and the
/// sprites the character showed before posing so they can be put back.
/// </summary>
[Serializable]
public class MenuPhotoPose {
	public Sprite[] groundSprites = new Sprite[0];
	public Sprite[] airSprites = new Sprite[0];

	[HideInInspector]
	public Sprite savedSprite;
	[HideInInspector]
	public Sprite savedChildSprite;
}
