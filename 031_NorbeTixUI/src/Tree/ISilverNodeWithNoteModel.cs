/*
 * Tree nodes that carry a note text.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeWithNoteModel
    {
        string Note { get; }
    }
}
