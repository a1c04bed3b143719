namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// Retired "Create Tile Return" flow element; kept so the boot can unregister it by type name.
	/// </summary>
	public class CreateTileReturn
	{
	}
}
