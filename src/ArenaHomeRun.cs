/*
 * Runs a multi-round home-run challenge as a state machine stepped once per unpaused frame.
 * Initialisation builds a score counter per round and a round counter, and prepares the player.
 * Each round waits for the flyer to launch or the player to pass it, then for the player to land,
 * and holds the landing for 60 time units. It then either wipes the screen and resets the player
 * and gongs for the next round, or totals the scores, shows them against the saved record, keeps
 * the higher one and saves. This class only reads and sums score; each frame it displays the
 * current round's entry.
 */
using UnityEngine;

public class ArenaHomeRun : MonoBehaviour
{
	[Header("Hud Settings")]
	public GameObject pfScore;
	public GameObject hudRound;
	private MenuText hudRoundText;
	public TextMesh hudVictory;
	public TextMesh hudRecord;
	public GameObject hudNewRecord;
	public FPVictoryMenu victoryMenu;
	[Header("Main Settings")]
	public int challengeID;
	public ZLBaseballFlyer baseballFlyer;
	public FPHudMaster stageHud;
	/// <summary>
	/// One entry per round. Its length sets the number of rounds, and currentRound indexes it.
	/// </summary>
	public int[] score;
	public int currentRound;
	public float victoryTimer;
	public float resetTimer;

	private Vector2 playerStart;
	private GameObject[] hudScore;
	private MenuText[] hudScoreText;
	private int totalScore;

