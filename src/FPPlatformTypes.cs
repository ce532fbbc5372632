/// <summary>
/// Four platform movement kinds: LINEAR, CIRCULAR, PENDULUM and LINEAR_HARD, zero to three.
/// </summary>
public enum FPPlatformTypes {
    LINEAR,
    CIRCULAR,
    PENDULUM,
    LINEAR_HARD
}
