/*
 * Wall subtype with all Wall behaviour unchanged; only Load differs, fetching the "chars" tileset
 * sprite at (8, 1).
 */
using System;
using BDCore.Helpers;
using BDGame.World.Interfaces;

namespace BDGame.World.Solids.Chars
{
    [Serializable]
    class CharG : Wall
    {
        public CharG(int x, int y)
            : base(x, y)
        {
        }

        public override void Load()
        {
            Sprite = Tileset.Get("chars", 8, 1);
        }
    }
}
