/*
 * Handler signature for events carrying an exception from a layer.
 */
namespace NorbeTix.UI.Controls.Layers
{
    public delegate void SilverLayerExceptionEventHandler( object sender, SilverLayerExceptionEventArgs args );
}
