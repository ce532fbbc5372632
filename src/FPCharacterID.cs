/*
 * Playable identifiers whose names and ordinals match BossCharacterID's first five values.
 */
using UnityEngine;

public enum FPCharacterID {
    LILAC,
    CAROL,
    BIKECAROL,
    MILLA,
    NEERA
}
