/*
 * Routes the game's audio through five AudioSource children created in Start: music, menu sounds,
 * layered effects, a single-voice "static" effect channel, and jingles. A static reference to the
 * most recently started instance lets static methods be called from anywhere. The effect methods
 * return quietly before Start has run, but the music, jingle, pause and stop methods dereference
 * that reference directly, so Start must run first. Update reapplies the saved volume settings
 * every frame, advances or undoes the music fade, and resumes the music once a jingle ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPAudio : MonoBehaviour
{
	[Header("Stage BGM Tracks")]
	public AudioClip bgmStage;

	public AudioClip bgmMiniBoss;

	public AudioClip bgmBoss;

	private AudioClip bgmOther;

	[Header("Stage BGM Jingles")]
	public AudioClip jingleInvincibility;

	public AudioClip jingleStageComplete;

	public AudioClip jingleGameOver;

	public AudioClip jingle1up;

	[HideInInspector]
	public static int currentBgm = 0;

	[HideInInspector]
	public static int currentJingle = 0;

	public const int BGM_STAGE = 0;

	public const int BGM_MINI_BOSS = 1;

	public const int BGM_BOSS = 2;

	public const int BGM_OTHER = 9;

	public const int JINGLE_INVINCIBILITY = 0;

	public const int JINGLE_STAGE_COMPLETE = 1;

	public const int JINGLE_GAME_OVER = 2;

	public const int JINGLE_1UP = 3;

	/// <summary>
	/// Indexes into sfxList; the int overloads of PlaySfx, PlayStaticSfx and PlayMenuSfx ignore any
	/// id outside the array bounds, so the inspector list must be ordered to match these values.
	/// </summary>
	public const int SFX_PAUSE = 0;

	public const int SFX_MOVE = 1;

	public const int SFX_SELECT = 2;

	public const int SFX_NEXT = 3;

	public const int SFX_HIT_LIGHT = 4;

	public const int SFX_HIT_MEDIUM = 5;

	public const int SFX_HIT_HEAVY = 6;

	public const int SFX_HIT_DEEP = 7;

	public const int SFX_TIMELIMIT = 8;

	public const int SFX_GLASSBREAK = 9;

	public const int SFX_ITEMGET = 10;

	public const int SFX_SLIDER = 11;

	public const int SFX_1UP = 12;

	public const int SFX_TALLY = 13;

	public const int SFX_DIALOG = 14;

	public const int SFX_GUARD = 15;

	public const int SFX_GUARDSUCCESS = 16;

	public const int SFX_KO = 17;

	/// <summary>
	/// Indexes into audioChannel, which Start creates with exactly five entries.
	/// </summary>
	private const int CHANNEL_MUSIC = 0;

	private const int CHANNEL_MENU = 1;

	private const int CHANNEL_SFX = 2;

	private const int CHANNEL_SFX_STATIC = 3;

	private const int CHANNEL_JINGLE = 4;

	[Header("SFX List")]
	public AudioClip[] sfxList;

	/// <summary>
	/// Set in Start, so a later-started instance replaces the earlier one for every static call.
	/// </summary>
	private static FPAudio audioRef;

	private AudioSource[] audioChannel;

	private static bool isJinglePlaying = false;

	/// <summary>
	/// Fraction of a full fade added per unit of FPStage.deltaTime; FadeMusic() resets it to 0.01.
	/// </summary>
	private static float fadeSpeed = 0.01f;

	/// <summary>
	/// 0 means full music volume and 1 means silent; Update scales the music volume by (1 - level).
	/// </summary>
	private static float musicFadeLevel = 0f;

	private static bool musicFading = false;

	private void Start()
	{
		audioRef = this;
		audioChannel = new AudioSource[5];
		for (int i = 0; i < 5; i++)
		{
			// Each channel is a child object, so all of them are destroyed along with this object.
			GameObject obj = new GameObject("StageAudioSource");
			obj.transform.parent = base.gameObject.transform;
			audioChannel[i] = obj.AddComponent<AudioSource>();
		}
		audioRef.audioChannel[CHANNEL_MUSIC].clip = bgmStage;
		audioRef.audioChannel[CHANNEL_MUSIC].loop = true;
		audioRef.audioChannel[CHANNEL_MUSIC].Play();
		// In Unity a lower priority number is more important, so under voice limits the jingle and
		// music are kept and the effect channels are dropped first.
		audioRef.audioChannel[CHANNEL_JINGLE].priority = 0;
		audioRef.audioChannel[CHANNEL_MUSIC].priority = 1;
		audioRef.audioChannel[CHANNEL_MENU].priority = 126;
		audioRef.audioChannel[CHANNEL_SFX_STATIC].priority = 127;
		audioRef.audioChannel[CHANNEL_SFX].priority = 128;
	}

	public static void PlaySfx(int sfxID)
	{
		if (audioRef == null)
		{
			return;
		}
		if (sfxID >= audioRef.sfxList.Length || sfxID < 0)
		{
			return;
		}
		// PlayOneShot layers overlapping sounds on the one source instead of replacing the current
		// one.
		audioRef.audioChannel[CHANNEL_SFX].PlayOneShot(audioRef.sfxList[sfxID]);
	}

	public static void PlaySfx(AudioClip sfxClip)
	{
		if (sfxClip == null)
		{
			return;
		}
		if (audioRef == null)
		{
			return;
		}
		audioRef.audioChannel[CHANNEL_SFX].PlayOneShot(sfxClip);
	}

	public static void PlayStaticSfx(int sfxID)
	{
		if (audioRef == null)
		{
			return;
		}
		if (sfxID >= audioRef.sfxList.Length || sfxID < 0)
		{
			return;
		}
		// Stopping before reassigning the clip means a new static sound cuts off the previous one,
		// so only one plays at a time.
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Stop();
		audioRef.audioChannel[CHANNEL_SFX_STATIC].clip = audioRef.sfxList[sfxID];
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Play();
	}

	public static void PlayStaticSfx(AudioClip sfxClip)
	{
		if (sfxClip == null)
		{
			return;
		}
		if (audioRef == null)
		{
			return;
		}
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Stop();
		audioRef.audioChannel[CHANNEL_SFX_STATIC].clip = sfxClip;
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Play();
	}

	public static void PlayMenuSfx(int sfxID)
	{
		if (audioRef == null)
		{
			return;
		}
		if (sfxID >= audioRef.sfxList.Length || sfxID < 0)
		{
			return;
		}
		audioRef.audioChannel[CHANNEL_MENU].PlayOneShot(audioRef.sfxList[sfxID]);
	}

	public static void PlayMenuSfx(AudioClip sfxClip)
	{
		if (sfxClip == null)
		{
			return;
		}
		if (audioRef == null)
		{
			return;
		}
		audioRef.audioChannel[CHANNEL_MENU].PlayOneShot(sfxClip);
	}

	public static void PauseMusic()
	{
		audioRef.audioChannel[CHANNEL_MUSIC].Pause();
	}

	public static void ResumeMusic()
	{
		audioRef.audioChannel[CHANNEL_MUSIC].UnPause();
	}

	public static void PauseSfx()
	{
		audioRef.audioChannel[CHANNEL_SFX].Pause();
		// Also pauses every player's own audio channels; FPStage.ForEach advances obj on each call
		// until it returns false.
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer fPPlayer = (FPPlayer)obj;
			for (int i = 0; i < fPPlayer.audioChannel.Length; i++)
			{
				fPPlayer.audioChannel[i].Pause();
			}
		}
	}

	public static void ResumeSfx()
	{
		audioRef.audioChannel[CHANNEL_SFX].UnPause();
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer fPPlayer = (FPPlayer)obj;
			for (int i = 0; i < fPPlayer.audioChannel.Length; i++)
			{
				fPPlayer.audioChannel[i].UnPause();
			}
		}
	}

	public static void StopSfx()
	{
		audioRef.audioChannel[CHANNEL_SFX].Stop();
	}

	public static void StopSfx(AudioClip sfxClip)
	{
	}

	public static void PlayMusic(AudioClip bgmMusic)
	{
		audioRef.audioChannel[CHANNEL_MUSIC].clip = bgmMusic;
		audioRef.audioChannel[CHANNEL_MUSIC].loop = true;
		audioRef.audioChannel[CHANNEL_MUSIC].Play();
		// Cancels any fade in progress so the new track starts at full volume.
		musicFading = false;
		musicFadeLevel = 0f;
	}

	public static void PlayMusic(int bgmID)
	{
		AudioClip clip = null;
		// Ids other than 0 to 2 leave clip null, and that null clip is still assigned and played.
		switch (bgmID)
		{
		case BGM_STAGE:
			clip = audioRef.bgmStage;
			break;
		case BGM_MINI_BOSS:
			clip = audioRef.bgmMiniBoss;
			break;
		case BGM_BOSS:
			clip = audioRef.bgmBoss;
			break;
		}
		audioRef.audioChannel[CHANNEL_MUSIC].clip = clip;
		audioRef.audioChannel[CHANNEL_MUSIC].loop = true;
		audioRef.audioChannel[CHANNEL_MUSIC].Play();
		musicFading = false;
		musicFadeLevel = 0f;
	}

	public static void StopMusic()
	{
		audioRef.audioChannel[CHANNEL_MUSIC].Stop();
		musicFading = false;
		musicFadeLevel = 0f;
	}

	/// <summary>
	/// At the default speed of 0.01, the music reaches silence after 100 units of
	/// FPStage.deltaTime.
	/// </summary>
	public static void FadeMusic()
	{
		musicFading = true;
		fadeSpeed = 0.01f;
	}

	public static void FadeMusic(float speed)
	{
		musicFading = true;
		fadeSpeed = speed;
	}

	public static void PlayJingle(AudioClip bgmMusic)
	{
		// The music is paused rather than stopped, so StopJingle or Update can resume it from the
		// same position.
		PauseMusic();
		audioRef.audioChannel[CHANNEL_JINGLE].clip = bgmMusic;
		audioRef.audioChannel[CHANNEL_JINGLE].PlayOneShot(bgmMusic);
		isJinglePlaying = true;
	}

	public static void PlayJingle(int bgmID)
	{
		AudioClip clip = null;
		// Unknown ids leave clip null.
		switch (bgmID)
		{
		case JINGLE_INVINCIBILITY:
			clip = audioRef.jingleInvincibility;
			break;
		case JINGLE_STAGE_COMPLETE:
			clip = audioRef.jingleStageComplete;
			break;
		case JINGLE_GAME_OVER:
			clip = audioRef.jingleGameOver;
			break;
		case JINGLE_1UP:
			clip = audioRef.jingle1up;
			break;
		}
		PauseMusic();
		audioRef.audioChannel[CHANNEL_JINGLE].clip = clip;
		audioRef.audioChannel[CHANNEL_JINGLE].PlayOneShot(clip);
		isJinglePlaying = true;
	}

	public static void StopJingle()
	{
		audioRef.audioChannel[CHANNEL_JINGLE].Stop();
		isJinglePlaying = false;
		ResumeMusic();
	}

	public static void PauseJingle()
	{
		audioRef.audioChannel[CHANNEL_JINGLE].Pause();
	}

	public static void ResumeJingle()
	{
		audioRef.audioChannel[CHANNEL_JINGLE].UnPause();
	}

	private void Update()
	{
		// Example: with volumeMusic 0.8 and a fade level of 0.25, the music volume is 0.8 × 0.75 =
		// 0.6.
		audioRef.audioChannel[CHANNEL_MUSIC].volume = FPSaveManager.volumeMusic * (1f - musicFadeLevel);
		audioRef.audioChannel[CHANNEL_JINGLE].volume = FPSaveManager.volumeMusic;
		audioRef.audioChannel[CHANNEL_MENU].volume = FPSaveManager.volumeSfx;
		audioRef.audioChannel[CHANNEL_SFX].volume = FPSaveManager.volumeSfx;
		audioRef.audioChannel[CHANNEL_SFX_STATIC].volume = FPSaveManager.volumeSfx;
		// When the fade reaches 1, StopMusic resets the level to 0 and clears the fading flag.
		if (musicFading && musicFadeLevel < 1f)
		{
			musicFadeLevel = Mathf.Min(musicFadeLevel + fadeSpeed * FPStage.deltaTime, 1f);
			if (musicFadeLevel >= 1f)
			{
				StopMusic();
			}
		}
		else if (musicFadeLevel > 0f)
		{
			// Without an active fade, a partial level recovers at a fixed 0.01 per deltaTime unit;
			// for example, a level of 0.5 takes 50 units to return to full volume.
			musicFadeLevel = Mathf.Max(musicFadeLevel - 0.01f * FPStage.deltaTime, 0f);
		}
		// Skipped while the stage is paused, because a paused jingle reports isPlaying as false
		// and would otherwise be treated as finished.
		if (FPStage.state != FPStageState.STATE_PAUSED && isJinglePlaying && !audioRef.audioChannel[CHANNEL_JINGLE].isPlaying)
		{
			isJinglePlaying = false;
			currentJingle = 0;
			ResumeMusic();
		}
	}
}
