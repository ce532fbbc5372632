/*
 * Gives 360-degree enemies health, a weakpoint box and a blocking box, and resolves at most one
 * incoming hit per call. DamageCheck walks the stage's attacking objects type by type and returns
 * at the first one whose box overlaps either enemy box. A weakpoint overlap lowers health or
 * freezes. A block overlap only spawns a block effect. Either way invincibility is set from the
 * attacker or from a fixed value. When health reaches zero, SetDeath launches the body and
 * shatters any ice block through DestroyIceBlock, and the returned int is one of the five
 * constants declared here.
 */
using System;
using UnityEngine;

public class FPBase360Enemy : FPBase360
{
	public FPObjectState state;
	/// <summary>
	/// Compared with each attacker's faction. For most types a matching faction only skips the
	/// weakpoint branch. Apart from SmallShockwave, the block branches don't test it. The
	/// BoostFireball, BigExplosion, ZLBalloonBlock, ZLBaseballFlyer and PHDrillRide checks never
	/// test it.
	/// </summary>
	public string faction;
	/// <summary>
	/// When true, NeeraFreeze weakpoint hits deal damage instead of freezing. NeeraFreeze or
	/// NeeraIceWall contact with the block box also stops counting as a weakpoint hit.
	/// DestroyIceBlock sets it once the ice shatters.
	/// </summary>
	public bool cannotBeFrozen;
	/// <summary>
	/// Set by every hit and block in DamageCheck. While it stays above zero, every check except the
	/// BoostFireball loop is skipped, so only fireballs can land.
	/// </summary>
	[HideInInspector] public float invincibility;
	[HideInInspector] public bool frozen;
	/// <summary>
	/// Set from the freezing projectile's freezeTime when DamageCheck returns FROZEN.
	/// </summary>
	[HideInInspector] public float freezeTimer;
	/// <summary>
	/// Child sprites removed by DestroyIceBlock; either may be null, which that method checks
	/// before destroying.
	/// </summary>
	[HideInInspector] public FPChildSprite iceBlock, iceBlockBack;
	[Header("Enemy Settings")]
	public float health = 5f;
	/// <summary>
	/// Offsets from the enemy position. In every attacker loop the weakpoint test comes before the
	/// block test, so an attack overlapping both boxes counts as a hit when the weakpoint branch's
	/// other conditions pass.
	/// </summary>
	public FPHitBox hbWeakpoint, hbBlock;
	/// <summary>
	/// Set after SetDeath, usually as -max(|knockback.x * 1.5|, 8). For example, knockback.x = 4
	/// gives -8 and knockback.x = 10 gives -15, so the spin is never slower than 8.
	/// </summary>
	protected float deathSpinSpeed;
	/// <summary>
	/// Result codes of DamageCheck. Exactly one is returned per call, and FROZEN only comes from
	/// the NeeraFreeze branch.
	/// </summary>
	protected const int NO_DAMAGE = 0, DAMAGED = 1, KILLED = 2, BLOCKED = 3, FROZEN = 4;

