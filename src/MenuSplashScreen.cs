/*
 * Plays an animated logo intro as a state machine on the integer state, which advances one step at
 * a time and resets timer at each step. A character walks in and presses a button. A white line
 * sweeps across and widens into the logo, the character reacts, and a falling swirl knocks it away
 * and bounces into place. A shine then crosses the logo before the next menu is instantiated.
 * timer and sparkleTimer count in FPStage.deltaTime units. CancelOption, called in every state
 * before the last, lets confirm skip straight to the finished logo.
 */
using UnityEngine;
public class MenuSplashScreen : MonoBehaviour {

	#region Audio
	[Header("Audio")]
	public AudioClip sfxPushButton;
	public AudioClip sfxLogoAppear;
	public AudioClip vaHuh;
	public AudioClip vaScream;
	public AudioClip sfxKnockAway;
	public AudioClip sfxHeavyBounce;
	public AudioClip sfxShine;
	#endregion

	public GameObject logoBase;
	public GameObject logoSwirl;
	public GameObject whiteLine;
	public GameObject logoCharacter;
	public GameObject logoShineBase;
	public GameObject logoShineEffect;
	public Animator characterAnimator;
	public Sprite logoFull;
	[Header("Menus")]
	public GameObject nextMenu;

	private AudioSource voiceChannel;

	private Vector3 characterPosition;
	private float timer;
	/// <summary>
	/// Starts above the limit of 30 checked at the end of Update, so no sparkles spawn until a
	/// state sets it to 0.
	/// </summary>
	private float sparkleTimer = 99f;

	private Vector3 logoVelocity;
	private Vector3 characterVelocity;

	private bool huhPlayed;

	private int state;
	private const int STATE_INIT = 0;
	private const int STATE_PUSH_BUTTON = 1;
	private const int STATE_LOGO_APPEAR = 2;
	private const int STATE_GO_TO_CENTER = 3;
	private const int STATE_LOOK = 4;
	private const int STATE_FLY = 5;
	private const int STATE_DONE = 6;

