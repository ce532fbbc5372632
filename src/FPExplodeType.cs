/*
 * Explosion kinds; NONE is zero, so an unset field selects no explosion.
 */
using UnityEngine;

public enum FPExplodeType {
    NONE,
    EXPLOSION,
    SMOKEBLAST,
    WHITEBURST,
    WOODBURST,
    EARTHBURST,
    WATERBURST,
    FIREBURST,
    METALBURST,
    EGGBOMB,
    ICEWALL,
    BIGEXPLOSION,
    WARHEADEXPLOSION
}
