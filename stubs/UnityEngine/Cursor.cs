// Stand-in for Unity's Cursor: visible is kept as data; there is no pointer to show or hide.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
