using UnityEngine;

/// <summary>
/// The objects every scene holds: the save manager, the shared resources, the stage audio, the stage
/// manager, the stage camera with its render target, and the screen transition that opens the scene.
/// </summary>
public static class Common
{
	// The SFX_ ids of FPAudio, in order: sfxList holds one clip for each.
	static readonly string[] sfxNames = {
		"Pause", "Move", "Select", "Next", "HitLight", "HitMedium", "HitHeavy", "HitDeep", "TimeLimit",
		"GlassBreak", "ItemGet", "Slider", "1up", "Tally", "Dialog", "Guard", "GuardSuccess", "KO"
	};

	// Builds them and returns the stage manager, whose stage fields the scene fills in. transition opens
	// the scene: FADE_IN for menus, TITLECARD for stages (its Ready and loading bar are made here; the
	// scene gives it stageHud).
	public static FPStage Core(FPTransitionTypes transition)
	{
		Build.Done(Build.Object("Save Manager")).AddComponent<FPSaveManager>();
		Build.Done(Build.Object("Resources")).AddComponent<FPResources>();

		GameObject audioObject = Build.Object("Stage Audio");
		FPAudio audio = audioObject.AddComponent<FPAudio>();
		// Stages play their music from the start; menu scenes stay silent until a menu starts its music.
		if (transition == FPTransitionTypes.TITLECARD)
			audio.bgmStage = Build.Clip("Stage BGM", 120);
		audio.bgmMiniBoss = Build.Clip("Mini Boss BGM", 120);
		audio.bgmBoss = Build.Clip("Boss BGM", 120);
		audio.jingleInvincibility = Build.Clip("Invincibility", 20);
		audio.jingleStageComplete = Build.Clip("Stage Complete", 5);
		audio.jingleGameOver = Build.Clip("Game Over", 5);
		audio.jingle1up = Build.Clip("1up Jingle", 3);
		audio.sfxList = new AudioClip[sfxNames.Length];
		for (int i = 0; i < sfxNames.Length; i++)
			audio.sfxList[i] = Build.Clip(sfxNames[i], 0.5f);
		Build.Done(audioObject);

		GameObject stageObject = Build.Object("Stage");
		FPStage stage = stageObject.AddComponent<FPStage>();
		// Stages that open with a title card may be paused once it ends.
		stage.disablePausing = transition == FPTransitionTypes.TITLECARD;
		Build.Done(stageObject);

		// The camera draws into the render target, which the "Pixel Art Target" quad shows on screen. Its
		// one layer is the 640x360 screen; stages give it their own playfield size.
		RenderTexture renderTarget = new RenderTexture(640, 360, 24);
		renderTarget.name = "Pixel Art Target";
		GameObject cameraObject = Build.Object("Stage Camera");
		FPCamera camera = cameraObject.AddComponent<FPCamera>();
		camera.renderTarget = renderTarget;
		ParallaxLayer screen = new ParallaxLayer();
		screen.layerMask = StageLayerIDs.FG_PLANE;
		screen.xSize = 640;
		screen.ySize = 360;
		camera.parallaxLayers = new[] { screen };
		Build.Done(cameraObject);

		GameObject quad = Build.Object("Pixel Art Target");
		quad.transform.localScale = new Vector3(640, 360, 1);
		quad.AddComponent<MeshFilter>().mesh = new Mesh();
		Material quadMaterial = new Material();
		quadMaterial.name = "Pixel Art Target";
		quad.AddComponent<MeshRenderer>().material = quadMaterial;
		Build.Done(quad);

		// A black full-screen sprite; the transition takes its colour from the renderer.
		GameObject transitionObject = Build.Object("Screen Transition");
		SpriteRenderer cover = transitionObject.AddComponent<SpriteRenderer>();
		cover.sprite = Build.BlankSprite();
		cover.color = new Color(0, 0, 0, 1);
		FPScreenTransition screenTransition = transitionObject.AddComponent<FPScreenTransition>();
		screenTransition.transitionType = transition;
		// Menus fade in at the speed the menus' own fades use; the title card band moves like the wipes.
		screenTransition.transitionSpeed = transition == FPTransitionTypes.FADE_IN ? 0.05f : 48f;
		if (transition == FPTransitionTypes.TITLECARD)
		{
			screenTransition.titleText = ReadyPrefab();
			GameObject loadingBar = Build.Object("Loading Bar");
			loadingBar.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(240, 8);
			screenTransition.titleLoadingBar = Build.Prefab(loadingBar);
		}
		Build.Done(transitionObject);

		return stage;
	}

	// The title card's "Ready", which shows "Go" when the card ends.
	static Ready ReadyPrefab()
	{
		GameObject go = Build.Object("Ready");
		go.AddComponent<SpriteRenderer>();
		Ready ready = go.AddComponent<Ready>();
		ready.spriteReady = Build.BlankSprite(96, 32);
		ready.spriteReady.name = "Ready";
		ready.spriteGo = Build.BlankSprite(64, 32);
		ready.spriteGo.name = "Go";
		return Build.Prefab(ready);
	}

	// The camera's playfield layer, whose size gives the camera its bounds.
	public static FPCamera Playfield(float width, float height)
	{
		FPCamera camera = GameObject.Find("Stage Camera").GetComponent<FPCamera>();
		ParallaxLayer playfield = new ParallaxLayer();
		playfield.layerMask = StageLayerIDs.FG_PLANE;
		playfield.xSize = width;
		playfield.ySize = height;
		camera.parallaxLayers = new[] { playfield };
		return camera;
	}

	// Where "Player 1" appears, with a theme for each character.
	public static PlayerSpawnPoint SpawnPoint(float x, float y, string music)
	{
		GameObject go = Build.Object("Player Spawn Point", x, y);
		PlayerSpawnPoint spawn = go.AddComponent<PlayerSpawnPoint>();
		spawn.playerName = "Player 1";
		spawn.characterMusic = new AudioClip[System.Enum.GetValues(typeof(FPCharacterID)).Length];
		for (int i = 0; i < spawn.characterMusic.Length; i++)
			spawn.characterMusic[i] = Build.Clip(music + " " + (FPCharacterID)i, 60);
		Build.Done(go);
		return spawn;
	}

	// The stage HUD, which finds "Player 1" (so it comes after the spawn point) and which the title
	// card shows.
	public static FPHudMaster StageHud()
	{
		FPHudMaster hud = Hud.StageHud();
		GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>().stageHud = hud;
		return hud;
	}
}
