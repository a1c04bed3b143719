using TorveNor.Data.ORMapper;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// Exposes stored sample entities as samples.
    /// </summary>
    public class SampleEntityProvider : ISampleDataProvider
    {
        public string Name => "Sample Entities";

        public DataPair[] GetSampleDataById(string id)
        {
            Sample sample = new ORM<Sample>().Fetch(id, false, false);
            return sample?.Data;
        }

        /// <summary>
        /// limitCount and pageIndex are ignored: every stored sample that holds a pair for each of
        /// the defs is returned in one list.
        /// </summary>
        public ISample[] GetSampleList(DataDefinition[] defs, int? limitCount, int pageIndex)
        {
            return new ORM<Sample>().Fetch(false, false)
                .Where(sample => (defs ?? new DataDefinition[0]).All(def => sample.Data?.FirstOrDefault(d => d.Name == def.Name) != null))
                .ToArray();
        }
    }
}
