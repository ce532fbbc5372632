// Stand-in for Unity's Time: each EngineHost.RunFrame is one 1/60 s frame, scaled by timeScale. (The game
// keeps its own time in FPStage.deltaTime.)
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale { get; set; } = 1;

		public static int frameCount
		{
			get { return EngineHost.frameCount; }
		}

		public static float deltaTime
		{
			get { return timeScale / 60f; }
		}
	}
}
