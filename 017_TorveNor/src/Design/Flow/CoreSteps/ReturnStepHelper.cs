/*
 * Turns query result rows into the outputs a return step can hand back: dynamic data rows, one
 * converter-flow result per row, CSV or Excel file bytes, typed or dynamic object lists, and
 * renamed data pairs. Every method that reads rows, except UpdateRowDataPair, treats a null row
 * array as no rows. The CSV and Excel writers both drop byte[] columns and read each cell by
 * column name, so a row that lacks a column yields an empty cell. GetDelimiter feeds the CSV path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using static TorveNor.Utilities.Data.ExcelUtility;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Helper class that translates the query results with the flow and input data. Used only in the ReturnStep class.
    /// </summary>
    internal sealed class ReturnStepHelper
    {
        /// <summary>
        /// Wraps each row's data pairs in a DynamicDataRow. The Select is deferred, so the wrappers
        /// are built only as the result is enumerated.
        /// </summary>
        public static IEnumerable<DynamicDataRow> GetDynamicDataRows(QueryPreview preview)
        {
            return (preview.Rows ?? new RowInfo[0]).Select(row => new DynamicDataRow(row.Data));
        }

        public static IEnumerable<DynamicDataRow> GetDynamicDataRows(RowInfo[] preview)
        {
            return (preview ?? new RowInfo[0]).Select(row => new DynamicDataRow(row.Data));
        }

        public static IEnumerable<Object> GetConverteredRows(StepStartData data, QueryPreview preview, Flow flow)
        {
            return GetConverteredRows(data, preview.Rows, flow);
        }

        /// <summary>
        /// This is an iterator: each row starts one fresh run of the converter flow, so flows run
        /// lazily. Any exception below is thrown during enumeration, not at the call.
        /// </summary>
        public static IEnumerable<Object> GetConverteredRows(StepStartData data, RowInfo[] preview, Flow flow)
        {
            foreach (var rowInfo in preview ?? new RowInfo[0])
            {
                Dictionary<string, object> d = new Dictionary<string, object>();

                // Every input whose native type is DynamicDataRow gets the current row, and every
                // other input is copied by name from the step's start data. A flow with two
                // row-typed inputs therefore receives the same row in both.
                foreach (var input in flow.InputData)
                {
                    if (input.Type.GetNativeType() != typeof(DynamicDataRow))
                    {
                        d[input.Name] = data[input.Name];
                    }
                    else
                    {
                        d[input.Name] = new DynamicDataRow(rowInfo.Data);
                    }
                }

                // A new sequential GUID string is passed for every row, so no two runs share one.
                FlowExecutionStateInstruction instruction = FlowEngine
                                                            .Start(flow, new FlowStateData(d), false, SequentialGuid.NewGuid().ToString())
                                                            .GetInstructionForCurrentUser();

                // The outcome is checked in order: no instruction, then an error instruction (its
                // message and value are rethrown), then anything other than completion. Only a
                // completed run reaches the result check.
                if (instruction == null)
                {
                    throw new LoggedException($"no instruction was returned executing converter flow '{flow.Id}'");
                }

                if (instruction is ExceptionResultInstruction)
                {
                    throw new LoggedException("Error running converter flow - " + (instruction as ExceptionResultInstruction).ExceptionMessage, (instruction as ExceptionResultInstruction).ExceptionValue);

                }

                if (!(instruction is FlowCompletedInstruction))
                {
                    throw new LoggedException($"instruction returned executing converter flow '{flow.Id}' is not a FlowCompletedInstruction");
                }

                FlowCompletedInstruction completedInstruction = (FlowCompletedInstruction)instruction;

                // Exactly one output is accepted. No outputs and two or more outputs both throw,
                // and the single output's value becomes this row's element.
                if (ArrayUtilities.IsEmpty(completedInstruction.ResultData) || completedInstruction.ResultData.Length > 1)
                {
                    throw new LoggedException("invalid flow return data. Flow must return one, and only one output data.");
                }

                yield return completedInstruction.ResultData[0].OutputValue;
            }
        }

        /// <summary>
        /// Builds an optional header plus one line per row, joins them with AppendLine (the host's
        /// newline), and returns the UTF-8 bytes named Data.csv.
        /// </summary>
        public static FileData GetCSVFileData(QueryPreview preview, bool outputHeader, CSVSeparator separator)
        {
            List<string> lines = new List<string>();

            string delimiter = GetDelimiter(separator);

            if (outputHeader)
            {
                lines.Add(string.Join(delimiter, preview.Columns.Where(c => c.FullTypeName != typeof(byte[]).FullName).Select(c => c.ColumnName)));
            }

            // Values are looked up by column name in the header's order. The first pair with that
            // name wins, and a null value becomes an empty string. A missing pair gives null,
            // which ParseValuesForCsv writes as an empty field.
            lines.AddRange(
                (preview.Rows ?? new RowInfo[0]).Select(row => 
                    preview.Columns.Where(c => c.FullTypeName != typeof(byte[]).FullName)
                            .Select(c => c.ColumnName)
                            .Select(fieldName => row.Data.Where(d => d.Name == fieldName)
                                    .Select(dp => dp.OutputValue == null ? "" : dp.OutputValue.ToString())
                                    .FirstOrDefault()).ToList())
                        .Select(values => ParseValuesForCsv(values, delimiter)));

            StringBuilder sb = new StringBuilder();
            Array.ForEach(lines.ToArray(), (l) => sb.AppendLine(l));
            
            return new FileData("Data.csv", Encoding.UTF8.GetBytes(sb.ToString()))
            {
                FileName = "Data.csv"
            };
        }

        /// <summary>
        /// Writes an .xls sheet whose first row holds the non-byte[] column names. Each following
        /// row holds one row's values in that column order.
        /// </summary>
        public static FileData GetExcelFileData(QueryPreview preview)
        {
            var columns = preview.Columns.Where(c => c.FullTypeName != typeof(byte[]).FullName).Select(col => col.ColumnName);

            List<RowData> rows = new List<RowData>
            {
                new RowData() { Cells = columns.ToArray() }
            };

            foreach (var row in (preview.Rows ?? new RowInfo[0]).Select(row => row.Data.ToDictionary()))
            {
                // A column absent from the row becomes an empty string, while a present key with a
                // null value stays null through the ?. operator.
                RowData rowData = new RowData() { Cells = columns.Select(col => row.ContainsKey(col) == false ? "" : row[col]?.ToString()).ToArray() };

                rows.Add(rowData);
            }

            FileData fileData = Utilities.Data.ExcelUtility.WriteRowsToFile(rows.ToArray(), "Data.xls", CsvFileType.Excel_xls, CSVSeparator.Comma, "Sheet 1");
            
            return fileData;
        }

        /// <summary>
        /// Joins one row's values with the delimiter. A value is wrapped in quotes when it contains
        /// the delimiter, CR or LF, or when it both starts and ends with a quote. With a comma
        /// delimiter, the values a,b and x give "a,b",x.
        /// </summary>
        private static string ParseValuesForCsv(List<string> values, string delimiter)
        {
            var sb = new StringBuilder();
            if (values == null)
            {
                return sb.ToString();
            }  
            
            int i = 0;
            foreach (var s in values)
            {
                bool quote = false;

                // A null value appends nothing, which leaves an empty field between delimiters.
                if (s != null)
                {
                    if (s.Contains(delimiter) || s.Contains("\r") || s.Contains("\n") || (s.StartsWith("\"") && s.EndsWith("\"")))
                    {
                        quote = true;
                        sb.Append('\"');
                    }
                    
                    // Every double quote is doubled, whether or not the value is wrapped. The
                    // three-character value "x" is wrapped and comes out as """x""".
                    for (int n = 0; n < s.Length; n++)
                    {
                        char c = s[n];
                        if (c == '\"')
                        {
                            sb.Append('\"');
                        }
                        sb.Append(c);
                    }
                }

                if (quote)
                {
                    sb.Append('\"');
                }

                // The delimiter follows every value except the last.
                if(i != values.Count() - 1)
                    sb.Append(delimiter);
                i++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Chooses one of three shapes by the output type's native type. A class other than
        /// DynamicObject is parsed from each row. A defined type becomes a DynamicObject filled
        /// from its data structure. Any other non-null type becomes a DynamicObject wrapping the
        /// row's pairs unchanged. If none of these applies, the list is empty.
        /// </summary>
        public static ArrayList GetDynamicList(RowInfo[] rowsInfos, DecisionsType outputType)
        {
            var t = outputType;
            Type type = DataUtilities.GetNativeType(t);
            ArrayList dataSet = new ArrayList();
            if (type != typeof(DynamicObject))
            {
                // The mapping is built once for the native type and reused for every row's parse.
                var inverseMapDictionary = DatabaseDefinitionsHelper.GetTypeToDatabaseFieldMappingDictionary(type);
                foreach (var row in rowsInfos ?? new RowInfo[0])
                {
                    dataSet.Add(ReportRowDataParser.Parse(row.Data, type, inverseMapDictionary));
                }
            }
            else if (outputType is DecisionsDefinedType)
            {
                var definedType = (DefinedDataStructure)DataStructureService.GetDataStructureByName(outputType.GetTypeName());

                foreach (var row in rowsInfos ?? new RowInfo[0])
                {
                    var data = new Dictionary<string, object>();
                    foreach (var member in definedType.Children)
                    {
                        string fieldName;

                        // A member's source column is the first argument of its
                        // ReportFieldInfoAttribute with the surrounding quotes trimmed, so an
                        // argument written as "cust_name" matches column cust_name. Without the
                        // attribute, the member's RelationshipName is used. A missing or null
                        // argument skips the member.
                        var attr = member.CustomAttributes == null ? null : member.CustomAttributes.FirstOrDefault(m => m.AttributeTypeName == typeof(ReportFieldInfoAttribute).FullName);
                        if (attr != null)
                        {
                            fieldName = ArrayUtilities.IsEmpty(attr.Arguments) || attr.Arguments[0] == null ? null : attr.Arguments[0].TrimStart('\"').TrimEnd('\"');
                        }
                        else
                        {
                            fieldName = member.RelationshipName;
                        }

                        if (fieldName != null)
                        {
                            // Only the first pair with a matching name is taken. Members with no
                            // matching column are left out of Data rather than set to null.
                            var dataPair = row.Data.FirstOrDefault(d => d.Name == fieldName);
                            if (dataPair != null)
                            {
                                data[member.RelationshipName] = dataPair.OutputValue;
                            }
                        }
                    }

                    dataSet.Add(new DynamicObject((DecisionsDefinedType)outputType)
                    {
                        Data = data.ToDataPairArray()
                    });
                }
            }
            else if (t != null)
            {
                foreach (var row in rowsInfos ?? new RowInfo[0])
                {
                    dataSet.Add(new DynamicObject(t)
                    {
                        Data = row.Data
                    });
                }
            }
            return dataSet;
        }

        public static ArrayList GetDynamicList(StepStartData data, QueryPreview preview, DecisionsType outputType)
        {
            return GetDynamicList(preview.Rows, outputType);
        }

        /// <summary>
        /// Any separator value not listed falls back to a comma, the same as Comma.
        /// </summary>
        public static string GetDelimiter(CSVSeparator separator)
        {
            switch (separator)
            {
                case CSVSeparator.Comma:
                    return ",";
                case CSVSeparator.Semicolon:
                    return ";";
                case CSVSeparator.Tab:
                    return "\t";
                case CSVSeparator.Dot:
                    return ".";
                case CSVSeparator.VerticalBar:
                    return "|";
                case CSVSeparator.Tilde:
                    return "~";
                default:
                    return ",";
            }
        }

        /// <summary>
        /// Renames pairs in place. A pair whose name is a key in the type's mapping takes the
        /// mapped value as its new name, and every other pair keeps its name. A null type only logs
        /// a warning and leaves the rows untouched.
        /// </summary>
        public static void UpdateRowDataPair(RowInfo[] rows, Type itemType)
        {
            if (itemType == null)
            {
                new Log(nameof(UpdateRowDataPair)).Warn("Type not found");
                return;
            }
            var fieldToVariableMappingDictionary = DatabaseDefinitionsHelper.GetTypeToDatabaseFieldMappingDictionary(itemType);

            foreach (var dataPair in rows
                .SelectMany(row => row.Data, (row, dataPair) => new { row, dataPair })
                .Where(a => fieldToVariableMappingDictionary.ContainsKey(a.dataPair.Name))
                .Select(a => a.dataPair))
            {
                // Names change on the row's own pair objects, so callers holding these rows see
                // the new names afterward. Each pair is visited once, so a new name is not mapped
                // again even if it is also a key.
                dataPair.Name = fieldToVariableMappingDictionary[dataPair.Name];
            }
        }

        public static void UpdateRowDataPair(RowInfo[] rows, string definitionId)
        {
            // Resolves the type from its full name first. An unresolved name logs the same warning
            // and returns without touching the rows.
            var itemType = definitionId.FindTypeByFullName(true);
            if (itemType == null)
            {
                new Log(nameof(UpdateRowDataPair)).Warn("Type not found");
                return;
            }

            UpdateRowDataPair(rows, itemType);
        }
    }
}
