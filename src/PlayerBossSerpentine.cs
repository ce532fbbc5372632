/*
 * Runs a boss that fights like a player character: a dash-skid cycle in which each skid picks the
 * next attack from a repeating eight-step counter. The attacks are blaster fire, a ground crash
 * that fires bullets upward and later rains them down, a jump into a hovering air crash, and
 * rockets at low health. Each state method runs every tick and ends by calling
 * InteractWithObjects, which handles flinching, KO and freezing. Update and LateUpdate run each
 * tick around the states: Update activates the fight and applies contact damage, and LateUpdate
 * clears leftover ice and releases the delayed sky-bullet rain. The rain is driven by
 * currentSkyBullet, skyBulletTimer and skyBulletSpawnLocation, which State_DualCrash,
 * State_DualCrashAir and Action_FireSkyBullet also use.
 */
using System;
using UnityEngine;

public class PlayerBossSerpentine : PlayerBoss {
	[HeaderAttribute("Boss Settings")]
	public FPHitBox hbTerrainCheck;
	public RuntimeAnimatorController projectileAnimator;
	public RuntimeAnimatorController rocketAnimator;
	/// <summary>
	/// Health at or below which skids at attack steps 3 and 7 launch missiles instead of shooting.
	/// </summary>
	public float desperationAttackHealth;
	public AudioClip sfxDash;
	public AudioClip sfxCharge;
	public AudioClip sfxShoot;
	public AudioClip sfxBulletHit;
	public AudioClip sfxRocketLaunch;
	public AudioClip sfxRocketHit;
	public AudioClip sfxRocketWarning;
	[HideInInspector]
	public bool animationFlag;
	/// <summary>
	/// Makes the guard flash at the start of a dash play once per dash.
	/// </summary>
	bool genericFlag;
	/// <summary>
	/// Counts sky bullets fired during a ground crash, then counts down as the delayed rain falls
	/// in LateUpdate.
	/// </summary>
	int currentSkyBullet;
	float skyBulletTimer;
	Vector2 skyBulletSpawnLocation;
	bool missileVoicePlayed;
	
	public int bulletsToFire = 30;
	public float bulletSpacing = 80f;
	
	/// <summary>
	/// healthToFlinch is set before base.Start, so it uses the health value already on the
	/// component; the first flinch comes after 25 damage.
	/// </summary>
	void Start () {
		healthToFlinch = health-25f;
		base.Start();
		PlayerBoss.classID = FPStage.RegisterObjectType(base.gameObject,GetType().Name,0);
		this.objectID = PlayerBoss.classID;
		base.gameObject.SetActive(false);
	}
	
	void InteractWithObjects () {
		
		// Only one 25-point step is taken per call, so a large hit makes it catch up over several
		// frames. Example: health 100 falls to 40 with threshold 75; the next two calls flinch at
		// 50 and 25, and the third stops.
		if (health <= healthToFlinch) // if the boss has taken enough damage to flinch
		{
			healthToFlinch -= 25f;
			invincibility = 60f;
			Action_PlayVoice(vaHit[UnityEngine.Random.Range(0,vaHit.Length)]);
			if (state == State_Dash)
			{
				Action_Hurt();
			}
		}
		
		// The state check makes this run once, because the first pass sets State_KO.
		if (state != State_KO && health <= 0) // if the boss has zero health, KO them
		{
			if (frozen)
			{
				defrostTimer = 0;
				DestroyIceBlock();
				animator.speed = 1;
				frozen = false;
			}
			Action_PlaySound(sfxKO);
			Action_PlayVoice(vaKO);
			genericTimer = 35f;
			if (bgmBoss != null)
				FPAudio.StopMusic();
			// Slows the whole stage to quarter speed for the KO.
			FPStage.SetGameSpeed(0.25f);
			velocity.x = velocity.x*0.75f + hurtKnockbackX;
			velocity.y = 8f;
			// Gives the KO knockback a horizontal speed of at least 3. Example: velocity.x 2 and
			// hurtKnockbackX 1 give 2.5, which is raised to 3. A knockback of 0 gives -3.
			if (velocity.x < 3 && velocity.x > -3)
			{
				if (hurtKnockbackX > 0)
					velocity.x = 3f;
				else
					velocity.x = -3f;
			}
			// This value overwrites the 35 set just above.
			genericTimer = -20f;
			invincibility = 200f;
			hitStun = 0f;
			state = State_KO;
		}
		
		switch (DamageCheck())
		{
		case DAMAGED:
			flashTime = 2f;
			break;
		case KILLED:
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		case FROZEN:
			state = State_Frozen;
			break;
		}
		
		cannotBeFrozen = false;
	}
	
