/// <summary>
/// Facing directions; zero is FACING_LEFT, so an unset field faces left.
/// </summary>
public enum FPDirection {
    FACING_LEFT,
    FACING_RIGHT
}
