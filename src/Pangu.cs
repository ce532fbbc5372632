/*
 * Drives a rideable flying figure made of an animated head, two segmented arms and a thruster
 * flame, which players grab by falling onto its block hitbox. Every frame, Update animates the
 * head and arms from three phase timers, then runs the current state unless disabled.
 * State_Default flies back toward the spawn point when returnToStart is set, or brakes to rest
 * otherwise, and switches the attached FPHubNPC's canTalk. State_Ride steers from the hanging
 * player's input and pins that player below the head until the player stops hanging.
 */
using UnityEngine;

public class Pangu : FPBase360Enemy {
        //This object's Class ID
	public static int classID;
        //These are the settings for this object. The header will let you collapse settings under them.
        [Header ("Pangu Settings")]
        public bool disabled;
        /// <summary>
        /// Prefabs that Start replaces with instances parented to this object. One loop indexes
        /// rightArm and both sprite arrays by leftArm's length, so each must be at least that long.
        /// </summary>
        public FPChildSprite[] leftArm;
        public FPChildSprite[] rightArm;
        public Sprite[] leftArmSprite;
        public Sprite[] rightArmSprite;
        public GameObject headObject;
        public GameObject flameObject;

        const int HEAD = 0;
        const int LEFT_ARM = 1;
        const int RIGHT_ARM = 2;
        /// <summary>
        /// Base swing angles in degrees, symmetric around 90; the intensities give the swing
        /// amplitude to either side.
        /// </summary>
        float leftArmOffset = 130, rightArmOffset = 50;
        float leftArmIntensity = 30, rightArmIntensity = 30;
        public bool returnToStart;
        /// <summary>
        /// Spawn position, the home point that State_Default returns to.
        /// </summary>
        Vector2 start;
        public FPHubNPC dialog;
        FPPlayer targetPlayer;
        /// <summary>
        /// stepTimer holds three phases in degrees: head bob, left arm swing and right arm swing.
        /// </summary>
        float[] stepTimer; Animator flameAnimator;

	void Start () {
                stepTimer = new float[3];
                // The right arm starts half a cycle ahead, so the two arms swing in opposition.
                stepTimer[2] = 180;
                for (int i = 0; i < leftArm.Length; i++) {
                        leftArm[i] = Instantiate(leftArm[i]);
                        leftArm[i].parentObject = this;
                        // Earlier segments get the larger z offset; with four segments these are
                        // 4, 3, 2 and 1.
                        leftArm[i].zOffset = leftArm.Length-i;
                        leftArm[i].GetComponent<SpriteRenderer>().sprite = leftArmSprite[i];
                        rightArm[i] = Instantiate(rightArm[i]);
                        rightArm[i].parentObject = this;
                        rightArm[i].zOffset = rightArm.Length-i;
                        rightArm[i].GetComponent<SpriteRenderer>().sprite = rightArmSprite[i];
                }

                flameAnimator = flameObject.GetComponent<Animator>();

                if (GetComponent<FPHubNPC>() != null) {
                        dialog = GetComponent<FPHubNPC>();
                }
                start.x = transform.position.x;
                start.y = transform.position.y;

                state = new FPObjectState(State_Default);
                base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
                objectID = classID;
                // Deactivation comes after base.Start and registration, so both finish before the
                // object is hidden.
                gameObject.SetActive(false);
	}

	void Update () {
                if(!disabled) {
                        // Timers advance 2 per deltaTime unit and wrap at 360. Disabling freezes
                        // the pose, but the limbs below are still placed every frame.
                        for (int i = 0; i < stepTimer.Length; i++) {
                                stepTimer[i] += 2 * FPStage.deltaTime;
                                if (stepTimer[i] >= 360) {
                                        stepTimer[i] -= 360;
                                }
                        }
                }


                // The head's distance from the centre bobs between 20 and 44 and lies along the
                // body angle; at angle 0 it sits straight above, at (0, radius).
                float headRadius = Mathf.Sin((0.017453292f) * stepTimer[0]) * 12 + 32;
                headObject.transform.localPosition = new Vector3(
                        Mathf.Sin(0.017453292f * angle)*headRadius,
                        Mathf.Cos(0.017453292f * angle)*headRadius,
                        0);


                for (int i = 0; i < leftArm.Length; i++) {
                        float angleConversion = 0.017453292f;
                        // Each segment starts at a shoulder 14 to the side of and 20 below the
                        // head. It then reaches i*10 along a swing angle of leftArmOffset plus or
                        // minus leftArmIntensity, delayed 15 degrees per segment so the motion
                        // ripples outward. With stepTimer[1] at 30 and i at 2 the swing angle is
                        // exactly 130, giving about -12.9 in x and -15.3 in y.
                        leftArm[i].xOffset = headObject.transform.localPosition.x - 14
                                + Mathf.Cos(angleConversion * (Mathf.Sin(angleConversion * (stepTimer[1] - (i * 15))) * leftArmIntensity + leftArmOffset)) * (i * 10);
                        leftArm[i].yOffset = headObject.transform.localPosition.y - 20
                                + Mathf.Sin(angleConversion * (Mathf.Sin(angleConversion * (stepTimer[1] - (i * 15))) * leftArmIntensity + leftArmOffset)) * (i * -10);
                        // Segment rotation lags by (i+1)*20 degrees, and its amplitude grows by 4
                        // per segment, so outer segments bend further.
                        leftArm[i].angle = Mathf.Sin(angleConversion * (stepTimer[1] - ((i + 1) * 20))) * (-leftArmIntensity - (i * 4)) - leftArmOffset  + 90;

                        // The right arm mirrors the left on the other shoulder, driven by
                        // stepTimer[2].
                        rightArm[i].xOffset = headObject.transform.localPosition.x + 14
                                + Mathf.Cos(angleConversion * (Mathf.Sin(angleConversion * (stepTimer[2] - (i * 15))) * rightArmIntensity + rightArmOffset)) * (i * 10);
                        rightArm[i].yOffset = headObject.transform.localPosition.y - 20
                                + Mathf.Sin(angleConversion * (Mathf.Sin(angleConversion * (stepTimer[2] - (i * 15))) * rightArmIntensity + rightArmOffset))* (i * -10);
                        rightArm[i].angle = Mathf.Sin(angleConversion * (stepTimer[2] - ((i + 1) * 20))) * (-rightArmIntensity - (i * 4)) - rightArmOffset + 90;
                }

                // States run after the limbs are posed, so State_Ride reads this frame's head
                // position.
                if (FPStage.objectsRegistered && state != null && !disabled) {
                        state();
                }
        }

