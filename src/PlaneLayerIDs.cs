/// <summary>
/// Collision planes a PlaneSwitcher puts a player on. Each value is a collisionLayer mask (bit n
/// makes terrain on Unity layer n solid): the Default layer (0) plus the terrain of its own
/// plane, layer 8 for A and layer 9 for B, so loops can cross over themselves.
/// </summary>
public enum PlaneLayerIDs {
	FG_PLANE_A = (1 << 0) | (1 << 8),
	FG_PLANE_B = (1 << 0) | (1 << 9)
}
