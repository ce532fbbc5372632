using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Hub NPCs and the stage audio in play/'s running stage. The stage holds no NPCs, so the
/// dialog box controller and the NPCs are added to it as a hub scene would hold them, on the low ground
/// near the spawn point (160, -568).
/// </summary>
public class NpcAudioTests
{
	static FPPlayer Playing()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	static GameObject Sprite(string name)
	{
		GameObject go = Build.Object(name);
		go.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();
		return go;
	}

	static MenuText TextPrefab(string name)
	{
		GameObject go = Build.Object(name);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>();
		MenuText text = go.AddComponent<MenuText>();
		text.paragraph = new[] { "" };
		return Build.Prefab(text);
	}

	// The dialog box controller: the box (its name, then its text), arrow, button prompt and talk bubble.
	static NPCController Controller()
	{
		GameObject box = Sprite("Dialog Box");
		Build.Text("Name", box.transform, "");
		Build.Text("Text", box.transform, "");
		GameObject prompt = Build.Object("Button Prompt");
		prompt.AddComponent<MeshRenderer>();
		prompt.AddComponent<TextMesh>();
		GameObject button = Sprite("Button");
		FPHudDigit digit = button.AddComponent<FPHudDigit>();
		digit.digitFrames = Build.BlankSprites(2);

		GameObject go = Build.Object("NPC Controller");
		NPCController controller = go.AddComponent<NPCController>();
		controller.pfDialogBox = Build.Prefab(box);
		controller.pfName = TextPrefab("Name Text");
		controller.pfText = TextPrefab("Button Text");
		controller.pfArrow = Build.Prefab(Sprite("Arrow"));
		controller.pfButton = Build.Prefab(digit);
		controller.pfButtonPrompt = Build.Prefab(prompt);
		controller.pfTalkBubble = Build.Prefab(Sprite("Talk Bubble"));
		Build.Done(go);
		return controller;
	}

	// An NPC standing on the low ground at x with one dialog of these lines, a voice on the first.
	static FPHubNPC Npc(string name, float x, params string[] lines)
	{
		GameObject go = Build.Object(name, x, StageScene.LowGround + 24);
		FPHubNPC npc = Build.Sprite<FPHubNPC>(go);
		go.GetComponent<SpriteRenderer>().sprite = Build.BlankSprite(24, 48);
		npc.halfWidth = 12;
		npc.halfHeight = 24;
		npc.NPCName = name;
		npc.NPCType = NPCType.AVERAGE;
		npc.canTalk = true;
		FPHubNPC.NPCDialog dialog = new FPHubNPC.NPCDialog();
		dialog.text = lines;
		dialog.sound = new AudioClip[lines.Length];
		dialog.sound[0] = Build.Clip(name + " Voice");
		dialog.pose = new int[lines.Length];
		npc.dialog = new[] { dialog };
		npc.talkBubble = Build.Prefab(Sprite("Bubble"));
		npc.walkRange = new FPHitBox();
		npc.walkRange.left = -50;
		npc.walkRange.right = 50;
		Build.Done(go);
		return npc;
	}

	static string[] BoxTexts(NPCController controller)
	{
		return controller.dialogBox.GetComponentsInChildren<TextMesh>().Select(t => t.text).ToArray();
	}

