/*
 * Vertical alignment for tiles, naming the middle position Middle rather than Center.
 */
namespace TorveNor.Design.Flow.CoreSteps.Tile;

public enum VerticalAlignment
{
    Top,
    Middle,
    Bottom
}
