// Stand-in for Unity's TextAlignment enum; stored only, since text is not drawn.
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}
}
