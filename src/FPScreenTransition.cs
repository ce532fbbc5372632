/*
 * Drives a sprite overlay through a fade, a slanted wipe or a title-card sweep, and then either
 * clears it or leaves the screen covered and changes scene. Start calls BeginTransition, which
 * reads transitionType, places and tints the sprite, picks a starting state and enables the
 * component. Update then advances that state each frame by FPStage.deltaTime. The wipe, local-wipe
 * and title-card types switch transitionType to their second variant and clone the object, so the
 * clone's Start sets up a second band that trails the first. Fade-out and wipe end in a load state
 * that activates a preloaded scene, loads sceneToLoad or quits the application.
 */
using UnityEngine;

public class FPScreenTransition : MonoBehaviour {

    [Header("Transition Settings")]
    public FPTransitionTypes transitionType;
    public string sceneToLoad;
    [Header("Title Card Settings")]
    public Ready titleText;
    public GameObject titleLoadingBar;
    public FPHudMaster stageHud;

    private SpriteRenderer transitionRenderer;
    private Color transitionColor;
    /// <summary>
    /// Holds one of the STATE_ constants below, and Update's switch acts on it.
    /// </summary>
    private int state;
    /// <summary>
    /// Gathers FPStage.deltaTime until it reaches 8, both before a fade-in starts and before a
    /// scene load fires.
    /// </summary>
    private float waitTimer;
    /// <summary>
    /// Only x changes after setup, and Update writes the whole vector back to the transform each
    /// frame.
    /// </summary>
    private Vector3 wipePos;

    /// <summary>
    /// Alpha change per unit of deltaTime for fades, and x distance for wipes. A clone copies this
    /// field, so the 1.25 or 0.75 factors in the second-variant cases scale the original's value.
    /// </summary>
    public float transitionSpeed = 1;

    private const int STATE_FADE_IN = 0;
    private const int STATE_FADE_OUT = 1;
    private const int STATE_WIPE = 2;
    private const int STATE_LOAD_SCENE = 3;
    private const int STATE_TITLECARD = 4;
    private const int STATE_TITLECARD_2 = 5;
    private const int STATE_LOCALWIPE = 6;

    void Start() {
        // Begin our transition
        BeginTransition();
    }

    /// <summary>
    /// Only rgb is set and alpha is kept. BeginTransition copies rgb back from the renderer, and
    /// wipe states never rewrite the color, so this changes what is shown only during a fade that
    /// is already running.
    /// </summary>
    public void SetTransitionColor(float r, float g, float b) {
        transitionColor.r = r;
        transitionColor.g = g;
        transitionColor.b = b;
    }

