using System.ComponentModel;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This defines the User Interface behavior that flow should implement when a flow has ended.
    /// </summary>
    public enum FlowEndedUIBehavior
    {
        /// <summary>
        /// Popup a notification in the top right of the users screen that the flow has ended. The notification can have a link to the flow tracking page.
        /// </summary>
        [Description("Show Notification")]
        ShowNotification,

        /// <summary>
        /// Popup a dialog screen with the mapped flow outputs.
        /// </summary>
        [Description("Show Message")]
        ShowMessage,

        /// <summary>
        /// Display nothing when the flow is finished.
        /// </summary>
        None
    }
}
