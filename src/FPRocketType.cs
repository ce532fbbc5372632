/*
 * Three rocket motion kinds, NORMAL, DROP and SMOOTH, valued zero to two.
 */
using UnityEngine;

public enum FPRocketType {
    NORMAL,
    DROP,
    SMOOTH
}
