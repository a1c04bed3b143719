/*
 * What happens on close: show a message, close the dialog or window, navigate, open a URL, report,
 * portal or folder, or update URL parameters.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum CloseOptions
    {
        [Description("Display a Message")]
        ShowMessage,
        [Description("Close Dialog/Window")]
        Close,
        [Description("Display a Message and Navigate")]
        ShowMessageAndNavigate,
        [Description("Navigate")]
        Navigate,
        /// <summary>
        /// This member and OpenFolder are marked Browsable(false), so any code that reads that
        /// attribute can hide both, while they remain valid enum values.
        /// </summary>
        [Description("Display Message and Open Folder in Dialog")]
        [Browsable(false)]
        ShowMessageAndOpenFolder,
        [Description("Open Folder in Dialog/Window")]
        [Browsable(false)]
        OpenFolder,
        [Description("Open Url")]
        OpenUrl,
        [Description("Display a Report")]
        DisplayReport,
        [Description("Open Portal in New Window")]
        OpenPortalInNewWindow,
        [Description("Update Url Parameters")]
        UpdateNavigationParameters
    }
}
