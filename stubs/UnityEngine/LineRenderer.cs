// Stand-in for Unity's LineRenderer: the points and widths of a line, kept as data. Nothing is drawn.
using System;

namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		float m_StartWidth = 1f;
		float m_EndWidth = 1f;

		// Growing keeps the existing points and adds zero ones.
		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(value, 0)); }
		}

		public float startWidth
		{
			get { return m_StartWidth; }
			set { m_StartWidth = value; }
		}

		public float endWidth
		{
			get { return m_EndWidth; }
			set { m_EndWidth = value; }
		}

		// An index outside 0..positionCount-1 is ignored.
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < m_Positions.Length)
				m_Positions[index] = position;
		}
	}
}
