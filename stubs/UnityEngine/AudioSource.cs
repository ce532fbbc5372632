// Stand-in for Unity's AudioSource: the play, pause and stop state of a clip and its one-shots, timed by
// frames (each engine step advances 1/60 s times the pitch; Time.timeScale does not slow audio, as in
// Unity). The settings are kept as data; playOnAwake is not acted on. It plays no sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Loop;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		int m_Priority = 128;
		bool m_PlayOnAwake = true;
		float m_Time;
		bool m_Playing;
		bool m_Paused;
		// Seconds left on each PlayOneShot still sounding.
		List<float> m_OneShots = new List<float>();

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public int priority { get { return m_Priority; } set { m_Priority = value < 0 ? 0 : value > 256 ? 256 : value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		// Playback position of the clip, in seconds.
		public float time { get { return m_Time; } set { m_Time = value; } }

		// True while the clip or a one-shot is sounding; false while paused.
		public bool isPlaying
		{
			get { return !m_Paused && (m_Playing || m_OneShots.Count > 0); }
		}

		// Starts the clip from the beginning (nothing happens without a clip).
		public void Play()
		{
			if (m_Clip == null)
				return;
			m_Playing = true;
			m_Paused = false;
			m_Time = 0f;
		}

		// Stops the clip and the one-shots.
		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_OneShots.Clear();
		}

		public void Pause()
		{
			m_Paused = true;
		}

		public void UnPause()
		{
			m_Paused = false;
		}

		// Plays the clip once over whatever is playing; the source's clip is not changed.
		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null)
				return;
			m_OneShots.Add(clip.length);
		}

		internal override void EngineStep()
		{
			if (m_Paused)
				return;
			float step = Mathf.Abs(m_Pitch) / 60f;
			if (m_Playing)
			{
				float length = m_Clip != null ? m_Clip.length : 0f;
				m_Time += step;
				// A small tolerance so that a clip of n frames ends on the nth step despite float sums.
				if (m_Time >= length - 1e-5f)
				{
					if (m_Loop && length > 0f)
						m_Time %= length;
					else
					{
						m_Playing = false;
						m_Time = 0f;
					}
				}
			}
			for (int i = m_OneShots.Count - 1; i >= 0; i--)
			{
				m_OneShots[i] -= step;
				if (m_OneShots[i] <= 1e-5f)
					m_OneShots.RemoveAt(i);
			}
		}
	}
}
