/*
 * Lists the contact info summary view, hiding secured entries from users who share no group with
 * the entity that owns them. GetData reads the view and copies each kept row through
 * AddReportRowToTable. A row whose is_secured is true is kept only when the entity's Members and
 * the current account's group names intersect. Member lists and the user's group names are cached
 * in instance fields, so values that are found are reused across rows and across later GetData
 * calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Organization;

namespace TorveNor.Services.Core.ReportService.ContactInfoSummaryFilters
{
	[Writable()]
	[AutoRegisterReportElement("Contact Info With Security Data Source", new string[] { "Common" })]
	public class ContactInfoWithSecurityDataSource : AbstractCustomDataSource
	{
		private const string CONTACT_INFO_VIEW = "vwContactInfoSummary";
		private string[] currentUsersGroupIDs;
		// Maps an entity_id to that entity's Members; only lookups that returned an entity are
		// stored.
		private Dictionary<string, string[]> allowedGroupsCache = new Dictionary<string, string[]>();
		public ContactInfoWithSecurityDataSource()
		{
			this.Name = "Contact Info With Security";
		}


		public override bool Applies(ReportDefinition definition)
		{
			return !definition.HasDataSourcesOrFilters();
		}

		public override DataTable GetData(System.Data.DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
		{
			//This Adds the columns to the DataTable that you created. They are defined based on the Report Fields you have, which are accessible via the ReportFields property
			if (table == null)
			{
				table = new DataTable();
			}
			table.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));
			SimpleSelectStatement contactInfoSelect = new SimpleSelectStatement(CONTACT_INFO_VIEW);
			// All is true for an empty array, so with no filters, or only filters of this type,
			// the query is capped at 500 rows.
			if (filters.All(f => f as ContactInfoWithSecurityDataSource != null))
			{
				contactInfoSelect.Top = 500;
			}

			DynamicORM dynamicORM = new DynamicORM();
			DataSet set = dynamicORM.RunQuery(contactInfoSelect);
			if(set.Tables.Count > 0)
			{
				foreach (DataRow row in set.Tables[0].Rows)
				{
					// A null or DBNull is_secured counts as not secured, and the row is always
					// added.
					if(row["is_secured"] != null && row["is_secured"] != DBNull.Value && Convert.ToBoolean(row["is_secured"]) == true)
					{
						//get the list of entity groups
						string[] entityGroups = new string[0];
						// A secured row without an entity_id keeps the empty group list, so the
						// intersection is empty and the row is never added.
						if(row["entity_id"] != null && row["entity_id"] != DBNull.Value)
						{
							string entityIdStr = row["entity_id"] as string;
							if (!string.IsNullOrEmpty(entityIdStr))
							{
								if (!allowedGroupsCache.ContainsKey(entityIdStr))
								{
									AbstractContactEntity entity = ContactInfoService.Instance.GetContactEntityByContactInfoID(UserContextHolder.GetCurrent(), entityIdStr);
									if (entity != null)
									{
										allowedGroupsCache[entityIdStr] = entity.Members;
									}
								}

								// If the lookup returned null, nothing was cached, so TryGetValue
								// sets entityGroups to null and the row is dropped; the lookup
								// then runs again for the next row with that id.
								allowedGroupsCache.TryGetValue(entityIdStr, out entityGroups);
							}
						}
						//get the our users set of groups
						if(this.currentUsersGroupIDs == null)
						{
							// Loaded only when the first secured row appears; each group's
							// EntityName is the value compared with the entity's Members.
							this.currentUsersGroupIDs = UserContextHolder.GetCurrent().GetAccount().GetGroupsForCurrentAccount().Select(group => group.EntityName).ToArray();
						}
						//check if they have any intersect, if they do add the row
						if(entityGroups != null && this.currentUsersGroupIDs != null && entityGroups.Intersect(this.currentUsersGroupIDs).Any())
						{
							this.AddReportRowToTable(table, row);
						}
					}
					else
					{
						this.AddReportRowToTable(table, row);
					}
				}
			}

			return table;
		}

		public override ReportFieldData[] ReportFields
		{
			get
			{
				return new List<ReportFieldData>
				{
					new ReportFieldData(CONTACT_INFO_VIEW, "preferenceorder", "Preference Order", typeof (int)),
					new ReportFieldData(CONTACT_INFO_VIEW, "priorityorder", "Priority Order", typeof (int)),
					new ReportFieldData(CONTACT_INFO_VIEW, "entity_id", "Entity Id", typeof (string)),
					new ReportFieldData(CONTACT_INFO_VIEW, "contact_info_type", "Contact Info Type", typeof (string)),
					new ReportFieldData(CONTACT_INFO_VIEW, "owner_id", "Owner Id", typeof (string)),
					new ReportFieldData(CONTACT_INFO_VIEW, "is_secured", "Is Secured",typeof(bool)),
					new ReportFieldData(CONTACT_INFO_VIEW, "summary", "Summary", typeof (string))
				}.ToArray();
			}
		}

		// Copies the seven view columns by name into a new report row; each name must match a
		// column from ReportFields or the indexer throws.
		private void AddReportRowToTable(DataTable table, DataRow row)
		{
			var newRow = table.NewRow();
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
