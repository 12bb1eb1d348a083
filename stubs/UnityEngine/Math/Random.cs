// Stand-in for UnityEngine.Random: only the members this game calls.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		// A float in [0, 1], both ends included.
		public static float value
		{
			get
			{
				lock (generator)
					return generator.Next(0, (1 << 24) + 1) / (float)(1 << 24);
			}
		}

		// minInclusive..maxInclusive, both ends included.
		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		// minInclusive..maxExclusive-1; min itself when the range is empty.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive <= minInclusive)
				return minInclusive;
			lock (generator)
				return generator.Next(minInclusive, maxExclusive);
		}
	}
}
