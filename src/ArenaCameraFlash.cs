/*
 * Drives crowd camera flashes and a looping crowd sound from one excitement value. On each
 * unpaused frame, three staggered timers advance at a rate set by crowdExcitementLevel. Each time
 * one reaches 120, it spawns a flash into a 64-slot ring on a randomly picked band, and every
 * flash shrinks until it is destroyed. Horizontal travel by the followed player, hurt and knockout
 * states, and the stage clock stopping after it has run all push the excitement up. It decays
 * slowly and is clamped to 10–300, and the crowd volume eases toward a target derived from it.
 * ArenaHomeRun resets previousDistance, the travel baseline, between rounds.
 */
using UnityEngine;

public class ArenaCameraFlash : MonoBehaviour
{
	public GameObject[] layerReference;
	public float[] offset;
	public float[] height;
	public GameObject pfFlash;
	/// <summary>
	/// Ring of live flashes indexed by currentFlash. A slot still holding a flash is skipped, not
	/// overwritten, so no more than 64 flashes exist at once.
	/// </summary>
	private GameObject[] flashes = new GameObject[64];
	/// <summary>
	/// Start offsets these by 30 each (0, 30, 60) so the three timers do not fire together.
	/// </summary>
	private float[] flashTimer = new float[3];
	[HideInInspector] public float crowdExcitementLevel = 10;

