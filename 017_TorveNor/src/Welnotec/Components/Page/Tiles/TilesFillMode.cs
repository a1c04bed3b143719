namespace Welnotec.Components.Page.Tiles
{
    /// <summary>
    /// How a tiles part fills its area with tiles.
    /// </summary>
    public enum TilesFillMode
    {
    }
}
