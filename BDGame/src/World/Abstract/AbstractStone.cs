/*
 * Falling stones: when a downward move is blocked, a stone that has fallen at least one tile
 * cracks what it lands on. A resting stone may instead roll diagonally off another stationary
 * stone.
 */
using System;
using System.Drawing;
using BDGame.Helpers;
using BDGame.World.Interfaces;

namespace BDGame.World.Abstract
{
    [Serializable]
    internal abstract class AbstractStone : AbstractGravitable, IPushable
    {
        protected AbstractStone(int x, int y)
            : base(x, y)
        {
        }

        protected override void OnCollision(GameObject o, Point vel)
        {
            base.OnCollision(o, vel);

            // Sideways and upward collisions are ignored.
            if (o != null && vel == Direction.Down)
            {
                if (m_TilesFallen > 0)
                {
                    Crush(o);
                }
                else
                {
                    Slip(o);
                }
            }
        }

        protected virtual void Crush(GameObject o)
        {
            if (o is ICrackable)
            {
                ((ICrackable)o).Crack();
            }
        }

        protected virtual void Slip(GameObject o)
        {
            bool slip = false;

            if (o is AbstractStone)
            {
                // Only a stone below that is at rest lets this one roll; a stone still mid-step
                // does not.
                slip = !((AbstractMoveable)o).Moving;
            }

            if (slip)
            {
                GameObject coll;

                // check down right
                Point p = Direction.Right;
                // Rolling needs both the side tile and the tile diagonally below it to be free;
                // Move itself checks only the side tile.
                if (!CheckCollision(new Point(p.X, p.Y + 1), out coll))
                {
                    Move(p);
                }

                // check down left
                p = Direction.Left;
                // The !Moving test stops a second move when the roll to the right already started,
                // so right is tried first.
                if (!Moving && !CheckCollision(new Point(p.X, p.Y + 1), out coll))
                {
                    Move(p);
                }
            }
        }
    }
}
