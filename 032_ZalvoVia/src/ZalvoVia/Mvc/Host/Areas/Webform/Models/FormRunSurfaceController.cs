/*
 * Names the keys used to pass flow and form run data through the Parameters dictionary. Each
 * constant is used as a dictionary key, so its exact spelling and case must match the code that
 * writes and reads that key.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Flow.Service.Execution;

namespace ZalvoVia.Mvc.Host.Areas.Webform.Models
{
    public class FormRunSurfaceController
    {
        public IDictionary<string, object> Parameters;
        public const string Parameter_InputsFromParameters = "InputsFromParameters";
        public const string Parameter_FlowId = "flowId";
        public const string Parameter_FolderId = "folderId";
        public const string Parameter_FlowInputId = "flowInputId";
        public const string Parameter_FormInstruction = "formInstruction";
        public const string Parameter_FlowInstruction = "flowInstruction";
        public const string Parameter_FlowTrackingId = "flowTrackingId";
        public const string Parameter_StepTrackingId = "stepTrackingId";
        public const string Parameter_FlowData = "flowData";
        public const string Parameter_PositionalData = "positionalData";
        public const string Parameter_Restart = "restart";
        /// <summary>
        /// Unlike the other keys, this one starts with two underscores.
        /// </summary>
        public const string Parameter_InstanceId = "__instanceId";
    }
}
