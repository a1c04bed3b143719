/*
 * Offers the inputs of recent flow runs as samples. GetSampleList walks FlowEngine.RecentResults
 * and lists each run whose input data matches the requested definitions by name and, where the
 * definition's type resolves, by type. It touches each listed run in the engine. GetSampleDataById
 * looks a run up in the engine first and falls back to a private time-bound cache, so a run read
 * earlier can still be found when the engine no longer lists it. Initialize registers the instance
 * with SampleDataRegistration.
 */
using TorveNor.Data;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// This class is used by 'Recent Flow Runs' Sample provider.
    /// </summary>
    public class RecentResultsSampleDataProvider : ISampleDataProvider, IInitializable
    {
        /// <summary>
        /// Every successful lookup in GetSampleDataById writes the result here under its tracking
        /// id. Both spans given to the cache are twelve hours.
        /// </summary>
        private TimeBoundCache<string, FlowRunResult> recentResults = new TimeBoundCache<string, FlowRunResult>(TimeSpan.FromHours(12), TimeSpan.FromHours(12));

        public string Name => "Recent Flow Runs";

        /// <summary>
        /// Find all of the RecentResults and populate them in the SampleData
        /// </summary>
        /// <returns>List of applicable sample data.</returns>
        public ISample[] GetSampleList(DataDefinition[] defs, int? limitCount, int pageIndex)
		{
            var parameters = FlowEngine.RecentResults;
            var sampleData = new List<ISample>();
            foreach (var sampleItem in parameters)
            {
                // Runs with no input data are never listed.
                if (sampleItem.InputData.IsEmpty() == false)
                {
                    // A run is rejected up front if it has more inputs than there are definitions,
                    // or if there are no definitions at all. For example, two definitions against
                    // three inputs is rejected here, while two against two goes on to the name and
                    // type checks below.
                    bool isInappropriate = defs.Length < sampleItem.InputData.Length || defs.Length == 0;
                    if (!isInappropriate)
                        foreach (var def in defs)
                        {
                            var inputDataItem = sampleItem.InputData.FirstOrDefault(dd => dd.Name == def.Name);
                            if (inputDataItem == null)
                            {
                                isInappropriate = true;
                                break;
                            }
                            // The definition's full type name is resolved to a Type, and list
                            // definitions are compared as an array of it. If the type cannot be
                            // resolved or the value is null, the type check is skipped and the
                            // name match alone is enough.
                            var type = def.FullTypeName.FindTypeByFullName(true);
                            if (def.IsList && type != null)
                            {
                                type = type.MakeArrayType();
                            }
                            if (type != null && inputDataItem.OutputValue != null && !type.IsInstanceOfType(inputDataItem.OutputValue))
                            {
                                isInappropriate = true;
                                break;
                            }
                        }

                    if (!isInappropriate)
                    {
                        // The sample id is the tracking id. The name joins the flow name and the
                        // start time's text, and the final ordering uses this name.
                        sampleData.Add(new SimpleSample(sampleItem.FlowTrackingId, sampleItem.FlowName + " " + sampleItem.FlowStart.ToString(),
                            sampleItem.FlowName));
                        // Each run that makes it into the list is touched in the engine by its
                        // tracking id.
                        FlowEngine.TouchRecentResult(sampleItem.FlowTrackingId);
                    }
                }
            }
			// Ordering is descending by the name string. It therefore sorts by flow name first and
			// then by the start time's text form, not by the actual time.
			return sampleData.OrderByDescending(s => s.Name).ToArray();
        }

        public DataPair[] GetSampleDataById(string id)
        {
            // The engine's list is searched first and the cache only on a miss. Any hit from
            // either source is written back to the cache, and a miss in both returns null through
            // the null-conditional access.
            FlowRunResult foundValue = FlowEngine.RecentResults.FirstOrDefault(r => r.FlowTrackingId == id);
            if (foundValue == null) foundValue = this.recentResults[id];
            if (foundValue != null) this.recentResults[id] = foundValue;
            return foundValue?.InputData;
        }

        public void Initialize()
        {
            // The provider is added to the registry only when Initialize runs; constructing it
            // does not register it.
            SampleDataRegistration.RegisterSampleProvider(this);
        }
    }

}
