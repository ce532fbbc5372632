// Stand-in for Unity's Behaviour: a component that can be switched off. A disabled behaviour gets no
// Start, Update, LateUpdate or engine step; Awake does not depend on it.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		internal override bool IsEnabled()
		{
			return m_Enabled;
		}
	}
}
