/*
 * Shows a CSV or Excel file as editable pages of rows and writes the edits back into a file. A
 * file set through SetValue, ServerData, server state or GetRowsFromFile is decoded once into the
 * cached text stringData. That text is split into the raw records held in lines, and column names
 * are taken from it into headers. The ClientData getter sends one page of parsed rows, the column
 * names and a row count. The ClientData setter hands edited rows to UpdateData, which splices them
 * into lines as new CSV records. GetValue and GetFile then rebuild the whole text from lines and
 * encode it back into CSVFile.
 */
using CSVModifier.HelperClass;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Excel;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Welnotec.Components
{
    public class SilverCSVEditor : DataContentBase<object, FileData>, IControlDataToClientDataConverter
    {
        #region Properties
        /// <summary>
        /// One-based page served by the ClientData getter; only UpdatePageIndex and GetRowsFromFile
        /// change it.
        /// </summary>
        private int pageIndex = 1;
        private int rowsPerPage = 1000;
        /// <summary>
        /// Cache of the decoded file text; an empty value makes CSVFileAsString decode the file
        /// again.
        /// </summary>
        string stringData = string.Empty;

        /// <summary>
        /// One raw CSV record per entry, still quoted. When ShowHeaders is true, entry 0 is the
        /// header record, and it is written back with the data.
        /// </summary>
        private List<string> lines = new List<string>();
        /// <summary>
        /// Column names; GetRows keeps only the column positions that have an entry here.
        /// </summary>
        private List<string> headers = new List<string>();
        private List<CSVEditorRow> Rows = new List<CSVEditorRow>();
        #region Designer props

        private bool showHeaders;
        [WritableValue, PropertyClassification(0, "First Row is Header", new string[] { "Header" })]
        public bool ShowHeaders
        {
            get { return showHeaders; }
            set
            {
                showHeaders = value;
                OnPropertyChanged("ShowHeaders");
            }
        }
        private int expectedColumns;
        [WritableValue, PropertyClassification(0, "Columns Expected", new string[] { "Validation" }), ClientOption]
        public int ColumnsExpected
        {
            get { return expectedColumns; }
            set
            {
                expectedColumns = value;
                OnPropertyChanged("ColumnsExpected");
            }
        }

        private bool readOnly;
        [ClientOption, WritableValue, PropertyClassification(10, "Info Only", new string[] { "Data" })]
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                OnPropertyChanged("ReadOnly");
            }
        }

        /// <summary>
        /// Which file is shown in the designer depends on StaticInput; ReadFromDefaultValue below
        /// also requires StaticInput before this value is used.
        /// </summary>
        [WritableValue, PropertyClassification(2, "CSV File", new string[] { "Data" }), PropertyHiddenByValueComparable("StaticInput", false, ComparisonType.Equals)]
        public override FileData DefaultValue
        {
            get { return base.DefaultValue; }
            set { base.DefaultValue = value; }
        }
        [PropertyHidden]
        public List<ColumnValidator> ColValidators
        {
            get; set;
        }
        private string cssClass;
        [ClientOption, WritableValue, PropertyClassification(-5, "Css Class", new string[]
       {
            "View"
       })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the file from the edited lines first, so the value returned includes every edit
        /// made through UpdateData.
        /// </summary>
        protected override FileData GetValue()
        {
            UpdateCSVFile();
            return CSVFile;
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Validators are stored under the key ColumnsValidators and default to an empty list
            // when that key is absent.
            ColValidators = stream.GetValue<List<ColumnValidator>>("ColumnsValidators", new List<ColumnValidator>());
        }

        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get
            {
                return false;
            }
        }

        [WritableValue, ClientOption, PropertyClassification(3, "Rows Per Page", new string[] { "Data" })]
        public int RowsPerPage
        {
            get
            {
                return rowsPerPage;
            }

            set
            {
                this.rowsPerPage = value;
                this.OnPropertyChanged("RowsPerPage");
            }
        }

        [PropertyHidden]
        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new FormTriggerType[] { FormTriggerType.ValueChanged };
            }

        }

        /// <summary>
        /// A reference-path file is turned into its server value first; if that result is not a
        /// FileData, CSVFile becomes null and no lines are loaded. All caches are cleared before
        /// reparsing. The method always returns false.
        /// </summary>
        protected override bool SetValue(FileData value)
        {
            if (value is FileDataWithReferencePath)
            {
                CSVFile = (value as FileDataWithReferencePath).ConvertToServerValue() as FileData;
            }
            else
            {
                CSVFile = value;
            }

            lines.Clear();
            headers.Clear();
            stringData = string.Empty;
            if (CSVFile != null)
                SetLinesAndHeader();
            return false;
        }
        /// <summary>
        /// Only acts when this component's DataName is among the names being reset.
        /// </summary>
        public override void ResetControlValues(string[] dataNames)
        {
            if (dataNames.Contains(DataName))
            {
                CSVFile = null;
                lines.Clear();
                headers.Clear();
                stringData = string.Empty;
            }
        }

        /// <summary>
        /// The default value is used only when the base allows it and StaticInput is also true.
        /// </summary>
        public override bool ReadFromDefaultValue { get { return base.ReadFromDefaultValue && StaticInput; } }

        private FileData CSVFile { get; set; }

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                // Keyed by DataName, which matches the key the setter looks for.
                return new Dictionary<string, object>()
            {
                { DataName, CSVFile}
            };
            }
            set
            {
                // A dictionary without DataName leaves the current file and lines untouched.
                if (value != null && value.ContainsKey(DataName))
                {
                    stringData = string.Empty;
                    SetValue(value[DataName] as FileData);
                }
            }
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                // The keys are ComponentId plus _rows, _columns and _totalRows. The total is
                // lines.Count - 1: 11 records give 10, and no records give -1.
                return new DataPair[]
                {
                    new DataPair(this.ComponentId.ToString()+"_rows",GetSerializedRows(GetRows(pageIndex))),
                    new DataPair(this.ComponentId.ToString()+"_columns",GetColumnNames()),
                    new DataPair(this.ComponentId.ToString()+"_totalRows",lines.Count -1)
                };
            }
            set
            {
                if (value != null)
                {
                    // The edited rows arrive under ComponentId itself and the page under
                    // page_index_ plus ComponentId; nothing is applied unless both are present.
                    var data = value.FirstOrDefault(t => t.Name == this.ComponentId.ToString());
                    var page_index = value.FirstOrDefault(t => t.Name == "page_index_" + this.ComponentId);
                    if (data != null && page_index != null)
                    {
                        int index = 0;
                        // An unparsable page index leaves 0, and that value is passed on to
                        // UpdateData.
                        int.TryParse(page_index.OutputValue?.ToString(), out index);
                        // A null row payload becomes an empty array, so the page's lines are
                        // removed and nothing is inserted.
                        UpdateData(((object[])data.OutputValue)?.Cast<CSVEditorRow>().ToArray() ?? new CSVEditorRow[] { }, index);

                    }

                }
            }
        }

        public DataPair[] GetServerStateData()
        {
            // Keyed by ComponentId, the key SetServerStateData reads back.
            return new DataPair[]
            {
            new DataPair((this.ComponentId),CSVFile)
            };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                SetValue(serverStateData[this.ComponentId] as FileData);
            }
        }

        private ExcelFileType GetFileType()
        {
            // Any other FileType string, or a missing file, is treated as CSV.
            ExcelFileType fileType = ExcelFileType.Csv;
            if (CSVFile != null)
            {
                switch (CSVFile.FileType)
                {
                    case "csv":
                        fileType = ExcelFileType.Csv;
                        break;
                    case "excel_xls":
                        fileType = ExcelFileType.Excel_xls;
                        break;
                    case "xlsx":
                        fileType = ExcelFileType.Excel_xlsx;
                        break;
                }
            }
            return fileType;
        }

        private string CSVFileAsString
        {
            get
            {

                // An empty cached string is decoded again on each access, including when the file
                // itself decodes to empty text.
                if (string.IsNullOrEmpty(stringData))
                {
                    if (CSVFile != null && CSVFile.Contents != null)
                    {
                        var fileType = GetFileType();
                        // CSV bytes are read as UTF-8; the two Excel types are converted to CSV
                        // text by ExcelService.
                        if (fileType == ExcelFileType.Csv)
                        {
                            stringData = Encoding.UTF8.GetString(CSVFile.Contents, 0, CSVFile.Contents.Length);
                        }
                        else
                        {
                            stringData = ExcelService.Instance.ExcelToCsv(UserContextHolder.GetCurrent(), CSVFile.Contents, fileType);

                        }
                    }
                }
                return stringData;
            }

        }

        private ICollection<string> GetLinesFromCsvFile()
        {
            // Splits on line breaks outside quoted values and keeps blank rows.
            return TorveNor.Design.Flow.CoreSteps.Data.Import.CSVParser.SplitLines(CSVFileAsString, '"');
        }

        /// <summary>
        /// Each match is one field that begins at the line start or after a comma. The group named
        /// value holds the field text, without the outer quotes for quoted fields. Trailing empty
        /// fields still match: "a," yields "a" and "".
        /// </summary>
        static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(?<=,|^)((?:\"\"(?<value>)\"\")|(?:\")(?<value>([^\"]*((\"\")|(\"\".*\"\")?))*)|(?:\")(?<value>([^\"]*((\"\")|(\"\".*\"\")?))*)(?:\")|(?<value>[^,]*))");

        private IEnumerable<string> GetColumnValuesFromLine(string line)
        {
            // The line is URL-decoded before splitting, so "+" becomes a space and %-escapes are
            // decoded inside values. Each doubled quote is then collapsed to a single quote.
            line = HttpUtility.UrlDecode(line);
            return regex.Matches(line).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups["value"].Value.Replace("\"\"", "\"") );
        }

        private void SetLinesAndHeader()
        {
            lines = GetLinesFromCsvFile().ToList();
            if (lines != null && lines.Count() > 0)
            {
                // GetColumnNames reads the file text again rather than using the lines just
                // loaded.
                headers = GetColumnNames().ToList();
            }
        }

        public CSVEditorRow[] GetRows(int pageIndex)
        {
            if (lines.Count > 0)
            {
                // Example: RowsPerPage 1000 with ShowHeaders true; page 2 covers indices 1001 to
                // 2000, and the end is clipped to lines.Count. The header offset keeps record 0
                // off every page.
                int startIndex = (pageIndex - 1) * this.RowsPerPage + (ShowHeaders ? 1 : 0);
                int endIndex = (pageIndex) * this.RowsPerPage + (ShowHeaders ? 1 : 0);
                if (endIndex > lines.Count)
                    endIndex = lines.Count;
                List<CSVEditorRow> rows = new List<CSVEditorRow>();
                for (int i = startIndex; i < endIndex; i++)
                {
                    var columnValues = GetColumnValuesFromLine(lines[i]).ToArray();
                    var rowDataList = new List<DataPair>();
                    for (int j = 0; j < columnValues.Length; j++)
                    {
                        // Values in positions beyond the header count are dropped; DataPair names
                        // are column positions, not header names.
                        if (headers.ElementAtOrDefault(j) != null)
                            rowDataList.Add(new DataPair(j.ToString(), columnValues[j]));
                    }
                    rows.Add(new CSVEditorRow(rowDataList.ToArray()));

                }
                return rows.ToArray();
            }
            return new CSVEditorRow[] { };
        }

        private CSVEditorRow[] GetAllRows()
        {
            List<CSVEditorRow> rows = new List<CSVEditorRow>();
            foreach (var line in lines)
            {
                // Every record is included, the header record too. Pairs are named by header,
                // falling back to the position when the record has more fields than there are
                // headers.
                var dataPairs = GetColumnValuesFromLine(line).ToArray().Select((row, index) =>
                {
                    return new DataPair(headers.ElementAtOrDefault(index) ?? index.ToString(), row);
                }).ToArray();
                rows.Add(new CSVEditorRow(dataPairs));
            }
            return rows.ToArray();
        }
        public void UpdatePageIndex (int pageIndex)
        {
            // Only changes which page the ClientData getter serializes next; lines are not
            // touched.
            this.pageIndex = pageIndex;
        }

        public string GetSerializedRows(CSVEditorRow[] rows)
        {
            return JsonConvert.SerializeObject(rows);
        }

        private string[] GetColumnNames()
        {
            // Reads the file text, not the edited lines, so the names follow the loaded file even
            // after edits.
            List<string> lines = GetLinesFromCsvFile().ToList();
            var columnNames = new List<string>();
            if (lines != null && lines.Count() > 0)
            {
                if (ShowHeaders)
                {
                    //Get Header from the CSV File
                    var firstLine = lines.First();
                    columnNames = GetColumnValuesFromLine(firstLine).ToList();
                }
                else
                {
                    //Get Total Column Count and supply 1,2,3,..
                    for (int i = 0; i < lines[0].Split(',').Count(); i++)
                    {
                        columnNames.Add(i.ToString());
                    }
                }
            }
            return columnNames.ToArray();
        }
        //Format Data for CSV File
        private string ParseDataAndCreateCSV()
        {
            StringBuilder finalString = new StringBuilder();
            List<CSVEditorRow> rows = new List<CSVEditorRow>(GetAllRows());
            if (rows != null)
            {
                for (int i = 0; i < rows.Count(); i++)
                {
                    CSVEditorRow csvRow = rows[i];
                    int count = 0;
                    foreach (var col in csvRow.Data)
                    {
                        string value = (col.OutputValue as string);
                        bool wrapped = false;
                        // A null value writes an empty field.
                        if (value != null)
                        {
                            // A value is wrapped when it contains a comma, or when it both starts
                            // and ends with a quote. Every inner quote is doubled: a,b becomes
                            // "a,b", and "x" becomes """x""".
                            if (value.Contains(",") || value.StartsWith("\"") && value.EndsWith("\""))
                            {
                                wrapped = true;
                                finalString.Append('"');
                            }

                            foreach (var ch in value)
                            {
                                if (ch == '"')
                                    finalString.Append('"');

                                finalString.Append(ch);
                            }
                        }

                        if (wrapped)
                            finalString.Append('"');

                        if (count != csvRow.Data.Count() - 1)
                        {
                            //Add comma seperator after each column value
                            finalString.Append(",");
                        }
                        count++;

                    }
                    // Records are separated by the platform newline, with none after the last
                    // record.
                    if (i != rows.Count() - 1)
                    {
                        //Add new line after each row
                        finalString.AppendLine();
                    }
                }
            }
            return finalString.ToString();
        }

        private void UpdateCSVFile()
        {
            string csvData = ParseDataAndCreateCSV();
            byte[] contents;
            var fileType = GetFileType();
            if (fileType != ExcelFileType.Csv)
            {
                // write Excel  file bytes
                contents = ExcelService.Instance.CSVToExcel(UserContextHolder.GetCurrent(), csvData, fileType);
            }
            else
            {
                // write CSV  file bytes
                contents = Encoding.UTF8.GetBytes(csvData);
            }
            // if previous CSVFile isn't exist, then we would create a new one
            if (CSVFile != null && fileType == ExcelFileType.Csv)
            {
                CSVFile.Contents = contents;
            }
            else
            {
                CSVFile = new FileData("CsvFile.csv", contents);
            }

            // Clearing the cache makes the next read decode the new contents.
            stringData = string.Empty;

        }

        public FileData GetFile()
        {
            // Same rebuild as GetValue, so the file returned reflects all edits.
            UpdateCSVFile();
            return CSVFile;
        }

        /// <summary>
        /// Replaces the lines for one page with the client's edited rows. Values containing a
        /// comma, a quote or a line break are quoted here, with inner quotes doubled.
        /// </summary>
        public void UpdateData(CSVEditorRow[] rows, int pageIndex)
        {

            // Uses the same page arithmetic as GetRows: with 1000 rows per page and ShowHeaders
            // true, page 1 replaces indices 1 to 1000. The number of rows inserted may differ from
            // the number removed, which shifts later pages.
            int startindex = (pageIndex - 1) * RowsPerPage + (ShowHeaders ? 1 : 0);
            int endIndex = startindex + rowsPerPage;
            if (endIndex > lines.Count)
                endIndex = lines.Count;
            var datarows = rows.Select(t => string.Join(",", t.Data.Select(
                pair =>
                {
                    // Each value goes through StringUtils with comma as the separator before the
                    // record is joined; a null value is passed on as null.
                    return StringUtils.EscapeCsvQuotesAndSeparators(pair.OutputValue?.ToString(), ",");
                }
                ))).ToList();
            // A start past the end is moved to the end, so rows for a page beyond the data are
            // appended.
            if (lines.Count < startindex)
            {
                startindex = lines.Count;
            }
            lines.RemoveRange(startindex, endIndex - startindex);
            lines.InsertRange(startindex, datarows);
        }

        public string GetRowsFromFile(string fileId)
        {
            // Loads the referenced file, resets all caches and the page, and returns page 1 as
            // JSON.
            CSVFile = FileReferenceService.Instance.GetFileDataWithPath(UserContextHolder.GetCurrent(), fileId);
            (CSVFile as FileDataWithReferencePath)?.ConvertToServerValue();
            stringData = string.Empty;
            pageIndex = 1;
            SetLinesAndHeader();
            return GetSerializedRows(GetRows(1));
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[] { });

            // A missing file, missing contents or zero bytes each add one issue; the base class's
            // issues are kept, and null base issues count as none.
            if (this.CSVFile == null || CSVFile.Contents == null || CSVFile.Contents.Length == 0)
            {
                string[] properties;
                issues.Add(new ValidationIssue(this, GetRuntimeErrorMessage(out properties), properties));
            }
            return issues.ToArray();
        }

        #endregion

        public int GetAllRowsCountFromCSVFile()
        {
            var fileRows = GetLinesFromCsvFile().ToList();
            // Counts records in the file text, not in the edited lines, and always subtracts one
            // whether or not ShowHeaders is set.
            return fileRows.Count - 1;
        }

        public CSVEditorFileData GetCSVEditorFileData(string fileId)
        {
            // GetRowsFromFile must run first: it loads the file and resets the caches that the
            // count and the column names then read.
            return new CSVEditorFileData()
            {
                CSVRowsData = GetRowsFromFile(fileId),
                TotalRowCount = GetAllRowsCountFromCSVFile(),
                ColumnNames = GetColumnNames()
            };
        }

        #region IControlDataToClientDataConverter Implementation
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Routes through the ServerData setter, so a dictionary without DataName changes
            // nothing, yet true is still returned.
            ServerData = serverData;

            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return ServerData;
        }

        #endregion

        private FileData file;
    }
}
