// Stand-in for Unity's Screen: the window size and full-screen flag as data. SetResolution changes them at
// once; no window exists. Starts at 1280x720, windowed.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void ResetState()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
		}
	}
}
