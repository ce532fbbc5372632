using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Hit-box tests between stage objects and tests against the terrain. A hit box's edges are offsets
/// from its owner's position; a box that is not enabled hits nothing, and an owner with a negative
/// scale.x (facing left) mirrors its boxes. Terrain is every enabled Collider2D on an active object
/// tagged "Terrain Solid" (solid from every side) or "Terrain Platform" (holds from above only) whose
/// GameObject layer is in the tester's collisionLayer mask.
/// </summary>
public static class FPCollision {

	const string TERRAIN_SOLID = "Terrain Solid";
	const string TERRAIN_PLATFORM = "Terrain Platform";

	public static bool CheckAABB(FPBaseObject objA, FPHitBox hbA, FPBaseObject objB, FPHitBox hbB) {
		if (!hbA.enabled || !hbB.enabled)
			return false;
		float aLeft, aBottom, aRight, aTop, bLeft, bBottom, bRight, bTop;
		WorldBox(objA, hbA, out aLeft, out aBottom, out aRight, out aTop);
		WorldBox(objB, hbB, out bLeft, out bBottom, out bRight, out bTop);
		return aLeft < bRight && aRight > bLeft && aBottom < bTop && aTop > bBottom;
	}

	// The first box given by its edges, in FPHitBox order.
	public static bool CheckAABB(FPBaseObject objA, float left, float top, float right, float bottom, FPBaseObject objB, FPHitBox hbB) {
		FPHitBox hbA = new FPHitBox();
		hbA.left = left;
		hbA.top = top;
		hbA.right = right;
		hbA.bottom = bottom;
		hbA.enabled = true;
		return CheckAABB(objA, hbA, objB, hbB);
	}

	/// <summary>
	/// Both boxes are turned by their owner's angle about the owner's position; with both angles at 0
	/// this is CheckAABB.
	/// </summary>
	public static bool CheckOOBB(FPBaseObject objA, FPHitBox hbA, FPBaseObject objB, FPHitBox hbB) {
		if (!hbA.enabled || !hbB.enabled)
			return false;
		Vector2[] a = WorldQuad(objA, hbA);
		Vector2[] b = WorldQuad(objB, hbB);
		return !Separated(a, b) && !Separated(b, a);
	}

	/// <summary>
	/// Pushes B out of the solid box of A the shortest way and says where it went: 0 no overlap,
	/// 1 on top of A, 2 out of A's right side, 3 out of A's left side, 4 below A.
	/// </summary>
	public static int SolidAABB(FPBaseObject objA, FPHitBox hbA, FPBaseObject objB, FPHitBox hbB) {
		if (!CheckAABB(objA, hbA, objB, hbB))
			return 0;
		float aLeft, aBottom, aRight, aTop, bLeft, bBottom, bRight, bTop;
		WorldBox(objA, hbA, out aLeft, out aBottom, out aRight, out aTop);
		WorldBox(objB, hbB, out bLeft, out bBottom, out bRight, out bTop);
		float up = aTop - bBottom;
		float down = bTop - aBottom;
		float right = aRight - bLeft;
		float left = bRight - aLeft;
		float least = Mathf.Min(Mathf.Min(up, down), Mathf.Min(right, left));
		if (least == up) {
			objB.position.y += up;
			return 1;
		}
		if (least == right) {
			objB.position.x += right;
			return 2;
		}
		if (least == left) {
			objB.position.x -= left;
			return 3;
		}
		objB.position.y -= down;
		return 4;
	}

	public static bool CheckCircle(FPBaseObject objA, float radiusA, FPBaseObject objB, float radiusB) {
		float dx = objB.position.x - objA.position.x;
		float dy = objB.position.y - objA.position.y;
		float r = radiusA + radiusB;
		return dx * dx + dy * dy < r * r;
	}

