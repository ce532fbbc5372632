/*
 * Templates builds each pool object with Make, fills the fields its class reads, and finishes it
 * with Place or Hide, and that choice decides whether the object gets Template. Template's Start
 * looks at FPStage.objectsRegistered, so one component both hides the template placed in the scene
 * and leaves later copies shown. Several templates take fields or clips from one built before
 * them: the junk cube, the petal, the fake star card and the boost flame trail. So their order
 * inside Templates matters. BoostExplosionClip is reached only through the animation event that
 * Templates adds by name.
 */
using UnityEngine;

/// <summary>
/// The pool templates a stage holds: one placed object for every class that stage objects create through
/// FPStage.CreateStageObject. Each registers its type with its pool size in Start and hides itself, and FPStage
/// copies it into the pool; a class that stays shown after registering is hidden by Template, as its hidden
/// template in the scene would be.
/// </summary>
public static class Effects
{
	// Hides a template whose class stays shown after registering. Only in the scene's first frame, so a pool
	// copy (which carries this too) stays shown when it is handed out later.
	class Template : MonoBehaviour
	{
		void Start()
		{
			// If a template is placed after objectsRegistered has already been set, this check
			// lets it through and it stays shown.
			if (!FPStage.objectsRegistered)
				gameObject.SetActive(false);
		}
	}

	// The end of the boost explosion's clip sets animationFinished, as the clip's curve on that field does.
	class BoostExplosionClip : MonoBehaviour
	{
		/// <summary>
		/// The animation event added in Templates calls this method by its name, "ClipEnd".
		/// Renaming the method means changing that string as well.
		/// </summary>
		void ClipEnd()
		{
			GetComponent<BoostExplosion>().animationFinished = true;
		}
	}

