using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// FPStage: the type registry and its pools, switching objects on around the camera, the stage clock,
/// pausing and the menus' input.
/// </summary>
public class StageTests
{
	// An empty scene holding an FPStage and a Sparkle template (a pooled effect), after its first frames.
	static void PoolScene()
	{
		Game.Start("Empty");
		Build.Done(Build.Object("Stage").AddComponent<FPStage>().gameObject);
		Build.Done(Build.Sprite<Sparkle>(Build.Object("Sparkle")).gameObject);
		Game.Run(2);
	}

	static FPBaseObject Create()
	{
		return FPStage.CreateStageObject(Sparkle.classID, 0, 0);
	}

	// The stage of play/ once its title card has ended and the player has control.
	static FPPlayer Playing()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	static int Hundredths()
	{
		FPStage stage = FPStage.currentStage;
		return (stage.minutes * 60 + stage.seconds) * 100 + stage.milliSeconds;
	}

	[Fact]
	public void PoolHandsOutAHiddenCopyAndTakesItBackWhenItEnds()
	{
		PoolScene();
		Assert.Equal(Sparkle.classID, FPStage.FindObjectType("Sparkle"));
		Assert.Equal(-1, FPStage.FindObjectType("NoSuchType"));

		FPBaseObject sparkle = FPStage.CreateStageObject(Sparkle.classID, 10, 20);
		Assert.True(sparkle.gameObject.activeSelf);
		Assert.Equal(new Vector2(10, 20), sparkle.position);
		// The sparkle's animation ends and it gives itself back; the next one reuses it.
		Game.Run(40);
		Assert.False(sparkle.gameObject.activeSelf);
		Assert.Same(sparkle, Create());
	}

	[Fact]
	public void ForEachWalksOnlyLiveObjectsAndADoubleDestroyFreesOnce()
	{
		PoolScene();
		FPBaseObject a = Create(), b = Create(), c = Create();
		FPStage.DestroyStageObject(b);
		FPStage.DestroyStageObject(b);

		List<FPBaseObject> live = new List<FPBaseObject>();
		FPBaseObject cursor = null;
		while (FPStage.ForEach(Sparkle.classID, ref cursor)) live.Add(cursor);
		Assert.Equal(new[] { a, c }, live);
		Assert.Null(cursor);

		Assert.Same(b, Create());
		Assert.NotSame(b, Create());
	}

	[Fact]
	public void ObjectsRunOnlyWithinRangeOfTheCamera()
	{
		// The mantis stands far right of the start.
		FPPlayer player = Playing();
		Assert.Null(Game.Find<Mantis>());

		player.position = new Vector2(1950, StageScene.HighGround + 32);
		Game.Until(() => Game.Find<Mantis>() != null, 120);
		Mantis mantis = Game.Find<Mantis>();
		player.position = new Vector2(160, StageScene.LowGround + 32);
		Game.Until(() => !mantis.gameObject.activeSelf, 120);
	}

	[Fact]
	public void ClockRunsFromTheTitleCardsEndAtGameSpeed()
	{
		Game.Start(Scenes.Stage);
		Game.Run(30);
		Assert.Equal(0, Hundredths());
		Game.Until(() => FPStage.timeEnabled);
		int start = Hundredths();
		Game.Run(60);
		Assert.Equal(start + 100, Hundredths());

		FPStage.SetGameSpeed(0.5f);
		Game.Run(60);
		Assert.Equal(start + 150, Hundredths());

		FPStage.SetGameSpeed(1);
		FPStage.currentStage.seconds = 59;
		FPStage.currentStage.milliSeconds = 99;
		Game.Run(1);
		Assert.Equal(1, FPStage.currentStage.minutes);
		Assert.Equal(0, FPStage.currentStage.seconds);
	}

	[Fact]
	public void PauseKeyStopsTheStageAndTheMenuResumesIt()
	{
		Game.Start(Scenes.Stage);
		// No pausing during the title card.
		Game.Press(KeyCode.Return);
		Assert.Null(FPStage.pauseMenuObj);

		Game.Until(() => FPStage.timeEnabled);
		FPPlayer player = Game.Player;
		Game.Press(KeyCode.Return);
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);
		Assert.NotNull(Game.Find<FPPauseMenu>());
		int clock = Hundredths();
		Vector2 position = player.position;
		Game.Run(30, KeyCode.RightArrow);
		Assert.Equal(clock, Hundredths());
		Assert.Equal(position, player.position);

		Game.Press(KeyCode.Return);
		Assert.Equal(FPStageState.STATE_RUNNING, FPStage.state);
		Assert.Null(Game.Find<FPPauseMenu>());
		Game.Run(30, KeyCode.RightArrow);
		Assert.True(player.position.x > position.x);
	}

	[Fact]
	public void HeldMenuDirectionFiresAtOnceThenEvery16Frames()
	{
		// While paused, the stage fills the menus' input for the pause menu.
		Playing();
		Game.Press(KeyCode.Return, 10);
		List<int> fired = new List<int>();
		for (int i = 1; i <= 33; i++)
		{
			Game.Run(1, KeyCode.RightArrow);
			if (FPStage.menuInput.right) fired.Add(i);
		}
		Assert.Equal(new[] { 1, 17, 33 }, fired);

		// Letting go resets the count: the next press fires at once.
		Game.Run(1);
		Game.Run(1, KeyCode.RightArrow);
		Assert.True(FPStage.menuInput.right);
	}
}
