/*
 * Defines three IMAP flow steps built on BaseImapStep. Delete removes a message by unique id,
 * GetCount reports the total or unseen count of a folder, and GetEmail fetches one message and
 * converts it with EmailHelper. Each step declares its inputs, defaults and outcomes through
 * properties, and does its work in RunImapStep on a client the base class has already connected
 * and logged in. Where the Folder input is null, empty or not a string, the step falls back to
 * Inbox.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Rebex.Net;
using TorveNor.Design.Flow.CoreSteps.Email;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Interface;
using Rebex.Mail;

namespace TorveNor.Design.Flow.CoreSteps.EMail.Imap
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Delete", "Communication", "Email", "IMAP")]
    public class Delete : BaseImapStep
    {
        private const string OUTCOME_PATH = "deleted";
        private const string MESSAGE_ID = "Unique Id";
        private const string MESSAGE_FOLDER = "Folder";

        private readonly Log log = new Log("FlowStep");

        /// <summary>
        /// True by default, so each delete is followed by a purge unless the property is turned
        /// off.
        /// </summary>
        [WritableValue]
        private bool purgeAfterDelete = true;

        [PropertyClassification("Purge Deleted", 0)]
        public bool PurgeAfterDelete
        {
            get => this.purgeAfterDelete;
            set => this.purgeAfterDelete = value;
        }

        public override OutcomeScenarioData[] OutcomeScenarios =>
            new OutcomeScenarioData[] { new OutcomeScenarioData(OUTCOME_PATH) };

        public override DataDescription[] InputData =>
            base.InputData.ToList()
                .With(new DataDescription(FrameworkType.Text, MESSAGE_ID))
                .With(new DataDescription(FrameworkType.Text, MESSAGE_FOLDER)
                {
                    CanBeNull = true,
                })
                .ToArray();

        /// <summary>
        /// The id defaults to an empty string and the folder to null, which RunImapStep turns into
        /// Inbox.
        /// </summary>
        public override IInputMapping[] DefaultInputs =>
            (base.DefaultInputs ?? new IInputMapping[0])
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = MESSAGE_ID, Value = "" })
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.NullInputMapping() { InputDataName = MESSAGE_FOLDER })
                .ToArray();

        protected override ResultData RunImapStep(Rebex.Net.Imap client, StepStartData data)
        {
            var uniqueId = (string)data.Data[MESSAGE_ID];
            string folder = null;
            if (data.ContainsKey(MESSAGE_FOLDER))
            {
                // A value that is not a string becomes null through the as cast, so it also
                // selects Inbox.
                folder = data[MESSAGE_FOLDER] as string;
            }
            if (!String.IsNullOrEmpty(folder))
            {
                client.SelectFolder(folder);
            }
            else {
                client.SelectFolder("Inbox");
            }
            log.Debug("deleting email '{0}'", uniqueId);
            // Under IMAP a delete only sets the \Deleted flag. Purge then expunges every flagged
            // message in the selected folder, not only this one.
            client.DeleteMessage(uniqueId);
            if (this.PurgeAfterDelete)
            {
                client.Purge();
            }

            return new ResultData(OUTCOME_PATH);
        }

        public override string StepName => "Delete Imap Email";
    }

    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Get Count", "Communication", "Email", "IMAP")]
    public class GetCount : BaseImapStep
    {
        private const string OUTCOME_PATH = "done";
        private const string MESSAGES_COUNT_VAR_NAME = "Count";
        /// <summary>
        /// This key is what the lookup and the default mapping use. The DataDescription gives it a
        /// separate display name, so changing the constant changes the stored input name.
        /// </summary>
        private const string UNREAD_VAR_NAME = "Unreaded Messages Only"; 
        private const string MESSAGE_FOLDER = "Folder";

        private readonly Log log = new Log("FlowStep");
        public override DataDescription[] InputData =>
            base.InputData.ToList()
                .With(new DataDescription(FrameworkType.Boolean, UNREAD_VAR_NAME) { DisplayName = "Unread Messages Only" }) 
                .With(new DataDescription(FrameworkType.Text, 
                    MESSAGE_FOLDER){CanBeNull = true})
                .ToArray();

        public override OutcomeScenarioData[] OutcomeScenarios =>
            new OutcomeScenarioData[]
            {
                new OutcomeScenarioData(OUTCOME_PATH, new DataDescription(FrameworkType.Int, MESSAGES_COUNT_VAR_NAME))             
            };

        protected override ResultData RunImapStep(Rebex.Net.Imap client, StepStartData data)
        {
            string folder = null;
            if (data.ContainsKey(MESSAGE_FOLDER))
            {
                folder = data[MESSAGE_FOLDER] as string;
            }
            if (!String.IsNullOrEmpty(folder))
            {
                client.SelectFolder(folder);
            }
            else
            {
                client.SelectFolder("Inbox");
            }
            // The counts come from the folder just selected. A missing unread input counts as
            // false, so the total is returned. For example, a folder of 12 messages with 3 unseen
            // gives 3 when the input is true and 12 when it is false.
            var messagesCount = (data.Data.ContainsKey(UNREAD_VAR_NAME) && (bool)data.Data[UNREAD_VAR_NAME]) ?  client.CurrentFolder.NotSeenMessageCount : client.CurrentFolder.TotalMessageCount;
            return new ResultData(OUTCOME_PATH, new Dictionary<string, object>() { { MESSAGES_COUNT_VAR_NAME, messagesCount } });
        }

        public override IInputMapping[] DefaultInputs =>
            (base.DefaultInputs ?? new IInputMapping[0])
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = UNREAD_VAR_NAME, Value = false })
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.NullInputMapping() { InputDataName = MESSAGE_FOLDER })
                .ToArray();

        public override string StepName => "Count Imap Emails";
    }

    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Get Email", "Communication", "Email", "IMAP")]
    public class GetEmail : BaseImapStep
    {
        private const string FOUND_PATH = "found";
        private const string NOT_FOUND_PATH = "not found";

        private readonly Log log = new Log("FlowStep");

        private const string MESSAGE_VAR_NAME = "Message";
        private const string MESSAGE_ID = "Unique Id";
        private const string MESSAGE_FOLDER = "Folder";
        private const string INLINE_AS_ATCH = "Inline Images as Attachments";

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var scenarios = new List<OutcomeScenarioData>();
                scenarios.Add(new OutcomeScenarioData(FOUND_PATH, new DataDescription(FrameworkType.Email, MESSAGE_VAR_NAME)));
                scenarios.Add(new OutcomeScenarioData(NOT_FOUND_PATH));

                return scenarios.ToArray();
            }
        }

        public override DataDescription[] InputData =>
            (base.InputData
                .ToList()
                .With(new DataDescription(FrameworkType.Text, MESSAGE_ID))
                .With(new DataDescription(FrameworkType.Text, MESSAGE_FOLDER)
                { 
                    CanBeNull = true,
                })
                .With(new DataDescription(FrameworkType.Boolean, INLINE_AS_ATCH)))
                .ToArray();

        /// <summary>
        /// Inline images default to being treated as attachments.
        /// </summary>
        public override IInputMapping[] DefaultInputs =>
            (base.DefaultInputs ?? new IInputMapping[0])
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = MESSAGE_ID, Value = "" })
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.NullInputMapping() { InputDataName = MESSAGE_FOLDER })
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = INLINE_AS_ATCH, Value = true })
                .ToArray();

        protected override ResultData RunImapStep(Rebex.Net.Imap client, StepStartData data)
        {
            var uniqueId = (string)data.Data[MESSAGE_ID];
            string folder = null;
            if (data.ContainsKey(MESSAGE_FOLDER))
            {
                folder = data[MESSAGE_FOLDER] as string;
            }
            log.Debug("getting sequence number for email with id '{0}'", uniqueId);
            // This call also selects the folder (Inbox when none is given) and leaves it selected,
            // which the fetch by sequence number below depends on.
            var sequenceNumber = GetSequenceNumber(client, uniqueId, folder);
            if (sequenceNumber == null)
            {
                return new ResultData(NOT_FOUND_PATH);
            }

            log.Debug("getting email with sequence number '{0}'", sequenceNumber.Value);
            // Sequence numbers only have meaning within the selected folder and can shift after
            // expunges, so the unique id is resolved to one just before use.
            var mailMessage = client.GetMailMessage(sequenceNumber.Value);

            log.Debug("parsing email content into our Email datatype");
            bool inlineAsAttch = true;
            // A null input keeps the default of true; otherwise the value is unboxed as bool.
            if (data[INLINE_AS_ATCH] != null)
            {
                inlineAsAttch = (bool)data[INLINE_AS_ATCH];
            }
            var emailObj = EmailHelper.CreateEmail(mailMessage, uniqueId, inlineAsAttch);

            // The converted Email is returned on the found outcome under the Message key that
            // OutcomeScenarios declares.
            return new ResultData(FOUND_PATH, new Dictionary<string, object>() { { MESSAGE_VAR_NAME, emailObj } });
        }

        public override string StepName => "Get Imap Email";
    }
}
