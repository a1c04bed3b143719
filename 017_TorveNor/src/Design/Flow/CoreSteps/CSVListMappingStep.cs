/*
 * Supplies the items for a list mapping from a CSV or Excel file. Each non-empty row becomes a
 * FlowStateData keyed by column name. Every configured column exists in each item, starting as
 * null. Row cells fill it by position, under the configured names or, with a header line, under
 * the header names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// A list mapping over the rows of a CSV or Excel file given as "InputFile". Each row's cells
    /// are string values named by the columns: by the header row when FirstLineHeader is set
    /// (columns are then matched by name), otherwise by Columns in order. Empty rows are skipped.
    /// </summary>
    [Writable]
    public abstract class CSVListMappingStep : ListMappingStep
    {
        /// <summary>
        /// Used both in InputData and in the lookup in GetItems.
        /// </summary>
        public const string INPUT_FILE = "InputFile";

        [WritableValue]
        private bool firstLineHeader = true;

        [WritableValue]
        private CSVSeparator delimiter = CSVSeparator.Comma;

        [WritableValue]
        private CsvFileType fileType = CsvFileType.AutoSelect;

        [WritableValue]
        private string[] columns;

        [PropertyClassification(0, "First Line Is Header", "File")]
        public bool FirstLineHeader
        {
            get { return firstLineHeader; }
            set { firstLineHeader = value; OnPropertyChanged(nameof(FirstLineHeader)); }
        }

        [PropertyClassification(1, "CSV Delimiter", "File")]
        public CSVSeparator Delimiter
        {
            get { return delimiter; }
            set { delimiter = value; OnPropertyChanged(nameof(Delimiter)); }
        }

        [PropertyClassification(2, "File Type", "File")]
        public CsvFileType FileType
        {
            get { return fileType; }
            set { fileType = value; OnPropertyChanged(nameof(FileType)); }
        }

        /// <summary>
        /// The column names the mappings can read.
        /// </summary>
        [PropertyClassification(3, "Columns", "File")]
        public string[] Columns
        {
            get { return columns; }
            set { columns = value; OnPropertyChanged(nameof(Columns)); }
        }

        public override DataDescription[] InputData
        {
            get { return new DataDescription[] { new DataDescription(new QuameVex(typeof(FileData)), INPUT_FILE) }; }
        }

        /// <summary>
        /// Each distinct non-blank column name becomes a string input the mappings can read;
        /// repeated names give one input.
        /// </summary>
        public override DataDescription[] GetCustomInputData(DataDescriptionType descriptionType)
        {
            return (Columns ?? new string[0])
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct()
                .Select(name => new DataDescription(typeof(string), name))
                .ToArray();
        }

        protected override IEnumerable<FlowStateData> GetItems(StepStartData data)
        {
            FileData file = data.Data.ContainsKey(INPUT_FILE) ? data.Data[INPUT_FILE] as FileData : null;
            // An empty or missing file throws rather than giving no items.
            if (file?.Contents == null || file.Contents.Length == 0)
                throw new LoggedException("Input file is empty");

            ExcelUtility.RowData[] rows = ExcelUtility.GetRowsFromFile(file, FileType, true, Delimiter);
            // Trimmed configured names seed every item, so short rows and header lines that lack a
            // name still expose the key as null.
            string[] configured = (Columns ?? new string[0]).Select(name => name?.Trim()).ToArray();
            string[] names = configured;
            int start = 0;
            // Without rows the configured names stay in use and nothing is produced.
            if (FirstLineHeader && rows.Length > 0)
            {
                names = (rows[0].Cells ?? new string[0]).Select(name => name?.Trim()).ToArray();
                start = 1;
            }

            List<FlowStateData> items = new List<FlowStateData>();
            for (int i = start; i < rows.Length; i++)
            {
                string[] cells = rows[i].Cells ?? new string[0];
                // A row whose cells are all null or empty, or which has no cells, is skipped.
                if (cells.All(string.IsNullOrEmpty))
                    continue;
                FlowStateData item = new FlowStateData();
                foreach (string name in configured.Where(name => !string.IsNullOrEmpty(name)))
                    item[name] = null;
                // Cells past the last name are ignored: 3 names and 5 cells fill 3 keys. A
                // repeated header name keeps the later cell's value, and header names absent from
                // Columns are still added.
                for (int column = 0; column < cells.Length && column < names.Length; column++)
                {
                    if (!string.IsNullOrEmpty(names[column]))
                        item[names[column]] = cells[column];
                }
                items.Add(item);
            }
            return items;
        }
    }
}
