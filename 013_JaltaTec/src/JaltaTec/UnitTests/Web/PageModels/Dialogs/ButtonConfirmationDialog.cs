/*
 * Confirmation dialog whose yes and no buttons are identified from captions supplied by the
 * caller, instead of the fixed ids that ConfirmDialog uses by default.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    /// <summary>
    /// Represents the dialog displaying when the user presses the 'x' button
    /// </summary>
    [ExcludeFromCodeCoverage]
    // ReSharper disable once UnusedMember.Global
    [Description("Represents Dialog that displays when user presses the 'x' button")]
    public class ButtonConfirmationDialog : ConfirmDialog
    {
        private readonly string yesButtonText;
        private readonly string noButtonText;

        public ButtonConfirmationDialog(BasePage page, string yesButtonText, string noButtonText, string dialogTitle = "Submit Form") : base(page, dialogTitle)
        {
            this.yesButtonText = yesButtonText;
            this.noButtonText = noButtonText;
        }

        protected override string GetYesButtonId()
        {
            // Wraps the caption and removes all spaces, so "Save Draft" gives
            // "btnSaveDraftDialog". GetNoButtonId applies the same rule to the no caption.
            return ("btn" + yesButtonText + "Dialog").Replace(" ", "");
        }

        protected override string GetNoButtonId()
        {
            return ("btn" + noButtonText + "Dialog").Replace(" ", "");
        }
    }
}
