/*
 * Declares Pickup, which receives the Player doing the picking up.
 */
using BDGame.World.Livings;

namespace BDGame.World.Interfaces
{
    interface IPickupable
    {
        void Pickup(Player p);
    }
}
