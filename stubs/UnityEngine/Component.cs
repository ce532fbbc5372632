// Stand-in for Unity's Component: something attached to a GameObject. It gives gameObject, transform, tag,
// name (the GameObject's) and the GetComponent family, and holds the player loop's bookkeeping
// (EngineHost). EngineStep is the stand-in's hook for engine work done after LateUpdate (animation, audio).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;
		internal bool m_Started;
		internal int m_Order;
		internal Action m_Awake;
		internal Action m_Start;
		internal Action m_Update;
		internal Action m_LateUpdate;
		internal bool m_Steps;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.m_Transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		internal override string GetName()
		{
			return (object)m_GameObject != null ? m_GameObject.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if ((object)m_GameObject != null) m_GameObject.name = value;
			else base.SetName(value);
		}

		// Behaviour answers its enabled flag; other components are always on.
		internal virtual bool IsEnabled()
		{
			return true;
		}

		// Runs each frame after LateUpdate for enabled components of active objects (Animator, AudioSource).
		internal virtual void EngineStep()
		{
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}
	}
}
