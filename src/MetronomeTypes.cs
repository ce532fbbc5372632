/*
 * Three metronome modes, FREE, LEFT and RIGHT, valued zero to two.
 */
using UnityEngine;

public enum MetronomeTypes {

    FREE,
    LEFT,
    RIGHT

}