    public void BeginTransition() {
        // Set to UI layer
        gameObject.layer = 5;

        // Fetch the sprite renderer
        transitionRenderer = GetComponent<SpriteRenderer>();

        // Every case copies the renderer's rgb into transitionColor, so the transition itself sets
        // only position, rotation, scale, alpha and speed.
        switch (transitionType) {
            case FPTransitionTypes.FADE_IN: // Start covered, then fade away
                transform.position = new Vector3(320, -180, -8);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 1;
                waitTimer = 0;
                state = STATE_FADE_IN;
                break;

            case FPTransitionTypes.FADE_OUT: // Fade out
                transform.position = new Vector3(320, -180, -8);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 0;
                state = STATE_FADE_OUT;
                break;

            case FPTransitionTypes.WIPE:
                enabled = true;

                // The type is switched before Instantiate so that the clone's Start takes the
                // WIPE_2 case instead of cloning again.
                transitionType = FPTransitionTypes.WIPE_2;

                // Set our initial position
                transform.position = new Vector3(-640, -180, -8);
                // The tilt and the 96 scale turn the sprite into a slanted band, which starts left
                // of the view and sweeps right.
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 0.5f;
                wipePos = transform.position;

                state = STATE_WIPE;

                Instantiate(gameObject);

                break;

            case FPTransitionTypes.WIPE_2:
                // The second band starts 640 further left at full alpha and 1.25× speed. With
                // speed s, it needs 1600/1.25s = 1280/s to reach 320, while the first band needs
                // 960/s, so the opaque band arrives last.
                transform.position = new Vector3(-1280, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 1;
                transitionSpeed *= 1.25f;
                wipePos = transform.position;

                state = STATE_WIPE;

                break;

            case FPTransitionTypes.LOCAL_WIPE:
                enabled = true;

                transitionType = FPTransitionTypes.LOCAL_WIPE_2;

                // Set our initial position
                transform.position = new Vector3(-640, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 0.5f;
                wipePos = transform.position;

                // Unlike WIPE, this state ends at x 960 and only disables itself, with no scene
                // load.
                state = STATE_LOCALWIPE;

                Instantiate(gameObject);

                break;

            case FPTransitionTypes.LOCAL_WIPE_2:
                transform.position = new Vector3(-1280, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 1;
                transitionSpeed *= 1.25f;
                wipePos = transform.position;

                state = STATE_LOCALWIPE;

                break;

            case FPTransitionTypes.TITLECARD:
                enabled = true;

                transitionType = FPTransitionTypes.TITLECARD_2;

                // Set our initial position
                transform.position = new Vector3(320, -180, -8);
                // The first title-card band starts at 320, fully opaque, already covering the
                // view, and moves off to the right.
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 1;
                wipePos = transform.position;

                state = STATE_TITLECARD;

                Instantiate(gameObject);

                break;

            case FPTransitionTypes.TITLECARD_2:
                // The trailing band is half transparent, moves at 0.75× speed, and also drives the
                // title text and loading bar.
                transform.position = new Vector3(0, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 0.5f;
                transitionSpeed *= 0.75f;
                wipePos = transform.position;

                state = STATE_TITLECARD_2;

                // The field is replaced with the clone, so Update and the later Go call act on the
                // spawned title, which waits off-screen at x -320.
                titleText = Instantiate(titleText);
                titleText.transform.position = new Vector3(-320, -8, 1);


                titleLoadingBar = Instantiate(titleLoadingBar);
                titleLoadingBar.transform.position = new Vector3(-320, -8, 1);

                break;
        }

        // Update our object's color to match
        transitionRenderer.color = transitionColor;

        // Enable us
        enabled = true;
    }

    void Update() {
        switch (state) {

            case STATE_FADE_IN:
                // Requires a scene object named "Stage Camera" that carries an FPCamera.
                FPCamera cam = GameObject.Find("Stage Camera").GetComponent<FPCamera>();

                // During the wait, the player's input is cleared every frame so they cannot move
                // under the cover.
                if (waitTimer < 8) {
                    waitTimer += FPStage.deltaTime;
                    if (cam.targetPlayer != null) cam.targetPlayer.inputMethod = null;
                } else {
                    // Fade the screen
                    transitionColor.a -= transitionSpeed*FPStage.deltaTime;
                    transitionRenderer.color = transitionColor;

                    // Keeps invincibility at 5 or more while the cover fades.
                    if (cam.targetPlayer != null) cam.targetPlayer.invincibilityTime = Mathf.Max(cam.targetPlayer.invincibilityTime, 5);

                    // Stop when we're done
                    if (transitionColor.a <= 0) {
                        // Alpha is clamped, the object returns to layer 0, player 1 input is
                        // restored and the component stops.
                        transitionColor.a = 0;
                        gameObject.layer = 0;
                        if (cam.targetPlayer != null) cam.targetPlayer.inputMethod = new FPObjectState(cam.targetPlayer.GetInputFromPlayer1);
                        enabled = false;
                    }
                }
                break;

            case STATE_FADE_OUT:
                // Fade the screen
                transitionColor.a += transitionSpeed * FPStage.deltaTime;
                transitionRenderer.color = transitionColor;

                // Stop when we're done
                if (transitionColor.a >= 1) {
                    transitionColor.a = 1;
                    waitTimer = 0;
                    // The waitTimer reset gives the load state its own 8-unit delay.
                    state = STATE_LOAD_SCENE;
                }
                break;

            case STATE_WIPE:
                if (wipePos.x < 320) {
                    wipePos.x += transitionSpeed * FPStage.deltaTime;
                    // Clamping lands exactly on 320 so the else branch runs on the next frame. For
                    // example, x 300 plus a step of 30 gives 330, which is clamped to 320.
                    if (wipePos.x > 320) wipePos.x = 320;
                } else {
                    waitTimer = 0;
                    state = STATE_LOAD_SCENE;
                }
                transform.position = wipePos;
                break;

            case STATE_LOCALWIPE:
                if (wipePos.x < 960) {
                    wipePos.x += transitionSpeed * FPStage.deltaTime;
                    if (wipePos.x > 960) wipePos.x = 960;
                } else {
                    gameObject.layer = 0;
                    enabled = false;
                }
                transform.position = wipePos;
                break;

            case STATE_TITLECARD:
                // There is no clamp here, because the band only has to get past 960 before the
                // component turns itself off.
                if (wipePos.x < 960) {
                    wipePos.x += transitionSpeed * FPStage.deltaTime;
                } else {
                    gameObject.layer = 0;
                    enabled = false;
                }
                transform.position = wipePos;
                break;

            case STATE_TITLECARD_2:
                FPCamera cam2 = GameObject.Find("Stage Camera").GetComponent<FPCamera>();

                // While paused, the sweep holds still, but the position is still rewritten.
                if (FPStage.state != FPStageState.STATE_PAUSED) {
                    if (wipePos.x < 3200) {
                        wipePos.x += transitionSpeed * FPStage.deltaTime;
                        // In the first half of the sweep, the camera is offset, player input is
                        // held, invincibility is kept, idleTimer is pushed back and the HUD is
                        // moved to y 64.
                        if (wipePos.x < 1600) {

                            if (cam2.targetPlayer != null) {
                                cam2.lookY = 320;
                                cam2.lookOffsetY = 320;
                                cam2.targetPlayer.inputMethod = null;
                                cam2.targetPlayer.invincibilityTime = Mathf.Max(cam2.targetPlayer.invincibilityTime, 5);
                                cam2.targetPlayer.idleTimer = -60;
                            }



                            if (stageHud != null) {
                                stageHud.hudPosition.y = 64;
                            }

                            // Past x 800, the title eases toward x 320 by 1/time of the remaining
                            // gap each frame. With frameScale 1, time is 5, so x -320 becomes
                            // (-320·4 + 320)/5 = -192.
                            if (titleText != null && wipePos.x > 800) {
                                float time = 5 * FPStage.frameScale;
                                titleText.transform.position = new Vector3(((titleText.transform.position.x*(time-1)) + 320) / time, -FPCamera.stageCamera.ySize + 40, 1);

                                titleLoadingBar.transform.position = new Vector3(titleText.transform.position.x, titleText.transform.position.y, 0);
                                // The bar's x scale grows from 0 at wipePos.x 800 to 1 at 3200. At
                                // 1600 it is 0.333.
                                titleLoadingBar.transform.localScale = new Vector3((wipePos.x - 800) / 2400, 1, 1);
                            }
                        } else {
                            // Between 1600 and 3200 only the loading bar keeps growing, while the
                            // title stays where it stopped.
                            titleLoadingBar.transform.localScale = new Vector3((wipePos.x - 800) / 2400, 1, 1);
                        }
                    } else {
                        // At 3200, stage time and pausing are switched back on and the title is
                        // released. Input is restored only when the target player's name is
                        // "Player 1".
                        FPStage.timeEnabled = true;
                        FPStage.currentStage.disablePausing = false;
                        if (cam2.targetPlayer != null) {
                            if (cam2.targetPlayer.name == "Player 1") {
                                cam2.targetPlayer.inputMethod = new FPObjectState(cam2.targetPlayer.GetInputFromPlayer1);
                            }
                        }
                        gameObject.layer = 0;
                        titleText.Go();

                        Destroy(titleLoadingBar.gameObject);
                        enabled = false;
                    }
                }
                transform.position = wipePos;
                break;

            case STATE_LOAD_SCENE:
                if (waitTimer < 8) {
                    waitTimer += FPStage.deltaTime;
                } else {
                    // Only a fully opaque instance loads. The half-alpha first band of a WIPE
                    // reaches this state but never passes the check, so the opaque clone triggers
                    // the load, as does a finished fade-out whose alpha was clamped to 1.
                    if (transitionColor.a == 1) {
                        FPStage.SetTimeScale(1);

                        // When the stage is preloading, the already-loaded scene is allowed to
                        // activate instead of loading sceneToLoad.
                        if (FPStage.currentStage.isPreloading) {
                            FPStage.currentStage.preload.allowSceneActivation = true;
                        } else {
                            // The value "Quit" exits the application instead of naming a scene.
                            if (sceneToLoad != "Quit") {
                                FPStage.LoadScene(sceneToLoad);
                            } else {
                                Application.Quit();
                            }
                        }
                    }
                }
                break;
        }
    }
}
