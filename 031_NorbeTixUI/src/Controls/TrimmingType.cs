/*
 * Text trimming by character or by word.
 */
namespace NorbeTix.UI.Controls
{
    public enum TrimmingType
    {
        Char, Word
    }
}
