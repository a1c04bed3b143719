/*
 * Builds the "ProfileDetailsSummarized" report, which sums every result in the loaded session by
 * profile name, whatever its profiler type. The measures are added as in the database-only
 * summary. Name and TypeName come from the first result of each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Utilities;

namespace TorveNor.Utilities.Profiler.Control {
    [Writable, AutoRegisterReportElement("ProfileDetailsSummarized", new string[] { "Infrastructure", "Profiling" })]
    public class ProfileDetailsSummarizedDataSource : ObjectCustomDataSource<SummarizedProfileResult> {
        public override object[] GetObjectsForReport() {
            List<SummarizedProfileResult> result = new List<SummarizedProfileResult>();
            ProfileSession session = ProfilerService.GetLoadedSession();

            // There is no type filter, so results of different types that share a name fall into
            // one group. A missing session gives an empty array.
            var groupedCalls = session?.Results.GroupBy(r => r.ProfileName);
            if (groupedCalls != null) {
                foreach (var databaseCall in groupedCalls) {
                    var combinedRow = new SummarizedProfileResult();

                    foreach (ProfileResult call in databaseCall) {
                        // Name and TypeName are set only for the first result in the group. If a
                        // "Load" group holds a Database result followed by another type, its
                        // TypeName stays "Database".
                        if (combinedRow.Name == null) {
                            combinedRow.Name = databaseCall.Key;
                            combinedRow.TypeName = call.Type.ToString();
                        }
                        combinedRow.Count += call.Count;
                        combinedRow.TimeWithChildren += call.MillisecondsWithChildren;
                        combinedRow.TimeWithoutChildren += call.MillisecondsWithoutChildren;
                        combinedRow.ObjectsCreatedWithChildren += call.GetCreatedTypeCount(true);
                        combinedRow.ObjectsCreatedWithoutChildren += call.GetCreatedTypeCount(false);
                    }
                    result.Add(combinedRow);
                }
            }

            return result.ToArray();
        }
    }
}
