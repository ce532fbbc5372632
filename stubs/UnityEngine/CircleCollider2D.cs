// Stand-in for Unity's CircleCollider2D: a circle shape (radius, offset) kept as data, with world bounds
// from the transform (the radius scaled by the larger of the lossy x/y scales, as Unity). No physics runs.
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal override Bounds ComputeBounds()
		{
			Vector3 scale = transform.lossyScale;
			float r = m_Radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
			Vector3 center = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
			return new Bounds(center, new Vector3(r * 2f, r * 2f, 0f));
		}
	}
}
