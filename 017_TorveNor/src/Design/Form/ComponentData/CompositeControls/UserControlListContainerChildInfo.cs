/*
 * Child info for a user control list container that, on construction, captures the surface's
 * validation setting and serializes its rules and key triggers to JSON for the client. Server-side
 * control events queued during processing are sent as one batch to the form session after
 * processing, then cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ComponentData;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Form.ComponentData.FormRules;
using Newtonsoft.Json;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json.Serialization;

namespace TorveNor.Design.Form.ComponentData.CompositeControls
{
    [DataContract]
    public class UserControlListContainerChildInfo : RuntimeChildrenProviderChildInfo, IAfterProcessingEvents
    {
        [DataMember]
        public string RuleInfoJson { get; set; }
        [DataMember]
        public string SurfaceKeyTriggersJson { get; set; }

        public UserControlListContainerChildInfo()
        {
        }

        public UserControlListContainerChildInfo(IChildSurfaceProvider parent, FormSurface surface, DataPair[] clientData, IDictionary<string, object> formData, Object dataInstance) 
            : base(parent, surface, clientData, formData, dataInstance)
        {
            // Uses the same settings as RootContainerJson. this.FormSurface must be non-null here,
            // because the base constructor only sets it from a non-null surface.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ContractResolver = FormSessionInfoContractResolver.GetInstance(this.FormSurface.IsDesignTime)
            };
            this.FormValidationSetting = this.FormSurface.FormValidationSetting;
            this.RuleInfoJson = FormRuleInfoFactory.GetRulesInfoJson(this.FormRules);

            // Null KeyTriggers are serialized as an empty array, giving "[]" rather than null.
            this.SurfaceKeyTriggersJson = JsonConvert.SerializeObject(surface.KeyTriggers ?? new KeyTriggerDefinition[0], settings);
        }

        #region IAfterProcessingEvents Members

        public void AfterProcessingEvents()
        {
            // Nothing is sent when no events were queued. The form session id serves as both the
            // target and the holder's session, and the queue is cleared only after SendEvent
            // returns.
            if (this.Events.Count > 0)
            {
                String sendTo = this.FormSessionInfoId;
                String sessionId = this.FormSessionInfoId;

                DecisionsFormInfoServerEvent[] serverControlEvents = new List<DranoFenControlEvent>(this.Events).ToArray();

                ClientEventsService.SendEvent(sendTo, new DranoFenControlEventsHolder(sessionId, serverControlEvents));
                this.Events.Clear();
            }
        }

        #endregion
    }
}
