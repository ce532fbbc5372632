using UnityEngine;

/// <summary>
/// A hittable part of a boss (a weak point, a head, a gong), placed as a child of it. Attacks land
/// on hbWeakpoint and hbBlock through FPBaseEnemy.DamageCheck, gated by the part's own
/// invincibility. What the part loses goes to the boss above it, if there is one; otherwise the
/// part's own health keeps the damage for its owner to read.
/// </summary>
public class BossWeakpoint : FPBaseEnemy {
	private FPBase360Enemy parentBoss;

	void Start () {
		base.Start ();
		parentBoss = GetComponentInParent<FPBase360Enemy> ();
	}

	void Update () {
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}

		float lastHealth = health;
		DamageCheck ();
		if (parentBoss != null) {
			parentBoss.health -= lastHealth - health;
			health = lastHealth;
		}
	}

	void LateUpdate () {
		// The part rides on the boss's transform, so its position is read back from it rather
		// than written to it.
		position = transform.position;
	}
}
