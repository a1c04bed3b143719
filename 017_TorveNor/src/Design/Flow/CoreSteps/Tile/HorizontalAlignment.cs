/*
 * Horizontal alignment for tiles; Center is last, so its value is 2.
 */
namespace TorveNor.Design.Flow.CoreSteps.Tile;

public enum HorizontalAlignment
{
    Left,
    Right,
    Center
}
