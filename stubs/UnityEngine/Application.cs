// Stand-in for Unity's Application. persistentDataPath and dataPath are the folders "persistent" and
// "data" in the user's data directory (~/.local/share/FP), or in $FP_DATA_DIR when that is set; they are
// created on first use. Quit() only sets quitRequested, which the host reads. targetFrameRate is kept as
// data (the host sets the pace).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		// Set by Quit(); the host ends the run when it sees it.
		public static bool quitRequested { get; private set; }

		public static string persistentDataPath
		{
			get { return Folder("persistent"); }
		}

		public static string dataPath
		{
			get { return Folder("data"); }
		}

		public static void Quit()
		{
			quitRequested = true;
		}

		static string Folder(string name)
		{
			string root = Environment.GetEnvironmentVariable("FP_DATA_DIR");
			if (string.IsNullOrEmpty(root))
				root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "FP");
			string folder = Path.Combine(root, name);
			Directory.CreateDirectory(folder);
			return folder;
		}

		internal static void ResetState()
		{
			quitRequested = false;
			targetFrameRate = -1;
		}
	}
}