	void Update () {
		
		
		PlayerBossUpdate();
		
		if (state == State_Init)
		{
			if (onGround)
				SetPlayerAnimation("Idle",0,0);
			else
				SetPlayerAnimation("Jumping",1,0.5f);
			if (!bossActivated)
				state = State_Default;
			else
				state = State_Dash;
		}
		
		targetPlayer = FPStage.FindNearestPlayer(this,100000);
		
		// Plays a victory voice each tick in which the target is KO'd and its genericTimer is at
		// least -1.
		if (targetPlayer.state == targetPlayer.State_KO && targetPlayer.genericTimer >= -1)
		{
			Action_PlayVoice(vaClear[UnityEngine.Random.Range(0,vaClear.Length-1)]);
			isTalking = true;
			voiceTimer = 240;
		}
		
		// Contact damage. The knockback is half the boss's own speed, using groundVel on the
		// ground, so a faster dash hits harder. Each touch adds 0.5 health damage and puts both
		// sides in 4 ticks of hit stun.
		if (state != State_Frozen && state != State_KO) // player touch hitbox
		{
			if (onGround)
				attackKnockback.x = groundVel * 0.5f;
			else
				attackKnockback.x = velocity.x * 0.5f;
			attackKnockback.y = velocity.y * 0.5f;
			FPBaseObject nextObject = null;
			while (FPStage.ForEach(FPPlayer.classID,ref nextObject))//do stuff with players
			{
				FPPlayer nextPlayer = (FPPlayer)nextObject;
				if (FPCollision.CheckOOBB(this,hbAttack,nextObject,nextPlayer.hbTouch)
				    && nextPlayer.invincibilityTime <= 0)
				{
					nextPlayer.hitStun = 4;
					nextPlayer.hurtKnockbackX = attackKnockback.x;
					nextPlayer.hurtKnockbackY = attackKnockback.y;
					nextPlayer.healthDamage += 0.5f;
					nextPlayer.Action_HitSpark(this);
					hitStun = 4f;
				}
			}
		}
	}
	
