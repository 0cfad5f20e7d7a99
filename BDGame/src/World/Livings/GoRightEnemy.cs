/*
 * Enemy that picks a direction each time it is not mid-step. It tries GetDirection(m_LastDir, 1),
 * then m_LastDir, then GetDirection(m_LastDir, 3), then GetDirection(m_LastDir, 2), and stops at
 * the first Move that succeeds.
 */
using System;
using System.Drawing;
using BDGame.Helpers;
using BDGame.World.Abstract;
using BDCore.Helpers;

namespace BDGame.World.Livings
{
    [Serializable]
    internal class GoRightEnemy : AbstractEnemy
    {
        private Point m_LastDir = Direction.Right;

        public GoRightEnemy(int x, int y)
            : base(x, y)
        {
        }

        public override void Think()
        {
            if (Moving)
            {
                return;
            }

            bool moved = false;

            if (Move(Direction.GetDirection(m_LastDir, 1)))
                moved = true;

            if (!moved && Move(m_LastDir))
                moved = true;

            if (!moved && Move(Direction.GetDirection(m_LastDir, 3)))
                moved = true;

            if (!moved && Move(Direction.GetDirection(m_LastDir, 2)))
                moved = true;

            // Velocity holds the direction Move just set, so it becomes the base for the next
            // choice. If all four attempts fail, the old direction is kept, and each failed
            // attempt may still have run OnCollision.
            if (moved)
                m_LastDir = Velocity;
        }

        public override void Load()
        {
            Sprite = Tileset.Get("enemies", 1, 1);
        }
    }
}
