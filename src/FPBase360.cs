using UnityEngine;

/// <summary>
/// An object that moves in any direction over the terrain (see FPCollision for what terrain is).
/// On the ground it runs along the surface with groundVel, turned by groundAngle (degrees, 0 on flat
/// ground, 90 on a wall to its right, 180 on a ceiling); in the air it moves by velocity. The body is
/// a box of halfWidth by halfHeight around position, turned with groundAngle on the ground.
/// </summary>
public class FPBase360 : FPBaseObject {

	[Header("360 Movement Settings")]
	public float halfWidth = 12f;
	public float halfHeight = 32f;

	[HideInInspector]
	public float groundVel;
	[HideInInspector]
	public float groundAngle;
	// 0 floor, 1 right wall, 2 ceiling, 3 left wall, from groundAngle.
	[HideInInspector]
	public int quadrant;
	[HideInInspector]
	public bool onGround;
	[HideInInspector]
	public bool onGroundLastFrame;
	// Set by solid objects that land the player; cleared at the next movement step.
	[HideInInspector]
	public bool mustRotate;
	// velocity and groundVel as they were before the last movement step.
	[HideInInspector]
	public Vector2 prevVelocity;
	[HideInInspector]
	public float prevGroundVel;
	// The terrain touched in the last movement step, else null.
	[HideInInspector]
	public Collider2D colliderGround;
	[HideInInspector]
	public Collider2D colliderWall;
	[HideInInspector]
	public Collider2D colliderRoof;

	// onGround as the last movement step left it, so that a landing made by another object is seen.
	bool groundedByMovement;

	// Longest move between two looks at the terrain.
	const float STEP = 4f;
	// How far below the feet the ground is followed while running.
	const float GROUND_SNAP = 16f;
	// A surface this close counts as touched.
	const float TOUCH = 0.01f;

	/// <summary>
	/// Moves the object by one frame of groundVel (on the ground) or velocity (in the air), stopping
	/// at walls and ceilings, following slopes and loops, landing and leaving the ground. Landing
	/// turns velocity into groundVel (velocity keeps its value for that frame); leaving the ground
	/// turns groundVel into velocity. With terrainCollision off the object just moves.
	/// </summary>
	public void Process360Movement() {
		onGroundLastFrame = onGround;
		prevVelocity = velocity;
		prevGroundVel = groundVel;
		mustRotate = false;
		colliderGround = null;
		colliderWall = null;
		colliderRoof = null;

		if (onGround && !groundedByMovement)
			groundVel = velocity.x * Mathf.Cos(groundAngle * Mathf.Deg2Rad) + velocity.y * Mathf.Sin(groundAngle * Mathf.Deg2Rad);

		if (!terrainCollision) {
			if (onGround)
				velocity = Along() * groundVel;
			position += velocity * FPStage.deltaTime;
		} else {
			float travel = (onGround ? Mathf.Abs(groundVel) : velocity.magnitude) * FPStage.deltaTime;
			float reach = travel + Mathf.Max(halfWidth, halfHeight) + GROUND_SNAP + 1f;
			FPCollision.GatherTerrain(this, collisionLayer, position.x - reach, position.y - reach, position.x + reach, position.y + reach, true);
			if (onGround)
				MoveOnGround();
			else
				MoveInAir();
		}

		quadrant = onGround ? (int)((groundAngle + 45f) / 90f) % 4 : 0;
		groundedByMovement = onGround;
	}

	// share: the part of the frame's movement left to make (less than 1 after landing part way).
	void MoveOnGround(float share = 1f) {
		float distance = groundVel * FPStage.deltaTime * share;
		int steps = (int)Mathf.Floor(Mathf.Abs(distance) / STEP) + 1;
		float side = groundVel > 0f ? 1f : (groundVel < 0f ? -1f : 0f);
		for (int i = 0; i < steps; i++) {
			Vector2 along = Along();
			Vector2 up = new Vector2(-along.y, along.x);
			position += along * (distance / steps);

			// Walls are looked for half way down the body, so lower steps are climbed.
			float d;
			Vector2 n;
			Collider2D c;
			if (side != 0f && FPCollision.TerrainRay(position - up * (halfHeight * 0.5f), along * side, halfWidth + TOUCH, false, out d, out n, out c)) {
				if (d < halfWidth)
					position -= along * side * (halfWidth - d);
				colliderWall = c;
				groundVel = 0f;
			}

			if (!FindGround(along, up, halfHeight + GROUND_SNAP, out d, out n, out c)) {
				// Nothing underfoot: the run goes on through the air.
				velocity = along * groundVel;
				groundAngle = 0f;
				onGround = false;
				return;
			}
			position -= up * (d - halfHeight);
			groundAngle = AngleOf(n);
			colliderGround = c;
			if (colliderWall != null)
				break;
		}

		Vector2 a = Along();
		Vector2 u = new Vector2(-a.y, a.x);
		float dr;
		Vector2 nr;
		Collider2D cr;
		if (FindRoof(a, u, out dr, out nr, out cr))
			colliderRoof = cr;
		velocity = a * groundVel;
	}

