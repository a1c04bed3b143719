/*
 * Handler signature for layer events, taking the sender and layer event data.
 */
namespace NorbeTix.UI.Controls.Layers
{
    public delegate void SilverLayerEventHandler( object sender, SilverLayerEventArgs args );
}
