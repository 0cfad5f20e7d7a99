/*
 * Dynamite lying on the map: picking it up increments one static counter shared by all Dynamite
 * instances.
 */
using System;
using BDCore.Helpers;
using BDGame.World.Interfaces;
using BDGame.World.Livings;

namespace BDGame.World.Items
{
    [Serializable]
    internal class Dynamite : GameObject, IPickupable, IExplodeable
    {
        public Dynamite(int x, int y)
            : base(x, y)
        {
        }

        /// <summary>
        /// Because it is static, the count is not part of any object's serialized state.
        /// </summary>
        public static int DynamiteRemaining
        {
            get;
            set;
        }

        public int Saturation
        {
            get { return 1; }
        }

        public void Pickup(Player p)
        {
            DynamiteRemaining++;
        }

        public override void Load()
        {
            Sprite = Tileset.Get("dynamite", 1, 1);
        }
    }
}
