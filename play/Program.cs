using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: dotnet run --project play -- [KEYFILE] [CHARACTER] [SCENE]. Each line of the key file (or of standard
/// input) is "FRAMES KEY+KEY..." with KeyCode names (empty for none): those keys are held for that many
/// frames. Whenever it changes, it prints what the player would see. SCENE (MainMenu by default) is the scene
/// that starts, as Unity plays whichever scene is open.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		TextReader keys = args.Length > 0 && args[0] != "-" ? new StreamReader(args[0]) : Console.In;
		// The character the main menu would have chosen.
		if (args.Length > 1) FPSaveManager.character = (FPCharacterID)Enum.Parse(typeof(FPCharacterID), args[1], true);

		Scenes.Install();
		SceneManager.LoadScene(args.Length > 2 ? args[2] : "MainMenu");

		string shown = "";
		string line;
		while ((line = keys.ReadLine()) != null && !Application.quitRequested)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
			KeyCode[] held = parts.Length > 1
				? parts[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToArray()
				: new KeyCode[0];
			Input.SetHeldKeys(held);
			for (int i = int.Parse(parts[0]); i > 0; i--)
			{
				EngineHost.RunFrame();
				string view = View();
				if (view != shown) Console.WriteLine("[" + EngineHost.frameCount + "] " + view);
				shown = view;
			}
		}
		return 0;
	}

	// What the player would see: the scene, the menus' texts and selected entries, the player and the clock.
	public static string View()
	{
		List<string> lines = new List<string> { "scene " + SceneManager.GetActiveScene().name };
		foreach (MonoBehaviour menu in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			FieldInfo selection = menu.GetType().GetField("menuSelection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (selection != null && menu.GetType().Name != "FPPlayer") lines.Add(menu.GetType().Name + " selection " + selection.GetValue(menu));
		}
		string texts = string.Join(" | ", UnityEngine.Object.FindObjectsOfType<TextMesh>()
			.Select(t => (t.text ?? "").Replace("\n", " ").Trim()).Where(t => t != ""));
		if (texts != "") lines.Add("text " + texts);

		GameObject playerObject = GameObject.Find("Player 1");
		FPPlayer player = playerObject != null ? playerObject.GetComponent<FPPlayer>() : null;
		if (player != null)
		{
			lines.Add(string.Format("player {0} at ({1:0},{2:0}) {3} health {4} crystals {5} lives {6}",
				player.characterID, player.position.x, player.position.y,
				player.state != null ? player.state.Method.Name : "-", player.health, player.totalCrystals, player.lives));
		}
		if (FPStage.currentStage != null && player != null)
		{
			lines.Add(string.Format("time {0}:{1:00}", FPStage.currentStage.minutes, FPStage.currentStage.seconds));
		}
		return string.Join("\n    ", lines);
	}
}
