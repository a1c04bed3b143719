/*
 * Handler signature for events about a single tree node.
 */
namespace NorbeTix.UI.Controls.Timber
{
	public delegate void SilverTreeNodeEventHandler( object sender, SilverTreeNodeEventArgs args );
}