	[Header("Crowd Settings")]
	public ArenaCameraFlash cameraFlashRef;
	private int state;
	private const int STATE_INIT = 0, STATE_READY = 1, STATE_ACTIVE = 2, STATE_LANDED = 3, STATE_NEXTROUND = 4, STATE_COMPLETE = 5;

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 0, 0, 1);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}

	// Start is called before the first frame update
	void Start()
	{

	}

	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			// Repeated every unpaused frame, so the normal stage HUD stays hidden and the stage
			// clock stays off for the whole challenge.
			stageHud.state = FPHudMaster.STATE_MOVE_OUT;
			FPStage.timeEnabled = false;
			switch (state)
			{
				case STATE_INIT:
					hudScore = new GameObject[score.Length];
					hudScoreText = new MenuText[score.Length];
					for (int i = 0; i < score.Length; i++)
					{
						hudScore[i] = Instantiate(pfScore);
						// Spreads the counters across 360 units starting at -180. For example, 3
						// rounds give a step of 180 and offsets -180, 0 and 180.
						hudScore[i].transform.position += new Vector3(-180 + (i * (int)(360f / (score.Length - 1))), 0, 0);
						hudScoreText[i] = hudScore[i].GetComponentInChildren<MenuText>();
					}
					// The prefab reference is replaced by its instance, so the later Destroy
					// removes the instance.
					hudRound = Instantiate(hudRound);
					hudRoundText = hudRound.GetComponentInChildren<MenuText>();
					//Setup player.
					FPPlayer targetPlayer = stageHud.targetPlayer;
					// Saved so that every later round restarts the player from the same spot.
					playerStart = targetPlayer.position;
					// Replaces the player's vaClear clips with a one-entry array whose entry is
					// null.
					targetPlayer.vaClear = new AudioClip[1];
					if (targetPlayer.characterID == FPCharacterID.MILLA)
					{
						// The cubeSpawned flag keeps a second cube from being created.
						if (!targetPlayer.cubeSpawned)
						{
							MillaMasterCube millaCube = (MillaMasterCube)FPStage.CreateStageObject(MillaMasterCube.classID, targetPlayer.position.x, targetPlayer.position.y);
							millaCube.parentObject = targetPlayer;
							targetPlayer.cubeSpawned = true;
						}
					}
					state = STATE_READY;
					break;
				case STATE_READY:
					if (hudRoundText != null)
					{
						// For example, in the second of three rounds this shows paragraph[0]
						// followed by "2/3".
						hudRoundText.textMesh.text = hudRoundText.paragraph[0] + (currentRound + 1) + "/" + score.Length;
					}
					hudScoreText[currentRound].textMesh.text = score[currentRound].ToString();
					// The round goes live once the flyer is in its flying state or the player is
					// more than 200 units right of it.
					if (baseballFlyer.state == baseballFlyer.State_Flying || stageHud.targetPlayer.position.x > baseballFlyer.position.x + 200)
					{
						state = STATE_ACTIVE;
					}
					break;
				case STATE_ACTIVE:
					hudScoreText[currentRound].textMesh.text = score[currentRound].ToString();
					if (stageHud.targetPlayer.onGround)
					{
						// On landing, the player is frozen as a crouching ball with no ground
						// speed, ending the round's movement.
						stageHud.targetPlayer.state = stageHud.targetPlayer.State_Ball;
						stageHud.targetPlayer.groundVel = 0;
						stageHud.targetPlayer.SetPlayerAnimation("Crouching", 0, 0);
						state = STATE_LANDED;
					}
					break;
				case STATE_LANDED:
					hudScoreText[currentRound].textMesh.text = score[currentRound].ToString();
					victoryTimer += FPStage.deltaTime;
					if (victoryTimer >= 60)
					{
						stageHud.targetPlayer.state = stageHud.targetPlayer.State_Victory;
						// Rounds remain while currentRound is below the last index.
						if (currentRound < score.Length - 1)
						{
							state = STATE_NEXTROUND;
						}
						else
						{
							FPAudio.StopMusic();
							FPAudio.PlayJingle(FPAudio.JINGLE_1UP);
							FPAudio.currentJingle = 3;
							state = STATE_COMPLETE;
						}
					}
					break;
				case STATE_NEXTROUND:
					hudScoreText[currentRound].textMesh.text = score[currentRound].ToString();
					// Timeline: at 150 the wipe and its sound start. They start once, because this
					// branch only runs while the timer is below 150. After 180 the reset below
					// runs.
					if (resetTimer < 150f)
					{
						resetTimer += FPStage.deltaTime;
						if (resetTimer >= 150f)
						{
							FPScreenTransition screenTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
							screenTransition.transitionType = FPTransitionTypes.LOCAL_WIPE;
							screenTransition.transitionSpeed = 48;
							screenTransition.SetTransitionColor(0, 0, 0);
							screenTransition.BeginTransition();
							FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
						}
					}
					else
					{
						resetTimer += FPStage.deltaTime;
					}
					if (resetTimer > 180f)
					{
						resetTimer = 0;
						victoryTimer = 0;
						stageHud.targetPlayer.position = playerStart;
						stageHud.targetPlayer.state = stageHud.targetPlayer.State_InAir;
						stageHud.targetPlayer.idleTimer = -70;
						// Moving the player back is not counted as travel by the crowd, because
						// the baseline moves with it.
						cameraFlashRef.previousDistance = playerStart.x;

						FPBaseObject currentObject = null;
						// Every gong on the stage is flagged to reset for the new round.
						while (FPStage.ForEach(ItemGong.classID, ref currentObject))
						{
							ItemGong currentGong = (ItemGong)currentObject;
							currentGong.readyToReset = true;
						}

						currentRound ++;
						state = STATE_READY;
					}
					break;
				case STATE_COMPLETE:
					hudScoreText[currentRound].textMesh.text = score[currentRound].ToString();
					// Timeline: reaching 150 removes the round counter, shows the victory text and
					// sums the total once. From 150 to 200 the text slides in. At 200 the record
					// is settled.
					if (resetTimer < 150f)
					{
						resetTimer += FPStage.deltaTime;
						if (resetTimer >= 150)
						{
							Destroy(hudRound.gameObject);
							hudVictory.gameObject.SetActive(true);
							for (int i = 0; i < score.Length; i++)
							{
								totalScore += score[i];
							}
						}
					}
					else if (resetTimer < 200f)
					{
						resetTimer += FPStage.deltaTime;
						// Moves 50 per frame, not per time unit, until it stops at x 344.
						hudVictory.transform.position = new Vector3(Mathf.Max(hudVictory.transform.position.x - 50, 344), hudVictory.transform.position.y, hudVictory.transform.position.z);
						hudVictory.text = totalScore.ToString();
						hudRecord.text = FPSaveManager.challengeRecord[challengeID].ToString();
						// This only shows the new-record marker; the record is kept when the victory
						// menu opens.
						if (totalScore > FPSaveManager.challengeRecord[challengeID])
						{
							hudNewRecord.gameObject.SetActive(true);
						}
						if (resetTimer >= 200)
						{
							// Runs once, on the frame the timer crosses 200. Afterwards neither
							// timer branch runs and only the score text keeps updating.
							victoryMenu = Instantiate(victoryMenu);
							FPSaveManager.challengeRecord[challengeID] = Mathf.Max(totalScore, FPSaveManager.challengeRecord[challengeID]);
							FPSaveManager.SaveToFile(FPSaveManager.fileSlot);
						}
					}
					break;
			}
		}
	}
}
