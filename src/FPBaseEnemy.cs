/*
 * Gives an enemy health, a faction, a damage hitbox and a blocking hitbox, and works out what one
 * incoming attack does to it. DamageCheck walks a fixed list of attacker types. For each type it
 * visits every live instance through FPStage.ForEach and tests overlap with FPCollision.CheckOOBB.
 * The first overlap found applies invincibility, damage, sparks and sound, then returns one of the
 * result codes, so a call resolves at most one hit. When health reaches zero, SetDeath launches
 * the enemy and calls DestroyIceBlock, which shatters any ice encasing it.
 */
using UnityEngine;

// Generic thing that can move, have a state, have a health bar, and can be destroyed.
public class FPBaseEnemy : FPBaseObject {
	[Header("Enemy Settings")]
	public float health = 5f;
	public FPObjectState state;
	/// <summary>
	/// Compared with the attacker's faction, so that same-faction hits are ignored. Some sources
	/// skip this check entirely: BoostFireball, BigExplosion, ZLBalloonBlock, ZLBaseballFlyer and
	/// PHDrillRide, and also the block branches of several others.
	/// </summary>
	public string faction;
	/// <summary>
	/// When true, NeeraFreeze shots deal damage instead of freezing, and the block hitbox stops
	/// counting as a freeze target. DestroyIceBlock sets this flag after shattering an ice block.
	/// </summary>
	public bool cannotBeFrozen;
	public FPHitBox hbWeakpoint;	// Hitbox for taking damage; red in editor
	public FPHitBox hbBlock;		// Hitbox for blocking damage (if enemy has a shield); green in editor
	[HideInInspector]
	public float invincibility;
	[HideInInspector]
	public bool frozen;
	[HideInInspector]
	public float freezeTimer;
	[HideInInspector]
	public FPChildSprite iceBlock;
	[HideInInspector]
	public FPChildSprite iceBlockBack;
	/// <summary>
	/// Set only on a kill. Its magnitude is at least 8, and its sign depends on the source and, for
	/// melee-style sources, on the direction the enemy faces.
	/// </summary>
	protected float deathSpinSpeed;

	// Damage state - return value of DamageCheck
	protected const int NO_DAMAGE = 0;
	protected const int DAMAGED = 1;
	protected const int KILLED = 2;
	protected const int BLOCKED = 3;
	/// <summary>
	/// Returned only for a NeeraFreeze hit on an enemy whose cannotBeFrozen is false.
	/// </summary>
	protected const int FROZEN = 4;

