using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MoveTests
{
	readonly ITestOutputHelper o;
	public MoveTests(ITestOutputHelper o) { this.o = o; }

	static string S(FPPlayer p) { return p.state == null ? "null" : p.state.Method.Name; }
	void Log(string t) { var p = Game.Player; o.WriteLine(t + " f" + EngineHost.frameCount + " " + S(p) + " atk " + (p.attackStats==null?"":p.attackStats.Method.Name) + " pow" + p.attackPower + " pos" + p.position + " v" + p.velocity + " gv" + p.groundVel + " on" + p.onGround + " dir" + p.direction + " anim " + p.currentAnimation + " e" + p.energy + " gt" + p.guardTime); }
	static int Count<T>() where T : FPBaseObject
	{
		int n = 0; FPBaseObject obj = null;
		int id = (int)typeof(T).GetField("classID").GetValue(null);
		while (FPStage.ForEach(id, ref obj)) n++;
		return n;
	}
	static FPPlayer Play(FPCharacterID c)
	{
		Game.Start(Scenes.Stage, c);
		Game.Until(() => FPStage.timeEnabled);
		Game.Run(1, KeyCode.RightArrow);
		Game.Until(() => Game.Player.groundVel == 0, 60);
		return Game.Player;
	}

	[Fact]
	public void ProbeCarol()
	{
		var p = Play(FPCharacterID.CAROL); Log("start");
		Game.Press(KeyCode.X); Log("X"); Game.Run(40); Log("after");
		Game.Run(10, KeyCode.DownArrow); Log("crouch"); Game.Run(1, KeyCode.DownArrow, KeyCode.Z); Log("pounce"); Game.Run(60); Log("after");
		Game.Run(40, KeyCode.LeftArrow); Game.Run(1, KeyCode.LeftArrow, KeyCode.DownArrow); Log("roll"); Game.Run(20, KeyCode.DownArrow); Log("roll20"); Game.Run(60); Log("after");
		Game.Run(1, KeyCode.RightArrow); Game.Run(30);
		p.energy = 100; Game.Run(1, KeyCode.C); Log("throw"); Game.Run(12); Log("throw12"); o.WriteLine("discs " + Count<CarolJumpDisc>());
		var d = Game.Find<CarolJumpDisc>(); if (d) o.WriteLine("disc " + d.position + " v" + d.velocity);
		Game.Run(30); Log("after"); if (d) o.WriteLine("disc " + d.position + " v" + d.velocity + " " + d.state.Method.Name);
		Game.Run(1, KeyCode.C); Log("warp"); o.WriteLine("spins " + Count<CarolSpin>());
		Game.Run(30); Log("after"); Game.Run(60); Log("after");
		p.position = new Vector2(3150, StageScene.HighGround + 32); Game.Run(10); Log("tele");
		Game.Run(10, KeyCode.RightArrow); Log("towall");
		Game.Run(1, KeyCode.RightArrow, KeyCode.Z); Game.Run(20, KeyCode.RightArrow); Log("wall?");
		Game.Run(1, KeyCode.RightArrow, KeyCode.Z); Log("walljump"); Game.Run(5); Log("after");
	}

	[Fact]
	public void ProbeBike()
	{
		var p = Play(FPCharacterID.BIKECAROL); Log("start");
		o.WriteLine("loop " + p.audioChannel[3].isPlaying + " " + p.audioChannel[4].isPlaying);
		Game.Press(KeyCode.Space); Log("boost");
		Game.Run(30); Log("after");
		Game.Run(60); p.energy = 100; Game.Run(1, KeyCode.C); Log("throw"); Game.Run(20); Log("throw20"); o.WriteLine("discs " + Count<CarolJumpDisc>() + " ctrl " + p.animator.runtimeAnimatorController.name);
		Game.Run(30); Log("after"); var d = Game.Find<CarolJumpDisc>(); if (d) o.WriteLine("disc " + d.position + " " + d.state.Method.Name);
		Game.Run(1, KeyCode.Space); Log("mount"); Game.Run(40, KeyCode.Space); Log("after"); o.WriteLine("ctrl " + p.animator.runtimeAnimatorController.name + " discs " + Count<CarolJumpDisc>());
	}

	[Fact]
	public void ProbeMilla()
	{
		var p = Play(FPCharacterID.MILLA); Log("start");
		Game.Run(1, KeyCode.C); Log("shield"); o.WriteLine("shields " + Count<MillaShield>());
		Game.Run(20, KeyCode.C); Log("held");
		Game.Run(1); Log("release"); Game.Run(20); Log("rel20"); o.WriteLine("shields " + Count<MillaShield>());
		Game.Run(30);
		Game.Press(KeyCode.Space); Log("guard"); o.WriteLine("cubes " + Count<MillaMasterCube>() + " cubeE " + p.millaCubeEnergy);
		Game.Run(40); Game.Press(KeyCode.X); Log("super"); o.WriteLine("shields " + Count<MillaShield>()); var sh = Game.Find<MillaShield>(); 
		foreach (var s in UnityEngine.Object.FindObjectsOfType<MillaShield>()) o.WriteLine(" shield super " + s.superShield + " pow " + s.attackPower);
		Game.Run(60); Log("after");
		Game.Press(KeyCode.X); Log("attack"); Game.Run(40); Log("after");
		Game.Run(1, KeyCode.Z); Game.Run(40, KeyCode.Z); Log("float?"); Game.Run(20, KeyCode.Z); Log("float20"); Game.Run(60); Log("after");
		Game.Run(10, KeyCode.DownArrow); Game.Run(1, KeyCode.DownArrow, KeyCode.X); Log("dig"); Game.Run(10, KeyCode.DownArrow); Log("dig10");
	}

	[Fact]
	public void ProbeNeera()
	{
		var p = Play(FPCharacterID.NEERA); Log("start");
		Game.Run(1, KeyCode.C); Log("freeze"); Game.Run(15); Log("f15"); o.WriteLine("freezes " + Count<NeeraFreeze>()); Game.Run(30); Log("after");
		Game.Run(60); p.energy = 100; Game.Run(1, KeyCode.UpArrow); Game.Run(1, KeyCode.UpArrow, KeyCode.C); Log("specialup"); Game.Run(30, KeyCode.UpArrow); Log("su30"); o.WriteLine("proj " + Count<ProjectileBasic>());
		Game.Run(30);
		Game.Run(60); p.energy = 100; Game.Run(1, KeyCode.DownArrow); Game.Run(1, KeyCode.DownArrow, KeyCode.C); Log("specialdown"); Game.Run(30, KeyCode.DownArrow); Log("sd30"); o.WriteLine("walls " + Count<NeeraIceWall>());
		Game.Run(40);
		Game.Run(1, KeyCode.X); Game.Run(60, KeyCode.X); Log("attackhold"); o.WriteLine("proj " + Count<ProjectileBasic>());
		Game.Run(40);
		Game.Press(KeyCode.Z, 8); Log("jump"); Game.Press(KeyCode.Z); Log("double");
		Game.Run(60);
		Game.Run(1, KeyCode.RightArrow, KeyCode.X); Log("fwd"); Game.Run(10, KeyCode.RightArrow); Log("fwd10");
	}

	[Fact]
	public void ProbeLilac()
	{
		var p = Play(FPCharacterID.LILAC); Log("start");
		Game.Press(KeyCode.X); Log("X");
		Game.Run(40); Log("after");
		Game.Run(1, KeyCode.UpArrow, KeyCode.X); Log("upX");
		Game.Run(40); Log("after");
		Game.Run(30, KeyCode.RightArrow); Log("run");
		Game.Run(1, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.X); Log("cyclone");
		Game.Run(90); Log("after");
		Game.Press(KeyCode.Z, 5); Log("jump");
		Game.Run(1, KeyCode.DownArrow, KeyCode.X); Log("divekick");
		Game.Run(30); Log("dk2"); Game.Run(60); Log("after");
		Game.Press(KeyCode.Z, 5); Game.Press(KeyCode.Z); Log("aircyclone");
		Game.Run(120);
		p.energy = 100; Game.Run(1, KeyCode.C); Log("boost"); Game.Run(30, KeyCode.C); Log("boost30"); o.WriteLine("flames " + Count<BoostFlame>());
		Game.Run(1, KeyCode.C); Log("launch"); o.WriteLine("flames " + Count<BoostFlame>());
		Game.Run(10); Log("boosting");
		Game.Run(60); Log("after");
		Game.Run(1, KeyCode.Space); Log("guard"); o.WriteLine("gflash " + Count<GuardFlash>());
		Game.Run(20, KeyCode.Space); Log("blink?");
		Game.Run(5, KeyCode.Space); Log("blink?");
		Game.Run(60); Log("after");
	}
}
