// Stand-in for Unity's Random: pseudo-random numbers from one shared System.Random, seeded at start.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		// min and max are both included.
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = generator.Next(0, 16777217) / 16777216f;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		// max is excluded; min is returned when the range is empty.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
				return generator.Next(minInclusive, maxExclusive);
			if (minInclusive == maxExclusive)
				return minInclusive;
			// Reversed bounds give (max, min], as Unity.
			return minInclusive - generator.Next(0, minInclusive - maxExclusive);
		}
	}
}
