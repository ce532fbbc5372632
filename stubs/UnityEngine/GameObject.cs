// Stand-in for Unity's GameObject: a named object in the current scene with a Transform and a list of
// components. It gives AddComponent, the GetComponent family (derived types match; null when absent),
// SetActive/activeSelf/activeInHierarchy, tag, layer and Find. Tags and layers are plain values (no tag
// manager, no layer masks).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly Transform m_Transform;
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		// False for prefabs (EngineHost.MakePrefab, Resources.Register): no messages, not found, kept.
		internal bool m_InScene = true;
		internal bool m_KeepOnLoad;
		internal string m_Tag = "Untagged";
		internal int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			Attach(m_Transform, false);
			EngineHost.s_Objects.Add(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public int layer
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf) return false;
				Transform parent = m_Transform.m_Parent;
				return parent == null || parent.m_GameObject.activeInHierarchy;
			}
		}

		// Deactivating stops Update/LateUpdate here and below; the first activation runs pending Awakes.
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (!was && activeInHierarchy) EngineHost.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c, true);
			return c;
		}

		internal void Attach(Component c, bool awake)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineHost.AddComponent(c);
			if (awake && m_InScene && activeInHierarchy) EngineHost.Awake(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T) found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		// As in Unity, only active objects are searched: this one first, then its parents.
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// As in Unity, only active objects are searched: this one first, then its children depth first.
		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(this, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, List<T> found)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
			{
				if (!c.m_Destroyed && c is T) found.Add((T)(object)c);
			}
			foreach (Transform child in go.m_Transform.m_Children) CollectInChildren(child.m_GameObject, found);
		}

		// The first active object in the scene with this name, or null.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.s_Objects)
			{
				if (!go.m_Destroyed && go.m_InScene && go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}
}
