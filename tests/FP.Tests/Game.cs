using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as play/ joins it: a fresh engine, play's scenes, keys held for a number of frames.
/// </summary>
public static class Game
{
	public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "fp-tests-" + Environment.ProcessId);

	// A fresh engine and game with an empty data folder, then the scene loaded and one frame run.
	public static void Start(string scene, FPCharacterID character = FPCharacterID.LILAC)
	{
		Environment.SetEnvironmentVariable("FP_DATA_DIR", DataDir);
		EngineHost.Reset();
		if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
		FPSaveManager.currentSave = null;
		FPSaveManager.menuToLoad = 0;
		FPSaveManager.character = character;
		FPStage.checkpointEnabled = false;
		Scenes.Install();
		SceneManager.LoadScene(scene);
		Run(1);
	}

	// Holds the keys for that many frames; a message that throws fails the test.
	public static void Run(int frames, params KeyCode[] keys)
	{
		Input.SetHeldKeys(keys);
		for (int i = 0; i < frames; i++) EngineHost.RunFrame();
		Assert.Empty(EngineHost.exceptions);
	}

	// One press and release.
	public static void Press(KeyCode key, int after = 1)
	{
		Run(1, key);
		Run(after);
	}

	// Runs frames until the condition holds, failing after the limit.
	public static void Until(Func<bool> condition, int limit = 1200, params KeyCode[] keys)
	{
		Input.SetHeldKeys(keys);
		for (int i = 0; i < limit && !condition(); i++) EngineHost.RunFrame();
		Assert.Empty(EngineHost.exceptions);
		Assert.True(condition(), "not reached in " + limit + " frames");
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	public static FPPlayer Player
	{
		get
		{
			GameObject go = GameObject.Find("Player 1");
			return go != null ? go.GetComponent<FPPlayer>() : null;
		}
	}

	public static string Scene
	{
		get { return SceneManager.GetActiveScene().name; }
	}
}
