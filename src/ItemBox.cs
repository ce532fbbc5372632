/*
 * An item box that runs one state method per frame through the `state` delegate. The states are
 * idle, an optional bomb countdown, open and done. While idle or counting down, it tests its solid
 * hitbox against players and a fixed list of attack objects, and may first rewrite its `itemType`
 * from the powerups a player has active. Any overlap calls `BoxHit`, which plays the opening
 * animation and sound and moves to `State_Open`. That state releases the contents and hands over
 * to `State_Done`, which handles shaking, the delayed shield grant and the return to range-based
 * activation. `targetObject` carries whoever caused the hit into the shield and invincibility
 * code, which read it as an `FPPlayer`.
 */
using System;
using UnityEngine;

public class ItemBox : FPBaseObject
{
	/// <summary>
	/// Assigned in `Start` from `FPStage.RegisterObjectType` and copied into `objectID`; each
	/// instance's `Start` writes the same static value.
	/// </summary>
	public static int classID;

	[Header("Item Box Settings")]
	public FPItemBoxTypes itemType;
	/// <summary>
	/// When set, the first idle pass that reaches the shield branch swaps `itemType` to the shield
	/// for the first charm found on that player and then clears this flag, even if no charm
	/// matched, so the swap is tried only once.
	/// </summary>
	public bool isShield;

	[HideInInspector]
	public FPHitBox hbAttack;

	/// <summary>
	/// May be null; when present it defines `hbSolid`'s bounds, and it is disabled as soon as the
	/// box is opened.
	/// </summary>
	private BoxCollider2D boxCollider;
	private bool animationSet;
	/// <summary>
	/// Current state method, called once per frame by `Update`; a null value leaves the box inert.
	/// </summary>
	private FPObjectState state;
	private FPPlayer playerClassRef;
	private Animator animator;

	[HideInInspector]
	public FPHitBox hbSolid;
	/// <summary>
	/// Reset to 0 by `BoxHit`. `State_Open` uses it for the petal delay, and `State_Done` counts it
	/// up to 30 for shields, then parks it at 300 so the shield is granted once.
	/// </summary>
	private float timer;
	/// <summary>
	/// Shared by three uses: the 0–8 sparkle cycle while idle, the 0–2 bomb countdown, and a reset
	/// in `Action_Bomb`.
	/// </summary>
	private float effectTimer;

	[HideInInspector]
	public FPBaseObject targetObject;

	/// <summary>
	/// `originX` and `originY` are the rest position recorded by `Action_CrystalRing`; `State_Done`
	/// jitters `position` around it while `shakeTimer` is positive.
	/// </summary>
	private float originX;
	private float originY;
	/// <summary>
	/// Counts down in `State_Done`; the jitter range is ±half its value, so a start of 15 gives up
	/// to ±7.5 units and shrinks toward zero.
	/// </summary>
	private float shakeTimer;

	[Header("Sfx Settings")]
	public AudioClip sfxItemBoxGet;
	public AudioClip sfxGlass;
	/// <summary>
	/// Indexed by the player's `shieldID` in `State_Done`, so it needs an entry at every `shieldID`
	/// value that switch can assign.
	/// </summary>
	public AudioClip[] sfxShield;
	public AudioClip sfxBombActivate;
	public AudioClip sfxExplode;
	public AudioClip[] sfxExplodeChain;

	public AudioClip bgmPowerup;

	[Header("Debris Sprites")]
	public Sprite debrisSprites;

