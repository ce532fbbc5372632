// Stand-in for Unity's ParticleSystem: a list of particles that can be read and replaced
// (GetParticles/SetParticles) and a playing flag. It emits, moves and draws nothing.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		Particle[] m_Particles = new Particle[0];
		bool m_IsPlaying = true;

		// Stand-in for Unity's ParticleSystem.Particle: one particle's position and velocity.
		public struct Particle
		{
			Vector3 m_Position;
			Vector3 m_Velocity;

			public Vector3 position { get { return m_Position; } set { m_Position = value; } }
			public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		}

		public int particleCount { get { return m_Particles.Length; } }

		public bool isPlaying { get { return m_IsPlaying; } }

		// Stops emitting; the particles there are stay.
		public void Stop()
		{
			m_IsPlaying = false;
		}

		// Copies as many particles as fit into the array and returns how many.
		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, m_Particles.Length);
			Array.Copy(m_Particles, particles, count);
			return count;
		}

		// The first `size` particles of the array become the system's particles.
		public void SetParticles(Particle[] particles, int size)
		{
			size = Math.Min(Math.Max(size, 0), particles.Length);
			m_Particles = new Particle[size];
			Array.Copy(particles, m_Particles, size);
		}
	}
}
