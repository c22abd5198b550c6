// Stands in for the Unity engine: Random, on one System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random sRandom = new System.Random();

		// min inclusive, max exclusive (with the ends swapped when max is below min); min when equal.
		public static int Range(int min, int max)
		{
			lock (sRandom)
			{
				if (max > min)
					return (int)sRandom.NextInt64(min, max);
				if (max < min)
					return (int)sRandom.NextInt64((long)max + 1, (long)min + 1);
				return min;
			}
		}

		// Both ends inclusive.
		public static float Range(float min, float max)
		{
			float t;
			lock (sRandom)
				t = sRandom.Next(0x1000001) / (float)0x1000000;
			return min + (max - min) * t;
		}
	}
}
