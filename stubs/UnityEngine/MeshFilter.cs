// Stand-in for Unity's MeshFilter: holds the mesh its MeshRenderer would draw. `mesh` is the assigned
// Mesh itself (no per-filter copy).
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}
	}
}
