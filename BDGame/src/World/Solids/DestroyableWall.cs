/*
 * A serializable wall object that adds only a sprite, taken from the walls tileset when Load runs.
 */
using System;
using BDGame.World.Abstract;
using BDCore.Helpers;
using BDGame.World.Interfaces;

namespace BDGame.World.Solids
{
    [Serializable]
    class DestroyableWall : GameObject
    {                
        public DestroyableWall(int x, int y) : base(x, y) { }

        public override void Load()
        {
            Sprite = Tileset.Get("walls", 2, 1);
        }
    }
}
