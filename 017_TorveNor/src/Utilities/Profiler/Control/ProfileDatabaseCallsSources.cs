/*
 * Builds the "ProfileDatabaseCallSource" report, which has one row per Database-type result in the
 * loaded session and is not aggregated. Each row keeps its Parents path, so one name can appear
 * several times. The filter interfaces are implemented but supply no entity actions and no key
 * fields.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;

namespace TorveNor.Utilities.Profiler.Control {
    [Writable, AutoRegisterReportElement("ProfileDatabaseCallSource", new string[] { "Infrastructure", "Profiling" })]
    public sealed class ProfileDatabaseCallsSources : ObjectCustomDataSource<SummarizedProfileResultWithParent>, IReportFilterActionProvider, IReportFilter {
        public override object[] GetObjectsForReport() {
            List<SummarizedProfileResultWithParent> result = new List<SummarizedProfileResultWithParent>();
            var session = ProfilerService.GetLoadedSession();
            // Unlike ProfileDatabaseCalls there is no grouping here. A missing session makes this
            // null and gives an empty array.
            var databaseCalls = session?.Results.Where(r => r.Type == ProfilerType.Database);

            if (databaseCalls != null) {
                foreach (var call in databaseCalls) {
                    SummarizedProfileResultWithParent lol = new SummarizedProfileResultWithParent();
                    lol.Name = call.ProfileName;
                    // The Parents string is copied as it is, with no formatting.
                    lol.Parent = call.Parents;
                    lol.TypeName = call.Type.ToString();
                    lol.Count = call.Count;
                    lol.TimeWithChildren = call.MillisecondsWithChildren;
                    lol.TimeWithoutChildren = call.MillisecondsWithoutChildren;
                    lol.ObjectsCreatedWithChildren = call.GetCreatedTypeCount(true);
                    lol.ObjectsCreatedWithoutChildren = call.GetCreatedTypeCount(false);
                    result.Add(lol);
                }
            }
            return result.ToArray();
        }
        // An empty array means that no row links to an entity.
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new EntityReportAction[] { };
        }

        // No key fields are declared, so the rows have no identifying column.
        public string[] GetKeyFields()
        {
            return new string[] { };
        }
    }
}
