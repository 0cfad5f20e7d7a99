using System;
using System.Drawing;

using BDGame.World.Abstract;
using BDGame.Helpers;
using BDCore.Helpers;

namespace BDGame.World.Livings
{
    [Serializable]
    class GoLeftEnemy : AbstractEnemy
    {
        Point m_LastDir = Direction.Left;

        public GoLeftEnemy(int x, int y) : base(x, y) { }

        /// <summary>
        /// Wall follower: it prefers turning left, then straight, then right, then back. Offsets -3
        /// and -2 are assumed to mean right and back.
        /// </summary>
        public override void Think()
        {
            if (Moving) return;

            // we are travelling Direction m_LastDir and we want to keep left from us
            // we can:
            // 1. try travel on left [m_LastDir-1], if not
            // 2. try to continue [m_LastDir] if not
            // 3. try to turn right [m_LastDir+1], if not
            // 4. try to turn backwards [m_LastDir+2], if not
            // 5. remain standing on one spot

            if (Move(Direction.GetDirection(m_LastDir, -1))) ;
            else if (Move(m_LastDir)) ;
            else if (Move(Direction.GetDirection(m_LastDir, -3))) ;
            else if (Move(Direction.GetDirection(m_LastDir, -2))) ;            
            else return;

            // The direction of the move just started becomes the heading for the next decision.
            m_LastDir = Velocity;
        }

        public override void Load()
        {
            Sprite = Tileset.Get("enemies", 1, 2);
        }
    }
}
