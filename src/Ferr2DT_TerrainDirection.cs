/*
 * Terrain sides valued zero to three, with None set apart at 100.
 */
using UnityEngine;

public enum Ferr2DT_TerrainDirection
{
	Top, Left, Right, Bottom,
	None = 100
};
