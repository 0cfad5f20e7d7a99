/*
 * Marker interface with no members, implemented by Diamond.
 */
namespace BDGame.World.Interfaces
{
    interface ICollectableDiamond
    {
    }
}
