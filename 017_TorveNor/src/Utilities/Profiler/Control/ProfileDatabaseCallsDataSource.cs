/*
 * Builds the "ProfileDatabaseCalls" report, which has one summed row per profile name over the
 * Database-type results of the currently loaded profiler session. SummarizedProfileResult is the
 * serializable row shared by several profiling reports. SummarizedProfileResultWithParent adds a
 * Parent path for reports that keep results separate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;


namespace TorveNor.Utilities.Profiler.Control {
    [Writable, AutoRegisterReportElement("ProfileDatabaseCalls", new string[]{"Infrastructure", "Profiling"})]
    public class ProfileDatabaseCallsDataSource : ObjectCustomDataSource<SummarizedProfileResult> {
        public override object[] GetObjectsForReport() {
            List<SummarizedProfileResult> result = new List<SummarizedProfileResult>();
            var session = ProfilerService.GetLoadedSession();

            // With no loaded session the null-conditional yields null, the loop is skipped and an
            // empty array is returned. Grouping by ProfileName merges results that share a name
            // but come from different parents.
            var databaseCalls = session?.Results.Where(r => r.Type == ProfilerType.Database).GroupBy(rr => rr.ProfileName);
            if (databaseCalls != null) {
                foreach (var databaseCall in databaseCalls) {
                    var combinedRow = new SummarizedProfileResult();
                    combinedRow.Name = databaseCall.Key;

                    foreach (var dbCall in databaseCall) {
                        // This is overwritten on every pass, but the filter admits only Database
                        // results, so the value is the same each time.
                        combinedRow.TypeName = dbCall.Type.ToString();
                        // Each measure is a running sum over the group. For example, two "Query"
                        // results with Count 3 and 2 and 10 ms and 5 ms with children give Count 5
                        // and TimeWithChildren 15.
                        combinedRow.Count += dbCall.Count;
                        combinedRow.TimeWithChildren += dbCall.MillisecondsWithChildren;
                        combinedRow.TimeWithoutChildren += dbCall.MillisecondsWithoutChildren;
                        // The true and false arguments fill the with-children and without-children
                        // created-object totals.
                        combinedRow.ObjectsCreatedWithChildren += dbCall.GetCreatedTypeCount(true);
                        combinedRow.ObjectsCreatedWithoutChildren += dbCall.GetCreatedTypeCount(false);
                    }
                    result.Add(combinedRow);
                }
            }
            return result.ToArray();
        }
    }

    [DataContract]
    public class SummarizedProfileResult {
        /// <summary>
        /// Counts and object totals are int, while times are long milliseconds taken from the
        /// results. A new row starts at null and 0, which the summing loops rely on.
        /// </summary>
        private string name;
        private string typeName;
        private int count;
        private long timeWithChildren;
        private long timeWithoutChildren;
        private int objectsCreatedWithChildren;
        private int objectsCreatedWithoutChildren;

        [DataMember]
        public string Name {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public string TypeName {
            get { return typeName; }
            set { typeName = value; }
        }

        [DataMember]
        public int Count {
            get { return count; }
            set { count = value; }
        }

        [DataMember]
        public long TimeWithChildren {
            get { return timeWithChildren; }
            set { timeWithChildren = value; }
        }

        [DataMember]
        public long TimeWithoutChildren {
            get { return timeWithoutChildren; }
            set { timeWithoutChildren = value; }
        }

        [DataMember]
        public int ObjectsCreatedWithChildren {
            get { return objectsCreatedWithChildren; }
            set { objectsCreatedWithChildren = value; }
        }

        [DataMember]
        public int ObjectsCreatedWithoutChildren {
            get { return objectsCreatedWithoutChildren; }
            set { objectsCreatedWithoutChildren = value; }
        }
    }

    /// <summary>
    /// Carries one result's Parents string, so that rows for the same name can be told apart.
    /// </summary>
    public class SummarizedProfileResultWithParent : SummarizedProfileResult {
        [DataMember]
        public string Parent { get; set; }
    }
}
