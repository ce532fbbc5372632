// Stand-in for Unity's RaycastHit2D: a plain struct describing one hit (point, normal, distance, fraction,
// collider). Converts to true when it holds a collider, as Unity.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }

		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}
}
