/// <summary>
/// How a ZLEnterprise ride moves: spinning all the way round, or swinging back and forth.
/// </summary>
public enum ZLEnterpriseType {
	CIRCULAR,
	PENDULUM
}
