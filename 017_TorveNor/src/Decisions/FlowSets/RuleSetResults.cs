/*
 * Persists an array of flow-set return values by wrapping each one in a DataPair named "value".
 * Setting null stores an empty array. Reading maps each pair back with an as-cast, so an output
 * value of any other type comes back as null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace Decisions.FlowSets
{
    [Writable()]
    public class RuleSetResults
    {
        public RuleSetResults()
        {
        }

        public  RuleSetResults(AbstractFlowSetReturn[] data)
        {
            this.Results = data;
        }

        [WritableValue()]
        DataPair[] data;

        public AbstractFlowSetReturn[] Results
        {
            get
            {
                return (data ?? new DataPair[0])
                    .Select(dp => dp.OutputValue as AbstractFlowSetReturn)
                    .ToArray();
            }
            set
            {
                data = (value ?? new AbstractFlowSetReturn[0])
                    .Select(v => new DataPair("value", v))
                    .ToArray();
            }
        }
    }
}
