/*
 * Chest appearance types and chest contents; CHEST_COMMON and CRYSTALS are the zero defaults.
 */
using UnityEngine;

public enum FPItemChestTypes {
    CHEST_COMMON,
    CHEST_FANCY,
    CHEST_OLD
}

public enum FPItemChestContent {
    CRYSTALS,
    PETALS,
    GOLD_GEM,
    POWERUP,
    AUDIO_LOG,
    CORES,
    RANDOM
}
