namespace BDGame.World.Interfaces
{
    /// <summary>
    /// Marker interface with no members, used to tag tiles an explosion neither removes nor replaces.
    /// </summary>
    interface IUndestroyable
    {
    }
}
