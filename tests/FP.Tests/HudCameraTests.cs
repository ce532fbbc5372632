using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The stage HUD, the boss HUD, the stage camera and its zones, and the backgrounds, in play/'s
/// running stage. What the stage does not place (a boss HUD, camera zones, background layers and triggers) is
/// added as a scene file would hold it.
/// </summary>
public class HudCameraTests : IDisposable
{
	// The player spawns at (160, -568) on the low ground (top -600); the high ground's top is -440.
	const float Y = -568;

	public void Dispose()
	{
		FPSaveManager.powerups = new FPPowerup[3];
		FPSaveManager.autoZoom = 1;
	}

	static FPPlayer Playing(FPPowerup powerup = FPPowerup.NONE, FPCharacterID character = FPCharacterID.LILAC)
	{
		FPSaveManager.powerups = new[] { powerup, FPPowerup.NONE, FPPowerup.NONE };
		Game.Start(Scenes.Stage, character);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	static FPHudMaster Hud
	{
		get { return Game.Find<FPHudMaster>(); }
	}

	static FPCamera Camera
	{
		get { return FPCamera.stageCamera; }
	}

	// The values the HUD's copies of a digit prefab show, in the order its Start makes them.
	static string Shown(string prefab, string separator = "")
	{
		return string.Join(separator, Hud.GetComponentsInChildren<FPHudDigit>()
			.Where(d => d.name == prefab + "(Clone)").Select(d => d.digitValue));
	}

	static Transform Part(string prefab)
	{
		return Hud.GetComponentsInChildren<Transform>().First(t => t.name == prefab + "(Clone)");
	}

	// The stage with a background layer behind the playfield, as a stage's camera would hold it: the layer
	// scrolls at half the view's speed.
	static ParallaxLayer StageWithBackground()
	{
		Game.Start(Scenes.Stage);
		SceneManager.LoadScene(Scenes.Stage);
		FPCamera camera = Game.Find<FPCamera>();
		ParallaxLayer background = new ParallaxLayer();
		background.layerMask = (StageLayerIDs)(1 << 10);
		background.layerDepth = 10;
		background.xSize = 1792;
		background.ySize = 540;
		background.xFactor = 0.5f;
		background.yFactor = 0.5f;
		camera.parallaxLayers = new[] { camera.parallaxLayers[0], background };
		Game.Until(() => FPStage.timeEnabled);
		return background;
	}

	// ---- Stage HUD ----

	[Fact]
	public void HudSlidesInAfterTheTitleCardAndShowsHealthCrystalsLivesEnergyAndClock()
	{
		Game.Start(Scenes.Stage);
		// The title card keeps it parked above the view.
		Game.Run(30);
		Assert.True(Hud.transform.position.y > 60);
		Game.Until(() => FPStage.timeEnabled);
		Game.Until(() => Hud.transform.position.y == 0, 60);

		FPPlayer player = Game.Player;
		player.health = 3.5f;
		player.totalCrystals = 1234;
		player.crystals = 25;
		player.lives = 4;
		player.energy = 50;
		player.energyRecoverRate = 0;
		FPStage.timeEnabled = false;
		FPStage.currentStage.minutes = 1;
		FPStage.currentStage.seconds = 23;
		FPStage.currentStage.milliSeconds = 45;
		// The petals drain at a tenth of a point per tick.
		Game.Run(40);
		Assert.Equal("10 10 10 5 0 0 0", Shown("Hud Life Petal", " "));
		// Six clock digits, four crystal digits, then the lives.
		Assert.Equal("01234512344", Shown("Hud Digit"));
		// Three quarters of the crystals for the next life are still to find.
		Assert.Equal(0.75f, Part("Hud Crystal Bar").localScale.x, 3);
		Assert.Equal(0.5f, Part("Hud Energy Bar").localScale.x, 3);
		Assert.InRange(Part("Hud Energy Icon").GetComponent<FPHudDigit>().digitValue, 0, 1);
	}

	// The player starts at full health, one petal per point of it (7, more or less with the maximum health items).
	[Theory]
	[InlineData(FPPowerup.NONE, 7)]
	[InlineData(FPPowerup.MAX_LIFE_UP, 8)]
	[InlineData(FPPowerup.MAX_LIFE_DOWN, 6)]
	public void PetalsMatchTheMaximumHealth(FPPowerup powerup, int petals)
	{
		FPPlayer player = Playing(powerup);
		Assert.Equal(petals, player.healthMax);
		Assert.Equal(petals, player.health);
		Assert.Equal(petals, Shown("Hud Life Petal", " ").Split(' ').Length);
	}

	// Each character has its own three life icon frames; the bike icon is Carol's, with her bike item.
	[Theory]
	[InlineData(FPCharacterID.LILAC, true, 0, false)]
	[InlineData(FPCharacterID.CAROL, true, 3, true)]
	[InlineData(FPCharacterID.CAROL, false, 3, false)]
	[InlineData(FPCharacterID.NEERA, false, 9, false)]
	public void LifeIconAndBikeIconFollowTheCharacter(FPCharacterID character, bool item, int icon, bool bike)
	{
		FPPlayer player = Playing(FPPowerup.NONE, character);
		player.hasSpecialItem = item;
		for (int i = 0; i < 40; i++)
		{
			Game.Run(1);
			Assert.InRange(Hud.hudLifeIcon[0].digitValue, icon, icon + 2);
		}
		Assert.Equal(bike, Hud.hudBike[0].GetComponent<SpriteRenderer>().enabled);
	}

	// A prompt shows its action above the spot with the key to press: up to open a chest, jump to revive.
	[Theory]
	[InlineData(false, "Open", "UpArrow")]
	[InlineData(true, "Revive", "Z")]
	public void PromptShowsTheActionAndItsKey(bool knockedOut, string action, string key)
	{
		FPPlayer player = Playing();
		if (knockedOut)
		{
			player.health = 0;
			player.healthDamage = 1;
			Game.Until(() => player.buttonPromptAction != "", 200);
		}
		else
		{
			player.position = new Vector2(760, Y);
		}
		Game.Run(2);
		GameObject prompt = Hud.buttonPrompt;
		Assert.Equal(player.buttonPromptLocation, prompt.transform.position);
		Assert.Equal(new[] { action, key }, prompt.GetComponentsInChildren<TextMesh>().Select(t => t.text));
	}

	// ---- Boss HUD ----

	[Fact]
	public void BossHudSlidesInShowsTheBossHealthAndLeavesWhenItDies()
	{
		FPPlayer player = Playing();
		player.position = new Vector2(1950, -408);
		Game.Until(() => Game.Find<Mantis>() != null, 60);
		Mantis boss = Game.Find<Mantis>();
		boss.health = 20;
		GameObject go = Build.Object("Boss Hud");
		FPBossHud bossHud = global::Hud.BossHud(go, boss, 20, 2);
		bossHud.stopTimerOnDeath = true;
		Build.Done(go);
		Game.Run(1);
		Assert.Equal(-320, bossHud.pfHudBase.transform.position.x);

		// The boss wakes.
		bossHud.MoveIn();
		Game.Until(() => bossHud.state == FPBossHud.STATE_NORMAL, 40);
		Assert.Equal(320, bossHud.pfHudBase.transform.position.x);
		FPHudDigit[] petals = UnityEngine.Object.FindObjectsOfType<FPHudDigit>().Where(d => d.name == "Boss Hud Petal(Clone)").ToArray();
		Game.Run(10);
		Assert.Equal(new[] { 5, 5 }, petals.Select(p => p.digitValue));
		boss.health = 5;
		Game.Run(20);
		Assert.Equal(new[] { 3, 0 }, petals.Select(p => p.digitValue));

		boss.health = 0;
		Game.Run(2);
		Assert.Equal(-320, bossHud.pfHudBase.transform.position.x);
		Assert.False(FPStage.timeEnabled);
	}

	// ---- Camera ----

	[Fact]
	public void CameraFollowsThePlayerWithinItsSlackAndKeepsToTheStage()
	{
		FPPlayer player = Playing();
		Assert.Equal(0, Camera.left);
		player.position = new Vector2(1000, Y);
		Game.Run(2);
		float centre = (Camera.left + Camera.right) / 2;
		Assert.InRange(player.position.x - centre, -24, 24);
		Assert.Equal(Mathf.Floor(centre), Camera.parallaxLayers[0].cam.transform.position.x, 0);

		player.position = new Vector2(3150, -408);
		Game.Run(2);
		Assert.Equal(3264, Camera.right);
		player.position = new Vector2(-50, Y);
		Game.Run(1);
		Assert.Equal(player.halfWidth, player.position.x);
	}

	[Fact]
	public void RunningAtTopSpeedLooksAheadAndStoppingLooksBack()
	{
		FPPlayer player = Playing();
		player.position = new Vector2(20, Y);
		Game.Run(70, KeyCode.RightArrow);
		Assert.True(Camera.lookX > 30, "look ahead " + Camera.lookX);
		Assert.True((Camera.left + Camera.right) / 2 > player.position.x);
		Game.Until(() => Camera.lookX == 0, 90);
	}

	// A fall at full speed (24) zooms the view out from auto zoom 2 on (speed 18 and over), not at 1 (25);
	// standing zooms back in.
	[Theory]
	[InlineData(1, false)]
	[InlineData(2, true)]
	public void FastFallZoomsTheViewOutWithAutoZoomAndStandingZoomsItBackIn(int autoZoom, bool zooms)
	{
		FPPlayer player = Playing();
		FPSaveManager.autoZoom = autoZoom;
		player.position = new Vector2(600, -100);
		player.onGround = false;
		player.state = player.State_InAir;
		player.velocity = new Vector2(0, -24);
		Game.Run(12);
		Assert.Equal(zooms, Camera.zoom > 1.05f);
		Assert.Equal(zooms, Camera.right - Camera.left > 640);
		Game.Until(() => Camera.zoom == 1, 200);
	}

	[Fact]
	public void ScreenShakeJoltsTheViewUntilItRunsOut()
	{
		FPPlayer player = Playing();
		player.screenShake = 10;
		bool shook = false;
		for (int i = 0; i < 9; i++)
		{
			Game.Run(1);
			Assert.InRange(Camera.shakeX, -5, 5);
			shook |= Camera.shakeX != 0;
		}
		Assert.True(shook);
		Game.Run(3);
		Assert.Equal(Vector2.zero, new Vector2(Camera.shakeX, Camera.shakeY));
	}

	// ---- Camera zones ----

	[Fact]
	public void CameraZoneHoldsTheViewToItsEdgesWhileThePlayerIsInside()
	{
		FPPlayer player = Playing();
		GameObject go = Build.Object("Camera Zone", 1000, -500);
		FPCameraHotspot zone = go.AddComponent<FPCameraHotspot>();
		zone.range = new Vector2(300, 300);
		zone.left = true;
		zone.right = true;
		Build.Done(go);

		player.position = new Vector2(1000, Y);
		Game.Run(60);
		Assert.False(Camera.enforceBoundaryL);
		Assert.Equal(new Vector2(700, 1300), new Vector2(Camera.newXboundaryL, Camera.newXboundaryR));
		Assert.InRange(Camera.left, 695, 700);

		player.position = new Vector2(160, Y);
		Game.Run(1);
		Assert.True(Camera.enforceBoundaryL);
		Assert.Equal(new Vector2(0, 3264), new Vector2(Camera.newXboundaryL, Camera.newXboundaryR));
		Game.Until(() => Camera.left == 0, 120);
	}

	// Falling out of a zone's bottom at full speed (24): the view's bottom follows the player down.
	[Fact]
	public void FallingOutOfACameraZoneWidensTheViewDownAfterThePlayer()
	{
		FPPlayer player = Playing();
		GameObject go = Build.Object("Camera Zone", 600, -100);
		FPCameraHotspot zone = go.AddComponent<FPCameraHotspot>();
		zone.range = new Vector2(300, 100);
		zone.bottom = true;
		Build.Done(go);
		for (int i = 0; i < 60; i++)
		{
			player.position = new Vector2(600, -100);
			player.velocity = Vector2.zero;
			Game.Run(1);
		}
		Assert.InRange(Camera.bottom, -205, -195);

		player.position = new Vector2(600, -210);
		player.onGround = false;
		player.state = player.State_InAir;
		player.velocity = new Vector2(0, -24);
		Game.Run(6);
		Assert.InRange(player.position.y, Camera.bottom, Camera.top);
	}

	// The view keeps a width of 640 up to 16:9 screens, and a height of 360 on wider ones.
	[Theory]
	[InlineData(1280, 720, 180)]
	[InlineData(1024, 768, 240)]
	[InlineData(2560, 1080, 180)]
	public void CameraFitSizesTheViewToTheScreen(int width, int height, float size)
	{
		Playing();
		FPSaveManager.SetResolution(width, height);
		GameObject go = Build.Object("Main Camera");
		UnityEngine.Camera camera = go.AddComponent<UnityEngine.Camera>();
		go.AddComponent<FPCameraFit>();
		Build.Done(go);
		Game.Run(2);
		Assert.Equal(size, camera.orthographicSize, 3);
	}

	// ---- Backgrounds ----

	[Fact]
	public void ScrollTriggerEasesTheBackgroundIntoItsScrollOncePassed()
	{
		ParallaxLayer background = StageWithBackground();
		GameObject go = Build.Object("Scroll Trigger", 1000, -500);
		BGScrollTrigger trigger = go.AddComponent<BGScrollTrigger>();
		trigger.scrollSpeed = new Vector2(4, 0);
		trigger.transitionSpeed = 0.5f;
		Build.Done(go);
		Game.Run(10);
		Assert.Equal(0, background.xMoveSpeed);

		Game.Player.position = new Vector2(1100, Y);
		Game.Run(4);
		Assert.Equal(1, background.xMoveSpeed);
		Game.Run(10);
		Assert.Equal(2, background.xMoveSpeed);
		float scrolled = background.xMovePos;
		Game.Run(10);
		Assert.Equal(scrolled + 20, background.xMovePos, 1);
	}

	[Fact]
	public void AnimatedBackgroundSwaysItsLayers()
	{
		ParallaxLayer background = StageWithBackground();
		GameObject go = Build.Object("Animated Background");
		FPAnimatedBackground sway = go.AddComponent<FPAnimatedBackground>();
		sway.layersToAnimate = new[] { background.layerMask };
		sway.sinwaveSpeed = new Vector2(6, 0);
		sway.sinwaveMagnitude = new Vector2(10, 0);
		Build.Done(go);
		// A quarter turn in 15 ticks: the layer is at its furthest, half of 10 for its half speed.
		Game.Run(15);
		Assert.Equal(5, background.xMovePos, 2);
		Assert.Equal(0, Camera.parallaxLayers[0].xMovePos);
	}

	[Fact]
	public void BackgroundTransitionSwapsSpritesWhenThePlayerEnters()
	{
		FPPlayer player = Playing();
		GameObject day = Build.Done(Build.Object("Day Sky"));
		GameObject night = Build.Object("Night Sky");
		GameObject go = Build.Object("Background Transition", 1000, Y);
		FPBackgroundTransition transition = go.AddComponent<FPBackgroundTransition>();
		transition.range = new Vector2(100, 100);
		transition.spritesToHide = new[] { day };
		transition.spritesToShow = new[] { night };
		Build.Done(go);
		Game.Run(2);
		Assert.True(day.activeSelf);

		player.position = new Vector2(1000, Y);
		Game.Run(2);
		Assert.False(day.activeSelf);
		Assert.True(night.activeSelf);
		// Leaving keeps them so.
		player.position = new Vector2(160, Y);
		Game.Run(2);
		Assert.False(day.activeSelf);
	}
}
