namespace BDGame.World.Interfaces
{
    /// <summary>
    /// Marker interface with no members, used to tag objects the player can push sideways.
    /// </summary>
    interface IPushable
    {
    }
}
