/*
 * Points a report at the flow that handles its output. The picker on HandlerFlowId limits choices
 * to flow elements of ReportOutputFlowBehavior. ToString turns the stored id into display text by
 * looking up the element registration.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;

namespace TorveNor.Design.Report
{
    [Writable]
    public class ReportOutputHandlerData
    {
        [WritableValue]
        private string handlerFlowId;

        [PropertyClassification(0, "Handler Flow", new [] {"Setup"})]
        [ElementRegistrationPickerEditor(new[] {ElementType.Flow}, 
                                         typeof(ReportOutputFlowBehavior), 
                                         PickerActions.All)]
        public string HandlerFlowId
        {
            get { return this.handlerFlowId; }
            set { this.handlerFlowId = value; }
        }

        [PropertyHidden]
        public String NewHandlerFlowsFolderId { get; set; }

        public override string ToString()
        {
            // Lookup order: an empty id gives "Not Selected", an id with no fetched element gives
            // "Not Found", and otherwise the element's EntityName is returned.
            if (String.IsNullOrEmpty(this.HandlerFlowId))
                return "Not Selected";
            var element = orm.Fetch(this.HandlerFlowId, false, false);
            if (element == null)
                return "Not Found";
            else 
                return element.EntityName;
        }

        /// <summary>
        /// A single static ORM instance is shared by every instance of this class.
        /// </summary>
        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

       
    }
}
