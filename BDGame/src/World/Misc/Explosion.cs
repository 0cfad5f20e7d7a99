/*
 * Short-lived explosion that animates for TIMER milliseconds and may spread once to its 3x3
 * neighbourhood. Each Tick adds the elapsed time, picks the sprite frame and checks whether the
 * spread is due. The spread is due once the accumulated time passes TIMER/(Saturation+1). When it
 * fires, every in-bounds tile whose object is not IUndestroyable loses its object and gets a new
 * Explosion. The new explosion has Saturation-1, or a neighbouring explosive's own Saturation if
 * that is higher. Explosions are IUndestroyable, so they never overwrite each other. Saturation 0
 * explosions never spread.
 */
using System;
using BDCore.Helpers;
using BDGame.World.Interfaces;

namespace BDGame.World.Misc
{
    [Serializable]
    internal sealed class Explosion : GameObject, IUndestroyable
    {
        public const int TIMER = 333;

        private int m_Akkumulator;
        private bool m_Triggered;

        public Explosion(int x, int y) : base(x, y)
        {
        }

        public Explosion(int x, int y, int sat) : this(x, y)
        {
            Saturation = sat;
        }

        public int Saturation { get; set; }

        /// <summary>
        /// Uses the object's current tile, so it must be called while the object still reports its
        /// position.
        /// </summary>
        public static void Create(GameObject o, int saturation)
        {
            Game.World.AddRuntime(new Explosion(o.TileX, o.TileY, saturation));
        }

        public static void Create(IExplodeable explodeable)
        {
            Create(explodeable as GameObject, explodeable.Saturation);
        }

        public override void Tick(int elapsed)
        {
            m_Akkumulator += elapsed;
            // The frame starts at 1 and rises by one every TIMER/3 = 111 ms of accumulated time.
            Sprite = Tileset.Get("explosion", m_Akkumulator*3/TIMER + 1, 1);
            // A higher saturation spreads sooner: 1 waits past 166 ms, 2 past 111 ms and 3 past 83
            // ms. m_Triggered keeps the spread to a single time.
            if (Saturation > 0 && !m_Triggered && m_Akkumulator > TIMER/(Saturation + 1))
            {
                m_Triggered = true;
                for (int x = TileX - 1; x <= TileX + 1; x++)
                {
                    for (int y = TileY - 1; y <= TileY + 1; y++)
                    {
                        if (x >= 0 && y >= 0 && x < Game.World.Width && y < Game.World.Height)
                        {
                            GameObject o = Game.World[x, y];
                            int nextSaturation = Saturation - 1;
                            // The explosion's own tile is skipped here because it is
                            // IUndestroyable; empty tiles (null) still receive an explosion.
                            if (!(o is IUndestroyable))
                            {
                                if (o is IExplodeable)
                                {
                                    nextSaturation = Math.Max(nextSaturation, ((IExplodeable) o).Saturation);
                                }
                                if (o != null)
                                {
                                    o.Remove();
                                }
                                Game.World.AddRuntime(new Explosion(x, y, nextSaturation));
                            }
                        }
                    }
                }
            }
            // Removed only once the time is strictly past TIMER.
            if (m_Akkumulator > TIMER)
            {
                Remove();
            }
        }

        public override bool CanActivate()
        {
            return true;
        }

        /// <summary>
        /// Ticking with zero time sets the first sprite frame without advancing the timer.
        /// </summary>
        public override void Load()
        {
            Tick(0);
        }
    }
}
