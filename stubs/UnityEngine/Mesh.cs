// Stand-in for Unity's Mesh: vertex, color and triangle arrays kept as data. As in Unity, the arrays are
// copied in and out. Nothing is drawn.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
		}
	}
}
