/*
 * Bit flags per transform channel: scale 1, 2, 4, translate 8 to 32, rotation 64 to 256; each XYZ
 * member ORs its group, e.g. ScaleXYZ = 7.
 */
using UnityEngine;

public enum JuiceType
{
    ScaleX = 1,
    ScaleY = 2,
    ScaleZ = 4,
    ScaleXYZ = ScaleX | ScaleY | ScaleZ,
    TranslateX = 8,
    TranslateY = 16,
    TranslateZ = 32,
    TranslateXYZ = TranslateX | TranslateY | TranslateZ,
    RotationX = 64,
    RotationY = 128,
    RotationZ = 256,
    RotationXYZ = RotationX | RotationY | RotationZ
}
