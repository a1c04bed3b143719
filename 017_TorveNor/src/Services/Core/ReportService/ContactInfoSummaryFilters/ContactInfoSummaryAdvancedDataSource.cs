/*
 * Turns the flat contact info summary view into one report row per owner, spreading each owner's
 * entries across a configurable number of numbered column pairs. GetData reads the view, groups
 * its rows by owner_id, sorts each group by preferenceorder and writes the first NoOfEachType
 * entries into contact_info_N and contact_info_type_N. ReportFields builds the same column names
 * from NoOfEachType, so the columns GetData creates always match the ones it writes.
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
using TorveNor.Design.Report.Service.Attributes;

namespace TorveNor.Services.Core.ReportService.ContactInfoSummaryFilters
{
	[Writable()]
	[AutoRegisterReportElement("Contact Info Summary Advanced Data Source", new string[] { "Common" })]
	public class ContactInfoSummaryAdvancedDataSource : AbstractCustomDataSource
	{
		private const string Contact_Info_View = "vwContactInfoSummary";

		// The default of 2 yields five report columns: two summary/type pairs plus owner_id.
		private int noOfEachType = 2;
		[WritableValue]
		[NoRuntimeEditable]
		[PropertyClassification(0, "How many of each type", "Settings")]
		public int NoOfEachType
		{
			get
			{
				return noOfEachType;
			}
			set
			{
				// ReportFields is announced as changed too, because its column list is computed
				// from this count.
				noOfEachType = value;
				this.OnPropertyChanged("NoOfEachType");
				this.OnPropertyChanged("ReportFields");
			}
		}
		

		// Only offered for a report definition that has no data sources or filters yet.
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
			SimpleSelectStatement select = new SimpleSelectStatement(Contact_Info_View);
			// All is true for an empty array, so with no filters, or only filters of this type,
			// the query is capped at 500 view rows; any other filter leaves it uncapped.
			if(filters.All(f => f as ContactInfoSummaryAdvancedDataSource != null))
			{
				select.Top = 500;
			}

			DynamicORM dynamicORM = new DynamicORM();
			DataSet set = dynamicORM.RunQuery(select);

			Dictionary<string, DataRow[]> contactInfoEntityOwnerIdDict = new Dictionary<string, DataRow[]>();
			if(set.Tables.Count > 0)
			{
				foreach(DataRow row in set.Tables[0].Rows)
				{
					// An owner_id that is not a non-empty string, including DBNull, causes the
					// view row to be skipped, so it never reaches the report.
					string ownerId = row["owner_id"] as string;
					if(string.IsNullOrEmpty(ownerId))
					{
						continue;
					}

					if(contactInfoEntityOwnerIdDict.ContainsKey(ownerId))
					{
						// Appending copies the owner's array into a list and back, so the group's
						// array is rebuilt for each added row.
						var rowList = new List<DataRow>(contactInfoEntityOwnerIdDict[ownerId]);
						rowList.Add(row);
						contactInfoEntityOwnerIdDict[ownerId] = rowList.ToArray();
					}
					else
					{
						contactInfoEntityOwnerIdDict.Add(ownerId, new DataRow[]{row});
					}
				}
			}

			foreach(var ownerKvp in contactInfoEntityOwnerIdDict)
			{
				DataRow row = table.NewRow();
				row["owner_id"] = ownerKvp.Key;
				// Example with NoOfEachType 2: an owner with entries at preferenceorder 3, 1, 2
				// gets the order-1 entry in contact_info_1 and the order-2 entry in
				// contact_info_2, and the third is dropped; an owner with one entry leaves the
				// second pair unset.
				var contactInfoList = ownerKvp.Value.OrderBy(a => a["preferenceorder"]).ToArray();
				for(int i = 1; i <= NoOfEachType; i++)
				{
					var field = $"contact_info_{i}";
					var typeField = $"contact_info_type_{i}";

					if(contactInfoList.Length >= i)
					{
						var currentDataRow = contactInfoList[i-1];
						if(currentDataRow != null)
						{
							row[field] = currentDataRow["summary"];
							row[typeField] = currentDataRow["contact_info_type"];
						}
					}
				}
				table.Rows.Add(row);
			}

			return table;
		}

		public override ReportFieldData[] ReportFields
		{
			get
			{
				List<ReportFieldData> fields = new List<ReportFieldData>();
				for(int i = 1; i <= NoOfEachType; i++)
				{
					var contactInfoField = $"contact_info_{i}";
					var contactInfoFieldPrettyName = $"Contact Info {i}";

					var contactInfoTypeField = $"contact_info_type_{i}";
					var contactInfoTypeFieldPrettyName = $"Contact Info Type {i}";

					fields.Add(new ReportFieldData(Contact_Info_View,contactInfoField, contactInfoFieldPrettyName, typeof (string)));
					fields.Add(new ReportFieldData(Contact_Info_View,contactInfoTypeField, contactInfoTypeFieldPrettyName, typeof (string)));
				}
				fields.Add(new ReportFieldData(Contact_Info_View,"owner_id", "Owner Id", typeof (string)));
				return fields.ToArray();
			}
		}
	}
}