	/// <summary>
	/// Unity editor callback for a selected object. It outlines each visible hitbox with four lines
	/// offset from transform.position at z = 0: the weakpoint in dark red and the block box in dark
	/// green.
	/// </summary>
	void OnDrawGizmosSelected () {
		Vector3 from;
		from.z = 0;
		Vector3 to;
		to.z = 0;
		if (hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75f, 0f, 0f, 1);
			from.x = transform.position.x + hbWeakpoint.left;
			to.x = transform.position.x + hbWeakpoint.right;
			from.y = transform.position.y + hbWeakpoint.top;
			to.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(from, to);
			from.x = transform.position.x + hbWeakpoint.left;
			to.x = transform.position.x + hbWeakpoint.right;
			from.y = transform.position.y + hbWeakpoint.bottom;
			to.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(from, to);
			from.x = transform.position.x + hbWeakpoint.left;
			to.x = transform.position.x + hbWeakpoint.left;
			from.y = transform.position.y + hbWeakpoint.top;
			to.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(from, to);
			from.x = transform.position.x + hbWeakpoint.right;
			to.x = transform.position.x + hbWeakpoint.right;
			from.y = transform.position.y + hbWeakpoint.top;
			to.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(from, to);
		}
		if (hbBlock.visible) {
			Gizmos.color = new Color(0f, 0.75f, 0f, 1);
			from.x = transform.position.x + hbBlock.left;
			to.x = transform.position.x + hbBlock.right;
			from.y = transform.position.y + hbBlock.top;
			to.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(from, to);
			from.x = transform.position.x + hbBlock.left;
			to.x = transform.position.x + hbBlock.right;
			from.y = transform.position.y + hbBlock.bottom;
			to.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(from, to);
			from.x = transform.position.x + hbBlock.left;
			to.x = transform.position.x + hbBlock.left;
			from.y = transform.position.y + hbBlock.top;
			to.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(from, to);
			from.x = transform.position.x + hbBlock.right;
			to.x = transform.position.x + hbBlock.right;
			from.y = transform.position.y + hbBlock.top;
			to.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(from, to);
		}
	}

	/// <summary>
	/// Checks attack types in a fixed order and returns at the first overlap. Reordering the loops
	/// changes which attack wins when several overlap in the same frame.
	/// </summary>
	public int DamageCheck () {
		FPBaseObject obj = null;
		// World-space centre of each hitbox, used to place sparks. For example, position (100, 50)
		// with left -10, right 10, bottom -20 and top 20 gives a centre of (100, 50).
		Vector2 centerWP = new Vector2(position.x + (hbWeakpoint.left + hbWeakpoint.right) * 0.5f, position.y + (hbWeakpoint.bottom + hbWeakpoint.top) * 0.5f);
		Vector2 centerBlock = new Vector2(position.x + (hbBlock.left + hbBlock.right) * 0.5f, position.y + (hbBlock.bottom + hbBlock.top) * 0.5f);
		// Check for player's fireballs
		while (FPStage.ForEach (BoostFireball.classID, ref obj)) {
			BoostFireball bf = (BoostFireball)obj;
			if (FPCollision.CheckOOBB (this, hbWeakpoint, bf, bf.hbTouch)) {
				invincibility = bf.attackEnemyInvTime;
				health -= bf.attackPower;
				bf.enemyCollision = true;
				// Places the spark a third of the way from the hitbox centre toward the
				// projectile, using (bx + 2cx) / 3 plus random jitter. For example, bx = 130 and
				// cx = 100 give 110 ± 10.
				FPStage.CreateStageObject (HitSpark.classID, (bf.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (bf.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
				if (health <= 0) {
					// Launch velocity is the knockback x, with y equal to 4.5 plus the knockback
					// y.
					SetDeath (bf.attackKnockback.x, 4.5f + bf.attackKnockback.y);
					// Spin magnitude is 1.5 times the absolute knockback x, floored at 8. A
					// knockback x of 4 gives 6, so the result is -8. A knockback x of -10 gives
					// -15.
					deathSpinSpeed = -Mathf.Max (Mathf.Abs (bf.attackKnockback.x * 1.5f), 8f);
					return KILLED;
				} else {
					FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB (this, hbBlock, bf, bf.hbTouch)) {
				invincibility = bf.attackEnemyInvTime;
				bf.enemyCollision = true;
				FPStage.CreateStageObject (HitBlock.classID, (bf.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (bf.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
				return BLOCKED;
			}
		}
		// Gates every source below this point.
		if (invincibility > 0) {
			return NO_DAMAGE;
		}
		// Neera's Freeze bullet
		obj = null;
		while (FPStage.ForEach (NeeraFreeze.classID, ref obj)) {
			NeeraFreeze nf = (NeeraFreeze)obj;
			// The faction filter covers only the freeze/damage branch. The block check further
			// down runs regardless of faction.
			if (nf.faction != faction) {
				// For a freezable enemy, touching the block box also freezes it, so the shot is
				// not blocked.
				if (FPCollision.CheckOOBB (this, hbWeakpoint, nf, nf.hbTouch) || (!cannotBeFrozen && FPCollision.CheckOOBB (this, hbBlock, nf, nf.hbTouch))) {
					invincibility = nf.attackEnemyInvTime;
					nf.enemyCollision = true;
					FPStage.CreateStageObject (HitSpark.classID, (nf.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (nf.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					// An enemy that cannot be frozen takes ordinary damage from the shot instead.
					if (cannotBeFrozen) {
						health -= nf.attackPower;
						if (health <= 0) {
							SetDeath (nf.attackKnockback.x, 4.5f + nf.attackKnockback.y);
							deathSpinSpeed = -Mathf.Max (Mathf.Abs (nf.attackKnockback.x * 1.5f), 8f);
							return KILLED;
						} else {
							FPAudio.PlaySfx (FPAudio.SFX_HIT_DEEP);
							return DAMAGED;
						}
					} else {
						freezeTimer = nf.freezeTime;
						return FROZEN;
					}
				}
			}
			// Reached when the factions match, when neither box overlapped above, or when
			// cannotBeFrozen is set and only the block box overlapped.
			if (FPCollision.CheckOOBB (this, hbBlock, nf, nf.hbTouch)) {
				invincibility = nf.attackEnemyInvTime;
				nf.enemyCollision = true;
				FPStage.CreateStageObject (HitBlock.classID, (nf.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (nf.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
				return BLOCKED;
			}
		}
		// Check for bomb blast
		obj = null;
		// The explosion uses fixed values instead of fields on the attacker: 15 invincibility, 20
		// damage, and no faction test.
		while (FPStage.ForEach (BigExplosion.classID, ref obj)) {
			BigExplosion be = (BigExplosion)obj;
			if (FPCollision.CheckOOBB (this, hbWeakpoint, be, be.hbTouch)) {
				invincibility = 15;
				health -= 20;
				FPStage.CreateStageObject (HitSpark.classID, (be.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (be.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
				if (health <= 0) {
					// Launches the enemy directly away from the explosion's centre at speed 12,
					// with 4 added upward. An enemy straight to the right gives an angle of 0 and
					// a velocity of (12, 4). The spin is set to 8.
					float angle = Mathf.Atan2 (position.y - be.position.y, position.x - be.position.x);
					SetDeath (Mathf.Cos (angle) * 12, Mathf.Sin (angle) * 12f + 4f);
					if (direction == FPDirection.FACING_LEFT) {
						deathSpinSpeed = 8f;
					} else {
						deathSpinSpeed = 8f;
					}
					return KILLED;
				} else {
					FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB (this, hbBlock, be, be.hbTouch)) {
				invincibility = 5;
				FPStage.CreateStageObject (HitBlock.classID, (be.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (be.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
				return BLOCKED;
			}
		}
		// Check player
		obj = null;
		while (FPStage.ForEach (FPPlayer.classID, ref obj)) {
			FPPlayer player = (FPPlayer)obj;
			// Here the player's attack box is tested against the enemy's weakpoint, which reverses
			// the argument order used for projectiles.
			if (FPCollision.CheckOOBB (player, player.hbAttack, this, hbWeakpoint) && player.faction != faction) {
				invincibility = player.attackEnemyInvTime;
				health -= player.attackPower;
				// Applies hitstun only when the player is not already in hitstun, so an ongoing
				// hitstun is never reset or extended.
				if (player.hitStun <= 0) {
					player.hitStun = player.attackHitstun;
				}
				// Places the spark a quarter of the way from the centre toward the player, using
				// (px + 3cx) / 4. For example, px = 140 and cx = 100 give 110 ± 20.
				FPStage.CreateStageObject (HitSpark.classID, (player.position.x + centerWP.x * 3) * 0.25f + UnityEngine.Random.Range (-20f, 20f), (player.position.y + centerWP.y * 3) * 0.25f + UnityEngine.Random.Range (-20f, 20f));
				if (health <= 0) {
					SetDeath (player.attackKnockback.x, 4.5f + player.attackKnockback.y);
					// For melee sources, an enemy facing left spins positive and any other facing
					// spins negative.
					if (direction == FPDirection.FACING_LEFT) {
						deathSpinSpeed = Mathf.Max (Mathf.Abs (player.attackKnockback.x * 1.5f), 8f);
					} else {
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (player.attackKnockback.x * 1.5f), 8f);
					}
					return KILLED;
				} else {
					FPAudio.PlaySfx (player.attackSfx);
					return DAMAGED;
				}
			} else if (FPCollision.CheckOOBB (player, player.hbAttack, this, hbBlock)) {
				invincibility = player.attackEnemyInvTime;
				if (player.hitStun <= 0) {
					player.hitStun = player.attackHitstun;
				}
				FPStage.CreateStageObject (HitBlock.classID, (player.position.x + centerBlock.x * 3) * 0.25f + UnityEngine.Random.Range (-10f, 10f), (player.position.y + centerBlock.y * 3) * 0.25f + UnityEngine.Random.Range (-10f, 10f));
				return BLOCKED;
			}
		}
		// Any of the four bosses
		string[] classIDs = {"PlayerBossLilac", "PlayerBossCarol", "PlayerBossMilla", "PlayerBossNeera"};
		for (int i = 0; i < classIDs.Length; i++) {
			int typeIndex = FPStage.FindObjectType (classIDs [i]);
			if (typeIndex > -1) {
				obj = null;
				while (FPStage.ForEach (typeIndex, ref obj)) {
					PlayerBoss fpb = (PlayerBoss)obj;
					if (FPCollision.CheckOOBB (fpb, fpb.hbAttack, this, hbWeakpoint) && fpb.faction != faction) {
						invincibility = fpb.attackEnemyInvTime;
						health -= fpb.attackPower;
						if (fpb.hitStun <= 0) {
							fpb.hitStun = fpb.attackHitstun;
						}
						FPStage.CreateStageObject (HitSpark.classID, (fpb.position.x + centerWP.x * 3) * 0.25f + UnityEngine.Random.Range (-20f, 20f), (fpb.position.y + centerWP.y * 3) * 0.25f + UnityEngine.Random.Range (-20f, 20f));
						if (health <= 0) {
							SetDeath (fpb.attackKnockback.x, 4.5f + fpb.attackKnockback.y);
							if (direction == FPDirection.FACING_LEFT) {
								deathSpinSpeed = Mathf.Max (Mathf.Abs (fpb.attackKnockback.x * 1.5f), 8f);
							} else {
								deathSpinSpeed = -Mathf.Max (Mathf.Abs (fpb.attackKnockback.x * 1.5f), 8f);
							}
							return KILLED;
						} else {
							FPAudio.PlaySfx (fpb.attackSfx);
							return DAMAGED;
						}
					} else if (FPCollision.CheckOOBB (fpb, fpb.hbAttack, this, hbBlock)) {
						invincibility = fpb.attackEnemyInvTime;
						if (fpb.hitStun <= 0) {
							fpb.hitStun = fpb.attackHitstun;
						}
						FPStage.CreateStageObject (HitBlock.classID, (fpb.position.x + centerBlock.x * 3) * 0.25f + UnityEngine.Random.Range (-10f, 10f), (fpb.position.y + centerBlock.y * 3) * 0.25f + UnityEngine.Random.Range (-10f, 10f));
						return BLOCKED;
					}
				}
			}
		}
		// Player boss explosion
		obj = null;
		// The weakpoint is tested against the explosion's attack box. In this branch a spark is
		// created only on a kill.
		while (FPStage.ForEach (BoostExplosion.classID, ref obj)) {
			BoostExplosion be = (BoostExplosion)obj;
			if (FPCollision.CheckOOBB (this, hbWeakpoint, be, be.hbAttack) && be.faction != faction) {
				invincibility = be.attackEnemyInvTime;
				health -= be.attackPower;
				if (health <= 0) {
					SetDeath (be.attackKnockback.x, 4.5f + be.attackKnockback.y);
					FPStage.CreateStageObject (HitSpark.classID, (be.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (be.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
					if (direction == FPDirection.FACING_LEFT) {
						deathSpinSpeed = Mathf.Max (Mathf.Abs (be.attackKnockback.x * 1.5f), 8f);
					} else {
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (be.attackKnockback.x * 1.5f), 8f);
					}
					return KILLED;
				} else {
					FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB (this, hbBlock, be, be.hbAttack)) {
				invincibility = be.attackEnemyInvTime;
				FPStage.CreateStageObject (HitBlock.classID, (be.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (be.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
				return BLOCKED;
			}
		}
		// Check Carol's big purple disc if she has it
		obj = null;
		while (FPStage.ForEach (CarolJumpDisc.classID, ref obj)) {
			CarolJumpDisc cjd = (CarolJumpDisc)obj;
			// On a hit, the disc enters its hitstun and records this enemy as its target.
			if (FPCollision.CheckOOBB (this, hbWeakpoint, cjd, cjd.hbTouch) && faction != cjd.faction) {
				invincibility = cjd.attackEnemyInvTime;
				health -= cjd.attackPower;
				cjd.hitStun = cjd.attackHitStun;
				cjd.targetEnemy = this;
				FPStage.CreateStageObject (HitSpark.classID, (cjd.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (cjd.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
				if (health <= 0) {
					SetDeath (cjd.attackKnockback.x, 4.5f + cjd.attackKnockback.y);
					if (direction == FPDirection.FACING_LEFT) {
						deathSpinSpeed = Mathf.Max (Mathf.Abs (cjd.attackKnockback.x * 1.5f), 8f);
					} else {
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (cjd.attackKnockback.x * 1.5f), 8f);
					}
					return KILLED;
				} else {
					FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB (this, hbBlock, cjd, cjd.hbTouch)) {
				invincibility = cjd.attackEnemyInvTime;
				// A block also puts the disc into hitstun, but it does not set the target.
				cjd.hitStun = cjd.attackHitStun;
				FPStage.CreateStageObject (HitBlock.classID, (cjd.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (cjd.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
				return BLOCKED;
			}
		}
		// Milla's shield
		obj = null;
		while (FPStage.ForEach (MillaShield.classID, ref obj)) {
			MillaShield ms = (MillaShield)obj;
			if (FPCollision.CheckOOBB (ms, ms.hbAttack, this, hbWeakpoint) && ms.faction != faction) {
				invincibility = ms.attackEnemyInvTime;
				health -= ms.attackPower;
				FPStage.CreateStageObject (HitSpark.classID, (ms.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (ms.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
				if (health <= 0) {
					SetDeath (ms.attackKnockback.x, 4.5f + ms.attackKnockback.y);
					if (direction == FPDirection.FACING_LEFT) {
						deathSpinSpeed = Mathf.Max (Mathf.Abs (ms.attackKnockback.x * 1.5f), 8f);
					} else {
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (ms.attackKnockback.x * 1.5f), 8f);
					}
					return KILLED;
				} else {
					// A super shield plays the heavy hit sound, and any other shield plays the
					// medium one.
					if (ms.superShield) {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_HEAVY);
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
					}
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB (ms, ms.hbAttack, this, hbBlock)) {
				invincibility = ms.attackEnemyInvTime;
				FPStage.CreateStageObject (HitBlock.classID, (ms.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f), (ms.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-20f, 20f));
				return BLOCKED;
			}
		}
		// Milla's big ice cube
		obj = null;
		while (FPStage.ForEach(MillaCube.classID, ref obj)) {
			MillaCube mc = (MillaCube)obj;
			if (FPCollision.CheckOOBB (this, hbWeakpoint, mc, mc.hbTouch) && mc.faction != faction) {
				invincibility = mc.attackEnemyInvTime;
				health -= mc.attackPower;
				// Sets the cube's collision flag on both a hit and a block.
				mc.enemyCollision = true;
				FPStage.CreateStageObject (HitSpark.classID, (mc.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (mc.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
				if (health <= 0) {
					SetDeath (mc.attackKnockback.x, 4.5f + mc.attackKnockback.y);
					deathSpinSpeed = -Mathf.Max (Mathf.Abs (mc.attackKnockback.x * 1.5f), 8f);
					return KILLED;
				} else {
					FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
					return DAMAGED;
				}
			}
			else if (FPCollision.CheckOOBB (this, hbBlock, mc, mc.hbTouch)) {
				invincibility = mc.attackEnemyInvTime;
				mc.enemyCollision = true;
				FPStage.CreateStageObject (HitBlock.classID, (mc.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (mc.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
				return BLOCKED;
			}
		}
		// Neera's ice wall
		obj = null;
		while (FPStage.ForEach (NeeraIceWall.classID, ref obj)) {
			NeeraIceWall niw = (NeeraIceWall)obj;
			// This source works like NeeraFreeze, except that it always deals damage and never
			// freezes.
			if (niw.faction != faction) {
				if (FPCollision.CheckOOBB (this, hbWeakpoint, niw, niw.hbTouch) || (!cannotBeFrozen && FPCollision.CheckOOBB (this, hbBlock, niw, niw.hbTouch))) {
					invincibility = niw.attackEnemyInvTime;
					niw.enemyCollision = true;
					FPStage.CreateStageObject (HitSpark.classID, (niw.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (niw.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					health -= niw.attackPower;
					if (health <= 0) {
						SetDeath (niw.attackKnockback.x, 4.5f + niw.attackKnockback.y);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (niw.attackKnockback.x * 1.5f), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_DEEP);
						return DAMAGED;
					}
				}}
			// Runs regardless of faction, whenever the branch above did not return.
			if (FPCollision.CheckOOBB (this, hbBlock, niw, niw.hbTouch)) {
				invincibility = niw.attackEnemyInvTime;
				niw.enemyCollision = true;
				FPStage.CreateStageObject (HitBlock.classID, (niw.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (niw.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
				return BLOCKED;
			}
		}
		// Test projectile
		if (FPStage.FindObjectType ("ProjectileBasic") > -1) {
			obj = null;
			while (FPStage.ForEach(ProjectileBasic.classID, ref obj)) {
				ProjectileBasic pb = (ProjectileBasic)obj;
				// Skips the enemy's own projectiles and any projectile still inside its
				// timeBeforeCollisions delay. A hit sets only 3 invincibility.
				if ((FPCollision.CheckOOBB (this, hbWeakpoint, pb, pb.hbTouch)) && (pb.faction != faction) && (pb.parentObject != this) && (pb.timeBeforeCollisions <= 0)) {
					invincibility = 3;
					health -= pb.attackPower;
					pb.collision = true;
					FPStage.CreateStageObject (HitSpark.classID, (pb.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (pb.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					if (health <= 0) {
						// The launch is half the projectile's velocity with 4.5 added upward. A
						// velocity of (10, -2) gives (5, 3.5).
						SetDeath (pb.velocity.x * 0.5f, 4.5f + pb.velocity.y * 0.5f);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (pb.velocity.x), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (pb.sfxEnemyHit);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB (this, hbBlock, pb, pb.hbTouch) && pb.parentObject != this && pb.timeBeforeCollisions <= 0) {
					invincibility = 5;
					pb.collision = true;
					FPStage.CreateStageObject (HitBlock.classID, (pb.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (pb.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					return BLOCKED;
				}
			}
		}
		// Same for bomb
		if (FPStage.FindObjectType ("PellerBomb") > -1) {
			obj = null;
			while (FPStage.ForEach(PellerBomb.classID, ref obj)) {
				PellerBomb pb = (PellerBomb)obj;
				// Deals a fixed 5 damage regardless of any field on the bomb.
				if ((FPCollision.CheckOOBB (this, hbWeakpoint, pb, pb.hbTouch)) && pb.faction != faction && pb.parentObject != this) {
					invincibility = 5;
					health -= 5;
					pb.collision = true;
					FPStage.CreateStageObject (HitSpark.classID, (pb.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (pb.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					if (health <= 0) {
						SetDeath (pb.velocity.x, 4.5f + pb.velocity.y);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (pb.velocity.x * 1.5f), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB (this, hbBlock, pb, pb.hbTouch) && pb.parentObject != this) {
					invincibility = 5;
					pb.collision = true;
					FPStage.CreateStageObject (HitBlock.classID, (pb.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (pb.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					return BLOCKED;
				}
			}
		}
		// Z-L
		if (FPStage.FindObjectType ("ZLBalloonBlock") > -1) {
			obj = null;
			while (FPStage.ForEach(ZLBalloonBlock.classID, ref obj)) {
				ZLBalloonBlock zl = (ZLBalloonBlock)obj;
				// Only a falling block counts: it must be airborne, moving downward and above the
				// enemy's position.
				if ((FPCollision.CheckOOBB (this, hbWeakpoint, zl, zl.hbSolid)) && !zl.onGround && zl.velocity.y < 0 && zl.position.y > position.y) {
					invincibility = 5;
					health -= 5;
					// The fall stops on contact. Because the vertical velocity is zeroed before
					// SetDeath, the death launch gets y = 4.5 + 0 = 4.5.
					zl.velocity.y = 0;
					FPStage.CreateStageObject (HitSpark.classID, (zl.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (zl.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					if (health <= 0) {
						SetDeath (zl.velocity.x, 4.5f + zl.velocity.y);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (zl.velocity.x * 1.5f), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB (this, hbBlock, zl, zl.hbSolid) && !zl.onGround && zl.velocity.y < 0 && zl.position.y > position.y) {
					invincibility = 5;
					zl.velocity.y = 0;
					FPStage.CreateStageObject (HitBlock.classID, (zl.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (zl.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					return BLOCKED;
				}
			}
		}
		// Z-L
		if (FPStage.FindObjectType ("ZLBaseballFlyer") > -1) {
			obj = null;
			while (FPStage.ForEach(ZLBaseballFlyer.classID, ref obj)) {
				ZLBaseballFlyer zl = (ZLBaseballFlyer)obj;
				// The weakpoint is tested against the flyer's attack box, but the block branch
				// uses its touch box. A hit sets hitstun to 3 and a block sets it to 5.
				if (FPCollision.CheckOOBB (this, hbWeakpoint, zl, zl.hbAttack)) {
					invincibility = 20;
					health -= 20;
					zl.hitStun = 3;
					FPStage.CreateStageObject (HitSpark.classID, (zl.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (zl.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					if (health <= 0) {
						SetDeath (zl.velocity.x, 4.5f + zl.velocity.y);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (zl.velocity.x * 1.5f), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_HEAVY);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB (this, hbBlock, zl, zl.hbTouch)) {
					invincibility = 20;
					zl.hitStun = 5;
					FPStage.CreateStageObject (HitBlock.classID, (zl.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (zl.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					return BLOCKED;
				}
			}
		}
		// Peller Drill Ride
		if (FPStage.FindObjectType ("PHDrillRide") > -1) {
			obj = null;
			while (FPStage.ForEach(PHDrillRide.classID, ref obj)) {
				PHDrillRide pher = (PHDrillRide)obj;
				if (FPCollision.CheckOOBB (this, hbWeakpoint, pher, pher.hbAttack)) {
					invincibility = 5;
					health -= 20;
					FPStage.CreateStageObject (HitSpark.classID, (pher.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (pher.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					if (health <= 0) {
						// The enemy is launched along the drill's angle at drillSpeed, with no
						// upward bonus. An angle of 90 with a speed of 10 gives (0, 10).
						SetDeath (Mathf.Cos (Mathf.Deg2Rad * pher.angle) * pher.drillSpeed, Mathf.Sin (Mathf.Deg2Rad * pher.angle) * pher.drillSpeed);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (pher.velocity.x * 1.5f), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_HEAVY);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB (this, hbBlock, pher, pher.hbAttack)) {
					invincibility = 2;
					FPStage.CreateStageObject (HitBlock.classID, (pher.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (pher.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					return BLOCKED;
				}
			}
		}
		// Bubble bomb
		if (FPStage.FindObjectType ("AcidBall") > -1) {
			obj = null;
			while (FPStage.ForEach(AcidBall.classID, ref obj)) {
				AcidBall ab = (AcidBall)obj;
				// Deals damage only when splitOnImpact is true. The block branch requires neither
				// that flag nor a faction difference.
				if ((FPCollision.CheckOOBB (this, hbWeakpoint, ab, ab.hbTouch)) && ab.faction != faction && ab.parentObject != this && ab.splitOnImpact) {
					invincibility = 5;
					health -= 5;
					ab.collision = true;
					FPStage.CreateStageObject (HitSpark.classID, (ab.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (ab.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					if (health <= 0) {
						SetDeath (ab.velocity.x, 4.5f + ab.velocity.y);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (ab.velocity.x * 1.5f), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_MEDIUM);
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB (this, hbBlock, ab, ab.hbTouch) && ab.parentObject != this) {
					invincibility = 5;
					ab.collision = true;
					FPStage.CreateStageObject (HitBlock.classID, (ab.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (ab.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					return BLOCKED;
				}
			}
		}
		// Small Shockwave
		if (FPStage.FindObjectType ("SmallShockwave") > -1) {
			obj = null;
			while (FPStage.ForEach(SmallShockwave.classID, ref obj)) {
				SmallShockwave ss = (SmallShockwave)obj;
				if ((FPCollision.CheckOOBB (this, hbWeakpoint, ss, ss.hbTouch)) && ss.faction != faction) {
					invincibility = 5;
					health -= 10;
					FPStage.CreateStageObject (HitSpark.classID, (ss.position.x + centerWP.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (ss.position.y + centerWP.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					if (health <= 0) {
						SetDeath (ss.velocity.x, 4.5f + ss.velocity.y);
						deathSpinSpeed = -Mathf.Max (Mathf.Abs (ss.velocity.x * 1.5f), 8f);
						return KILLED;
					} else {
						FPAudio.PlaySfx (FPAudio.SFX_HIT_DEEP);
						return DAMAGED;
					}
				}
				// This is a separate if rather than an else. Because a weakpoint hit has already
				// returned, a block is reached only when the weakpoint missed, and the same
				// faction test applies.
				if ((FPCollision.CheckOOBB (this, hbBlock, ss, ss.hbTouch)) && ss.faction != faction) {
					invincibility = 5;
					FPStage.CreateStageObject (HitBlock.classID, (ss.position.x + centerBlock.x * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f), (ss.position.y + centerBlock.y * 2) * 0.33333333f + UnityEngine.Random.Range (-10f, 10f));
					return BLOCKED;
				}
			}
		}
		// Nothing found, damage not checked or sent back in another object
		return NO_DAMAGE;
	}

	/// <summary>
	/// Sets the launch velocity directly and switches the activation mode to ALWAYS_ACTIVE, which
	/// replaces the previous mode. It also removes any ice block, so a frozen enemy that dies is
	/// freed.
	/// </summary>
	public void SetDeath (float x, float y) {
		velocity.x = x;
		velocity.y = y;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		DestroyIceBlock ();
	}

	public void DestroyIceBlock () {
		// The back sprite is destroyed on its own. Debris and sound depend only on the front
		// sprite being present.
		if (iceBlockBack != null) {
			Destroy (iceBlockBack.gameObject);
		}
		if (iceBlock != null) {
			Destroy (iceBlock.gameObject);
			// Spawn debris
			for (int i = 0; i < 8; i++) {
				// Spawns eight shards at 45-degree steps, each 10 units out from the enemy. The
				// shard for i = 2 sits at 90 degrees, offset (0, 10), with velocity x of 0 ± 5 and
				// y between 11 and 14.
				Glass obj = (Glass)FPStage.CreateStageObject (Glass.classID, position.x + Mathf.Cos (i * 45 * Mathf.Deg2Rad) * 10f,
					                    position.y + Mathf.Sin (i * 45 * Mathf.Deg2Rad) * 10f);
				obj.velocity.x = Mathf.Cos (i * 45 * Mathf.Deg2Rad) * 8 + Random.Range (-5f, 5f);
				// The extra random 3 to 6 gives every shard an upward bias, and the negative
				// gravityStrength then pulls it back down.
				obj.velocity.y = Mathf.Sin (i * 45 * Mathf.Deg2Rad) * 8 + Random.Range (3f, 6f);
				obj.gravityStrength = -0.7f;
				obj.debrisSprite = Resources.Load <Sprite> ("IceBlockDebris");
			}
			FPAudio.PlaySfx (FPAudio.SFX_GLASSBREAK);
			// Once the ice has shattered, the enemy cannot be frozen again, so later freeze shots
			// deal damage.
			cannotBeFrozen = true;
		}
	}
}
