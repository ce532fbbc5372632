using System;
using UnityEngine;

/// <summary>
/// The character prefabs a stage's PlayerSpawnPoint spawns, indexed by FPCharacterID (FPStage.playerList), as
/// the prefab assets would hold them: physics and stats, hit boxes, sounds and voices, the child sprite and
/// the animator controller with the events and attack boxes of its clips.
/// </summary>
public static class Players
{
	static FPPlayer[] prefabs;
	static RuntimeAnimatorController builtWith;

	// Built once per engine run; again after EngineHost.Reset (prefabs destroyed) or a new Scenes.Install
	// (new Carol controllers, which the bike swaps put on the player through FPResources).
	public static FPPlayer[] Prefabs()
	{
		RuntimeAnimatorController carol = Resources.Load("Carol Animator") as RuntimeAnimatorController;
		if (prefabs != null && prefabs[0] != null && builtWith == carol) return prefabs;
		builtWith = carol;
		RuntimeAnimatorController bike = Resources.Load("Carol Bike Animator") as RuntimeAnimatorController;

		prefabs = new FPPlayer[5];
		prefabs[(int)FPCharacterID.LILAC] = Character("Lilac", FPCharacterID.LILAC, LilacController(), true);
		prefabs[(int)FPCharacterID.CAROL] = Character("Carol", FPCharacterID.CAROL, CarolController(carol ?? Build.Controller("Carol Animator")), true);
		prefabs[(int)FPCharacterID.BIKECAROL] = Character("Carol Bike", FPCharacterID.BIKECAROL, BikeController(bike ?? Build.Controller("Carol Bike Animator")), true);
		prefabs[(int)FPCharacterID.MILLA] = Character("Milla", FPCharacterID.MILLA, MillaController(), true);
		prefabs[(int)FPCharacterID.NEERA] = Character("Neera", FPCharacterID.NEERA, NeeraController(), false);

		// The bike: faster, heavier steering, the engine loops; it swaps back to Carol on foot and Carol on
		// foot swaps onto it (ItemFuel, disc warp with the bike item).
		FPPlayer bikeCarol = prefabs[(int)FPCharacterID.BIKECAROL];
		bikeCarol.topSpeed = 9f;
		bikeCarol.acceleration = 0.14f;
		bikeCarol.deceleration = 0.08f;
		bikeCarol.airAceleration = 0.2f;
		bikeCarol.skidDeceleration = 0.4f;
		bikeCarol.hasSpecialItem = true;
		bikeCarol.sfxJump = Build.Clip("sfxBikeJump", 0.3f);
		bikeCarol.sfxSkid = Build.Clip("sfxBikeSkid", 0.3f);
		bikeCarol.sfxIdle = Build.Clip("sfxBikeIdle");
		bikeCarol.sfxMove = Build.Clip("sfxBikeMove");
		bikeCarol.swapCharacter = prefabs[(int)FPCharacterID.CAROL];
		prefabs[(int)FPCharacterID.CAROL].swapCharacter = bikeCarol;
		return prefabs;
	}

