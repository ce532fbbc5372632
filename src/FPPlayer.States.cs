/*
 * Runs the player's movement and damage states as methods stored in the state field. Each state
 * applies physics through ApplyGroundForces, ApplyAirForces, ApplyGravityForce or
 * ApplyWaterForces, reads onGround and input, and may replace state with another method such as
 * State_Ground or State_InAir. Ground, air, ladder, hanging and swimming states pass character
 * moves to the matching Action_*_GroundMoves or Action_*_AirMoves, chosen by characterID.
 * Action_Hurt and Action_ShieldHurt read healthDamage, hurtKnockbackX/Y and damageType, which must
 * be set before the call, and clear them afterwards. Several states reuse genericTimer as their
 * own counter, so its value carries across a state change unless it is reset.
 */
using UnityEngine;

public partial class FPPlayer : FPBase360
{
   /// <summary>
   /// Forces are applied first. If onGround is then true, the else branch clears skidTimer and
   /// switches to State_Ground. Otherwise this call handles animation, variable jump height and the
   /// character's air moves.
   /// </summary>
   public void State_InAir()
   {
      this.ApplyAirForces();
      this.ApplyGravityForce();
      if (!this.onGround)
      {
         // Caps idleTimer at zero, so a positive idle count does not carry through the jump. A
         // negative value, such as the -fightStanceTime set on recovery, is kept.
         this.idleTimer = Mathf.Min(this.idleTimer, 0f);
         this.nextIdlePose = 0;
         // Velocity from a moving platform is added once when the player leaves it, then cleared
         // so it is not added again on the next call.
         if (this.currentPlatformVelocity.x != 0f || this.currentPlatformVelocity.y != 0f)
         {
            this.velocity += this.currentPlatformVelocity;
            this.currentPlatformVelocity = new Vector2(0f, 0f);
         }
         // Air drag is turned on for every airborne animation except Rolling.
         if (!this.airDrag && this.currentAnimation != "Rolling")
         {
            this.airDrag = true;
         }
         // While a spring carries the player upward, animation speed follows vertical speed.
         // velocity.y 5 gives 0.25 + 1.25 = 1.5, and velocity.y 11 or more reaches the 3 cap. Once
         // velocity.y goes negative the animation becomes Jumping.
         if (this.currentAnimation == "Spring")
         {
            if (this.velocity.y < 0f)
            {
               this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            }
            else
            {
               this.animator.speed = 0.25f + this.velocity.y * 0.25f;
               if (this.animator.speed > 3f)
               {
                  this.animator.speed = 3f;
               }
            }
         }
         else
         {
            // Falling faster than 2 downward with a water surface targeted switches to
            // State_Swimming. The return skips jump release and the character moves for this call.
            if (this.targetWaterSurface != null && this.velocity.y < -2f)
            {
               this.state = new FPObjectState(this.State_Swimming);
               return;
            }
            // Ground, hanging and stance animations still playing after leaving the ground are
            // replaced by Jumping.
            if (this.currentAnimation == "Walking" || this.currentAnimation == "Running" || this.currentAnimation == "TopSpeed" || this.currentAnimation == "Moonwalk" || this.currentAnimation == "Idle" || this.currentAnimation == "FightStance" || this.currentAnimation == "Hanging" || this.currentAnimation == "Shimmy" || this.currentAnimation == "Skidding" || this.currentAnimation == "ClimbingTop" || this.currentAnimation == "FightStance_In" || this.currentAnimation == "FightStance_Out" || this.currentAnimation == "AirAttackNeutral_Loop" || this.currentAnimation == "Crouching")
            {
               this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            }
            // Air guard and Blink animations play to their end (normalizedTime reaching 1) before
            // Jumping replaces them.
            if ((this.currentAnimation == "GuardAir" || this.currentAnimation == "GuardAirFast") || this.currentAnimation == "Blink")
            {
               if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
               {
                  this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
               }
            }
         }
         // Variable jump height: releasing jump caps upward speed at jumpRelease once, and
         // clearing the flag stops the cap from applying again. With jumpRelease 4, velocity.y 7
         // becomes 4, while 3 is left alone.
         if (!this.input.jumpHold && this.jumpReleaseFlag)
         {
            this.jumpReleaseFlag = false;
            if (this.velocity.y > this.jumpRelease)
            {
               this.velocity.y = this.jumpRelease;
            }
         }
         // Character-specific air moves run after all the generic air handling above.
         switch (this.characterID)
         {
            case FPCharacterID.LILAC:
               this.Action_Lilac_AirMoves();
               break;
            case FPCharacterID.CAROL:
            case FPCharacterID.BIKECAROL:
               this.Action_Carol_AirMoves();
               break;
            case FPCharacterID.MILLA:
               this.Action_Milla_AirMoves();
               break;
            case FPCharacterID.NEERA:
               this.Action_Neera_AirMoves();
               break;
         }
      }
      else
      {
         this.skidTimer = 0f;
         this.state = new FPObjectState(this.State_Ground);
      }
   }

