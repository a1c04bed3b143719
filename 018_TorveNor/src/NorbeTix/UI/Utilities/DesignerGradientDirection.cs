/*
 * Eight gradient directions numbered clockwise, from North at 0 to NorthWest at 7.
 */
namespace NorbeTix.UI.Utilities
{
    public enum DesignerGradientDirection
    {
        North = 0,
        NorthEast = 1,
        East = 2,
        SouthEast = 3,
        South = 4,
        SouthWest = 5,
        West = 6,
        NorthWest = 7
    }
}
