/*
 * Handler signature for drag events in the tree.
 */
namespace NorbeTix.UI.Controls.Timber
{
	public delegate void SilverTreeDragEventHandler( object sender, SilverTreeDragEventArgs args );
}
