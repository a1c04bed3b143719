/*
 * Two flow steps that switch a configured ActiveMQ queue off or on, using the queue name picked in
 * the designer. Each step reads the queue list from the module settings to fill its dropdown. At
 * run time it resolves the stored name through ActiveMQUtils.GetQueueForName and calls
 * ToggleDisableQueue only when that changes the queue's Disabled state, so a second run leaves the
 * queue as the first run did. Both steps end on the single Done outcome whatever they find.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.ActiveMessageQueue
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Disable Active Queue", "Integration/ActiveMQ")]
    public class ActiveMQDisableStep : ISyncStep
    {
        [WritableValue]
        private String queueName = null;
        /// <summary>
        /// The dropdown takes its options from QueueNames, so the stored value is one of the full
        /// names built by GetFullQueueName.
        /// </summary>
        [SelectStringEditor(nameof(QueueNames), SelectStringEditorType.DropdownList, true)]
        public String QueueName { get => queueName; set => queueName = value; }
        public IInputMapping[] DefaultInputs => null;

        [PropertyHidden(true)]
        public String[] QueueNames
        {
            get
            {
                var value = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Queues;
                if (value == null || value.Length == 0)
                {
                    // With no queues configured, the list holds this single hint entry instead of
                    // being empty.
                    return new string[] { "-- Configure Queues in /System/Settings" };
                }
                return value.Select(x => x.GetFullQueueName()).ToArray();

            }
            // The setter is empty because the getter rebuilds the list from the settings on every
            // read.
            set { }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
            }
        }

        public ResultData Run(StepStartData data)
        {
            var queue = ActiveMQUtils.GetQueueForName(queueName);
            // ToggleDisableQueue flips the flag, so the Disabled check keeps an already disabled
            // queue from being switched back on. A null queue is skipped, and the step still
            // reports Done.
            if (queue != null && !queue.Disabled)
            {
                queue.ToggleDisableQueue();
            }
            return new ResultData("Done");
        }
    }

    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Enable Active Queue", "Integration/ActiveMQ")]
    public class ActiveMQEnableStep : ISyncStep
    {
        [WritableValue]
        private String queueName = null;
        [SelectStringEditor(nameof(QueueNames), SelectStringEditorType.DropdownList, true)]
        public String QueueName { get => queueName; set => queueName = value; }
        public IInputMapping[] DefaultInputs => null;

        [PropertyHidden(true)]
        public String[] QueueNames
        {
            get
            {
                var value = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Queues;
                if (value == null || value.Length == 0)
                {
                    return new string[] { "-- Configure Queues in /System/Settings" };
                }
                return value.Select(x => x.GetFullQueueName()).ToArray();

            }
            set { }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
            }
        }

        public ResultData Run(StepStartData data)
        {
            var queue = ActiveMQUtils.GetQueueForName(queueName);
            // Only a disabled queue is toggled, and StartQueue follows the toggle so the
            // re-enabled queue begins running again.
            if (queue != null && queue.Disabled)
            {
                queue.ToggleDisableQueue();
                queue.StartQueue();
            }
            return new ResultData("Done");
        }
    }
}
