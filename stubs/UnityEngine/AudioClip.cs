// Stand-in for Unity's AudioClip: a sound's name and format (samples, channels, frequency) with its
// length in seconds. It holds no sample data and plays no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		int m_Samples;
		int m_Channels;
		int m_Frequency;

		AudioClip()
		{
		}

		// Host-facing as in Unity: a silent clip of lengthSamples samples (per channel) at frequency Hz.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			return clip;
		}

		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }

		// Seconds: samples / frequency.
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
	}
}
