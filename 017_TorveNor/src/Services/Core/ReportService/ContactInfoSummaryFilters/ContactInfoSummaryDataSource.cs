/*
 * Points a composite report query at the contact info summary view, one row per contact entry.
 * Apply makes the view the primary table, selects six of its columns and orders by
 * preferenceorder, then contact_info_type. ReportFields lists the same six columns, all typed as
 * string, and FilterApplies keeps the source out of queries built on another table.
 */
using System;
using System.Collections.Generic;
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

namespace TorveNor.Services.Core.ReportService.ContactInfoSummaryFilters
{
	[Writable()]
	[AutoRegisterReportElement("Contact Info Summary Data Source", new string[] { "Common" })]
	public class ContactInfoSummaryDataSource : ReportFilterSourceBase
	{
		// This is a public field, so changing it moves Apply, ReportFields and FilterApplies to
		// another view together.
		public string ContactInfoView = "vwContactInfoSummary";

		public override void Apply(CompositeSelectStatement statement)
		{
			var table = new CompositeSelectStatement.TableDefinition(ContactInfoView);
			statement.PrimaryTable = table;
			var fields = statement.GetTableDefinition(ContactInfoView).Fields;
			fields.Add(new CompositeSelectStatement.FieldDefinition("preferenceorder", true));
			fields.Add(new CompositeSelectStatement.FieldDefinition("priorityorder", true));
			fields.Add(new CompositeSelectStatement.FieldDefinition("contact_info_type", true));
			fields.Add(new CompositeSelectStatement.FieldDefinition("owner_id", true));
			fields.Add(new CompositeSelectStatement.FieldDefinition("is_secured", true));
			fields.Add(new CompositeSelectStatement.FieldDefinition("summary", true));

			// Rows come back sorted by preferenceorder first, with contact_info_type breaking
			// ties.
			statement.OrderByFields = new string[]{"preferenceorder", "contact_info_type"};
		}

		public override ReportFieldData[] ReportFields
		{
			get
			{
				return new List<ReportFieldData>
				{
					new ReportFieldData(ContactInfoView, "preferenceorder", "Preference Order", typeof (string)),
					new ReportFieldData(ContactInfoView, "priorityorder", "Priority Order", typeof (string)),
					new ReportFieldData(ContactInfoView, "contact_info_type", "Contact Info Type", typeof (string)),
					new ReportFieldData(ContactInfoView, "owner_id", "Owner Id", typeof (string)),
					new ReportFieldData(ContactInfoView, "is_secured", "Is Secured", typeof (string)),
					new ReportFieldData(ContactInfoView, "summary", "Summary", typeof (string)),
				}.ToArray();
			}
		}

		public override bool FilterApplies(CompositeSelectStatement jSelect)
		{
			// True when the statement has no primary table yet, or already uses this view.
			return jSelect.PrimaryTable == null || jSelect.PrimaryTable.TableName == ContactInfoView;
		}
    }
}