   /// <summary>
   /// Horizontal input is cleared before ground forces, so looking up never walks. Releasing up
   /// resets genericTimer and returns to State_Ground.
   /// </summary>
   public void State_LookUp()
   {
      this.input.left = false;
      this.input.right = false;
      this.ApplyGroundForces();
      if (this.onGround)
      {
         this.angle = this.groundAngle;
         if (!this.input.up)
         {
            this.genericTimer = 0f;
            this.state = new FPObjectState(this.State_Ground);
         }
         else
         {
            // The camera pans up only after up has been held for 15
            // frames. genericTimer stops counting once it reaches that value.
            if (this.genericTimer >= 15f)
            {
               // Only the camera's target player changes the look offset. A player that is not the
               // target leaves the camera alone.
               if(FPCamera.stageCamera.targetPlayer == this)
               {
                  FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
               }
            }
            else
            {
               this.genericTimer += FPStage.deltaTime;
            }
            // A jump can still start from look-up.
            if (this.input.jumpPress)
            {
               this.Action_Jump();
            }
         }
         // Ground moves run only while grounded, including on the call that just switched back to
         // State_Ground.
         switch (this.characterID)
         {
            case FPCharacterID.LILAC:
               this.Action_Lilac_GroundMoves();
               break;
            case FPCharacterID.CAROL:
            case FPCharacterID.BIKECAROL:
               this.Action_Carol_GroundMoves();
               break;
            case FPCharacterID.MILLA:
               this.Action_Milla_GroundMoves();
               break;
            case FPCharacterID.NEERA:
               this.Action_Neera_GroundMoves();
               break;
         }
         return;
      }
      // Losing the ground while looking up switches to the air state with the Jumping animation.
      this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
      this.state = new FPObjectState(this.State_InAir);
   }

   /// <summary>
   /// Works like State_LookUp, but for holding down. The camera pans down after a longer hold of
   /// 60, and character ground moves also run on the call that leaves the ground.
   /// </summary>
   public void State_Crouching()
   {
      this.input.left = false;
      this.input.right = false;
      this.ApplyGroundForces();
      if (this.onGround)
      {
         this.angle = this.groundAngle;
         if (!this.input.down)
         {
            this.genericTimer = 0f;
            this.state = new FPObjectState(this.State_Ground);
         }
         else
         {
            // Once 60 is reached the camera pans down and genericTimer stops counting, except for
            // MILLA. Her timer keeps counting, and after 180 she switches once to Crouching_Pose.
            if (this.genericTimer >= 60f)
            {
               if (FPCamera.stageCamera.targetPlayer == this)
               {
                  FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookDownSize;
               }
               if (this.characterID == FPCharacterID.MILLA)
               {
                  if (this.genericTimer > 180f && this.currentAnimation != "Crouching_Pose")
                  {
                     this.SetPlayerAnimation("Crouching_Pose", 0f, 0f);
                  }
                  else
                  {
                     this.genericTimer += FPStage.deltaTime;
                  }
               }
            }
            else
            {
               this.genericTimer += FPStage.deltaTime;
            }
            // CAROL does not jump from a crouch in this method. BIKECAROL, a separate ID, still
            // can.
            if (this.characterID != FPCharacterID.CAROL && this.input.jumpPress)
            {
               this.Action_Jump();
            }
         }
      }
      else
      {
         this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
         this.state = new FPObjectState(this.State_InAir);
      }
      // This switch sits outside the onGround check. Unlike in State_LookUp, the ground moves run
      // even after the switch to State_InAir.
      switch (this.characterID)
      {
         case FPCharacterID.LILAC:
            this.Action_Lilac_GroundMoves();
            break;
         case FPCharacterID.CAROL:
         case FPCharacterID.BIKECAROL:
            this.Action_Carol_GroundMoves();
            break;
         case FPCharacterID.MILLA:
            this.Action_Milla_GroundMoves();
            break;
         case FPCharacterID.NEERA:
            this.Action_Neera_GroundMoves();
            break;
      }
   }

   /// <summary>
   /// Ladder movement sets velocity directly from input at climbingSpeed. onGround is cleared on
   /// every call, and jump or attack leaves the ladder.
   /// </summary>
   public void State_LadderClimb()
   {
      if (!this.airDrag)
      {
         this.airDrag = true;
      }
      // Sideways movement on the ladder happens only when allowLadderXMovement is set; otherwise x
      // velocity is held at zero.
      if (!this.allowLadderXMovement)
      {
         this.velocity.x = 0f;
      }
      else if (this.input.right)
      {
         this.velocity.x = this.climbingSpeed;
      }
      else if (this.input.left)
      {
         this.velocity.x = -this.climbingSpeed;
      }
      else
      {
         this.velocity.x = 0f;
      }
      this.angle = 0f;
      // MILLA's energy is refilled to 100 on every call while climbing. Hanging, swimming and
      // grounded guarding do the same.
      if (this.characterID == FPCharacterID.MILLA)
      {
         this.energy = 100f;
      }
      // specialAttackDirection is set to 1 by up and to 0 by down, and left alone otherwise. The
      // camera look-up below therefore stays on after up is released, until down is pressed.
      if (this.input.up)
      {
         this.velocity.y = this.climbingSpeed;
         this.specialAttackDirection = 1;
      }
      else if (this.input.down)
      {
         this.specialAttackDirection = 0;
         // Pressing down while standing on ground ends the climb.
         if (this.onGround)
         {
            this.state = new FPObjectState(this.State_Ground);
            return;
         }
         this.velocity.y = -this.climbingSpeed;
      }
      else
      {
         this.velocity.y = 0f;
      }
      if (this.specialAttackDirection == 1)
      {
         if (FPCamera.stageCamera.targetPlayer == this)
         {
            FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
         }
      }
      this.onGround = false;
      // Leaving the ladder sets groundVel to -2, 2 or 0 from the held direction, clears
      // targetGimmick and sets barTimer to 10.
      if (this.input.jumpPress || this.input.attackPress)
      {
         if (this.input.left)
         {
            this.groundVel = -2f;
         }
         else if (this.input.right)
         {
            this.groundVel = 2f;
         }
         else
         {
            this.groundVel = 0f;
         }
         // Down plus jump or attack drops off with zero vertical speed. Otherwise Action_Jump
         // starts a normal jump.
         if (this.input.down)
         {
            this.velocity.y = 0f;
            this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            // The state switches to State_InAir, which is also called directly so the drop starts
            // this frame.
            this.state = new FPObjectState(this.State_InAir);
            this.State_InAir();
            this.targetGimmick = null;
            this.barTimer = 10f;
         }
         else
         {
            this.velocity.y = 0f;
            this.Action_Jump();
            this.targetGimmick = null;
            this.barTimer = 10f;
         }
         // An attack press also runs the character's air moves right after leaving, so the attack
         // can start on the same call.
         if (this.input.attackPress)
         {
            switch (this.characterID)
            {
               case FPCharacterID.LILAC:
                  this.Action_Lilac_AirMoves();
                  break;
               case FPCharacterID.CAROL:
               case FPCharacterID.BIKECAROL:
                  this.Action_Carol_AirMoves();
                  break;
               case FPCharacterID.MILLA:
                  this.Action_Milla_AirMoves();
                  break;
               case FPCharacterID.NEERA:
                  this.Action_Neera_AirMoves();
                  break;
            }
         }
      }
   }

