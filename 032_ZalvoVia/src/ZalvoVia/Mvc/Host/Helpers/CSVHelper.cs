/*
 * Turns an uploaded CSV or Excel file into the row and column structure a client grid consumes,
 * and turns row dictionaries back into CSV text. GetRowsAndColumnsForCSV reads the file text
 * through GetFileData and re-registers a dynamic object context for the upload. It then parses
 * each line into a dictionary keyed by column name and places the data columns between fixed
 * leading and trailing columns. ApplyValidationAndGetInvalidCell checks those rows cell by cell
 * with IsConvertible, PassesNullChecks and RequiresValueForNull, and may write defaults into them
 * in place. ParseDataAndCreateCSV writes a list of row dictionaries back out as comma-separated
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Excel;
using TorveNor.ServiceLayer;
using System.Web;
using Exception = System.Exception;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public static   class CSVHelper
	{
        /// <summary>
        /// Builds the grid payload for one upload, returned under the keys contextId, ColNames,
        /// columns, GridRows and headerString. colNames and columns are kept in step, so index k in
        /// one describes index k in the other. The key inside a column object can still differ from
        /// its colNames entry.
        /// </summary>
        public static Dictionary<string, object> GetRowsAndColumnsForCSV(FileData inputData, bool showHeaders, string contextId)
        {
            List<string> colNames = new List<string>();
            List<object> columns = new List<object>();
            var fileData = string.Empty;
            var newline = Environment.NewLine;
            List<string> headerItems = new List<string> ();
            var response = new Dictionary<string, object>();
            List<Dictionary<string, string>> GridRows = new List<Dictionary<string, string>>();

            fileData = GetFileData(inputData);
            // RemoveEmptyEntries drops blank lines. The split happens before any field parsing, so
            // each remaining physical line becomes one row; for example "a,b\r\n\r\nc,d" yields
            // two lines.
            string[] lines = fileData.Split(new []{newline, "\n", "\r"}, StringSplitOptions.RemoveEmptyEntries);

            //Provider implicitly knows about the context
            if (DynamicObjectContextProvider.IsRegistered(contextId))
            {
                DynamicObjectContextProvider.UnRegisterDynamicObjectContext(contextId.Replace("DynamicContextID_", ""));
            }
            // Any existing registration for this id is removed first so the new file's data
            // replaces it. The response carries whatever id RegisterDynamicObjectContext returns.
            response.Add("contextId", DynamicObjectContextProvider.RegisterDynamicObjectContext(inputData, contextId.Replace("DynamicContextID_", "")));
            // The two fixed leading columns occupy colNames indexes 0 and 1, which is why data
            // field j is looked up at colNames[j + 2] below. The second one is entered in colNames
            // as an empty string, while its column key is SecondColumn.
            colNames.Add("FirstColumn");
            columns.Add(new {key = "FirstColumn", text = "", sortable = false, type = "text", sort = false, sortType = false, _sortPosition = false, filterable = false, resizeable = false, width= 100, PropertyInfo = true});
            colNames.Add("");
            columns.Add(new {key = "SecondColumn", text = "", sortable = false, type = "text", sort = false, sortType = false, _sortPosition = false, filterable = false, resizeable = false, width = 20, PropertyInfo = false, CssClass = "CSVPointerColumn"});
            // Each match is one field: either a quoted value, in which a doubled quote stands for
            // a literal quote, or an unquoted run up to the next comma. The lookbehind starts
            // every match at the line start or right after a comma, so a trailing comma yields a
            // final empty field.
            var regexObj = new Regex(@"(?<=,|^)((?:""""(?<value>)"""")|(?:"")(?<value>([^""]*(("""")|("""".*"""")?))*)(?:"")|(?<value>[^,]*))");
            for (int i = 0; i < lines.Length; i++)
            {
                var eachDictionary = new Dictionary<string, string>();
                // Each line is URL-decoded before it is parsed, so percent escapes become
                // characters and a plus sign becomes a space. For example "a%2Cb" turns into "a,b"
                // and then splits into two fields.
                string modString = HttpUtility.UrlDecode(lines[i]);
                var matchResults = regexObj.Matches(modString);

                // Takes the value group of each match and collapses doubled quotes, so the field
                // "x""y" becomes x"y.
                var row = matchResults.Cast<Match>()
                    .Select(m => m.Groups["value"].Value.Replace("\"\"", "\""))
                    .ToArray();

                for (int j = 0; j < row.Length; j++)
                {
                    // Without headers the first line is data. Columns are named by position "0",
                    // "1", … and the line's values go straight into a row under those names.
                    if (!showHeaders && i == 0)
                    {
                        colNames.Add(j.ToString());
                        columns.Add(new { key = j.ToString(), text = j.ToString(), _hidden = true, type = "text", sortType = false, sortable = false, filterable = false, resizeable = false, width = 100, PropertyInfo = false });
                        eachDictionary[colNames[j + 2]] = row[j];
                    }
                    else if (showHeaders && i == 0)
                    {
                        // A header that repeats an earlier name, or equals a fixed column name
                        // such as FirstColumn or the empty string, falls back to its position as
                        // its name and adds a single space to headerString. For example, headers
                        // "Id,Id" give colNames "Id","1" and headerString "Id, ".
                        if (colNames.Contains(row[j]))
                        {
                            headerItems.Add(" ");
                            colNames.Add(j.ToString());
                            columns.Add(new { key = j, text = j, _hidden = true, type = "text", sortType = false, sortable = false, filterable = false, resizeable = false, width = 100, PropertyInfo = false });
                        }
                        else
                        {
                            headerItems.Add(row[j]);
                            // Whitespace is removed from the name used as the key, so "First Name"
                            // becomes FirstName. headerString keeps the original text.
                            row[j] = Regex.Replace(row[j], @"\s+", "");
                            colNames.Add(row[j]);
                            columns.Add(new { key = row[j], text = row[j], _hidden = true, type = "text", sortType = false, sortable = false, filterable = false, resizeable = false, width = 100, PropertyInfo = false });
                        }
                    }
                    else
                    {
                        // A key collision within one row happens when two column names match; with
                        // headers "1,1", for instance, the second column falls back to the same
                        // name "1". The new key is the cell value already stored plus one trailing
                        // space, lengthened by one more space each time the walk over the row's
                        // keys meets the current candidate. For example, an existing value "x"
                        // gives the key "x ", or "x  " if "x " is already taken.
                        if (eachDictionary.Keys.Contains(colNames[j + 2]))
                        {
                            string keyColName = string.Empty;
                            keyColName = eachDictionary[colNames[j + 2]] + " ";
                            foreach (string key in eachDictionary.Keys)
                            {
                                if (string.Equals(key, keyColName))
                                {
                                    keyColName = keyColName + " ";
                                }
                            }
                            eachDictionary[keyColName] = row[j];
                        }
                        else
                        {
                            eachDictionary[colNames[j + 2]] = row[j];
                        }
                    }
                }
                // The header row leaves its dictionary empty, so only data rows reach GridRows.
                if(eachDictionary.Count > 0)
                    GridRows.Add(eachDictionary);
            }
            // Two fixed trailing columns close the layout after all data columns.
            colNames.Add("");
            columns.Add(new { key = "__id_", text = "", sortable = false, type = "text", sortType = false, sort = false, _sortPosition = false, filterable = false, resizeable = false, width = 20, PropertyInfo = true, _hidden = true});
            colNames.Add("");
            columns.Add(new { key = "_lastColumn", text = "", sortable = false, type = "text", sortType = false, align = "left", format = "float", _sortPosition = false, filterable = false, resizeable = false,  width = "", PropertyInfo = false});
            response.Add("ColNames", colNames);
            response.Add("columns", columns);
            response.Add("GridRows", GridRows);
            // headerString is empty when showHeaders is false, because only the header branch adds
            // to headerItems.
            response.Add("headerString", string.Join(",", headerItems));
            return response;
        }

	    /// <summary>
	    /// Returns the file as text. CSV bytes are decoded as UTF-8, and xls or xlsx content is
	    /// converted to CSV by the Excel service for the current user. Type names are compared
	    /// ignoring case; any other type yields an empty string, which produces a grid with no data
	    /// rows.
	    /// </summary>
	    public static string GetFileData(FileData inputData)
	    {
	        string fileData = string.Empty;
            if (string.Compare(inputData.FileType, ExcelFileType.Csv.ToString(), true) == 0)
            {
                fileData = Encoding.UTF8.GetString(inputData.Contents, 0, inputData.Contents.Length);
            }
            else
            {
                var excelService = ServiceHolder.ExcelService;
                if (string.Compare(inputData.FileType, "xls", true) == 0)
                {
                    fileData = excelService.ExcelToCsv(UserContextHolder.GetCurrent(), inputData.Contents, ExcelFileType.Excel_xls);
                }
                else if (string.Compare(inputData.FileType, "xlsx", true) == 0)
                {
                    fileData = excelService.ExcelToCsv(UserContextHolder.GetCurrent(), inputData.Contents, ExcelFileType.Excel_xlsx);
                }
            }

	        return fileData;
	    }

	    /// <summary>
	    /// The header line comes from the first row's keys only, and each row's values are written
	    /// in that row's own key order. A null or empty list gives an empty string, and no line
	    /// break follows the last row.
	    /// </summary>
	    public static string ParseDataAndCreateCSV(List<Dictionary<string, string>> finalData)
	    {
            StringBuilder sb = new StringBuilder();
            if (finalData != null)
            {
                //Adding Headers
                if (finalData.Count > 0)
                {
                    sb.Append(string.Join(",", finalData[0].Keys));
                    sb.AppendLine();
                }
                //Add the Values check for , , "" value and append accordingly
                for (int i = 0; i < finalData.Count; i++)
                {
                    Int32 colCount = 0;
                    foreach (var keyValuePair in finalData[i])
                    {
                        string val = keyValuePair.Value;
                        bool valueEncoded = false;
                        if (val != null)
                        {
                            // A value that contains a comma, or that starts and ends with a quote,
                            // is wrapped in quotes, and every quote inside it is doubled whether
                            // or not it is wrapped. For example, a,b becomes "a,b" and "x" becomes
                            // """x""". A null value writes an empty field.
                            if (val.Contains(",") || (val.StartsWith("\"") && val.EndsWith("\"")))
                            {
                                valueEncoded = true;

                                sb.Append('"');
                            }

                            foreach (var ch in val)
                            {
                                if (ch == '"')
                                    sb.Append('"');
                                sb.Append(ch);
                            }
                        }
                        if (valueEncoded)
                        {
                            sb.Append('"');
                        }
                        // Commas go between fields only, never after the last one.
                        if (colCount != finalData[i].Count() - 1)
                            sb.Append(",");
                        colCount++;
                    }
                    if (i != finalData.Count - 1)
                        sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs every validator against every row and returns ValidCells and InvalidCells as (row
        /// index, column index) pairs, plus the rows under GridData. Cells are read by their column
        /// number as a string key, like the "0", "1" keys produced when headers are off. Default
        /// values are written into the passed rows themselves.
        /// </summary>
        public static Dictionary<string, object> ApplyValidationAndGetInvalidCell(List<Dictionary<string, string>> gridRows, ValidationDescriptionModel validationDescriptionModel)
	    {
            Dictionary<string, object> RowColModel = new Dictionary<string, object>();
	        List<KeyValuePair<int, int>> InvalidCells = new List<KeyValuePair<int, int>>();
	        List<KeyValuePair<int, int>> ValidCells = new List<KeyValuePair<int, int>>();
            if (gridRows != null)
            {
                for (int i = 0; i < gridRows.Count; i++)
                {
                    if (validationDescriptionModel.Validators != null && validationDescriptionModel.Validators.Count > 0)
                    {
                        var row = gridRows[i];
                        foreach (var validator in validationDescriptionModel.Validators)
                        {
                            // A validator whose column index is not below the row's entry count is
                            // skipped for that row, so that cell lands in neither list. A missing
                            // key is read as an empty string.
                            if (row.Count <= validator.Column)
                                continue;
                            var cell = new KeyValuePair<int, int>(i, validator.Column);
                            var gridViewData = string.Empty;
                            if (row.ContainsKey(validator.Column.ToString()))
                            {
                                gridViewData = row[validator.Column.ToString(CultureInfo.InvariantCulture)];
                            }

                            //set default value if value is null

                            if (RequiresValueForNull(validator.DefaultValueIfNull, gridViewData))
                            {
                                gridRows[i][validator.Column.ToString()] = validator.DefaultValueIfNull;
                                gridViewData = gridRows[i][validator.Column.ToString()] = validator.DefaultValueIfNull;
                            }

                            if (!IsConvertible(validator.TypeExpected, gridViewData)
                                || !PassesNullChecks(validator.NullsAllowed, gridViewData))
                            {
                                InvalidCells.Add(cell);
                            }
                            else
                            {
                                ValidCells.Add(cell);
                            }
                        }
                    }
                    // In a row wider than ColumnsExpected, each extra column is marked invalid,
                    // counting down; for example, 5 entries with 3 expected add (i, 4) and then
                    // (i, 3). A ColumnsExpected of 0 turns this check off.
                    if (validationDescriptionModel.ColumnsExpected != 0 && gridRows[i].Count > validationDescriptionModel.ColumnsExpected)
                    {
                        for (int j = gridRows[i].Keys.Count; j > validationDescriptionModel.ColumnsExpected; j--)
                        {
                            InvalidCells.Add(new KeyValuePair<int, int>(i, j - 1));
                        }
                    }
                }
            }
            
	        RowColModel.Add("ValidCells", ValidCells);
	        RowColModel.Add("InvalidCells", InvalidCells);
            RowColModel.Add("GridData", gridRows);
	        return RowColModel;
	    }

	    /// <summary>
	    /// Maps an exact, case-sensitive type name to the enum. An unknown name, including null or
	    /// "string" in lower case, falls back to String.
	    /// </summary>
	    public static CSVValidationType GetTypExpected(string typExpected)
	    {
	        switch (typExpected)
	        {
	            case "String":
	                return CSVValidationType.String;
                case "Boolean":
		            return CSVValidationType.Boolean;
                case "Float":
		            return CSVValidationType.Float;
                case "Integer":
		            return CSVValidationType.Integer;
                case "DateTime":
		            return CSVValidationType.DateTime;
	        }
	        return CSVValidationType.String;
	    }

	    /// <summary>
	    /// String accepts anything. The other types use TryParse with the current culture, so an
	    /// empty value fails them. For example, "3.5" passes Float but not Integer, and Boolean
	    /// accepts only true or false in any casing. Unknown enum values fail.
	    /// </summary>
	    public static bool IsConvertible(CSVValidationType typeExpected, string value)
	    {
            switch (typeExpected)
	        {
	            case CSVValidationType.String:
	                return true;
	            case CSVValidationType.Boolean:
	                bool b;
	                return bool.TryParse(value, out b);
	            case CSVValidationType.Float:
	                float f;
	                return float.TryParse(value, out f);
	            case CSVValidationType.Integer:
	                int i;
	                return int.TryParse(value, out i);
	            case CSVValidationType.DateTime:
	                DateTime dt;
	                return DateTime.TryParse(value, out dt);
	            default:
	                return false;
	        }
	    }

	    /// <summary>
	    /// Fails only when nulls are explicitly disallowed and the value is exactly empty. An unset
	    /// nullsAllowed, a null value or whitespace all pass.
	    /// </summary>
	    public static bool PassesNullChecks(bool? nullsAllowed, string value)
	    {
	        if (nullsAllowed == false && value == string.Empty)
	            return false;
	        return true;
	    }

	    /// <summary>
	    /// True only for an exactly empty value whose default is not the empty string; a null
	    /// default counts as not empty.
	    /// </summary>
	    public static bool RequiresValueForNull(string defaultValue, string value)
	    {
	        if (value == string.Empty && defaultValue != string.Empty)
	            return true;
	        return false;
	    }
	}
}
