/*
 * Exposes an uploaded CSV or Excel file as a report data source. Each file-related setting
 * re-derives the column schema when it changes, and GetData reads the file line by line into a
 * DataTable shaped by that schema. ParseFieldNames fills the shared fields array from the file's
 * column descriptions. OnFieldsChanged diffs that array against oldFieldNames and adds or removes
 * report columns, either through the report service when the report has a live registration or
 * directly on the definition. When there is no schema to compare, RefreshPreview pushes a
 * preview-changed client event instead.
 */
using System;
using System.Linq;
using System.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service;
using System.Collections.Generic;

namespace TorveNor.Design.Report
{
    [AutoRegisterReportElement("CSV/Excel Data Source", new string[] { "Common" })]
    [Writable]
    public class CSVDataSource : AbstractCustomDataSource
    {


        // The uploaded file; ParseFieldNames treats null or empty Contents as no file.
        [WritableValue]
        private FileData data;
        [PropertyClassification(6, "CSV or Excel File", new string[] { "[Settings]" })]
        public FileData Data 
        {
            get { return data; }
            set
            {
                data = value;
                // A null file only refreshes the preview; fields is not re-parsed, so the previous
                // schema stays in place.
                if (data == null)
                {
                    this.RefreshPreview();
                }
                else 
                {
                    ParseFieldNames();
                    OnFieldsChanged();
                }
            }
        }

        // Current schema: null means no file contents yet, and an empty array means parsing failed
        // or found no columns.
        [WritableValue]
        private ReportFieldData[] fields;

        // Field names from the last column sync, persisted so the next change can be diffed
        // against them; null counts as no previous fields.
        [WritableValue]
        private string[] oldFieldNames;

        private void OnFieldsChanged()
        {
            if (fields == null)
            {
                // Fields not determined yet - refresh the preview instead
                this.RefreshPreview();
                return;
            }

            if (this.Report == null)
                return;

            // Example: oldFieldNames {A,B,C} and fields {A,C,D} give addedDiff {D} and
            // removedFields {B}.
            string[] addedFields = fields?.Select(x => x.Name).ToArray() ?? new string[0];
            string[] addedDiff = addedFields.Except(oldFieldNames ?? new string[0]).ToArray();
            List<string> removedFields = oldFieldNames == null ? new List<string>() : oldFieldNames.Except(addedFields).ToList();

            // When fields were removed, columns with inline fields are removed as well
            if (removedFields.Count > 0 && this.Report.Columns != null)
            {
                // Every column with an inline field is added by its FieldName, whether or not that
                // name was among the removed ones.
                var staleColumns = this.Report.Columns
                    .Where(x => x.InlineField != null)
                    .Select(x => x.FieldName)
                    .ToList();
                removedFields.AddRange(staleColumns);
            }

            // Same names as before, so the columns stay as they are and only the preview is
            // redrawn.
            if (addedDiff.Length == 0 && removedFields.Count == 0)
            {
                this.RefreshPreview();
                return;
            }

            // Recorded before the column update so the next change diffs against this schema.
            oldFieldNames = fields?.Select(x => x.Name).ToArray();

            string registrationId = InMemoryRegistration.GetRegistrationID(this.Report);

            TorveNor.Design.Report.Service.Comunication.ReportFieldInfo[] addedInfo = fields?.Where(field => addedDiff.Contains(field.Name))
                                      .Select(field => new TorveNor.Design.Report.Service.Comunication.ReportFieldInfo(new ReportFieldDataInfo(field)))
                                      .ToArray() ?? new TorveNor.Design.Report.Service.Comunication.ReportFieldInfo[] { };

            // With a live registration the report service applies the change; otherwise the
            // definition is edited in place and its configuration saved.
            if (!string.IsNullOrEmpty(registrationId))
            {
                ReportService.Instance.UpdateColumnsOnReport(UserContextHolder.GetCurrent(), registrationId, addedInfo, removedFields.ToArray());
            }
            else
            {
                if (this.Report.Columns != null)
                {
                    // ToArray takes a snapshot so that removing columns does not alter the
                    // sequence being enumerated.
                    foreach (ReportColumn reportColumn in this.Report.Columns.Where(col => removedFields.Contains(col.FieldName)).ToArray())
                    {
                        this.Report.RemoveColumn(reportColumn);
                    }
                }

                if (addedInfo.Length > 0)
                {
                    this.Report.AddColumns(addedInfo);
                }

                // Persist updated config so columns survive a reload
                if (!string.IsNullOrEmpty(this.Report.ReportContextId))
                {
                    ReportHelper.UpdateConfigurationByReportDefinition(this.Report);
                }
            }
        }

