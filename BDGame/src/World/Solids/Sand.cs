using System;
using BDCore.Helpers;
using BDGame.World.Interfaces;

namespace BDGame.World.Solids {
    [Serializable]
    internal class Sand : GameObject, IDigable {
        /// <summary>
        ///     Instances a new sand tile.
        /// </summary>
        /// <param name="x">The tile x coordinate.</param>
        /// <param name="y">The tile y coordinate.</param>
        public Sand(int x, int y)
                : base(x, y) {
        }

        #region IDigable Members

        /// <summary>
        ///     Removes the sand so that you can dig through the stuff
        /// </summary>
        public void Dig() {
            // One dig removes the tile outright, with no state checked first.
            Remove();
        }

        #endregion

        /// <summary>
        ///     Does nothing really.
        /// </summary>
        /// <param name="elapsed"></param>
        public override void Tick(int elapsed) {
        }

        /// <summary>
        ///     Nope.
        /// </summary>
        /// <returns>False</returns>
        public override bool CanActivate() {
            // Sand is only dug, never activated.
            return false;
        }

        /// <summary>
        ///     Loads the sand as randomly selected graphics tile.
        /// </summary>
        public override void Load() {
            // Column and row are each picked at random on every Load, so a sand tile's look can
            // change between loads.
            Sprite = Tileset.Get("sands", Utils.Random(1, 3), Utils.Random(1, 3));
        }
    }
}
