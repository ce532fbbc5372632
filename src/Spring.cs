/*
 * A spring that launches players touching it. Start decides once which of four directions it
 * faces, from diagonal and the local y scale or from the truncated angle. Update then checks
 * players for the matching contact (ground, wall or roof) and rewrites their state and velocity.
 * It also plays the launch sound and restarts a short bounce animation shared by all directions.
 */
using UnityEngine;

public class Spring : FPBaseObject {

	public static int classID = -1;

	[Header("Spring Settings")]
	public float springStrength;
	public bool diagonal;

	[Header("Sfx Settings")]
	public AudioClip sfxLauncher;

	Collider2D colliderSpring;

	//States
	private int state = 0;
	private int springType = 0;
	private float bounceTimer = 0;
	const int STATE_IDLE = 0;
	const int STATE_BOUNCE = 1;
	const int SPRING_UP = 0;
	const int SPRING_LEFT = 1;
	const int SPRING_DOWN = 2;
	const int SPRING_RIGHT = 3;

	//Sprite
	SpriteRenderer springRenderer;

	[Header("Sprite Settings")]
	public Sprite[] springFrames = new Sprite[6];
	/// <summary>
	/// Maps bounce steps 0 to 5 to sprite indices, ending on index 0.
	/// </summary>
	private int[] frameIDs = {1, 2, 3, 4, 5, 0};

	new void Start() {
		colliderSpring = GetComponent<Collider2D>();

		springRenderer = GetComponent<SpriteRenderer>();

		// Diagonal springs only tell up from down, using the sign of the local y scale.
		if (diagonal) {
			if (transform.localScale.y > 0) {
				springType = SPRING_UP;
			}
			else {
				springType = SPRING_DOWN;
			}
		}
		//Decide Spring Type On Angle
		else {
			// The angle is truncated and wrapped into 0 to 359. From 46 to 134 it faces left, 135
			// to 225 down, 226 to 314 right, and otherwise up. For example, -90 becomes 270, which
			// gives SPRING_RIGHT.
			springType = (int)this.angle;
			springType = (springType + 360) % 360;
			if (springType > 45 && springType < 315) {
				if (springType >= 135 && springType <= 225) {
					springType = SPRING_DOWN;
				}
				else {
					if (springType < 180) {
						springType = SPRING_LEFT;
					}
					else {
						springType = SPRING_RIGHT;
					}
				}
			}
			else {
				springType = SPRING_UP;
			}
		}


		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		this.objectID = classID;
	}

