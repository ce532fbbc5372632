// Stand-in for Unity's Animator: keeps the current state by name and its normalized time, which each engine
// step advances by speed * Time.deltaTime over the state's clip length (`clipLength` seconds unless the
// controller gives the state another, since no clips exist), fires the controller's animation events, and keeps float parameters. It has no
// layers, blending or clips, and no transitions but those the controller gives at a clip's end; it moves and draws nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Host-facing: the length in seconds of every state's clip (normalizedTime reaches 1 after it).
		public static float clipLength = 0.5f;

		RuntimeAnimatorController m_Controller;
		float m_Speed = 1f;
		// The current state (null before any) and its normalized time.
		string m_State;
		float m_Time;
		// Events at or after this time (and up to m_Time) are still to fire; m_FireFrom is inclusive when
		// the state has just started, exclusive afterwards.
		float m_FireFrom;
		bool m_StartPending;
		List<string> m_ParamNames = new List<string>();
		List<float> m_ParamValues = new List<float>();

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				if (m_Controller == value)
					return;
				m_Controller = value;
				// A new controller starts over in its default state, as Unity.
				if (value != null && value.defaultState != null)
					StartState(value.defaultState, 0f);
				else
				{
					m_State = null;
					m_Time = 0f;
					m_StartPending = false;
				}
			}
		}

		// Playback speed: 1 normal, 0 frozen, negative runs back.
		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		// Switches to the state; the state already playing goes on without restarting.
		public void Play(string stateName)
		{
			if (stateName == m_State)
				return;
			StartState(stateName, 0f);
		}

		// Starts the state over at normalizedTime (any layer: the stand-in has one). NegativeInfinity, as in
		// Unity, means Play(stateName).
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime))
			{
				Play(stateName);
				return;
			}
			StartState(stateName, normalizedTime);
		}

		// No blending: starts the state over at once.
		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			StartState(stateName, 0f);
		}

		void StartState(string stateName, float normalizedTime)
		{
			m_State = stateName;
			m_Time = normalizedTime;
			m_FireFrom = normalizedTime;
			m_StartPending = true;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(m_State, m_Time);
		}

		// True whenever a controller is assigned (the stand-in's controllers do not list their states).
		public bool HasState(int layerIndex, int stateID)
		{
			return m_Controller != null;
		}

		// A stable hash of the name (CRC-32 of its UTF-8 bytes).
		public static int StringToHash(string name)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(name ?? "");
			return unchecked((int)Crc32.Compute(bytes, 0, bytes.Length));
		}

		// A parameter never set reads 0.
		public float GetFloat(string name)
		{
			int i = m_ParamNames.IndexOf(name);
			return i >= 0 ? m_ParamValues[i] : 0f;
		}

		public void SetFloat(string name, float value)
		{
			int i = m_ParamNames.IndexOf(name);
			if (i >= 0)
				m_ParamValues[i] = value;
			else
			{
				m_ParamNames.Add(name);
				m_ParamValues.Add(value);
			}
		}

		internal override void EngineStep()
		{
			if (m_State == null)
				return;
			float from = m_FireFrom;
			bool inclusive = m_StartPending;
			m_Time += m_Speed * Time.deltaTime / (m_Controller != null ? m_Controller.Length(m_State) : clipLength);
			m_FireFrom = m_Time;
			m_StartPending = false;
			if (m_Controller != null)
				FireEvents(m_State, Math.Min(from, m_Time), Math.Max(from, m_Time), inclusive);
			string next = m_Controller != null && !m_StartPending && m_Time >= 1f ? m_Controller.Next(m_State) : null;
			if (next != null)
				StartState(next, 0f);
		}

		// Calls the events of the state whose time lies in (from, to], or [from, to] when the state has just
		// started; both ends are moved up by a small tolerance so that an event at 0.5 fires on the frame
		// that sums to 0.5 despite float rounding. Stops when an event switches the state.
		void FireEvents(string state, float from, float to, bool inclusive)
		{
			const float tolerance = 1e-5f;
			List<RuntimeAnimatorController.Event> events = m_Controller.m_Events;
			for (int i = 0; i < events.Count; i++)
			{
				RuntimeAnimatorController.Event e = events[i];
				if (e.state != state)
					continue;
				if (e.normalizedTime > to + tolerance)
					continue;
				if (inclusive ? e.normalizedTime < from : e.normalizedTime <= from + tolerance)
					continue;
				SendEvent(e);
				if (m_State != state || m_StartPending || !m_Controller)
					return;
			}
		}

		void SendEvent(RuntimeAnimatorController.Event e)
		{
			foreach (MonoBehaviour target in gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo method = FindMethod(target.GetType(), e.method, e.hasParameter ? 1 : 0);
				if (method == null)
					continue;
				object[] args = e.hasParameter ? new object[] { e.parameter } : null;
				method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}

		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		// The most-derived instance method of that name and parameter count, of any access.
		static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + parameterCount;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found))
				return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			s_Methods[key] = found;
			return found;
		}
	}
}
