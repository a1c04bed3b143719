/*
 * Instance lifecycle states, with Stopped as the default value 0.
 */
namespace TorveNor.ServiceLayer
{
    public enum InstanceStatus
    {
        Stopped, Starting, Started, Failed, Disabled
    }
}
