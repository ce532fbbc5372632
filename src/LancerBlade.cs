/*
 * Serializable bundle of a blade's parent sprite, chain sprites, origin and loaded flag.
 */
using System;
using UnityEngine;

[Serializable]
public class LancerBlade
{
	public FPChildSprite parent;

	[HideInInspector]
	public bool loaded;

	[HideInInspector]
	public Vector2 origin;

	[HideInInspector]
	public FPChildSprite[] chain;
}
