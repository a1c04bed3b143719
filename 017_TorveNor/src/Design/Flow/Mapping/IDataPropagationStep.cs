/*
 * Lets a step rewrite a flow's input mappings and return the mappings to use.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Mapping
{
    public interface IDataPropagationStep
    {
        IInputMapping[] PropagateMapping(TorveNor.Design.Flow.Flow flow, IInputMapping[] mappings);
    }
}
