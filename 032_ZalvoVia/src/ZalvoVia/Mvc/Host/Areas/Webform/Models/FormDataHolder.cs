using System.Collections.Concurrent;
using NorbeTix.UI;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;
using NorbeTix.UI.Forms;

namespace ZalvoVia.Mvc.Host.Areas.Webform.Models
{
    /// <summary>
    /// Data sent to the browser to show one form instance inside a flow step.
    /// </summary>
    public class FormDataHolder
    {
        public string Title = string.Empty;
        public string FlowTrackingId { get; set; }
        public string FlowStepTrackingId { get; set; }

        /// <summary>
        /// Id of the form to be displayed
        /// </summary>
        public string FormId { get; set; }

        /// <summary>
        /// InstanceID is unique ID for this run of the form, so that the client can make back-end calls relative to the given form (and given inputs).
        /// </summary>
        public string InstanceId { get; set; }
        public bool RunOutcomeRulesAtStartup { get; set; }

        /// <summary>
        /// Flag to determine if suggest next forms should be evaluated.
        /// </summary>
        public bool IsSuggestNextFormInstruction { get; set; }

        /// <summary>
        /// These arrays can be null; the Has flags below are separate settings and are not worked
        /// out from the arrays.
        /// </summary>
        public FormVisibilityRule[] FormVisibilityRules { get; set; }
        public FormCustomRule[] FormCustomRules { get; set; }

        public bool HasVisibilityRules { get; set; }
        public bool HasCustomRules { get; set; }

        /// <summary>
        /// If set to true, the form will call FormClosed event when the form is closed **without** simulating a form submit event.
        /// This is for debugging only.
        /// </summary>
        public bool CallFormClosedOnClose { get; set; }
    }
}
