/*
 * Defines unit grid steps for the four directions plus a zero step, with y growing downward since
 * Up is (0,-1), and helpers that rotate a step clockwise by quarter turns or pick one at random.
 */
using System;
using System.Drawing;
using BDCore.Helpers;

namespace BDGame.Helpers
{
    internal static class Direction
    {
        public static readonly Point Up = new Point(0, -1);
        public static readonly Point Right = new Point(1, 0);
        public static readonly Point Down = new Point(0, 1);
        public static readonly Point Left = new Point(-1, 0);
        public static readonly Point None = new Point(0, 0);

        /// <summary>
        /// Normalises increment into 0..3, then applies that many clockwise quarter turns; None is
        /// treated as Right, so None turned once becomes Down, and any other point stays unchanged.
        /// Example: Up with -1 gives 3 turns (Right, Down, Left), which is Left.
        /// </summary>
        public static Point GetDirection(Point old, int increment)
        {
            increment %= 4;
            if (increment < 0)
            {
                increment = 4 - Math.Abs(increment);
            }
            while (increment-- > 0)
            {
                if (old == Right || old == None)
                {
                    old = Down;
                }
                else if (old == Down)
                {
                    old = Left;
                }
                else if (old == Left)
                {
                    old = Up;
                }
                else if (old == Up)
                {
                    old = Right;
                }
            }
            return old;
        }

        public static Point GetRandom()
        {
            // Any value from Utils.Random outside 1..4 falls to the default and yields None.
            switch (Utils.Random(1, 4))
            {
                case 1:
                    return Up;
                case 2:
                    return Down;
                case 3:
                    return Left;
                case 4:
                    return Right;
                default:
                    return None;
            }
        }
    }
}