	void OnDrawGizmos () {
		if (useRotation) {
			// In the editor, applies angle to the transform so the rotation set on the spring
			// shows.
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}

	void Update () {

		FPBaseObject gb = null;

		switch (springType) {
		case SPRING_UP: //Vertical Spring Up
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				// Up springs trigger on ground contact, or on wall contact when diagonal.
				if (thisPlayer.colliderGround == colliderSpring || (diagonal && thisPlayer.colliderWall == colliderSpring)) {
					// KO states are kept; any other state becomes in-air, after ending a blink if
					// one is active.
					if (thisPlayer.state != thisPlayer.State_KO && thisPlayer.state != thisPlayer.State_KO_Recover) {
						if (thisPlayer.state == thisPlayer.State_Lilac_Blink) {
							thisPlayer.Action_StopBlink();
						}
						thisPlayer.state = thisPlayer.State_InAir;
					}
					thisPlayer.SetPlayerAnimation("Spring");
					thisPlayer.jumpReleaseFlag = false;
					thisPlayer.jumpAbilityFlag = false;
					thisPlayer.boostCount = 0;
					// A grounded player carries ground speed over as horizontal velocity before
					// leaving the ground.
					if (thisPlayer.onGround) {
						thisPlayer.angle = 0;
						thisPlayer.velocity.x = thisPlayer.groundVel;
						thisPlayer.onGround = false;
					}
					bounceTimer = 0;
					state = STATE_BOUNCE;
					FPAudio.PlaySfx(sfxLauncher);

					// A diagonal spring launches at springStrength on both axes, with the sign of
					// x taken from the spring's facing.
					if (diagonal) {
						thisPlayer.velocity.y = springStrength;
						if (direction == FPDirection.FACING_RIGHT) {
							thisPlayer.velocity.x = springStrength;
						}
						else {
							thisPlayer.velocity.x = -springStrength;
						}

					}
					else if (angle == 0) {
						thisPlayer.velocity.y = springStrength;
					}
					else {
						// A tilted spring launches along its normal. For example, angle 30 with
						// strength 10 gives velocity (-5, 8.66).
						thisPlayer.velocity.x = Mathf.Sin(angle * Mathf.Deg2Rad) * -springStrength;
						thisPlayer.velocity.y = Mathf.Cos(angle * Mathf.Deg2Rad) * springStrength;
					}
				}
			}
			break;
		case SPRING_LEFT: //Horizontal Spring Left
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				// Left springs act only on players to their left who touch them as a wall.
				if (thisPlayer.position.x < this.position.x && thisPlayer.colliderWall == colliderSpring) {
					// Players in State_Lilac_DragonBoostPt2 aren't launched, but the sound and
					// bounce still play.
					if (thisPlayer.state != thisPlayer.State_Lilac_DragonBoostPt2) {
						if (thisPlayer.onGround) {
							// Grounded players get ground speed and an inputLock of 16. Airborne
							// players get x velocity and are taken off ladders.
							thisPlayer.groundVel = -springStrength;
							thisPlayer.inputLock = 16;
						}
						else {
							thisPlayer.velocity.x = -springStrength;

							if (thisPlayer.state == thisPlayer.State_LadderClimb) {
								thisPlayer.state = thisPlayer.State_InAir;
							}
						}

						thisPlayer.direction = FPDirection.FACING_LEFT;
					}

					bounceTimer = 0;
					FPAudio.PlaySfx(sfxLauncher);
					state = STATE_BOUNCE;
				}
			}
			break;
		case SPRING_DOWN: //Vertical Spring Down
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				// Down springs trigger on roof contact, or on wall contact when diagonal.
				if (thisPlayer.colliderRoof == colliderSpring || (diagonal && thisPlayer.colliderWall == colliderSpring)) {
					if (thisPlayer.state != thisPlayer.State_KO && thisPlayer.state != thisPlayer.State_KO_Recover) {
						if (thisPlayer.state == thisPlayer.State_Lilac_Blink) {
							thisPlayer.Action_StopBlink();
						}
						thisPlayer.state = thisPlayer.State_InAir;
					}
					thisPlayer.onGround = false;
					thisPlayer.angle = 0;
					bounceTimer = 0;
					FPAudio.PlaySfx(sfxLauncher);
					state = STATE_BOUNCE;

					if (diagonal) {
						thisPlayer.velocity.y = -springStrength;
						if (direction == FPDirection.FACING_RIGHT) {
							thisPlayer.velocity.x = springStrength;
						}
						else {
							thisPlayer.velocity.x = -springStrength;
						}

					}
					else if (angle == 180) {
						thisPlayer.velocity.y = -springStrength;
					}
					else {
						thisPlayer.velocity.x = Mathf.Sin(angle * Mathf.Deg2Rad) * -springStrength;
						thisPlayer.velocity.y = Mathf.Cos(angle * Mathf.Deg2Rad) * springStrength;
					}
				}
			}
			break;
		case SPRING_RIGHT: //Horizontal Spring Right
			while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
				FPPlayer thisPlayer = (FPPlayer)gb;
				// This mirrors the left spring, for players to the right.
				if (thisPlayer.position.x > this.position.x && thisPlayer.colliderWall == colliderSpring) {
					if (thisPlayer.state != thisPlayer.State_Lilac_DragonBoostPt2) {
						if (thisPlayer.onGround) {
							thisPlayer.groundVel = springStrength;
							thisPlayer.inputLock = 16;
						}
						else {
							thisPlayer.velocity.x = springStrength;

							if (thisPlayer.state == thisPlayer.State_LadderClimb) {
								thisPlayer.state = thisPlayer.State_InAir;
							}
						}

						thisPlayer.direction = FPDirection.FACING_RIGHT;
					}

					bounceTimer = 0;
					FPAudio.PlaySfx(sfxLauncher);
					state = STATE_BOUNCE;
				}
			}
			break;
		}

		// bounceTimer is reset on every launch, so repeated contact keeps restarting the
		// animation.
		switch (state) {
		case STATE_IDLE:
			break;
		case STATE_BOUNCE:
			// The frame advances 0.35 per time unit, so five bounce frames take about 14 units. At
			// 5 it shows the last entry and returns to idle.
			int frame = (int)bounceTimer;
			if (frame >= 5) {
				frame = 5;
				state = STATE_IDLE;
			}
			springRenderer.sprite = springFrames[frameIDs[frame]];
			bounceTimer += FPStage.deltaTime * 0.350F;
			break;
		}
	}
}
