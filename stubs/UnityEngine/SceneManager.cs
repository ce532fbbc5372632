// Stand-in for Unity's SceneManager. There are no scene files: a load destroys every scene object not kept
// by DontDestroyOnLoad, sets the active scene's name and raises sceneLoaded, and the host builds that
// scene's objects in its handler. LoadScene takes effect at the end of the current frame (at once when
// called between frames).
// sceneLoaded is a System.Action here (UnityAction in Unity); only Single loads exist.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Scene s_Active = new Scene("");
		static readonly List<string> s_Pending = new List<string>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		public static void LoadScene(string sceneName)
		{
			if (EngineHost.s_InFrame) s_Pending.Add(sceneName);
			else Load(sceneName);
		}

		// End of frame: the loads asked, in order.
		internal static void LoadPending()
		{
			foreach (string sceneName in s_Pending.ToArray())
			{
				s_Pending.Remove(sceneName);
				Load(sceneName);
			}
		}

		static void Load(string sceneName)
		{
			EngineHost.DestroyForSceneLoad();
			s_Active = new Scene(sceneName);
			if (sceneLoaded != null) sceneLoaded(s_Active, LoadSceneMode.Single);
		}

		internal static void ResetState()
		{
			s_Active = new Scene("");
			s_Pending.Clear();
			sceneLoaded = null;
		}
	}
}
