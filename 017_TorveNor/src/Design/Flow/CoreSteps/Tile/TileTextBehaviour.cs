/*
 * Whether tile text that does not fit wraps or ends in an ellipsis.
 */
namespace TorveNor.Design.Flow.CoreSteps.Tile;

public enum TileTextBehaviour
{
    Wrap,
    Ellipsis
}
