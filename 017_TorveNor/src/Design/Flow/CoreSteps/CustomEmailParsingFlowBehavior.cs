/*
 * Form behavior that adds email-related inputs to those declared by its base and turns a step's
 * email response paths into outcome scenarios. ProcessInputDeclaration keeps the base declarations
 * and appends sender, subject, HTML and plain bodies, attached files, parsed flags with their
 * response and comment values, and the raw response section. GetOutcomes reads EmailResponsePaths
 * from the given assignment step and builds one outcome per named path.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class CustomEmailParsingFlowBehavior : FormAutoCompleteFlowBehavior
    {
        /// <summary>
        /// Returned as EndName, the label for the end that does not complete the step.
        /// </summary>
        public static string DO_NOT_EXIT_STEP = "Email Does Not Complete Step";

        public static string EMAIL_FROM = "EmailFrom";
        public static string EMAIL_SUBJECT = "EmailSubject";
        public static string EMAIL_BODY = "EmailBody";
        public static string EMAIL_FILES = "EmailFiles";
        public static string EMAIL_RESPONSE_VALUE = "EmailResponse";
        public static string EMAIL_RESPONSE_PARSED = "EmailResponseParsed";
        public static string EMAIL_COMMENT_VALUE = "EmailComment";
        public static string EMAIL_COMMENT_PARSED = "EmailCommentParsed";
        public static string EMAIL_BODY_HTML = "EmailBodyHTML";
        public static string EMAIL_RESPONSE_VALUE_RAW = "EmailResponseSectionRawData";

        public override string Category { get { return "For Forms"; } }

        public override bool IncludeInRecentResults
        {
            get { return false; }
        }
        protected override string EndName
        {
            get { return DO_NOT_EXIT_STEP; }
        }

        public override bool IsUserSettable
        {
            get { return true; }
        }
        public override string Name
        {
            get { return "Custom Email Parsing Flow"; }
        }
        public override string GetDescription() { return null; }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // Base declarations come first, and the email inputs are appended after them in a
            // fixed order.
            List<DataDescription> descriptionList = base.ProcessInputDeclaration(flow, inputData).ToList();
            descriptionList.Add(new DataDescription(typeof(string), EMAIL_FROM));
            descriptionList.Add(new DataDescription(typeof(string), EMAIL_SUBJECT));
            descriptionList.Add(new DataDescription(typeof(string), EMAIL_BODY_HTML));
            descriptionList.Add(new DataDescription(typeof(string), EMAIL_BODY));
            // Only the files input passes true as the third argument, while every other input uses
            // the two-argument form.
            descriptionList.Add(new DataDescription(typeof(FileData), EMAIL_FILES, true));
            descriptionList.Add(new DataDescription(typeof(bool), EMAIL_RESPONSE_PARSED));
            descriptionList.Add(new DataDescription(typeof(string), EMAIL_RESPONSE_VALUE));
            descriptionList.Add(new DataDescription(typeof(bool), EMAIL_COMMENT_PARSED));
            descriptionList.Add(new DataDescription(typeof(string), EMAIL_COMMENT_VALUE));
            descriptionList.Add(new DataDescription(typeof(string), EMAIL_RESPONSE_VALUE_RAW));

            return descriptionList.ToArray();
        }

        public override string CreateGalleryImage => "behavior icons|email.svg";

        protected override IEnumerable<OutcomeScenarioData> GetOutcomes(BaseAssignmentStep step)
        {
            // A step with no paths yields an empty list instead of failing on the loop.
            if (step.EmailResponsePaths == null)
            {
                return new List<OutcomeScenarioData>();
            }

            List<OutcomeScenarioData> results = new List<OutcomeScenarioData>();
            foreach (var path in step.EmailResponsePaths)
            {
                // Paths without an outcome name are skipped, so three paths with one unnamed
                // produce two outcomes, kept in path order.
                if (string.IsNullOrEmpty(path.OutcomeName))
                    continue;
                results.Add(BaseAssignmentStep.BuildOutcomeScenarioForEmailResponsePath(path));
            }

            return results;
        }
    }
}
