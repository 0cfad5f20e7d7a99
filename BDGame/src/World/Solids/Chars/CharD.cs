/*
 * Wall subtype with all Wall behaviour unchanged; only Load differs, fetching the "chars" tileset
 * sprite at (5, 1).
 */
using System;
using BDCore.Helpers;
using BDGame.World.Interfaces;

namespace BDGame.World.Solids.Chars
{
    [Serializable]
    class CharD : Wall
    {
        public CharD(int x, int y)
            : base(x, y)
        {
        }

        public override void Load()
        {
            Sprite = Tileset.Get("chars", 5, 1);
        }
    }
}
