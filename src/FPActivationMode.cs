/// <summary>
/// Activation modes; ObjectSpawner treats NEVER_ACTIVE entries as unreleased and switches them to
/// ALWAYS_ACTIVE.
/// </summary>
public enum FPActivationMode {
    NEVER_ACTIVE,
    ALWAYS_ACTIVE,
    XY_RANGE,
    X_RANGE,
    Y_RANGE,
    XY_INVERT
}
