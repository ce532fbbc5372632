/*
 * Item box kinds for fixed and floating boxes. Ordinals match only through BOX_CRATE, so a cast by
 * number maps floating BOX_WOODSHIELD (4) to BOX_CRATE_PETALS.
 */
using UnityEngine;

public enum FPItemBoxTypes {
    BOX_PETALS,
    BOX_CRYSTALS,
    BOX_CRYSTALRING,
    BOX_CRATE,
    BOX_CRATE_PETALS,
    BOX_WOODSHIELD,
    BOX_EARTHSHIELD,
    BOX_WATERSHIELD,
    BOX_FIRESHIELD,
    BOX_METALSHIELD,
    BOX_INVINCIBILITY,
    BOX_1UP,
    BOX_BOMB
}

public enum FPItemFloatingBoxTypes {
    BOX_PETALS,
    BOX_CRYSTALS,
    BOX_CRYSTALRING,
    BOX_CRATE,
    BOX_WOODSHIELD,
    BOX_EARTHSHIELD,
    BOX_WATERSHIELD,
    BOX_FIRESHIELD,
    BOX_METALSHIELD,
    BOX_1UP
}
