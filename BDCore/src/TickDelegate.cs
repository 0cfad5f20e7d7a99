namespace BDCore
{
	/// <summary>
	/// A delegate announcing a game tick.
	/// </summary>
	public delegate void TickDelegate (GameControl c);
}
