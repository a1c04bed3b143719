/*
 * Delegate for generator events, taking a sender object and PropertyGeneratorEventArgs.
 */
namespace TorveNor.Design.Properties.Internal
{
    public delegate void PropertyGeneratorEventHandler(object sender, PropertyGeneratorEventArgs args);
}
