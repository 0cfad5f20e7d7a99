/*
 * Base for enemies: when its own move runs into a Player, both are killed, and its death spawns an
 * explosion.
 */
using System;
using System.Drawing;
using BDGame.World.Misc;

namespace BDGame.World.Abstract
{
    [Serializable]
    abstract class AbstractEnemy : AbstractLiving
    {
        protected AbstractEnemy(int x, int y)
            : base(x, y)
        {
        }

        protected override void OnCollision(GameObject o, Point vel)
        {
            base.OnCollision(o, vel);

            if (o is Livings.Player)
            {
                ((Livings.Player)o).Kill();
                // Kill goes through Remove, which then calls Die and so creates the explosion.
                Kill();
            }
        }

        public override void Die()
        {
            base.Die();
            Explosion.Create(this, 1);
        }
    }
}
