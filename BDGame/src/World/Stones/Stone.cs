using System;
using BDCore.Helpers;
using BDGame.World.Abstract;

namespace BDGame.World.Stones {
    [Serializable]
    internal class Stone : AbstractStone {
        /// <summary>
        ///     Instances a stone.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        public Stone(int x, int y)
                : base(x, y) {
        }

        public override void Load() {
            // Always the same tile, so every stone looks alike, unlike sand's random pick.
            Sprite = Tileset.Get("stones", 1, 1);
        }
    }
}