   /// <summary>
   /// Freezes the player in ClimbingTop at the top of a ladder. Once genericTimer exceeds 0, the
   /// player is lifted by halfHeight, terrain collision is restored and State_Ground takes over.
   /// When the timer starts at 0 and deltaTime is positive, this happens on the first call.
   /// terrainCollision is turned off only while the timer stays at or below zero.
   /// </summary>
   public void State_LadderTop()
   {
      this.velocity.x = 0f;
      this.velocity.y = 0f;
      this.groundVel = 0f;
      this.angle = 0f;
      this.onGround = true;
      this.SetPlayerAnimation("ClimbingTop", 0f, 0f);
      this.genericTimer += FPStage.deltaTime;
      if (this.genericTimer > 0f)
      {
         this.genericTimer = 0f;
         this.position.y += this.halfHeight;
         // Camera slack equal to halfHeight goes with the sudden position change.
         FPCamera.stageCamera.AddSlack(0f, this.halfHeight);
         this.groundVel = 0f;
         this.terrainCollision = true;
         this.state = new FPObjectState(this.State_Ground);
         return;
      }
      this.terrainCollision = false;
   }

   /// <summary>
   /// Keeps the player attached to targetGimmick at gimmickOffset. Left and right shimmy by moving
   /// the offset, and jump, guard or attack let go.
   /// </summary>
   public void State_Hanging()
   {
      if (!this.airDrag)
      {
         this.airDrag = true;
      }
      this.velocity.x = 0f;
      this.velocity.y = 0f;
      if (this.characterID == FPCharacterID.MILLA)
      {
         this.energy = 100f;
      }
      // Position is rebuilt from the gimmick on every call, so a moving gimmick carries the player
      // with it.
      if (this.targetGimmick != null)
      {
         this.position.x = this.targetGimmick.position.x + this.gimmickOffset.x;
         this.position.y = this.targetGimmick.position.y + this.gimmickOffset.y;
      }
      this.angle = 0f;
      this.groundAngle = 0f;
      if (this.childAnimator != null)
      {
         this.childSprite.angle = 0f;
      }
      if (this.input.left)
      {
         this.direction = FPDirection.FACING_LEFT;
      }
      else if (this.input.right)
      {
         this.direction = FPDirection.FACING_RIGHT;
      }
      // Shimmying moves the offset by 5 per unit of deltaTime until that side's edge flag is set.
      // Moving one way clears the opposite edge flag, so the player can move back.
      if (this.input.right && !this.hangingRightEdge)
      {
         this.SetPlayerAnimation("Shimmy", 0f, 0f);
         this.gimmickOffset.x += 5f * FPStage.deltaTime;
         this.hangingLeftEdge = false;
      }
      else if (this.input.left && !this.hangingLeftEdge)
      {
         this.SetPlayerAnimation("Shimmy", 0f, 0f);
         this.gimmickOffset.x -= 5f * FPStage.deltaTime;
         this.hangingRightEdge = false;
      }
      else
      {
         this.SetPlayerAnimation("Hanging", 0f, 0f);
         if (this.childAnimator != null)
         {
            // When the child animator is on Hanging_Loop, it is replayed at the main animator's
            // normalizedTime plus 0.365.
            if (this.childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hanging_Loop"))
            {
               if (!this.childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hanging"))
               {
                  this.childAnimator.Play("Hanging_Loop", -1, this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.365f);
               }
            }
         }
      }
      this.onGround = false;
      // Letting go clears the gimmick and the offset first, so the next hang starts from a zero
      // offset.
      if (this.input.jumpPress || this.input.guardPress || this.input.attackPress)
      {
         this.targetGimmick = null;
         this.gimmickOffset = new Vector2(0f, 0f);
         if (this.input.left)
         {
            this.groundVel = -2f;
         }
         else if (this.input.right)
         {
            this.groundVel = 2f;
         }
         else
         {
            this.groundVel = 0f;
         }
         // Down or guard drops straight off with velocity.y -2. Otherwise the player jumps off.
         if (this.input.down || this.input.guardPress)
         {
            this.state = new FPObjectState(this.State_InAir);
            this.velocity.y = -2f;
            this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
         }
         else
         {
            this.Action_Jump();
         }
         if (this.input.attackPress)
         {
            switch (this.characterID)
            {
               case FPCharacterID.LILAC:
                  this.Action_Lilac_AirMoves();
                  break;
               case FPCharacterID.CAROL:
               case FPCharacterID.BIKECAROL:
                  this.Action_Carol_AirMoves();
                  break;
               case FPCharacterID.MILLA:
                  this.Action_Milla_AirMoves();
                  break;
               case FPCharacterID.NEERA:
                  this.Action_Neera_AirMoves();
                  break;
            }
         }
         this.barTimer = 10f;
      }
   }

   /// <summary>
   /// Stays in water only while targetWaterSurface is set. Without one it falls back to
   /// State_InAir; touching ground switches to State_Ground.
   /// </summary>
   public void State_Swimming()
   {
      if (this.targetWaterSurface == null)
      {
         this.state = new FPObjectState(this.State_InAir);
         return;
      }
      this.ApplyAirForces();
      this.ApplyWaterForces();
      this.RotatePlayerUpright();
      if (!this.airDrag)
      {
         this.airDrag = true;
      }
      this.SetPlayerAnimation("Swimming", 0f, 0f);
      // Animation speed grows with vertical speed in either direction. velocity.y -2 gives 0.75 +
      // 0.5 = 1.25.
      this.animator.speed = 0.75f + Mathf.Abs(this.velocity.y * 0.25f);
      if (!this.onGround)
      {
         // Each case returns after its air moves, so nothing else runs on a swimming call.
         switch (this.characterID)
         {
            case FPCharacterID.LILAC:
               this.Action_Lilac_AirMoves();
               return;
            case FPCharacterID.CAROL:
            case FPCharacterID.BIKECAROL:
               this.Action_Carol_AirMoves();
               return;
            case FPCharacterID.MILLA:
               this.energy = 100f;
               this.Action_Milla_AirMoves();
               return;
            case FPCharacterID.NEERA:
               this.Action_Neera_AirMoves();
               return;
            default:
               return;
         }
      }
      else
      {
         this.state = new FPObjectState(this.State_Ground);
      }
   }

   /// <summary>
   /// Runs a guard animation on the ground or in the air. The state changes when that animation's
   /// normalizedTime reaches 1, and until then the matching forces apply.
   /// </summary>
   public void State_Guard()
   {
      if (!this.input.jumpHold && this.jumpReleaseFlag)
      {
         this.jumpReleaseFlag = false;
         if (this.velocity.y > this.jumpRelease)
         {
            this.velocity.y = this.jumpRelease;
         }
      }
      // The guard animation never plays slower than normal speed, so the end check below is always
      // reached.
      this.animator.speed = Mathf.Max(1f, this.animator.speed);
      if (this.childAnimator != null)
      {
         this.childAnimator.speed = Mathf.Max(1f, this.childAnimator.speed);
      }
      // Choosing the next state depends on onGround when the animation ends. The code below still
      // applies forces for this call.
      if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
      {
         if (this.onGround)
         {
            this.state = new FPObjectState(this.State_Ground);
            // A MILLA who is moving at or above runThreshold goes straight into the running loop
            // instead of the standing animation.
            if (this.characterID == FPCharacterID.MILLA && this.groundVel >= this.runThreshold)
            {
               this.SetPlayerAnimation("Running", 0f, 0f);
               this.animator.Play("Running_Loop");
            }
            else
            {
               // A negative idleTimer, such as the -fightStanceTime from recovery, makes MILLA
               // return to FightStance.
               if (this.characterID == FPCharacterID.MILLA && this.idleTimer < 0f)
               {
                  this.SetPlayerAnimation("FightStance", 0f, 0f);
               }
            }
         }
         else
         {
            // The two Jumping calls differ only in their first argument. LILAC gets 0.7 unless she
            // was in GuardAirFast.
            if (this.characterID == FPCharacterID.LILAC && this.currentAnimation != "GuardAirFast")
            {
               this.SetPlayerAnimation("Jumping", 0.7f, 0.5f);
            }
            else
            {
               this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            }
            this.state = new FPObjectState(this.State_InAir);
         }
      }
      if (this.onGround)
      {
         // A jump during a ground guard is a soft jump and the state stays Guard. LILAC uses
         // GuardAirFast when |groundVel| is above 12, for example at 13.
         if (this.input.jumpPress)
         {
            this.Action_SoftJump();
            if (this.characterID == FPCharacterID.LILAC && Mathf.Abs(this.groundVel) > 12f)
            {
               this.SetPlayerAnimation("GuardAirFast", 0.5f, 0.5f);
            }
            else
            {
               this.SetPlayerAnimation("GuardAir", 0.5f, 0.5f);
            }
         }
         // The player can't steer while the ground Guard animation is playing.
         if (this.currentAnimation == "Guard")
         {
            this.input.left = false;
            this.input.right = false;
         }
         if (this.characterID == FPCharacterID.MILLA)
         {
            this.energy = 100f;
         }
         this.ApplyGroundForces();
         this.angle = this.groundAngle;
         return;
      }
      this.ApplyAirForces();
      this.ApplyGravityForce();
      // In water, guarding adds an extra 0.3 upward per unit of deltaTime and caps falling speed
      // at -4.5.
      if (this.targetWaterSurface != null)
      {
         this.ApplyWaterForces();
         this.velocity.y += 0.3f * FPStage.deltaTime;
         if (this.velocity.y < -4.5f)
         {
            this.velocity.y = -4.5f;
         }
      }
   }

   /// <summary>
   /// Applies a hit that reaches the shield. Being in KO or invincible ignores it, and an active
   /// guard cancels it. Otherwise the shield blocks or loses strength, knockback is cleared and
   /// invincibility is granted.
   /// </summary>
   public void Action_ShieldHurt()
   {
      // Delegates compare equal by target and method, so a new FPObjectState built from State_KO
      // matches the current state when the player is KO.
      if (this.state == new FPObjectState(this.State_KO))
      {
         return;
      }
      if (this.invincibilityTime > 0f)
      {
         this.healthDamage = 0f;
         return;
      }
      // A guard older than GUARD_VULNERABILITY_PERIOD absorbs the hit. guardEffectFlag makes the
      // flash, sound and hitStun of at least 5 happen once while it stays set.
      if (this.guardTime > GUARD_VULNERABILITY_PERIOD)
      {
         if (!this.guardEffectFlag)
         {
            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
            guardFlash.render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            FPAudio.PlaySfx(FPAudio.SFX_GUARDSUCCESS);
            this.guardEffectFlag = true;
            this.hitStun = Mathf.Max(this.hitStun, 5f);
         }
         this.healthDamage = 0f;
         return;
      }
      // Damage whose type matches shieldID is blocked without wear, with at least 120
      // invincibility under STRONG_SHIELDS and 30 otherwise.
      if (this.damageType == this.shieldID)
      {
         this.Action_PlaySoundUninterruptable(this.sfxShieldBlock);
         if (this.IsPowerupActive(FPPowerup.STRONG_SHIELDS, FPPowerup.STORY_MODE))
         {
            this.invincibilityTime = Mathf.Max(this.invincibilityTime, 120f);
         }
         else
         {
            this.invincibilityTime = Mathf.Max(this.invincibilityTime, 30f);
         }
      }
      else
      {
         // Other damage wears the shield down: a shieldHealth of 3 becomes 2, and 1 or less breaks
         // it to 0.
         if (this.shieldHealth > 1)
         {
            this.Action_PlaySoundUninterruptable(this.sfxShieldHit);
            this.shieldHealth--;
         }
         else
         {
            this.Action_PlaySoundUninterruptable(this.sfxShieldBreak);
            this.shieldHealth = 0;
         }
         if (this.IsPowerupActive(FPPowerup.STRONG_SHIELDS, FPPowerup.STORY_MODE))
         {
            this.flashTime = 120f;
         }
         else if (this.potions[FPSaveManager.POTION_STRONG_SHIELDS] > 0)
         {
            // Each strong-shield potion adds 0.12 to the flash: 5 potions give 30.6.
            this.flashTime = 30f + (float)this.potions[FPSaveManager.POTION_STRONG_SHIELDS] * 0.12f;
         }
         else
         {
            this.flashTime = 30f;
         }
      }
      // Knockback and damage are cleared so nothing from this hit reaches later hurt handling.
      this.hurtKnockbackX = 0f;
      this.hurtKnockbackY = 0f;
      this.healthDamage = 0f;
      if (this.IsPowerupActive(FPPowerup.STRONG_SHIELDS, FPPowerup.STORY_MODE))
      {
         this.invincibilityTime = Mathf.Max(this.invincibilityTime, 120f);
      }
      else
      {
         this.invincibilityTime = Mathf.Max(this.invincibilityTime, 30f);
      }
      // damageType is reset to -1 so the next hit's type is not confused with this one.
      this.damageType = -1;
      ShieldHit shieldHit = (ShieldHit)FPStage.CreateStageObject(ShieldHit.classID, this.position.x, this.position.y);
      shieldHit.parentObject = this;
   }

   public void Action_HitSpark(FPBaseObject origin)
   {
      if (!this.guardEffectFlag)
      {
         // The spark appears three quarters of the way from the origin to the player, jittered by
         // up to 20 on each axis. A player at x 100 hit from x 200 gives 125 before jitter. No
         // spark appears while guardEffectFlag is set.
         FPStage.CreateStageObject(HitSpark.classID, (this.position.x * 3f + origin.position.x) * 0.25f + Random.Range(-20f, 20f), (this.position.y * 3f + origin.position.y) * 0.25f + Random.Range(-20f, 20f));
      }
   }

   /// <summary>
   /// Applies normal damage and knockback. It exits early on KO, invincibility or an active guard,
   /// and can turn the hit into an automatic guard. Otherwise it chooses between KO and State_Hurt,
   /// then subtracts healthDamage.
   /// </summary>
   public void Action_Hurt()
   {
      if (this.state == new FPObjectState(this.State_KO))
      {
         return;
      }
      if (this.invincibilityTime > 0f)
      {
         this.healthDamage = 0f;
         return;
      }
      if (this.guardTime > GUARD_VULNERABILITY_PERIOD)
      {
         if (!this.guardEffectFlag)
         {
            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
            guardFlash.render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            FPAudio.PlaySfx(FPAudio.SFX_GUARDSUCCESS);
            this.guardEffectFlag = true;
            this.hitStun = Mathf.Max(this.hitStun, 5f);
         }
         this.healthDamage = 0f;
         return;
      }
      // With EASY_GUARDING and without NO_GUARDING, an unguarded player in one of the listed
      // states gets a simulated guard press and a run of the character's move handler instead of
      // taking damage. Some states qualify only in the air or only on the ground.
      if (this.IsPowerupActive(FPPowerup.EASY_GUARDING, FPPowerup.STORY_MODE) && !this.IsPowerupActive(FPPowerup.NO_GUARDING) && this.guardTime <= 0f && ((this.state == new FPObjectState(this.State_Ground) || this.state == new FPObjectState(this.State_InAir) || this.state == new FPObjectState(this.State_LookUp) || this.state == new FPObjectState(this.State_Crouching) || this.state == new FPObjectState(this.State_Swimming) || this.state == new FPObjectState(this.State_Lilac_Cyclone)) || ((this.state == new FPObjectState(this.State_Lilac_Uppercut) && !this.onGround) || ((this.state == new FPObjectState(this.State_Lilac_DivekickPt2) || (this.state == new FPObjectState(this.State_Carol_Roll) && this.onGround)) || (this.state == new FPObjectState(this.State_Milla_ShieldRelease) || this.state == new FPObjectState(this.State_Milla_Dig) || this.state == new FPObjectState(this.State_Milla_Float))))))
      {
         this.input.guardPress = true;
         this.healthDamage = 0f;
         if (!this.onGround)
         {
            switch (this.characterID)
            {
               case FPCharacterID.LILAC:
                  this.Action_Lilac_AirMoves();
                  break;
               case FPCharacterID.CAROL:
               case FPCharacterID.BIKECAROL:
                  this.Action_Carol_AirMoves();
                  break;
               case FPCharacterID.MILLA:
                  this.Action_Milla_AirMoves();
                  break;
               case FPCharacterID.NEERA:
                  this.Action_Neera_AirMoves();
                  break;
            }
         }
         else
         {
            switch (this.characterID)
            {
               case FPCharacterID.LILAC:
                  this.Action_Lilac_GroundMoves();
                  break;
               case FPCharacterID.CAROL:
               case FPCharacterID.BIKECAROL:
                  this.Action_Carol_GroundMoves();
                  break;
               case FPCharacterID.MILLA:
                  this.Action_Milla_GroundMoves();
                  break;
               case FPCharacterID.NEERA:
                  this.Action_Neera_GroundMoves();
                  break;
            }
         }
         return;
      }
      // Knockback keeps 75% of current velocity, and the vertical part gets 2 more.
      this.velocity.x = this.velocity.x * 0.75f + this.hurtKnockbackX;
      this.velocity.y = this.velocity.y * 0.75f + 2f + this.hurtKnockbackY;
      if (!this.superArmor)
      {
         // Hit1 plays when the knockback pushes the way the player faces; otherwise Hit2 plays.
         // superArmor keeps the current animation.
         if ((this.direction == FPDirection.FACING_LEFT && this.hurtKnockbackX < 0f) || (this.direction == FPDirection.FACING_RIGHT && this.hurtKnockbackX > 0f))
         {
            this.SetPlayerAnimation("Hit1", 0f, 0f);
         }
         else
         {
            this.SetPlayerAnimation("Hit2", 0f, 0f);
         }
      }
      // Sideways speed is forced to at least 2. With vx 4 and knockback -3, 0.75 × 4 - 3 = 0,
      // which becomes -2 because the knockback is not positive.
      if (this.velocity.x < 1f && this.velocity.x > -1f)
      {
         if (this.hurtKnockbackX > 0f)
         {
            this.velocity.x = 2f;
         }
         else
         {
            this.velocity.x = -2f;
         }
      }
      this.genericTimer = 0f;
      this.onGround = false;
      this.groundAngle = 0f;
      // KO is decided from health before this hit's healthDamage is subtracted below. A hit that
      // takes health from positive to zero or below goes through the hurt branch.
      if (this.health <= 0f)
      {
         this.hurtKnockbackX = this.velocity.x;
         this.hurtKnockbackY = 0f;
         this.nextAttack = 0;
         // genericTimer -20 starts State_KO's slow-motion phase. nextAttack is reused as the
         // revive press counter.
         this.genericTimer = -20f;
         this.invincibilityTime = 200f;
         this.state = new FPObjectState(this.State_KO);
         this.velocity.y = 8f;
         this.velocity.x = this.velocity.x * 2f;
         this.Action_PlaySoundUninterruptable(this.sfxKO);
         this.Action_PlayVoice(this.vaKO);
         // When the camera's player has no lives left, the music fades and the stage timer stops.
         if (this.lives == 0 && FPCamera.stageCamera.targetPlayer == this)
         {
            FPAudio.FadeMusic();
            FPStage.timeEnabled = false;
         }
      }
      else
      {
         // superArmor keeps the current state and skips the switch to State_Hurt. Blink is stopped
         // first so it does not linger.
         this.hurtKnockbackX = 0f;
         this.hurtKnockbackY = 0f;
         if (!this.superArmor)
         {
            if (this.state == new FPObjectState(this.State_Lilac_Blink))
            {
               this.Action_StopBlink();
            }
            this.state = new FPObjectState(this.State_Hurt);
            this.Action_StopSound();
         }
         this.Action_PlaySoundUninterruptable(this.sfxHurt);
         // The hit voice plays only when the player was not already flashing from an earlier hit.
         if (this.flashTime <= 0f)
         {
            this.Action_StopVoice();
            this.audioChannel[CHANNEL_VOICE].PlayOneShot(this.vaHit[Random.Range(0, this.vaHit.Length)]);
         }
         this.invincibilityTime = Mathf.Max(this.invincibilityTime, 60f);
         this.flashTime = 60f;
      }
      // DOUBLE_DAMAGE subtracts healthDamage a second time.
      this.health -= this.healthDamage;
      if (this.IsPowerupActive(FPPowerup.DOUBLE_DAMAGE))
      {
         this.health -= this.healthDamage;
      }
      this.healthDamage = 0f;
   }

   /// <summary>
   /// Locks steering and applies ground or air physics until genericTimer, zeroed by Action_Hurt,
   /// reaches 20. It then returns to ground or air.
   /// </summary>
   public void State_Hurt()
   {
      this.input.left = false;
      this.input.right = false;
      if (this.onGround)
      {
         this.ApplyGroundForces();
      }
      else
      {
         this.ApplyAirForces();
         this.ApplyGravityForce();
      }
      this.genericTimer += FPStage.deltaTime;
      if (this.genericTimer >= 20f)
      {
         if (this.onGround)
         {
            this.state = new FPObjectState(this.State_Ground);
            return;
         }
         this.SetPlayerAnimation("Jumping", 1f, 0.5f);
         this.state = new FPObjectState(this.State_InAir);
      }
   }

   /// <summary>
   /// Holds the player still with at least 5 invincibility. velocity.x is zeroed before use, so
   /// attackPower comes out as 3 and knockback x as 4.5, negated when facing left.
   /// </summary>
   public void State_Ball()
   {
      if (!this.airDrag)
      {
         this.airDrag = true;
      }
      this.invincibilityTime = Mathf.Max(this.invincibilityTime, 5f);
      this.velocity.x = 0f;
      this.velocity.y = 0f;
      this.attackPower = 3f + Mathf.Abs(this.velocity.x / 7.5f);
      this.attackEnemyInvTime = 5f;
      this.attackKnockback.x = Mathf.Max(Mathf.Abs(this.velocity.x * 1.5f), 4.5f);
      if (this.direction == FPDirection.FACING_LEFT)
      {
         this.attackKnockback.x = -this.attackKnockback.x;
      }
   }

   public void State_Ball_Physics()
   {
      if (!this.airDrag)
      {
         this.airDrag = true;
      }
      if (this.onGround)
      {
         this.angle = this.groundAngle;
         // Slope acceleration converts degrees to radians. On a 30° slope sin gives 0.5, so
         // groundVel changes by -0.117 per unit of deltaTime, and speed is clamped to ±24.
         this.groundVel += Mathf.Sin(this.groundAngle * 0.017453292f) * -0.234375f * FPStage.deltaTime;
         if (this.groundVel > 24f)
         {
            this.groundVel = 24f;
         }
         else if (this.groundVel < -24f)
         {
            this.groundVel = -24f;
         }
      }
      else
      {
         this.ApplyAirForces();
         this.ApplyGravityForce();
      }
      this.invincibilityTime = Mathf.Max(this.invincibilityTime, 5f);
      // Attack strength grows with horizontal speed: vx 15 gives power 3 + 2 = 5 and knockback
      // max(22.5, 4.5) = 22.5.
      this.attackPower = 3f + Mathf.Abs(this.velocity.x / 7.5f);
      this.attackEnemyInvTime = 5f;
      this.attackKnockback.x = Mathf.Max(Mathf.Abs(this.velocity.x * 1.5f), 4.5f);
      if (this.direction == FPDirection.FACING_LEFT)
      {
         this.attackKnockback.x = -this.attackKnockback.x;
      }
   }

   /// <summary>
   /// Runs the knockout, a timed fall and bounce, and revival by repeated presses. genericTimer
   /// phases run from -20 (slow motion) through 1–10 (on ground) to 20 (after the bounce).
   /// </summary>
   public void State_KO()
   {
      // BIKECAROL falls back to the stats, sounds and animator of swapCharacter. Because
      // characterID changes here, this branch runs once per knockout.
      if (this.characterID == FPCharacterID.BIKECAROL)
      {
         this.characterID = this.swapCharacter.characterID;
         this.topSpeed = this.swapCharacter.topSpeed;
         this.acceleration = this.swapCharacter.acceleration;
         this.deceleration = this.swapCharacter.deceleration;
         this.airAceleration = this.swapCharacter.airAceleration;
         this.skidDeceleration = this.swapCharacter.skidDeceleration;
         this.skidThreshold = this.swapCharacter.skidThreshold;
         this.gravityStrength = this.swapCharacter.gravityStrength;
         this.jumpStrength = this.swapCharacter.jumpStrength;
         this.jumpRelease = this.swapCharacter.jumpRelease;
         this.climbingSpeed = this.swapCharacter.climbingSpeed;
         this.sfxJump = this.swapCharacter.sfxJump;
         this.sfxSkid = this.swapCharacter.sfxSkid;
         this.sfxIdle = this.swapCharacter.sfxIdle;
         this.sfxMove = this.swapCharacter.sfxMove;
         this.swapCharacter = this.swapCharacter.swapCharacter;
         this.animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
         this.hasSpecialItem = false;
         this.hasSwitchedAnimators = true;
         if (this.childSprite != null)
         {
            this.childSprite.childSprite.enabled = true;
         }
         this.audioChannel[CHANNEL_BIKEIDLE].Stop();
         this.audioChannel[CHANNEL_BIKEMOVE].Stop();
         for (int i = 0; i < this.debrisSprites.Length; i++)
         {
            Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y);
            // Debris spreads across the pieces. With 4 sprites the base x speed is -6, -2, 2 and 6
            // before the ±8 random part and the extra -8 shift.
            debris.velocity.x = Random.Range(-8f, 8f) - 8f + ((float)i + 0.5f) * (16f / (float)this.debrisSprites.Length);
            debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
            debris.gravityStrength = -0.7f;
            debris.debrisSprite = this.debrisSprites[i];
            debris.playSound = true;
         }
         FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
      }
      this.input.left = false;
      this.input.right = false;
      if (this.onGround)
      {
         this.ApplyGroundForces();
         this.angle = this.groundAngle;
         this.SetPlayerAnimation("KO_Ground", 1f, 0.5f);
      }
      else
      {
         this.ApplyAirForces();
         this.ApplyGravityForce();
         // Gravity is applied twice, so a knocked-out player falls at double rate.
         this.ApplyGravityForce();
      }
      if (this.genericTimer <= 0f)
      {
         // Below -1 the timer counts up with game speed 0.25. Between -1 and 0 normal speed
         // returns and the timer waits for landing.
         if (this.genericTimer < -1f)
         {
            this.genericTimer += FPStage.deltaTime;
            FPStage.SetGameSpeed(0.25f);
         }
         else
         {
            FPStage.SetGameSpeed(1f);
         }
         if (!this.onGround)
         {
            this.SetPlayerAnimation("KO_Fall", 1f, 0.5f);
         }
         else
         {
            // Landing while the timer is at or below 0 moves it to 1 and spawns 5 dust puffs at x
            // offsets -24, -12, 0, 12 and 24.
            this.genericTimer = 1f;
            FPStage.SetGameSpeed(1f);
            this.SetPlayerAnimation("KO_Ground", 1f, 0.5f);
            for (int j = 0; j < 5; j++)
            {
               Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, this.position.x, this.position.y);
               dust.parentObject = this;
               dust.xOffset = -24f + (float)j * 12f;
               dust.yOffset = -32f;
               dust.velocity = new Vector2(0f, 0f);
               dust.scale = new Vector3(1f, 1f, 1f);
            }
         }
      }
      else if (this.genericTimer > 0f && this.genericTimer < 10f)
      {
         this.genericTimer += FPStage.deltaTime;
      }
      else
      {
         // Once the timer reaches 10 it jumps to 20, so the bounce with velocity.y 6 and x from
         // hurtKnockbackX happens once.
         if (this.genericTimer >= 10f && this.genericTimer < 20f)
         {
            this.genericTimer = 20f;
            this.onGround = false;
            this.velocity.y = 6f;
            this.velocity.x = this.hurtKnockbackX;
            this.SetPlayerAnimation("KO_Bounce", 1f, 0.5f);
         }
      }
      if (this.genericTimer >= -1f)
      {
         // Reviving needs lives left, no NO_REVIVALS and position.y above newYboundaryB minus
         // halfHeight. Each press counts in nextAttack and raises invincibility to 80. STORY_MODE
         // presses automatically each time invincibility decays below 65.
         if (this.lives > 0 && !this.IsPowerupActive(FPPowerup.NO_REVIVALS) && this.position.y > FPCamera.stageCamera.newYboundaryB - this.halfHeight)
         {
            this.buttonPromptAction = "Revive";
            this.buttonPromptLocation = base.transform.position + new Vector3(0f, 60f, 0f);
            this.buttonPromptTimer = 0f;
            if (this.input.jumpPress || this.input.attackPress || this.input.specialPress || this.input.guardPress || (this.IsPowerupActive(FPPowerup.STORY_MODE) && this.invincibilityTime < 65f))
            {
               this.invincibilityTime = Mathf.Max(this.invincibilityTime, 80f);
               if (this.onGround)
               {
                  this.animator.Play("KO_Ground", -1, 0f);
               }
               this.flashTime = 2f;
               this.nextAttack++;
            }
         }
         // Eight counted presses revive the player.
         if (this.lives > 0 && this.nextAttack >= 8)
         {
            if (this.onGround)
            {
               this.SetPlayerAnimation("KO_Recover", 0f, 0f);
            }
            else
            {
               this.SetPlayerAnimation("GuardAir", 0f, 0f);
            }
            this.nextAttack = 0;
            if (this.potions[FPSaveManager.POTION_STRONG_REVIVALS] > 0)
            {
               // Strong-revival potions set health to half their count: 3 potions give 1.5.
               this.health = (float)this.potions[FPSaveManager.POTION_STRONG_REVIVALS] * 0.5f;
            }
            else if (this.IsPowerupActive(FPPowerup.STRONG_REVIVALS, FPPowerup.STORY_MODE))
            {
               this.health = 4f;
            }
            else
            {
               this.health = Mathf.Max(this.health, 0f);
            }
            this.healthDamage = 0f;
            // Outside STORY_MODE a life is spent and a HUD subtract effect is spawned at fixed
            // coordinates.
            if (!this.IsPowerupActive(FPPowerup.STORY_MODE))
            {
               this.lives--;
               CrystalBonus crystalBonus = (CrystalBonus)FPStage.CreateStageObject(CrystalBonus.classID, 292f, -64f);
               crystalBonus.animator.Play("HUD_Subtract");
               crystalBonus.duration = 40f;
            }
            this.invincibilityTime = Mathf.Max(this.invincibilityTime, 240f);
            this.flashTime = Mathf.Max(this.invincibilityTime, 240f);
            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
            guardFlash.parentObject = this;
            this.Action_SpawnShieldOrb();
            this.state = new FPObjectState(this.State_KO_Recover);
            this.audioChannel[CHANNEL_VOICE].PlayOneShot(this.vaRevive[Random.Range(0, this.vaRevive.Length)]);
         }
      }
   }

   /// <summary>
   /// Waits for KO_Recover to finish, then shows FightStance. A negative idleTimer carries the
   /// fight stance time into State_Ground.
   /// </summary>
   public void State_KO_Recover()
   {
      this.input.left = false;
      this.input.right = false;
      if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
      {
         this.SetPlayerAnimation("FightStance", 0f, 0f);
         this.idleTimer = -this.fightStanceTime;
         this.state = new FPObjectState(this.State_Ground);
      }
   }
}
