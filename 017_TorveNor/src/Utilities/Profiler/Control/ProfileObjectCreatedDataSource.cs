/*
 * Builds the "ProfileObjectCreated" report, which lists the created types recorded on each result
 * of the loaded session. Each row holds the type name, where it was created and how many were
 * created. ProfileObjectsCreated is that row: its Id joins the name and the location, and it
 * compares by Count, so the report is sorted by count from smallest to largest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;

namespace TorveNor.Utilities.Profiler.Control {
    [Writable, AutoRegisterReportElement("ProfileObjectCreated", new string[] { "Infrastructure", "Profiling" })]
    public sealed class ProfileObjectCreatedDataSource : ObjectCustomDataSource<ProfileObjectsCreated>, IReportFilterActionProvider, IReportFilter {
        public override object[] GetObjectsForReport() {
            List<ProfileObjectsCreated> result = new List<ProfileObjectsCreated>();
            ProfileSession session = ProfilerService.GetLoadedSession();
            if (session != null) {
                foreach (ProfileResult call in session.Results) {
                    // Each created type of each result becomes its own row, so the same type
                    // appears once for each result that records it.
                    foreach (ProfileTypeData typeData in call.GetAllCreatedTypes(false)) {
                        // The location is the parent path plus the name, so Parents "Root" and
                        // name "Save" give "Root > Save". Blank or whitespace parents give just
                        // the name.
                        String wheresourceFrom = string.IsNullOrWhiteSpace(call.Parents) 
                            ? call.ProfileName 
                            : call.Parents + " > " + call.ProfileName;
                        result.Add(new ProfileObjectsCreated(typeData.TypeName, wheresourceFrom, typeData.Count));
                    }
                }
            }
            // Sort uses CompareTo and orders rows by ascending Count. List.Sort is not stable, so
            // rows with equal counts have no fixed order.
            result.Sort();
           return result.ToArray();
        }
        public EntityReportAction[] GetEntities(DataRow data) {
            return new EntityReportAction[] {};
        }

        public string[] GetKeyFields() {
            // Rows are keyed by the Id property.
            return new [] {"Id"};
        }
    }

   
    public class ProfileObjectsCreated : IComparable {
        private string objectName;
        private string whereCreated;
        private int count;

        public ProfileObjectsCreated()
        {
        }

        public ProfileObjectsCreated(string objectName, string whereCreated, int count) {
            this.objectName = objectName;
            this.whereCreated = whereCreated;
            this.count = count;
        }

        /// <summary>
        /// For example, type "Order" created at "Root &gt; Save" gives the Id "Order-Root &gt;
        /// Save".
        /// </summary>
        public string Id => objectName + "-" +whereCreated;
        
        public string ObjectName => objectName;

        public string WhereCreated => whereCreated;

        public int Count => count;

        /// <summary>
        /// Anything that is not a ProfileObjectsCreated, including null, compares as equal (0).
        /// </summary>
        public int CompareTo(object obj) {
            if (obj is ProfileObjectsCreated) {
                return Count.CompareTo(((ProfileObjectsCreated)obj).Count);
            }
            return 0;
        }
    }
}
