/*
 * Supplies stored rule-set result records as samples. The list comes from the cached
 * RuleSetResultData entities, and a single sample's data is rebuilt from that record's start data
 * as name/value pairs.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Decisions.FlowSets
{
    
    public class RuleSetSampleDataProvider : ISampleDataProvider
    {
        public ISample[] GetSampleList(DataDefinition[] defs, int? limitCount=null, int pageIndex=0)
        {
            // Each sample pairs the record id with its entity name and is tagged with this
            // provider's Name as its source.
            var datapairs = EntityCache<RuleSetResultData>.GetCache().AllEntities.Select(r => new SimpleSample( r.Id, r.EntityName, this.Name));
            ISample[] arr = datapairs.ToArray();
            return arr;
        }

        public DataPair[] GetSampleDataById(string id)
        {
            RuleSetResultData resultData = new ORM<RuleSetResultData>().Fetch(id);
            // Returns null for an unknown id or for a record with no start data, so callers must
            // handle a null result.
            if (resultData != null && resultData.StartData != null)
            {
                TorveNor.Design.Flow.StepStartData startData = resultData.GetStartData();
                return startData.GetDataValues().Select(v => new DataPair(v.Key, v.Value)).ToArray();
            }

            return null;
        }

        public string Name => "Rule Set Data";
    }
}
