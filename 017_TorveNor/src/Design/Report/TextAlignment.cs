/*
 * Horizontal text alignment: left, center or right.
 */
namespace TorveNor.Design.Report
{
    public enum TextAlignment
    {
        Left, Center, Right
    }
}
