// Stand-in for Unity's RuntimeAnimatorController: an animator controller asset. It has no states, clips or
// transitions; the host (play/, tests) gives it what the Animator stand-in needs: animation events
// (AddEvent), clip lengths (SetLength) and the state entered when it is assigned (defaultState).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		// Host-facing: Unity builds controllers in the editor; here the host makes them and names them.
		public RuntimeAnimatorController()
		{
		}

		// Host-facing: the state an Animator enters when this controller is assigned (none when null).
		public string defaultState;

		internal class Event
		{
			public string state;
			public float normalizedTime;
			public string method;
			public object parameter;
			public bool hasParameter;
		}

		internal readonly List<Event> m_Events = new List<Event>();
		readonly Dictionary<string, float> m_Lengths = new Dictionary<string, float>();
		readonly Dictionary<string, string> m_Next = new Dictionary<string, string>();

		// Host-facing: when the state's normalizedTime reaches `normalizedTime` (at the start of the state
		// for 0), the Animator calls the parameterless `method` on every MonoBehaviour of its GameObject
		// that declares it.
		public void AddEvent(string state, float normalizedTime, string method)
		{
			Add(state, normalizedTime, method, null, false);
		}

		// Host-facing: the same for an event method with one parameter, which is given `parameter`
		// (Unity's event object/string/float/int parameter).
		public void AddEvent(string state, float normalizedTime, string method, object parameter)
		{
			Add(state, normalizedTime, method, parameter, true);
		}

		void Add(string state, float normalizedTime, string method, object parameter, bool hasParameter)
		{
			Event e = new Event();
			e.state = state;
			e.normalizedTime = normalizedTime;
			e.method = method;
			e.parameter = parameter;
			e.hasParameter = hasParameter;
			// Kept in time order, so that one step fires them in order.
			int i = m_Events.Count;
			while (i > 0 && m_Events[i - 1].normalizedTime > normalizedTime)
				i--;
			m_Events.Insert(i, e);
		}

		// Host-facing: the length in seconds of the state's clip (Animator.clipLength unless set).
		public void SetLength(string state, float seconds)
		{
			m_Lengths[state] = seconds;
		}

		internal float Length(string state)
		{
			float seconds;
			return state != null && m_Lengths.TryGetValue(state, out seconds) ? seconds : Animator.clipLength;
		}

		// Host-facing: once the state's clip has played through (normalizedTime 1), the Animator goes on to
		// `next` (a transition at exit time 1, without blending).
		public void SetNext(string state, string next)
		{
			m_Next[state] = next;
		}

		internal string Next(string state)
		{
			string next;
			return state != null && m_Next.TryGetValue(state, out next) ? next : null;
		}
	}
}