	static int Bubbles()
	{
		return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "Bubble(Clone)");
	}

	static AudioSource Channel(int i)
	{
		return GameObject.Find("Stage Audio").GetComponentsInChildren<AudioSource>()[i];
	}

	// ---- Hub NPC talk ----

	// Beside an NPC the player is offered "Talk"; up holds the player, walks them to 60 units off and
	// opens the box with the NPC's name and first line, wrapped at 32, and its voice. Confirm shows the
	// next line; confirm on the last closes the box and gives the player back.
	[Fact]
	public void UpBesideAnNpcOpensItsDialogAndConfirmPagesThroughToTheEnd()
	{
		FPPlayer player = Playing();
		NPCController controller = Controller();
		FPHubNPC npc = Npc("Mayor", 200, "Welcome, traveller, to our little town by the sea!", "Goodbye.");
		npc.NPCTalking = false;
		Game.Run(3);
		Assert.Equal("Talk", player.buttonPromptAction);
		Assert.Equal("Talk", controller.buttonPrompt.GetComponent<TextMesh>().text);

		Game.Run(2, KeyCode.UpArrow);
		Assert.Equal("State_Ball", player.state.Method.Name);
		Game.Run(20);
		Assert.Equal(1, controller.dialogBox.transform.localScale.x);
		Assert.Equal(new[] { "Mayor", "Welcome, traveller, to our\nlittle town by the sea!" }, BoxTexts(controller));
		Assert.True(npc.GetComponentInChildren<AudioSource>().isPlaying);
		Assert.InRange(npc.position.x - player.position.x, 60, 63);
		Assert.Equal("Chat", player.currentAnimation);

		Game.Press(KeyCode.Z, 5);
		Assert.Equal(new[] { "Mayor", "Goodbye." }, BoxTexts(controller));
		Assert.Equal("State_Ball", player.state.Method.Name);
		Game.Press(KeyCode.Z, 20);
		Assert.Equal(0, controller.dialogBox.transform.localScale.x);
		Assert.Equal("State_Ground", player.state.Method.Name);
	}

	// Further than 100 away, off the ground, or beside an NPC whose talking is off, there is no prompt
	// and up opens nothing.
	[Theory]
	[InlineData(320, false, true)]
	[InlineData(200, true, true)]
	[InlineData(200, false, false)]
	public void NoTalkWhenFarOrInTheAirOrTalkingIsOff(float x, bool jumping, bool canTalk)
	{
		FPPlayer player = Playing();
		NPCController controller = Controller();
		FPHubNPC npc = Npc("Mayor", x, "Hello.");
		npc.NPCTalking = false;
		npc.canTalk = canTalk;
		Game.Run(1);
		if (jumping) Game.Press(KeyCode.Z, 2);
		Game.Run(2, KeyCode.UpArrow);
		Assert.True(npc.gameObject.activeSelf);
		Assert.Equal(!jumping, player.onGround);
		Assert.NotEqual("Talk", player.buttonPromptAction);
		Assert.NotEqual("State_Ball", player.state.Method.Name);
		Assert.Equal("State_Default", controller.state.Method.Name);
	}

	// ---- NPC idle chats and wandering ----

	// Two NPCs 50-100 apart whose cooldown has run out turn to each other and chat under talk bubbles
	// for 200 ticks, then go back to their day until the cooldown has run again.
	[Fact]
	public void NearbyNpcsChatUnderTalkBubblesThenCoolDown()
	{
		Playing();
		Controller();
		FPHubNPC left = Npc("Left", 220, "Hi.");
		FPHubNPC right = Npc("Right", 300, "Hi.");
		left.NPCTalkCooldown = right.NPCTalkCooldown = 2;
		Game.Until(() => left.state?.Method.Name == "State_NPCTalk", 20);
		Assert.Equal("State_NPCTalk", right.state.Method.Name);
		Assert.Equal(FPDirection.FACING_RIGHT, left.direction);
		Assert.Equal(FPDirection.FACING_LEFT, right.direction);
		Assert.Equal(2, Bubbles());

		left.NPCTalkCooldown = right.NPCTalkCooldown = 300;
		Game.Run(190);
		Assert.Equal(2, Bubbles());
		Game.Run(20);
		Assert.Equal(0, Bubbles());
		Assert.Equal("State_Default", left.state.Method.Name);
		Game.Run(100);
		Assert.Equal("State_Default", left.state.Method.Name);
	}

	// With an idle time set, an NPC walks about, turning at the edges of its walk range.
	[Fact]
	public void NpcWandersWithinItsWalkRange()
	{
		Playing();
		FPHubNPC npc = Npc("Walker", 900, "Hi.");
		npc.idleTime = 30;
		npc.walkTime = 120;
		npc.NPCTalking = false;
		float least = 900, most = 900;
		for (int i = 0; i < 300; i++)
		{
			Game.Run(1);
			least = Mathf.Min(least, npc.position.x);
			most = Mathf.Max(most, npc.position.x);
		}
		Assert.True(most - least > 50, least + " to " + most);
		Assert.True(least > 900 - 50 - 30 && most < 900 + 50 + 30, least + " to " + most);
	}

	// ---- Audio ----

	// A jingle holds the stage music while it plays; when it ends the music goes on.
	[Fact]
	public void JingleHoldsTheMusicWhichGoesOnWhenItEnds()
	{
		Playing();
		AudioSource music = Channel(0), jingle = Channel(4);
		Assert.True(music.isPlaying);
		Game.Run(30);
		float at = music.time;

		FPAudio.PlayJingle(FPAudio.JINGLE_1UP);
		Game.Run(60);
		Assert.True(jingle.isPlaying);
		Assert.Equal("1up Jingle", jingle.clip.name);
		Assert.False(music.isPlaying);
		Assert.Equal(at, music.time, 3);

		Game.Until(() => !jingle.isPlaying, 150);
		Game.Run(1);
		Assert.True(music.isPlaying);
		Assert.Equal(0, FPAudio.currentJingle);
	}

	// A fade lowers the music from the saved volume until it stops; the next track plays at full volume.
	[Fact]
	public void FadedMusicStopsAndTheNextTrackPlaysAtFullVolume()
	{
		Playing();
		AudioSource music = Channel(0);
		FPSaveManager.volumeMusic = 0.4f;
		FPAudio.FadeMusic(0.05f);
		Game.Run(11);
		Assert.Equal(0.2f, music.volume, 3);
		Assert.True(music.isPlaying);
		Game.Run(12);
		Assert.False(music.isPlaying);

		FPAudio.PlayMusic(FPAudio.BGM_BOSS);
		Game.Run(1);
		Assert.True(music.isPlaying);
		Assert.Equal("Boss BGM", music.clip.name);
		Assert.Equal(0.4f, music.volume, 3);
	}
}
