namespace JaltaTec.UnitTests
{
    /// <summary>
    /// Values the browser tests share: waits, the portal's action and dialog names and the report
    /// designer's property labels.
    /// </summary>
    public static partial class UnitTestConstants
    {
        public const string Notification = "Notification";

        public const int TimeOut5 = 5;
        public const int TimeOut10 = 10;
        public const int TimeOut20 = 20;
        public const int FIVE_SECOND_TIMEOUT_IN_SEC = 5;
        public const int TEN_SECOND_TIMEOUT_IN_SEC = 10;
        public const int INDEX_ZERO = 0;
        public const int FIVE_DAYS = 5;
        public const int TEN_DAYS = 10;

        /// <summary>
        /// The portal action bar's category that lists all actions.
        /// </summary>
        public const string ALL_ACTION_PORTAL = "All";
        /// <summary>
        /// The folder action that creates a report, and the title of its dialog.
        /// </summary>
        public const string CREATE_REPORT_ACTION_HOMEPORTAL = "Create Report";
        public const string REPORT = "Report";

        /// <summary>
        /// The report designer's calculated column that runs a flow (its type name), the title of
        /// the dialog that adds it and the labels of its properties.
        /// </summary>
        public const string RUN_FLOW_INLINE_FIELD = "RunFlowInlineField";
        public const string ADD_CALCULATED_COLUMN = "Add Calculated Column";
        public const string FLOW_ID = "Flow Id";
        public const string SHOW_UI = "Show UI";
        public const string DISPLAY_TEXT = "Display Text";

        /// <summary>
        /// The chart view's legend properties and the position that hides the legend.
        /// </summary>
        public const string LEGEND_POSITION = "Legend Position";
        public const string LEGEND_TYPE = "Legend Type";
        public const string LEGEND_POSITION_OFF = "Off";
    }
}
