// Stand-in for Unity's Collider2D: the base of the 2D collider shapes, with its offset and its world
// bounds computed from the owner transform (position, rotation, lossy scale). No physics runs and no
// trigger or collision messages are sent.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		Vector2 m_Offset;

		public Vector2 offset
		{
			get { return m_Offset; }
			set { m_Offset = value; }
		}

		// The world-space axis-aligned box around the shape (zero depth).
		public Bounds bounds
		{
			get { return ComputeBounds(); }
		}

		internal virtual Bounds ComputeBounds()
		{
			return new Bounds(transform.TransformPoint(new Vector3(m_Offset.x, m_Offset.y, 0f)), Vector3.zero);
		}

		// The box around the given shape points (local, before the offset) once placed in the world.
		internal Bounds BoundsOfPoints(Vector2[] points)
		{
			if (points == null || points.Length == 0)
				return new Bounds(transform.TransformPoint(new Vector3(m_Offset.x, m_Offset.y, 0f)), Vector3.zero);
			Vector3 min = Vector3.zero, max = Vector3.zero;
			for (int i = 0; i < points.Length; i++)
			{
				Vector3 p = transform.TransformPoint(new Vector3(points[i].x + m_Offset.x, points[i].y + m_Offset.y, 0f));
				if (i == 0)
				{
					min = p;
					max = p;
					continue;
				}
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			Vector3 center = (min + max) * 0.5f;
			return new Bounds(center, new Vector3(max.x - min.x, max.y - min.y, 0f));
		}
	}
}
