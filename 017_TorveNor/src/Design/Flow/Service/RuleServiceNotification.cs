/*
 * Data contracts for rule designer events sent through ClientEventsService. The base type carries
 * the rule id and notification type. The KnownType attributes let a serializer handle the derived
 * types through the base type. Both derived types always use Update: one carries a designer
 * message, the other a changed property name with an optional refresh payload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    [KnownType(typeof(RuleServiceDesignerNotification))]
    [KnownType(typeof(RulePropertyChangedNotification))]
    [KnownType(typeof(RuleServiceStepNotification))]
    public class RuleServiceNotification : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember]
        public string RuleId { get; private set; }

        [DataMember]
        public RuleServiceNotificationType NotificationType { get; private set; }

        public RuleServiceNotification(string ruleId, RuleServiceNotificationType notificationType)
        {
            this.RuleId = ruleId;
            this.NotificationType = notificationType;
        }

        protected static Log log = new Log("Rule Engine");
    }

    [DataContract]
    public class RuleServiceDesignerNotification : RuleServiceNotification
    {
        [DataMember]
        public string UserMessage { get; set; }

        public RuleServiceDesignerNotification(string ruleId) : base(ruleId, RuleServiceNotificationType.Update)
        {
        }
    }

    [DataContract]
    public class RulePropertyChangedNotification : RuleServiceNotification
    {
        [DataMember]
        public DesignerPromptDisplayData PromptDisplayData { get; set; }

        [DataMember]
        public SampleDisplayData SampleDisplayData { get; set; }

        [DataMember]
        public string ChangedPropertyName { get; set; }

        [DataMember]
        public EditInputsType EditInputsType { get; set; }

        /// <summary>
        /// In the property-change handler, this is set only together with the prompt, sample,
        /// edit-inputs and action type fields. Plain property notices leave all of them unset.
        /// </summary>
        [DataMember]
        public bool IsInputDataRelated { get; set; }

        [DataMember]
        public RuleActionTypeInfo[] ActionTypes { get; set; }

        public RulePropertyChangedNotification(string ruleId) : base(ruleId, RuleServiceNotificationType.Update)
        {
        }
    }
}
