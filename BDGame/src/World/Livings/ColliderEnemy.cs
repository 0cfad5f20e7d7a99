/*
 * Enemy that keeps walking in one remembered direction, so it runs straight until it is blocked.
 * It then picks a new random direction and tries that on the next idle Think.
 */
using System;
using System.Drawing;
using BDCore.Helpers;
using BDGame.Helpers;
using BDGame.World.Abstract;
using BDGame.World.Items;
using BDGame.World.Misc;

namespace BDGame.World.Livings
{
    [Serializable]
    class ColliderEnemy : AbstractEnemy
    {
        /// <summary>
        /// Chosen at construction and kept between Think calls.
        /// </summary>
        private Point m_LastDir = Helpers.Direction.GetRandom();

        public ColliderEnemy(int x, int y) : base(x, y)
        {
        }

        public override void Think()
        {
            if (Moving)
            {
                return;
            }
            // Only a failed move changes direction. The new pick may be the same direction or
            // None, in which case another failure picks again.
            if (!Move(m_LastDir))
            {
                m_LastDir = Helpers.Direction.GetRandom();
            }
        }

        public override void Load()
        {
            Sprite = Tileset.Get("enemies", 2, 1);
        }
    }
}
