/*
 * Builds the "ProfileObjectExists" report, with one row per entry in ProfilerService.counts giving
 * the full type name and its count, sorted by count from smallest to largest. The loaded session
 * is used only as a gate. The counts themselves come from the service's dictionary and not from
 * the session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;

namespace TorveNor.Utilities.Profiler.Control {
    [Writable, AutoRegisterReportElement("ProfileObjectExists", new string[] { "Infrastructure", "Profiling" })]
    public sealed class ProfileObjectExistsDataSource : ObjectCustomDataSource<ProfileObjectExists>, IReportFilterActionProvider, IReportFilter {
        public override object[] GetObjectsForReport() {
            List<ProfileObjectExists> result = new List<ProfileObjectExists>();
            
            // With no loaded session the report is empty, even if counts holds entries.
            if (ProfilerService.GetLoadedSession() != null) {
                // Each key is a Type, and its FullName becomes the row name; each value
                // contributes its count field.
                foreach (var typeName in ProfilerService.counts) {
                    result.Add(new ProfileObjectExists(typeName.Key.FullName, typeName.Value.count));
                }
            }
            result.Sort();
            return result.ToArray();
        }

        public EntityReportAction[] GetEntities(DataRow data) {
            return new EntityReportAction[] {};
        }

        public string[] GetKeyFields() {
            return new [] {"Id"};
        }
    }
    
    public class ProfileObjectExists : IComparable {
        private string objectName;
        
        private int count;
        
        public ProfileObjectExists()
        {
        }

        public ProfileObjectExists(string objectName, int count) {
            this.objectName = objectName;
            this.count = count;
        }

        /// <summary>
        /// The Id is the full type name alone, which is unique here because it comes from
        /// dictionary keys.
        /// </summary>
        public string Id => objectName;
        
        public string ObjectName => objectName;

        public int Count => count;

        /// <summary>
        /// Rows compare only by Count, and anything else compares as equal.
        /// </summary>
        public int CompareTo(object obj) {
            if (obj is ProfileObjectExists) {
                return Count.CompareTo(((ProfileObjectExists)obj).Count);
            }
            return 0;
        }
    }
}
