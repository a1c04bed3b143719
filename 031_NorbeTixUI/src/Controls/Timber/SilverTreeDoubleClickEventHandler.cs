/*
 * Handler signature for double clicks in the tree.
 */
namespace NorbeTix.UI.Controls.Timber
{
	public delegate void SilverTreeDoubleClickEventHandler( object sender, SilverTreeDoubleClickEventArgs args );
}
