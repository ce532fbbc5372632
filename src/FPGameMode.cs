/*
 * Two game modes; ADVENTURE is zero and so the default value.
 */
using UnityEngine;

public enum FPGameMode {
    ADVENTURE,
    CLASSIC
}
