/*
 * Base for stones that blow up when cracked or crushed. Both paths call Explode, which creates an
 * Explosion at the stone's tile. The explosion's strength comes from the Saturation that each
 * subclass supplies.
 */
using System;
using BDGame.World.Interfaces;
using BDGame.World.Misc;
using BDGame.World.Stones;

namespace BDGame.World.Abstract
{
    [Serializable]
    internal abstract class AbstractExplosiveStone : Stone, IExplodeable, ICrackable
    {
        protected AbstractExplosiveStone(int x, int y) : base(x, y)
        {
        }

        /// <summary>
        /// Becomes the explosion's Saturation, which sets how far and how soon it spreads.
        /// </summary>
        public abstract int Saturation { get; }

        #region ICrackable Members

        public void Crack()
        {
            Explode();
        }

        #endregion

        #region IExplodeable Members

        public void Explode()
        {
            Explosion.Create(this);
        }

        #endregion

        protected override void Crush(GameObject o)
        {
            Explode();
        }
    }
}
