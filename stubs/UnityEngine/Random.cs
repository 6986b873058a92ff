// Stand-in for Unity's Random: one shared generator.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Rng = new System.Random();

		// Integer range: min inclusive, max exclusive (returns min when max <= min).
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
		// Float range: both ends inclusive.
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
		public static float value { get { return (float)s_Rng.NextDouble(); } }
	}
}
