/*
 * Defines a serializable folder action that creates a user-action flow. It fixes the display texts
 * and hands the base class a callback that forwards the chosen folder, template and name to the
 * flow-execution extension actions folder service.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.EntityActions {
    [DataContract]
    public class CreateFlowExecutionActionFlowAction : SimpleCreateFlowAction {
        /// <summary>
        /// The lambda runs only when the action is carried out, so the user context is read at that
        /// moment, not when the action object is built.
        /// </summary>
        public CreateFlowExecutionActionFlowAction(string folderId) 
            : base("Create User Action", "Creates an User Action", category: null, title: "Create User Action", folderId, 
            (info) => FlowExecutionExtensionActionsFolderService.Instance.CreateFlowExecutionExtentionActionFlow(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), info.FolderId, info.TemplateId, info.Name)) {
        }
    }
}