	static FPPlayer Character(string name, FPCharacterID id, RuntimeAnimatorController controller, bool hasChildSprite)
	{
		GameObject go = Build.Object(name);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>().runtimeAnimatorController = controller;
		go.AddComponent<ClipCurves>();
		FPPlayer p = go.AddComponent<FPPlayer>();
		p.characterID = id;
		p.faction = "Player";
		// Kept running out of view, so a KO below the stage plays out and restarts it.
		p.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Stages run left to right.
		p.direction = FPDirection.FACING_RIGHT;

		// Speeds in units per frame, as the water code sets them back on leaving the water.
		p.topSpeed = 7.5f;
		p.acceleration = 0.110625f;
		p.deceleration = 0.110625f;
		p.airAceleration = 0.22125f;
		p.skidDeceleration = 0.5f;
		p.skidThreshold = 4f;
		p.gravityStrength = -0.375f;
		p.jumpStrength = 10.5f;
		p.jumpRelease = 4.5f;
		p.climbingSpeed = 3f;
		p.fightStanceTime = 120f;
		p.idlePoses = 3;

		p.healthMax = 7f;
		p.health = 7f;
		p.lives = 2;
		p.extraLifeCost = 100;
		p.crystals = 100;
		p.energy = 100f;
		p.energyRecoverRate = 0.4f;
		p.powerups = new FPPowerup[3];
		p.potions = new int[8];

		// The body is halfWidth 12 by halfHeight 32 (FPBase360's defaults).
		p.hbTouch = Build.Box(-12, 28, 12, -32);
		p.hbHurt = Build.Box(-12, 28, 12, -32);
		p.hbAttack = new FPHitBox();

		if (hasChildSprite) p.childSprite = ChildSprite(name);

		p.sfxJump = Build.Clip("sfxJump", 0.3f);
		p.sfxSkid = Build.Clip("sfxSkid", 0.3f);
		p.sfxHurt = Build.Clip("sfxHurt", 0.3f);
		p.sfxKO = Build.Clip("sfxKO", 0.5f);
		p.sfxLilacBlink = Build.Clip("sfxLilacBlink", 0.3f);
		p.sfxUppercut = Build.Clip("sfxUppercut", 0.3f);
		p.sfxBoostCharge = Build.Clip("sfxBoostCharge", 0.5f);
		p.sfxBoostLaunch = Build.Clip("sfxBoostLaunch", 0.5f);
		p.sfxBigBoostLaunch = Build.Clip("sfxBigBoostLaunch", 0.5f);
		p.sfxBoostRebound = Build.Clip("sfxBoostRebound", 0.3f);
		p.sfxBoostExplosion = Build.Clip("sfxBoostExplosion", 0.5f);
		p.sfxDivekick1 = Build.Clip("sfxDivekick1", 0.3f);
		p.sfxDivekick2 = Build.Clip("sfxDivekick2", 0.3f);
		p.sfxCyclone = Build.Clip("sfxCyclone", 0.5f);
		p.sfxCarolAttack1 = Build.Clip("sfxCarolAttack1", 0.2f);
		p.sfxCarolAttack2 = Build.Clip("sfxCarolAttack2", 0.2f);
		p.sfxCarolAttack3 = Build.Clip("sfxCarolAttack3", 0.2f);
		p.sfxPounce = Build.Clip("sfxPounce", 0.3f);
		p.sfxWallCling = Build.Clip("sfxWallCling", 0.3f);
		p.sfxRolling = Build.Clip("sfxRolling", 0.3f);
		p.sfxMillaShieldSummon = Build.Clip("sfxMillaShieldSummon", 0.3f);
		p.sfxMillaShieldFire = Build.Clip("sfxMillaShieldFire", 0.3f);
		p.sfxMillaSuperShield = Build.Clip("sfxMillaSuperShield", 0.5f);
		p.sfxMillaCubeSpawn = Build.Clip("sfxMillaCubeSpawn", 0.3f);
		p.sfxShieldBlock = Build.Clip("sfxShieldBlock", 0.3f);
		p.sfxShieldHit = Build.Clip("sfxShieldHit", 0.3f);
		p.sfxShieldBreak = Build.Clip("sfxShieldBreak", 0.3f);
		p.sfxIdle = null;
		p.sfxMove = null;

		// Voices: each list has clips, as Action_PlayVoiceArray picks one at random.
		p.vaAttack = Voices(name + " Attack", 3);
		p.vaHardAttack = Voices(name + " HardAttack", 2);
		p.vaSpecialA = Voices(name + " SpecialA", 2);
		p.vaSpecialB = Voices(name + " SpecialB", 2);
		p.vaHit = Voices(name + " Hit", 2);
		p.vaKO = Build.Clip(name + " KO");
		p.vaIdle = Voices(name + " Idle", 2);
		p.vaRevive = Voices(name + " Revive", 2);
		p.vaStart = Voices(name + " Start", 2);
		p.vaItemGet = Voices(name + " ItemGet", 2);
		p.vaClear = Voices(name + " Clear", 2);
		p.vaJackpotClear = Voices(name + " JackpotClear", 1);
		p.vaLowDamageClear = Voices(name + " LowDamageClear", 1);
		p.vaExtra = Voices(name + " Extra", 2);
		p.bgmResults = Build.Clip("bgmResults " + name, 8f);
		p.debrisSprites = Build.BlankSprites(4);

		Build.Prefab(go);
		return p;
	}

	static FPChildSprite ChildSprite(string name)
	{
		GameObject go = Build.Object(name + " Child Sprite");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>().runtimeAnimatorController = Build.Controller(name + " Child");
		FPChildSprite child = go.AddComponent<FPChildSprite>();
		child.zOffset = 1f;
		Build.Prefab(go);
		return child;
	}

