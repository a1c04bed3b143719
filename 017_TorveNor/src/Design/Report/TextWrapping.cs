/*
 * Text wrapping modes, including one that preserves all spaces.
 */
namespace TorveNor.Design.Report
{
    public enum TextWrapping
    {
        NoWrap, Wrap, PreserveAllSpaces
    }
}
