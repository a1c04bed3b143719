/*
 * Defines four POP3 flow steps on BasePop3Step, each doing its work in RunPop3Step on a client the
 * base class supplies. Delete removes a message by unique id, GetCount reports how many messages
 * the mailbox holds, GetEmail fetches one message and converts it with EmailHelper, and GetHeaders
 * collects headers for the first N messages. POP3 has no folders, so unlike the IMAP steps none of
 * these take a Folder input. Delete and GetEmail both resolve the unique id through
 * GetSequenceNumber and treat null as not found.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Email;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Rebex.Net;

namespace TorveNor.Design.Flow.CoreSteps.EMail.Pop3
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Delete", "Communication", "Email", "POP")]
    public class Delete : BasePop3Step
    {
        private const string OUTCOME_PATH = "deleted";
        /// <summary>
        /// When false, a missing message ends the step without deleting anything; when unset, it throws.
        /// </summary>
        private const string THROW_IF_ERROR_INPUT_NAME = "Throw error if email is not found";
        private const string MESSAGE_ID = "Unique Id";

        private readonly Log log = new Log("FlowStep");

        public override OutcomeScenarioData[] OutcomeScenarios => 
            new OutcomeScenarioData[] { new OutcomeScenarioData(OUTCOME_PATH) };
        /// <summary>
        /// The throw flag has no entry in DefaultInputs, so unless a flow maps it, the value is
        /// null and a missing message throws.
        /// </summary>
        public override DataDescription[] InputData => 
            ( 
                base.InputData.ToList().With( new DataDescription(FrameworkType.Boolean, THROW_IF_ERROR_INPUT_NAME) ) )
                .With( new DataDescription(FrameworkType.Text, MESSAGE_ID) )
                .ToArray();
        /// <summary>
        /// The id defaults to an empty string, which matches no message unless a flow maps a real
        /// id.
        /// </summary>
        public override IInputMapping[] DefaultInputs =>
            (base.DefaultInputs ?? new IInputMapping[0])
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = MESSAGE_ID, Value = "" })
                .ToArray();

        protected override ResultData RunPop3Step(Rebex.Net.Pop3 client, StepStartData data)
        {
            var uniqueId = (string)data.Data[MESSAGE_ID];

            var sequenceNumber = GetSequenceNumber(client, uniqueId);
            if (sequenceNumber == null)
            {
                // Only an explicit false skips the error; null and true both reach the throw. The
                // skipped case returns the same deleted outcome as a real delete, so the next step
                // cannot tell them apart.
                if (data[THROW_IF_ERROR_INPUT_NAME] != null && !(bool)data[THROW_IF_ERROR_INPUT_NAME])
                {
                    return new ResultData(OUTCOME_PATH);
                }
                throw new LoggedException($"email with id '{uniqueId}' was not found");
            }

            log.Debug("deleting email '{0}' sequence number '{1}'", uniqueId, sequenceNumber.Value);
            // Under POP3 a delete only marks the message. The server removes it when the session
            // ends with QUIT, and a session that ends any other way leaves the message in place.
            client.Delete(sequenceNumber.Value);

            return new ResultData(OUTCOME_PATH);
        }

        public override string StepName => "Delete Pop3 Email";
    }

    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Get Count", "Communication", "Email", "POP")]
    public class GetCount : BasePop3Step
    {
        private const string OUTCOME_PATH = "done";
        private const string MESSAGES_COUNT_VAR_NAME = "Count";

        private readonly Log log = new Log("FlowStep");

        public override OutcomeScenarioData[] OutcomeScenarios =>
            new OutcomeScenarioData[]
            {
                new OutcomeScenarioData(OUTCOME_PATH, new DataDescription(FrameworkType.Int, MESSAGES_COUNT_VAR_NAME))                
            };
        protected override ResultData RunPop3Step(Rebex.Net.Pop3 client, StepStartData data)
        {
            // Counts the whole mailbox as the server reports it. There is no unread variant
            // because POP3 keeps no seen state.
            var messagesCount = client.GetMessageCount();
            return new ResultData(OUTCOME_PATH, new Dictionary<string, object>() { { MESSAGES_COUNT_VAR_NAME, messagesCount } });
        }

        public override string StepName => "Count Pop3 Emails";
    }

    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Get Email", "Communication", "Email", "POP")]
    public class GetEmail : BasePop3Step
    {
        private const string FOUND_PATH = "found";
        private const string NOT_FOUND_PATH = "not found";

        private readonly Log log = new Log("FlowStep");

        private const string MESSAGE_VAR_NAME = "Message";
        private const string MESSAGE_ID = "Unique Id";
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
            (base.InputData.ToList().With( new DataDescription(FrameworkType.Text, MESSAGE_ID) )).With(new DataDescription(FrameworkType.Boolean, INLINE_AS_ATCH))
                .ToArray();

        public override IInputMapping[] DefaultInputs =>
            (base.DefaultInputs ?? new IInputMapping[0])
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = MESSAGE_ID, Value = "" }).With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = INLINE_AS_ATCH, Value = true })
                .ToArray();

        protected override ResultData RunPop3Step(Rebex.Net.Pop3 client, StepStartData data)
        {
            var uniqueId = (string)data.Data[MESSAGE_ID];

            log.Debug("getting sequence number for email with id '{0}'", uniqueId);
            // A null sequence number sends the flow down the not found outcome instead of
            // throwing, unlike Delete.
            var sequenceNumber = GetSequenceNumber(client, uniqueId);
            if (sequenceNumber == null)
            {
                return new ResultData(NOT_FOUND_PATH);
            }

            log.Debug("getting email with sequence number '{0}'", sequenceNumber.Value);
            var mailMessage = client.GetMailMessage(sequenceNumber.Value);

            log.Debug("parsing email content into our Email datatype");
            bool inlineAsAttch = true;
            // A null input keeps the default of true; otherwise the value is unboxed as bool and
            // passed to EmailHelper with the message and id.
            if (data[INLINE_AS_ATCH] != null)
            {
                inlineAsAttch = (bool)data[INLINE_AS_ATCH];
            }
            var emailObj = EmailHelper.CreateEmail(mailMessage, uniqueId, inlineAsAttch);

            return new ResultData(FOUND_PATH, new Dictionary<string, object>() { { MESSAGE_VAR_NAME, emailObj } });
        }

        public override string StepName => "Get Pop3 Email";
    }

    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Get Headers", "Communication", "Email", "POP")]
    public class GetHeaders : BasePop3Step
    {
        private const string OUTCOME_PATH = "received";
        private const string HEADERS_VAR_NAME = "Headers";
        private const string COUNT_INPUT_NAME = "Count";

        private readonly Log log = new Log("FlowStep");

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var scenarios = new List<OutcomeScenarioData>();
                scenarios.Add(new OutcomeScenarioData(OUTCOME_PATH, new DataDescription(FrameworkType.EmailHeader.ToListType(), HEADERS_VAR_NAME)));

                return scenarios.ToArray();
            }
        }
        public override DataDescription[] InputData =>
            (base.InputData.ToList().With( new DataDescription(FrameworkType.Int, COUNT_INPUT_NAME) ))
                .ToArray();

        /// <summary>
        /// The count defaults to 0, which makes the step return an empty header list unless a flow
        /// maps a positive number.
        /// </summary>
        public override IInputMapping[] DefaultInputs =>
            (base.DefaultInputs ?? new IInputMapping[0])
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = COUNT_INPUT_NAME, Value = 0 })
                .ToArray();

        protected override ResultData RunPop3Step(Rebex.Net.Pop3 client, StepStartData data)
        {
            // The cast unboxes the value, so the input must hold an int.
            var maxMessagesToReceive = (int)data.Data[COUNT_INPUT_NAME];
            if (maxMessagesToReceive < 0)
            {
                throw new LoggedException("input cannot be less than 0");
            }

            log.Debug("getting headers for the first '{0}' emails", maxMessagesToReceive);
            var emailHeaders = new List<EmailHeader>();

            // The loop needs this guard because it stops only when the counter reaches exactly 0.
            // Starting from 0, the counter would go negative and every message would be read.
            if (maxMessagesToReceive > 0)
            {
                log.Debug("getting list of messages sequence numbers");
                // The first list asks only for sequence numbers. Each message's unique id, length
                // and headers are then fetched one call at a time.
                var messageList = client.GetMessageList(Pop3ListFields.SequenceNumber);
                foreach (var messageInfo in messageList)
                {
                    log.Debug("getting info of email with sequence number '{0}'", messageInfo.SequenceNumber);
                    var messageInfoDetails = client.GetMessageInfo(messageInfo.SequenceNumber, Pop3ListFields.SequenceNumber | Pop3ListFields.UniqueId | Pop3ListFields.Length | Pop3ListFields.Headers);

                    log.Debug("parsing email info into our datatype");
                    var emailHeader = EmailHelper.CreateEmailHeader(messageInfoDetails);
                    emailHeaders.Add(emailHeader);

                    // For example, a count of 3 against 5 messages returns the first 3 in list
                    // order. A count of 10 against 4 messages ends with the list after 4 headers.
                    maxMessagesToReceive--;
                    if (maxMessagesToReceive == 0)
                    {
                        break;
                    }
                }
            }

            // Headers are returned as an array under the key that OutcomeScenarios declares as a
            // list of EmailHeader.
            return new ResultData(OUTCOME_PATH,
                new Dictionary<string, object>() { { HEADERS_VAR_NAME, emailHeaders.ToArray() } });
        }

        public override string StepName => "Get Pop3 Email's Headers";
    }
}
