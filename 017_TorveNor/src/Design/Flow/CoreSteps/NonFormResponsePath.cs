using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// An outcome of an assignment step that is chosen without opening the form: by an action on
    /// the assignment or by a reply to the assignment email.
    /// </summary>
    [ValidationRules]
    [Writable]
    public class NonFormResponsePath
    {
        [WritableValue]
        private string outcomeName;

        [WritableValue]
        private string actionName;

        [WritableValue]
        private string dialogTitle;

        [WritableValue]
        private string dialogMessage;

        [WritableValue]
        private bool requiresComment;

        [WritableValue]
        private ExtraFileAcceptance filePolicy = ExtraFileAcceptance.NotAllow;

        [WritableValue]
        private bool allowSingleAction = true;

        [WritableValue]
        private bool allowGroupAction;

        [WritableValue]
        private bool canRespondViaEmail = true;

        [PropertyClassification(0, "Outcome Name")]
        [EmptyStringRule]
        public string OutcomeName
        {
            get { return this.outcomeName; }
            set { this.outcomeName = value; }
        }

        /// <summary>
        /// The name of the action; when empty, the outcome name is shown.
        /// </summary>
        [PropertyClassification(1, "Action Name")]
        public string ActionName
        {
            get { return this.actionName; }
            set { this.actionName = value; }
        }

        [PropertyClassification(2, "Dialog Title")]
        public string DialogTitle
        {
            get { return this.dialogTitle; }
            set { this.dialogTitle = value; }
        }

        [PropertyClassification(3, "Dialog Message")]
        public string DialogMessage
        {
            get { return this.dialogMessage; }
            set { this.dialogMessage = value; }
        }

        [PropertyClassification(4, "Requires Comment")]
        public bool RequiresComment
        {
            get { return this.requiresComment; }
            set { this.requiresComment = value; }
        }

        [PropertyClassification(5, "File Policy")]
        public ExtraFileAcceptance FilePolicy
        {
            get { return this.filePolicy; }
            set { this.filePolicy = value; }
        }

        [PropertyClassification(6, "Allow Single Action")]
        public bool AllowSingleAction
        {
            get { return this.allowSingleAction; }
            set { this.allowSingleAction = value; }
        }

        [PropertyClassification(7, "Allow Group Action")]
        public bool AllowGroupAction
        {
            get { return this.allowGroupAction; }
            set { this.allowGroupAction = value; }
        }

        /// <summary>
        /// Whether a reply to the assignment email can choose this path.
        /// </summary>
        [PropertyClassification(8, "Can Respond Via Email")]
        public bool CanRespondViaEmail
        {
            get { return this.canRespondViaEmail; }
            set { this.canRespondViaEmail = value; }
        }

        /// <summary>
        /// A reply chooses this path when, trimmed, it is the outcome name or the action name; case
        /// is ignored.
        /// </summary>
        public bool CanHandleResponse(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
                return false;

            string reply = response.Trim();
            return (!string.IsNullOrEmpty(this.OutcomeName) && string.Equals(reply, this.OutcomeName.Trim(), StringComparison.OrdinalIgnoreCase))
                || (!string.IsNullOrEmpty(this.ActionName) && string.Equals(reply, this.ActionName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            return this.OutcomeName;
        }
    }
}