	void Awake() {
		logoBase.GetComponent<SpriteRenderer>().enabled = false;
		logoSwirl.GetComponent<SpriteRenderer>().enabled = false;
		logoShineBase.GetComponent<SpriteRenderer>().enabled = false;
		logoShineEffect.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start() {
		characterPosition = logoCharacter.transform.localPosition;
		// The swirl starts 1280 units above its place so that in STATE_LOOK it can fall onto the
		// logo base.
		logoSwirl.transform.localPosition += new Vector3(0, 1280, 0);

		GameObject vcDummyObj = new GameObject ("AudioSource");
		vcDummyObj.transform.parent = this.gameObject.transform;
		
		// Voice lines go through this separate AudioSource on a child object, at the saved sfx
		// volume.
		voiceChannel = vcDummyObj.AddComponent<AudioSource>();
		voiceChannel.volume = FPSaveManager.volumeSfx;
	}

	void Update() {
		if (FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}
			
		timer += FPStage.deltaTime;

		// The position is written before the switch updates it, so the character is drawn with the
		// previous frame's value.
		logoCharacter.transform.localPosition = characterPosition;

		switch (state) {
			case STATE_INIT:
				characterAnimator.Play("Walking");
				characterPosition.x += 4f * FPStage.deltaTime;

				if (characterPosition.x >= 88) {
					characterAnimator.Play("PushButton");

					timer = 0f;
					state++;
				}

				CancelOption();
				break;		
			case STATE_PUSH_BUTTON:
				if (timer > 135f) {
					FPAudio.PlaySfx(sfxPushButton);

					timer = 0f;
					state++;
				}

				CancelOption();
				break;
			case STATE_LOGO_APPEAR:
				if (whiteLine.transform.localPosition.x < 320f) {
					// The line slides right 16 units per step and is clamped at 320. The logo
					// sound plays on the one frame it arrives, because after that the outer check
					// fails.
					whiteLine.transform.localPosition = new Vector3(Mathf.Min(whiteLine.transform.localPosition.x + 16f * FPStage.deltaTime, 320), 
						                                            whiteLine.transform.localPosition.y, 
					                                                whiteLine.transform.localPosition.z);

					if (whiteLine.transform.localPosition.x >= 320) {
						FPAudio.PlaySfx(sfxLogoAppear);
					}

					Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, 
					                                                     whiteLine.transform.localPosition.x + 320 + Random.Range(-8f, 8f), 
					                                                     whiteLine.transform.localPosition.y + Random.Range(-8f, 8f));
					sparkle.spriteRenderer.sprite = null;
					sparkle.animator.Play("SparkleSmall");
				} else {
					// Height grows 0.2 per step always, plus 0.8 more while under 10. That makes
					// 1.0 per step until it reaches 10.
					whiteLine.transform.localScale += new Vector3(0, 0.2f * FPStage.deltaTime, 0);

					if (whiteLine.transform.localScale.y < 10f) {
						whiteLine.transform.localScale += new Vector3(0, 0.8f * FPStage.deltaTime, 0);

						// Holding timer at 0 until the line reaches full height means the 35-step
						// countdown below only starts then.
						timer = 0f;
					} else {
						logoBase.GetComponent<SpriteRenderer>().enabled = true;
						logoSwirl.GetComponent<SpriteRenderer>().enabled = true;

						// Alpha falls 0.03 per step of timer, so it is near 0 by about 33, just
						// before the line is hidden at 35.
						whiteLine.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f - timer * 0.030f);

						// Resetting this every frame keeps sparkles coming through the whole fade
						// and for 30 steps after it.
						sparkleTimer = 0f;
					}

					if (timer > 35f) {
						whiteLine.gameObject.SetActive(false);

						timer = 0f;
						state++;
					}
				}

				CancelOption();
				break;
			case STATE_GO_TO_CENTER:
				// Between 20 and 80 the character looks surprised. After 80 it walks right at 5
				// per step and stops exactly at 304.
				if (timer > 80) {
					characterAnimator.Play("Walking");
					characterPosition.x += 5f * FPStage.deltaTime;

					if (characterPosition.x >= 304) {
						characterPosition.x = 304;

						characterAnimator.Play("Idle");

						timer = 0f;
						state++;
					}
				} else if (timer > 20) {
					characterAnimator.Play("Surprised");

					// huhPlayed makes the voice line play once. STATE_LOOK clears it the same way for
					// the scream.
					if (!huhPlayed) {
						huhPlayed = true;

						voiceChannel.PlayOneShot(vaHuh);
					}
				}

				CancelOption();
				break;
			case STATE_LOOK:
				// The character flips to face the other way at 20 and faces back at 50. After 60
				// it screams while the swirl drops 16 per step and turns 15 degrees per step of
				// timer.
				if (timer > 60) {
					if (huhPlayed) {
						huhPlayed = false;

						voiceChannel.PlayOneShot(vaScream);
					}

					characterAnimator.Play("Scream");
					logoSwirl.transform.localPosition += new Vector3(0, -16f * FPStage.deltaTime, 0);

					logoSwirl.transform.localRotation = Quaternion.Euler(0, 0, timer * -15f);

					// Once the swirl reaches the base height, it is snapped there and both objects
					// get launch velocities: the swirl goes up, and the character goes up and to
					// the left.
					if (logoSwirl.transform.localPosition.y <= logoBase.transform.localPosition.y) {
						logoSwirl.transform.localPosition = new Vector3(logoSwirl.transform.localPosition.x,
							                                            logoBase.transform.localPosition.y,
							                                            logoSwirl.transform.localPosition.z);

						logoVelocity = new Vector3(0f, 12f, 0f);
						characterVelocity = new Vector3(-8f, 6f, 0f);
						characterAnimator.Play("Hit1");

						timer = 0f;
						state++;

						FPAudio.PlaySfx(sfxKnockAway);
					}
				} else if (timer > 50) {
					logoCharacter.transform.localScale = new Vector3(1, 1, 1);
				} else if (timer > 20) {
					logoCharacter.transform.localScale = new Vector3(-1, 1, 1);
				}

				CancelOption();
				break;
			case STATE_FLY:
				logoSwirl.transform.localRotation = Quaternion.Euler(0, 0, timer * -15f);
				logoSwirl.transform.localPosition += logoVelocity * FPStage.deltaTime;
				characterPosition += characterVelocity;

				// Gravity: the swirl loses 0.7 of vertical speed per step, the character 0.35.
				logoVelocity.y -= 0.7f * FPStage.deltaTime;
				characterVelocity.y -= 0.35f * FPStage.deltaTime;

				// Only a falling swirl at or below the base counts as landing. Before 60 steps it
				// bounces back at half speed, so -4 becomes 2. After 60 the full logo sprite
				// replaces it.
				if (logoVelocity.y < 0f) {
					if (logoSwirl.transform.localPosition.y <= logoBase.transform.localPosition.y) {
						if (timer > 60) {
							logoBase.GetComponent<SpriteRenderer>().sprite = logoFull;
							logoSwirl.gameObject.SetActive(false);

							logoVelocity = new Vector3(0, 0, 0);
							characterVelocity = new Vector3(0, 0, 0);
							logoCharacter.gameObject.SetActive(false);

							logoShineBase.GetComponent<SpriteRenderer>().enabled = true;
							logoShineEffect.gameObject.SetActive(true);

							timer = 0f;
							sparkleTimer = 0;

							state++;

							FPAudio.PlaySfx(sfxShine);
						} else {
							logoVelocity.y *= -0.5f;

							FPAudio.PlaySfx(sfxHeavyBounce);
						}
					}
				}

				CancelOption();
				break;
			case STATE_DONE:
				// The shine moves 24 units per frame until x reaches 1112. timer keeps running
				// during the sweep, so the logo slide after 80 and the exit after 140 count from
				// entering this state.
				if (logoShineEffect.transform.localPosition.x < 1112) {
					logoShineEffect.transform.localPosition += new Vector3(24, 0, 0);
				} else {
					if (timer > 140) {
						FPScreenTransition screenTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();

						screenTransition.transitionType = FPTransitionTypes.FADE_IN;
						screenTransition.transitionSpeed = 0.05f;
						screenTransition.SetTransitionColor(0, 0, 0);
						screenTransition.BeginTransition();

						Instantiate (nextMenu);
						Destroy(this.gameObject);
					} else if (timer > 80) {
						logoBase.transform.localPosition += new Vector3(24, 0, 0);
					}
				}
				break;
		}

