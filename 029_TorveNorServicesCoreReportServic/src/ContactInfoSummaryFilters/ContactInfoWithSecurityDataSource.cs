/*
 * Reads contact-info summary rows from a database view and copies into the report table only the
 * rows the current user may see. Rows not flagged is_secured pass through unchanged. For a secured
 * row, the member list of its contact entity is fetched, and the row is kept only when that list
 * shares a value with the names of the current account's groups. Both lookups are cached on the
 * instance: member lists per entity id, and the user's group names once, so both persist across
 * later GetData calls on the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.ReportFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.ContactInfoSummaryFilters
{
    [Writable]
    [AutoRegisterReportElement("Contact Info With Security Data Source", new String[] { "Common" })]
    public class ContactInfoWithSecurityDataSource : AbstractCustomDataSource
    {
        private const string CONTACT_INFO_VIEW = "vwContactInfoSummary"; 
        public ContactInfoWithSecurityDataSource()
        {
            Name = "Contact Info With Security";
        }

        // Maps an entity id to its member list. An id whose contact entity was not found gets no
        // entry, so it is looked up again on every row that carries it.
        private Dictionary<string, string[]> allowedGroupsCache = new Dictionary<string, string[]>();
        private string[] currentUsersGroupIDs;

        public override bool Applies(ReportDefinition definition)
        {
            // Can't be combined with other report sources.
            return !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            if (table == null)
                table = new DataTable();

            // The columns come from ReportFields, so AddReportRowToTable can fill them by the same
            // names.
            table.Columns.AddRange(GetColumnsFromReportFields(ReportFields));
            SimpleSelectStatement s = new SimpleSelectStatement(CONTACT_INFO_VIEW);

            // All returns true for an empty filter array as well. With no filters, or with only
            // this source, the query is capped at 500 rows, and any other filter removes the cap.
            bool filterApplied = filters.All(f => f is ContactInfoWithSecurityDataSource);
            if (filterApplied)
                s.Top = 500;

            DynamicORM orm = new DynamicORM();
            DataSet set = orm.RunQuery(s);
            
            if (set.Tables.Count > 0)
            {
                foreach (DataRow row in set.Tables[0].Rows)
                {
                    // A null, DBNull or false flag counts as unsecured, and the row goes straight
                    // to the table.
                    if (row["is_secured"] != null && row["is_secured"] != DBNull.Value && Convert.ToBoolean(row["is_secured"]))
                    {
                        // Starts empty, so a secured row without an entity id matches nothing and
                        // is dropped.
                        string[] groupMembers= new string[] { };
                        if (row[ "entity_id" ] != null && row[ "entity_id" ] != DBNull.Value)
                        {
                            string entityId = (row["entity_id"] as string);
                            if (!string.IsNullOrEmpty(entityId))
                            {
                                if (!allowedGroupsCache.ContainsKey(entityId))
                                {
                                    var contactEntry = ContactInfoService.Instance.GetContactEntityByContactInfoID(UserContextHolder.GetCurrent(), entityId);
                                    if (contactEntry != null)
                                    {
                                        allowedGroupsCache[entityId] = contactEntry.Members;
                                    }
                                }

                                // When no member list was cached, TryGetValue sets groupMembers to
                                // null and the row is skipped below.
                                allowedGroupsCache.TryGetValue(entityId, out groupMembers);
                            }
                        }
                        
                        if(currentUsersGroupIDs == null)
                        {
                            // Holds group EntityName values, so the intersection compares the
                            // member list against group names.
                            currentUsersGroupIDs = UserContextHolder.GetCurrent().GetAccount().GetGroupsForCurrentAccount().Select(group => group.EntityName).ToArray();
                        }
                        
                        if(groupMembers != null && currentUsersGroupIDs != null)
                        {
                            // One shared value is enough. For example, members {A, B} and user
                            // groups {B, C} intersect to {B}, so the row is kept.
                            var comparedList = groupMembers.Intersect(currentUsersGroupIDs);
                            if (comparedList.Any())
                                AddReportRowToTable(table, row);
                        }
                    }
                    else
                    {
                        AddReportRowToTable(table, row);
                    }
                }
            }

            return table;
        }
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fieldData = new List<ReportFieldData>();
                fieldData.Add(new ReportFieldData(CONTACT_INFO_VIEW, "preferenceorder", "Preference Order", typeof(int)));                
                fieldData.Add(new ReportFieldData(CONTACT_INFO_VIEW, "priorityorder", "Priority Order", typeof(int)));                
                fieldData.Add(new ReportFieldData(CONTACT_INFO_VIEW, "entity_id", "Entity Id", typeof(string)));                
                fieldData.Add(new ReportFieldData(CONTACT_INFO_VIEW, "contact_info_type", "Contact Info Type", typeof(string)));                
                fieldData.Add(new ReportFieldData(CONTACT_INFO_VIEW, "owner_id", "Owner Id", typeof(string)));                
                fieldData.Add(new ReportFieldData(CONTACT_INFO_VIEW, "is_secured", "Is Secured", typeof(bool)));                
                fieldData.Add(new ReportFieldData(CONTACT_INFO_VIEW, "summary", "Summary", typeof(string)));                
                return fieldData.ToArray();

            }                    
        }

        private void AddReportRowToTable(DataTable table, DataRow row)
        {
            // Copies seven columns by name, so the view row must carry each of them or the indexer
            // throws.
            DataRow newRow = table.NewRow();
            newRow["entity_id"] = row["entity_id"];                        
            newRow["preferenceorder"] = row["preferenceorder"];
            newRow["priorityorder"] = row["priorityorder"];
            newRow["contact_info_type"] = row["contact_info_type"];
            newRow["owner_id"] = row["owner_id"];
            newRow["is_secured"] = row["is_secured"];
            newRow["summary"] = row["summary"];            
            table.Rows.Add(newRow);
        }
    }
}
