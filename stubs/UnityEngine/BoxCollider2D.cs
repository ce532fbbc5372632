// Stand-in for Unity's BoxCollider2D: a box shape (size, offset) kept as data, with world bounds from the
// transform. No physics runs.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		Vector2 m_Size = new Vector2(1f, 1f);

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Bounds ComputeBounds()
		{
			float hx = m_Size.x * 0.5f, hy = m_Size.y * 0.5f;
			return BoundsOfPoints(new Vector2[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) });
		}
	}
}
