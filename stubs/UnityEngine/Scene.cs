// Stand-in for Unity's Scene: only the name of the loaded scene (no build index, no root objects).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;

		internal Scene(string name)
		{
			m_Name = name;
		}

		public string name
		{
			get { return m_Name; }
		}
	}
}