		if (sparkleTimer < 30f) {
			sparkleTimer += FPStage.deltaTime;

			// A sparkle spawns whenever sparkleTimer's position within each 4-step cycle is under
			// 1, giving bursts about every 4 steps. Each one is spread ±256 by ±50 around a point
			// offset from this object.
			if (Mathf.Repeat(sparkleTimer, 4f) < 1) {
				FPStage.CreateStageObject(Sparkle.classID, 
				                          transform.position.x + 320 + Random.Range(-256f, 256f), 
				                          transform.position.y - 180 + Random.Range(-50f, 50f));

			}
		}
	}

	/// <summary>
	/// On confirm, sets up the same finished logo that STATE_FLY ends with, hides the white line
	/// and the character, stops sound effects and jumps to STATE_DONE. STATE_DONE does not call
	/// this, so it is not repeated there.
	/// </summary>
	void CancelOption() {
		if (FPStage.menuInput.confirm) {
			whiteLine.gameObject.SetActive(false);

			logoBase.GetComponent<SpriteRenderer>().enabled = true;
			logoBase.GetComponent<SpriteRenderer>().sprite = logoFull;
			logoSwirl.gameObject.SetActive(false);

			logoVelocity = new Vector3(0, 0, 0);
			characterVelocity = new Vector3(0, 0, 0);
			logoCharacter.SetActive(false);
			logoCharacter.gameObject.SetActive(false);
			
			logoShineBase.GetComponent<SpriteRenderer>().enabled = true;
			logoShineEffect.gameObject.SetActive(true);

			timer = 0f;
			sparkleTimer = 0;

			state = STATE_DONE;

			FPAudio.StopSfx();
		}
	}
}
