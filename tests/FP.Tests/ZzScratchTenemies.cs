using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchTenemies
{
	readonly ITestOutputHelper o;
	public ZzScratchTenemies(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void MantisHit()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		FPPlayer p = Game.Player;
		p.position = new Vector2(2080, StageScene.HighGround + 32);
		Game.Until(() => Game.Find<Mantis>() != null, 120);
		Mantis m = Game.Find<Mantis>();
		o.WriteLine("m " + m.position + " h " + m.health + " p " + p.position + " atkpow " + p.attackPower);
		for (int i = 0; i < 12; i++) {
			p.position = new Vector2(m.position.x - 30, m.position.y);
			Game.Run(1, KeyCode.RightArrow);
			Game.Press(KeyCode.X, 12);
			o.WriteLine(i + " m " + m.position + " h " + m.health + " st " + m.state.Method.Name + " p " + p.position + " ph " + p.health + " " + p.state.Method.Name);
			if (m.health <= 0) break;
		}
		for (int i = 0; i < 20; i++) { Game.Run(5); o.WriteLine("m " + (m? m.position.ToString() + m.state.Method.Name : "gone") + " cores " + UnityEngine.Object.FindObjectsOfType<ItemCore>().Length + " p " + p.cores); }
	}
}