	private void Start()
	{
		// Idle is the entry state; nothing else sets it.
		state = State_Idle;
		
		boxCollider = GetComponent<BoxCollider2D>();
		
		if (boxCollider != null)
		{
			// The solid box is the collider's bounds grown by 4 units on every side and shifted by
			// the collider offset. For example, a 32×32 collider at offset 0 gives left −20, right
			// 20, top 20, bottom −20.
			hbSolid.left = boxCollider.size.x * -0.5f - 4 + boxCollider.offset.x;
			hbSolid.top = boxCollider.size.y * 0.5f + 4 + boxCollider.offset.y;
			hbSolid.right = boxCollider.size.x * 0.5f + 4 + boxCollider.offset.x;
			hbSolid.bottom = boxCollider.size.y * -0.5f - 4 + boxCollider.offset.y;
		}
		else
		{
			// Fallback when no `BoxCollider2D` exists: 40 units wide, reaching 16 up and 24 down
			// from the origin.
			hbSolid.left = -20;
			hbSolid.top = 16;
			hbSolid.right = 20;
			hbSolid.bottom = -24;
		}
		
		hbSolid.enabled = true;
		
		animator = GetComponent<Animator>();
		
		base.Start();
		// The id returned by the stage is stored both statically and on this instance as
		// `objectID`.
		classID = FPStage.RegisterObjectType(base.gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		if (state != null) { state(); }
	}

	/// <summary>
	/// Called only from `State_Idle` and `State_Countdown`, so an opened box stops reacting. Every
	/// hitter class is scanned in full; if several overlap in the same call, `BoxHit` runs once per
	/// overlap, replaying the open animation and sound. `targetObject` ends up as the last one that
	/// sets it.
	/// </summary>
	private void InteractWithObjects()
	{
		// A null iterator makes `FPStage.ForEach` start from the first object of the class, which
		// is why it is reset before each later loop.
		FPBaseObject iterator = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref iterator))
		{
			FPPlayer p = (FPPlayer)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, p.hbAttack))
			{
				// Holds the player in hit stun for at least 4 without shortening a longer stun
				// already in progress.
				p.hitStun = Mathf.Max(p.hitStun, 4);
				// The spark sits two-thirds of the way from the hitter toward the box, ±20 units.
				// For example, a player at x=0 and the box at x=30 gives (0+60)/3 = 20 before
				// jitter.
				FPStage.CreateStageObject(HitSpark.classID, (p.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-20f, 20f),
					(p.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-20f, 20f));
				BoxHit();
				
				targetObject = p;
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(BoostExplosion.classID, ref iterator))
		{
			BoostExplosion be = (BoostExplosion)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, be.hbAttack))
			{
				FPStage.CreateStageObject(HitSpark.classID, (be.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-20f, 20f),
					(be.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-20f, 20f));
				BoxHit();
				
				// The explosion itself is not a player, so credit goes to its `parentObject`.
				targetObject = be.parentObject;
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(Explosion.classID, ref iterator))
		{
			Explosion eo = (Explosion)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, eo.hbTouch))
			{
				// Plain explosions open the box without setting `targetObject` or making a spark.
				BoxHit();
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(BigExplosion.classID, ref iterator))
		{
			BigExplosion be = (BigExplosion)iterator;
			
			// A big explosion only counts once its `currentParticle` passes 6. This is also what
			// lets one bomb box's explosion set off neighbouring boxes.
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, be.hbTouch) && be.currentParticle > 6)
			{
				BoxHit();
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(SmallShockwave.classID, ref iterator))
		{
			SmallShockwave ss = (SmallShockwave)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, ss.hbTouch))
			{
				BoxHit();
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(CarolJumpDisc.classID, ref iterator))
		{
			CarolJumpDisc jd = (CarolJumpDisc)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, jd.hbTouch))
			{
				FPStage.CreateStageObject(HitSpark.classID, (jd.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-20f, 20f),
					(jd.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-20f, 20f));
				targetObject = jd.parentObject;
				BoxHit();
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(MillaShield.classID, ref iterator))
		{
			MillaShield ms = (MillaShield)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, ms.hbAttack))
			{
				FPStage.CreateStageObject(HitSpark.classID, (ms.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-20f, 20f),
					(ms.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-20f, 20f));
				targetObject = ms.parentObject;
				BoxHit();
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(MillaCube.classID, ref iterator))
		{
			MillaCube mc = (MillaCube)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, mc.hbTouch))
			{
				FPStage.CreateStageObject(HitSpark.classID, (mc.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-10f, 10f),
					(mc.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-10f, 10f));
				
				// The cube is flagged as having collided, in addition to opening the box.
				mc.enemyCollision = true;
				targetObject = mc.parentObject;
				BoxHit();
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(NeeraFreeze.classID, ref iterator))
		{
			NeeraFreeze nf = (NeeraFreeze)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, nf.hbTouch))
			{
				FPStage.CreateStageObject(HitSpark.classID, (nf.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-20f, 20f),
					(nf.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-20f, 20f));
				targetObject = nf.parentObject;
				BoxHit();
			}
		}
		
		iterator = null;
		
		while (FPStage.ForEach(ProjectileBasic.classID, ref iterator))
		{
			ProjectileBasic pb = (ProjectileBasic)iterator;
			
			if (FPCollision.CheckOOBB(this, hbSolid, iterator, pb.hbTouch))
			{
				FPStage.CreateStageObject(HitSpark.classID, (pb.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-10f, 10f),
					(pb.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-10f, 10f));
				
				// The projectile is flagged as having collided, in addition to opening the box.
				pb.collision = true;
				targetObject = pb.parentObject;
				BoxHit();
			}
		}
		
		// `PHDrillRide` is only scanned when the stage has that type registered, so its `classID`
		// is not used otherwise.
		if (FPStage.FindObjectType("PHDrillRide") > -1)
		{
			iterator = null;
			
			while (FPStage.ForEach(PHDrillRide.classID, ref iterator))
			{
				PHDrillRide dr = (PHDrillRide)iterator;
				
				if (FPCollision.CheckOOBB(this, hbSolid, iterator, dr.hbAttack))
				{
					FPStage.CreateStageObject(HitSpark.classID, (dr.position.x + this.position.x * 2) / 3 + UnityEngine.Random.Range(-20f, 20f),
						(dr.position.y + this.position.y * 2) / 3 + UnityEngine.Random.Range(-20f, 20f));
					targetObject = dr.targetPlayer;
					BoxHit();
				}
			}
		}
	}

	/// <summary>
	/// Public, so other objects can open the box directly. Each item type has its own open
	/// animation and sound; a type not in the switch still moves to `State_Open`.
	/// </summary>
	public void BoxHit()
	{
		// Disabling the collider keeps the opened box from being solid.
		if (boxCollider != null) { boxCollider.enabled = false; }
		// Keeps the box updating while it opens. `State_Done` restores `XY_RANGE` once the box
		// leaves range.
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_PETALS:
				animator.Play("BoxPetals_Open", -1, 0);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_CRYSTALS:
				animator.Play("BoxCrystals_Open", -1, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_CRYSTALRING:
				animator.Play("BoxCrystalRing_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_CRATE:
				animator.Play("BoxCrate_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				break;
			
			case FPItemBoxTypes.BOX_CRATE_PETALS:
				animator.Play("BoxCrate_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				break;
			
			case FPItemBoxTypes.BOX_WOODSHIELD:
				animator.Play("BoxWoodShield_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_EARTHSHIELD:
				animator.Play("BoxEarthShield_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_WATERSHIELD:
				animator.Play("BoxWaterShield_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_FIRESHIELD:
				animator.Play("BoxFireShield_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_METALSHIELD:
				animator.Play("BoxMetalShield_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_INVINCIBILITY:
				animator.Play("BoxInvincibility_Open", 0, 0);
				FPAudio.PlaySfx(sfxGlass);
				FPAudio.PlaySfx(sfxItemBoxGet);
				break;
			
			case FPItemBoxTypes.BOX_BOMB:
				animator.Play("BoxBomb_Open", 0, 0);
				FPAudio.PlaySfx(sfxExplode);
				break;
		}
		
		// Resetting here starts both the petal delay in `State_Open` and the shield delay in
		// `State_Done` from the moment of the hit.
		timer = 0;
		state = State_Open;
	}

	private void State_Idle()
	{
		// While the animator is still in `Box_Start`, the idle animation for the current
		// `itemType` is reapplied each frame.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Box_Start")) { Action_SetAnimation(); }
		
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_CRYSTALS:
				// `effectTimer` wraps at 8, and a sparkle spawns while it is below 1. At a
				// `deltaTime` of 1 that is one sparkle every 8 frames, up to 18 units off centre.
				effectTimer = (effectTimer + FPStage.deltaTime) % 8;
				
				if (Mathf.Repeat(effectTimer, 8) < 1)
				{
					Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-18f, 18f), position.y + UnityEngine.Random.Range(-18f, 18f));
					
					// The sprite is cleared before the animation is played.
					s.spriteRenderer.sprite = null;
					s.animator.Play("SparkleSmall");
				}
				
				break;
			
			case FPItemBoxTypes.BOX_CRYSTALRING:
				effectTimer = (effectTimer + FPStage.deltaTime) % 8;
				
				if (Mathf.Repeat(effectTimer, 8) < 1)
				{
					Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-18f, 18f), position.y + UnityEngine.Random.Range(-18f, 18f));
					
					s.spriteRenderer.sprite = null;
					s.animator.Play("SparkleSmall");
				}
				
				break;
		}
		
		FPBaseObject iterator = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref iterator))
		{
			// Rechecked per player, so once one player arms a bomb, later players in the same pass
			// skip these conversions. The player that armed it still runs the conversions below.
			if (state == State_Idle)
			{
				FPPlayer p = (FPPlayer)iterator;
				
				// A bomb arms on a player's touch box, not their attack box, so walking into it is
				// enough.
				if (itemType == FPItemBoxTypes.BOX_BOMB && FPCollision.CheckOOBB(this, hbSolid, iterator, p.hbTouch))
				{
					effectTimer = 0;
					state = State_Countdown;
					animator.Play("BoxBomb_Active", -1, 0);
					FPAudio.PlaySfx(sfxBombActivate);
				}
				
				// The conversions form a priority chain. `ITEMS_TO_BOMBS` overrides everything
				// except crystal rings and boxes that are already bombs. Below that come the
				// petal/crystal swaps, and the shield choice comes last. They run every idle
				// frame, so a box follows the powerups until it is opened.
				if (p.IsPowerupActive(FPPowerup.ITEMS_TO_BOMBS))
				{
					if (itemType != FPItemBoxTypes.BOX_CRYSTALRING && itemType != FPItemBoxTypes.BOX_BOMB)
					{
						itemType = FPItemBoxTypes.BOX_BOMB;
						animator.Play("BoxBomb", -1, 0);
					}
				}
				else if (itemType == FPItemBoxTypes.BOX_PETALS && p.IsPowerupActive(FPPowerup.NO_PETALS))
				{
					itemType = FPItemBoxTypes.BOX_CRYSTALS;
					animator.Play("BoxCrystals", -1, 0);
				}
				else if (itemType == FPItemBoxTypes.BOX_CRYSTALS && p.IsPowerupActive(FPPowerup.MORE_PETALS))
				{
					itemType = FPItemBoxTypes.BOX_PETALS;
					animator.Play("BoxPetals", -1, 0);
				}
				else if (itemType == FPItemBoxTypes.BOX_CRATE_PETALS && p.IsPowerupActive(FPPowerup.NO_PETALS))
				{
					itemType = FPItemBoxTypes.BOX_CRATE;
					animator.Play("BoxCrate", -1, 0);
				}
				else if (itemType == FPItemBoxTypes.BOX_CRATE && p.IsPowerupActive(FPPowerup.MORE_PETALS))
				{
					itemType = FPItemBoxTypes.BOX_CRATE_PETALS;
					animator.Play("BoxCrate", -1, 0);
				}
				else if (isShield)
				{
					if (p.IsPowerupActive(FPPowerup.WOOD_CHARM))
					{
						itemType = FPItemBoxTypes.BOX_WOODSHIELD;
						Action_SetAnimation();
					}
					else if (p.IsPowerupActive(FPPowerup.EARTH_CHARM))
					{
						itemType = FPItemBoxTypes.BOX_EARTHSHIELD;
						Action_SetAnimation();
					}
					else if (p.IsPowerupActive(FPPowerup.WATER_CHARM))
					{
						itemType = FPItemBoxTypes.BOX_WATERSHIELD;
						Action_SetAnimation();
					}
					else if (p.IsPowerupActive(FPPowerup.FIRE_CHARM))
					{
						itemType = FPItemBoxTypes.BOX_FIRESHIELD;
						Action_SetAnimation();
					}
					else if (p.IsPowerupActive(FPPowerup.METAL_CHARM))
					{
						itemType = FPItemBoxTypes.BOX_METALSHIELD;
						Action_SetAnimation();
					}
					
					// Cleared after the first pass through this branch so the charm choice is not
					// redone.
					isShield = false;
				}
			}
		}
		
		// Hit checks come after the conversions, so the box opens as the converted type.
		InteractWithObjects();
	}

	private void State_Open()
	{
		// For petals, `timer` must pass 4 before release. Every other type releases on its first
		// open frame, and bombs move to `State_Done` inside `Action_Bomb`.
		timer += FPStage.deltaTime;
		
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_PETALS:
				if (timer > 4) { Action_ReleasePetals(7, 6); state = State_Done; }
				break;
			
			case FPItemBoxTypes.BOX_CRYSTALS:
				Action_ReleaseCrystals(7, 7);
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_CRYSTALRING:
				Action_CrystalRing();
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_CRATE:
				Action_ReleaseCrystals(4, 10);
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_CRATE_PETALS:
				Action_ReleasePetals(4, 10);
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_WOODSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_EARTHSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_WATERSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_FIRESHIELD:
				Action_Shield();
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_METALSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_INVINCIBILITY:
				Action_Invincibility();
				state = State_Done;
				break;
			
			case FPItemBoxTypes.BOX_BOMB:
				Action_Bomb();
				break;
		}
	}

	/// <summary>
	/// `effectTimer` rises by 0.03 per unit of `deltaTime` while the animation speeds up from 0.25
	/// toward about 2.25. At a `deltaTime` of 1 it passes 2 after 67 frames; then speed returns to
	/// 1 and `BoxHit` opens the bomb. Hits still count meanwhile, so an attack detonates it early.
	/// </summary>
	private void State_Countdown()
	{
		if (effectTimer > 2) { animator.speed = 1; BoxHit(); }
		else { effectTimer += 0.03f * FPStage.deltaTime; animator.speed = 0.25f + effectTimer; }
		
		InteractWithObjects();
	}

	private void State_Done()
	{
		// Once the opened box leaves range, its animator is switched off and it goes back to
		// range-based activation.
		if (activationMode == FPActivationMode.ALWAYS_ACTIVE && FPStage.IsStageObjectInRange(this) == false)
		{
			animator.enabled = false;
			activationMode = FPActivationMode.XY_RANGE;
		}
		
		if (shakeTimer > 0)
		{
			shakeTimer -= FPStage.deltaTime;
			
			position.x = originX + UnityEngine.Random.Range(shakeTimer * -0.5f, shakeTimer * 0.5f);
			position.y = originY + UnityEngine.Random.Range(shakeTimer * -0.5f, shakeTimer * 0.5f);
		}
		
		// Only shield types advance `timer` here, so only they can reach the 30 that grants the
		// shield.
		if (itemType == FPItemBoxTypes.BOX_WOODSHIELD
		||  itemType == FPItemBoxTypes.BOX_EARTHSHIELD
		||  itemType == FPItemBoxTypes.BOX_WATERSHIELD
		||  itemType == FPItemBoxTypes.BOX_FIRESHIELD
		||  itemType == FPItemBoxTypes.BOX_METALSHIELD)
		{
			if (timer < 30.0f) { timer += FPStage.deltaTime; }
		}
		
		// Setting `timer` to 300 first makes the grant happen at most once, even when the cast
		// below yields null and returns.
		if (timer >= 30 && timer < 300)
		{
			timer = 300;
			
			FPPlayer p = (FPPlayer)targetObject;
			
			if (p == null) { return; }
			
			// Adds 2 shield health without exceeding `healthMax`. For example, 3 with a max of 4
			// gives 4.
			p.shieldHealth = Mathf.Min(p.shieldHealth + 2, (int)p.healthMax);
			
			switch (itemType)
			{
				case FPItemBoxTypes.BOX_WOODSHIELD: p.shieldID = FPPlayer.SHIELD_WOOD; break;
				case FPItemBoxTypes.BOX_EARTHSHIELD: p.shieldID = FPPlayer.SHIELD_EARTH; break;
				case FPItemBoxTypes.BOX_WATERSHIELD: p.shieldID = FPPlayer.SHIELD_WATER; break;
				case FPItemBoxTypes.BOX_FIRESHIELD: p.shieldID = FPPlayer.SHIELD_FIRE; break;
				case FPItemBoxTypes.BOX_METALSHIELD: p.shieldID = FPPlayer.SHIELD_METAL; break;
			}
			
			FPAudio.PlaySfx(sfxShield[p.shieldID]);
		}
	}
	
	/// <summary>
	/// Plays the idle animation matching `itemType`; the crate and crate-petals types share one
	/// animation.
	/// </summary>
	private void Action_SetAnimation()
	{
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_PETALS: animator.Play("BoxPetals", -1, 0); break;
			case FPItemBoxTypes.BOX_CRYSTALS: animator.Play("BoxCrystals", -1, 0); break;
			case FPItemBoxTypes.BOX_CRYSTALRING: animator.Play("BoxCrystalRing", -1, 0); break;
			case FPItemBoxTypes.BOX_CRATE: animator.Play("BoxCrate", -1, 0); break;
			case FPItemBoxTypes.BOX_CRATE_PETALS: animator.Play("BoxCrate", -1, 0); break;
			case FPItemBoxTypes.BOX_WOODSHIELD: animator.Play("BoxWoodShield", -1, 0); break;
			case FPItemBoxTypes.BOX_EARTHSHIELD: animator.Play("BoxEarthShield", -1, 0); break;
			case FPItemBoxTypes.BOX_WATERSHIELD: animator.Play("BoxWaterShield", -1, 0); break;
			case FPItemBoxTypes.BOX_FIRESHIELD: animator.Play("BoxFireShield", -1, 0); break;
			case FPItemBoxTypes.BOX_METALSHIELD: animator.Play("BoxMetalShield", -1, 0); break;
			case FPItemBoxTypes.BOX_INVINCIBILITY: animator.Play("BoxInvincibility", -1, 0); break;
			case FPItemBoxTypes.BOX_BOMB: animator.Play("BoxBomb", -1, 0); break;
		}
	}
	
	/// <summary>
	/// Angles run from 22.5° to 157.5° above the box's rotated x axis in steps of 135/(amount−1).
	/// An amount of 7 gives a step of 22.5 and 7 petals; 4 gives a step of 45 and 4 petals. Petal
	/// speed is always 4. `speed` only affects the glass thrown for `BOX_CRATE_PETALS`.
	/// </summary>
	private void Action_ReleasePetals(int amount, float speed)
	{
		// With `amount` 1 the step is float infinity, so the loop runs once at 22.5°.
		for (float i = 22.5f; i <= 157.5f; i += (135.0f / (amount - 1)))
		{
			ItemPetal ip = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y);
			
			ip.state = ip.State_Released;
			ip.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4;
			ip.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4;
		}
		
		if (itemType == FPItemBoxTypes.BOX_CRATE_PETALS)
		{
			// Seven angles, 22.5° apart, each throwing two glass pieces: one at radius 4 with 2/3
			// `speed` and one at radius 8 with 4/3 `speed`, each ±3 jitter and with negative
			// gravity.
			for (float i = 22.5f; i <= 157.5f; i += 22.5f)
			{
				Glass g = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4);
				
				g.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 0.66666666f + UnityEngine.Random.Range(-3f, 3f);
				g.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 0.66666666f + UnityEngine.Random.Range(-3f, 3f);
				g.gravityStrength = -0.7f;
				g.debrisSprite = debrisSprites;
				
				Glass g2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8);
				
				g2.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 1.33333333f + UnityEngine.Random.Range(-3f, 3f);
				g2.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 1.33333333f + UnityEngine.Random.Range(-3f, 3f);
				g2.gravityStrength = -0.7f;
				g2.debrisSprite = debrisSprites;
			}
		}
	}
	
	/// <summary>
	/// Uses the same fan as `Action_ReleasePetals`, but crystals start 6 units out and move at
	/// `speed`. Each crystal brings two glass pieces, and a second fixed 7-angle loop adds 14 more
	/// glass. For example, (7, 7) gives 7 crystals and 28 glass pieces.
	/// </summary>
	private void Action_ReleaseCrystals(int amount, float speed)
	{
		for (float i = 22.5f; i <= 157.5f; i += (135.0f / (amount - 1)))
		{
			ItemCrystal ic = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6,
				position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6);
			ic.state = ic.State_Released;
			ic.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed;
			ic.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed;
			
			Glass g = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4);
			
			g.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 0.66666666f + UnityEngine.Random.Range(-3f, 3f);
			g.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 0.66666666f + UnityEngine.Random.Range(-3f, 3f);
			g.gravityStrength = -0.7f;
			g.debrisSprite = debrisSprites;
			
			Glass g2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8);
			
			g2.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 1.33333333f + UnityEngine.Random.Range(-3f, 3f);
			g2.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 1.33333333f + UnityEngine.Random.Range(-3f, 3f);
			g2.gravityStrength = -0.7f;
			g2.debrisSprite = debrisSprites;
		}
		
		for (float i = 22.5f; i <= 157.5f; i += 22.5f)
		{
			Glass g = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4);
			
			g.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 0.66666666f + UnityEngine.Random.Range(-3f, 3f);
			g.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 0.66666666f + UnityEngine.Random.Range(-3f, 3f);
			g.gravityStrength = -0.7f;
			g.debrisSprite = debrisSprites;
			
			Glass g2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8);
			
			g2.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 1.33333333f + UnityEngine.Random.Range(-3f, 3f);
			g2.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * speed * 1.33333333f + UnityEngine.Random.Range(-3f, 3f);
			g2.gravityStrength = -0.7f;
			g2.debrisSprite = debrisSprites;
		}
	}
	
	/// <summary>
	/// Leaves crystal spawning to the `LinePulse`, with a radius of 120 and a 12-wide line. It also
	/// records the rest position and starts the 15-unit shake that `State_Done` plays out.
	/// </summary>
	private void Action_CrystalRing()
	{
		LinePulse lp = (LinePulse)FPStage.CreateStageObject(LinePulse.classID, position.x, position.y);
		
		lp.spawnCrystals = true;
		lp.maxRadius = 120;
		lp.line.startWidth = 12;
		lp.line.endWidth = 12;
		originX = position.x;
		originY = position.y;
		shakeTimer = 15;
	}
	
	/// <summary>
	/// The orb appears 60 units above the box, tied to this box and to `targetObject`, which may be
	/// null. The player's shield itself is applied later by `State_Done`.
	/// </summary>
	private void Action_Shield()
	{
		FPPlayer p = (FPPlayer)targetObject;
		ShieldOrb so = (ShieldOrb)FPStage.CreateStageObject(ShieldOrb.classID, position.x, position.y + 60);
		
		so.spawnLocation = this;
		so.parentObject = p;
		
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_WOODSHIELD:
				so.animator.Play("Wood", 0, 0);
				break;
			
			case FPItemBoxTypes.BOX_EARTHSHIELD:
				so.animator.Play("Earth", 0, 0);
				break;
			
			case FPItemBoxTypes.BOX_WATERSHIELD:
				so.animator.Play("Water", 0, 0);
				break;
			
			case FPItemBoxTypes.BOX_FIRESHIELD:
				so.animator.Play("Fire", 0, 0);
				break;
			
			case FPItemBoxTypes.BOX_METALSHIELD:
				so.animator.Play("Metal", 0, 0);
				break;
		}
		
		// Fixed-speed glass burst: 7 angles, pieces at radius 4 and 8 moving at speed 4 and 8,
		// each ±3 jitter.
		for (float i = 22.5f; i <= 157.5f; i += 22.5f)
		{
			Glass g = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4);
			
			g.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4 + UnityEngine.Random.Range(-3f, 3f);
			g.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4 + UnityEngine.Random.Range(-3f, 3f);
			g.gravityStrength = -0.7f;
			g.debrisSprite = debrisSprites;
			
			Glass g2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8);
			
			g2.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(-3f, 3f);
			g2.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(-3f, 3f);
			g2.gravityStrength = -0.7f;
			g2.debrisSprite = debrisSprites;
		}
	}
	
	private void Action_Invincibility()
	{
		FPPlayer p = (FPPlayer)targetObject;
		
		if (p == null) { return; }
		
		// Invincibility is raised to at least 1200 and never shortened.
		p.invincibilityTime = Mathf.Max(p.invincibilityTime, 1200);
		
		// Two stars follow the player; they are created off-screen at (−100, −100), and the second
		// is set to a rotation of 180.
		InvincibilityStar star1 = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
		
		star1.parentObject = p;
		
		InvincibilityStar star2 = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
		
		star2.parentObject = p;
		star2.rotation = 180;
		
		FPAudio.PlayJingle(bgmPowerup);
		// Recorded as the current jingle so the pause menu resumes it.
		FPAudio.currentJingle = 10;
	}
	
	/// <summary>
	/// Spawns the `BigExplosion` that neighbouring boxes react to. It moves straight to done,
	/// shakes the camera's target player by at least 15, and throws three crystals at 45°, 90° and
	/// 135° with speed 6, each with two glass pieces.
	/// </summary>
	private void Action_Bomb()
	{
		FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
		
		effectTimer = 0;
		state = State_Done;
		
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 15);
		
		for (float i = 45; i <= 135; i += 45)
		{
			ItemCrystal ic = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6);
			
			ic.state = ic.State_Released;
			ic.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6;
			ic.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6;
			
			Glass g = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4);
			
			g.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4 + UnityEngine.Random.Range(-3f, 3f);
			g.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4 + UnityEngine.Random.Range(-3f, 3f);
			g.gravityStrength = -0.7f;
			g.debrisSprite = debrisSprites;
			
			Glass g2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8);
			
			g2.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(-3f, 3f);
			g2.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(-3f, 3f);
			g2.gravityStrength = -0.7f;
			g2.debrisSprite = debrisSprites;
		}
	}

	private void Action_PlaySound(AudioClip sfx)
	{
		FPAudio.PlaySfx(sfx);
	}
}
