/*
 * Declares a single parameterless Crack operation for implementing objects.
 */
namespace BDGame.World.Interfaces
{
    interface ICrackable
    {
        void Crack();
    }
}