	static AudioClip[] Voices(string name, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = Build.Clip(name + " " + (i + 1));
		return clips;
	}

	// ---- controllers: the clips' events and attack boxes ----

	// The attack box is out from `from` to `to` (normalized time) of the state's clip; from 0 to -1 it stays
	// out until the animation changes (FPPlayer.SetPlayerAnimation takes it in).
	static void Attack(RuntimeAnimatorController c, FPHitBox box, float from, float to, params string[] states)
	{
		foreach (string state in states)
		{
			c.AddEvent(state, from, "SetAttackBox", box);
			if (to >= 0) c.AddEvent(state, to, "SetAttackBox", new FPHitBox());
		}
	}

	// Some states are entered by Animator.Play rather than SetPlayerAnimation; their clips keep the box in.
	static void NoAttack(RuntimeAnimatorController c)
	{
		foreach (string state in new[] { "Idle", "FightStance", "Crouching_Loop" })
			c.AddEvent(state, 0, "SetAttackBox", new FPHitBox());
	}

	// A looping clip fires its events on every loop: the stand-in's normalized time goes on past 1.
	public static void Looping(RuntimeAnimatorController c, string state, float time, string method, object parameter)
	{
		for (int loop = 0; loop < 120; loop++) c.AddEvent(state, loop + time, method, parameter);
	}

	static RuntimeAnimatorController Controller(string name)
	{
		RuntimeAnimatorController c = Build.Controller(name);
		c.defaultState = "Idle";
		return c;
	}

	static RuntimeAnimatorController LilacController()
	{
		RuntimeAnimatorController c = Controller("Lilac Animator");
		// Her guard clips end while guardTime is still within the blink window (above 10).
		foreach (string guard in new[] { "Guard", "GuardRun", "GuardAir" })
			c.SetLength(guard, 0.4f);
		NoAttack(c);
		Attack(c, Build.Box(4, 24, 56, -24), 0.1f, 0.7f, "HairWhip1", "HairWhip2", "HairWhip3", "AirAttack", "AirAttack2", "AirAttack3");
		Attack(c, Build.Box(-8, 56, 40, -24), 0.05f, 0.8f, "Uppercut");
		Attack(c, Build.Box(4, 0, 56, -32), 0.1f, 0.7f, "CrouchAttack");
		Attack(c, Build.Box(-36, 28, 36, -32), 0, -1, "Cyclone", "Dragonboost");
		// The blink dash lasts 4 ticks; its clip plays on in the air after it.
		Attack(c, Build.Box(-36, 28, 36, -32), 0, 0.15f, "Blink");
		Attack(c, Build.Box(-16, 0, 28, -44), 0, -1, "Divekick", "Divekick2");
		// The uppercut leaves the ground part way through its swing (Action_SoftJump keeps it moving
		// forward when the clip is "Uppercut").
		c.AddEvent("Uppercut", 0.2f, "Action_SoftJump");
		return c;
	}

	static RuntimeAnimatorController CarolController(RuntimeAnimatorController c)
	{
		c.defaultState = "Idle";
		NoAttack(c);
		string[] strikes = { "Punch1", "Punch2", "Punch3", "AttackUp", "AttackDown", "CrouchAttack", "WildClaw", "WildClawAir" };
		Attack(c, Build.Box(4, 20, 48, -20), 0.1f, 0.7f, "Punch1", "Punch2", "Punch3");
		Attack(c, Build.Box(-8, 56, 36, -16), 0.1f, 0.7f, "AttackUp");
		Attack(c, Build.Box(0, 0, 48, -44), 0.1f, 0.7f, "AttackDown");
		Attack(c, Build.Box(4, 0, 48, -32), 0.1f, 0.7f, "CrouchAttack");
		Attack(c, Build.Box(-24, 24, 44, -32), 0.1f, 0.8f, "WildClaw", "WildClawAir");
		Attack(c, Build.Box(-20, 20, 20, -32), 0, -1, "Rolling");
		foreach (string state in strikes) c.AddEvent(state, 0.05f, "Action_PlaySoundCarolAttack");
		return c;
	}

