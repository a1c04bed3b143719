using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.Data.Import;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Builds data structures from CSV and Excel files, a text member per column, and reads and
    /// writes such files as arrays of the structure's type. The members follow the columns in
    /// their display order.
    /// </summary>
    public static class CsvDataStructureHelper
    {
        /// <summary>
        /// The stored structure of that full name: a database stored one or a flow structure.
        /// </summary>
        public static ICsvDataStructure FetchCsvDataStructure(bool databaseStored, string dataTypeFullName)
        {
            if (databaseStored)
                return new ORM<CsvDatabaseStoredDataStructure>().Fetch(dataTypeFullName);
            return new ORM<CsvDataStructure>().Fetch(dataTypeFullName);
        }

        /// <summary>
        /// Builds and stores the structure of the file: its members are named after the first
        /// row's titles when it holds the field names, else "Field1", "Field2", ... The structure
        /// keeps the file and its reading settings. An existing structure of the name is replaced.
        /// </summary>
        public static ICsvDataStructure GenerateTypeFromFile(string name, string nameSpace, string folderId, bool databaseStored, FileData file,
            CsvFileType fileType, bool firstRowIsFieldNames, bool ignoreEmptyRows, CSVSeparator separator, int? worksheetIndex, string originalFullName)
        {
            if (file == null || file.Contents == null || file.Contents.Length == 0)
                throw new BusinessRuleException("CSV data is not specified");
            if (fileType == CsvFileType.AutoSelect)
                fileType = ExcelUtility.ResolveCsvFileTypeAutoSelect(file.FileType);

            List<string[]> rows = ReadRows(file, fileType, separator, worksheetIndex);
            string[] titles = rows.Count > 0 ? rows[0] : new string[0];

            ICsvDataStructure structure = databaseStored ? (ICsvDataStructure)new CsvDatabaseStoredDataStructure() : new CsvDataStructure();
            structure.DataTypeName = StringUtils.StripInvalidCharactersFromLanguageName(name);
            structure.DataTypeNameSpace = nameSpace;
            structure.EntityName = name;
            structure.EntityFolderID = folderId;
            structure.CsvData = file.Contents;
            structure.FileType = fileType;
            structure.Separator = separator;
            structure.WorksheetIndex = worksheetIndex;
            structure.HasTitles = firstRowIsFieldNames;
            structure.IgnoreEmptyRows = ignoreEmptyRows;

            List<DefinedDataTypeDataMember> members = new List<DefinedDataTypeDataMember>();
            List<OriginalNamePair> originalNames = new List<OriginalNamePair>();
            HashSet<string> usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < titles.Length; i++)
            {
                string title = firstRowIsFieldNames ? titles[i] : null;
                string memberName = StringUtils.StripInvalidCharactersFromLanguageName(title ?? string.Empty);
                if (string.IsNullOrEmpty(memberName) || char.IsDigit(memberName[0]))
                    memberName = "Field" + (i + 1).ToString(CultureInfo.InvariantCulture);
                string uniqueName = memberName;
                for (int n = 2; usedNames.Contains(uniqueName); n++)
                    uniqueName = memberName + n.ToString(CultureInfo.InvariantCulture);
                usedNames.Add(uniqueName);

                members.Add(new DefinedDataTypeDataMember
                {
                    RelationshipName = uniqueName,
                    RelatedToDataType = typeof(string).FullName,
                    IsList = false,
                    AllowNull = true,
                    DisplayOrder = i
                });
                originalNames.Add(new OriginalNamePair { PropertyName = uniqueName, OriginalName = title ?? uniqueName });
            }
            structure.Children = members.ToArray();
            structure.OriginalFieldNames = originalNames.ToArray();

            DataStructureService.AddOrUpdateDataStructure((DefinedDataStructure)structure);
            return structure;
        }

        /// <summary>
        /// The rows of the file as objects of the structure's type, a column per member in display
        /// order; values are converted to the members' types.
        /// </summary>
        public static Array DeserializeFromFile(ICsvDataStructure structure, FileData file, CsvFileType fileType, bool skipFirstRow, bool ignoreEmptyRows, CSVSeparator separator, int? worksheetIndex)
        {
            Type type = GetStructureType(structure);
            if (fileType == CsvFileType.AutoSelect)
                fileType = ExcelUtility.ResolveCsvFileTypeAutoSelect(file.FileType);

            PropertyInfo[] properties = GetMemberProperties(structure, type);
            List<object> objects = new List<object>();
            List<string[]> rows = ReadRows(file, fileType, separator, worksheetIndex);
            for (int r = skipFirstRow ? 1 : 0; r < rows.Count; r++)
            {
                string[] row = rows[r];
                if (ignoreEmptyRows && row.All(string.IsNullOrEmpty))
                    continue;

                object item = Activator.CreateInstance(type);
                for (int c = 0; c < properties.Length && c < row.Length; c++)
                {
                    if (properties[c] == null || string.IsNullOrEmpty(row[c]))
                        continue;
                    properties[c].SetValue(item, TypeUtilities.ChangeType(row[c], properties[c].PropertyType));
                }
                objects.Add(item);
            }

            Array result = Array.CreateInstance(type, objects.Count);
            for (int i = 0; i < objects.Count; i++)
                result.SetValue(objects[i], i);
            return result;
        }

        /// <summary>
        /// A file of the objects, a row per object and a column per member in display order, with
        /// the original column names as the first row when field names are included.
        /// </summary>
        public static FileData SerializeToFile(object[] objects, ICsvDataStructure structure, string fileName, CsvFileType fileType, CSVSeparator separator, bool includeFieldNames)
        {
            Type type = GetStructureType(structure);
            DefinedDataTypeDataMember[] members = GetOrderedMembers(structure);
            PropertyInfo[] properties = GetMemberProperties(structure, type);

            // Excel files are built from comma separated text.
            string delimiter = fileType == CsvFileType.Csv ? ExcelUtility.SeparatorToString(separator) : ",";
            StringBuilder text = new StringBuilder();
            if (includeFieldNames)
            {
                text.AppendLine(string.Join(delimiter, members.Select(m => Escape(GetOriginalName(structure, m.RelationshipName), delimiter))));
            }
            foreach (object item in objects ?? new object[0])
            {
                text.AppendLine(string.Join(delimiter, properties.Select(p =>
                    Escape(item == null || p == null ? string.Empty : Convert.ToString(p.GetValue(item), CultureInfo.InvariantCulture), delimiter))));
            }

            FileData csvFile = new FileData(fileName, Encoding.UTF8.GetBytes(text.ToString()));
            if (fileType == CsvFileType.Csv)
                return csvFile;

            FileData excelFile = ExcelUtility.ConvertCsvToExcel(csvFile, fileType, false, false);
            excelFile.FileName = fileName;
            return excelFile;
        }

        private static Type GetStructureType(ICsvDataStructure structure)
        {
            if (structure == null)
                throw new ArgumentNullException("structure");
            Type type = TypeUtilities.FindTypeByFullName(structure.DataTypeFullName, true);
            if (type == null)
                throw new LoggedException(string.Format("Type {0} not found", structure.DataTypeFullName));
            return type;
        }

        private static DefinedDataTypeDataMember[] GetOrderedMembers(ICsvDataStructure structure)
        {
            return (structure.Children ?? new DefinedDataTypeDataMember[0]).OrderBy(m => m.DisplayOrder).ToArray();
        }

        private static PropertyInfo[] GetMemberProperties(ICsvDataStructure structure, Type type)
        {
            return GetOrderedMembers(structure).Select(m => type.GetProperty(m.RelationshipName)).ToArray();
        }

        private static string GetOriginalName(ICsvDataStructure structure, string propertyName)
        {
            OriginalNamePair pair = (structure.OriginalFieldNames ?? new OriginalNamePair[0]).FirstOrDefault(p => p.PropertyName == propertyName);
            return pair?.OriginalName ?? propertyName;
        }

        /// <summary>
        /// Values holding the delimiter, a quote or a line break are quoted, their quotes doubled.
        /// </summary>
        private static string Escape(string value, string delimiter)
        {
            if (value == null)
                return string.Empty;
            if (value.Contains(delimiter) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }

        /// <summary>
        /// The cells of every row of the file: CSV files as UTF-8 text split on the separator,
        /// Excel files from the given worksheet.
        /// </summary>
        private static List<string[]> ReadRows(FileData file, CsvFileType fileType, CSVSeparator separator, int? worksheetIndex)
        {
            List<string[]> rows = new List<string[]>();
            if (fileType == CsvFileType.Csv || fileType == CsvFileType.Empty)
            {
                foreach (string line in CSVParser.SplitLines(Encoding.UTF8.GetString(file.Contents).TrimStart('\uFEFF'), '"', false))
                    rows.Add(ExcelUtility.SplitCsvRow(line, separator));
                return rows;
            }

            int count = ExcelUtility.GetLineCount(file, fileType, false, worksheetIndex, separator);
            for (int i = 0; i < count; i++)
                rows.Add(ExcelUtility.GetRowAsArray(file, fileType, i, false, true, worksheetIndex ?? 0));
            return rows;
        }
    }
}
