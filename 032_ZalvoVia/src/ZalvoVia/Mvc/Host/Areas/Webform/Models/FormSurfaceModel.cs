using System;
using CoreServicesClients.Net;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.MetaData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Form;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using TorveNor.Design.Flow.Service.Debug;
using TorveNor.ServiceLayer.Services.Flow;
using NorbeTix.UI.Forms;
using NorbeTix.UI.FormBuilder.Models;

namespace ZalvoVia.Mvc.Host.Areas.Webform.Models
{
    /// <summary>
    /// Data for hosting a flow form on a page, keyed by the flow and step tracking IDs.
    /// </summary>
    public class FormSurfaceModel
    {
        /// <summary>
        /// transaction id
        /// </summary>
        public string FlowTrackingId { get; set; }
        public string FlowStepTrackingId { get; set; }

        /// <summary>
        /// Form Instruction to be processed.
        /// </summary>
        public FlowExecutionStateInstruction Instruction { get; set; }

        public string FlowId { get; set; }


        public bool FlowHasNoForm { get; set; }
        public bool AutoRestartOnComplete { get; set; }
        public bool IsFormHosted { get; set; }
        public string InstanceID { get; set; }
    }

    public class DebugFormSurfaceModel : FormSurfaceModel
    {
       
    }

    /// <summary>
    /// This class holds the formSurfaceModel and the possible exceptions
    /// From all of this forms 
    /// </summary>
    public class FlowTrackingExceptionModel : FormSurfaceModel
    {
        /// <summary>
        /// Populated if the form is a Flow tracking exception and failed to load.
        /// </summary>
        public Exception Exception { get; set; }
        public FlowInfo FlowInfo { get; set; }
    }
}
