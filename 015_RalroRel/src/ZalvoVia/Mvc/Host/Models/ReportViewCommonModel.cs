/*
 * Builds the models that report views are rendered from. ReportViewCommonModel wraps one of three
 * sources (a ReportViewerPart, a MatrixPart or a ReportViewContext), and each goes into a
 * ReportContextInfo. Only the context constructor fills the viewer ids, grid settings and designer
 * settings. ReportViewConfigurationModel then reads such a model to build grid column descriptors
 * and default grouping, sorting, filtering and runtime-filter arrays. Every report column is keyed
 * as field name, "_SPLITTER_" and its position in the configuration. ColumnRuntimeFilterInfo and
 * LiveUpdateColumnOptions are JSON shapes with camelCase member names.
 */
using Welnotec.Components.Page.ReportViewer;
using System;
using TorveNor.Design.Report.Service.Comunication;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Report;
using TorveNor.Design;
using Newtonsoft.Json;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Utilities;
using Welnotec.Components.Page.Matrix;

namespace ZalvoVia.Mvc.Host.Models
{
    /// <summary>
    /// The constructors set at most one of ReportViewerPart and MatrixPart, and the context
    /// constructor sets neither. ReportGridSettings and DesignerSettings stay null unless the
    /// ReportViewContext constructor was used. The remaining properties are left for callers to
    /// assign.
    /// </summary>
    public class ReportViewCommonModel
    {
        /// <summary>
        /// For ReportViewerPart
        /// </summary>
        /// <param name="rvsp"></param>
        public ReportViewCommonModel(ReportViewerPart rvsp)
        {
            this.ReportContextInfo = new ReportContextInfo(rvsp);
            // The viewer model starts empty here, and no ids are copied into it from the part.
            this.ReportViewerModel = new ReportViewerModel();
            this.ReportViewerPart = rvsp;
        }

        /// <summary>
        /// For MatrixPart
        /// </summary>
        /// <param name="matrixPart"></param>
        public ReportViewCommonModel(MatrixPart matrixPart)
        {
            this.ReportContextInfo = new ReportContextInfo(matrixPart);
            this.ReportViewerModel = new ReportViewerModel();
            this.MatrixPart = matrixPart;
        }

        /// <summary>
        /// For RSReportViewControl
        /// </summary>
        /// <param name="context"></param>
        public ReportViewCommonModel(ReportViewContext context)
        {
            this.ReportContextInfo = new ReportContextInfo(context);
            // The component id is a fresh GUID for each model, so two models built from the same
            // context get different component ids. Both the report context id and the instance id
            // take the context's ContextId.
            this.ReportViewerModel = new ReportViewerModel
            {
                ComponentId = Guid.NewGuid().ToString(),
                ReportContextId = context.ContextId,
                ReportId = context.ReportId,
                FolderId = context.FolderId,
                InstanceId = context.ContextId,
            };

            this.ReportGridSettings = new ReportGridSettings(context);
            this.DesignerSettings = new DesignerSettings();
        }        

        public ReportContextInfo ReportContextInfo { get; set; }
        public ReportViewerModel ReportViewerModel { get; set; }
        public ReportViewerPart ReportViewerPart { get; set; }
        public MatrixPart MatrixPart { get; set; }
        public ReportGridSettings ReportGridSettings { get; set; }
        public DesignerSettings DesignerSettings { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsDesignTime { get; set; }
        public ReportViewConfigurationModel ReportViewConfigurationModel { get; set; }
        public ReportContextOptions ReportContextOptions { get; set; }
        public DataPair[] SelectionParams { get; set; }
        public ColumnRuntimeFilterInfo[] ColumnRuntimeFilterInfo { get; set; }
        public bool IsDrillDownReport { get; set; }
    }