        void State_Default() {
                // A falling player who overlaps hbBlock below its bottom edge is put into hanging
                // on this object, and the ride begins. The rest of this state still runs in the
                // frame of the grab.
                FPBaseObject inspObject = null;
                while(FPStage.ForEach(FPPlayer.classID, ref inspObject)) {
                        FPPlayer p = (FPPlayer)inspObject;
                        if(FPCollision.CheckOOBB(this, hbBlock, inspObject, p.hbTouch)) {
                                if(p.velocity.y < 0) {
                                        if(p.position.y < position.y + hbBlock.bottom) {
                                                p.onGround = false;
                                                p.jumpAbilityFlag = false;
                                                p.boostCount = 0;
                                                p.Action_StopSound();
                                                p.state = p.State_Hanging;
                                                p.targetGimmick = this;
                                                p.hangingLeftEdge = true;
                                                p.hangingRightEdge = true;
                                                targetPlayer = p;
                                                state = State_Ride;
                                        }
                                }
                        }
                }

                // Home is the open square reaching 40 to each side of start; with returnToStart
                // off, the object counts as home wherever it is. For example, with start at (100,
                // 200), position (150, 200) is away because 150 is not below 140.
                bool atHome = false;
                if(position.x > start.x-40 && position.x < start.x+40 && position.y > start.y-40 && position.y < start.y+40) {
                        atHome = true;
                } else {
                        if (!returnToStart) {
                                atHome = true;
                        }
                }

                if (!atHome) {
                        flameAnimator.Play("PanguFlame");

                        if(dialog != null) {
                                dialog.canTalk = false;
                        }

                        onGround = false;
                        // Each flag points toward start. An axis already level with start sets
                        // neither flag, so that axis brakes.
                        bool left = false; bool right = false;
                        bool up = false; bool down = false;
                        if(position.x > start.x) {
                                left = true;
                        }
                        if (position.x < start.x) {
                                right = true;
                        }
                        if(position.y > start.y) {
                                down = true;
                        }
                        if (position.y < start.y) {
                                up = true;
                        }

                        // The flame tilts 45 degrees up or down with the vertical heading, and
                        // stays level when travel is only horizontal.
                        float flameAngle = 0;
                        if (up) {
                                flameAngle += 45;
                        }
                        if (down) {
                                flameAngle -= 45;
                        }
                        flameObject.transform.localRotation = Quaternion.Euler(0, 0, flameAngle);

                        // Speed grows by 0.1 per deltaTime unit toward home, up to 4. At or above
                        // 4 the else branch brakes by the same amount, so speed hovers at the cap
                        // instead of passing it.
                        if (right && velocity.x < 4) {
                                velocity.x += 0.1f * FPStage.deltaTime;
                                direction = FPDirection.FACING_RIGHT;
                        } else if (left && velocity.x > -4) {
                                velocity.x -= 0.1f * FPStage.deltaTime;
                                direction = FPDirection.FACING_LEFT;
                        } else {
                                // Braking clamps at zero, so it never reverses the direction of
                                // travel.
                                if (velocity.x > 0) {
                                        velocity.x = Mathf.Max(0, (velocity.x - 0.1f * FPStage.deltaTime));
                                } else if (velocity.x < 0) {
                                        velocity.x = Mathf.Min(0, (velocity.x + 0.1f * FPStage.deltaTime));
                                }
                        }
                        if (up && velocity.y < 4) {
                                velocity.y += 0.1f * FPStage.deltaTime;
                        } else if (down && velocity.y > -4) {
                                velocity.y -= (0.1f * FPStage.deltaTime);
                        } else {
                                if (velocity.y > 0) {
                                        velocity.y = Mathf.Max(0, (velocity.y - 0.1f * FPStage.deltaTime));
                                } else if (velocity.y < 0) {
                                        velocity.y = Mathf.Min(0, (velocity.y + 0.1f * FPStage.deltaTime));
                                }
                        }
                        Process360Movement();
                } else {
                        flameAnimator.Play("PanguFlameStop");

                        if (dialog != null) {
                                dialog.canTalk = true;
                        }

                        // Once home, motion brakes to a stop. Only when fully stopped does it turn
                        // to face the way the dialog faces while talking.
                        if (velocity.x != 0 || velocity.y != 0) {
                                if (velocity.x > 0) {
                                        velocity.x = Mathf.Max(0, (velocity.x - 0.1f * FPStage.deltaTime));
                                } else if (velocity.x < 0) {
                                        velocity.x = Mathf.Min(0, (velocity.x + 0.1f * FPStage.deltaTime));
                                }
                                if (velocity.y > 0) {
                                        velocity.y = Mathf.Max(0, (velocity.y - 0.1f * FPStage.deltaTime));
                                } else if (velocity.y < 0) {
                                        velocity.y = Mathf.Min(0, (velocity.y + 0.1f * FPStage.deltaTime));
                                }
                                Process360Movement();
                        } else {
                                if(dialog != null && dialog.state == dialog.State_Talk) {
                                        direction = dialog.direction;
                                }
                        }
                }

                // The head sprite is mirrored to match the facing direction.
                if (direction == FPDirection.FACING_LEFT) {
                        headObject.transform.localScale = new Vector3(-1, 1, 1);
                } else {
                        headObject.transform.localScale = new Vector3(1, 1, 1);
                }
        }