        private void RefreshPreview()
        {
            if (this.Report == null)
                return;

            //Note: the RegistrationID will be null if the ReportResultsView does not exist yet and
            //the element is being added to the 'usage preview' section of the editor
            var refreshRegistrationID = InMemoryRegistration.GetRegistrationID(this.Report);

            if (!string.IsNullOrEmpty(refreshRegistrationID))
            {
                ReportPreviewDataChanged reportPreviewDataChanged = new ReportPreviewDataChanged
                {
                    ReportContextId = refreshRegistrationID
                };

                AbstractUserContext abstractUserContext = UserContextHolder.GetCurrent();
                // Without a user context the event is addressed by registration ID alone;
                // otherwise the current account's ID is included.
                if (abstractUserContext == null)
                {
                    ClientEventsService.SendEvent(refreshRegistrationID, reportPreviewDataChanged);
                }
                else
                {
                    ClientEventsService.SendEvent(abstractUserContext.GetAccount().AccountID, refreshRegistrationID, reportPreviewDataChanged);
                }
            }
        }

        // Defaults to true: the first line supplies field names and GetData skips it.
        [WritableValue]
        private bool firstRowIsFieldNames = true;
        [PropertyClassification(2, "First Row Is Field Names", new string[] { "[Settings]" })]
        public bool FirstRowIsFieldNames
        {
            get { return firstRowIsFieldNames; }
            set
            {
                firstRowIsFieldNames = value;
                ParseFieldNames();
                OnFieldsChanged();
            }
        }

        [WritableValue]
        private CSVSeparator separator;
        [PropertyClassification(4, "Separator", new string[] { "[Settings]" })]
        public CSVSeparator Separator
        {
            get { return separator; }
            set
            {
                // Separator, worksheet and file type changes re-parse fields and re-sync
                // report columns.
                separator = value;
                ParseFieldNames();
                OnFieldsChanged();
            }
        }

        [WritableValue]
        private int worksheetIndex;
        [PropertyClassification(5, "Worksheet Index", new string[] { "[Settings]" })]
        public int WorksheetIndex
        {
            get { return worksheetIndex; }
            set
            {
                worksheetIndex = value;
                ParseFieldNames();
                OnFieldsChanged();
            }
        }

        [WritableValue]
        private CsvFileType dataFormat = CsvFileType.AutoSelect;
        [PropertyClassification(1, "File Type", new string[] { "[Settings]" })]
        public CsvFileType DataFormat
        {
            get { return dataFormat; }
            set
            {
                dataFormat = value;
                ParseFieldNames();
                OnFieldsChanged();
            }
        }

        // Only read by GetData; changing it neither re-parses fields nor syncs columns.
        [WritableValue]
        private bool ignoreEmptyRows = false;
        [PropertyClassification(3, "Ignore Empty Rows", new string[] { "[Settings]" })]
        public bool IgnoreEmptyRows
        {
            get { return ignoreEmptyRows; }
            set { ignoreEmptyRows = value; }
        }

        // Applies only when the definition has no filters; GetData reads every row and does not
        // use its filters argument.
        public override bool Applies(ReportDefinition definition)
        {
            return ArrayUtilities.IsEmpty(definition.Filters);
        }

        // Builds one column per report field, then converts each file line after the optional
        // header into a row whose values are typed by the field's DataType.
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            DataTable returnMe = new DataTable("data");

            ReportFieldData[] fields = this.ReportFields;
            foreach (var field in fields)
            {
                // Field types for which IsNullable() is true get string columns.
                Type fieldType = field.DataType.IsNullable() ? typeof(string) : field.DataType;
                returnMe.Columns.Add(new DataColumn(field.Name, fieldType));
            }

            // No data means no preview rows no matter what
            if (data == null || (firstRowIsFieldNames && fields != null && fields.Length == 0))
            {
                return returnMe;
            }