	static RuntimeAnimatorController BikeController(RuntimeAnimatorController c)
	{
		c.defaultState = "Idle";
		NoAttack(c);
		Attack(c, Build.Box(4, 20, 52, -20), 0.1f, 0.7f, "Punch1", "Punch2", "Punch3");
		Attack(c, Build.Box(-8, 56, 36, -16), 0.1f, 0.7f, "AttackUp");
		Attack(c, Build.Box(-24, 24, 52, -32), 0.1f, 0.8f, "WildClaw", "WildClawAir");
		Attack(c, Build.Box(-20, 20, 20, -32), 0, -1, "Rolling");
		foreach (string state in new[] { "Punch1", "Punch2", "Punch3", "AttackUp", "WildClaw", "WildClawAir" })
			c.AddEvent(state, 0.05f, "Action_PlaySoundCarolAttack");
		// On the bike the special throws the bike itself as the disc (State_Carol_JumpDiscThrow throws
		// none for the bike), at the point Carol's own throw lets go.
		c.AddEvent("Throw", 0.3f, "Action_Carol_BikeThrow");
		return c;
	}

	static RuntimeAnimatorController MillaController()
	{
		RuntimeAnimatorController c = Controller("Milla Animator");
		NoAttack(c);
		Attack(c, Build.Box(4, 24, 48, -24), 0.2f, 0.7f, "Attack1", "Attack2", "Attack3");
		Attack(c, Build.Box(-8, 24, 48, -24), 0.1f, 0.8f, "AirAttack");
		return c;
	}

	static RuntimeAnimatorController NeeraController()
	{
		RuntimeAnimatorController c = Controller("Neera Animator");
		// Her crouch attack waits for the crouch clip to lead into its loop.
		c.SetNext("Crouching", "Crouching_Loop");
		NoAttack(c);
		Attack(c, Build.Box(4, 24, 56, -24), 0.15f, 0.7f, "AttackNeutral", "AirAttackNeutral", "CrouchAttack");
		Attack(c, Build.Box(4, 24, 64, -24), 0.1f, 0.7f, "AttackForward", "AirAttackForward");
		Attack(c, Build.Box(-16, 64, 40, 0), 0.1f, 0.7f, "AttackUp", "AirAttackUp");
		Attack(c, Build.Box(-8, 0, 48, -48), 0.1f, 0.8f, "AttackDown", "AirAttackDown");

		AudioClip sfxFreeze = Build.Clip("sfxNeeraFreeze", 0.5f);
		RuntimeAnimatorController iceShot = Build.Controller("NeeraIceShot");
		RuntimeAnimatorController freezeRay = Build.Controller("NeeraFreezeRay");
		RuntimeAnimatorController iceWall = Build.Controller("NeeraIceWall");
		// Special: the freeze shot forward, the freeze ray up (a burst of rays), the ice walls down.
		c.AddEvent("Freeze", 0.3f, "Action_NeeraFreeze", sfxFreeze);
		c.AddEvent("AirFreeze", 0.3f, "Action_NeeraFreeze", sfxFreeze);
		foreach (string state in new[] { "SpecialUp", "AirSpecialUp" })
			for (float t = 0.2f; t < 0.85f; t += 0.15f) c.AddEvent(state, t, "Action_NeeraFreezeRay", freezeRay);
		c.AddEvent("SpecialDown", 0.3f, "Action_NeeraSlam", iceWall);
		c.AddEvent("AirSpecialDown", 0.3f, "Action_NeeraSlam", iceWall);
		// Holding attack loops the follow-up, a shot every half loop.
		foreach (string state in new[] { "AttackNeutral_Loop", "AirAttackNeutral_Loop", "CrouchAttack_Loop" })
		{
			Looping(c, state, 0.25f, "Action_NeeraProjectile", iceShot);
			Looping(c, state, 0.75f, "Action_NeeraProjectile", iceShot);
		}
		// The forward attack lunges, then brakes.
		foreach (string state in new[] { "AttackForward", "AirAttackForward" })
		{
			c.AddEvent(state, 0.1f, "Action_ForwardDash", 6f);
			c.AddEvent(state, 0.6f, "Action_ForwardDash", 0f);
		}
		return c;
	}

	/// <summary>
	/// Stands in for the curves of the character's clips on FPPlayer.hbAttack: in Unity each attack clip keys
	/// the attack box's edges and enabled flag; here the controller's events set them.
	/// </summary>
	public class ClipCurves : MonoBehaviour
	{
		void SetAttackBox(FPHitBox box)
		{
			GetComponent<FPPlayer>().hbAttack = box;
		}
	}
}
