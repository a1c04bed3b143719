/*
 * Configures a composite select over the contact info summary view. Apply makes the view the
 * primary table, selects six of its columns, and orders by preferenceorder then contact_info_type.
 * ReportFields declares the same six columns, each typed as string. FilterApplies accepts a
 * statement that has no primary table yet or one already built on this view.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;

namespace TorveNor.Services.Core.ReportService.ContactInfoSummaryFilters
{
    [Writable]
    [AutoRegisterReportElement("Contact Info Summary Data Source", "Common")]
    public class ContactInfoSummaryDataSource : ReportFilterSourceBase
    {
        /// <summary>
        /// This is a public writable field. Apply, ReportFields and FilterApplies all read it, so
        /// changing it moves all three to another view together.
        /// </summary>
        public string ContactInfoView = "vwContactInfoSummary";

        public override void Apply(CompositeSelectStatement statement)
        {
            // This replaces any primary table already on the statement. The field collection below
            // is then fetched by this same name, so this assignment has to come first.
            statement.PrimaryTable = new CompositeSelectStatement.TableDefinition(ContactInfoView);

            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(ContactInfoView).Fields;
            fields.Add(new CompositeSelectStatement.FieldDefinition("preferenceorder", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("priorityorder", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("contact_info_type", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("owner_id", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("is_secured", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("summary", true));

            // Rows come back sorted by preference first, with ties broken by contact info type.
            statement.OrderByFields = new[] { "preferenceorder", "contact_info_type" };
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> resultLst = new List<ReportFieldData>();

                resultLst.Add(new ReportFieldData(ContactInfoView, "preferenceorder", "Preference Order", typeof(string)));
                resultLst.Add(new ReportFieldData(ContactInfoView, "priorityorder", "Priority Order", typeof(string)));
                resultLst.Add(new ReportFieldData(ContactInfoView, "contact_info_type", "Contact Info Type", typeof(string)));
                resultLst.Add(new ReportFieldData(ContactInfoView, "owner_id", "Owner Id", typeof(string)));
                resultLst.Add(new ReportFieldData(ContactInfoView, "is_secured", "Is Secured", typeof(string)));
                resultLst.Add(new ReportFieldData(ContactInfoView, "summary", "Summary", typeof(string)));

                return resultLst.ToArray();
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable == null || jSelect.PrimaryTable.TableName == ContactInfoView;
        }
    }
}
