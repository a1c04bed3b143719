/*
 * Builds the "ProfileResults" report, with one row per result in the loaded session. Each row
 * wraps the result with its session's name, computer name, IP address and start time. Rows are
 * keyed by Id, and each links back to a ProfileResultData entity through that key.
 */
using System.Collections.Generic;
using System.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;

namespace TorveNor.Utilities.Profiler.Control {
    [Writable, AutoRegisterReportElement("ProfileResults", new string[] { "Infrastructure", "Profiling" }) ]
    public sealed class ProfileResultsDataSource : ObjectCustomDataSource<ProfileResultData>, IReportFilterActionProvider, IReportFilter {
        public override object[] GetObjectsForReport() {
            List<ProfileResultData> result = new List<ProfileResultData>();
            
            // With no loaded session an empty array is returned before any row is built.
            if (ProfilerService.GetLoadedSession() == null)
                return result.ToArray();
            
            foreach (ProfileResult profileResult in ProfilerService.GetLoadedSession().Results) {
                // The session is fetched again on each pass, and every row copies that session's
                // header fields.
                ProfileResultData profilerResult = CreateProfilerResult(ProfilerService.GetLoadedSession(), profileResult);
               
                result.Add(profilerResult);
            }

            return result.ToArray();
        }

        // The profileSession argument must not be null, because its properties are read directly.
        // The result object is attached as it is, not copied field by field.
        public static ProfileResultData CreateProfilerResult(ProfileSession profileSession, ProfileResult profileResultData) {
            return new ProfileResultData() {
                Result = profileResultData,
                ProfileSessionName = profileSession.Name,
                ComputerName = profileSession.ComputerName,
                IpAddress = profileSession.IpAddress,
                StartedOn = profileSession.StartedOn
            };

        }

        // This source returns false here, unlike the base default it overrides.
        public override bool FlattenRelatedObjects {
            get { return false; }
        }

        public EntityReportAction[] GetEntities(DataRow data) {
            // Each row maps to one ProfileResultData action keyed by its "Id" column. A DataRow
            // without that column makes the indexer throw.
            return new EntityReportAction[] { new EntityReportAction(typeof(ProfileResultData), data["Id"].ToString()) };
        }

        public string[] GetKeyFields() {
            return new [] { "Id" };
        }
    }
}