	// Solid terrain of the object's collisionLayer overlapping a circle around it (its own colliders
	// do not count).
	public static bool CheckTerrainCircle(FPBaseObject obj, float radius) {
		return TerrainCircle(obj, obj.position, obj.collisionLayer, radius);
	}

	public static bool CheckTerrainCircle(Vector2 point, int layer, float radius) {
		return TerrainCircle(null, point, layer, radius);
	}

	// Solid terrain of the object's collisionLayer overlapping its box, turned by its angle.
	public static bool CheckTerrainOOBB(FPBaseObject obj, FPHitBox hb) {
		if (!hb.enabled)
			return false;
		Vector2[] quad = WorldQuad(obj, hb);
		float minX = Mathf.Min(quad[0].x, quad[1].x, quad[2].x, quad[3].x);
		float maxX = Mathf.Max(quad[0].x, quad[1].x, quad[2].x, quad[3].x);
		float minY = Mathf.Min(quad[0].y, quad[1].y, quad[2].y, quad[3].y);
		float maxY = Mathf.Max(quad[0].y, quad[1].y, quad[2].y, quad[3].y);
		GatherTerrain(obj, obj.collisionLayer, minX, minY, maxX, maxY, false);
		for (int i = 0; i < nearby.Count; i++) {
			Shape s = nearby[i];
			if (s.circle) {
				if (PointInPolygon(s.centre, quad) || SegmentsDistance(quad, true, s.centre) < s.radius)
					return true;
				continue;
			}
			if (PolygonsMeet(quad, s.points, s.closed))
				return true;
		}
		return false;
	}

	// ---- hit boxes ----

	static void WorldBox(FPBaseObject obj, FPHitBox hb, out float left, out float bottom, out float right, out float top) {
		left = obj.position.x + (obj.scale.x < 0f ? -hb.right : hb.left);
		right = obj.position.x + (obj.scale.x < 0f ? -hb.left : hb.right);
		bottom = obj.position.y + hb.bottom;
		top = obj.position.y + hb.top;
	}

	// Corners, anticlockwise, of the box mirrored as WorldBox and turned by the owner's angle.
	static Vector2[] WorldQuad(FPBaseObject obj, FPHitBox hb) {
		float left = hb.left, right = hb.right;
		if (obj.scale.x < 0f) {
			left = -hb.right;
			right = -hb.left;
		}
		float cos = Mathf.Cos(obj.angle * Mathf.Deg2Rad);
		float sin = Mathf.Sin(obj.angle * Mathf.Deg2Rad);
		Vector2[] q = new Vector2[4];
		q[0] = Turn(left, hb.bottom, cos, sin, obj.position);
		q[1] = Turn(right, hb.bottom, cos, sin, obj.position);
		q[2] = Turn(right, hb.top, cos, sin, obj.position);
		q[3] = Turn(left, hb.top, cos, sin, obj.position);
		return q;
	}

	static Vector2 Turn(float x, float y, float cos, float sin, Vector2 origin) {
		return new Vector2(origin.x + x * cos - y * sin, origin.y + x * sin + y * cos);
	}

	// True when an edge normal of a separates the two convex quads (touching is not overlap).
	static bool Separated(Vector2[] a, Vector2[] b) {
		for (int i = 0; i < 2; i++) {
			Vector2 e = a[i + 1] - a[i];
			Vector2 axis = new Vector2(-e.y, e.x);
			float aMin, aMax, bMin, bMax;
			Project(a, axis, out aMin, out aMax);
			Project(b, axis, out bMin, out bMax);
			if (aMax <= bMin + 0.0001f || bMax <= aMin + 0.0001f)
				return true;
		}
		return false;
	}

	static void Project(Vector2[] q, Vector2 axis, out float min, out float max) {
		min = max = Dot(q[0], axis);
		for (int i = 1; i < q.Length; i++) {
			float d = Dot(q[i], axis);
			if (d < min) min = d;
			if (d > max) max = d;
		}
	}

