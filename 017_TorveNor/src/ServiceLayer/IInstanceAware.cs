/*
 * Gives implementers an InstanceType that can be read or assigned.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public interface IInstanceAware
    {
        InstanceType InstanceType { get; set; }
    }
}