	/// <summary>
	/// Editor outline of the two boxes, drawn when the object is selected. Each box gets four edges
	/// built from its left/right and top/bottom offsets added to the transform position. The
	/// weakpoint is red and the block box green, and a box is only drawn when its visible flag is
	/// set.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector3 p1, p2;
		// Both points stay in the z = 0 plane and are reused for every edge, so only x and y are
		// rewritten before each line.
		p1.z = p2.z = 0;
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);

			//Hit Box
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.bottom;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.left;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbWeakpoint.right;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);
		}
		if (hbBlock.visible)
		{
			Gizmos.color = new Color(0, 0.75f, 0, 1);

			//Hit Box
			p1.x = transform.position.x + hbBlock.left;
			p2.x = transform.position.x + hbBlock.right;
			p1.y = transform.position.y + hbBlock.top;
			p2.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbBlock.left;
			p2.x = transform.position.x + hbBlock.right;
			p1.y = transform.position.y + hbBlock.bottom;
			p2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbBlock.left;
			p2.x = transform.position.x + hbBlock.left;
			p1.y = transform.position.y + hbBlock.top;
			p2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbBlock.right;
			p2.x = transform.position.x + hbBlock.right;
			p1.y = transform.position.y + hbBlock.top;
			p2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(p1, p2);
		}
	}

	/// <summary>
	/// Resolves at most one hit per call and returns its code. Loops run in a fixed order and the
	/// first overlapping attacker wins, so an earlier type hides later ones in the same frame.
	/// Besides health and invincibility, a hit may notify the attacker through enemyCollision,
	/// collision or hitStun, and always spawns a HitSpark or HitBlock effect.
	/// </summary>
	public int DamageCheck()
	{
		FPBaseObject o;
		Vector2 centerWP, centerBlock;
		// World-space centres of the two boxes, used to place effects. Example: position.x = 100,
		// left = -10, right = 30 gives 100 + 20 * 0.5 = 110.
		centerWP = new Vector2(position.x + (hbWeakpoint.left + hbWeakpoint.right) * 0.5f, position.y + (hbWeakpoint.bottom + hbWeakpoint.top) * 0.5f);
		centerBlock = new Vector2(position.x + (hbBlock.left + hbBlock.right) * 0.5f, position.y + (hbBlock.bottom + hbBlock.top) * 0.5f);

		o = null;
		// Fireballs are checked before and outside the invincibility test, so they can hit even
		// while invincibility is above zero, and faction is not compared.
		while (FPStage.ForEach(BoostFireball.classID, ref o))
		{
			var fp = o as BoostFireball;

			if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch))
			{
				// The fireball's attackPower comes off health, and enemyCollision is raised on the
				// fireball itself so it learns it struck something.
				invincibility = fp.attackEnemyInvTime;
				health -= fp.attackPower;
				fp.enemyCollision = true;
				// The effect sits one third of the way from the box centre toward the attacker.
				// For example, fp.x = 30 and centerWP.x = 0 give (30 + 0) / 3 = 10, plus up to 10 of
				// random jitter.
				FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				// Zero counts as dead: 5 health minus an attackPower of 5 kills.
				if (health <= 0f)
				{
					// The death launch adds 4.5 upward to the knockback; knockback (6, 2) gives
					// velocity (6, 6.5).
					SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
					deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
					return KILLED;
				}
				else
				{
					FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
				}
				return DAMAGED;
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))
			{
				// A block-box touch costs no health but still starts invincibility and marks the
				// fireball as having collided.
				invincibility = fp.attackEnemyInvTime;
				fp.enemyCollision = true;
				FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
				return BLOCKED;
			}
		}


		//Damaging (or freezing) the enemy
		if (invincibility <= 0)
		{
			//Projectiles
			o = null;
			// Freeze shots hit on the weakpoint, or on the block box while the enemy can still be
			// frozen. They freeze unless cannotBeFrozen is set, in which case they damage like any
			// projectile.
			while (FPStage.ForEach(NeeraFreeze.classID, ref o))
			{
				var fp = o as NeeraFreeze;

				//Weakpoint (freezes or damages)
				if (fp.faction != faction && (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) || (cannotBeFrozen == false && FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))))
				{
					// The spark is placed from the weakpoint centre even when only the block box
					// was touched.
					invincibility = fp.attackEnemyInvTime;
					fp.enemyCollision = true;
					FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					if (cannotBeFrozen)
					{
						health -= fp.attackPower;
						if (health <= 0f)
						{
							SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_HIT_DEEP);
						}
						return DAMAGED;
					}
					else
					{
						// A freeze leaves health unchanged; only the timer is taken from the shot.
						freezeTimer = fp.freezeTime;
						return FROZEN;
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))
				{
					// Reached only when the weakpoint branch failed because factions match or
					// cannotBeFrozen is true, and the block box is touched.
					invincibility = fp.attackEnemyInvTime;
					fp.enemyCollision = true;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					return BLOCKED;
				}
			}

			//Busts
			o = null;
			// Bust explosions use fixed values and wider ±20 jitter. A weakpoint hit deals 20
			// damage with 15 invincibility, a block gives 5 invincibility, and faction is not
			// compared.
			while (FPStage.ForEach(BigExplosion.classID, ref o))
			{
				var fp = o as BigExplosion;

				//Weakpoint
				if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch))
				{
					invincibility = 15f;
					health -= 20f;
					FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					if (health <= 0f)
					{
						// Angle of the line from the explosion to the enemy, so the body flies
						// away from the blast. Example: a blast directly left at equal height
						// gives angle 0 and velocity (12, 4).
						float angle = Mathf.Atan2(position.y - fp.position.y, position.x - fp.position.x);
						SetDeath(Mathf.Cos(angle) * 12f, Mathf.Sin(angle) * 12f + 4);
						// deathSpinSpeed becomes 8 whichever way the enemy faces.
						if ((int)direction == 0)
							deathSpinSpeed = 8;
						else
							deathSpinSpeed = 8;
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					}
					return DAMAGED;
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))
				{
					invincibility = 5f;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					return BLOCKED;
				}
			}

			//Players
			o = null;
			// Player melee tests the player's hbAttack against the enemy's boxes, passing the
			// attacker first, the reverse of the projectile checks.
			while (FPStage.ForEach(FPPlayer.classID, ref o))
			{
				var fp = o as FPPlayer;
				if (FPCollision.CheckOOBB(o, fp.hbAttack, this, hbWeakpoint) && fp.faction != faction)
				{
					invincibility = fp.attackEnemyInvTime;
					health -= fp.attackPower;
					// Hitstun is only started, never extended: a player already in hitstun keeps
					// its current value.
					if (fp.hitStun <= 0)
					{
						fp.hitStun = fp.attackHitstun;
					}
					// Melee effects sit one quarter of the way from the box centre toward the
					// attacker: (fp + 3 * centerWP) / 4. For example, fp.x = 40 and centerWP.x = 0 give
					// 10.
					FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 3) * 0.25f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerWP.y * 3) * 0.25f + UnityEngine.Random.Range(-20f, 20f));
					if (health <= 0f)
					{
						SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
						//Spin towards player
						if ((int)direction == 0)
							deathSpinSpeed = Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						else
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						return KILLED;
					}
					else
					{
						// Non-fatal hits play the sound carried by the player's current attack
						// rather than a fixed effect.
						FPAudio.PlaySfx(fp.attackSfx);
					}
					return DAMAGED;
				}
				else if (FPCollision.CheckOOBB(o, fp.hbAttack, this, hbBlock))
				{
					// Blocking also gives the player hitstun, again only if none is running.
					invincibility = fp.attackEnemyInvTime;
					if (fp.hitStun <= 0f)
						fp.hitStun = fp.attackHitstun;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 3) * 0.25f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 3) * 0.25f + UnityEngine.Random.Range(-10f, 10f));
					return BLOCKED;
				}
			}

			// Boss versions of the players are looked up by type name on each call. A name whose
			// lookup returns -1 is skipped, and a found id drives ForEach the way a classID does.
			string[] bossStrings = {"PlayerBossLilac", "PlayerBossCarol", "PlayerBossMilla", "PlayerBossNeera"};
			for (int i = 0; i < bossStrings.Length; i++)
			{
				int bossPlayer = FPStage.FindObjectType(bossStrings[i]);
				if (bossPlayer > -1)
				{
					o = null;
					while (FPStage.ForEach(bossPlayer, ref o))
					{
						// Each object of those types is treated as PlayerBoss, with the same hit,
						// hitstun and spin rules as the player loop above.
						var fp = o as PlayerBoss;
						if (FPCollision.CheckOOBB(o, fp.hbAttack, this, hbWeakpoint) && fp.faction != faction)
						{
							invincibility = fp.attackEnemyInvTime;
							health -= fp.attackPower;
							if (fp.hitStun <= 0)
							{
								fp.hitStun = fp.attackHitstun;
							}
							FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 3) * 0.25f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerWP.y * 3) * 0.25f + UnityEngine.Random.Range(-20f, 20f));
							if (health <= 0f)
							{
								SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
								//Spin towards player
								if ((int)direction == 0)
									deathSpinSpeed = Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
								else
									deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
								return KILLED;
							}
							else
							{
								FPAudio.PlaySfx(fp.attackSfx);
							}
							return DAMAGED;
						}
						else if (FPCollision.CheckOOBB(o, fp.hbAttack, this, hbBlock))
						{
							invincibility = fp.attackEnemyInvTime;
							if (fp.hitStun <= 0f)
								fp.hitStun = fp.attackHitstun;
							FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 3) * 0.25f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 3) * 0.25f + UnityEngine.Random.Range(-10f, 10f));
							return BLOCKED;
						}
					}
				}
			}

			//Boost explosions
			o = null;
			// Boost explosions use their hbAttack. The spark is only created inside the death
			// branch, so a non-fatal hit shows no spark.
			while (FPStage.ForEach(BoostExplosion.classID, ref o))
			{
				var fp = o as BoostExplosion;

				if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbAttack) && fp.faction != faction)
				{
					invincibility = fp.attackEnemyInvTime;
					health -= fp.attackPower;
					if (health <= 0f)
					{
						SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
						if ((int)direction == 0)
							deathSpinSpeed = Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						else
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					}
					return DAMAGED;
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbAttack))
				{
					invincibility = fp.attackEnemyInvTime;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					return BLOCKED;
				}
			}

			//Carol jump discs
			o = null;
			// Jump discs get hitStun on both hit and block. On a hit, the disc also records this
			// enemy in targetEnemy.
			while (FPStage.ForEach(CarolJumpDisc.classID, ref o))
			{
				var fp = o as CarolJumpDisc;

				if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) && faction != fp.faction)
				{
					invincibility = fp.attackEnemyInvTime;
					health -= fp.attackPower;
					fp.hitStun = fp.attackHitStun;
					fp.targetEnemy = this;
					FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					if (health <= 0f)
					{
						SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
						if ((int)direction == 0)
							deathSpinSpeed = Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						else
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					}
					return DAMAGED;
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))
				{
					invincibility = fp.attackEnemyInvTime;
					fp.hitStun = fp.attackHitStun;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					return BLOCKED;
				}
			}

			//Milla shields
			o = null;
			while (FPStage.ForEach(MillaShield.classID, ref o))
			{
				var fp = o as MillaShield;

				if (FPCollision.CheckOOBB(o, fp.hbAttack, this, hbWeakpoint) && fp.faction != faction)
				{
					invincibility = fp.attackEnemyInvTime;
					health -= fp.attackPower;
					FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					if (health <= 0f)
					{
						SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
						//Spin towards player
						if ((int)direction == 0)
							deathSpinSpeed = Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8);
						else
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8);
						return KILLED;
					}
					else
					{
						// A superShield picks the heavy hit sound for non-fatal hits; otherwise
						// the medium one plays.
						if (fp.superShield)
							FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
						else
							FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					}
					return DAMAGED;
				}
				else if (FPCollision.CheckOOBB(o, fp.hbAttack, this, hbBlock))
				{
					invincibility = fp.attackEnemyInvTime;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
					return BLOCKED;
				}
			}

			//Milla cubes
			o = null;
			// Cubes follow the fireball rules but add a faction test, and they only run while
			// invincibility is zero or below.
			while (FPStage.ForEach(MillaCube.classID, ref o))
			{
				var fp = o as MillaCube;

				if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) && fp.faction != faction)
				{
					invincibility = fp.attackEnemyInvTime;
					health -= fp.attackPower;
					fp.enemyCollision = true;
					FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					if (health <= 0f)
					{
						SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
					}
					return DAMAGED;
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))
				{
					invincibility = fp.attackEnemyInvTime;
					fp.enemyCollision = true;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					return BLOCKED;
				}
			}

			//Ice walls
			o = null;
			while (FPStage.ForEach(NeeraIceWall.classID, ref o))
			{
				var fp = o as NeeraIceWall;

				// Uses the same entry rule as NeeraFreeze, but an ice wall always deals damage and
				// never freezes.
				if (fp.faction != faction && (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) || (cannotBeFrozen == false && FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))))
				{
					invincibility = fp.attackEnemyInvTime;
					fp.enemyCollision = true;
					FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					health -= fp.attackPower;
					if (health <= 0f)
					{
						SetDeath(fp.attackKnockback.x, fp.attackKnockback.y + 4.5f);
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.attackKnockback.x * 1.5f), 8f);
						return KILLED;
					}
					else
					{
						FPAudio.PlaySfx(FPAudio.SFX_HIT_DEEP);
					}
					return DAMAGED;
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))
				{
					invincibility = fp.attackEnemyInvTime;
					fp.enemyCollision = true;
					FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					return BLOCKED;
				}
			}

			//Basic projectiles
			if (FPStage.FindObjectType("ProjectileBasic") > -1)
			{
				// The FindObjectType guard means this loop, like each remaining type's loop, only
				// runs when the lookup returns an index above -1.
				o = null;
				while (FPStage.ForEach(ProjectileBasic.classID, ref o))
				{
					var fp = o as ProjectileBasic;

					// An enemy's own shot, given by parentObject, cannot hit it, and a projectile
					// is ignored until its timeBeforeCollisions reaches zero or below.
					if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) && fp.faction != faction && fp.parentObject != this && fp.timeBeforeCollisions <= 0)
					{
						// Basic projectiles leave 3 invincibility on a hit, less than the 5 they
						// leave on a block.
						invincibility = 3f;
						health -= fp.attackPower;
						fp.collision = true;
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						if (health <= 0f)
						{
							// Launch at half the projectile velocity plus 4.5 up: velocity (10, 0)
							// gives (5, 4.5) and spin -max(10, 8) = -10.
							SetDeath(fp.velocity.x * 0.5f, fp.velocity.y * 0.5f + 4.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.velocity.x), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(fp.sfxEnemyHit);
						}
						return DAMAGED;
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch) && fp.parentObject != this && fp.timeBeforeCollisions <= 0)
					{
						invincibility = 5f;
						fp.collision = true;
						FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						return BLOCKED;
					}
				}
			}

			if (FPStage.FindObjectType("PellerBomb") > -1)
			{
				o = null;
				while (FPStage.ForEach(PellerBomb.classID, ref o))
				{
					var fp = o as PellerBomb;

					// Bombs deal a fixed 5 damage with 5 invincibility, whatever the bomb's own
					// values.
					if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) && fp.faction != faction && fp.parentObject != this)
					{
						invincibility = 5f;
						health -= 5f;
						fp.collision = true;
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						if (health <= 0f)
						{
							SetDeath(fp.velocity.x, fp.velocity.y + 4.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.velocity.x * 1.5f), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
						}
						return DAMAGED;
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch) && fp.parentObject != this)
					{
						invincibility = 5f;
						fp.collision = true;
						FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						return BLOCKED;
					}
				}
			}

			if (FPStage.FindObjectType("ZLBalloonBlock") > -1)
			{
				o = null;
				while (FPStage.ForEach(ZLBalloonBlock.classID, ref o))
				{
					var fp = o as ZLBalloonBlock;

					// Only a falling block above the enemy counts: airborne, moving down, higher
					// than the enemy, and tested on its solid box.
					if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbSolid) && fp.onGround == false && fp.velocity.y < 0f && fp.position.y > position.y)
					{
						invincibility = 5f;
						health -= 5f;
						// The block's fall stops before SetDeath reads fp.velocity.y, so a kill
						// launches the enemy at 0 + 4.5 upward.
						fp.velocity.y = 0f;
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						if (health <= 0f)
						{
							SetDeath(fp.velocity.x, fp.velocity.y + 4.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.velocity.x * 1.5f), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
						}
						return DAMAGED;
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbSolid) && fp.onGround == false && fp.velocity.y < 0f && fp.position.y > position.y)
					{
						invincibility = 5f;
						fp.velocity.y = 0f;
						FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						return BLOCKED;
					}
				}
			}

			if (FPStage.FindObjectType("ZLBaseballFlyer") > -1)
			{
				o = null;
				while (FPStage.ForEach(ZLBaseballFlyer.classID, ref o))
				{
					var fp = o as ZLBaseballFlyer;

					// Hits test the flyer's attack box while blocks test its touch box. Both give
					// 20 invincibility and stun the flyer: 3 on a hit, 5 on a block.
					if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbAttack))
					{
						invincibility = 20f;
						health -= 20f;
						fp.hitStun = 3f;
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						if (health <= 0f)
						{
							SetDeath(fp.velocity.x, fp.velocity.y + 4.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.velocity.x * 1.5f), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
						}
						return DAMAGED;
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch))
					{
						invincibility = 20f;
						fp.hitStun = 5f;
						FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						return BLOCKED;
					}
				}
			}

			if (FPStage.FindObjectType("PHDrillRide") > -1)
			{
				o = null;
				while (FPStage.ForEach(PHDrillRide.classID, ref o))
				{
					var fp = o as PHDrillRide;

					if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbAttack))
					{
						invincibility = 5f;
						// Drill hits always deal 20 damage with 5 invincibility, and a block
						// leaves only 2.
						health -= 20f;
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						if (health <= 0f)
						{
							// The launch follows the drill's heading in degrees with no 4.5 upward
							// bonus: angle 90 and drillSpeed 6 give velocity (0, 6).
							SetDeath(Mathf.Cos(fp.angle * Mathf.Deg2Rad) * fp.drillSpeed, Mathf.Sin(fp.angle * Mathf.Deg2Rad) * fp.drillSpeed);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.velocity.x * 1.5f), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
						}
						return DAMAGED;
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbAttack))
					{
						invincibility = 2f;
						FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						return BLOCKED;
					}
				}
			}

			if (FPStage.FindObjectType("AcidBall") > -1)
			{
				o = null;
				while (FPStage.ForEach(AcidBall.classID, ref o))
				{
					var fp = o as AcidBall;

					// Only acid balls with splitOnImpact set can hurt the weakpoint, at 5 damage
					// and 10 invincibility. Block contact has no such test.
					if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) && fp.faction != faction && fp.parentObject != this && fp.splitOnImpact == true)
					{
						invincibility = 10f;
						health -= 5f;
						fp.collision = true;
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						if (health <= 0f)
						{
							SetDeath(fp.velocity.x, fp.velocity.y + 4.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.velocity.x * 1.5f), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_HIT_MEDIUM);
						}
						return DAMAGED;
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch) && fp.parentObject != this)
					{
						invincibility = 5f;
						fp.collision = true;
						FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						return BLOCKED;
					}
				}
			}

			if (FPStage.FindObjectType("SmallShockwave") > -1)
			{
				o = null;
				while (FPStage.ForEach(SmallShockwave.classID, ref o))
				{
					var fp = o as SmallShockwave;

					// Shockwaves deal a fixed 10 damage, and both branches require a different
					// faction.
					if (FPCollision.CheckOOBB(this, hbWeakpoint, fp, fp.hbTouch) && fp.faction != faction)
					{
						invincibility = 5f;
						health -= 10f;
						FPStage.CreateStageObject(HitSpark.classID, (fp.position.x + centerWP.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerWP.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						if (health <= 0f)
						{
							SetDeath(fp.velocity.x, fp.velocity.y + 4.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(fp.velocity.x * 1.5f), 8f);
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(FPAudio.SFX_HIT_DEEP);
						}
						return DAMAGED;
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, fp, fp.hbTouch) && fp.faction != faction)
					{
						invincibility = 5f;
						FPStage.CreateStageObject(HitBlock.classID, (fp.position.x + centerBlock.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (fp.position.y + centerBlock.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
						return BLOCKED;
					}
				}
			}
		}
		// Reached when nothing overlapped, or when invincibility was above zero and no fireball
		// hit.
		return NO_DAMAGE;
	}

	/// <summary>
	/// Replaces the current motion with the given launch velocity and marks the enemy airborne. It
	/// also breaks any ice block. Health is not changed here, and the DamageCheck callers set
	/// deathSpinSpeed after this returns.
	/// </summary>
	public void SetDeath(float x, float y)
	{
		onGround = false;
		velocity.x = x;
		velocity.y = y;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		DestroyIceBlock();
	}

	/// <summary>
	/// Removes the ice sprites. Only when the front block existed does it spawn shatter debris,
	/// play the glass sound and set cannotBeFrozen, so NeeraFreeze damages from then on. A missing
	/// front block means no debris even if the back sprite was removed.
	/// </summary>
	public void DestroyIceBlock()
	{
		if (iceBlockBack != null)
		{
			GameObject.Destroy(iceBlockBack.gameObject);
		}
		if(iceBlock != null)
		{
			GameObject.Destroy(iceBlock.gameObject);

			// Eight shards at 45-degree steps, 10 units out. Example i = 2 is 90 degrees: spawn at
			// (x, y + 10) with velocity x = 0 ± 5 and y = 8 + 3..6 = 11..14. Straight down, i = 6
			// still gives y of -5 to -2.
			for(int i = 0; i < 8; ++i)
			{
				Glass g = FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos(i * 45 * Mathf.Deg2Rad) * 10f, position.y + Mathf.Sin(i * 45 * Mathf.Deg2Rad) * 10f) as Glass;
				g.velocity.x = Mathf.Cos(i * 45 * Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(-5f, 5f);
				g.velocity.y = Mathf.Sin(i * 45 * Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(3f, 6f);
				g.gravityStrength = -0.7f;
				g.debrisSprite = Resources.Load<Sprite>("IceBlockDebris");
			}
			FPAudio.PlaySfx(FPAudio.SFX_GLASSBREAK);
			cannotBeFrozen = true;
		}
	}
}
