/*
 * Serializable box edges plus flags; PulleyPlatform fills them from its BoxCollider2D.
 */
using System;

[Serializable]
public struct FPHitBox {
    public float left;
    public float top;
    public float right;
    public float bottom;
    public bool enabled;
    public bool visible;
}
