/*
 * Filters report queries on the client_statistic table by section name and, once a section is
 * chosen, by subsection name. The editor's dropdowns are filled with the distinct values stored in
 * that table. The subsection list is narrowed to the chosen section, and the subsection editor
 * stays hidden until a section is set. Apply adds equality conditions for the chosen values, and
 * FilterApplies limits the filter to queries whose primary table is client_statistic.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [Writable]
    public class SectionSubSectionFilter: ReportFilterBase
    {
        /// <summary>
        /// These names must match the client_statistic table and its columns, because both the
        /// dropdown lookups and Apply use them.
        /// </summary>
        const string SECTION_NAME = "section_name";
        const string SUB_SECTION_NAME = "sub_section_name";
        const string CLIENT_STATISTIC = "client_statistic";
        static Log log = new Log("ClientStatistics");

        string sectionName;
        string subSectionName;
        

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Section Name", 0)]
        [SelectStringEditor("AllSectionNames", SelectStringEditorType.DropdownList, true)]
        public string SectionName
        {
            get => sectionName;
            // Clearing subSectionName stops a subsection of the previous section from staying
            // selected, and the notifications make the editor re-check the hidden flag and reload
            // the subsection list.
            set
            {
                this.sectionName = value;
                this.subSectionName = null;
                OnPropertyChanged(nameof(SectionName));
                OnPropertyChanged(nameof(IsSectionNameNullOrEmpty));
                OnPropertyChanged(nameof(AllSubSectionNames));
                OnPropertyChanged(nameof(SubSectionName));
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Subsection Name", 1)]
        [PropertyHiddenByValue(nameof(IsSectionNameNullOrEmpty), true, true)]
        [SelectStringEditor("AllSubSectionNames", SelectStringEditorType.DropdownList, true)]
        public string SubSectionName
        {
            get => subSectionName;
            set
            {
                this.subSectionName = value;
                OnPropertyChanged(nameof(SubSectionName));
            }
        }

        /// <summary>
        /// Drives PropertyHiddenByValue on SubSectionName, so the subsection editor is hidden while
        /// no section is chosen.
        /// </summary>
        public bool IsSectionNameNullOrEmpty => string.IsNullOrEmpty(SectionName);

        [PropertyHidden(true)]
        public string[] AllSectionNames
        {
            get
            {
                return GetResult(SECTION_NAME, false);
            }
        }

        [PropertyHidden(true)]
        public string[] AllSubSectionNames
        {
            get
            {
                return GetResult(SUB_SECTION_NAME, true);
            }
        }

        /// <summary>
        /// Builds a DISTINCT select of one column; for subsections it adds section_name =
        /// SectionName. The leading "" gives a blank choice, so stored sections "Sales" and "Admin"
        /// yield ["", "Sales", "Admin"].
        /// </summary>
        private string[] GetResult(string fieldName, bool isSubSection)
        {
            List<string> list = new List<string>();
            list.Add("");

            SimpleSelectStatement statement = new SimpleSelectStatement(CLIENT_STATISTIC);

            statement.Fields.Add(fieldName);
            statement.Distinct = true;
            if(isSubSection)
            {
                statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition(SECTION_NAME, QueryMatchType.Equals, this.SectionName)));
            }

            IDatabaseServer databaseServer = ReportHelper.GetDatabaseServerForReport(Report);
            // The lookup runs in a transaction named "SubSelection" at the Chaos isolation level,
            // and the finally block commits it whether or not the read succeeds.
            ConnectionInfo connectionInfo = databaseServer.StartTransaction(IsolationLevel.Chaos, "SubSelection");
            try
            {
                // Reads the first result table and takes each row's value of the field as a
                // string.
                string[] sections = statement.FillResult(connectionInfo.ReadConnection, Report.DatabaseDriver.Driver).Tables[0].AsEnumerable()
                    .Select(row => row.Field<string>(fieldName))
                    .ToArray();

                list.AddRange(sections);
            }
            catch(Exception ex)
            {
                // A failed lookup is only logged, so the dropdown still receives a list holding
                // just the blank entry.
                log.Warn(ex, $"Error getting value of field {fieldName}.");
            }
            finally
            {
                databaseServer.Commit("SubSelection");
            }
            return list.ToArray();
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // The subsection condition is added only inside this branch, so a subsection without a
            // section adds no condition at all.
            if (!string.IsNullOrEmpty(this.SectionName))
            {
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(SECTION_NAME, QueryMatchType.Equals, this.SectionName));

                if (!string.IsNullOrEmpty(this.SubSectionName))
                {
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(SUB_SECTION_NAME, QueryMatchType.Equals, this.SubSectionName));
                }
            }
        }

        /// <summary>
        /// Throws on a null select, returns false when there is no primary table, and otherwise
        /// compares the table name with "client_statistic" exactly and case-sensitively.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (jSelect == null)
                throw new ArgumentNullException("jSelect");

            if (jSelect.PrimaryTable == null)
                return false;

            if (jSelect.PrimaryTable.TableName == CLIENT_STATISTIC)
                return true;

            return false;
        }
    }
}