	/// <summary>
	/// Order matters in this method. junkDebris is built before junkCube, which points at it.
	/// crystal comes before petal, which reuses its get sound. starCard comes before fakeCard, and
	/// flame before trail, for the same reason.
	/// </summary>
	public static void Templates()
	{
		// Effects that hide themselves.
		Explosion explosion = Make<Explosion>();
		explosion.hbTouch = Box(24, 24);
		Place(explosion);
		Place(Make<Sparkle>());
		Place(Make<HitBlock>());
		Place(Make<HitSpark>());
		Place(Make<SmokeBlast>());
		Place(Make<Splash>());
		Place(Make<Ember>());
		Place(Make<Heart>());
		Place(Make<ShieldHit>());
		Place(Make<CrystalBonus>());
		Place(Make<Spark>());
		Place(Make<Shade>());
		Place(Make<GuardFlash>());
		Place(Make<Glass>());
		Place(Make<Dust>());
		Place(Make<TinySplash>());
		Place(Make<IceFloor>());
		Place(Make<WhiteBurst>());
		Place(Make<FallingLeaf>());
		Place(Make<InvincibilityStar>());
		Place(Make<ShieldOrb>());
		Place(Make<SpeedGateTag>());

		Debris debris = Make<Debris>();
		debris.sfxDebris = Build.Clip("Debris");
		Place(debris);

		// LinePulse skips Make. It gets a LineRenderer and no SpriteRenderer, blank sprite or
		// MatDefault material, and Place receives the LinePulse component.
		GameObject go = Build.Object("LinePulse");
		go.AddComponent<LineRenderer>();
		Place(go.AddComponent<LinePulse>());

		ArenaTeleportBeam beam = Make<ArenaTeleportBeam>();
		beam.sprites = Build.BlankSprites(2);
		beam.sfxSpawn = Build.Clip("ArenaTeleport");
		Place(beam);

		ASCannonLaser laser = Make<ASCannonLaser>();
		laser.speed = 10;
		// These edges run from x 0 to 100 and from y 8 down to -8. That makes a 100 by 16 box that
		// starts at the object and reaches forward, not one centred on it. The charge beam uses
		// the same shape.
		laser.hbTouch = Build.Box(0, 8, 100, -8);
		Place(laser);

		DelaySpark delaySpark = Make<DelaySpark>();
		delaySpark.launchDelay = 60;
		delaySpark.launchSpeed = 4;
		delaySpark.hbTouch = Box(12, 12);
		delaySpark.childAnimator = Build.Controller("DelaySparkBullet");
		delaySpark.soundRange = 64;
		delaySpark.sfxShoot = Build.Clip("DelaySparkShoot");
		delaySpark.sfxExplode = Build.Clip("DelaySparkExplode");
		Place(delaySpark);

		KakuganMine mine = Make<KakuganMine>();
		mine.hbDetect = Box(128, 128);
		mine.hbTouch = Box(16, 16);
		mine.turnSpeed = 3;
		mine.maxSpeed = 6;
		mine.soundRange = 64;
		mine.sfxTrigger = Build.Clip("MineTrigger");
		mine.sfxBeep = Build.Clip("MineBeep", 0.1f);
		mine.sfxExplode = Build.Clip("MineExplode");
		Place(mine);

		BigExplosion bigExplosion = Make<BigExplosion>();
		bigExplosion.hbTouch = Box(48, 48);
		// shrapnelFrames and shrapnel both have six entries, and child i shows frame i. Change
		// both counts together, or the loop indexes past the frames.
		bigExplosion.shrapnelFrames = Build.BlankSprites(6);
		bigExplosion.shrapnel = new FPChildSprite[6];
		for (int i = 0; i < bigExplosion.shrapnel.Length; i++)
		{
			// Each shrapnel piece is a child of the explosion, gets the explosion as its
			// parentObject, and is finished with the explosion's hierarchy.
			bigExplosion.shrapnel[i] = ChildSprite("Shrapnel", bigExplosion.transform);
			bigExplosion.shrapnel[i].parentObject = bigExplosion;
			bigExplosion.shrapnel[i].GetComponent<SpriteRenderer>().sprite = bigExplosion.shrapnelFrames[i];
			Build.Done(bigExplosion.shrapnel[i].gameObject);
		}
		// The particle has a null parent, so it is a separate prefab rather than a child of the
		// explosion.
		bigExplosion.pfParticle = ChildSprite("Explosion Particle", null);
		Build.Prefab(bigExplosion.pfParticle);
		Place(bigExplosion);

		SAJunkCubeDebris junkDebris = Make<SAJunkCubeDebris>();
		junkDebris.hbTouch = Box(8, 8);
		junkDebris.halfWidth = 8;
		junkDebris.halfHeight = 8;
		Place(junkDebris);

		// A junk cube is a solid block that carries what stands on it.
		SAJunkCube junkCube = Make<SAJunkCube>();
		junkCube.gameObject.tag = "Terrain Solid";
		// The 32 by 32 collider is twice halfWidth and halfHeight of 16, so change these values
		// together.
		junkCube.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(32, 32);
		junkCube.halfWidth = 16;
		junkCube.halfHeight = 16;
		// The cube points at the debris template placed just above, not at a copy made for it.
		junkCube.debris = junkDebris;
		junkCube.debrisSprites = Build.BlankSprites(4);
		Place(junkCube);

		ItemCore core = Make<ItemCore>();
		core.magnetRange = new Vector2(100, 80);
		core.sfxCoreGet = Build.Clip("CoreGet");
		core.sfxCoreBlink = Build.Clip("CoreBlink");
		Place(core);

		// Objects that stay shown after registering.
		ItemCrystal crystal = Make<ItemCrystal>();
		crystal.magnetRange = new Vector2(100, 80);
		crystal.sfxCrystalGet = Build.Clip("CrystalGet");
		Hide(crystal);

		ItemPetal petal = Make<ItemPetal>();
		petal.petalFrames = Build.BlankSprites(4);
		petal.magnetRange = new Vector2(100, 80);
		petal.sfxPetalGet1 = Build.Clip("PetalGet1");
		petal.sfxPetalGet2 = Build.Clip("PetalGet2");
		// pfCrystal is a separate prefab built straight with Build.Sprite, outside Make and Hide.
		// It gets no Template and no MatDefault material. It copies the placed crystal's magnet
		// range and reuses its get sound.
		go = Build.Object("Crystal");
		ItemCrystal pfCrystal = Build.Sprite<ItemCrystal>(go);
		pfCrystal.magnetRange = new Vector2(100, 80);
		pfCrystal.sfxCrystalGet = crystal.sfxCrystalGet;
		petal.pfCrystal = Build.Prefab(pfCrystal);
		Hide(petal);

		// FindObjectOfType returns null when the scene has no FPHudMaster yet. In that case the
		// star cards keep a null stageHud until Hud.StageHud fills in any null stageHud on the
		// star cards it finds.
		FPHudMaster stageHud = Object.FindObjectOfType<FPHudMaster>();
		ItemStarCard starCard = Make<ItemStarCard>();
		starCard.stageHud = stageHud;
		// Each call to Hud.ResultsMenu builds a new prefab. This one belongs to the star card
		// template alone.
		starCard.resultsMenu = Hud.ResultsMenu();
		starCard.sfxCardGet = Build.Clip("CardGet");
		Hide(starCard);

		ItemFakeStarCard fakeCard = Make<ItemFakeStarCard>();
		fakeCard.stageHud = stageHud;
		fakeCard.replaceWithRealCard = new FPCharacterID[0];
		fakeCard.sfxCardGet = starCard.sfxCardGet;
		fakeCard.sfxVanish = Build.Clip("CardVanish");
		fakeCard.sfxAlarm = Build.Clip("Alarm");
		Hide(fakeCard);

		ProjectileBasic projectile = Make<ProjectileBasic>();
		projectile.animatorController = Build.Controller("Projectile");
		projectile.explodeType = FPExplodeType.WHITEBURST;
		// A shot bursts after two seconds rather than flying on for good.
		projectile.explodeTimer = 120;
		// Shots launched upward (turrets' lobs, Neera's ice walls) arc down as the other lobbed shots do.
		projectile.gravityStrength = -0.3f;
		projectile.destroyOnHit = true;
		projectile.hbTouch = Box(8, 8);
		projectile.soundRange = 64;
		projectile.sfxExplode = Build.Clip("ProjectileExplode");
		Hide(projectile);

		ProjectileRocket rocket = Make<ProjectileRocket>();
		rocket.animatorController = Build.Controller("Rocket");
		rocket.explodeType = FPExplodeType.EXPLOSION;
		rocket.explodeTimer = 180;
		rocket.acceleration = 0.2f;
		rocket.topSpeed = 8;
		rocket.targetTrackSpeed = 2;
		rocket.hbTouch = Box(12, 6);
		rocket.soundRange = 64;
		rocket.sfxLaunch = Build.Clip("RocketLaunch");
		rocket.sfxExplode = Build.Clip("RocketExplode");
		Hide(rocket);

		PellerBomb pellerBomb = Make<PellerBomb>();
		pellerBomb.explodeType = FPExplodeType.EXPLOSION;
		pellerBomb.gravityStrength = -0.3f;
		pellerBomb.hbTouch = Box(10, 10);
		pellerBomb.halfWidth = 8;
		pellerBomb.halfHeight = 8;
		pellerBomb.soundRange = 64;
		pellerBomb.sfxBounce = Build.Clip("BombBounce", 0.2f);
		pellerBomb.sfxExplode = new[] { Build.Clip("BombExplode1"), Build.Clip("BombExplode2") };
		Hide(pellerBomb);

		AcidBall acidBall = Make<AcidBall>();
		acidBall.faction = "Enemy";
		acidBall.gravityStrength = -0.3f;
		acidBall.hbTouch = Box(10, 10);
		acidBall.halfWidth = 8;
		acidBall.halfHeight = 8;
		acidBall.soundRange = 64;
		acidBall.sfxExplode = Build.Clip("AcidExplode");
		Hide(acidBall);

		BubblorbiterOrb orb = Make<BubblorbiterOrb>();
		orb.hbTouch = Box(12, 12);
		orb.debrisSprite = Build.BlankSprite();
		orb.sfxExplode = new[] { Build.Clip("BubblePop1"), Build.Clip("BubblePop2") };
		Hide(orb);

		StingerBomb stingerBomb = Make<StingerBomb>();
		stingerBomb.gravityStrength = -0.3f;
		stingerBomb.hbTouch = Box(8, 8);
		stingerBomb.chargeSprite = ChildSprite("Stinger Charge", null);
		Build.Prefab(stingerBomb.chargeSprite);
		stingerBomb.soundRange = 64;
		stingerBomb.sfxHitGround = Build.Clip("StingerLand");
		stingerBomb.sfxCountdown = Build.Clip("StingerCountdown");
		stingerBomb.sfxExplode = Build.Clip("StingerExplode");
		Hide(stingerBomb);

		ChargeBeam chargeBeam = Make<ChargeBeam>();
		chargeBeam.speed = 10;
		chargeBeam.hbTouch = Build.Box(0, 8, 100, -8);
		chargeBeam.sfxBeam = Build.Clip("ChargeBeam");
		Hide(chargeBeam);

		// Warning is built with Build.Sprite rather than Make, so the blank sprite and MatDefault
		// material that Make sets are not applied here.
		go = Build.Object("Warning");
		Warning warning = Build.Sprite<Warning>(go);
		// The back sprite is a 1 by 1 child at the warning's origin, finished before the warning
		// itself.
		GameObject back = Build.Object("Warning Back", 0, 0, go.transform);
		warning.backSprite = back.AddComponent<SpriteRenderer>();
		warning.backSprite.sprite = Build.BlankSprite(1, 1);
		Build.Done(back);
		warning.warningBoxIcon = Build.BlankSprite();
		warning.warningBoxSize = new Vector2(64, 64);
		Hide(warning);

		CocoonSegment segment = Make<CocoonSegment>();
		segment.hbWeakpoint = Box(14, 14);
		segment.destroyedSprite = Build.BlankSprite();
		segment.debrisSprites = Build.BlankSprites(4);
		segment.sfxHit = Build.Clip("CocoonHit");
		segment.sfxKO = Build.Clip("CocoonKO");
		segment.sfxExplode = Build.Clip("CocoonExplode");
		Hide(segment);

		RGSnowball snowball = Make<RGSnowball>();
		snowball.hbTouch = Box(24, 24);
		snowball.snowDebris = Build.BlankSprite(8, 8);
		snowball.snowDebrisLarge = Build.BlankSprite();
		snowball.sfxBreak = Build.Clip("SnowBreak");
		Hide(snowball);

		MacerBall macerBall = Make<MacerBall>();
		macerBall.hbBlock = Box(16, 16);
		Hide(macerBall);

		WarheadExplosion warhead = Make<WarheadExplosion>();
		warhead.hbTouch = Box(48, 48);
		Hide(warhead);

		Hide(Make<BossAlertBar>());
		Hide(Make<BossAlertText>());

		// The players' and bosses' attacks.
		MillaShield shield = Make<MillaShield>();
		shield.hbAttack = Box(16, 24);
		shield.hbBlock = Box(20, 28);
		shield.sfxBlock = Build.Clip("ShieldBlock");
		Hide(shield);

		MillaCube cube = Make<MillaCube>();
		cube.hbTouch = Box(20, 20);
		Hide(cube);

		Hide(Make<MillaMasterCube>());

		NeeraFreeze freeze = Make<NeeraFreeze>();
		freeze.hbTouch = Box(12, 12);
		Hide(freeze);

		NeeraIceWall iceWall = Make<NeeraIceWall>();
		iceWall.hbTouch = Box(16, 32);
		Hide(iceWall);

		SmallShockwave shockwave = Make<SmallShockwave>();
		shockwave.hbTouch = Box(16, 16);
		Hide(shockwave);

		CarolJumpDisc disc = Make<CarolJumpDisc>();
		disc.travelSpeed = 12;
		disc.travelTime = 20;
		disc.hangTime = 30;
		disc.hbTouch = Box(16, 16);
		// The disc is the only player attack here given attackPower, attackHitStun and
		// attackEnemyInvTime; the others keep whatever their classes start with.
		disc.attackPower = 3;
		disc.attackHitStun = 4;
		disc.attackEnemyInvTime = 10;
		disc.halfWidth = 12;
		disc.halfHeight = 12;
		disc.soundRange = 64;
		disc.sfxExplode = Build.Clip("DiscExplode");
		Hide(disc);

		CarolSpin spin = Make<CarolSpin>();
		spin.rotationSpeed = 20;
		Hide(spin);

		BoostFlame flame = Make<BoostFlame>();
		flame.defaultSprite = Build.BlankSprite();
		flame.chargedSprite = Build.BlankSprite();
		Hide(flame);

		BoostFlameTrail trail = Make<BoostFlameTrail>();
		trail.duration = 30;
		// The trail reuses the flame's two sprites, so it must come after the flame.
		trail.defaultSprite = flame.defaultSprite;
		trail.chargedSprite = flame.chargedSprite;
		Hide(trail);

		BoostFireball fireball = Make<BoostFireball>();
		fireball.hbTouch = Box(12, 12);
		fireball.attackPower = 3;
		fireball.sfxExplode = Build.Clip("FireballExplode");
		Hide(fireball);

		BoostExplosion boostExplosion = Make<BoostExplosion>();
		boostExplosion.hbAttack = Box(64, 64);
		boostExplosion.attackPower = 5;
		boostExplosion.gameObject.AddComponent<BoostExplosionClip>();
		// This relies on the Animator that Make set up through Build.Sprite. Unity calls an
		// animation event's method on components of the Animator's own GameObject, which is why
		// BoostExplosionClip sits on this object.
		boostExplosion.GetComponent<Animator>().runtimeAnimatorController.AddEvent("BoostExplosion", 1, "ClipEnd");
		Hide(boostExplosion);
	}

