// Stand-in for Unity's AsyncOperation, as returned by SceneManager.LoadSceneAsync: the load happens at the
// end of a frame in which allowSceneActivation is true (true by default, as in Unity); isDone then turns
// true. Nothing is loaded in the background.
namespace UnityEngine
{
	public class AsyncOperation
	{
		internal readonly string m_SceneName;
		internal bool m_Done;

		internal AsyncOperation(string sceneName)
		{
			m_SceneName = sceneName;
			allowSceneActivation = true;
		}

		public bool allowSceneActivation { get; set; }

		public bool isDone
		{
			get { return m_Done; }
		}
	}
}
