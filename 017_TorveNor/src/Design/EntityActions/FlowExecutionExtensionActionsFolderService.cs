/*
 * Provides the service that creates user-action flows inside an extension folder. The static
 * Instance registers one service object in ServicesHolder the first time it is needed and always
 * returns whatever ServicesHolder holds. Creating a flow makes a blank or template-based flow,
 * reads it back, sets its behavior type, and saves the re-serialized object. The returned flow id
 * therefore points to a flow that already carries the extension-actions behavior.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Security.Cryptography.X509Certificates;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.Design.EntityActions
{
    [AutoRegisterService(nameof(FlowExecutionExtensionActionsFolderService), typeof(IFlowExecutionExtensionActionsFolderService))]
    public class FlowExecutionExtensionActionsFolderService : BaseExtensibleFolderService<FlowExecutionExtensionActionsFolderExtention, FlowExecutionExtensionActionsFolderBehavior>, IFlowExecutionExtensionActionsFolderService
    {
        /// <summary>
        /// A new service is registered only when nothing is registered under the interface type, so
        /// an implementation registered elsewhere takes precedence.
        /// </summary>
        public static IFlowExecutionExtensionActionsFolderService Instance {
            get {
                if (!ServicesHolder.ContainsService(typeof(IFlowExecutionExtensionActionsFolderService)))
                {
                    ServicesHolder.RegisterService(typeof(IFlowExecutionExtensionActionsFolderService), new FlowExecutionExtensionActionsFolderService());
                }
                return ServicesHolder.GetService<IFlowExecutionExtensionActionsFolderService>();
            }
        }

        /// <summary>
        /// Folder id and name must be non-empty or an ArgumentException is thrown. The template id
        /// is optional.
        /// </summary>
        public string CreateFlowExecutionExtentionActionFlow(AbstractUserContext userContext, string folderId, string templateId, string name)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name cannot be null nor empty", "name");
            }

            string flow;
            // A non-empty template id selects CreateFlowFromTemplate, while null or empty creates
            // a blank flow.
            if (!String.IsNullOrEmpty(templateId)) {
                flow = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
            } else {
                flow = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);
            }            
            // The element is read back by the returned id, and a null result raises a
            // LoggedException naming that id.
            ElementRegistration newFlowEntity = ConfigurationStorageService.GetInternal(userContext, flow, false);
            if (newFlowEntity == null)
            {
                throw new LoggedException(string.Format("flow '{0}' was not created", flow));
            }

            // The behavior type is set on the deserialized flow, and the whole object graph is
            // then serialized and saved as the element's configuration data.
            Flow.Flow f = newFlowEntity.CreateObject<Flow.Flow>();
            f.SetFlowBehaviorType(typeof(FlowExecutionExtensionActionsFlowBehavior));
            var data = Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(f);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, newFlowEntity, data);            
            return flow;
        }
    }
}
