/*
 * Holds the validation display settings shared by form-level and control-level models: border and
 * background colors per state, the valid message options, and the display and outline types.
 * Subclasses fill these properties from a setting source in their constructors.
 */
using TorveNor.Design;
using NorbeTix.UI.Utilities;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public abstract class BaseFormValidationModel
    {
        public bool OverrideValidationSettings { get; set; }

        public string WarningBorderColor { get; set; }
        public string WarningBackgroundColor { get; set; }
        public string BreakBorderColor { get; set; }
        public string BreakBackgroundColor { get; set; }
        public string NoIssueBorderColor { get; set; }
        public string NoIssueBackgroundColor { get; set; }

        public bool DisplayNoIssueValidation { get; set; }
        public string IsValidMessage { get; set; }
        public bool OnlyShowValidMessageWhenFilledIn { get; set; }

        public ValidationDisplayType DisplayType { get; set; }
        public ValidationOutlineType OutlineType { get; set; }

        /// <summary>
        /// A null color becomes an empty string. Any other value is formatted by
        /// DesignerColorUtilities.
        /// </summary>
        protected string GetColor(DesignerColor designerColor) => designerColor != null ? DesignerColorUtilities.GetColorString(designerColor) : string.Empty;
    }
}
