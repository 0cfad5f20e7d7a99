/*
 * Base for living objects: each tick calls Think before the movement step, and every removal,
 * whether by Kill, Crack or Remove, ends in Die.
 */
using System;
using BDGame.World.Interfaces;

namespace BDGame.World.Abstract
{
    [Serializable]
    abstract class AbstractLiving : AbstractMoveable, ICrackable
    {
        public abstract void Think();

        protected AbstractLiving(int x, int y)
            : base(x, y)
        {
        }

        public void Crack()
        {
            Kill();
        }

        public override void Tick(int elapsed)
        {
            Think();
            base.Tick(elapsed);
        }

        /// <summary>
        /// Empty, so living objects never count down idle time and never time out into inactivity.
        /// </summary>
        public override void Idle(int elapsed)
        {
        }

        public virtual void Die()
        {
        }

        public override void Remove()
        {
            base.Remove();
            Die();
        }

        public void Kill()
        {
            Remove();
        }
    }
}
