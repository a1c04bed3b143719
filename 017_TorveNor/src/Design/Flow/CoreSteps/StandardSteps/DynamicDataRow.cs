using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.Data.Import;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// A row of named cells whose names are only known at run time: a line of a CSV or Excel file,
    /// a row of a query result or of a report.
    /// </summary>
    [DataContract]
    [Writable]
    public class DynamicDataRow
    {
        [WritableValue]
        private DataPair[] cells = new DataPair[0];

        public DynamicDataRow()
        {
        }

        public DynamicDataRow(params DataPair[] data)
        {
            this.cells = data ?? new DataPair[0];
        }

        /// <summary>
        /// A row of a data table; a database null becomes no value.
        /// </summary>
        public DynamicDataRow(System.Data.DataRow row)
        {
            this.cells = row.Table.Columns.Cast<System.Data.DataColumn>()
                .Select(c => new DataPair(c.ColumnName, row[c] is DBNull ? null : row[c]))
                .ToArray();
        }

        /// <summary>
        /// Line lineIndex of a CSV or Excel file. The cells are named after the first line when it
        /// holds the field names, else by their position ("0", "1", ...).
        /// </summary>
        public DynamicDataRow(FileData data, CsvFileType fileType, int lineIndex, CSVSeparator separator, bool firstRowIsFieldNames, int? worksheetIndex)
        {
            if (fileType == CsvFileType.AutoSelect)
                fileType = ExcelUtility.ResolveCsvFileTypeAutoSelect(data.FileType);

            string[] values = ReadLine(data, fileType, lineIndex, separator, worksheetIndex);
            string[] names = firstRowIsFieldNames ? ReadLine(data, fileType, 0, separator, worksheetIndex) : new string[0];

            var pairs = new List<DataPair>();
            for (int i = 0; i < values.Length; i++)
            {
                string name = i < names.Length && !string.IsNullOrEmpty(names[i]) ? names[i] : i.ToString();
                pairs.Add(new DataPair(name, values[i]));
            }
            this.cells = pairs.ToArray();
            this.Row = lineIndex;
        }

        private static string[] ReadLine(FileData data, CsvFileType fileType, int lineIndex, CSVSeparator separator, int? worksheetIndex)
        {
            if (fileType == CsvFileType.Csv)
            {
                // Read like the CSV steps: the file as UTF-8, lines split with '"' as the quote
                // character.
                string[] lines = CSVParser.SplitLines(Encoding.UTF8.GetString(data.Contents).TrimStart('\uFEFF'), '"', false);
                if (lineIndex < 0 || lineIndex >= lines.Length)
                    return new string[0];
                return ExcelUtility.SplitCsvRow(lines[lineIndex], separator);
            }
            return ExcelUtility.GetRowAsArray(data, fileType, lineIndex, false, true, worksheetIndex ?? 0);
        }

        /// <summary>
        /// The line of the file the row was read from.
        /// </summary>
        [DataMember]
        [WritableValue]
        public int Row { get; set; }

        [DataMember]
        public DataPair[] Cells
        {
            get { return cells; }
            set { cells = value ?? new DataPair[0]; }
        }

        public DataPair[] GetDataPairs()
        {
            return cells;
        }

        public string[] GetNames()
        {
            return cells.Select(c => c.Name).ToArray();
        }

        public CellValue[] GetCells()
        {
            return cells.Select(c => new CellValue(c.OutputValue)).ToArray();
        }

        /// <summary>
        /// The cell of that name; a cell with no value when there is none.
        /// </summary>
        public CellValue GetByName(string name)
        {
            DataPair pair = cells.FirstOrDefault(c => c.Name == name);
            return new CellValue(pair == null ? null : pair.OutputValue);
        }

        /// <summary>
        /// The cell at the position (from 0); a cell with no value past the end of the row.
        /// </summary>
        public CellValue VerifyField(int position)
        {
            if (position < 0 || position >= cells.Length)
                return new CellValue(null);
            return new CellValue(cells[position].OutputValue);
        }

        /// <summary>
        /// Exactly length cells: the row cut or filled up with cells that have no value. With
        /// throwOnMissing a row shorter than length is an error.
        /// </summary>
        public CellValue[] GetCellsByFieldLength(int length, bool throwOnMissing)
        {
            if (throwOnMissing && cells.Length < length)
                throw new InvalidOperationException(string.Format("Row {0} has {1} cells, {2} expected.", Row, cells.Length, length));
            return Enumerable.Range(0, length).Select(VerifyField).ToArray();
        }

        public CellValue Field01 { get { return VerifyField(0); } }
        public CellValue Field02 { get { return VerifyField(1); } }
        public CellValue Field03 { get { return VerifyField(2); } }
        public CellValue Field04 { get { return VerifyField(3); } }
        public CellValue Field05 { get { return VerifyField(4); } }
        public CellValue Field06 { get { return VerifyField(5); } }
        public CellValue Field07 { get { return VerifyField(6); } }
        public CellValue Field08 { get { return VerifyField(7); } }
        public CellValue Field09 { get { return VerifyField(8); } }
        public CellValue Field10 { get { return VerifyField(9); } }
    }
}