	[Header("Sfx Settings")]
	public AudioClip sfxCrowd;
	private AudioSource audioChannel;
	private int currentFlash;
	private float crowdVolume;
	private float distanceCheckTimer;
	[HideInInspector] public float previousDistance;
	private bool victory;

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 0, 0, 1);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1, 1, 0, 0.5f);
		// Each band is centred on offset[i] and spans height[i] above and below, across x 0–640.
		// Entries without a matching height are not drawn.
		if (offset.Length > 0)
		{
			for (int i = 0; i < offset.Length; i++)
			{
				if (i < height.Length)
				{
					Gizmos.DrawWireCube(new Vector3(320, offset[i], 0), new Vector3(640f, height[i] * 2, 1));
				}
			}
		}
	}

	private void Start()
	{
		if (sfxCrowd != null)
		{
			GameObject newSfxChannel = new GameObject("CrowdAudioSource");
			newSfxChannel.transform.parent = gameObject.transform;
			audioChannel = newSfxChannel.AddComponent<AudioSource>();
			audioChannel.clip = sfxCrowd;
			audioChannel.volume = 0;
			audioChannel.loop = true;
			audioChannel.Play();
		}
		for (int i = 0; i < flashTimer.Length; i++)
		{
			flashTimer[i] = i * 30;
		}
	}

	private void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			if (audioChannel != null && !audioChannel.isPlaying)
			{
				// Resumes the sound that the paused branch at the bottom of Update paused.
				audioChannel.UnPause();
			}
			for (int i = 0; i < flashTimer.Length; i++)
			{
				flashTimer[i] += crowdExcitementLevel * FPStage.deltaTime;
				if (flashTimer[i] >= 120)
				{
					// Resets below zero, so later cycles are longer than the first. Timer 0
					// restarts at -60 and needs 180 units to fire again, timer 1 needs 150 and
					// timer 2 needs 120. At excitement 10, timer 2 fires every 12 time units.
					flashTimer[i] = i * 30 - 60;
					if (flashes[currentFlash] == null)
					{
						// One index picks the layer, offset and height together, so offset and
						// height need at least as many entries as layerReference.
						int randomPos = Random.Range(0, layerReference.Length);
						flashes[currentFlash] = Instantiate(pfFlash);
						flashes[currentFlash].layer = layerReference[randomPos].layer;
						// Int Range, so x is 0 to 1199. y lies within ±height of the band's
						// offset.
						flashes[currentFlash].transform.position = new Vector3(Random.Range(0, 1200), offset[randomPos] + Random.Range(-height[randomPos], height[randomPos]), 0);
					}
					// The cursor advances even when the slot was occupied, so a full ring simply
					// skips spawns.
					currentFlash++;
					if (currentFlash >= flashes.Length)
					{
						currentFlash = 0;
					}
				}
			}

			for (int i = 0; i < flashes.Length; i++)
			{
				if (flashes[i] != null)
				{
					// Shrinks 0.2 per time unit on both axes, so a flash starting at scale 1 is
					// removed after 5 units.
					flashes[i].transform.localScale = new Vector3(flashes[i].transform.localScale.x - 0.2f * FPStage.deltaTime, flashes[i].transform.localScale.y - 0.2f * FPStage.deltaTime, 1);
					if (flashes[i].transform.localScale.x <= 0)
					{
						Destroy(flashes[i].gameObject);
						flashes[i] = null;
					}
				}
			}

			FPPlayer targetPlayer = FPCamera.stageCamera.targetPlayer;
			if (targetPlayer != null)
			{
				// While the clock still reads zero, the baseline follows the player, so movement
				// before timing starts earns no excitement.
				if (FPStage.currentStage.minutes == 0 && FPStage.currentStage.seconds == 0 && FPStage.currentStage.milliSeconds == 0)
				{
					previousDistance = targetPlayer.position.x;
				}
				else
				{
					if (!FPStage.timeEnabled)
					{
						if (!victory)
						{
							// Applied once through the victory flag, so decay can bring the level
							// back down afterwards.
							crowdExcitementLevel = Mathf.Max(200, crowdExcitementLevel);
							victory = true;
						}
					}
				}
				distanceCheckTimer += FPStage.deltaTime;

				if (distanceCheckTimer > 30f)
				{
					distanceCheckTimer = 0f;
					float pCameraCurrentDistance = targetPlayer.position.x;
					// Every 30 time units, excitement grows by 5% of the horizontal distance
					// covered. For example, 400 units moved adds 20.
					crowdExcitementLevel += Mathf.Abs(pCameraCurrentDistance - previousDistance) * 0.05f;
					previousDistance = pCameraCurrentDistance;
				}

				//player characters events and respective state changes
				if (targetPlayer.state == targetPlayer.State_KO_Recover)
				{
					// These Max calls only raise the level to a floor and never lower it.
					crowdExcitementLevel = Mathf.Max(100, crowdExcitementLevel);
				}
				else if (targetPlayer.state == targetPlayer.State_KO)
				{
					crowdExcitementLevel = Mathf.Max(70, crowdExcitementLevel);
				}
				else if (targetPlayer.state == targetPlayer.State_Hurt)
				{
					crowdExcitementLevel = Mathf.Max(40, crowdExcitementLevel);
				}
				if (targetPlayer.hitStun > 0f)
				{
					crowdExcitementLevel = Mathf.Max(40, crowdExcitementLevel);
				}
			}
		
		// Decays 0.4 per time unit, then is clamped to 10–300.
		crowdExcitementLevel = Mathf.Min((Mathf.Max(10, crowdExcitementLevel - (0.4f * FPStage.deltaTime))), 300);
			
		if (sfxCrowd != null)
		{
			// For example, level 10 targets 0.07 and level 300 targets 0.65.
			float crowdTargetVolume = (crowdExcitementLevel * 0.002f) + 0.05f;
			float crowdVolumeSpeed = 0.005f;
			if (crowdVolume < crowdTargetVolume)
			{
				// Moves 0.005 per time unit toward the target without overshooting it.
				crowdVolume = Mathf.Min(crowdVolume + (crowdVolumeSpeed * FPStage.deltaTime), crowdTargetVolume, 1f);
				}
				else if (crowdVolume > crowdTargetVolume)
				{
					crowdVolume = Mathf.Max(crowdVolume - (crowdVolumeSpeed * FPStage.deltaTime), crowdTargetVolume, 0f);
				}
				audioChannel.volume = crowdVolume;
			}
		}
		else
		{
			if (audioChannel != null && audioChannel.isPlaying)
			{
				audioChannel.Pause();
			}
		}
	}
}
