// Stand-in for Unity's Renderer: the material, visibility and sort order of something drawn, kept as data.
// Nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_SharedMaterial;
		int m_SortingOrder;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material material
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}
}
