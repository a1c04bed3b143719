/*
 * Turns a report view's rows into dictionaries for a grid, sorts such dictionaries, and tests a
 * row against a search term. GetComputedRows drives the work: it parses column filters, calls
 * FilterRows for the free-text search, formats each cell, and adds an id, actions, preview and
 * selection parameters to every kept row. It also collects cell and row color entries that point
 * back to rows through the "__id_" value. It writes FilterText onto the report's column objects,
 * so those objects carry the current filter after the call. GetSortedRows looks up row values by
 * the names GetActualFieldname returns for its sort fields, so those names must be keys in the
 * rows it gets.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document.Implementations;
using TorveNor.ServiceLayer.Services.ExecutionHistory;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;
using ZalvoVia.Mvc.Host.Areas.Reports.ViewModels;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.App_GlobalResources;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Menu;
using ZalvoVia.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using ZalvoVia.Mvc.Host.Areas.UIBuilder.Models;
using TorveNor.Design.ProcessCommon;
using ZalvoVia.Mvc.Host.Controllers;

using TorveNor.Security;
using TorveNor.Utilities.Testing;
using System.Collections.Concurrent;
using System.Drawing;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;

public partial class PageController : DecisionsController

{
    /// <summary>
    /// Fills every out value before anything else, so callers always get non-null lists even when
    /// it returns early. Rows are dropped by the search text or by any column filter. Kept rows
    /// appear in source order. selectedRowNo is the zero-based position in
    /// report.ReportViewResult.Rows, counting dropped rows too, not the position in rows.
    /// </summary>
    public void GetComputedRows(ReportViewContext report,string instanceId, out List<Dictionary<string, object>> rows, out List<ReportViewerCellColoring> columnColoring, out List<ReportViewerCellColoring> rowColoring, out int? selectedRowNo,string searchFilter = "", string filterByData = "" ,DataPair[] rowSelectionParms = null , bool isInDesignMode = false)
    {
        rows = new List<Dictionary<string, object>>();
        columnColoring = new List<ReportViewerCellColoring>();
        rowColoring = new List<ReportViewerCellColoring>();
        selectedRowNo = null;

        // A null report yields empty lists and no selected row.
        if (report == null)
        {
            return;
        }

        List<DataPair> filterDataList = new List<DataPair>();

        
        // filterByData is URL-decoded and read as "field||value" entries joined by commas. A piece
        // without "||" belongs to the previous value, which contained a comma.
        if(!string.IsNullOrWhiteSpace(filterByData))
        {
            string filterData = HttpUtility.UrlDecode(filterByData);
            string[] filterDatas = filterData.Split(new char[] { ',' });
            foreach (var filtData in filterDatas)
            {
                // Only the parts before and after the first "||" are used, so "Status||Open||X"
                // gives the value "Open".
                string[] filterDataValues = filtData.Split(new string[] { "||" }, StringSplitOptions.None);
                if (filterDataValues.Length < 2)
                {
                    // Example: "Name||Smith, John,City||Oslo" splits into "Name||Smith", " John"
                    // and "City||Oslo". " John" is appended to the previous value, giving "Smith,
                    // John". A leading piece with no "||" is dropped because there is no earlier
                    // entry.
                    if (filterDataList.Count > 0)
                        filterDataList[filterDataList.Count - 1].OutputValue = filterDataList[filterDataList.Count - 1].OutputValue + "," + filtData;
                    continue;
                }
                DataPair dataPair = new DataPair();
                dataPair.Name = GetActualFieldname(filterDataValues[0]);
                dataPair.OutputValue = filterDataValues[1];
                filterDataList.Add(dataPair);
            }
        }
        // Every column's FilterText is overwritten, and set to null when no entry matches. A
        // filter from an earlier call therefore never lingers. Matching compares the column
        // FieldName with the GetActualFieldname result using ordinal equality.
        if (report.Configuration != null)
        {
            if (report.Configuration.Columns != null)
            {
                foreach (ReportColumnInfo col in report.Configuration.Columns)
                {
                    DataPair val = filterDataList.FirstOrDefault(b => b.Name == col.FieldName);
                    if (val != null)
                        col.FilterText = (string)val.OutputValue;
                    else
                        col.FilterText = null;
                }
            }
        }

        // i is the 1-based count of every source row, kept or not. It feeds the duplicate id
        // suffix and selectedRowNo. list holds the ids already handed out in this call.
        int i = 0;
        List<string> list = new List<string>();


        foreach (ReportRow row in report.ReportViewResult.Rows)
        {
            i++;
            bool isValid = false;

            
            // Only an exact empty string skips the search; any other value, whitespace included,
            // goes through FilterRows.
            if (searchFilter == "")
            {
                isValid = true;
            }
            else 
            {
                isValid = FilterRows(row, report.Configuration.Columns, searchFilter);
            }

            Dictionary<string, object> r = new Dictionary<string, object>();
            // Stays true unless a column filter rejects one of this row's values below.
            bool isSelected = true;

            if (isValid)
            {
                int j = 0;
                foreach (DataPair datum in row.Data)
                {
                    // Columns are paired with data by position, so row.Data must match
                    // Configuration.Columns in order and have no more entries than it.
                    ReportColumnInfo reportColumn = report.Configuration.Columns[j];

                    //this is needed for not randomizing the column order everytime when we reload page so we are adding column index to the column name
                    string n = String.Format("{0}{1}{2}", datum.Name, NAME_INDEX_SPLITTER , j);
                    j = j + 1;
                    Type type = TypeUtilities.FindTypeByFullName(reportColumn.FullTypeName, true);
                    // Boolean and numeric columns are formatted without checking FilterText, so
                    // column filters only act on the remaining column types. A bool value "true"
                    // becomes "True" through ToTitleCase.
                    if (datum.OutputValue != null && type != null && type == typeof(bool))
                    {
                        if (System.Globalization.CultureInfo.CurrentCulture.TextInfo != null)
                            r[n] = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(datum.OutputValue.ToString());
                        else
                            r[n] = StringUtils.JoinStringToCamelCase(datum.OutputValue.ToString());
                    }
                    else if (type != null && FormatUtilities.IsNumber(type))
                    {
                        // The user's culture is cloned so that changing its decimal digits and
                        // group separator below does not alter the cached culture object.
                        System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo)Helpers.UserSpecificCache.GetUserCulture().Clone();
                        
                        string value = string.Empty;

                        // Picks the composite format string. The named number formats, or Custom
                        // options, take CultureHelper's pattern. StringFormat with a non-blank
                        // pattern uses the column's own pattern. Everything else prints the raw
                        // value with "{0}".
                        if (reportColumn.NumberFormat == NumberFormat.Number ||
                            reportColumn.NumberFormat == NumberFormat.Currency ||
                            reportColumn.NumberFormat == NumberFormat.Percent ||
                            reportColumn.NumberFormat == NumberFormat.Scientific ||
                            reportColumn.FormatOptions == NumberFormatOptions.Custom)
                        {
                            value = CultureHelper.GetNumberFormatString(reportColumn.NumberFormat);
                        }
                        else if (reportColumn.NumberFormat == NumberFormat.StringFormat && !string.IsNullOrWhiteSpace( reportColumn.StringFormat))
                        {
                            value = reportColumn.StringFormat;
                        }
                        else
                        {
                            value = "{0}";
                        }

                        string val;
                        // With Custom options the column supplies the decimal digits and
                        // separator. Otherwise the portal settings apply only when the portal
                        // customizes number formatting, and if not the user culture stays as is. A
                        // null separator becomes empty, which turns grouping off.
                        if (reportColumn.FormatOptions == NumberFormatOptions.Custom)
                        {
                            culture.NumberFormat.NumberDecimalDigits = reportColumn.Decimals;
                            culture.NumberFormat.NumberGroupSeparator = reportColumn.NumberGroupSeparator ?? string.Empty;
                        }
                        else
                        {
                            //Default
                            PortalSettings portalSettings = ServerCache.GetPortalSettings();
                            if (portalSettings.NumberFormatSource == NumberFormatSource.CustomizedInDecisionsPortal)
                            {
                                culture.NumberFormat.NumberDecimalDigits = portalSettings.DefaultNumberDecimalDigits;
                                culture.NumberFormat.NumberGroupSeparator = portalSettings.NumberGroupSeparator ?? string.Empty;
                            }
                        }
                        // Example: with a StringFormat of "{0:N}", portal digits of 2, separator
                        // "," and a culture using "." for decimals, 1234.5 becomes "1,234.50". A
                        // null value becomes an empty string.
                        val = datum.OutputValue != null ? string.Format(culture, value, datum.OutputValue) : string.Empty;
                        r[n] = val;
                    }
                    else
                    {
                        

                        if (reportColumn != null)
                        {
                            // The check is a case-insensitive substring test. A null value gives a
                            // null comparison, which is not true, so the row is rejected. The
                            // partly filled dictionary is thrown away with the row.
                            if (!string.IsNullOrEmpty(reportColumn.FilterText))
                            {
                                if ((datum.OutputValue?.ToString().IndexOf(reportColumn.FilterText, StringComparison.OrdinalIgnoreCase) >= 0) == false)
                                {
                                    isSelected = false;
                                    break; // no need to check other columns, it must be filtered out
                                }
                            }
                        }
                        // Link columns keep only the text from GetInlineFieldText, built from the
                        // value, row id and context id. The last argument is the inverse of
                        // isInDesignMode.
                        if (reportColumn.IsLink && datum.OutputValue != null)
                        {
                            var l = datum.OutputValue.ToString();
                            var url = ReportViewerHelper.GetInlineFieldText(l, row.RowId, report.ContextId,!isInDesignMode);
                            r[n] = url;
                        }
                        else if (datum.OutputValue != null && datum.OutputValue is DateTime)
                        {

                            // A CustomFormat column with an empty pattern falls back to the
                            // DateTime format. A pattern that DateTime.ToString rejects shows
                            // "Invalid Date Format" instead of failing the whole grid. Any other
                            // error in formatting drops to the fixed pattern in the outer catch.
                            DateTime dt = Convert.ToDateTime(datum.OutputValue);
                            try
                            {
                                if (reportColumn != null && reportColumn.DateTimeFormat == DateTimeFormat.CustomFormat)
                                {
                                    if (String.IsNullOrEmpty(reportColumn.StringFormat))
                                    {
                                        r[n] = ZalvoVia.Mvc.Host.Models.DateTimeUtilities.DateTimeFormatting(dt, DateTimeFormat.DateTime);

                                    }
                                    else
                                    {
                                        try
                                        {
                                            r[n] = dt.ToString(reportColumn.StringFormat);
                                        }catch(Exception)
                                        {
                                            r[n] = "Invalid Date Format";
                                        }
                                    }
                                }
                                else
                                {
                                    r[n] = ZalvoVia.Mvc.Host.Models.DateTimeUtilities.DateTimeFormatting(dt, reportColumn == null ? DateTimeFormat.DateTimeLocalized : reportColumn.DateTimeFormat);
                                
                                }
                            }
                            catch (Exception)
                            {
                                
                                r[n] = dt.ToString("MM-dd-yyyy tt h:mm:ss");
                            }
                        }
                        else if (datum.OutputValue != null && datum.OutputValue is ReportImageData)
                        {
                            // Image cells carry only the image's URL.
                            r[n] = ((ReportImageData)datum.OutputValue)?.ImageUrl;
                        }
                        else
                        {
                            if (datum.OutputValue != null)
                            {
                                // String values pass through HtmlToAscii and are then
                                // HTML-encoded, so markup in data shows as text. Other non-null
                                // types are stored unchanged, and null becomes an empty string.
                                if (datum.OutputValue is string)
                                    r[n] = System.Web.HttpUtility.HtmlEncode(StringUtils.HtmlToAscii(datum.OutputValue.ToString()));
                                else
                                    r[n] = datum.OutputValue;
                            }
                            else
                                r[n] = String.Empty;
                        }
                    }
                }

                if (isSelected)
                {
                    // Duplicate row ids get the 1-based source position appended. Example: if row
                    // ids 7 appear at source positions 2 and 5, the ids become "7" and "7_5".
                    if (!r.Keys.Contains("__id_"))
                    {
                        string prefixRow = row.RowId.ToString();
                        if (list.Contains(prefixRow))
                            prefixRow = string.Format("{0}_{1}", prefixRow, i);
                        r.Add("__id_", prefixRow);
                        list.Add(prefixRow);
                    }

                    // Actions are sent as a JSON string with dates in ISO form.
                    string s = Newtonsoft.Json.JsonConvert.SerializeObject(row.EntityActions,
                        new Newtonsoft.Json.Converters.IsoDateTimeConverter());
                    r.Add("_actions", s);

                    r.Add("_preview", row.PreviewText);

                    // Builds "Name=Value" pairs joined by commas. When a passed selection
                    // parameter has the same name and the same string value, this row becomes
                    // selectedRowNo. If several rows match, the last one wins.
                    string selectionParms = string.Empty;
                    if (row.SelectionParameters != null)
                    {
                        List<string> sp = new List<string>();
                        foreach (var selectionParameter in row.SelectionParameters)
                        {
                            sp.Add($"{selectionParameter.Name}={selectionParameter.OutputValue}");

                            if (rowSelectionParms != null && rowSelectionParms.Any(p => p.OutputValue != null && p.Name == selectionParameter.Name && p.OutputValue.ToString()== selectionParameter.OutputValue?.ToString()))
                            {
                                selectedRowNo = i - 1;
                            }
                        }
                        selectionParms = string.Join(",", sp);
                    }
                    r.Add("_SelectionParam", selectionParms);

                    rows.Add(r);

                    
                    // For each cell color entry, every row key whose GetActualFieldname equals the
                    // entry name gets its own coloring record. ColumnName is set to the full
                    // indexed key. OutputValue must be a ReportColors when it is not null, or the
                    // cast throws.
                    foreach (var colValues in row.CellColors)
                    {
                        if (r.ContainsKey("__id_"))
                        {
                            foreach (string k in r.Keys)
                            {   
                                if (GetActualFieldname(k).Equals(colValues.Name))
                                {
                                    ReportViewerCellColoring cellColor = new ReportViewerCellColoring();
                                    cellColor.RowID = r["__id_"].ToString();
                                    cellColor.ColumnName = k;
                                   
                                    if (colValues.OutputValue != null)
                                    {
                                        if (((ReportColors)colValues.OutputValue).Background != null)
                                            cellColor.BackGroundColor = getSixDigitHexColorCode(((ReportColors)colValues.OutputValue).Background.ColorName);
                                        if (((ReportColors)colValues.OutputValue).SelectedBackground != null)
                                            cellColor.BackGroundSelectedColor = getSixDigitHexColorCode(((ReportColors)colValues.OutputValue).SelectedBackground.ColorName);
                                        if (((ReportColors)colValues.OutputValue).Foreground != null)
                                            cellColor.ForeGroundColor = getSixDigitHexColorCode(((ReportColors)colValues.OutputValue).Foreground.ColorName);
                                        if (((ReportColors)colValues.OutputValue).SelectedForeground != null)
                                            cellColor.ForeGroundSelectedColor = getSixDigitHexColorCode(((ReportColors)colValues.OutputValue).SelectedForeground.ColorName);
                                        if (((ReportColors)colValues.OutputValue).ImageInfo != null)
                                            cellColor.IconImageUrl = HtmlHelperExtensions.GetImage(null, ((ReportColors)colValues.OutputValue).ImageInfo, null);
                                    }
                                    columnColoring.Add(cellColor);
                                }
                                
                            }
                        }
                    }

                    

                    // Background and foreground fall back to ConvertToColor when no six-digit code
                    // comes back and the brush has a theme key. Selected colors have no such
                    // fallback. One record is added per row that has row colors.
                    if (row.RowColors != null)
                    {
                        if (r.ContainsKey("__id_"))
                        {
                            ReportViewerCellColoring rowColor = new ReportViewerCellColoring();
                            rowColor.RowID = r["__id_"].ToString();
                            if (row.RowColors.Background != null)
                            {
                                rowColor.BackGroundColor = getSixDigitHexColorCode(row.RowColors.Background.ColorName);
                                if (rowColor.BackGroundColor == null && row.RowColors.Background.ThemeBrushKey != null)
                                {
                                    rowColor.BackGroundColor = HtmlHelperExtensions.ConvertToColor(null, row.RowColors.Background, false, true, false, true);
                                }
                            }
                            if (row.RowColors.SelectedBackground != null)
                                rowColor.BackGroundSelectedColor = getSixDigitHexColorCode(row.RowColors.SelectedBackground.ColorName);
                            if (row.RowColors.Foreground != null)
                            {
                                rowColor.ForeGroundColor = getSixDigitHexColorCode(row.RowColors.Foreground.ColorName);
                                if (rowColor.ForeGroundColor == null && row.RowColors.Foreground.ThemeBrushKey != null)
                                {
                                    rowColor.ForeGroundColor = HtmlHelperExtensions.ConvertToColor(null, row.RowColors.Foreground,false,false,true, true);
                                }
                            }

                            if (row.RowColors.SelectedForeground != null)
                                rowColor.ForeGroundSelectedColor = getSixDigitHexColorCode(row.RowColors.SelectedForeground.ColorName);
                            if (row.RowColors.ImageInfo != null)
                            {
                                rowColor.IconImageUrl = HtmlHelperExtensions.GetImage(null, row.RowColors.ImageInfo, null);
                            }
                            rowColoring.Add(rowColor);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// sidx is a comma list of "field@asc" or "field@desc" entries; other directions are ignored
    /// and a later entry for the same field replaces the earlier direction. An empty sidx returns
    /// inputRows itself, unsorted. Otherwise grping must not be null, at least one entry must be
    /// asc or desc, each entry must contain "@", and every row must hold every sort key.
    /// </summary>
    public void GetSortedRows(string sidx, List<string> grping, List<Dictionary<string, object>> inputRows,
        out List<Dictionary<string, object>> rows)
    {
        rows = inputRows;

        Dictionary<string, SortOrder> sortByDatta = new Dictionary<string, SortOrder>();

        if (!string.IsNullOrEmpty(sidx))
        {
            if (!string.IsNullOrEmpty(sidx))
            {
                string[] sidxs = sidx.Split(new char[] { ',' });

                foreach (var sIds in sidxs)
                {
                    string[] sidxvalues = sIds.Split(new char[] { '@' });

                    string fieldName = GetActualFieldname(sidxvalues[0]);
                    string sortOrder = sidxvalues[1];
                    switch (sortOrder)
                    {
                        case "asc":
                            if (!sortByDatta.ContainsKey(fieldName))
                                sortByDatta.Add(fieldName, SortOrder.Ascending);
                            else
                                sortByDatta[fieldName] = SortOrder.Ascending;
                            break;
                        case "desc":
                            if (!sortByDatta.ContainsKey(fieldName))
                                sortByDatta.Add(fieldName, SortOrder.Descending);
                            else
                                sortByDatta[fieldName] = SortOrder.Descending;
                            break;
                    }
                }
            }

            // Fields named in grping move to the front in grping order, followed by the remaining
            // sort fields. Union drops the repeated pairs. Example: sidx "City@asc,Name@desc" with
            // grping ["Name"] sorts by Name descending, then City ascending.
            var updatedSortByData = grping.SelectMany(a2 => sortByDatta, (a2, a1) => new { a1, a2 })
                .Where(a => a.a1.Key == a.a2).Select(a => a.a1).Union(sortByDatta);
            if(updatedSortByData != null)
            {
                sortByDatta = updatedSortByData.ToDictionary(r => r.Key, r => r.Value);
            }

            // The first field sets OrderBy or OrderByDescending, and each other field adds a
            // ThenBy in its own direction. Null values sort as DateTime.MinValue.
            string firstSortKey = sortByDatta.First().Key;
            SortOrder firstSortValue = sortByDatta[firstSortKey];

            if (firstSortValue == SortOrder.Ascending)
            {
                var ordered =
                    rows.OrderBy(
                        r => r[sortByDatta.First().Key] ?? DateTime.MinValue);

                foreach (KeyValuePair<string, SortOrder> sortby in sortByDatta)
                {
                    if (sortby.Key == firstSortKey)
                        continue;
                    if (sortby.Value == SortOrder.Ascending)
                    {
                        ordered = ordered.ThenBy(
                            b => b[sortby.Key] ?? DateTime.MinValue);
                    }
                    else
                    {
                        ordered = ordered.ThenByDescending(b => b[sortby.Key] ?? DateTime.MinValue);
                    }
                }

                // ToList builds a new list, so inputRows keeps its original order.
                rows = ordered.ToList();
            }
            else
            {
                var ordered =
                    rows.OrderByDescending(
                        r => r[sortByDatta.First().Key] ?? DateTime.MinValue);

                foreach (KeyValuePair<string, SortOrder> sortby in sortByDatta)
                {
                    if (sortby.Key == firstSortKey)
                        continue;
                    if (sortby.Value == SortOrder.Ascending)
                    {
                        ordered = ordered.ThenBy(
                            b => b[sortby.Key] ?? DateTime.MinValue);
                    }
                    else
                    {
                        ordered = ordered.ThenByDescending(b => b[sortby.Key] ?? DateTime.MinValue);
                    }
                }

                rows = ordered.ToList();
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one value contains text, compared case-insensitively; otherwise it
    /// returns false. DateTime values are compared through the text of their date part, whose form
    /// comes from the current culture, so the time of day is never searched.
    /// </summary>
    private bool FilterRows(ReportRow row, ReportColumnInfo[] columnInfo, string text)
    {
        
        foreach (DataPair datum in row.Data)
        {
            if (datum.OutputValue != null && datum.OutputValue is DateTime)
            {
                DateTime dt = Convert.ToDateTime(datum.OutputValue);
                if (!string.IsNullOrWhiteSpace(dt.Date.ToString()) &&
                    (dt.Date.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    return true;
                }
            }
            else
            {
                // A non-DateTime value is tested only when some column has the same FieldName, so
                // values with no matching column never make a row match.
                for (int i = 0; i < columnInfo.Length; i++)
                {
                    if (columnInfo[i].FieldName == datum.Name)
                    {
                        Type type = Type.GetType(columnInfo[i].FullTypeName);

                        if (typeof(DateTime?) == type)
                        {
                            if (datum.OutputValue != null &&
                                !string.IsNullOrWhiteSpace(datum.OutputValue.ToString()) &&
                                (datum.OutputValue.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (datum.OutputValue != null &&
                                !string.IsNullOrWhiteSpace(datum.OutputValue.ToString()) &&
                                (datum.OutputValue.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
          
}
