/*
 * A serializable explosive stone whose Saturation is fixed at 2. Load takes its sprite from the
 * explosives tileset.
 */
using BDGame.World.Abstract;
using BDGame.World.Interfaces;
using BDCore.Helpers;

namespace BDGame.World.Stones
{
    [System.Serializable]
    class Flint : AbstractExplosiveStone
    {
        public Flint(int x, int y) : base(x, y) { }

        public override int Saturation
        {
            get
            {
                return 2;
            }
        }

        public override void Load()
        {
            Sprite = Tileset.Get("explosives", 1, 1);
        }
    }
}
