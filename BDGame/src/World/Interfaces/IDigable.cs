/*
 * Declares a single parameterless Dig operation for implementing objects.
 */
namespace BDGame.World.Interfaces
{
    interface IDigable
    {
        void Dig();
    }
}
