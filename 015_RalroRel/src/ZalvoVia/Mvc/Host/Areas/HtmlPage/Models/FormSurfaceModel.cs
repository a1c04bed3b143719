using System;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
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
        /// The form session of an in-session form instruction; empty for other instructions.
        /// </summary>
        public string FormSessionId { get; set; }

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