	void MoveInAir() {
		Vector2 move = velocity * FPStage.deltaTime;
		int steps = (int)Mathf.Floor(move.magnitude / STEP) + 1;
		move /= steps;
		Vector2 along = new Vector2(1f, 0f);
		Vector2 up = new Vector2(0f, 1f);
		for (int i = 0; i < steps; i++) {
			position += move;

			float d;
			Vector2 n;
			Collider2D c;
			for (int s = -1; s <= 1; s += 2) {
				if (FPCollision.TerrainRay(position, along * s, halfWidth + TOUCH, false, out d, out n, out c)) {
					if (d < halfWidth)
						position.x -= s * (halfWidth - d);
					if (velocity.x * s > 0f) {
						colliderWall = c;
						groundVel = 0f;
						velocity.x = 0f;
						move.x = 0f;
					}
				}
			}

			if (velocity.y > 0f) {
				if (FindRoof(along, up, out d, out n, out c)) {
					if (d < halfHeight)
						position.y -= halfHeight - d;
					colliderRoof = c;
					velocity.y = 0f;
					move.y = 0f;
				}
			} else if (FindGround(along, up, halfHeight + TOUCH, out d, out n, out c)) {
				position.y -= d - halfHeight;
				groundAngle = AngleOf(n);
				Vector2 a = Along();
				groundVel = velocity.x * a.x + velocity.y * a.y;
				colliderGround = c;
				onGround = true;
				// The rest of the move goes on along the ground; velocity keeps its value this frame.
				if (i < steps - 1) {
					Vector2 landing = velocity;
					MoveOnGround((steps - 1 - i) / (float)steps);
					if (onGround)
						velocity = landing;
				}
				return;
			}
		}
	}

	// The nearest ground under the two feet (a quarter of the width in from each side).
	bool FindGround(Vector2 along, Vector2 up, float length, out float distance, out Vector2 normal, out Collider2D collider) {
		return Nearest(along, -up, length, true, out distance, out normal, out collider);
	}

	bool FindRoof(Vector2 along, Vector2 up, out float distance, out Vector2 normal, out Collider2D collider) {
		return Nearest(along, up, halfHeight + TOUCH, false, out distance, out normal, out collider);
	}

	bool Nearest(Vector2 along, Vector2 dir, float length, bool platforms, out float distance, out Vector2 normal, out Collider2D collider) {
		float d2;
		Vector2 n2;
		Collider2D c2;
		bool hit = FPCollision.TerrainRay(position - along * (halfWidth * 0.75f), dir, length, platforms, out distance, out normal, out collider);
		if (FPCollision.TerrainRay(position + along * (halfWidth * 0.75f), dir, length, platforms, out d2, out n2, out c2) && (!hit || d2 < distance)) {
			distance = d2;
			normal = n2;
			collider = c2;
			hit = true;
		}
		return hit;
	}

	// The direction of positive groundVel.
	Vector2 Along() {
		return new Vector2(Mathf.Cos(groundAngle * Mathf.Deg2Rad), Mathf.Sin(groundAngle * Mathf.Deg2Rad));
	}

	// groundAngle for a surface normal: 0 for (0, 1), 90 for (-1, 0).
	static float AngleOf(Vector2 n) {
		float a = Mathf.Atan2(0f - n.x, n.y) * Mathf.Rad2Deg;
		if (a < 0f)
			a += 360f;
		if (a >= 360f)
			a -= 360f;
		return a;
	}
}
