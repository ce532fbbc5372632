/// <summary>
/// Eight screen transition kinds; FADE_IN is zero and the default value.
/// </summary>
public enum FPTransitionTypes {
    FADE_IN,
    FADE_OUT,
    WIPE,
    WIPE_2,
    TITLECARD,
    TITLECARD_2,
    LOCAL_WIPE,
    LOCAL_WIPE_2
}
