// Stand-in for Unity's Transform: position, rotation and scale of a GameObject, local to its parent, and
// the parent/children hierarchy. World values are composed through the parents (translate, rotate, scale)
// as in Unity; reparenting keeps the world position, rotation and scale. Scale under a rotated parent is
// kept per axis only (as Unity's lossyScale, approximate); there is no shear.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Identity();
		internal Vector3 m_LocalScale = new Vector3(1, 1, 1);
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : Multiply(m_Parent.rotation, m_LocalRotation); }
			set { m_LocalRotation = m_Parent == null ? value : Multiply(Inverse(m_Parent.rotation), value); }
		}

		// Degrees, from the world rotation (Quaternion.eulerAngles: 0..360).
		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		// Keeps the world position, rotation and scale; the object then moves with its new parent.
		public void SetParent(Transform newParent)
		{
			if (newParent == m_Parent) return;
			for (Transform t = newParent; t != null; t = t.m_Parent)
			{
				if (t == this) return;
			}
			if (newParent != null && newParent.m_Destroyed) return;

			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;

			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if (newParent != null) newParent.m_Children.Add(this);

			position = worldPosition;
			rotation = worldRotation;
			Vector3 parentScale = newParent == null ? new Vector3(1, 1, 1) : newParent.lossyScale;
			m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));

			if (!wasActive && m_GameObject.activeInHierarchy) EngineHost.AwakeTree(m_GameObject);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		// ---- maths (kept here so only the fields of Vector3 and Quaternion are needed) ----

		internal Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_LocalScale;
				if (m_Parent == null) return s;
				Vector3 p = m_Parent.lossyScale;
				return new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
			}
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 scaled = new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			Vector3 r = Rotate(m_LocalRotation, scaled);
			Vector3 local = new Vector3(m_LocalPosition.x + r.x, m_LocalPosition.y + r.y, m_LocalPosition.z + r.z);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 d = new Vector3(local.x - m_LocalPosition.x, local.y - m_LocalPosition.y, local.z - m_LocalPosition.z);
			Vector3 r = Rotate(Inverse(m_LocalRotation), d);
			return new Vector3(Divide(r.x, m_LocalScale.x), Divide(r.y, m_LocalScale.y), Divide(r.z, m_LocalScale.z));
		}

		static float Divide(float a, float b)
		{
			return b == 0 ? 0 : a / b;
		}

		internal static Quaternion Identity()
		{
			return Make(0, 0, 0, 1);
		}

		static Quaternion Make(float x, float y, float z, float w)
		{
			Quaternion q = new Quaternion();
			q.x = x;
			q.y = y;
			q.z = z;
			q.w = w;
			return q;
		}

		static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return Make(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n == 0) return Identity();
			return Make(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		// v' = v + 2w(u x v) + 2u x (u x v), u = (x, y, z): rotation of v by a unit quaternion.
		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			float tx = 2 * (q.y * v.z - q.z * v.y);
			float ty = 2 * (q.z * v.x - q.x * v.z);
			float tz = 2 * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}
