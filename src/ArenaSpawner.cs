/*
 * Runs a multi-round arena fight inside a rectangle centred on this object. Start picks the
 * challenge, can turn the rival characters other than the chosen one into allies or into hostile
 * bosses written into round 0's object list, and activates the challenge's spawnAtStart objects.
 * Update drives a state machine: INIT waits for a player to enter the rectangle, SPAWN hides and
 * pools the current round's objects, ACTIVE reveals them one by one and then waits for them to be
 * cleared, and COMPLETE poses the winners and pulls pickups in. Rounds go back to SPAWN until the
 * last one ends, and nothing advances while the stage is paused.
 */
using UnityEngine;

public class ArenaSpawner : MonoBehaviour
{
	/// <summary>
	/// Half-extents: the arena spans position ± arenaWidth on x and ± arenaHeight on y, which is
	/// why the gizmo draws a box twice these values.
	/// </summary>
	public float arenaWidth;
	public float arenaHeight;
	/// <summary>
	/// Holds the prefab until INIT replaces it with the spawned copy, which is destroyed when the
	/// last round is cleared.
	/// </summary>
	public GameObject hudRound;
	private MenuText hudRoundText;

	[Header("Challenges")]
	public int currentChallenge;
	public bool useGlobalChallengeID;
	public ArenaSpawnList[] challenges;

	[Header("Victory Settings")]
	public FPHudMaster stageHud;
	public FPResultsMenu resultsMenu;
	/// <summary>
	/// Counts FPStage.deltaTime in STATE_COMPLETE and stops once it reaches 60.
	/// </summary>
	float genericTimer = 0;

	[Header("Sfx Settings")]
	public AudioClip sfxSpawn;

	[Header("Crowd Settings")]
	public ArenaCameraFlash cameraFlashRef;

	[Header("Player Settings")]
	public PlayerSpawnPoint spawnPoint;
	/// <summary>
	/// Start indexes this by slot, per its comments 0 Lilac, 1 Carol, 2 Milla, 3 Neera, so it needs
	/// at least four entries.
	/// </summary>
	public PlayerBoss[] bossPlayers;

	/// <summary>
	/// Time since the round began. Enemy i is due once it reaches i * spawnDelay for the round.
	/// </summary>
	float spawnTimer = 0;
	int currentRound = 0;
	/// <summary>
	/// Number of pool entries already spawned this round. Because entries spawn in index order,
	/// currentSpawn &lt;= i means entry i is still waiting.
	/// </summary>
	int currentSpawn = 0;
	/// <summary>
	/// Both arrays match the round's objectList in length and are rebuilt in SPAWN. Teleport
	/// entries stay null in boss rounds.
	/// </summary>
	FPBaseObject[] currentRoundEnemyPool;
	ArenaTeleportBeam[] currentRoundTeleport;


