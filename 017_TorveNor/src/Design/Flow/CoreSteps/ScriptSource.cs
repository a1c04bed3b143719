/*
 * Script origin: an NVelocity template or data.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ScriptSource
    {
        NVelocity,
        Data
    }
}
