/*
 * Dialog box layouts and speaker identifiers; DialogCharacter starts with NONE at zero, so an
 * unset field means no speaker.
 */
using UnityEngine;

public enum DialogBoxType
{
    NO_PORTRAIT,
    PORTRAIT,
    TEXT_ONLY
}

public enum DialogCharacter
{
    NONE,
    AAA,
    ANNOUNCER,
    ASKAL,
    CAROL,
    CORDELIA,
    CORY,
    DAIL,
    GONG,
    KALAW,
    LILAC,
    MAGISTER,
    MERGA,
    MILLA,
    NEERA,
    NPC_NEWS,
    NPC_PARK,
    PANGU,
    SERPENTINE,
    SPADE,
    SYNTAX,
    ZAO,
}
