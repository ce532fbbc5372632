using UnityEngine;

/// <summary>
/// Specifies where to fill to if we make a closed loop. Use "Closed" if our collider type is "Polygon".
/// </summary>
public enum Ferr2DT_FillMode
{
	Closed,
	Skirt,
	None,
	InvertedClosed,
	FillOnlyClosed,
	FillOnlySkirt
}

/// <summary>
/// SolidColor is 0, the default for a new field of this type.
/// </summary>
public enum Ferr2DT_ColorType
{
	SolidColor,
	Gradient,
	DistanceGradient,
	PreserveVertColor
}
