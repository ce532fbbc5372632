/*
 * Powerup identifiers with NONE at zero and RANDOM at one; every ordinal depends on declaration
 * order, so inserting a value renumbers all later ones.
 */
using UnityEngine;

public enum FPPowerup {
    NONE,

    RANDOM,

    EXTRA_STOCK,
    CHEAPER_STOCKS,
    REGENERATION,
    STRONG_REVIVALS,
    EASY_GUARDING,
    MAX_LIFE_UP,

    MINUS_STOCK,
    PRICY_STOCKS,
    MAX_LIFE_DOWN,
    MORE_PETALS,

    /// <summary>
    /// POWERUP_START is a value of its own, placed between the two groups of powerups.
    /// </summary>
    POWERUP_START,

    WOOD_CHARM,
    EARTH_CHARM,
    WATER_CHARM,
    FIRE_CHARM,
    METAL_CHARM,

    MIRROR_LENS,
    PAYBACK_RING,

    STOCK_DRAIN,
    EXPENSIVE_STOCKS,
    DOUBLE_DAMAGE,
    NO_REVIVALS,
    NO_GUARDING,
    NO_PETALS,

    TIME_LIMIT,
    ONE_HIT_KO,
    ENEMY_GUARDING,
    ITEMS_TO_BOMBS,

    GEM_BOOSTER,

    STORY_MODE,
    STRONG_SHIELDS,

    BOTTLE_BOOSTER,
    ATTACK_UP,
    SPEED_UP,
    JUMP_UP
}
