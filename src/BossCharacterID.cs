/*
 * Boss identifiers; the first five names and ordinals match FPCharacterID's values.
 */
using UnityEngine;

public enum BossCharacterID {
    LILAC,
    CAROL,
    BIKECAROL,
    MILLA,
    NEERA,
    ASKAL,
    CORAZON,
    GONG,
    KALAW,
    MERGA,
    SERPENTINE,
    SPADE
}
