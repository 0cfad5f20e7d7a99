/*
 * A serializable stone that can be picked up. Each Pickup lowers the world's remaining diamond
 * count by one, whichever player calls it, and Load sets its sprite.
 */
using BDGame.World.Interfaces;
using BDGame.World.Abstract;
using BDCore.Helpers;
using BDGame.World.Livings;

namespace BDGame.World.Stones
{
    [System.Serializable]
    class Diamond : AbstractStone, IPickupable, ICollectableDiamond
    {        
        public Diamond(int x, int y) : base(x, y) { }

        public void Pickup(Player p)
        {
            World.DiamondsRemaining--;
        }

        public override void Load()
        {
            Sprite = Tileset.Get("diamonds", 1, 1);
        }
    }
}
