/*
 * Builds what the report viewer's grid, text view, aggregation, runtime-filter and tile displays
 * receive, all from a ReportViewContext. For hierarchical grids, GetHierarchicalViewResultData
 * gathers rows from the context's HierarchicalViewDataProvider and passes them to GetGridViewData.
 * GetGridViewData converts each row with ConvertReportRowToDictionary, which formats values by
 * column type and returns null for rows that fail a column's filter text. It then serializes each
 * remaining row to JSON and collects cell and row coloring. Non-URL images named in colorings are
 * loaded through GetReportImageData and stored in reportImagesCache under fresh GUID keys, which
 * GetImageInfoByImageId reads back later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Web;
using Newtonsoft.Json;
using TorveNor;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.Tiles;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report.Chart;

namespace TorveNor.Design.Report.Service.Utils
{
    public static partial class ReportHelper 
    {
        #region Get Result Datas

        /// <summary>
        /// Without a parentId, the result holds the page's top-level parents first, then the
        /// children of every expanded id that matches a row already collected. These children are
        /// appended after all parents, not placed under each one. With a parentId, only that
        /// parent's children are returned. Example: parents A and B with expanded {B, X} give A, B,
        /// then B's children; X is ignored. If the context, its result or its provider is null, an
        /// empty row set is still passed on for conversion.
        /// </summary>
        public static GridViewResultData GetHierarchicalViewResultData(ReportViewContext reportViewContext, DataPair[] selectionParams, string parentId, int pageIndex, bool isInDesignMode, string[] expandedRows)
        {
            List<HierarchicalViewRow> dataRows = new List<HierarchicalViewRow>();

            if (reportViewContext?.ReportViewResult?.HierarchicalViewDataProvider != null)
            {
                string childFieldName = reportViewContext.ReportViewResult.HierarchicalViewDataProvider.ChildFieldName;

                if (string.IsNullOrEmpty(parentId))
                {
                    dataRows.AddRange(reportViewContext.ReportViewResult.HierarchicalViewDataProvider.GetTopLevelParents(pageIndex, expandedRows));

                    // our top level Parents may have things to expand as well
                    string[] expandedToUse;

                    // A null expandedRows only makes this loop run zero times. The provider calls
                    // still receive the original, possibly null, array.
                    if (expandedRows == null)
                    {
                        expandedToUse = new string[0];
                    }
                    else
                    {
                        expandedToUse = expandedRows;
                    }

                    foreach (string expandedId in expandedToUse)
                    {
                        // dataRows grows inside this loop, so the order of expandedRows matters.
                        // With expanded {B, B1}, where B1 is a child of B, B's children are added
                        // first, and then B1 matches and its children are appended too. Reversed
                        // as {B1, B}, B1 finds no match.
                        if (dataRows.Any(row => row.RowIdKey.Equals(expandedId)))
                        {
                            dataRows.AddRange(reportViewContext.ReportViewResult.HierarchicalViewDataProvider.GetChildrenReportRows(expandedId, expandedRows));
                        }
                    }
                }
                else
                {
                    dataRows.AddRange(reportViewContext.ReportViewResult.HierarchicalViewDataProvider.GetChildrenReportRows(parentId, expandedRows));
                }
            }

            // Id assignment, selection lookup and coloring all happen in GetGridViewData. Its
            // result is wrapped together with the context.
            var gridViewData = GetGridViewData(reportViewContext, dataRows.ToArray(), selectionParams, isInDesignMode);
            return new GridViewResultData(reportViewContext, gridViewData);
        }

        /// <summary>
        /// Copies the text output and paging state of the context into a transfer object for the
        /// text view. Only the context itself is checked for null before its members are read.
        /// </summary>
        public static TextViewResultData GetTextViewResultData(ReportViewContext reportContext)
        {
            if (reportContext == null)
                throw new ArgumentNullException("reportContext");

            return new TextViewResultData
                       {
                           ReportContextId = reportContext.ContextId,
                           TextOutput = reportContext.ReportViewResult.TextOutput,
                           PageIndex = reportContext.PageIndex,
                           RowsPerPage = reportContext.Configuration.RowsPerPage,
                           TotalPages = reportContext.PageCount,
                           TotalRowsCount = reportContext.DataViewRowCount,
                           UnknownPageCount = reportContext.UnknownPageCount,
                           UseMainGroupingInTextViews = reportContext.UseMainGroupingInTextViews,
                           IsLastPage = reportContext.IsLastPage,
                           DefaultTextViewGroupName = reportContext.DefaultTextViewGroupName
                       };
        }

        /// <summary>
        /// Chooses the image source by ImageType: RawData returns the bytes held in the info,
        /// StoredImage loads by ImageId through ImageService, and Document renders the document as
        /// PNG through DocumentService. Both service calls run under the current user context. Any
        /// other type, Url included, returns null.
        /// </summary>
        private static byte[] GetReportImageData(ImageInfo imageInfo)
        {
            byte[] rawData = null;

            switch (imageInfo.ImageType)
            {
                case ImageInfoType.RawData:
                    rawData = imageInfo.RawData;
                    break;
                case ImageInfoType.StoredImage:
                    rawData = ImageService.Instance.GetStoredImageById(UserContextHolder.GetCurrent(), imageInfo.ImageId);
                    break;
                case ImageInfoType.Document:
                    rawData = DocumentService.Instance.GetDocumentDataAsPng(UserContextHolder.GetCurrent(), imageInfo.DocumentId).Contents;
                    break;
            }

            return rawData;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Hierarchical overload that runs the ReportRow conversion and then adds the leaf flag. A
        /// null result, meaning the row was filtered out, stays null.
        /// </summary>
        internal static Dictionary<string, object> ConvertReportRowToDictionary(HierarchicalViewRow row, ReportViewContext context, bool isInDesignMode)
        {
            Dictionary<string, object> dictionary = ConvertReportRowToDictionary((ReportRow)row, context, isInDesignMode);
            if (dictionary != null)
                dictionary["__isLeaf__"] = row.IsLeaf;

            return dictionary;
        }

        /// <summary>
        /// Turns one row into a dictionary of display values keyed by field name, then
        /// NAME_INDEX_SPLITTER, then column position, so the same field in two columns gets two
        /// keys. Example: field Amount at position 2 becomes Amount, the splitter, then 2. The
        /// values in row.Data are paired with context.Configuration.Columns by position, so both
        /// must list columns in the same order. Returns null when any column's filter text excludes
        /// the row.
        /// </summary>
        internal static Dictionary<string, object> ConvertReportRowToDictionary(ReportRow row, ReportViewContext context, bool isInDesignMode)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            // A null context gives an empty dictionary rather than null. GetGridViewData therefore
            // still emits the row, carrying only the id and meta fields it adds itself.
            if (context == null)
                return dictionary;

            int columnIndex = 0;
            CultureInfo cultureInfo = context.Culture;
            foreach (DataPair pair in row.Data)
            {
                ReportColumnInfo columnInfo = context.Configuration.Columns[columnIndex];
                string name = string.Format("{0}{1}{2}", pair.Name, NAME_INDEX_SPLITTER, columnIndex);
                columnIndex++;

                new DataPair(name, pair.OutputValue);

                // When the column's type name resolves to null, the whole formatting block is
                // skipped and no entry is written for this column.
                Type type = TypeUtilities.FindTypeByFullName(columnInfo.FullTypeName, true);

                try
                {
                    if (type != null)
                    {
                        // A value whose text equals the definition's null placeholder is stored as
                        // that placeholder. The continue also skips the filter-text check for this
                        // column.
                        if (context.OverrideDisplayOfNullValues)
                        {
                            if (pair?.OutputValue?.ToString() == context.ReportDefinition?.DisplayValueForNullData)
                            {
                                dictionary[name] = context.ReportDefinition?.DisplayValueForNullData;
                                continue;
                            }
                        }

                        // The order of these checks decides the formatting. bool, numeric, date
                        // and enum types are tested before IsLink, so a numeric link column is
                        // formatted as a number. Image columns yield their URL, and a null value
                        // becomes an empty string.
                        if (pair.OutputValue != null)
                        {
                            if (type == typeof(bool))
                            {
                                dictionary[name] = GetFormattedBooleanValue(pair.OutputValue);
                            }
                            else if (FormatUtilities.IsNumber(type))
                            {
                                dictionary[name] = GetFormattedNumericFieldValue(pair.OutputValue, columnInfo, cultureInfo);
                            }
                            else if (FormatUtilities.IsDateTime(type))
                            {
                                dictionary[name] = GetFormattedDateTimeFieldValue(pair.OutputValue, columnInfo);
                            }
                            else if (type.IsEnum)
                            {
                                dictionary[name] = Enum.GetName(type, pair.OutputValue);
                            }
                            else if (columnInfo.IsLink)
                            {
                                dictionary[name] = GetLinkFieldData(columnInfo, pair, row, isInDesignMode);
                            }
                            else if (type == typeof(ReportImageData))
                            {
                                dictionary[name] = ((ReportImageData)pair.OutputValue)?.ImageUrl;
                            }
                            else
                            {
                                // Strings are reduced from HTML to plain text, keeping line breaks
                                // only when the column allows them, and then HTML-encoded. Other
                                // objects are stored as they are and left to the JSON serializer.
                                string stringValue = pair.OutputValue as string;
                                if (stringValue != null)
                                {
                                    stringValue = HttpUtility.HtmlEncode(StringUtils.HtmlToAscii(stringValue, false, false, true, columnInfo.AllowLineBreaks));
                                    dictionary[name] = stringValue;
                                }
                                else
                                {
                                    dictionary[name] = pair.OutputValue;
                                }
                            }
                        }
                        else
                        {
                            dictionary[name] = string.Empty;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A failing formatter blanks only this cell and logs at debug level, so one
                    // bad value does not stop the rest of the grid.
                    dictionary[name] = string.Empty;
                    log.Debug(exception, "Error occurs while converting value for column " + name + " of type " + type?.Name + " for report " + context.ReportName);
                }

                // The filter text is URL-decoded and searched case-insensitively in the
                // HTML-decoded display value. A miss in any single column drops the whole row.
                // Example: filter ab%20c decodes to "ab c" and matches the display value XAB C, so
                // the row is kept. An empty or non-string value never excludes a row.
                if(columnInfo != null && !string.IsNullOrEmpty(columnInfo.FilterText))
                {
                    string toFindValue = HttpUtility.UrlDecode(columnInfo.FilterText);
                    string displayValue = dictionary[name] as string;

                    if (!string.IsNullOrEmpty(displayValue) && -1 == HttpUtility.HtmlDecode(displayValue)?.IndexOf(toFindValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }
            }

            return dictionary;
        }

        #endregion

        #region GetGridViewData

        /// <summary>
        /// Produces the grid payload: one JSON string per row that is kept, plus lists of cell and
        /// row coloring. count is the 1-based position in reportRows and also advances for rows
        /// that were filtered out. So SelectedRowIndex and any suffixed ids refer to input
        /// positions, not to positions in JsonRows.
        /// </summary>
        public static GridViewRowsData GetGridViewData<T>(ReportViewContext context, T[] reportRows, DataPair[] selectionParams, bool isInDesignMode = false) 
            where T : ReportRow
        {
            if (context == null)
                return null;

            GridViewRowsData returnValue = new GridViewRowsData();
            List<ReportViewerCellColorInfo> gridColumnColoring = new List<ReportViewerCellColorInfo>();
            List<ReportViewerCellColorInfo> gridRowColoring = new List<ReportViewerCellColorInfo>();

            int count = 0;
            HashSet<string> existingRowIds = new HashSet<string>();
            List<string> convertedRows = new List<string>();
            
            foreach (T reportRow in reportRows)
            {
                ReportRow tmpReportRow = (ReportRow)reportRow;
                // tmpReportRow has the static type ReportRow, so the base overload runs here. This
                // is why the hierarchical flags are set further down.
                Dictionary<string, object> dictionary = ConvertReportRowToDictionary(tmpReportRow, context, isInDesignMode);
                count++;

                #region traditional report service

                if (dictionary != null)
                {
                    // Repeated RowIds are made unique by adding the row's position. Example: rows
                    // 1 and 3 both with RowId 7 become "7" and "7_3". The suffixed id is recorded
                    // as well.
                    if (!dictionary.ContainsKey("__id_"))
                    {
                        string id = tmpReportRow.RowId.ToString();

                        if (existingRowIds.Contains(id))
                        {
                            id = string.Format("{0}_{1}", id, count);
                        }
                        
                        dictionary["__id_"] = id;
                        existingRowIds.Add(id);
                    }

                    // key_field is filled from RowIdKey only when the conversion has not already
                    // produced that key.
                    if (!dictionary.ContainsKey("key_field"))
                    {
                        dictionary["key_field"] = tmpReportRow.RowIdKey;
                    }

                    dictionary["_actions"] = tmpReportRow.EntityActions;
                    dictionary["_preview"] = tmpReportRow.PreviewText;

                    // Hierarchical rows get both flags here, because the conversion above did not
                    // set __isLeaf__.
                    if (tmpReportRow is HierarchicalViewRow)
                    {
                        HierarchicalViewRow row = tmpReportRow as HierarchicalViewRow;

                        dictionary["__isLeaf__"] = row.IsLeaf;
                        dictionary["__isExpanded__"] = row.IsExpanded;
                    }

                    // Selection parameters become comma-joined name=value text, such as
                    // Id=5,Type=A, and rows without any get an empty string. A row is selected
                    // when a caller parameter has the same name and the same string value. When
                    // several rows match, the last one wins.
                    string selectionParam = string.Empty;
                    if (tmpReportRow.SelectionParameters != null)
                    {
                        List<string> selParams = new List<string>();
                        foreach (DataPair selectionParameter in tmpReportRow.SelectionParameters)
                        {
                            selParams.Add(string.Format("{0}={1}", selectionParameter.Name, selectionParameter.OutputValue));

                            if (selectionParams != null && selectionParams.Any(s => s.OutputValue != null && s.Name == selectionParameter.Name && s.OutputValue.ToString() == selectionParameter.OutputValue?.ToString()))
                            {
                                // A selection parameter with a null OutputValue does not match
                                // any of the caller's selectionParams.
                                returnValue.SelectedRowIndex = count - 1;
                            }
                        }
                        selectionParam = string.Join(",", selParams);
                    }
                    dictionary["_SelectionParam"] = selectionParam;

                    // Each row is serialized on its own, so JsonRows is an array of separate JSON
                    // object strings.
                    convertedRows.Add(JsonConvert.SerializeObject(dictionary));
                }

                #endregion

                // Rows rejected by the filter text get no coloring entries.
                if (dictionary == null)
                    continue;

                #region Coloring

                // Each cell color is matched against every key through GetActualFieldname, so a
                // field shown in several columns gets one entry per column. A color with a null
                // value still adds an entry that carries only the row id and column name. Colors
                // are converted to six-digit hex, and font attributes are copied only when
                // OverrideFont is set.
                foreach (DataPair cellColor in tmpReportRow.CellColors)
                {
                    foreach(string key in dictionary.Keys)
                    {
                        if(GetActualFieldname(key).Equals(cellColor.Name))
                        {
                            ReportViewerCellColorInfo coloringInfo = new ReportViewerCellColorInfo();
                            coloringInfo.RowID = dictionary["__id_"].ToString();
                            coloringInfo.ColumnName = key;

                            if (cellColor.OutputValue != null)
                            {
                                if (((ReportColors)cellColor.OutputValue).Background != null)
                                {
                                    coloringInfo.BackGroundColor = GetSixDigitHexColorCode(((ReportColors)cellColor.OutputValue).Background.ColorName);
                                }
                                if (((ReportColors)cellColor.OutputValue).SelectedBackground != null)
                                {
                                    coloringInfo.BackGroundSelectedColor = GetSixDigitHexColorCode(((ReportColors)cellColor.OutputValue).SelectedBackground.ColorName);
                                }
                                if (((ReportColors)cellColor.OutputValue).Foreground != null)
                                {
                                    coloringInfo.ForeGroundColor = GetSixDigitHexColorCode(((ReportColors)cellColor.OutputValue).Foreground.ColorName);
                                }
                                if (((ReportColors)cellColor.OutputValue).SelectedForeground != null)
                                {
                                    coloringInfo.ForeGroundSelectedColor = GetSixDigitHexColorCode(((ReportColors)cellColor.OutputValue).SelectedForeground.ColorName);
                                }
                                if (((ReportColors)cellColor.OutputValue).OverrideFont)
                                {
                                    coloringInfo.FontAttributes = GetFontAttributes(((ReportColors)cellColor.OutputValue).FontAttributes);
                                }

                                coloringInfo.OverrideFont = ((ReportColors)cellColor.OutputValue).OverrideFont;
                                coloringInfo.CssClassName = ((ReportColors)cellColor.OutputValue).CssClassName;

                                if(((ReportColors)cellColor.OutputValue).ImageInfo != null)
                                {
                                    ImageInfo imageInfo = ((ReportColors)cellColor.OutputValue).ImageInfo;

                                    // URL images are sent to the client as they are. Every other
                                    // kind is loaded now and cached under a new GUID, which the
                                    // client later resolves through GetImageInfoByImageId.
                                    if (imageInfo.ImageType == ImageInfoType.Url)
                                    {
                                        coloringInfo.IconImageUrl = imageInfo.ImageUrl;
                                    }
                                    else
                                    {
                                        string imageId = Guid.NewGuid().ToString();
                                        reportImagesCache[imageId] = GetReportImageData(imageInfo);
                                        coloringInfo.ImageId = imageId;
                                    }
                                }
                            }

                            gridColumnColoring.Add(coloringInfo);
                        }
                    }
                }

                // Row-level coloring adds one entry per row, with the same color rules as cells
                // but no column name. Its images go through SaveImageInCache, which returns an
                // empty id when no bytes could be loaded.
                if (tmpReportRow.RowColors != null && dictionary.ContainsKey("__id_"))
                {
                    ReportViewerCellColorInfo coloringInfo = new ReportViewerCellColorInfo();
                    coloringInfo.RowID = dictionary["__id_"].ToString();

                    if (tmpReportRow.RowColors.Background != null)
                    {
                        coloringInfo.BackGroundColor = GetSixDigitHexColorCode(tmpReportRow.RowColors.Background.ColorName);
                    }
                    if (tmpReportRow.RowColors.SelectedBackground != null)
                    {
                        coloringInfo.BackGroundSelectedColor = GetSixDigitHexColorCode(tmpReportRow.RowColors.SelectedBackground.ColorName);
                    }
                    if (tmpReportRow.RowColors.Foreground != null)
                    {
                        coloringInfo.ForeGroundColor = GetSixDigitHexColorCode(tmpReportRow.RowColors.Foreground.ColorName);
                    }
                    if (tmpReportRow.RowColors.SelectedForeground != null)
                    {
                        coloringInfo.ForeGroundSelectedColor = GetSixDigitHexColorCode(tmpReportRow.RowColors.SelectedForeground.ColorName);
                    }
                    if (tmpReportRow.RowColors.OverrideFont)
                    {
                        coloringInfo.FontAttributes = GetFontAttributes(tmpReportRow.RowColors.FontAttributes);
                    }

                    coloringInfo.OverrideFont = tmpReportRow.RowColors.OverrideFont;
                    coloringInfo.CssClassName = tmpReportRow.RowColors.CssClassName;

                    if(tmpReportRow.RowColors.ImageInfo != null)
                    {
                        ImageInfo imageInfo = tmpReportRow?.RowColors?.ImageInfo;
                        if(imageInfo != null)
                        {
                            if (imageInfo.ImageType == ImageInfoType.Url)
                            {
                                coloringInfo.IconImageUrl = imageInfo.ImageUrl;
                            }
                            else
                            {
                                coloringInfo.ImageId = SaveImageInCache(imageInfo);
                            }
                        }
                    }

                    gridRowColoring.Add(coloringInfo);
                }

                #endregion
            }

            // The lists are turned into arrays only after every row has been processed.
            returnValue.JsonRows = convertedRows.ToArray();
            returnValue.GridColumnColoring = gridColumnColoring.ToArray();
            returnValue.GridRowColoring = gridRowColoring.ToArray();

            return returnValue;
        }

        /// <summary>
        /// Loads the image bytes and stores them under a new GUID, returning that id. When no bytes
        /// are found nothing is cached and an empty string is returned.
        /// </summary>
        internal static string SaveImageInCache(ImageInfo image)
        {
            byte[] rawData = GetReportImageData(image);
            if (rawData != null)
            {
                string imageId = Guid.NewGuid().ToString();
                reportImagesCache[imageId] = rawData;

                return imageId;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads back bytes stored under an id that SaveImageInCache or GetGridViewData handed out.
        /// </summary>
        public static byte[] GetImageInfoByImageId(string imageId)
        {
            return reportImagesCache[imageId];
        }

        #endregion

        #region Aggregations

        /// <summary>
        /// An iterator that runs only when enumerated. For each subtotal field it yields every
        /// intersection value lying in the last summary row named Total and in the column whose
        /// name equals the field's OutputName. It yields nothing when Aggregations is null or has
        /// no Total row. Fields without a matching column are skipped.
        /// </summary>
        public static IEnumerable<AggregationViewInfo> GetTotalAggregations(Output Aggregations, List<SubCalcFieldDefinition> subTotalFields)
        {
            if (Aggregations != null)
            {
                DataDimension totalRow = Aggregations.Rows.LastOrDefault(item => item.DimensionType == DataDimensionType.Summary && item.Name == "Total");

                if (totalRow != null)
                {
                    foreach (SubCalcFieldDefinition subTotal in subTotalFields)
                    {
                        var totalColumn = Aggregations.Columns.FirstOrDefault(item => item.Name == subTotal.OutputName);
                        if (totalColumn != null)
                        {
                            foreach (IntersectionData data in Aggregations.IntersectionData)
                            {
                                if (data.Column.DimensionId == totalColumn.DimensionId && data.Row.DimensionId == totalRow.DimensionId)
                                {
                                    yield return new AggregationViewInfo(subTotal, data.ComputedValue);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields each field's OutputName, in list order.
        /// </summary>
        public static IEnumerable<string> GetSeriesList(List<SubCalcFieldDefinition> subTotalFields)
        {
            foreach (SubCalcFieldDefinition seriesItem in subTotalFields)
            {
                yield return seriesItem.OutputName;
            }
        }

        /// <summary>
        /// Produces one AggregationGroupInfo per path, holding one group per series name. Items are
        /// wrapped only when the series name matches a subcalc field's OutputName. Otherwise the
        /// group is kept but its item array is empty.
        /// </summary>
        public static AggregationGroupInfo[] GetGroupAggregation(Dictionary<ChartSource.PathInfo, Dictionary<string, List<AggregatedDataItem>>> aggData, List<SubCalcFieldDefinition> subCallField)
        {
            List<AggregationGroupInfo> list = new List<AggregationGroupInfo>();
            foreach (KeyValuePair<ChartSource.PathInfo, Dictionary<string, List<AggregatedDataItem>>> pathInfoPair in aggData)
            {
                List<AggregationDataGroup> featureDataGroup = new List<AggregationDataGroup>();
                foreach (KeyValuePair<string, List<AggregatedDataItem>> dataItem in pathInfoPair.Value)
                {
                    AggregationDataGroup dataGroup = new AggregationDataGroup();
                    dataGroup.Name = dataItem.Key;

                    var fuction = subCallField.FirstOrDefault(c => c.OutputName == dataItem.Key);
                    List<AggregatedDataItemInfo> cat = new List<AggregatedDataItemInfo>();
                    if (fuction != null)
                    {
                        // A new clone of the root user's culture is made for each matching group
                        // and shared by all items in that group.
                        CultureInfo tmpCulture = (CultureInfo)UserContextHolder.GetRootUserContext().GetUserCulture().Clone();
                        for (int i = 0; i < dataItem.Value.Count; i++)
                        {
                            AggregatedDataItemInfo aggregatedDataItemInfo = new AggregatedDataItemInfo(dataItem.Value[i], tmpCulture);
                            cat.Add(aggregatedDataItemInfo);
                        }
                    }
                    dataGroup.AggregationDataItem = cat.ToArray();
                    featureDataGroup.Add(dataGroup);
                }
                list.Add(new AggregationGroupInfo() { PathInfo = pathInfoPair.Key.ToString(), AggregationDataGroup = featureDataGroup.ToArray() });
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns null for a null context or column. Otherwise it gathers the display values of
        /// every runtime-editable filter on the same field name. Filters that are not
        /// GenericFieldFilter compare as a null name and are dropped by OfType even if they
        /// matched.
        /// </summary>
        public static RuntimeFilterInfo[] GetRuntimeFilterDataByColumn(ReportViewContext context, ReportColumn reportColumn)
        {
            if (context == null)
            {
                return null;
            }

            if (reportColumn == null)
            {
                return null;
            }

            IReportFilter[] appliedFilters = context.RuntimeEditable.Where(t => (t as GenericFieldFilter)?.Field.FieldName == reportColumn.FieldData.FieldName).ToArray();
            List<RuntimeFilterInfo> runtimeFilterInfo = new List<RuntimeFilterInfo>();
            foreach (GenericFieldFilter appliedFilter in appliedFilters?.OfType<GenericFieldFilter>() ?? new GenericFieldFilter[0])
            {
                runtimeFilterInfo.AddRange(GetDisplayValueOfRuntimeFilters(appliedFilter));
            }

            return runtimeFilterInfo.ToArray();
        }

        /// <summary>
        /// Builds one entry per filter value pair, holding the pair name, its display text and the
        /// filter's field name. A null filter gives an empty array.
        /// </summary>
        public static RuntimeFilterInfo[] GetDisplayValueOfRuntimeFilters(GenericFieldFilter fieldFilter)
        {
            List<RuntimeFilterInfo> runtimeFilterInfo = new List<RuntimeFilterInfo>();

            if (fieldFilter != null)
            {
                DataPair[] filters = fieldFilter.GetFilterValues();
                string fieldName = fieldFilter?.Field.FieldName;

                foreach (var appliedFilter in filters ?? new DataPair[0])
                {
                    runtimeFilterInfo.Add(new RuntimeFilterInfo(appliedFilter.Name, GetDisplayValueFromRuntimeFilters(appliedFilter.OutputValue), fieldName));
                }
            }

            return runtimeFilterInfo.ToArray();
        }

        /// <summary>
        /// A string array is joined with commas and no spaces, so {"A","B"} becomes A,B. Date-time
        /// values go through CultureHelper, other values through ToString, and null stays null.
        /// </summary>
        public static string GetDisplayValueFromRuntimeFilters(object value)
        {
            string runtimeFilter = null;

            if (value != null)
            {
                Type type = value.GetType();
                if (type == typeof(string[]))
                {
                    runtimeFilter = string.Join(",", value as string[]);
                }
                else if (FormatUtilities.IsDateTime(type))
                {
                    runtimeFilter = CultureHelper.GetDateTimeFormattedValue(value);
                }
                else
                {
                    runtimeFilter = value.ToString();
                }
            }

            return runtimeFilter;
        }

        #endregion

        /// <summary>
        /// Replaces the stored context's column configuration with the definition's columns, in
        /// definition order, and marks the definition as changed. Order matters because
        /// ConvertReportRowToDictionary pairs values with columns by position. Nothing happens if
        /// no context with a configuration is stored under the definition's ReportContextId.
        /// </summary>
        public static void UpdateConfigurationByReportDefinition(ReportDefinition reportDefinition)
        {
            if (reportDefinition != null)
            {
                var reportViewContext = ReportViewContextStorage.GetById(reportDefinition.ReportContextId);
                if (reportViewContext != null && reportViewContext.Configuration != null)
                {
                    List<ReportColumnInfo> columnInfos = new List<ReportColumnInfo>();
                    foreach (var column in reportDefinition.Columns)
                    {
                        columnInfos.Add(new ReportColumnInfo(column));
                    }

                    reportViewContext.Configuration.Columns = columnInfos.ToArray();
                    reportViewContext.Configuration.HasReportDefinitionChanged = true;

                }
            }
        }

        /// <summary>
        /// Builds one tile for each provider whose FieldName matches an available field, titled
        /// with that field's default display name. Providers with no match are skipped. Every
        /// DataTable row is then fed to every tile, and the tiles are stored on the context and
        /// returned. A null context or definition returns null and leaves context.Tiles unchanged.
        /// </summary>
        public static Tile[] GetTiles(ReportViewContext context, DataTable dataTable)
        {
            if (context == null)
                return null;

            ReportDefinition definition = context.ReportDefinition;
            if (definition == null)
                return null;

            List<Tile> tilesList = new List<Tile>();
            ReportFieldData[] fields = definition.GetAvailableFields(true);

            foreach (ITileProvider tileProvider in definition.TileProviders ?? new ITileProvider[0])
            {
                ReportFieldData tileProviderField = fields.FirstOrDefault(item => item.Name.Equals(tileProvider.FieldName));
                
                if (tileProviderField != null)
                {
                    tilesList.Add(new Tile(tileProvider, tileProviderField.DefaultDisplayName, definition));
                }
            }

            if (dataTable != null && dataTable.Rows != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    foreach (Tile tile in tilesList)
                    {
                        tile.ProcessRow(row);
                    }
                }
            }

            context.Tiles = tilesList.ToArray();
            return context.Tiles;
        }

        /// <summary>
        /// Throws a BusinessRuleException carrying the message of the first InvalidDataSource among
        /// the definition's filters. A null definition returns without any check.
        /// </summary>
        public static void CheckForInvalidDataSource(ReportDefinition reportDefinition)
        {
            InvalidDataSource dataSource = reportDefinition?.Filters.OfType<InvalidDataSource>().FirstOrDefault();

            if (dataSource != null)
            {
                throw new BusinessRuleException(dataSource.Message);
            }
        }
    }
}
