/// <summary>
/// Height of a hub NPC, which picks the pose the player takes while talking to it.
/// </summary>
public enum NPCType {
	AVERAGE,
	SHORT,
	TALL
}