	// A template object: sprite, animator and the class, built inactive until Place or Hide.
	static T Make<T>() where T : Component
	{
		// The object is named after the class, so each template's name matches its type name.
		T obj = Build.Sprite<T>(Build.Object(typeof(T).Name));
		SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = Build.BlankSprite();
		// Every template made here gets the material loaded from Resources under the name
		// "MatDefault"; if that asset is missing, Resources.Load returns null.
		spriteRenderer.material = Resources.Load<Material>("MatDefault");
		return obj;
	}

	// Places a template whose class hides itself once registered.
	static T Place<T>(T obj) where T : Component
	{
		// No Template is added here. A class that does not hide itself after registering would
		// stay visible if it were placed this way.
		Build.Done(obj.gameObject);
		return obj;
	}

	// Places a template whose class stays shown, with Template to hide it.
	static T Hide<T>(T obj) where T : Component
	{
		obj.gameObject.AddComponent<Template>();
		Build.Done(obj.gameObject);
		return obj;
	}

	// A child sprite (inactive until Done or Prefab).
	static FPChildSprite ChildSprite(string name, Transform parent)
	{
		// A null parent makes a root object; pfParticle and the stinger's chargeSprite use this to
		// become prefabs of their own.
		GameObject go = Build.Object(name, 0, 0, parent);
		go.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite(4, 4);
		return go.AddComponent<FPChildSprite>();
	}

	// An enabled hit box halfWidth by halfHeight around the centre, or with the given edges.
	static FPHitBox Box(float halfWidth, float halfHeight)
	{
		// Box(12, 6), as used for the rocket, gives the edges -12, 6, 12, -6: a 24 by 12 box
		// centred on the object.
		return Build.Box(-halfWidth, halfHeight, halfWidth, -halfHeight);
	}
}
