/*
 * Three checkpoint kinds, RIGHT, LEFT and ANY, valued zero to two.
 */
using UnityEngine;

public enum FPCheckpointType {
    RIGHT,
    LEFT,
    ANY
}
