/*
 * Raycast sensor data: hit results, start, grip start and end points, and a collision flag.
 */
using UnityEngine;

public struct FPSensor {
    public RaycastHit2D[] result;
    public Vector2 start;
    public Vector2 gripStart;
    public Vector2 end;
    public bool collision;
}
