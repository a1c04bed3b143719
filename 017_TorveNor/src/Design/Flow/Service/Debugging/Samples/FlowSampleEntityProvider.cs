/*
 * Serves stored FlowSample records as debugging samples. GetSampleList fetches every record
 * flagged show_in_tree through the ORM and keeps those whose data names cover every requested
 * definition. GetSampleDataById fetches one record by id and hands back its data pairs.
 * CreateOfType is separate: it builds a Sample of a type looked up by name and stores it.
 */
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// Exposes stored flow sample entities as samples.
    /// </summary>
    public class FlowSampleEntityProvider : ISampleDataProvider
    {
        public string Name => "Flow Sample Entities";

        public DataPair[] GetSampleDataById(string id)
        {
            var sample = GetById(id);
            if (sample == null)
            {
                // An unknown id yields null rather than an empty array.
                return null;
            }
            return sample.Data;
        }

        public ISample[] GetSampleList(DataDefinition[] defs, int? limitCount, int pageIndex)
        {
            // The filter runs in memory after the fetch. limitCount and pageIndex are not used, so
            // every matching record comes back at once.
            var samples = GetAll().Where(sample => IsSampleAppliable(sample, defs)).ToArray();
            return samples;
        }

        internal static FlowSample GetById(string id)
        {
            var orm = new ORM<FlowSample>();
            var fetchedSample = orm.Fetch(id, false, false);
            return fetchedSample;
        }

        /// <summary>
        /// A sample applies only if, for each definition, its data holds a pair with the same name;
        /// types are not compared. With an empty defs array the loop never runs and any sample
        /// applies, even one with null Data, while null Data fails against at least one definition.
        /// </summary>
        internal static bool IsSampleAppliable(FlowSample sample, DataDefinition[] defs)
        {
            foreach (var def in defs)
            {
                if (sample.Data?.FirstOrDefault(d => d.Name == def.Name) == null)
                {
                    return false;
                }
            }

            return true;
        }

        internal static FlowSample[] GetAll()
        {
            var orm = new ORM<FlowSample>();
            // Only rows whose show_in_tree column equals true are fetched.
            var entities = orm.Fetch(new WhereCondition[] 
            {
                new FieldWhereCondition("show_in_tree", QueryMatchType.Equals, true)
            }, false, false);

            return entities;
        }

        /// <summary>
        /// Add Entity sample with specified typeName and data pair.
        /// </summary>
        /// <param name="name">Name of the sample.</param>
        /// <param name="typeName">Type of the sample to be added.</param>
        /// <param name="data">Data pairs of the sample.</param>
        /// <returns>New sample object</returns>
        internal static Sample CreateOfType(string name, string typeName, DataPair[] data)
        {
            SampleType sampleType = SampleType.FetchByName(typeName);
            // An unknown type name throws LoggedException before any sample is built or stored.
            if (sampleType == null)
            {
                throw new LoggedException("Sample Type is not found by name: " + typeName);
            }

            Sample sample = new Sample()
            {
                EntityName = name,
                SampleType = sampleType,
                Data = data
            };

            // Store is called before the sample is returned to the caller.
            sample.Store();

            return sample;
        }
    }
}
