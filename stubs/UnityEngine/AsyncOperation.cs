// Stand-in for Unity's AsyncOperation. Nothing makes one here (scenes load through SceneManager.LoadScene);
// the game only sets allowSceneActivation on one it would have been given.
namespace UnityEngine
{
	public class AsyncOperation
	{
		public bool allowSceneActivation { get; set; }
	}
}
