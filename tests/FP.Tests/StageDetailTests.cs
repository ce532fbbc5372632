using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The potion slots and stock items at the start of
/// a stage, the gold-gem chest, riders on a rising column, and the invincibility jingle over a pause.
/// </summary>
public class StageDetailTests : IDisposable
{
	// The loadout is static: every test leaves it empty.
	public void Dispose()
	{
		FPSaveManager.powerups = new FPPowerup[3];
		FPSaveManager.activePotions = new int[8];
	}

	static void Ready()
	{
		Game.Until(() => FPStage.timeEnabled);
	}

	// The player prefab starts with 2 lives, 100 crystals and a stock costing 100. Potion slot 0 (extra stock)
	// adds a life per 4 units and a quarter of the cost per unit past that; slot 2 (cheaper stocks) takes 15 off
	// the cost per unit; PRICY_STOCKS adds 50 to it. Crystals move with the cost.
	[Theory]
	[InlineData(6, 0, FPPowerup.NONE, 3, 100, 50)]
	[InlineData(0, 3, FPPowerup.NONE, 2, 55, 55)]
	[InlineData(0, 0, FPPowerup.PRICY_STOCKS, 2, 150, 150)]
	public void PotionSlotsAndStockItemsSetLivesAndStockCost(int extraStock, int cheaperStocks, FPPowerup item, int lives, int cost, int crystals)
	{
		FPSaveManager.activePotions[FPSaveManager.POTION_EXTRA_STOCK] = extraStock;
		FPSaveManager.activePotions[FPSaveManager.POTION_CHEAPER_STOCKS] = cheaperStocks;
		FPSaveManager.powerups = new[] { item, FPPowerup.NONE, FPPowerup.NONE };
		Game.Start(Scenes.Stage);
		Game.Run(2);
		Assert.Equal(lives, Game.Player.lives);
		Assert.Equal(cost, Game.Player.extraLifeCost);
		Assert.Equal(crystals, Game.Player.crystals);
	}

	[Fact]
	public void GoldGemChestGivesAGoldGem()
	{
		Game.Start(Scenes.Stage);
		Ready();
		ItemChest chest = Game.Find<ItemChest>();
		chest.contents = FPItemChestContent.GOLD_GEM;
		// Break the item box in the way, then stand by the chest holding up.
		Game.Run(90, KeyCode.RightArrow);
		Game.Press(KeyCode.X, 20);
		Game.Run(40, KeyCode.RightArrow);
		Game.Until(() => Game.Player.goldGems > 0, 60, KeyCode.UpArrow);
		Game.Run(30);
		Assert.Equal(1, Game.Player.goldGems);
	}

	// A two-piece column standing on the low ground at x, as a scene holds one: its pieces are solid terrain.
	static ASColumn Column(float x)
	{
		GameObject piece = Build.Object("Column Piece");
		piece.tag = "Terrain Solid";
		piece.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(128, 128);
		piece.AddComponent<BoxCollider2D>().size = new Vector2(128, 128);
		Build.Prefab(piece);
		GameObject go = Build.Object("Column", x, StageScene.LowGround - 80);
		go.AddComponent<SpriteRenderer>();
		ASColumn column = go.AddComponent<ASColumn>();
		column.pfColumnPiece = piece;
		column.numberOfPieces = 2;
		column.moveSpeed = 2;
		column.sfxMove = Build.Clip("Column Move");
		column.sfxSlam = Build.Clip("Column Slam");
		Build.Done(go);
		return column;
	}

	[Fact]
	public void RiderRisesWithTheColumnInStep()
	{
		Game.Start(Scenes.Stage);
		ASColumn column = Column(400);
		Ready();
		FPPlayer player = Game.Player;
		player.position = new Vector2(400, -300);
		Game.Until(() => player.onGround && player.colliderGround != null && player.colliderGround.transform.parent == column.transform, 60);
		Game.Run(5);
		Transform top = player.colliderGround.transform;
		float start = player.position.y;
		float height = player.position.y - top.position.y;

		column.targetOffset = 96;
		for (int i = 0; i < 50; i++)
		{
			Game.Run(1);
			Assert.Equal(height, player.position.y - top.position.y, 2);
		}
		Assert.Equal(start + 96, player.position.y, 2);
	}

	[Fact]
	public void InvincibilityJinglePausesWithTheStageAndResumesAfter()
	{
		Game.Start(Scenes.Stage);
		Ready();
		Game.Find<ItemBox>().itemType = FPItemBoxTypes.BOX_INVINCIBILITY;
		Game.Run(90, KeyCode.RightArrow);
		// The stage audio's channels: 0 music, 4 jingle.
		AudioSource[] channel = GameObject.Find("Stage Audio").GetComponentsInChildren<AudioSource>();
		Game.Press(KeyCode.X, 20);
		Assert.True(channel[4].isPlaying);
		Assert.False(channel[0].isPlaying);

		Game.Press(KeyCode.Return, 10);
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);
		Assert.False(channel[4].isPlaying);

		Game.Press(KeyCode.Escape, 10);
		Assert.Equal(FPStageState.STATE_RUNNING, FPStage.state);
		Assert.True(channel[4].isPlaying);
		Assert.False(channel[0].isPlaying);
	}

	[Fact]
	public void OneUpJinglePausesWithTheStageAndResumesAfter()
	{
		Game.Start(Scenes.Stage);
		Ready();
		Game.Player.crystals = 1;
		Game.Until(() => Game.Player.lives == 3, 60, KeyCode.RightArrow);
		AudioSource[] channel = GameObject.Find("Stage Audio").GetComponentsInChildren<AudioSource>();
		Game.Press(KeyCode.Return, 10);
		Assert.False(channel[4].isPlaying);

		Game.Press(KeyCode.Escape, 10);
		Assert.True(channel[4].isPlaying);
		Assert.False(channel[0].isPlaying);
	}
}
