/// <summary>
/// Parameterless state callback; NPCController keeps its current phase in one and invokes it each
/// Update.
/// </summary>
public delegate void FPObjectState();
