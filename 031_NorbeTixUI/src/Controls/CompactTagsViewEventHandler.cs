/*
 * Declares handler signatures for events raised by the compact tags view.
 */
namespace NorbeTix.UI.Controls
{
    public delegate void CompactTagDataViewEventHandler(CompactTagsView sender, CompactTagDataViewEventArgs args);

    public delegate void CompactTagsViewEventHandler(CompactTagsView sender, CompactTagsViewEventArgs args);
}
