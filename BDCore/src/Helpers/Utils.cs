using System;

namespace BDCore.Helpers
{
	/// <summary>
	/// A collection of misc. static functions.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Ensures a value is within a certain max/min range.
		/// </summary>
		public static int Bound (this int val, int min, int max)
		{
			// If min exceeds max, max wins.
			return Math.Min (Math.Max (val, min), max);
		}

		/// <summary>
		/// Ensures a value is within a certain max/min range.
		/// </summary>
		public static float Bound (this float val, float min, float max)
		{
			return Math.Min (Math.Max (val, min), max);
		}

		private static readonly Random RandomGen = new Random ();

		/// <summary>
		/// Gets a random value between the specified min and max values.
		/// </summary>
		public static int Random (int min, int max)
		{
			// Random.Next excludes its upper bound, so one is added to make max inclusive.
			return RandomGen.Next (min, max + 1);
		}

		/// <summary>
		/// Returns true/false based on the specified chance (0-100%).
		/// </summary>
		public static bool Chance (int perc)
		{
			// Draws 1 to 100 inclusive, so a perc of 0 never succeeds and 100 always does.
			return Random (1, 100) <= perc;
		}
	}
}