	void LateUpdate () {
		PlayerBossLateUpdate();
		
		// Clears the ice if the state left State_Frozen some other way, for example a KO set
		// inside State_Frozen's InteractWithObjects call.
		if (frozen && state != State_Frozen)
		{
			defrostTimer = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen = false;
		}
		
		// The rain is held back during State_DualCrash. State_DualCrash sets the timer to
		// bulletsToFire*10 and leaves through Action_Dash, so the rain starts on the frame after.
		if (state != State_DualCrash)
		{
			if (skyBulletTimer > 0)
				skyBulletTimer -= 3*FPStage.deltaTime;
			// Fires at most one bullet per frame. With 30 bullets the timer starts at 300 and
			// falls by 3 per tick. Bullet 30 fires once the timer drops below 300, and each later
			// bullet after another 10 units, so about every 3.3 ticks.
			if (currentSkyBullet > skyBulletTimer / 10)
			{
				// Odd counts go right and even counts go left, moving outward. With 30 bullets and
				// spacing 80: count 30 gives -80, 29 gives +160, 28 gives -160 and 27 gives +240,
				// measured from skyBulletSpawnLocation.
				float angleOffset = ( (currentSkyBullet % 2 * 2) - 1 ) * (bulletsToFire/2+1-currentSkyBullet/2) * bulletSpacing;
				ProjectileBasic nextObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,skyBulletSpawnLocation.x+angleOffset,skyBulletSpawnLocation.y);
				nextObject.velocity.x = 0;
				nextObject.velocity.y = -32;
				nextObject.animatorController = projectileAnimator;
				nextObject.animator = nextObject.GetComponent<Animator>();
				nextObject.animator.runtimeAnimatorController = nextObject.animatorController;
				nextObject.direction = direction;
				nextObject.angle = 270f;
				nextObject.explodeType = FPExplodeType.EXPLOSION;
				nextObject.sfxExplode = sfxBulletHit;
				nextObject.parentObject = this;
				nextObject.faction = faction;
				currentSkyBullet--;
			}
		}
	}
	
	public void State_Frozen () {
		// Builds the ice sprites only on entry; frozen then stays true until the thaw below.
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]) as FPChildSprite; 
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]) as FPChildSprite; 
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
			frozen = true;
		}
		
		// The animator is paused for 60 ticks of deltaTime, then the state is taken back from the
		// animation that was playing.
		if (defrostTimer < 60)
		{
			defrostTimer += FPStage.deltaTime;
			animator.speed = 0;
		}
		else
		{
			defrostTimer = 0;
			DestroyIceBlock();
			animator.speed = 1;
			frozen = false;
			// Animations without a state listed here restart through State_Init.
			if (currentAnimation == "Shooting")
				state = State_Shooting;
			else if (currentAnimation == "Missile")
				state = State_Missile;
			else if (currentAnimation == "Dual_Ground")
				state = State_DualCrash;
			else if (currentAnimation == "Dual_Air")
				state = State_DualCrashAir;
			else if (currentAnimation == "Skidding")
				state = State_Skid;
			else if (currentAnimation == "TopSpeed")
				state = State_Dash;
			else
				state = State_Init;
		}
		
		InteractWithObjects();
	}
	
	/// <summary>
	/// The muzzle mixes 56 units along the facing side with a 16-unit perpendicular term, both
	/// turned by angle. Speed is 20 along angle+angleOffset, and both components are negated when
	/// facing left. Example: angle 0, offset 0, facing left gives velocity (-20, 0).
	/// </summary>
	public void Action_FireBlaster (float angleOffset) {
		ProjectileBasic nextObject;
		float front = 16;
		float shotAngle = angle+angleOffset;
		if (direction == FPDirection.FACING_LEFT)
		{
			nextObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,position.x - Mathf.Cos(Mathf.Deg2Rad*angle)*56 + Mathf.Sin(Mathf.Deg2Rad*angle)*front,position.y + Mathf.Cos(Mathf.Deg2Rad*angle)*front - Mathf.Sin(Mathf.Deg2Rad*angle)*56);
			nextObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad*shotAngle)*-20;
			nextObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad*shotAngle)*-20;
		}
		else
		{
			nextObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,position.x + Mathf.Cos(Mathf.Deg2Rad*angle)*56 + Mathf.Sin(Mathf.Deg2Rad*angle)*front,position.y + Mathf.Cos(Mathf.Deg2Rad*angle)*front + Mathf.Sin(Mathf.Deg2Rad*angle)*56);
			nextObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad*shotAngle)*20;
			nextObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad*shotAngle)*20;
		}
		nextObject.animatorController = projectileAnimator;
		nextObject.animator = nextObject.GetComponent<Animator>();
		nextObject.animator.runtimeAnimatorController = nextObject.animatorController;
		nextObject.direction = direction;
		nextObject.angle = shotAngle;
		nextObject.explodeType = FPExplodeType.EXPLOSION;
		nextObject.sfxExplode = sfxBulletHit;
		nextObject.parentObject = this;
		nextObject.faction = faction;
		Action_PlaySound(sfxShoot);
	}
	
	/// <summary>
	/// Fires at 30 toward angle+90, 64 units out along the body's perpendicular, plus xOffset along
	/// the body axis.
	/// </summary>
	public void Action_FireSkyBullet (float xOffset) {
		ProjectileBasic nextObject;
		float up = 64;
		float shotAngle = angle+90;
		nextObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,position.x+Mathf.Cos(Mathf.Deg2Rad*angle)*xOffset+Mathf.Sin(Mathf.Deg2Rad*angle)*up,position.y + Mathf.Cos(Mathf.Deg2Rad*angle)*up + Mathf.Sin(Mathf.Deg2Rad*angle)*xOffset);
		nextObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad*shotAngle)*30;
		nextObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad*shotAngle)*30;
		nextObject.animatorController = projectileAnimator;
		nextObject.animator = nextObject.GetComponent<Animator>();
		nextObject.animator.runtimeAnimatorController = nextObject.animatorController;
		nextObject.direction = direction;
		nextObject.angle = shotAngle;
		nextObject.explodeType = FPExplodeType.WHITEBURST;
		nextObject.sfxExplode = null;
		nextObject.parentObject = this;
		nextObject.faction = faction;
		nextObject.ignoreInvincibility = true;
		
		// Places a ground marker to the side of the boss: count 0 gives -80, 1 gives +80, 2 gives
		// -160 and 3 gives +160 with spacing 80.
		float angleOffset = ( (currentSkyBullet % 2 * 2) - 1 ) * ((currentSkyBullet+2)/2) * bulletSpacing;
		Warning nextObject2 = (Warning)FPStage.CreateStageObject(Warning.classID,position.x+angleOffset,position.y);
		nextObject2.parentObject = this;
		nextObject2.warningBoxSize.x = 32;
		nextObject2.warningBoxSize.y = 64;
		nextObject2.top = false;
		nextObject2.right = false;
		nextObject2.left = false;
		nextObject2.bottom = true;
		nextObject2.duration = 100f;
		nextObject2.snapToParent = false;
		nextObject2.parentOffset.x = 0;
		nextObject2.parentOffset.y = 0;
		
		// State_DualCrash waits for this count to reach bulletsToFire.
		currentSkyBullet++;
		
		Action_StopSound();
		Action_PlaySound(sfxShoot);
	}
	
	/// <summary>
	/// Fires at 20 toward angle+270 from xOffset along the body axis, with no perpendicular offset.
	/// </summary>
	public void Action_FireDownBullet (float xOffset) {
		ProjectileBasic nextObject;
		float up = 0;
		float shotAngle = angle+270;
		nextObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,position.x+Mathf.Cos(Mathf.Deg2Rad*angle)*xOffset+Mathf.Sin(Mathf.Deg2Rad*angle)*up,position.y + Mathf.Cos(Mathf.Deg2Rad*angle)*up + Mathf.Sin(Mathf.Deg2Rad*angle)*xOffset);
		nextObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad*shotAngle)*20;
		nextObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad*shotAngle)*20;
		nextObject.animatorController = projectileAnimator;
		nextObject.animator = nextObject.GetComponent<Animator>();
		nextObject.animator.runtimeAnimatorController = nextObject.animatorController;
		nextObject.direction = direction;
		nextObject.angle = shotAngle;
		nextObject.explodeType = FPExplodeType.EXPLOSION;
		nextObject.sfxExplode = sfxBulletHit;
		nextObject.parentObject = this;
		nextObject.faction = faction;
		nextObject.ignoreInvincibility = true;
		Action_StopSound();
		Action_PlaySound(sfxShoot);
	}
	
	/// <summary>
	/// The rocket's direction field is fixed at FACING_RIGHT; its heading comes from angle, which
	/// is 0 or 180 depending on which way the boss faces.
	/// </summary>
	public void Action_FireRocket () {
		ProjectileRocket nextObject = (ProjectileRocket)FPStage.CreateStageObject(ProjectileRocket.classID,position.x,position.y+24);
		nextObject.animatorController = rocketAnimator;
		nextObject.animator = nextObject.GetComponent<Animator>();
		nextObject.animator.runtimeAnimatorController = nextObject.animatorController;
		nextObject.direction = FPDirection.FACING_RIGHT;
		if (direction == FPDirection.FACING_RIGHT)
			nextObject.angle = 0;
		else
			nextObject.angle = 180;
		nextObject.explodeType = FPExplodeType.WARHEADEXPLOSION;
		nextObject.rocketType = FPRocketType.NORMAL;
		nextObject.dropGravity = -0.375f;
		nextObject.sfxLaunch = sfxRocketLaunch;
		nextObject.sfxExplode = sfxRocketHit;
		nextObject.parentObject = this;
		nextObject.faction = faction;
		nextObject.targetObject = targetPlayer;
		// The spawn point has no effect on where the warning shows: it is snapped to the rocket
		// with zero offset, so it follows the rocket.
		Warning nextObject2 = (Warning)FPStage.CreateStageObject(Warning.classID,-1*800,800);
		nextObject2.parentObject = nextObject;
		nextObject2.warningBoxSize.x = 64;
		nextObject2.warningBoxSize.y = 64;
		nextObject2.top = true;
		nextObject2.left = true;
		nextObject2.right = true;
		nextObject2.bottom = true;
		nextObject2.duration = 120f;
		nextObject2.snapToParent = true;
		nextObject2.parentOffset.x = 0;
		nextObject2.parentOffset.y = 0;
		Action_PlaySound(sfxRocketLaunch);
	}
	
	/// <summary>
	/// Marks a 256-square area around the boss on its left and right edges only, for 100 ticks,
	/// without following the boss.
	/// </summary>
	public void Action_RocketWarning () {
		Warning nextObject = (Warning)FPStage.CreateStageObject(Warning.classID,position.x,position.y);
		nextObject.parentObject = this;
		nextObject.warningBoxSize.x = 256;
		nextObject.warningBoxSize.y = 256;
		nextObject.top = false;
		nextObject.right = true;
		nextObject.left = true;
		nextObject.bottom = false;
		nextObject.duration = 100f;
		nextObject.snapToParent = false;
		nextObject.parentOffset.x = 0;
		nextObject.parentOffset.y = 0;
		Action_PlaySoundUninterruptable(sfxRocketWarning);
	}
	
	/// <summary>
	/// With equal x positions, the current facing is kept.
	/// </summary>
	public void Action_FacePlayer () {
		if (targetPlayer != null)	//face player
		{
			if (position.x > targetPlayer.position.x) {
				direction = FPDirection.FACING_LEFT;
			}
			else if (position.x < targetPlayer.position.x) {
				direction = FPDirection.FACING_RIGHT;
			}
		}
	}
	
	/// <summary>
	/// Begins a dash at speed 14 toward the player. Movement in State_Dash waits until
	/// animationFlag is set again, because this call clears it.
	/// </summary>
	public void Action_Dash () {
		animationFlag = false;
		genericFlag = false;
		Action_FacePlayer();
		if (onGround)
		{
			groundVel = 14;
			if (direction == FPDirection.FACING_LEFT) {
				groundVel *= -1;
			}
		}
		else
		{
			velocity.x = 14;
			if (direction == FPDirection.FACING_LEFT) {
				velocity.x *= -1;
			}
		}
		genericTimer = 0;
		SetPlayerAnimation("TopSpeed",0,0);
		state = State_Dash;
	}
	
	public void Action_DualCrash () {
	}
	
	void State_Default () {
		// The sprite is cleared while the boss waits for the player to enter its activation box.
		spriteRenderer.sprite = null;
		// bossActivation holds half-widths. The player must be strictly inside position ±
		// bossActivation on both axes.
		if (!bossActivated && targetPlayer != null && targetPlayer.position.x > position.x - bossActivation.x && targetPlayer.position.x < position.x + bossActivation.x && targetPlayer.position.y > position.y - bossActivation.y && targetPlayer.position.y < position.y + bossActivation.y)
		{
			if (bgmBoss != null)
				FPAudio.PlayMusic(bgmBoss);			
			Action_PlayVoice(vaStart[UnityEngine.Random.Range(0,vaStart.Length-1)]);
			isTalking = true;
			voiceTimer = 240;
			FPStage.timeEnabled = true;
			bossActivated = true;
			FPBossHud bossHud = GetComponent<FPBossHud>();
			if (bossHud != null)
				bossHud.MoveIn();
			Action_Dash();
		}
	}
	
	void State_Dash () {
		SetPlayerAnimation("TopSpeed",0,0);
		// Until animationFlag is set, the dash only holds the TopSpeed animation and checks for
		// damage.
		if (animationFlag)
		{
			if (!genericFlag)
			{
				GuardFlash guard = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID,position.x,position.y);
				guard.parentObject = null;
				flashTime = 20;
				invincibility = 20;
				Action_PlaySoundUninterruptable(sfxDash);
				genericFlag = true;
			}
			
			Process360Movement();
			RotatePlayerUpright();
			genericTimer += FPStage.deltaTime;
			
			// Holding the input toward the facing side keeps the normal ground and air forces
			// pushing the boss forward.
			if (direction == FPDirection.FACING_RIGHT)
			{
				input.right = true;
				input.left = false;
			}
			else
			{
				input.right = false;
				input.left = true;
			}
			if (onGround)
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
			else
			{
				ApplyAirForces();
				ApplyGravityForce();
			}
			bool switchDirection = false;
			
			// After 20 ticks, the boss turns once it has passed the player. After 120 ticks it
			// turns anyway, or right away if there is no target.
			if (genericTimer > 20 && targetPlayer != null)
			{
				if (direction == FPDirection.FACING_RIGHT && position.x > targetPlayer.position.x)
				{
					switchDirection = true;
				}
				else if (direction == FPDirection.FACING_LEFT && position.x < targetPlayer.position.x)
				{
					switchDirection = true;
				}
			}
			if (genericTimer > 120f)
			{
				switchDirection = true;
			}
			
			if (switchDirection)
			{
				genericTimer = 0;
				// Clearing the inputs leaves no held direction while in State_Skid.
				input.left = false;
				input.right = false;
				state = State_Skid;
			}
		}
		
		InteractWithObjects();
	}
	
	void State_Skid () {
		
		Process360Movement();
		
		if (onGround)
		{
			ApplyGroundForces();
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
		}
		SetPlayerAnimation("Skidding",0,0);
		genericTimer += FPStage.deltaTime;

		if (genericTimer > 20f)
		{
			genericTimer = 0;
			// The counter runs 0–7. With health above desperationAttackHealth the order is shoot,
			// shoot, ground crash, shoot, shoot, jump, shoot, shoot. A counter outside 0–7 matches
			// no case and leaves the boss skidding.
			switch (nextAttack)
			{
			case 0:
			case 1:
			case 4:
			case 6:
				Action_FacePlayer();
				SetPlayerAnimation("Shooting",0,0);
				state = State_Shooting;
				Action_PlaySoundUninterruptable(sfxCharge);
				nextAttack++;
				break;
			case 2:
				direction = FPDirection.FACING_RIGHT;
				SetPlayerAnimation("Dual_Ground",0,0);
				state = State_DualCrash;
				nextAttack++;
				break;
			case 5:
				velocity.y = 12f;
				onGround = false;
				animationFlag = false;
				SetPlayerAnimation("Jumping",0,0);
				state = State_Jumping;
				Action_PlaySound(sfxJump);
				nextAttack++;
				break;
			case 3:
			case 7:
				if (health <= desperationAttackHealth) {
					Action_FacePlayer();
					SetPlayerAnimation("Missile",0,0);
					state = State_Missile;
					nextAttack++;
					// Only step 7 can reach 8, so wrapping here keeps the counter within 0–7.
					if (nextAttack > 7)
						nextAttack = 0;
					// The missile voice plays once per fight.
					if (!missileVoicePlayed)
					{
						missileVoicePlayed = true;
						Action_PlayVoice(vaExtra[0]);
					}
				} else {
					Action_FacePlayer();
					SetPlayerAnimation("Shooting",0,0);
					state = State_Shooting;
					Action_PlaySoundUninterruptable(sfxCharge);
					nextAttack++;
					if (nextAttack > 7)
						nextAttack = 0;
				}
				break;
			}
		}
		InteractWithObjects();
	}
	
	void State_Shooting () {
		Process360Movement();
		
		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
		}
		SetPlayerAnimation("Shooting",0,0);
		genericTimer += FPStage.deltaTime;
		// The clip must finish once (normalizedTime 1). The tick guard gives the newly set clip
		// time to start before its normalizedTime is read.
		if (genericTimer > 3 && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			Action_Dash();
		}
		InteractWithObjects();
	}
	
	void State_DualCrash () {
		angle = 0;
		
		// A hurt player within 32 units on either side gets a horizontal speed of 2 toward the
		// boss's x.
		if (targetPlayer != null && targetPlayer.state == targetPlayer.State_Hurt && targetPlayer.position.x > position.x - 32 && targetPlayer.position.x < position.x + 32)
		{
			if (targetPlayer.position.x < position.x)
				targetPlayer.velocity.x = 2;
			else
				targetPlayer.velocity.x = -2;
		}
		
		
		// Once enough bullets have gone up, the rain is aimed at 600 units above the current
		// position and timed to drop one bullet per 10 timer units.
		if (currentSkyBullet >= bulletsToFire)
		{
			skyBulletSpawnLocation = new Vector2(position.x,position.y+600);
			skyBulletTimer = bulletsToFire * 10;
			Action_Dash();
		}
		
		FPBaseObject nextObject = null;
		while (FPStage.ForEach(FPPlayer.classID,ref nextObject))//do stuff with players
		{
			FPPlayer nextPlayer = (FPPlayer)nextObject;
			if (FPCollision.CheckOOBB(this,hbAttack,nextObject,nextPlayer.hbTouch)
			    && nextPlayer.invincibilityTime <= 0)
			{
				nextPlayer.hitStun = 4;
				// This contact sets only vertical knockback and does not stun the boss, unlike the
				// check in Update.
				nextPlayer.hurtKnockbackY = 3;
				nextPlayer.healthDamage += 0.5f;
				nextPlayer.Action_HitSpark(this);
			}
		}
		
		InteractWithObjects();
	}
	
	void State_Jumping () {
		// After a jump from a skid, animationFlag is false, so movement updates only run on the
		// later fall after the air crash.
		if (animationFlag)
		{
			Process360Movement();
			RotatePlayerUpright();
		}
		genericTimer += FPStage.deltaTime;
		if (onGround)
		{
			ApplyGroundForces();
			Action_Dash();
			return;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
		}
		// Switches to the air crash after 20 airborne ticks, once the boss starts to fall.
		if (!onGround && genericTimer > 20 && velocity.y < 0)
		{
			genericTimer = 0;
			SetPlayerAnimation("Dual_Air",0,0);
			state = State_DualCrashAir;
			Warning nextObject2 = (Warning)FPStage.CreateStageObject(Warning.classID,position.x,position.y);
			nextObject2.parentObject = this;
			nextObject2.warningBoxSize.x = 64;
			nextObject2.warningBoxSize.y = 64;
			nextObject2.top = true;
			nextObject2.right = true;
			nextObject2.left = true;
			nextObject2.bottom = true;
			nextObject2.duration = 120f;
			nextObject2.snapToParent = true;
			nextObject2.parentOffset.x = 0;
			nextObject2.parentOffset.y = 0;
		}
		InteractWithObjects();
	}
	
	void State_DualCrashAir () {
		// Holds onGround false so the hover never counts as landing.
		onGround = false;
		Process360Movement();
		RotatePlayerUpright();
		direction = FPDirection.FACING_RIGHT;
		
		if (targetPlayer != null)
		{
			// Steers toward the player by 0.5 per tick, capped at 8 in either direction.
			if (position.x > targetPlayer.position.x)
				velocity.x = Mathf.Max(velocity.x -= 0.5f*FPStage.deltaTime,-8f);
			else
				velocity.x = Mathf.Min(velocity.x += 0.5f*FPStage.deltaTime,8f);
		}
		// hbTerrainCheck lifts the boss at 2 while it overlaps terrain; otherwise vertical speed
		// is held at 0.
		if (FPCollision.CheckTerrainOOBB(this,hbTerrainCheck))
			velocity.y = 2;
		else
			velocity.y = 0;
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= 120) {
			currentSkyBullet = 0;
			// The -999 stops State_Jumping from starting another air crash, so the boss falls
			// until it lands and then dashes.
			genericTimer = -999;
			if (velocity.x < 0)
				direction = FPDirection.FACING_LEFT;
			SetPlayerAnimation("Hover",0,0);
			animationFlag = true;
			state = State_Jumping;
		}
		InteractWithObjects();
	}
	
	void State_Missile () {
		Process360Movement();
		
		// The boss turns toward the player only while grounded, with its angle flattened to 0.
		if (onGround)
		{
			ApplyGroundForces();
			angle = 0;
			Action_FacePlayer();
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
		}
		SetPlayerAnimation("Missile",0,0);
		genericTimer += FPStage.deltaTime;
		// Ends the same way as State_Shooting: a few ticks and one full clip, then a dash.
		if (genericTimer > 3 && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			Action_Dash();
		}
		InteractWithObjects();
	}
}
