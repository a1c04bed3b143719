using System.ComponentModel;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Defines the UI behavior that flow should define when it is run.
    /// </summary>
    public enum FlowRunUIBehavior
    {
        /// <summary>
        /// The default settings will be used. This typically means the default behvior defined in the flow behavior.
        /// 
        /// </summary>
        Default,

        /// <summary>
        /// A forem step file for the first form is expected when running the flow.
        /// </summary>
        [Description("Expect Form")]
        ExpectForm,

        /// <summary>
        /// A dialog box will be presented that contains the mapped flow outputs and a link to the flow tracking screen is run was successful.
        /// </summary>
        [Description("Show Message")]
        ShowMessage,

        /// <summary>
        /// A notification will be presented when the flow is run with a link to the trackign screen if the run was successful.
        /// </summary>
        [Description("Show Notification")]
        ShowNotification,

        /// <summary>
        /// Run the flow with no additional user interface
        /// </summary>
        [Description("Run Silently")]
        RunSilently
    }
}
