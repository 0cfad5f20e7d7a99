/*
 * Plant variant whose spreading creates more PlantFlint, and whose death adds a Flint on its own
 * tile through the level's runtime additions.
 */
using System;
using BDGame.World.Interfaces;
using BDGame.World.Stones;

namespace BDGame.World.Misc
{
    [Serializable]
    internal class PlantFlint : Plant
    {
        public PlantFlint(int x, int y)
            : base(x, y)
        {
        }

        protected override void OnDeath()
        {
            base.OnDeath();
            World.AddRuntime(new Flint(TileX, TileY));
        }

        public override void SpawnPlant(int x, int y)
        {
            World.AddRuntime(new PlantFlint(x, y));
        }
    }
}
