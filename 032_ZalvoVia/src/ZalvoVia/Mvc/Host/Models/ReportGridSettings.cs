/*
 * Resolves how the report grid looks and behaves by taking each setting from the viewer part, the
 * report's view context or the designer defaults. The parameterless constructor leaves everything
 * at defaults. The context constructor copies from a context alone, and the common-model
 * constructor applies the order of precedence. The group title and add-columns options each have
 * their own fallback chain, separate from the main grid style. The ReportGridType setter keeps
 * IsNewGridStyle in step with the chosen style.
 */
using TorveNor.Design.Report.Service.Comunication;
using Welnotec.Components.Page.ReportViewer;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportGridSettings
    {
        /// <summary>
        /// Backing field for ReportGridType; it is written only through that setter, so
        /// IsNewGridStyle changes with it.
        /// </summary>
        private ReportGridStyles reportGridType;

        public ReportGridSettings()
        {
        }

        public ReportGridSettings(ReportViewContext context)
        {
            // Copies every grid setting from the context; the group title is stored as the enum's
            // name and a missing AddColumnsOption becomes false, while CanRenderGrid,
            // AllowAdjustingColumnProperties and the header button flag keep their defaults.
            ReportGridType = context.ReportGridType;
            GridIconType = context.GridIconType;
            IsAlternateRowsBackground = context.IsAlternateRowsBackground;
            SelectedRowsStyle = context.SelectedRowsStyle;
            NewGridActionType = context.NewGridActionType;
            ActionButtonName = context.ActionButtonName;
            IsRowNumerationEnable = context.IsRowNumerationEnable;
            IsGroupingEnable = context.IsGroupingEnable;
            IsSortingEnable = context.IsSortingEnable;
            IsGridStretchModeEnable = context.IsGridStretchModeEnable;
            RightIndicatorDisplay = context.RightIndicatorDisplay;
            ShowGroupTitle = context.ShowGroupTitle.ToString();
            CanAddColumns = context.AddColumnsOption ?? false;
        }

        public ReportGridSettings(ReportViewCommonModel commonModel)
        {
            // The whole block of grid settings comes from one source: the part if it names a
            // style, else the context if it names one, else the designer settings, with no mixing
            // between sources.
            if (commonModel.ReportViewerPart.ReportGridStyle == ReportGridStyles.Default)
            {
                // neither client nor designer have preference for grid style
                if (commonModel.ReportContextInfo.ReportViewContext.ReportGridType == ReportGridStyles.Default)
                {
                    var designerSettings = commonModel.DesignerSettings;
                    // Only a designer Default becomes New; any other designer grid type leaves
                    // ReportGridType unassigned, so it keeps the field default and IsNewGridStyle
                    // stays false.
                    if (designerSettings.ReportGridType == ReportGridType.Default)
                        ReportGridType = ReportGridStyles.New;
                    GridIconType = designerSettings.GridIconType;
                    IsAlternateRowsBackground = designerSettings.IsAlternateRowsBackground;
                    SelectedRowsStyle = designerSettings.SelectedRowsStyle;
                    NewGridActionType = designerSettings.NewGridActionType;
                    ActionButtonName = designerSettings.ActionButtonName;
                    IsRowNumerationEnable = designerSettings.IsRowNumerationEnable;
                    IsGroupingEnable = designerSettings.IsGroupingEnable;
                    IsSortingEnable = designerSettings.IsSortingEnable;
                    IsGridStretchModeEnable = designerSettings.IsGridStretchModeEnable;
                    RightIndicatorDisplay = designerSettings.RightIndicatorDisplay;
                }
                else
                {
                    // designer doesn't, but client does
                    ReportGridType = commonModel.ReportContextInfo.ReportViewContext.ReportGridType;
                    GridIconType = commonModel.ReportContextInfo.ReportViewContext.GridIconType;
                    IsAlternateRowsBackground = commonModel.ReportContextInfo.ReportViewContext.IsAlternateRowsBackground;
                    SelectedRowsStyle = commonModel.ReportContextInfo.ReportViewContext.SelectedRowsStyle;
                    NewGridActionType = commonModel.ReportContextInfo.ReportViewContext.NewGridActionType;
                    ActionButtonName = commonModel.ReportContextInfo.ReportViewContext.ActionButtonName;
                    IsRowNumerationEnable = commonModel.ReportContextInfo.ReportViewContext.IsRowNumerationEnable;
                    IsGroupingEnable = commonModel.ReportContextInfo.ReportViewContext.IsGroupingEnable;
                    IsSortingEnable = commonModel.ReportContextInfo.ReportViewContext.IsSortingEnable;
                    IsGridStretchModeEnable = commonModel.ReportContextInfo.ReportViewContext.IsGridStretchModeEnable;
                    RightIndicatorDisplay = commonModel.ReportContextInfo.ReportViewContext.RightIndicatorDisplay;
                }

            }
            else
            {
                // designer has preference for grid style
                ReportGridType = commonModel.ReportViewerPart.ReportGridStyle;
                GridIconType = commonModel.ReportViewerPart.GridIconType;
                IsAlternateRowsBackground = commonModel.ReportViewerPart.IsAlternateRowsBackground;
                SelectedRowsStyle = commonModel.ReportViewerPart.SelectedRowsStyle;
                NewGridActionType = commonModel.ReportViewerPart.NewGridActionType;
                ActionButtonName = commonModel.ReportViewerPart.ActionButtonName;
                IsRowNumerationEnable = commonModel.ReportViewerPart.IsRowNumerationEnable;
                IsGroupingEnable = commonModel.ReportViewerPart.IsGroupingEnable;
                IsSortingEnable = commonModel.ReportViewerPart.IsSortingEnable;
                IsGridStretchModeEnable = commonModel.ReportViewerPart.IsGridStretchModeEnable;
                RightIndicatorDisplay = commonModel.ReportViewerPart.RightIndicatorDisplay;
            }

            //Show Group Title
            if (commonModel.ReportViewerPart.ShowGroupTitle == ShowGroupTitleReportOptions.None)
            {
                // The group title follows the same order: the part's value unless None, then the
                // context's unless None, then the designer default, where Show and HideTitle keep
                // their meaning and any other designer value becomes HideTitleAndSearchIcon.
                if (commonModel.ReportContextInfo.ReportViewContext.ShowGroupTitle == ShowGroupTitleReportOptions.None)
                {
                    if (commonModel.DesignerSettings.ShowGroupTitle == ShowGroupTitleDefaultOptions.Show)
                        ShowGroupTitle = ShowGroupTitleReportOptions.Show.ToString();
                    else if (commonModel.DesignerSettings.ShowGroupTitle == ShowGroupTitleDefaultOptions.HideTitle)
                        ShowGroupTitle = ShowGroupTitleReportOptions.HideTitle.ToString();
                    else
                        ShowGroupTitle = ShowGroupTitleReportOptions.HideTitleAndSearchIcon.ToString();
                }
                else
                    ShowGroupTitle = commonModel.ReportContextInfo.ReportViewContext.ShowGroupTitle.ToString();
            }
            else
                ShowGroupTitle = commonModel.ReportViewerPart.ShowGroupTitle.ToString();

            // Add-columns is resolved only outside drill-down, and a drill-down leaves
            // CanAddColumns null; otherwise the first non-null of part, context option and
            // designer setting wins, so a null part and a false context give false.
            if (!commonModel.ReportViewerModel.IsDrillDown)
            {
                if (commonModel.ReportViewerPart.CanAddColumns == null)
                {
                    if (commonModel.ReportContextInfo.ReportViewContext.AddColumnsOption == null)
                    {
                        CanAddColumns = commonModel.DesignerSettings.CanAddColumns;
                    }
                    else
                        CanAddColumns = commonModel.ReportContextInfo.ReportViewContext.AddColumnsOption;

                }
                else
                    CanAddColumns = commonModel.ReportViewerPart.CanAddColumns;
            }

            // The grid renders only when the configuration lists at least one column.
            CanRenderGrid = commonModel.ReportContextInfo.ReportViewContext.Configuration.Columns.Length != 0;
            AllowAdjustingColumnProperties = commonModel.ReportViewerPart.AllowAdjustingColumnProperties;
            // A value on the part overrides the designer setting for the header configuration
            // button.
            if(commonModel.ReportViewerPart.ShowReportHeaderConfigurationButton != null)
                ShowReportHeaderConfigurationButton = (bool)commonModel.ReportViewerPart.ShowReportHeaderConfigurationButton;
            else
                ShowReportHeaderConfigurationButton = (bool)commonModel.DesignerSettings.ShowReportHeaderConfigurationButton;
            // Row numbering comes from the designer settings, whatever the part or context hold.
            ReportRowNumbering = commonModel.DesignerSettings.ReportRowNumbering;
        }

        public ReportGridStyles ReportGridType
        {
            get { return reportGridType; }
            // Every assignment recomputes IsNewGridStyle: true for New and false for any other
            // style, so a direct write to IsNewGridStyle is overwritten the next time the style is
            // set.
            set {
                reportGridType = value;
                if (reportGridType == ReportGridStyles.New) IsNewGridStyle = true;
                else IsNewGridStyle = false;
            }
        }
        public GridIconType GridIconType { get; set; }
        public bool IsAlternateRowsBackground { get; set; }
        public SelectedRowsStyle SelectedRowsStyle { get; set; }
        public NewGridActionType NewGridActionType { get; set; }
        public string ActionButtonName { get; set; }
        public bool IsRowNumerationEnable { get; set; }
        public bool IsGroupingEnable { get; set; }
        public bool IsSortingEnable { get; set; }
        public bool IsGridStretchModeEnable { get; set; }
        public RightSideIndicatorOptions RightIndicatorDisplay { get; set; }
        /// <summary>
        /// Holds the name of a ShowGroupTitleReportOptions value, not the enum itself.
        /// </summary>
        public string ShowGroupTitle { get; set; }
        /// <summary>
        /// Nullable because a drill-down leaves it unresolved.
        /// </summary>
        public bool? CanAddColumns { get; set; }
        public bool IsNewGridStyle { get; set; }
        public bool CanRenderGrid { get; set; }
        public bool AllowAdjustingColumnProperties { get; set; }
        public bool ShowReportHeaderConfigurationButton { get; set; }
        public ReportRowNumberingOptions ReportRowNumbering { get; set; }
    }
}
