using System;
using UnityEngine;

/// <summary>
/// One layer of the stage camera (FPCamera.parallaxLayers). FPCamera gives each layer its own
/// camera that draws the Unity layers in layerMask; the layer scrolls at xFactor/yFactor of the
/// main view plus its own xMoveSpeed/yMoveSpeed, optionally wrapping every xSize/ySize units.
/// </summary>
[Serializable]
public class ParallaxLayer {
	public StageLayerIDs layerMask;
	/// <summary>
	/// Deeper layers are drawn first; the deepest one clears the picture.
	/// </summary>
	public float layerDepth;
	public float xSize;
	public float ySize;
	public float xFactor = 1;
	public float yFactor = 1;
	public float xMoveSpeed;
	public float yMoveSpeed;
	public bool wrapX;
	public bool wrapY;
	/// <summary>
	/// 1 follows the camera zoom fully, 0 ignores it.
	/// </summary>
	public float zoomFactor = 1;

	[HideInInspector]
	public Camera cam;
	[HideInInspector]
	public float xMovePos;
	[HideInInspector]
	public float yMovePos;
	[HideInInspector]
	public float xpos;
	[HideInInspector]
	public float ypos;
}
