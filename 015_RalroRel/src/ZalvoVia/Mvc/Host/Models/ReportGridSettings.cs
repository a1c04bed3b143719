/*
 * Resolves the grid display options for a report viewer into one flat object. The main constructor
 * applies precedence chains: values set on the viewer part win, then values on the report's view
 * context, then the designer defaults, with separate chains for the grid style group, the
 * group-title mode, the add-columns option and the header button. A second constructor copies the
 * options straight from a view context, and the parameterless one leaves everything at defaults.
 * Setting ReportGridType also updates IsNewGridStyle.
 */
using Welnotec.Components.Page.ReportViewer;
using TorveNor.Design;
using TorveNor.Design.Report.Service.Comunication;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportGridSettings
    {
        /// <summary>
        /// Backing field for ReportGridType, private so every write passes through the setter that
        /// updates IsNewGridStyle.
        /// </summary>
        private ReportGridStyles reportGridType;

        /// <summary>
        /// Leaves each property at its type default, so CanAddColumns and the string values are
        /// null.
        /// </summary>
        public ReportGridSettings()
        {

        }

        /// <summary>
        /// Copies grid options directly from the context with no precedence chain. CanAddColumns
        /// becomes false when AddColumnsOption is null, and CanRenderGrid,
        /// AllowAdjustingColumnProperties, ShowReportHeaderConfigurationButton and
        /// ReportRowNumbering are not set. context must be non-null.
        /// </summary>
        public ReportGridSettings(ReportViewContext context)
        {
            ReportGridType = context.ReportGridType;
            GridIconType = context.GridIconType;
            IsAlternateRowsBackground = context.IsAlternateRowsBackground;
            SelectedRowsStyle = context.SelectedRowsStyle;
            NewGridActionType = context.NewGridActionType;
            ActionButtonName = context.ActionButtonName;
            IsRowNumerationEnable = context.IsRowNumerationEnable;
            ShowSelectedRowIndicator = context.ShowSelectedRowIndicator;
            RowLeftClickActionType = context.RowLeftClickActionType;
            RowRightClickActionType = context.RowRightClickActionType;
            IsGroupingEnable = context.IsGroupingEnable;
            IsSortingEnable = context.IsSortingEnable;
            IsGridStretchModeEnable = context.IsGridStretchModeEnable;
            RightIndicatorDisplay = context.RightIndicatorDisplay;
            ShowGroupTitle = context.ShowGroupTitle.ToString();
            CanAddColumns = context.AddColumnsOption.GetValueOrDefault(); 
            CanAddMultipleColumns = context.CanAddMultipleColumns;
        }


        public ReportGridSettings(ReportViewCommonModel commonModel)
        {
            // The viewer part's grid style picks the source of the whole style group: any style
            // other than None makes the part win for every option listed; None defers to the
            // context, and a context style of None defers again to the designer settings. For
            // example, part None with context New takes all these options from the context.
            if (commonModel.ReportViewerPart.ReportGridStyle == ReportGridStyles.None)
            {
                if (commonModel.ReportContextInfo.ReportViewContext.ReportGridType == ReportGridStyles.None)
                {
                    DesignerSettings designerSettings = commonModel.DesignerSettings;

                    // Only a designer value of New sets the grid type here; any other designer
                    // value leaves ReportGridType at its default and IsNewGridStyle false.
                    if (designerSettings.ReportGridType == Welnotec.Components.Page.ReportViewer.ReportGridType.New)
                        ReportGridType = ReportGridStyles.New;

                    GridIconType = designerSettings.GridIconType;
                    IsAlternateRowsBackground = designerSettings.IsAlternateRowsBackground;
                    SelectedRowsStyle = designerSettings.SelectedRowsStyle;
                    NewGridActionType = designerSettings.NewGridActionType;
                    ActionButtonName = designerSettings.ActionButtonName;
                    IsRowNumerationEnable = designerSettings.IsRowNumerationEnable;
                    ShowSelectedRowIndicator = designerSettings.ShowSelectedRowIndicator;

                    // A part set to NoAction for left click overrides the designer's choice; any
                    // other part value defers to the designer.
                    RowLeftClickActionType = commonModel.ReportViewerPart.RowLeftClickActionType == GridRowClickActionType.NoAction?
                    GridRowClickActionType.NoAction : designerSettings.RowLeftClickActionType;
                    RowRightClickActionType = designerSettings.RowRightClickActionType;
                    IsGroupingEnable = designerSettings.IsGroupingEnable;
                    IsSortingEnable = designerSettings.IsSortingEnable;
                    IsGridStretchModeEnable = designerSettings.IsGridStretchModeEnable;
                    RightIndicatorDisplay = designerSettings.RightIndicatorDisplay;

                }

                else
                {
                    ReportGridType = commonModel.ReportContextInfo.ReportViewContext.ReportGridType;
                    GridIconType = commonModel.ReportContextInfo.ReportViewContext.GridIconType;
                    IsAlternateRowsBackground = commonModel.ReportContextInfo.ReportViewContext.IsAlternateRowsBackground;
                    SelectedRowsStyle = commonModel.ReportContextInfo.ReportViewContext.SelectedRowsStyle;
                    NewGridActionType = commonModel.ReportContextInfo.ReportViewContext.NewGridActionType;
                    ActionButtonName = commonModel.ReportContextInfo.ReportViewContext.ActionButtonName;
                    // Same left-click rule as the designer branch, with the context supplying the
                    // value when the part is not NoAction.
                    RowLeftClickActionType = commonModel.ReportViewerPart.RowLeftClickActionType == GridRowClickActionType.NoAction ?
                    GridRowClickActionType.NoAction : commonModel.ReportContextInfo.ReportViewContext.RowLeftClickActionType;
                    RowRightClickActionType = commonModel.ReportContextInfo.ReportViewContext.RowRightClickActionType;
                    IsRowNumerationEnable = commonModel.ReportContextInfo.ReportViewContext.IsRowNumerationEnable;
                    ShowSelectedRowIndicator = commonModel.ReportContextInfo.ReportViewContext.ShowSelectedRowIndicator;
                    IsGroupingEnable = commonModel.ReportContextInfo.ReportViewContext.IsGroupingEnable;
                    IsSortingEnable = commonModel.ReportContextInfo.ReportViewContext.IsSortingEnable;
                    IsGridStretchModeEnable = commonModel.ReportContextInfo.ReportViewContext.IsGridStretchModeEnable;
                    RightIndicatorDisplay = commonModel.ReportContextInfo.ReportViewContext.RightIndicatorDisplay;
                }
            }
            else
            {
                ReportGridType = commonModel.ReportViewerPart.ReportGridStyle;
                GridIconType = commonModel.ReportViewerPart.GridIconType;
                IsAlternateRowsBackground = commonModel.ReportViewerPart.IsAlternateRowsBackground;
                SelectedRowsStyle = commonModel.ReportViewerPart.SelectedRowsStyle;
                NewGridActionType = commonModel.ReportViewerPart.NewGridActionType;
                ActionButtonName = commonModel.ReportViewerPart.ActionButtonName;
                RowLeftClickActionType = commonModel.ReportViewerPart.RowLeftClickActionType;
                RowRightClickActionType = commonModel.ReportViewerPart.RowRightClickActionType;
                IsRowNumerationEnable = commonModel.ReportViewerPart.IsRowNumerationEnable;
                ShowSelectedRowIndicator = commonModel.ReportViewerPart.ShowSelectedRowIndicator;
                IsGroupingEnable = commonModel.ReportViewerPart.IsGroupingEnable;
                IsSortingEnable = commonModel.ReportViewerPart.IsSortingEnable;
                IsGridStretchModeEnable = commonModel.ReportViewerPart.IsGridStretchModeEnable;
                RightIndicatorDisplay = commonModel.ReportViewerPart.RightIndicatorDisplay;
            }

            // ShowGroupTitle follows its own chain: the part's value unless it is
            // UseReportConfiguration, then the context's unless that is also
            // UseReportConfiguration, then the designer default. The result is stored as the enum
            // member's name.
            if (commonModel.ReportViewerPart.ShowGroupTitle == ShowGroupTitleReportOptions.UseReportConfiguration)
            {
                if(commonModel.ReportContextInfo.ReportViewContext.ShowGroupTitle == ShowGroupTitleReportOptions.UseReportConfiguration)
                {
                    // The designer uses a different enum, so its members are mapped by hand:
                    // ShowIfExpanded and AlwaysShow map to the matching report options and any
                    // other value becomes NeverShow.
                    if(commonModel.DesignerSettings.ShowGroupTitle == ShowGroupTitleDefaultOptions.ShowIfExpanded)
                    {
                        ShowGroupTitle = ShowGroupTitleReportOptions.ShowIfExpanded.ToString();
                    }

                    else if (commonModel.DesignerSettings.ShowGroupTitle == ShowGroupTitleDefaultOptions.AlwaysShow)
                    {
                        ShowGroupTitle = ShowGroupTitleReportOptions.AlwaysShow.ToString();
                    }

                    else ShowGroupTitle = ShowGroupTitleReportOptions.NeverShow.ToString();
                }

                else ShowGroupTitle = commonModel.ReportContextInfo.ReportViewContext.ShowGroupTitle.ToString();
            }

            else ShowGroupTitle = commonModel.ReportViewerPart.ShowGroupTitle.ToString();

            // In drill-down mode CanAddColumns is not resolved and stays null; otherwise the
            // part's value wins, then the context's AddColumnsOption, then the designer default.
            if (!commonModel.ReportViewerModel.IsDrillDown)
            {
                if (!commonModel.ReportViewerPart.CanAddColumns.HasValue)
                {
                    if (!commonModel.ReportContextInfo.ReportViewContext.AddColumnsOption.HasValue)
                    {
                        CanAddColumns = commonModel.DesignerSettings.CanAddColumns;
                    }
                    else CanAddColumns = commonModel.ReportContextInfo.ReportViewContext.AddColumnsOption;
                }
                else CanAddColumns = commonModel.ReportViewerPart.CanAddColumns;
            }
            // The grid can render only when the configuration has at least one column; Columns
            // must be non-null here, since its Length is read directly.
            CanRenderGrid = commonModel.ReportContextInfo.ReportViewContext.Configuration.Columns.Length != 0;
            AllowAdjustingColumnProperties = commonModel.ReportViewerPart.AllowAdjustingColumnProperties;

            // A set value on the part overrides the designer default; a null part value falls
            // through to the designer.
            if (commonModel.ReportViewerPart.ShowReportHeaderConfigurationButton != null)
            {
                ShowReportHeaderConfigurationButton = commonModel.ReportViewerPart.ShowReportHeaderConfigurationButton.Value;
            }
            else ShowReportHeaderConfigurationButton = commonModel.DesignerSettings.ShowReportHeaderConfigurationButton;

            // Row numbering always comes from the designer and multiple-column adding always from
            // the context, with no override from the part.
            ReportRowNumbering = commonModel.DesignerSettings.ReportRowNumbering;

            CanAddMultipleColumns = commonModel.ReportContextInfo.ReportViewContext.CanAddMultipleColumns;
        }
        public ReportGridStyles ReportGridType
        {
            get
            {
                return reportGridType;
            }
            // Each write recomputes IsNewGridStyle as true only for New, so the two agree as long
            // as IsNewGridStyle is not written directly through its own public setter.
            set
            {
                reportGridType = value;

                if (reportGridType == ReportGridStyles.New)
                {
                    IsNewGridStyle = true;
                }

                else IsNewGridStyle = false; 
            }
        }
        public Welnotec.Components.Page.ReportViewer.GridIconType GridIconType { get; set; }
        public bool IsAlternateRowsBackground { get; set; }
        public SelectedRowsStyle SelectedRowsStyle { get; set; }
        public NewGridActionType NewGridActionType { get; set; }
        public string ActionButtonName { get; set; }
        public bool IsRowNumerationEnable { get; set; }
        public bool ShowSelectedRowIndicator { get; set; }
        public GridRowClickActionType RowRightClickActionType { get; set; }
        public GridRowClickActionType RowLeftClickActionType { get; set; }
        public bool IsGroupingEnable { get; set; }
        public bool IsSortingEnable { get; set; }
        public bool IsGridStretchModeEnable { get; set; }
        public RightSideIndicatorOptions RightIndicatorDisplay { get; set; }
        /// <summary>
        /// Held as the name of a ShowGroupTitleReportOptions member rather than the enum itself.
        /// </summary>
        public string ShowGroupTitle { get; set; }
        /// <summary>
        /// Nullable: the main constructor leaves it null in drill-down mode.
        /// </summary>
        public bool? CanAddColumns { get; set; }
        public bool CanAddMultipleColumns { get; set; }
        public bool IsNewGridStyle { get; set; }
        public bool CanRenderGrid { get; set; }
        public bool AllowAdjustingColumnProperties { get; set; }
        public bool ShowReportHeaderConfigurationButton { get; set; }
        public ReportRowNumberingOptions ReportRowNumbering { get; set; }
    }
}
