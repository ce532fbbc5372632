// Stand-in for Unity's EdgeCollider2D: an open chain of points (local, before the offset) kept as data,
// with world bounds from the transform. No physics runs.
namespace UnityEngine
{
	public class EdgeCollider2D : Collider2D
	{
		Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		// Copied in and out, as Unity.
		public Vector2[] points
		{
			get { return (Vector2[])m_Points.Clone(); }
			set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		internal override Bounds ComputeBounds()
		{
			return BoundsOfPoints(m_Points);
		}
	}
}
