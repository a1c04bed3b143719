/*
 * Push mode on or off; the default value 0 is Enabled.
 */
namespace TorveNor.ServiceLayer
{
    public enum PushModeStatus
    {
        Enabled,
        Disabled
    }
}
