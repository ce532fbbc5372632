// Stand-in for Unity's LoadSceneMode, passed to SceneManager.sceneLoaded (the stand-in only loads Single).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}
}
