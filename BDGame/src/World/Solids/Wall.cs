/*
 * Solid IUndestroyable tile that keeps GameObject's defaults, so it cannot be activated; Load
 * fetches the "walls" tileset sprite at (1, 1).
 */
using System;
using BDCore.Helpers;
using BDGame.World.Interfaces;

namespace BDGame.World.Solids
{
    [Serializable]
    class Wall : GameObject, IUndestroyable
    {
        public Wall(int x, int y)
            : base(x, y)
        {
        }

        public override void Load()
        {
            Sprite = Tileset.Get("walls", 1, 1);
        }
    }
}