        void State_Ride() {
                if(dialog != null) {
                        dialog.canTalk = false;
                }

                // Any held direction lights the flame; steering uses the same acceleration, cap of
                // 4 and braking as the trip home.
                if(targetPlayer.input.right || targetPlayer.input.left || targetPlayer.input.up || targetPlayer.input.down) {
                        flameAnimator.Play("PanguFlame");
                } else {
                        flameAnimator.Play("PanguFlameStop");
                }

                float flameAngle = 0;
                if (targetPlayer.input.up) {
                        flameAngle += 45;
                }
                if (targetPlayer.input.down) {
                        flameAngle -= 45;
                }
                flameObject.transform.localRotation = Quaternion.Euler(0, 0, flameAngle);

                onGround = false;
                if (targetPlayer.input.right && velocity.x < 4) {
                        velocity.x += 0.1f * FPStage.deltaTime;
                } else if (targetPlayer.input.left && velocity.x > -4) {
                        velocity.x -= 0.1f * FPStage.deltaTime;
                } else {
                        if (velocity.x > 0) {
                                velocity.x = Mathf.Max(0, (velocity.x - 0.1f * FPStage.deltaTime));
                        } else if (velocity.x < 0) {
                                velocity.x = Mathf.Min(0, (velocity.x + 0.1f * FPStage.deltaTime));
                        }
                }
                if (targetPlayer.input.up && velocity.y < 4) {
                        velocity.y += 0.1f * FPStage.deltaTime;
                } else if (targetPlayer.input.down && velocity.y > -4) {
                        velocity.y -= (0.1f * FPStage.deltaTime);
                } else {
                        if (velocity.y > 0) {
                                velocity.y = Mathf.Max(0, (velocity.y - 0.1f * FPStage.deltaTime));
                        } else if (velocity.y < 0) {
                                velocity.y = Mathf.Min(0, (velocity.y + 0.1f * FPStage.deltaTime));
                        }
                }
                Process360Movement();

                // The rider hangs 40 units opposite the head along the body angle, raised by the
                // head's bob. At angle 0 the head's local y runs from 20 to 44, so the offset runs
                // from (0, -20) to (0, 4).
                float gimmickOffsetX = (Mathf.Sin(0.017453292f * angle) * -40);
                float gimmickOffsetY = (Mathf.Cos(0.017453292f * angle) * -40)
                        + headObject.transform.localPosition.y;
                targetPlayer.gimmickOffset = new Vector2(gimmickOffsetX, gimmickOffsetY);
                // The rider tilts with the body, and the body faces the way the rider faces.
                targetPlayer.angle = angle;

                direction = targetPlayer.direction;
                if (direction == FPDirection.FACING_LEFT) {
                        headObject.transform.localScale = new Vector3(-1, 1, 1);
                } else {
                        headObject.transform.localScale = new Vector3(1, 1, 1);
                }

                // Once the player leaves hanging, for any reason, the ride ends, and State_Default
                // flies home if returnToStart is set.
                if (targetPlayer.state != targetPlayer.State_Hanging) {
                        targetPlayer = null;
                        state = State_Default;
                }
        }
}
