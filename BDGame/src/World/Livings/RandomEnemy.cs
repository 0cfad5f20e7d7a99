/*
 * Enemy that steps in a fresh random direction each time it is idle. A blocked move is simply
 * retried with another random direction on the next Think.
 */
using System;
using BDCore.Helpers;
using BDGame.Helpers;
using BDGame.World.Abstract;
using BDGame.World.Items;

namespace BDGame.World.Livings
{
    [Serializable]
    internal class RandomEnemy : AbstractEnemy
    {
        public RandomEnemy(int x, int y) : base(x, y)
        {
        }

        public override void Think()
        {
            if (Moving)
            {
                return;
            }
            Move(Helpers.Direction.GetRandom());
        }

        public override void Load()
        {
            Sprite = Tileset.Get("enemies", 2, 2);
        }
    }
}