    public class ReportViewConfigurationModel
    {
        /// <summary>
        /// Builds the column list first, because the grouping lookup searches it by name. It then
        /// derives the sort, filter, runtime-filter and grouping arrays, each of which refers to
        /// columns by that name key. Both model and its ReportContextInfo must be non-null, since
        /// only the grid-style lookup checks for null.
        /// </summary>
        public ReportViewConfigurationModel(ReportViewCommonModel model)
        {
            // The old grid style is the default, and it also applies when ReportGridSettings is
            // null, as it is for the part constructors. Under that style the report's own __id_
            // column is hidden.
            var isNewGridstyle = false;
            if (model != null && model.ReportGridSettings != null)
                isNewGridstyle = model.ReportGridSettings.IsNewGridStyle;            

            // The list is dynamic so that the grouping lookup can read the name member of the
            // anonymous objects at run time.
            List<dynamic> columns = new List<dynamic>();

            // Report columns are added only when ReportName is non-blank. Otherwise the list holds
            // only the fixed columns below.
            if (!String.IsNullOrWhiteSpace(model.ReportContextInfo.ReportName))
            {
                // Each name is the field name, "_SPLITTER_" and the position that Array.IndexOf
                // returns, so repeated field names stay distinct. For example, a second Amount
                // column at position 3 becomes Amount_SPLITTER_3. The same position is also sent
                // as attrs.data.index.
                columns.AddRange(model.ReportContextInfo.ReportViewContext.Configuration.Columns.Select(
                    (column) => {
                        // The table is always "Report" and cells are never editable. When
                        // FontAttributes is null, the font style falls back to "normal", underline
                        // to false, and font and colour to null. Alignment and wrapping are sent
                        // as their ToString text.
                        return new
                        {
                            name = column.FieldName + "_SPLITTER_" + Array.IndexOf(model.ReportContextInfo.ReportViewContext.Configuration.Columns, column),
                            width = column.Width,
                            hidden = !column.IsVisible || (isNewGridstyle == false && column.FieldName == "__id_"),
                            locked = column.Locked,
                            attrs = new
                            {
                                data = new
                                {
                                    index = Array.IndexOf(model.ReportContextInfo.ReportViewContext.Configuration.Columns, column),
                                    colName = column.FieldName,
                                    table = "Report",
                                    extraData = column.ExtraData,
                                    additionalSorting = column.AdditionalSorting,
                                }
                            },
                            cells = new
                            {
                                editable = false,
                                content = column.Title
                            },
                            style = new {
                                    labelAttributes = column.FontAttributes,
                                    labelFontStyle = column.FontAttributes != null && column.FontAttributes.IsItalic ? "italic" : "normal",
                                    textAlignment = column.Alignment.ToString(),
                                    textWrapping = column.Wrapping.ToString(),
                                    underline = column.FontAttributes != null && column.FontAttributes.IsUnderlined,
                                    labelFont = column.FontAttributes?.FontFamily,
                                    foregroundColor = column.FontAttributes?.LabelColor,
                                    backgroundColor = column.Backgroundcolor,
                                    labelLinkURL = column.LabelLinkURL,
                                    dateFormat = column.DateTimeFormat,
                                    numberFormat = column.NumberFormat
                                },
                        };
                    }
                ));
            }

            // The grid gets a placeholder data column when the report contributed none, so that
            // there is always one column ahead of the fixed ones.
            if (columns.Count == 0)
            {
                columns.Add(new {
                    data = "_dummyFirstColumn",
                    visible = true,
                });
            }

            // The fixed columns are appended after the report columns in this order. They carry a
            // data member instead of name, which is why the grouping lookup skips them.
            columns.Add(new
            {
                data = "__id_",
                visible = true,
                hide = true
            });
            columns.Add(new
            {
                data = "_actions",
                visible = true,
            });
            columns.Add(new
            {
                data = "_entityId",
                visible = true,
            });
            columns.Add(new
            {
                data = "_preview",
                visible = true
            });

            columns.Add(new
            {
                data = "_SelectionParam",
                visible = true
            });

            columns.Add(new
            {
                data = "key_field",
                visible = true
            });

            List<string> sortingOrder = new List<string>();

            List<string> filteringOrder = new List<string>();
            List<ColumnRuntimeFilterInfo> columnRuntimeFilters = new List<ColumnRuntimeFilterInfo>();

            // Sort, filter and runtime-filter entries come from ReportContextInfo.Configuration,
            // but their index is looked up in ReportViewContext.Configuration.Columns. A column
            // not found there gets index -1, for example Price_SPLITTER_-1.
            if (model.ReportContextInfo.Configuration != null)
            {
                foreach (ReportColumnInfo col in model.ReportContextInfo.Configuration.Columns)
                {
                    int index = Array.IndexOf(model.ReportContextInfo.ReportViewContext.Configuration.Columns, col);
                    string column = col.FieldName + "_SPLITTER_" + index;

                    // Only ascending and descending add an entry, written as name@asc or
                    // name@desc, for example Amount_SPLITTER_2@desc. Any other SortOrder value
                    // adds nothing.
                    switch (col.SortingOrder)
                    {
                        case SortOrder.Ascending:
                            sortingOrder.Add(column + "@asc");
                            break;
                        case SortOrder.Descending:
                            sortingOrder.Add(column + "@desc");
                            break;
                    }

                    // A filter entry is written as name||text. An empty but non-null FilterText
                    // still adds an entry, such as Name_SPLITTER_0||.
                    if (col.FilterText != null)
                    {
                        filteringOrder.Add(column + "||" + col.FilterText);
                    }

                    // Runtime filter values are carried under the same column key, so the client
                    // can match them to grid columns.
                    if (col.RuntimeFiltersValues != null)
                    {
                        ColumnRuntimeFilterInfo columnruntimeFilter = new ColumnRuntimeFilterInfo();
                        columnruntimeFilter.ColumnName = column;
                        columnruntimeFilter.FilterData = col.RuntimeFiltersValues;
                        columnRuntimeFilters.Add(columnruntimeFilter);
                    }
                }
            }

            List<string> grouping = new List<string>();
            List<string> sorting = new List<string>();
            // Groups and Sorts are treated as empty when they are null.
            if (model.ReportContextInfo.ReportViewContext.Configuration != null)
            {
                // Grouping applies only when the model was built with a ReportViewerPart that
                // allows it.
                if (model.ReportViewerPart != null && model.ReportViewerPart.AllowGrouping)
                {
                    string[] groups = model.ReportContextInfo.ReportViewContext.Configuration.Groups ?? new string[0];
                    for (int i = 0; i < groups.Length; i++)
                    {
                        string group = groups[i];
                        // Each entry is matched on the field part before "_SPLITTER_" of a dynamic
                        // "name" member, so the first column of that exact field wins. The fixed
                        // columns have no "name" member and are skipped.
                        var col = columns.FirstOrDefault(s => ((object)s).GetType().GetProperty("name") != null && s.name.StartsWith(group + "_SPLITTER_"));
                        // A group with no matching report column is left out without notice.
                        if (col != null)
                        {
                            grouping.Add(col.name);
                        }
                    }
                }

                sorting.AddRange(model.ReportContextInfo.ReportViewContext.Configuration.Sorts ?? new string[0]);
            }

            // Reorders the sort entries to follow Sorts. For each Sorts string in turn, it keeps
            // every entry that contains that string as a substring, so unmatched entries are
            // dropped and an entry matched by two strings appears twice. For example, Sorts
            // {"Date","Amount"} with entries {"Amount_SPLITTER_1@asc","Date_SPLITTER_0@desc"}
            // gives {"Date_SPLITTER_0@desc","Amount_SPLITTER_1@asc"}.
            sortingOrder = sorting.SelectMany(s2 => sortingOrder, (s2, s1) => new { s2, s1 }).Where(@t => @t.s1.Contains(@t.s2)).Select(@t => @t.s1).ToList();

            DefaultGrouping = grouping.ToArray();
            DefaultSorting = sortingOrder.ToArray();
            DefaultFiltering = filteringOrder.ToArray();
            ColumnRuntimeFilters = columnRuntimeFilters.ToArray();
            Columns = columns.ToArray();
        }

        public string[] DefaultGrouping { get; set; }
        public string[] DefaultSorting { get; set; }
        public string[] DefaultFiltering { get; set; }
        public ColumnRuntimeFilterInfo[] ColumnRuntimeFilters { get; set; }
        public Object[] Columns { get; set; }
    }

    /// <summary>
    /// Member names serialize in camelCase, for example negativeValueBackgroundColor.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class LiveUpdateColumnOptions
    {
        public string NegativeValueBackgroundColor { get; set; }
        public string PositiveValueBackgroundColor { get; set; }
        public string NegativeValueForegroundColor { get; set; }
        public string PositiveValueForegroundColor { get; set; }
        public string DateFormat { get; set; }
        public TorveNor.Design.Report.InlineFields.LiveColumnDisplayFormat DisplayFormat { get; set; }
    }

    /// <summary>
    /// ColumnName holds the grid key, made of field name, "_SPLITTER_" and index, as built in
    /// ReportViewConfigurationModel. The JSON names are set explicitly on each property.
    /// </summary>
    public class ColumnRuntimeFilterInfo
    {
        [JsonProperty("columnName")]
        public string ColumnName { get; set; }
        [JsonProperty("filterData")]
        public RuntimeFilterInfo[] FilterData { get; set; }
    }
}
