/*
 * Handler signature for layer events that can be cancelled.
 */
namespace NorbeTix.UI.Controls.Layers
{
    public delegate void SilverLayerCancelableEventHandler( object sender, SilverLayerCancelableEventArgs args );
}
