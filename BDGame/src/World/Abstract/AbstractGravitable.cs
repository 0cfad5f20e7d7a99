/*
 * Adds gravity: on each tick, an object that is not mid-step first tries to move one tile down
 * before the base movement runs, and it counts consecutive successful drops.
 */
using System;
using BDGame.Helpers;

namespace BDGame.World.Abstract
{
    [Serializable]
    internal abstract class AbstractGravitable : AbstractMoveable
    {
        public const float GRAVITY_CONST = 9.81f;

        protected AbstractGravitable(int x, int y)
            : base(x, y)
        {
        }

        protected int m_TilesFallen
        {
            get;
            private set;
        }

        public override void Tick(int elapsed)
        {
            if (!Moving)
            {
                if (Move(Direction.Down))
                {
                    m_TilesFallen++;
                }
                else
                {
                    // The reset happens only after Move has already run OnCollision, so collision
                    // handlers still see the count from the fall that just ended.
                    m_TilesFallen = 0;
                }
            }

            base.Tick(elapsed);
        }
    }
}
