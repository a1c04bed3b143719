/*
 * Serves a browser grid that edits CSV data held on the server, exports that data as a file, and
 * runs a form's custom validation rules. PerformCSVOperation and SaveCSVGridData look up objects
 * registered under ids in DynamicObjectContextProvider. The edit method changes the row list
 * stored there in place, so later calls and the export see every edit. After each edit the whole
 * grid is validated through CSVHelper and the result is returned as JSON. RunFormValidation calls
 * the form service once per rule and turns false results and exceptions into ValidationIssue
 * entries.
 */
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Web.Script.Serialization;
using TorveNor.ServiceLayer.Services.Excel;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.ServiceLayer.Services.Excel.Data;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        public ActionResult PerformCSVOperation(string action, string selectedRowId, string SelectedColId, string contextId, String newCellValue, string ValidationModel)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // The validation description arrives as a JSON string and is read with
            // JavaScriptSerializer before the grid is touched.
            ValidationDescriptionModel validationDescriptionModel = new JavaScriptSerializer().Deserialize<ValidationDescriptionModel>(ValidationModel);
            dynamic o = DynamicObjectContextProvider.GetRegisteredObject(contextId);
            // An unknown contextId returns null rather than JSON, and an object without a GridRows
            // row list returns an empty JSON object.
            if (o != null)
            {
                var grid = o["GridRows"] as List<Dictionary<string, string>>;
                if (grid != null)
                {
                    // Row ids from the page are 1-based and selectedRow is the 0-based list index,
                    // so id 3 means index 2.
                    var selectedRow = Convert.ToInt32(selectedRowId) - 1;
                    var SelectedCol = Convert.ToInt32(SelectedColId);
                    // An empty grid, or an id past the end, gets one new row whose keys are the
                    // labels of the editable columns, each empty. Example: with three rows, id 4
                    // appends a fourth row, which index 3 then selects.
                    if (grid.Count == 0 || grid.Count < Convert.ToInt32(selectedRowId))
                    {
                        List<object> colunms = o["columns"] as List<object>;
                        var newColunms = new Dictionary<string, string>();
                        foreach (dynamic col in colunms)
                        {
                            if (col.editable == true)
                                newColunms.Add(col.label.ToString(), string.Empty);
                        }
                        grid.Add(newColunms);
                    }
                    var row = grid.ElementAt(selectedRow);
                    // SelectedCol indexes into this snapshot of the row's keys, in the order the
                    // dictionary enumerates them.
                    List<string> keys = new List<string>(row.Keys);
                    int i = 0;
                    switch (action)
                    {
                        case ("delete"):
                            {
                                // Removes the selected row when its index is within the list.
                                if (grid.Count > Convert.ToInt32(selectedRowId) - 1)
                                {
                                    grid.RemoveAt(Convert.ToInt32(selectedRowId) - 1);
                                }
                            }
                            break;

                        case ("moveUp"):
                            {
                                // Each move, insert, merge and split first stores any non-blank
                                // pending cell text in the selected row, so an edit in progress is
                                // kept.
                                if (!string.IsNullOrWhiteSpace(newCellValue))
                                {
                                    row[keys[SelectedCol]] = newCellValue;
                                }
                                // Example for moveUp: rows A,B,C with B selected (index 1) become
                                // B,A,B,C after the insert, then B,A,C once the old B at index 2
                                // is removed.
                                grid.Insert(selectedRow - 1, grid.ElementAt(selectedRow));
                                grid.RemoveAt(selectedRow + 1);
                            }
                            break;

                        case ("moveDown"):
                            {
                                if (!string.IsNullOrWhiteSpace(newCellValue))
                                {
                                    row[keys[SelectedCol]] = newCellValue;
                                }
                                // Example for moveDown: rows A,B,C with B selected become A,C,B,C
                                // after C is inserted at index 1, then A,C,B once index 3 is
                                // removed.
                                grid.Insert(selectedRow, grid.ElementAt(selectedRow + 1));
                                grid.RemoveAt(selectedRow + 2);
                            }
                            break;


                        case ("insertBefore"):
                            {
                                if (!string.IsNullOrWhiteSpace(newCellValue))
                                {
                                    row[keys[SelectedCol]] = newCellValue;
                                }
                                Dictionary<string, string> newRow = new Dictionary<string, string>();
                                // The new row copies the first row's keys with empty values, so it
                                // has the same columns as the grid's first row.
                                foreach (string colName in grid.ElementAt(0).Keys)
                                {
                                    newRow.Add(colName, string.Empty);
                                }
                                grid.Insert(selectedRow, newRow);
                            }
                            break;

                        case ("insertAfter"):
                            {
                                if (!string.IsNullOrWhiteSpace(newCellValue))
                                {
                                    row[keys[SelectedCol]] = newCellValue;
                                }
                                Dictionary<string, string> newRow = new Dictionary<string, string>();
                                foreach (string colName in grid.ElementAt(0).Keys)
                                {
                                    newRow.Add(colName, string.Empty);
                                }
                                // insertAfter places the blank row at selectedRow + 1, directly
                                // below the selected one.
                                grid.Insert(selectedRow + 1, newRow);
                            }
                            break;

                        case ("Merge"):
                            {
                                if (!string.IsNullOrWhiteSpace(newCellValue))
                                {
                                    row[keys[SelectedCol]] = newCellValue;
                                }
                                var editedValue = row[keys[SelectedCol]];
                                // Column 0 has no left neighbour, so only the pending text is
                                // saved.
                                if (SelectedCol - 1 >= 0)
                                {
                                    // Example: keys a,b,c,d holding 1,2,3,4 with SelectedCol 1
                                    // give a = "1,2"; the cells then shift left to b = 3 and c =
                                    // 4, and d is emptied.
                                    row[keys[SelectedCol - 1]] = row[keys[SelectedCol - 1]] + "," + editedValue;
                                    i = SelectedCol;
                                    while (keys.Count > (i + 1))
                                    {
                                        row[keys[i]] = row[keys[i + 1]];
                                        i++;
                                    }
                                    row[keys[i]] = string.Empty;
                                }
                            }
                            break;

                        case ("UpdateCellValue"):
                            {
                                // Unlike the other actions, this stores the value even when it is
                                // null or blank, so it is how a cell is cleared.
                                row[keys[SelectedCol]] = newCellValue;
                            }
                            break;

                        case ("Split"):
                            {
                                if (!string.IsNullOrWhiteSpace(newCellValue))
                                {
                                    row[keys[SelectedCol]] = newCellValue;
                                }
                                // A count of 2 splits at the first |~| only: "x|~|y|~|z" gives x
                                // and y|~|z.
                                var values = row[keys[SelectedCol]].Split(new string[] { "|~|" }, 2, StringSplitOptions.None);
                                //get the right side
                                string rightText = string.Empty;
                                // With at most two parts, rightText is simply the second part, or
                                // empty when the cell had no separator.
                                if (values.Length > 1)
                                {
                                    for (int x = 1; x < values.Length; x++)
                                    {
                                        if (string.IsNullOrEmpty(rightText))
                                        {
                                            rightText = values[x];
                                        }
                                        else
                                        {
                                            rightText = rightText + "," + values[x];
                                        }
                                    }
                                }

                                row[keys[SelectedCol]] = values[0];
                                //move all the right side columns data
                                for (i = keys.Count - 1; i > SelectedCol; i--)
                                {
                                    // Cells to the right of the selected column each take their
                                    // left neighbour's value, working back from the end. Example:
                                    // keys a,b,c holding x|~|y, 2, 3 with SelectedCol 0 give a =
                                    // x, then c = 2 and b = x, then b = y. The row ends as x, y, 2
                                    // and the old 3 is overwritten.
                                    row[keys[i]] = row[keys[i - 1]];
                                }
                                //now insert the right text to following cell
                                if ((keys.Count > (SelectedCol + 1)))
                                    row[keys[SelectedCol + 1]] = rightText;
                            }
                            break;
                    }
                    // Validation runs over the whole grid after every action, and its dictionary
                    // is what the page receives.
                    result = CSVHelper.ApplyValidationAndGetInvalidCell(grid, validationDescriptionModel);
                }
                return Json(result);
            }

            return null;
        }

        public FileContentResult SaveCSVGridData(string gridDataId, string fileNameId, string fileTypeId)
        {
            dynamic csvValues = DynamicObjectContextProvider.GetRegisteredObject(gridDataId);
            dynamic fileName = DynamicObjectContextProvider.GetRegisteredObject(fileNameId);
            // Keeps only the text before the first dot, so "report.v2.csv" becomes "report".
            fileName = ((string)fileName).Split('.')[0];
            var type = DynamicObjectContextProvider.GetRegisteredObject(fileTypeId);
            var atype = ExcelFileType.CSV;
            var extension = ".csv";
            // A type other than csv, xls or xlsx, null included, falls back to the CSV defaults
            // set above.
            switch((type as string))
            {
                case ("csv"):
                    atype = ExcelFileType.CSV;
                    extension = ".csv";
                    break;

                case ("xls"):
                    atype = ExcelFileType.Excel2003;
                    extension = ".xls";
                    break;

                case ("xlsx"):
                    atype = ExcelFileType.Excel2007;
                    extension = ".xlsx";
                    break;
            }

                //first get our data

            var grid = csvValues["GridRows"] as List<Dictionary<string, string>>;
            // The grid is turned into CSV text first, and every format starts from that text.
            string csvData = CSVHelper.ParseDataAndCreateCSV(grid);

            var fileToDownload = new byte[0];
            if(atype != ExcelFileType.CSV)
            {
                var client = ServiceHolder.ExcelService;
                // Excel formats are produced by the Excel service from the CSV text, under the
                // current user context.
                fileToDownload = client.CSVToExcel(ContextHolder.GetCurrentUserContext(), csvData, atype);
            }
            else
            {
                // CSV is sent as the UTF-8 bytes of the text.
                fileToDownload = System.Text.Encoding.UTF8.GetBytes(csvData);
            }

            // A null result from the conversion returns null instead of a file. Otherwise the
            // download name is the base name plus the chosen extension.
            if (fileToDownload != null)
                return File(fileToDownload, "application/octet-stream", string.Format("{0}{1}", fileName, extension));

            return null;
        }

        public ValidationIssue[] RunFormValidation(string flowTrackingId, string formId, FormCustomRule[] customrules, DataPair[] formData)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Rules not passed in are read from the user data cache under the flow tracking id,
            // the form id and the CUSTOMRULES key.
            if (customrules == null)
            {
                customrules = UserDataCache.GetValue<FormCustomRule[]>(flowTrackingId, formId, "CUSTOMRULES");
            }

            Dictionary<string, object> formDataValues = new Dictionary<string, object>();
            if (formData != null)
            {
                // Builds a name-to-value map for the rule inputs; two pairs with the same name
                // make Add throw.
                foreach (DataPair dp in formData)
                {
                    formDataValues.Add(dp.Name, dp.OutputValue);
                }
            }

            // No rules run when the form data is missing or empty, and the result is then an empty
            // array.
            if (formData != null && formData.Length >= 1 && customrules != null)
            {
                foreach (FormCustomRule rule in customrules ?? new FormCustomRule[0])
                {
                    if (string.IsNullOrWhiteSpace(rule.RuleId)) // we want a real rule here
                        continue;

                    string detailedResult = string.Empty;
                    // The detailedResult filled in by MapRuleInputs becomes the Details of any
                    // issue this rule raises.
                    DataPair[] inputs = MapRuleInputs(formDataValues, rule.Inputs ?? new FormCustomRuleInput[0], out detailedResult);
                    try
                    {
                        bool result = ServiceHolder.FormService.RunRuleOrFlow(ContextHolder.GetCurrentUserContext(), null, null, rule.RuleId, inputs);

                        // A false result is a validation break. A Warning break level stays a
                        // warning, and every other level is reported as Fatal.
                        if (!result)
                        {
                            // Missing break text is replaced by a fixed message, which is
                            // translated like any other reason.
                            string reason = TranslationHelper.GetTranslation(string.IsNullOrWhiteSpace(rule.ValidationBreakText) ? "No validation break text specified." : rule.ValidationBreakText);

                            issues.Add(new ValidationIssue()
                            {
                                Source = rule,
                                Level = rule.BreakLevel == BreakLevel.Warning ? BreakLevel.Warning : BreakLevel.Fatal,
                                Reason = reason,
                                Details = detailedResult
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // With Allow, a failing rule adds no issue. Otherwise the exception
                        // becomes an issue: Warning for Warning behaviour and Fatal for the rest.
                        if (rule.RuleExceptionBehavior != CustomRuleNonHandledBehavior.Allow)
                        {
                            string reason = rule.RuleExceptionMessage ?? string.Empty;
                            if (rule.AppendRuleException || string.IsNullOrWhiteSpace(reason))
                            {
                                // Example: the message "Rule failed" with AppendRuleException set
                                // gives "Rule failed", a space, then the exception message. The
                                // space is added only when the message does not already end in
                                // one, and with no message the exception message stands alone.
                                if (reason.Length > 0 && reason.Last() != ' ') reason += " ";
                                reason += ex.Message;
                            }

                            issues.Add(new ValidationIssue()
                            {
                                Source = rule,
                                Level = rule.RuleExceptionBehavior == CustomRuleNonHandledBehavior.Warning ? BreakLevel.Warning : BreakLevel.Fatal,
                                Reason = TranslationHelper.GetTranslation(reason),
                                Details = detailedResult
                            });
                        }
                    }

                }
            }
            return issues.ToArray();
        }
    }
}