	int state;
	const int STATE_INIT = 0;
	const int STATE_SPAWN = 1;
	const int STATE_ACTIVE = 2;
	const int STATE_COMPLETE = 3;

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 0f, 0f, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
		Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
		Gizmos.DrawWireCube(transform.position, new Vector3(arenaWidth * 2, arenaHeight * 2, 1));
	}

	// Use this for initialization
	void Start ()
	{
		if(useGlobalChallengeID)
			currentChallenge = FPSaveManager.currentArenaChallenge;

		if(challenges[currentChallenge].spawnAllies)
		{
			FPCharacterID targetCharacter;

			if (spawnPoint != null && spawnPoint.enableDebug)
				targetCharacter = spawnPoint.character;
			else
				targetCharacter = FPSaveManager.character;

			// The rival matching the player's character, with BIKECAROL counted as Carol, keeps
			// its scene activation mode. The others are always active.
			if (targetCharacter != FPCharacterID.LILAC)
				bossPlayers[0].activationMode = FPActivationMode.ALWAYS_ACTIVE; // Lilac
			if (targetCharacter != FPCharacterID.CAROL && targetCharacter != FPCharacterID.BIKECAROL)
				bossPlayers[1].activationMode =FPActivationMode.ALWAYS_ACTIVE; // Carol
			if (targetCharacter != FPCharacterID.MILLA)
				bossPlayers[2].activationMode = FPActivationMode.ALWAYS_ACTIVE; // Milla
			if (targetCharacter != FPCharacterID.NEERA)
				bossPlayers[3].activationMode = FPActivationMode.ALWAYS_ACTIVE; // Neera
		
			// Each active rival gets a boss health bar 160 units right of the last, starting at
			// -160, and a faction string from its slot so the rivals fight one another. It is then
			// written over entry bossPlayerID of round 0's list. Example: playing Carol gives
			// Lilac, Milla and Neera bars at -160, 0 and 160, factions "0", "2" and "3", and list
			// slots 0 to 2.
			if(challenges[currentChallenge].alliesAreHostile)
			{
				int bossPlayerID = 0;

				for(int i = 0; i < bossPlayers.Length; i++)
				{
					if(bossPlayers[i].activationMode != FPActivationMode.NEVER_ACTIVE) // Don't spawn bosses left at NEVER_ACTIVE
					{
						bossPlayers[i].GetComponent<FPBossHud>().enabled = true;	
						bossPlayers[i].GetComponent<FPBossHud>().healthBarOffset = new Vector2(-160 + (bossPlayerID * 160), 16);

						bossPlayers[i].faction = i.ToString();
						challenges[currentChallenge].roundObjectList[currentRound].objectList[bossPlayerID] = bossPlayers[i];

						bossPlayerID++;
					}
				}

				bossPlayers[3].GetComponent<PlayerBossNeera>().useDownSpecial = true; // Neera's games
			}
		}

		for(int i = 0; i < bossPlayers.Length; i++)
		{
			if(bossPlayers[i].childSprite != null)
			{
				// Rivals left at NEVER_ACTIVE were not chosen above, so their sprite is
				// hidden.
				if(bossPlayers[i].activationMode == FPActivationMode.NEVER_ACTIVE)
				{
					bossPlayers[i].childSprite.gameObject.SetActive(false);
				}
			}
		}

		// These objects bypass the round system and are live from the first frame.
		if(challenges[currentChallenge].spawnAtStart.Length > 0)
		{
			for(int i = 0; i < challenges[currentChallenge].spawnAtStart.Length; i++)
			{
				challenges[currentChallenge].spawnAtStart[i].gameObject.SetActive(true);
				challenges[currentChallenge].spawnAtStart[i].activationMode = FPActivationMode.ALWAYS_ACTIVE;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(FPStage.state != FPStageState.STATE_PAUSED)
		{
			switch(state)
			{
				case STATE_INIT:
				{
					// A player strictly inside the rectangle starts the fight. Nothing starts
					// while stage time is disabled.
					if(FPStage.timeEnabled)
					{
						FPBaseObject nextObject = null;

						while(FPStage.ForEach(FPPlayer.classID, ref nextObject))
						{
							FPPlayer player = (FPPlayer)nextObject;

							if(player.position.x > transform.position.x - arenaWidth)
							{
								if(player.position.x < transform.position.x + arenaWidth)
								{
									if(player.position.y > transform.position.y - (arenaHeight))
									{
										if(player.position.y < transform.position.y + (arenaHeight))
										{
											hudRound = Instantiate(hudRound);
											hudRoundText = hudRound.GetComponentInChildren<MenuText>();
											state = STATE_SPAWN;
										}
									}
								}
							}
						}
					}
					
					break;
				}
				case STATE_SPAWN:
				{
					// Each round object is unparented and hidden so it can be revealed later. The
					// pool keeps references to the same objects.
					FPBaseObject[] roundObjects = challenges[currentChallenge].roundObjectList[currentRound].objectList;

					currentRoundEnemyPool = new FPBaseObject[roundObjects.Length];
					currentRoundTeleport = new ArenaTeleportBeam[roundObjects.Length];

					for(int i = 0; i < roundObjects.Length; i++)
					{
						roundObjects[i].transform.parent = null;
						roundObjects[i].gameObject.SetActive(false);
						currentRoundEnemyPool[i] = roundObjects[i];
					}

					// Builds the text from paragraph[0] plus the 1-based round number and the
					// total, e.g. round index 1 of 3 gives "2/3".
					if(hudRoundText != null)
						hudRoundText.textMesh.text = hudRoundText.paragraph[0] + (currentRound + 1) + "/" + challenges[currentChallenge].roundObjectList.Length;

					state = STATE_ACTIVE;
					break;
				}
				case STATE_ACTIVE:
				{
					float spawnDelta = challenges[currentChallenge].spawnDelay[currentRound];

					// The spawn window lasts poolLength * spawnDelta + 60. Example: 4 enemies with
					// a delay of 30 are due at 0, 30, 60 and 90, and the window closes at 180,
					// after which clearing is checked.
					if(spawnTimer < currentRoundEnemyPool.Length * spawnDelta + 60)
					{
						spawnTimer += FPStage.deltaTime;

						for(int i = 0; i < currentRoundEnemyPool.Length; i++)
						{
							if(currentSpawn <= i && spawnTimer >= (i * spawnDelta))
							{
								// Normal rounds drop a teleport beam at the enemy's spot and
								// reveal the enemy once the beam's state passes 0. Boss rounds
								// reveal it at once.
								if(challenges[currentChallenge].roundObjectList[currentRound].bossBattle == false)
								{
									currentRoundTeleport[i] = (ArenaTeleportBeam)FPStage.CreateStageObject(ArenaTeleportBeam.classID, currentRoundEnemyPool[i].transform.position.x, currentRoundEnemyPool[i].transform.position.y);

									currentSpawn++;
									FPAudio.PlaySfx(sfxSpawn);
								}
								else
								{
									currentRoundEnemyPool[i].gameObject.SetActive(true);
									currentRoundEnemyPool[i].activationMode = FPActivationMode.ALWAYS_ACTIVE;
									currentSpawn++;
								}
							}

							if(currentRoundTeleport[i] != null && currentRoundTeleport[i].state > 0)
							{
								currentRoundEnemyPool[i].gameObject.SetActive(true);
								currentRoundEnemyPool[i].activationMode = FPActivationMode.ALWAYS_ACTIVE;
							}
						}
					}
					else
					{
						// The round stays open while any revealed pool object inside the arena
						// still has health above 0 on FPBaseEnemy or FPBase360Enemy. Objects that
						// are hidden, outside the zone, or have neither component don't hold it
						// open.
						bool roundComplete = true;

						for(int i = 0; i < currentRoundEnemyPool.Length; i++)
						{
							if(currentRoundTeleport[i] != null && currentRoundTeleport[i].state > 0)
							{
								currentRoundEnemyPool[i].gameObject.SetActive(true);
								currentRoundEnemyPool[i].activationMode = FPActivationMode.ALWAYS_ACTIVE;
							}

							if(currentRoundEnemyPool[i].gameObject.activeSelf)
							{
								FPBaseEnemy currentRoundEnemy = currentRoundEnemyPool[i].GetComponent<FPBaseEnemy>();
								FPBase360Enemy current360Enemy = currentRoundEnemyPool[i].GetComponent<FPBase360Enemy>();

								if(FPStage.IsStageObjectInZone(currentRoundEnemyPool[i], transform.position.x - arenaWidth, transform.position.x + arenaWidth, transform.position.y - arenaHeight, transform.position.y + arenaHeight))
								{
									if(currentRoundEnemy != null)
									{
										if(currentRoundEnemy.health > 0)
										{
											roundComplete = false;
											break;
										}
									}
									else if(current360Enemy != null)
									{
										if(current360Enemy.health > 0)
										{
											roundComplete = false;
											break;
										}
									}
								}
							}
						}

						if(roundComplete)
						{
							// Last round: the HUD is removed, stage time stops, and the results
							// menu opens in challenge mode.
							if(currentRound >= challenges[currentChallenge].roundObjectList.Length - 1)
							{
								state = STATE_COMPLETE;

								Destroy(hudRound.gameObject);

								FPStage.timeEnabled = false;

								stageHud.state = FPHudMaster.STATE_MOVE_OUT;

								resultsMenu = Instantiate(resultsMenu);
								resultsMenu.stageHud = stageHud;
								resultsMenu.challengeMode = true;
								resultsMenu.challengeID = challenges[currentChallenge].challengeID;

								// The full rewardCrystals is given when the saved record for this
								// challenge is 0 or below, a quarter otherwise (100 becomes 25).
								if(FPSaveManager.challengeRecord[challenges[currentChallenge].challengeID] <= 0)
								{
									stageHud.targetPlayer.totalCrystals += challenges[currentChallenge].rewardCrystals;
								}
								else
								{
									stageHud.targetPlayer.totalCrystals += challenges[currentChallenge].rewardCrystals / 4;
								}
								 

								FPAudio.StopMusic();
								FPAudio.PlayJingle(FPAudio.JINGLE_1UP);
								FPAudio.currentJingle = 3;
							}
							else
							{
								// Resetting the timer and counter before going back to SPAWN lets
								// the next round's pool start from index 0.
								currentRound++;
								spawnTimer = 0;
								currentSpawn = 0;
								state = STATE_SPAWN;
							
								if(cameraFlashRef != null)
								{
									cameraFlashRef.crowdExcitementLevel += 100;
								}
							}
						}
					}

					break;
				}
				// This state runs every unpaused frame after the win.
				case STATE_COMPLETE:
				{
					// Win condition
					if(genericTimer < 60)
					{
						genericTimer += FPStage.deltaTime;

						// Change back to the victory state after 1 second
						if(genericTimer >= 60)
						{
							stageHud.targetPlayer.state = stageHud.targetPlayer.State_Victory;
							// Only friendly allies join the victory pose. Hostile rivals are
							// opponents.
							if(challenges[currentChallenge].spawnAllies && !challenges[currentChallenge].alliesAreHostile)
							{
								for(int i = 0; i < bossPlayers.Length; i++)
								{
									bossPlayers[i].state = bossPlayers[i].State_Victory;
								}
							}
						}
					}

					// Have the pickups magnetize to the player
					FPBaseObject nextObj = null;

					while(FPStage.ForEach(ItemCore.classID, ref nextObj))
					{
						ItemCore item = (ItemCore)nextObj;
						// A magnet range this large pulls every item on the stage, wherever it is.
						item.magnetRange = new Vector2(99999, 99999);
					}
					break;
				}
			}
		}
	}
}
