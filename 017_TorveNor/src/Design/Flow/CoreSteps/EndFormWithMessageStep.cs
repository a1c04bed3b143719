/*
 * Runs as a synchronous step that builds one CloseFormSessionInstruction for the current flow
 * tracking id. It fills the fields chosen by Options from Message, FolderId, Url and ReportId,
 * then queues the instruction either on the run's tracking data or on the InstructionStack. The
 * step always ends on the single Done outcome, whatever option is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Ends the user's form session: hands the user an instruction to close it, showing Message
    /// and then doing what Options says (close, navigate to a folder, open a URL, show a report,
    /// open the portal in a new window or update the navigation parameters), and goes on along
    /// "Done".
    /// </summary>
    [AutoRegisterStep("End Form With Message", "Forms")]
    [Writable]
    public class EndFormWithMessageStep : ISyncStep, INotifyPropertyChanged
    {
        /// <summary>
        /// The only outcome name, used both by OutcomeScenarios and by the result of Run.
        /// </summary>
        const string DONE_PATH = "Done";

        /// <summary>
        /// New steps default to showing the message only.
        /// </summary>
        private CloseOptions options = CloseOptions.ShowMessage;

        [WritableValue]
        [PropertyClassification(10, "Close Option", "Settings")]
        public CloseOptions Options
        {
            get { return this.options; }
            set
            {
                this.options = value;
                OnPropertyChanged("Options");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Message", "Settings")]
        public string Message { get; set; }

        /// <summary>
        /// The folder navigated to or opened by the navigate and open folder options.
        /// </summary>
        [WritableValue]
        [PropertyClassification(30, "Folder Id", "Settings")]
        public string FolderId { get; set; }

        [WritableValue]
        [PropertyClassification(40, "Url", "Settings")]
        public string Url { get; set; }

        [WritableValue]
        [PropertyClassification(50, "Report Id", "Settings")]
        public string ReportId { get; set; }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new[] { new OutcomeScenarioData(DONE_PATH) }; }
        }

        public ResultData Run(StepStartData data)
        {
            CloseFormSessionInstruction instruction = new CloseFormSessionInstruction(data.FlowTrackingID, null);
            // Cleared first, so that only the OpenPortalInNewWindow case opens a new window.
            instruction.OpenInNewWindow = false;
            // Each option sets only its own fields and ignores the settings of the others, so a
            // stored Url has no effect unless Options is OpenUrl; an option value outside the
            // listed cases leaves the instruction with just its tracking id.
            switch (this.Options)
            {
                case CloseOptions.ShowMessage:
                    instruction.CloseMessage = this.Message;
                    break;
                case CloseOptions.ShowMessageAndNavigate:
                    instruction.CloseMessage = this.Message;
                    instruction.NavigateToFolderId = this.FolderId;
                    break;
                case CloseOptions.Navigate:
                    instruction.NavigateToFolderId = this.FolderId;
                    break;
                case CloseOptions.ShowMessageAndOpenFolder:
                    instruction.CloseMessage = this.Message;
                    instruction.NavigateToFolderId = this.FolderId;
                    // The open folder variants reuse the folder navigation but ask for it in a
                    // sub-window.
                    instruction.NavigateInSubWindow = true;
                    break;
                case CloseOptions.OpenFolder:
                    instruction.NavigateToFolderId = this.FolderId;
                    instruction.NavigateInSubWindow = true;
                    break;
                case CloseOptions.OpenUrl:
                    instruction.Url = this.Url;
                    break;
                case CloseOptions.DisplayReport:
                    instruction.ReportId = this.ReportId;
                    break;
                case CloseOptions.OpenPortalInNewWindow:
                    instruction.CloseMessage = this.Message;
                    instruction.OpenInNewWindow = true;
                    break;
                case CloseOptions.UpdateNavigationParameters:
                    // Only the flag is set; no message, folder or URL goes with it.
                    instruction.UpdateNavigationParameters = true;
                    break;
            }

            // When the run has no tracking data the instruction is pushed on InstructionStack
            // instead, so it is queued in either case.
            AbstractFlowTrackingData trackingData = data.TrackingData;
            if (trackingData != null)
                trackingData.PushInstruction(instruction, false);
            else
                InstructionStack.Push(instruction);

            return new ResultData(DONE_PATH);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