            int lineIndex = 0;
            if (firstRowIsFieldNames)
            {
                lineIndex++;
            }

            int lineCount = ExcelUtility.GetLineCount(data, dataFormat, false, worksheetIndex, separator);

            for (; lineIndex < lineCount; lineIndex++)
            {
                DynamicDataRow currentDataRow = new DynamicDataRow(data, dataFormat, lineIndex, separator, firstRowIsFieldNames, worksheetIndex);

                if (!ignoreEmptyRows || DataRowHasValues(currentDataRow))
                {
                    DataRow newRow = returnMe.NewRow();
                    // Cells are taken by position, one per report field, so values[i] pairs with
                    // ReportFields[i].
                    var values = currentDataRow.GetCellsByFieldLength(ReportFields.Length, false);
                    for (int i = 0; i < ReportFields.Length; i++)
                    {
                        var field = ReportFields[i];
                        // Missing cells become DBNull; otherwise the value accessor matches the
                        // field type, with text as the fallback.
                        if (!values[i].HasValue)
                        {
                            newRow[field.Name] = System.DBNull.Value;
                        }
                        else if (field.DataType == typeof(DateTime))
                        {
                            newRow[field.Name] = values[i].DateValue;
                        }
                        else if (field.DataType.IsNumeric())
                        {
                            newRow[field.Name] = values[i].NumberValue;
                        }
                        else if (field.DataType == typeof(bool))
                        {
                            newRow[field.Name] = values[i].BooleanValue;
                        }
                        else
                        {
                            newRow[field.Name] = values[i].TextValue;
                        }
                    }

                    returnMe.Rows.Add(newRow);
                }
            }

            return returnMe;
        }

        // A null row counts as empty; otherwise a row is non-empty when any of Field01 to Field10
        // has a value, and cells past the tenth are not checked.
        private bool DataRowHasValues(DynamicDataRow ddr)
        {
            if (ddr == null)
                return false;

            return ddr.Field01.HasValue || ddr.Field02.HasValue || ddr.Field03.HasValue || ddr.Field04.HasValue || ddr.Field05.HasValue || ddr.Field06.HasValue ||
                    ddr.Field07.HasValue || ddr.Field08.HasValue || ddr.Field09.HasValue || ddr.Field10.HasValue;
        }

        // Returns the cached schema, or parses it on demand when it is null and a file exists; any
        // failure yields an empty array instead of an exception.
        public override ReportFieldData[] ReportFields
        {
            get
            {
                if (fields != null)
                    return fields;

                if (data == null)
                    return new ReportFieldData[0];

                try
                {
                    // The fields being null likely means the schema is dirty.
                    // Try to recompute, but fall back on the original defs if it throws
                    // Useful during design-time, when something changes and the schema hasn't been refreshed properly yet
                    ParseFieldNames();

                    // ParseFieldNames leaves fields null when the file has no contents, hence the
                    // fallback.
                    return fields ?? new ReportFieldData[0];
                }
                catch (Exception) { }

                return new ReportFieldData[0];
            }
        }

        // Rebuilds fields from the file's column descriptions, giving each field the table name
        // data plus the detected column name and type.
        private void ParseFieldNames()
        {
            try
            {
                // No data? Clear out the fields (until there's a valid file selected)
                if (data?.Contents == null || data.Contents.Length == 0)
                {
                    fields = null;
                    return;
                }

                // Uses the current file type, header flag, separator and worksheet, so setters
                // must assign their field before calling this.
                ExcelUtility.ColumnDescription[] columns = ExcelUtility.GetColumnDescriptions(data, this.dataFormat, this.firstRowIsFieldNames, this.separator, worksheetIndex);

                // Generate their field data
                var fieldDataList = new List<ReportFieldData>();
                foreach (var column in columns)
                {
                    fieldDataList.Add(new ReportFieldData("data", column.ColumnName, column.ColumnType));
                }

                fields = fieldDataList.ToArray();
            }
            catch (Exception ex)
            {
                // Errors are logged at debug level and leave an empty schema, which
                // OnFieldsChanged treats as every previous field being removed.
                Log log = new Log("ReportEngine");
                log.Debug(ex.ToString());
                fields = new ReportFieldData[0];
            }
        }
    }
}
