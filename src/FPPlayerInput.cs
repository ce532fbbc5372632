/// <summary>
/// Per-frame input snapshots: FPMenuInput adds hold flags for each direction and an autoTimer
/// array, while FPPlayerInput has single direction flags and the same button press and hold flags.
/// Both are structs, so assignment copies the flags, but copies of FPMenuInput share one autoTimer
/// array.
/// </summary>
public struct FPMenuInput {
    public float[] autoTimer;
    public bool up;
    public bool down;
    public bool left;
    public bool right;
    public bool upHold;
    public bool downHold;
    public bool leftHold;
    public bool rightHold;
    public bool jumpPress;
    public bool jumpHold;
    public bool attackPress;
    public bool attackHold;
    public bool specialPress;
    public bool specialHold;
    public bool guardPress;
    public bool guardHold;
    public bool confirm;
    public bool cancel;
}

public struct FPPlayerInput {
    public bool up;
    public bool down;
    public bool left;
    public bool right;
    public bool jumpPress;
    public bool jumpHold;
    public bool attackPress;
    public bool attackHold;
    public bool specialPress;
    public bool specialHold;
    public bool guardPress;
    public bool guardHold;
    public bool confirm;
    public bool cancel;
}
