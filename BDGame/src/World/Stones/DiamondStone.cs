/*
 * Crackable container stone that counts as a collectable diamond; cracking adds a Diamond at the
 * stone's tile.
 */
using System;
using BDCore.Helpers;
using BDGame.World.Abstract;
using BDGame.World.Interfaces;
using BDGame.World.Items;
using BDGame.World.Misc;

namespace BDGame.World.Stones
{
    [Serializable]
    internal class DiamondStone : AbstractStone, ICrackable, ICollectableDiamond
    {
        public DiamondStone(int x, int y) : base(x, y)
        {
        }

        /// <summary>
        /// This only adds the diamond; the stone itself is not removed here.
        /// </summary>
        public void Crack()
        {
            World.AddRuntime(new Diamond(TileX, TileY));
        }

        public override void Load()
        {
            Sprite = Tileset.Get("container", 1, 1);
        }
    }
}
