/*
 * Lit dynamite that does not idle out: it adds the elapsed milliseconds on every tick and calls
 * Explosion.Create once the total reaches TIMER.
 */
using System;
using BDCore.Helpers;
using BDGame.World.Abstract;
using BDGame.World.Interfaces;
using BDGame.World.Misc;

namespace BDGame.World.Items
{
    [Serializable]
    internal class BurningDynamite : GameObject, IExplodeable
    {
        /// <summary>
        /// 1500 ms of accumulated elapsed time before the explosion.
        /// </summary>
        public const int TIMER = 1500;
        /// <summary>
        /// Running sum of elapsed ms; with 16 ms ticks it reaches 1500 on the 94th tick (93*16 =
        /// 1488, 94*16 = 1504).
        /// </summary>
        int m_Akkumulator = 0;

        public BurningDynamite(int x, int y)
            : base(x, y)
        {
        }

        public int Saturation
        {
            get { return 1; }
        }

        public override void Tick(int elapsed)
        {
            m_Akkumulator += elapsed;

            if (m_Akkumulator >= TIMER)
            {
                Explosion.Create(this);
            }
        }

        public override bool CanActivate()
        {
            return true;
        }

        /// <summary>
        /// Empty, so idle time never deactivates the fuse.
        /// </summary>
        public override void Idle(int elapsed)
        {
        }

        public override void Load()
        {
            Sprite = Tileset.Get("dynamite", 2, 1);
        }
    }
}
