/*
 * Eight compass directions, numbered 0 to 7 clockwise from North.
 */
namespace NorbeTix.UI.Utilities
{
    public enum DesignerGradientDirection
    {
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }
}
