// Stand-in for Unity's SceneManager. There are no scene files: a load destroys every scene object not kept
// by DontDestroyOnLoad, sets the active scene's name and raises sceneLoaded, and the host builds that
// scene's objects in its handler. LoadScene takes effect at the end of the current frame (at once when
// called between frames); LoadSceneAsync at the end of a frame once allowSceneActivation is true.
// sceneLoaded is a System.Action here (UnityAction in Unity); only Single loads exist.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Scene s_Active = new Scene("");
		static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		public static void LoadScene(string sceneName)
		{
			AsyncOperation op = new AsyncOperation(sceneName);
			if (EngineHost.s_InFrame) s_Pending.Add(op);
			else Load(op);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation(sceneName);
			s_Pending.Add(op);
			return op;
		}

		// End of frame: the loads that may go ahead, in the order asked.
		internal static void LoadPending()
		{
			foreach (AsyncOperation op in s_Pending.ToArray())
			{
				if (!op.allowSceneActivation) continue;
				s_Pending.Remove(op);
				Load(op);
			}
		}

		static void Load(AsyncOperation op)
		{
			EngineHost.DestroyForSceneLoad();
			s_Active = new Scene(op.m_SceneName);
			op.m_Done = true;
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
