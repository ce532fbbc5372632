// Stand-in for Unity's AnimatorStateInfo: a snapshot of an Animator's current state (name, normalized
// time, tag hash) taken by GetCurrentAnimatorStateInfo.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		string m_Name;
		float m_NormalizedTime;
		int m_TagHash;

		internal AnimatorStateInfo(string name, float normalizedTime, int tagHash)
		{
			m_Name = name;
			m_NormalizedTime = normalizedTime;
			m_TagHash = tagHash;
		}

		// 0 when the state starts, 1 at the end of one play of its clip, and growing past 1 after that.
		public float normalizedTime { get { return m_NormalizedTime; } }

		// The hash of the state's tag; 0 when it has none.
		public int tagHash { get { return m_TagHash; } }

		// True for the state's name or its full path "Base Layer.<name>".
		public bool IsName(string name)
		{
			if (m_Name == null || name == null)
				return false;
			return name == m_Name || name == "Base Layer." + m_Name;
		}
	}
}
