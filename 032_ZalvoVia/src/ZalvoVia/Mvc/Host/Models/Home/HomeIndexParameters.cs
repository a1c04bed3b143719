/*
 * Parameter bag for the home index: the identifiers of the page, flow, assignment, form, rule,
 * report or folder to open, plus location, chrome and size.
 */
using ZalvoVia.Mvc.Host.Models;
using Silverdark.Core;

namespace ZalvoVia.MVC.Host.Models.Home {
    public class HomeIndexParameters {
        public string PageName { get; set; }
        public bool RunActionsInNewWindow { get; set; }
        public string AssignmentId { get; set; }
        public string FlowId { get; set; }
        public string MatrixRuleId { get; set; }
        public string FlowTrackingId { get; set; }
        public string StepTrackingId { get; set; }
        public string FormId { get; set; }
        public string PageId { get; set; }
        public string RuleId { get; set; }
        public string SampleId { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public DisplayLocation Location { get; set; }
        /// <summary>
        /// When null, the IndexViewModel constructor shows the folder tree, the top bar and the
        /// user info bar.
        /// </summary>
        public ChromeSetting? Chrome { get; set; }
        /// <summary>
        /// Kept as raw strings. OpenElementRegistrationModel parses them into doubles.
        /// </summary>
        public string SizeX { get; set; }
        public string SizeY { get; set; }
        public bool ShowFolderInfoInTitle { get; set; }
    }
}