	// ---- terrain ----

	// One terrain collider placed in the world: a polygon (closed), a chain of edges (open) or a circle.
	class Shape {
		public Collider2D collider;
		public FPBaseObject owner;
		public bool ownerFound;
		public bool platform;
		public bool circle;
		public bool closed;
		public Vector2[] points;
		public Vector2[] normals;
		public Vector2 centre;
		public float radius;
		public float minX, minY, maxX, maxY;
		// What the world shape was built from.
		public Vector2 keyPosition, keyScale, keySize, keyOffset;
		public float keyAngle;
		public Vector2[] keyPoints;
	}

	static readonly ConditionalWeakTable<Collider2D, Shape> shapes = new ConditionalWeakTable<Collider2D, Shape>();
	static readonly List<Shape> nearby = new List<Shape>();

	static bool TerrainCircle(FPBaseObject obj, Vector2 p, int layer, float radius) {
		GatherTerrain(obj, layer, p.x - radius, p.y - radius, p.x + radius, p.y + radius, false);
		for (int i = 0; i < nearby.Count; i++) {
			Shape s = nearby[i];
			if (s.circle) {
				float r = s.radius + radius;
				if ((s.centre - p).sqrMagnitude < r * r)
					return true;
				continue;
			}
			if ((s.closed && PointInPolygon(p, s.points)) || SegmentsDistance(s.points, s.closed, p) < radius)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Collects the terrain that touches an area, for the TerrainRay calls that follow: colliders of
	/// obj itself or its children are left out, and platforms only when asked.
	/// </summary>
	internal static void GatherTerrain(FPBaseObject obj, int layer, float minX, float minY, float maxX, float maxY, bool platforms) {
		nearby.Clear();
		Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>();
		for (int i = 0; i < colliders.Length; i++) {
			Collider2D c = colliders[i];
			if (!c.enabled || (layer & (1 << c.gameObject.layer)) == 0)
				continue;
			bool platform = c.tag == TERRAIN_PLATFORM;
			if (!platform && c.tag != TERRAIN_SOLID)
				continue;
			if (platform && !platforms)
				continue;
			if (obj != null && IsPartOf(c.transform, obj.transform))
				continue;
			Shape s = PlaceShape(c);
			s.platform = platform;
			if (s.maxX < minX || s.minX > maxX || s.maxY < minY || s.minY > maxY)
				continue;
			nearby.Add(s);
		}
	}

	static bool IsPartOf(Transform t, Transform root) {
		for (; t != null; t = t.parent) {
			if (t == root)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The nearest gathered terrain a ray meets from outside, within length. dir must be of unit
	/// length; normal is the surface normal facing the ray. Platforms count only when asked, and
	/// only on their upper side.
	/// </summary>
	internal static bool TerrainRay(Vector2 origin, Vector2 dir, float length, bool platforms, out float distance, out Vector2 normal, out Collider2D collider) {
		distance = length;
		normal = Vector2.zero;
		collider = null;
		for (int i = 0; i < nearby.Count; i++) {
			Shape s = nearby[i];
			if (s.platform && !platforms)
				continue;
			if (s.circle) {
				Vector2 f = origin - s.centre;
				float b = Dot(f, dir);
				float c = Dot(f, f) - s.radius * s.radius;
				float disc = b * b - c;
				if (c < 0f || disc < 0f)
					continue;
				float t = -b - Mathf.Sqrt(disc);
				if (t < 0f || t > distance)
					continue;
				Vector2 n = (origin + dir * t - s.centre) / s.radius;
				if (s.platform && n.y <= 0f)
					continue;
				distance = t;
				normal = n;
				collider = s.collider;
				continue;
			}
			int count = s.closed ? s.points.Length : s.points.Length - 1;
			for (int k = 0; k < count; k++) {
				Vector2 a = s.points[k];
				Vector2 e = s.points[(k + 1) % s.points.Length] - a;
				float denom = Cross(dir, e);
				if (Mathf.Abs(denom) < 0.000001f)
					continue;
				Vector2 ao = a - origin;
				float t = Cross(ao, e) / denom;
				float u = Cross(ao, dir) / denom;
				if (t < 0f || t > distance || u < 0f || u > 1f)
					continue;
				Vector2 n = s.normals[k];
				if (!s.closed && Dot(n, dir) > 0f)
					n = -n;
				if (Dot(n, dir) >= 0f || (s.platform && n.y <= 0f))
					continue;
				distance = t;
				normal = n;
				collider = s.collider;
			}
		}
		return collider != null;
	}

	// Brings the world shape of a collider up to date with its object (an FPBaseObject on the
	// collider's GameObject is placed at its position, which it may have changed this frame).
	static Shape PlaceShape(Collider2D c) {
		Shape s;
		if (!shapes.TryGetValue(c, out s)) {
			s = new Shape();
			s.collider = c;
			shapes.Add(c, s);
		}
		if (!s.ownerFound) {
			s.owner = c.GetComponent<FPBaseObject>();
			s.ownerFound = true;
		}
		Transform tr = c.transform;
		Vector3 tp = tr.position;
		Vector2 pos = new Vector2(tp.x, tp.y);
		float rot = tr.eulerAngles.z;
		if (s.owner != null && s.owner.enabled) {
			pos = s.owner.position;
			if (s.owner.useRotation)
				rot = s.owner.angle;
		}
		Vector2 scl = new Vector2(1f, 1f);
		for (Transform t = tr; t != null; t = t.parent) {
			scl.x *= t.localScale.x;
			scl.y *= t.localScale.y;
		}
		Vector2 size = Vector2.zero;
		Vector2[] local = null;
		BoxCollider2D box = c as BoxCollider2D;
		CircleCollider2D circle = c as CircleCollider2D;
		if (box != null)
			size = box.size;
		else if (circle != null)
			size = new Vector2(circle.radius, 0f);
		else if (c is PolygonCollider2D)
			local = ((PolygonCollider2D)c).points;
		else if (c is EdgeCollider2D)
			local = ((EdgeCollider2D)c).points;
		if (s.points != null || s.circle) {
			if (s.keyPosition.Equals(pos) && s.keyAngle == rot && s.keyScale.Equals(scl) && s.keySize.Equals(size) && s.keyOffset.Equals(c.offset) && SamePoints(s.keyPoints, local))
				return s;
		}
		s.keyPosition = pos;
		s.keyAngle = rot;
		s.keyScale = scl;
		s.keySize = size;
		s.keyOffset = c.offset;
		s.keyPoints = local;

		float cos = Mathf.Cos(rot * Mathf.Deg2Rad);
		float sin = Mathf.Sin(rot * Mathf.Deg2Rad);
		Vector2 o = c.offset;
		if (circle != null) {
			s.circle = true;
			s.points = null;
			s.centre = Turn(o.x * scl.x, o.y * scl.y, cos, sin, pos);
			s.radius = circle.radius * Mathf.Max(Mathf.Abs(scl.x), Mathf.Abs(scl.y));
			s.minX = s.centre.x - s.radius;
			s.maxX = s.centre.x + s.radius;
			s.minY = s.centre.y - s.radius;
			s.maxY = s.centre.y + s.radius;
			return s;
		}
		s.circle = false;
		if (box != null) {
			float hx = size.x * 0.5f, hy = size.y * 0.5f;
			local = new Vector2[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) };
		}
		if (local == null)
			local = new Vector2[0];
		s.closed = !(c is EdgeCollider2D);
		s.points = new Vector2[local.Length];
		for (int i = 0; i < local.Length; i++)
			s.points[i] = Turn((local[i].x + o.x) * scl.x, (local[i].y + o.y) * scl.y, cos, sin, pos);
		// Outward normals; for a closed shape they follow its winding.
		float area = 0f;
		for (int i = 0; i < s.points.Length; i++)
			area += Cross(s.points[i], s.points[(i + 1) % s.points.Length]);
		s.normals = new Vector2[s.points.Length];
		for (int i = 0; i < s.points.Length; i++) {
			Vector2 e = s.points[(i + 1) % s.points.Length] - s.points[i];
			Vector2 n = area >= 0f ? new Vector2(e.y, -e.x) : new Vector2(-e.y, e.x);
			float m = n.magnitude;
			s.normals[i] = m > 0f ? n / m : Vector2.zero;
		}
		s.minX = s.minY = float.MaxValue;
		s.maxX = s.maxY = float.MinValue;
		for (int i = 0; i < s.points.Length; i++) {
			s.minX = Mathf.Min(s.minX, s.points[i].x);
			s.maxX = Mathf.Max(s.maxX, s.points[i].x);
			s.minY = Mathf.Min(s.minY, s.points[i].y);
			s.maxY = Mathf.Max(s.maxY, s.points[i].y);
		}
		return s;
	}

	static bool SamePoints(Vector2[] a, Vector2[] b) {
		if (a == null || b == null)
			return a == b;
		if (a.Length != b.Length)
			return false;
		for (int i = 0; i < a.Length; i++) {
			if (!a[i].Equals(b[i]))
				return false;
		}
		return true;
	}

	// ---- geometry ----

	static float Dot(Vector2 a, Vector2 b) {
		return a.x * b.x + a.y * b.y;
	}

	static float Cross(Vector2 a, Vector2 b) {
		return a.x * b.y - a.y * b.x;
	}

	static bool PointInPolygon(Vector2 p, Vector2[] poly) {
		bool inside = false;
		for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) {
			if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
				inside = !inside;
		}
		return inside;
	}

	// Distance from p to the nearest edge of a polygon or chain.
	static float SegmentsDistance(Vector2[] pts, bool closed, Vector2 p) {
		float best = float.MaxValue;
		int count = closed ? pts.Length : pts.Length - 1;
		for (int i = 0; i < count; i++) {
			Vector2 a = pts[i];
			Vector2 e = pts[(i + 1) % pts.Length] - a;
			float len = Dot(e, e);
			float t = len > 0f ? Mathf.Clamp01(Dot(p - a, e) / len) : 0f;
			best = Mathf.Min(best, (a + e * t - p).magnitude);
		}
		if (pts.Length == 1)
			best = (pts[0] - p).magnitude;
		return best;
	}

	// A convex quad against a polygon or chain: crossing edges, or one inside the other.
	static bool PolygonsMeet(Vector2[] quad, Vector2[] pts, bool closed) {
		if (pts.Length == 0)
			return false;
		int count = closed ? pts.Length : pts.Length - 1;
		for (int i = 0; i < count; i++) {
			Vector2 a = pts[i];
			Vector2 b = pts[(i + 1) % pts.Length];
			for (int k = 0; k < 4; k++) {
				if (SegmentsCross(a, b, quad[k], quad[(k + 1) % 4]))
					return true;
			}
		}
		if (PointInPolygon(pts[0], quad))
			return true;
		return closed && PointInPolygon(quad[0], pts);
	}

	static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d) {
		Vector2 r = b - a;
		Vector2 s = d - c;
		float denom = Cross(r, s);
		if (Mathf.Abs(denom) < 0.000001f)
			return false;
		float t = Cross(c - a, s) / denom;
		float u = Cross(c - a, r) / denom;
		return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
	}
}

namespace FP {
	/// <summary>
	/// The name RifleTrooper and Saga call through; it is the global FPCollision.
	/// </summary>
	public static class FPCollision {
		public static bool CheckTerrainCircle(FPBaseObject obj, float radius) {
			return global::FPCollision.CheckTerrainCircle(obj, radius);
		}
	}
}
