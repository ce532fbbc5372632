// Stand-in for Unity's AnimatorStateInfo: a snapshot of an Animator's current state (name, normalized
// time) taken by GetCurrentAnimatorStateInfo.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		string m_Name;
		float m_NormalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			m_Name = name;
			m_NormalizedTime = normalizedTime;
		}

		// 0 when the state starts, 1 at the end of one play of its clip, and growing past 1 after that.
		public float normalizedTime { get { return m_NormalizedTime; } }

		// The hash of the state's tag: 0, as the stand-in's controllers give no tags.
		public int tagHash { get { return 0; } }

		// True for the state's name or its full path "Base Layer.<name>".
		public bool IsName(string name)
		{
			if (m_Name == null || name == null)
				return false;
			return name == m_Name || name == "Base Layer." + m_Name;
		}
	}
}
