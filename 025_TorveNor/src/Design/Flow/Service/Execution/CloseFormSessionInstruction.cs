using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Signals to the client that it should close the form session
    /// </summary>
    [DataContract]
    [Writable]
    public class CloseFormSessionInstruction : FlowExecutionStateInstruction
    {
        /// <summary>
        /// Parameterless constructor for serialization; the flow tracking id is then left to
        /// whatever the base class does by default.
        /// </summary>
        public CloseFormSessionInstruction()
        {
        }

        /// <summary>
        /// Makes and instruction to closer the form session
        /// </summary>
        /// <param name="flowTrackingId"></param>
        /// <param name="closeMessage"></param>
        public CloseFormSessionInstruction(string flowTrackingId, string closeMessage)
            : base(flowTrackingId)
        {
            // Only the message is set here; the navigation fields stay at their defaults, so
            // nothing is navigated to unless they are filled in afterwards.
            CloseMessage = closeMessage;
        }

        /// <summary>
        /// Gets or sets the close message.
        /// </summary>
        /// <value>
        /// The close message.
        /// </value>
        [DataMember]
        [WritableValue]
        public string CloseMessage { get; set; }

        /// <summary>
        /// Gets or sets the navigate to folder id.
        /// </summary>
        [DataMember]
        [WritableValue]
        public string NavigateToFolderId { get; set; }

		/// <summary>
		/// Gets or sets the url.
		/// </summary>
		/// <value>
		/// The url.
		/// </value>
		[DataMember]
        [WritableValue]
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the open in new window.
        /// </summary>
        /// <value>
        /// The open in new window.
        /// </value>
        private bool openInNewWindow = true;

        /// <summary>
        /// Defaults to true, so a URL opens in a new window unless this is cleared explicitly.
        /// </summary>
        [DataMember]
        [WritableValue]
        public bool OpenInNewWindow
        {
            get { return openInNewWindow; }
            set { openInNewWindow = value; }
        }

	    /// <summary>
	    /// Gets or sets a value indicating whether [navigate in sub window].
	    /// </summary>
	    /// <value>
	    /// <c>true</c> if [navigate in sub window]; otherwise, <c>false</c>.
	    /// </value>
	    [DataMember]
	    [WritableValue]
	    public bool NavigateInSubWindow { get; set; }

        /// <summary>
        /// Gets or sets the name of the page.
        /// </summary>
        /// <value>
        /// The name of the page.
        /// </value>
        [DataMember]
        [WritableValue]
        public string PageName { get; set; }

        /// <summary>
        /// Gets or sets the report id.
        /// </summary>
        /// <value>
        /// The report id.
        /// </value>
        [DataMember]
        [WritableValue]
        public string ReportId { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        [DataMember]
        [WritableValue]
        public DataPair[] Parameters { get; set; }

        /// <summary>
        /// Gets or sets the update navigation parameter.
        /// </summary>
        /// <value>
        /// The update navigation parameters flag.
        /// </value>
        [DataMember]
        [WritableValue]
        public bool UpdateNavigationParameters { get; set; }
    }
}
