using UnityEngine;

/// <summary>
/// The animator controllers of the enemies and bosses whose moves act through methods their clips call
/// (animation events: nothing in their code calls these methods): each event sits in the state the code
/// plays for that move, at the point of the clip where the move happens.
/// </summary>
public static class Clips
{
	// The fire clip (replayed for each shot of a burst) lets the laser go.
	public static RuntimeAnimatorController ASCannon()
	{
		RuntimeAnimatorController c = Build.Controller("ASCannon");
		c.AddEvent("AS_shipcannon_fire", 0.3f, "ShootLaser");
		return c;
	}

	// Walking: each step (two a loop) pushes the boss along walkDirection, forward or backing up as it faces,
	// and stops it at the step's end. Flip: it turns to face back over its spawn point as it takes off, spins
	// out rings of flames, and lands with a shockwave, as it does when it drops in (Appear).
	public static RuntimeAnimatorController Lancer()
	{
		RuntimeAnimatorController c = Build.Controller("Lancer");
		foreach (float step in new[] { 0f, 0.5f })
		{
			Players.Looping(c, "Walking", step, "Movement", 1f);
			Players.Looping(c, "Walking", step, "BackMovement", 1f);
			Players.Looping(c, "Walking", step + 0.4f, "Movement", 0f);
			Players.Looping(c, "Walking", step + 0.4f, "BackMovement", 0f);
		}
		c.AddEvent("Flip", 0.05f, "SetDirection");
		c.AddEvent("Flip", 0.3f, "Action_FireSpin", 0f);
		c.AddEvent("Flip", 0.6f, "Action_FireSpin", 30f);
		c.AddEvent("Flip", 0.95f, "Shockwave");
		c.AddEvent("Appear", 0.05f, "Shockwave");
		return c;
	}

	// The first form (Move1) stomps with one foot then the other, each stomp leaving a bomb beside it; the
	// third (Move3) spits acid from the top, left then right, where its warning box stands.
	public static RuntimeAnimatorController MonsterCube()
	{
		RuntimeAnimatorController c = Build.Controller("MonsterCube");
		c.SetLength("Move1", 1);
		Players.Looping(c, "Move1", 0.25f, "Stomp", -64f);
		Players.Looping(c, "Move1", 0.75f, "Stomp", 64f);
		c.SetLength("Move3", 2);
		for (int loop = 0; loop < 120; loop++) c.AddEvent("Move3", loop + 0.5f, "Acid", loop % 2 == 0 ? -64f : 64f);
		return c;
	}

	// The orbiting rocks fly off with each strike (speed by strike, in Action_ThrowRocks): a rock per jab, four
	// with the dash and hook punches, all of them with the air hook and the ground pound's landing. Spikes fall
	// from each spire shot; the summons (Uppercut) and the hooks shake the screen.
	public static RuntimeAnimatorController PlayerBossAskal()
	{
		RuntimeAnimatorController c = Build.Controller("Askal");
		foreach (float jab in new[] { 0.2f, 0.45f, 0.7f }) c.AddEvent("JabCombo", jab, "Action_ThrowRocks", 1);
		c.AddEvent("DashPunch", 0.3f, "Action_ThrowRocks", 4);
		c.AddEvent("HookPunch", 0.2f, "Action_ThrowRocks", 4);
		c.AddEvent("HookPunch", 0.2f, "Action_Shake", 10f);
		c.AddEvent("HookPunchAir", 0.2f, "Action_ThrowRocks", 32);
		c.AddEvent("HookPunchAir", 0.2f, "Action_Shake", 20f);
		c.AddEvent("GroundPound_End", 0, "Action_ThrowRocks", 32);
		c.AddEvent("AirShoot", 0.5f, "Action_Spikes");
		c.AddEvent("Uppercut", 0.3f, "Action_Shake", 10f);
		return c;
	}

	// Carol as a rival plays Carol's own clips: the punch sounds (Action_PlaySoundCarolAttack) and the attack
	// boxes, which Players.ClipCurves puts on hbAttack (the rival needs that component). Its State_WildClaw and
	// State_Kick are empty and no clip needs them.
	public static RuntimeAnimatorController PlayerBossCarol()
	{
		return Players.Prefabs()[(int)FPCharacterID.CAROL].GetComponent<Animator>().runtimeAnimatorController;
	}

	// Shooting: a spread of three blaster shots after the charge. Dual_Ground: the crash (Action_DualCrash) and
	// the skyward shots from either gun, four a loop, until the count is reached. Dual_Air: shots straight down
	// from either gun. Missile: the warning, then the rocket. TopSpeed: the dash starts moving once the wind-up
	// ends (SerpentineCurves, which the boss needs, keys animationFlag).
	public static RuntimeAnimatorController PlayerBossSerpentine()
	{
		RuntimeAnimatorController c = Build.Controller("Serpentine");
		c.AddEvent("Shooting", 0.5f, "Action_FireBlaster", -10f);
		c.AddEvent("Shooting", 0.6f, "Action_FireBlaster", 0f);
		c.AddEvent("Shooting", 0.7f, "Action_FireBlaster", 10f);
		c.AddEvent("Dual_Ground", 0, "Action_DualCrash");
		for (int i = 0; i < 4; i++) Players.Looping(c, "Dual_Ground", 0.125f + i * 0.25f, "Action_FireSkyBullet", i % 2 == 0 ? -24f : 24f);
		for (int i = 0; i < 2; i++) Players.Looping(c, "Dual_Air", 0.25f + i * 0.5f, "Action_FireDownBullet", i % 2 == 0 ? -24f : 24f);
		c.AddEvent("Missile", 0.1f, "Action_RocketWarning");
		c.AddEvent("Missile", 0.6f, "Action_FireRocket");
		c.AddEvent("TopSpeed", 0.2f, "SetAnimationFlag");
		return c;
	}

	/// <summary>
	/// Stands in for the curve of Serpentine's dash clip that keys PlayerBossSerpentine.animationFlag (set from
	/// outside its code, as State_Dash says); here the clip's event sets it.
	/// </summary>
	public class SerpentineCurves : MonoBehaviour
	{
		void SetAnimationFlag()
		{
			GetComponent<PlayerBossSerpentine>().animationFlag = true;
		}
	}
}
