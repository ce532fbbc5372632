using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchTitems
{
	readonly ITestOutputHelper o;
	public ZzScratchTitems(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void S()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		FPPlayer p = Game.Player;
		ItemBox box = Game.Find<ItemBox>();
		p.position = new Vector2(600, -568);
		Game.Run(1, KeyCode.X);
		for (int i = 0; i < 20; i++) { o.WriteLine(i + " " + p.state.Method.Name + " " + p.position + " dir " + p.direction + " atk " + p.hbAttack.enabled + " " + p.hbAttack.left + "," + p.hbAttack.right+","+p.hbAttack.top+","+p.hbAttack.bottom + " box " + box.position + " " + box.hbSolid.left+" act "+box.gameObject.activeSelf); Game.Run(1); }
	}
}
