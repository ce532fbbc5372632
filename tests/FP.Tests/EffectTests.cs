using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Pooled effects, attack objects, child sprites and HUD digits, in the stage as play/ builds it.
/// </summary>
public class EffectTests
{
	// The shown objects of a pooled type, as FPStage walks them.
	static T[] Shown<T>(int classID) where T : FPBaseObject
	{
		FPBaseObject obj = null;
		var shown = new System.Collections.Generic.List<T>();
		while (FPStage.ForEach(classID, ref obj)) shown.Add((T)obj);
		return shown.ToArray();
	}

	// The stage running, the player walked up to the item box, whose contents are set to itemType.
	static ItemBox AtTheItemBox(FPItemBoxTypes itemType)
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		ItemBox box = Game.Find<ItemBox>();
		box.itemType = itemType;
		Game.Run(90, KeyCode.RightArrow);
		return box;
	}

	// The stage running with the player on the high ground, facing the mantis 240 units ahead.
	static Mantis BeforeTheMantis(FPCharacterID character)
	{
		Game.Start(Scenes.Stage, character);
		Game.Until(() => FPStage.timeEnabled);
		Game.Player.position = new Vector2(1950, StageScene.HighGround + 32);
		Game.Run(30);
		Game.Press(KeyCode.RightArrow, 0);
		return Game.Find<Mantis>();
	}

	[Fact]
	public void GlassOfABrokenBoxFallsAndGoesBackToItsPool()
	{
		AtTheItemBox(FPItemBoxTypes.BOX_CRYSTALS);
		Game.Press(KeyCode.X, 0);
		Game.Until(() => Shown<Glass>(Glass.classID).Length > 0, 20);
		Glass[] shards = Shown<Glass>(Glass.classID);
		Glass shard = shards[0];
		Vector2 from = shard.position;
		float fall = shard.velocity.y;

		Game.Run(5);
		Assert.True(shard.velocity.y < fall);
		Assert.NotEqual(from, shard.position);

		Game.Until(() => Shown<Glass>(Glass.classID).Length == 0, 310);
		Assert.All(shards, s => Assert.False(s.gameObject.activeSelf));
		Assert.Contains(FPStage.CreateStageObject(Glass.classID, 0, 0), shards);
	}

	[Fact]
	public void InvincibilityStarsCircleThePlayerAndLeaveWhenItEnds()
	{
		AtTheItemBox(FPItemBoxTypes.BOX_INVINCIBILITY);
		Game.Press(KeyCode.X, 0);
		Game.Until(() => Shown<InvincibilityStar>(InvincibilityStar.classID).Length == 2, 20);
		InvincibilityStar[] stars = Shown<InvincibilityStar>(InvincibilityStar.classID);

		Game.Run(20);
		Assert.All(stars, s => Assert.Equal(40, Vector2.Distance(s.position, Game.Player.position), 1));
		Assert.NotEqual(stars[0].position, stars[1].position);

		Game.Player.invincibilityTime = 0;
		Game.Run(2);
		Assert.Empty(Shown<InvincibilityStar>(InvincibilityStar.classID));
	}

	[Fact]
	public void FreezeShotFreezesAnEnemyInAnIceBlockThatFollowsIt()
	{
		Mantis mantis = BeforeTheMantis(FPCharacterID.NEERA);
		Game.Press(KeyCode.C, 0);
		Game.Until(() => mantis.frozen, 60);
		Game.Run(1);
		Assert.Equal("State_Frozen", mantis.state.Method.Name);
		Assert.Same(mantis, mantis.iceBlock.parentObject);
		Assert.Equal(mantis.position.y + 6, mantis.iceBlock.transform.position.y, 1);
		Assert.Equal(mantis.position.x, mantis.iceBlock.transform.position.x, 1);
	}

	// An ice wall raised at the mantis and another at the player, both of one faction: each hurts only the one
	// of the other faction.
	[Theory]
	[InlineData("Player")]
	[InlineData("Enemy")]
	public void IceWallHurtsOnlyTheOtherFaction(string faction)
	{
		Mantis mantis = BeforeTheMantis(FPCharacterID.LILAC);
		FPPlayer player = Game.Player;
		foreach (FPBaseObject target in new FPBaseObject[] { mantis, player })
		{
			NeeraIceWall wall = (NeeraIceWall)FPStage.CreateStageObject(NeeraIceWall.classID, target.position.x, target.position.y);
			wall.faction = faction;
		}
		Game.Run(3);
		Assert.Equal(faction != mantis.faction, mantis.health < 5);
		Assert.Equal(faction != player.faction, player.health < player.healthMax);
	}

	// Neera's down special throws four ice-wall shots up in a fan; they come down and raise their walls on the
	// ground before her.
	[Fact]
	public void IceWallShotsComeDownAndRaiseTheirWallsOnTheGround()
	{
		Game.Start(Scenes.Stage, FPCharacterID.NEERA);
		Game.Until(() => FPStage.timeEnabled);
		Game.Run(1, KeyCode.DownArrow);
		Game.Run(1, KeyCode.DownArrow, KeyCode.C);
		Game.Until(() => Shown<NeeraIceWall>(NeeraIceWall.classID).Length == 4, 150);
		Assert.All(Shown<NeeraIceWall>(NeeraIceWall.classID), w => Assert.InRange(w.position.y, StageScene.LowGround - 16, StageScene.LowGround + 16));
	}

	[Fact]
	public void ChildSpriteFollowsThePlayerAndTurnsWithIt()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		FPChildSprite child = Game.Player.childSprite;
		foreach (KeyCode key in new[] { KeyCode.RightArrow, KeyCode.LeftArrow })
		{
			Game.Run(30, key);
			Assert.Equal(Game.Player.position.x, child.transform.position.x, 1);
			Assert.Equal(Game.Player.position.y, child.transform.position.y, 1);
			Assert.Equal(Mathf.Sign(Game.Player.transform.localScale.x), Mathf.Sign(child.transform.localScale.x));
		}
	}

	// The HUD's crystal counter: one digit per place, the thousands digit stopping at its last frame.
	[Theory]
	[InlineData(1234, new[] { 1, 2, 3, 4 })]
	[InlineData(12345, new[] { 9, 3, 4, 5 })]
	public void CrystalCounterDigitsShowThePlayersCrystals(int crystals, int[] digits)
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		Game.Player.totalCrystals = crystals;
		Game.Run(1);
		FPHudDigit[] counter = (FPHudDigit[])typeof(FPHudMaster)
			.GetField("hudCrystals", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Find<FPHudMaster>());
		Assert.Equal(digits, counter.Select(d => d.digitValue).ToArray());
		Assert.All(counter, d => Assert.Same(d.digitFrames[d.digitValue], d.GetComponent<SpriteRenderer>().sprite));
	}
}
