/*
 * Exposes only a read-only integer Saturation property.
 */
namespace BDGame.World.Interfaces
{
    interface IExplodeable
    {
        int Saturation
        {
            get;
        }
    }
}
