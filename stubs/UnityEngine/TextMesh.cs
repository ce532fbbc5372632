// Stand-in for Unity's TextMesh: the text and its layout, kept as data. No text is drawn.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		string m_Text = "";
		TextAnchor m_Anchor = TextAnchor.UpperLeft;
		TextAlignment m_Alignment = TextAlignment.Left;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}

		public TextAnchor anchor
		{
			get { return m_Anchor; }
			set { m_Anchor = value; }
		}

		public TextAlignment alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}
	}
}
