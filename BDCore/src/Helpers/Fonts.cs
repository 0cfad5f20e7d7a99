/*
 * Shared Comic Sans MS fonts at sizes 10, 15, 25 and 33, created once when the class is first
 * used.
 */
using System.Drawing;

namespace BDCore.Helpers
{
	public static class Fonts
	{
		public static readonly Font Comic10 = new Font ("Comic Sans MS", 10);
		public static readonly Font Comic15 = new Font ("Comic Sans MS", 15);
		public static readonly Font Comic25 = new Font ("Comic Sans MS", 25);
		public static readonly Font Comic33 = new Font ("Comic Sans MS", 33);
	}
}
