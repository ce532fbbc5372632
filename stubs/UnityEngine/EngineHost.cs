// Stand-in for the Unity player's own loop (Unity has no such class): the host (play/, tests) drives it in
// place of the Unity player. RunFrame runs one frame in Unity's order: pending Starts, Update, LateUpdate, the engine
// step of each component (Animator, AudioSource), pending Destroys, then a pending scene load. Within a
// phase components run by [DefaultExecutionOrder] (lower first), then by creation. As in Unity, an
// exception in a message is logged and the frame goes on; it is also kept in `exceptions`.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Every GameObject (scene objects and prefabs), in creation order.
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		// The components that have messages or an engine step, by execution order then creation.
		static readonly List<Component> s_Ticking = new List<Component>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly Dictionary<Type, int> s_Orders = new Dictionary<Type, int>();
		static readonly Dictionary<Type, bool> s_Steps = new Dictionary<Type, bool>();
		static bool s_Compact;
		internal static bool s_InFrame;

		// Frames run since the start (a Reset does not turn it back, as Unity's never goes back); counts the
		// frame in progress.
		public static int frameCount { get; private set; }

		// Exceptions thrown by messages and engine steps (logged, not rethrown, as in Unity).
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void RunFrame()
		{
			s_InFrame = true;
			frameCount++;
			// Destroys asked for between frames.
			DestroyPending();
			Input.NextFrame();

			// Start, before the first Update; also for components created by a Start.
			bool started = true;
			while (started)
			{
				started = false;
				foreach (Component c in s_Ticking.ToArray())
				{
					if (c.m_Started || !Runs(c)) continue;
					c.m_Started = true;
					started = true;
					if (c.m_Start != null) Call(c.m_Start);
				}
			}

			Component[] ticking = s_Ticking.ToArray();
			foreach (Component c in ticking)
			{
				if (c.m_Update != null && c.m_Started && Runs(c)) Call(c.m_Update);
			}
			foreach (Component c in ticking)
			{
				if (c.m_LateUpdate != null && c.m_Started && Runs(c)) Call(c.m_LateUpdate);
			}
			foreach (Component c in s_Ticking.ToArray())
			{
				if (c.m_Steps && Runs(c))
				{
					try { c.EngineStep(); }
					catch (Exception e) { Report(e); }
				}
			}

			DestroyPending();
			s_InFrame = false;
			SceneManager.LoadPending();
		}

		// Destroys every object (prefabs and kept ones too) and clears the scene, Resources, Input, the
		// PlayerPrefs cache (read again from the file on next use), Time, Screen, Cursor, Application's
		// quit flag and the exceptions, for a fresh test.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) DestroyNow(go);
			s_Objects.Clear();
			s_Ticking.Clear();
			s_PendingDestroy.Clear();
			s_Compact = false;
			s_InFrame = false;
			exceptions.Clear();
			SceneManager.ResetState();
			Resources.ResetState();
			Input.ResetState();
			PlayerPrefs.ResetState();
			Time.timeScale = 1;
			Screen.ResetState();
			Cursor.visible = true;
			Application.ResetState();
		}

		// Takes a GameObject and its children out of the scene, as a prefab asset: no messages, not found
		// by Find/FindObjectsOfType, not destroyed by scene loads. Instantiate makes scene objects of it.
		// Build a prefab inactive and activate it after this call, so that its Awake never runs.
		public static void MakePrefab(GameObject go)
		{
			go.m_InScene = false;
			foreach (Transform child in go.m_Transform.m_Children) MakePrefab(child.m_GameObject);
		}

		// ---- used by the other engine classes ----

		static bool Runs(Component c)
		{
			GameObject go = c.m_GameObject;
			return !c.m_Destroyed && go.m_InScene && c.IsEnabled() && go.activeInHierarchy;
		}

		static void Call(Action message)
		{
			try { message(); }
			catch (Exception e) { Report(e); }
		}

		static void Report(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static void AddComponent(Component c)
		{
			Type type = c.GetType();
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) MonoBehaviour.BindMessages(mb);

			bool steps;
			if (!s_Steps.TryGetValue(type, out steps))
			{
				MethodInfo m = type.GetMethod("EngineStep", BindingFlags.Instance | BindingFlags.NonPublic);
				steps = m != null && m.DeclaringType != typeof(Component);
				s_Steps[type] = steps;
			}
			c.m_Steps = steps;
			if (mb == null && !steps) return;

			int order;
			if (!s_Orders.TryGetValue(type, out order))
			{
				DefaultExecutionOrder attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
				order = attr == null ? 0 : attr.order;
				s_Orders[type] = order;
			}
			c.m_Order = order;

			// After every component of the same or a lower order.
			int lo = 0, hi = s_Ticking.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if (s_Ticking[mid].m_Order <= order) lo = mid + 1;
				else hi = mid;
			}
			s_Ticking.Insert(lo, c);
		}

		internal static void Awake(Component c)
		{
			if (c.m_Awoken) return;
			c.m_Awoken = true;
			if (c.m_Awake != null) Call(c.m_Awake);
		}

		// Awake for the components of one object that have not had it.
		internal static void AwakeObject(GameObject go)
		{
			if (!go.m_InScene) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!c.m_Destroyed) Awake(c);
			}
		}

		// Awake for an object that became active, and its active children.
		internal static void AwakeTree(GameObject go)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return;
			AwakeObject(go);
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) AwakeTree(child.m_GameObject);
		}

		internal static void QueueDestroy(Object obj)
		{
			s_PendingDestroy.Add(obj);
		}

		static void DestroyPending()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object[] pending = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object obj in pending) DestroyNow(obj);
			}
			Compact();
		}

		static void Compact()
		{
			if (!s_Compact) return;
			s_Compact = false;
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Ticking.RemoveAll(c => c.m_Destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				Transform parent = go.m_Transform.m_Parent;
				if ((object)parent != null) parent.m_Children.Remove(go.m_Transform);
				DestroyTree(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				c.m_Destroyed = true;
				if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
			}
			else
			{
				obj.m_Destroyed = true;
			}
			s_Compact = true;
		}

		static void DestroyTree(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			foreach (Transform child in go.m_Transform.m_Children) DestroyTree(child.m_GameObject);
		}

		// For a scene load: every scene object not kept by DontDestroyOnLoad, at once.
		internal static void DestroyForSceneLoad()
		{
			DestroyPending();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.m_InScene || (object)go.m_Transform.m_Parent != null) continue;
				if (!go.m_KeepOnLoad) DestroyNow(go);
			}
			Compact();
		}
	}
}
