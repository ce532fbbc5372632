/// <summary>
/// Unity layer masks drawn by the parallax layers of the stage camera (ParallaxLayer.layerMask,
/// cast to int for the layer camera's cullingMask). FG_PLANE is the playfield: the Default layer
/// (0), where stage objects and terrain solid on every plane sit, and layers 8 and 9, the terrain
/// of collision planes A and B (see PlaneLayerIDs).
/// </summary>
public enum StageLayerIDs {
	FG_PLANE = (1 << 0) | (1 << 8) | (1 << 9)
}
