/*
 * Supplies a designer folder behavior tied to one service type, which each subclass names through
 * GetServiceType and whose extensibility it reports through CanBeExtended. The folder offers
 * drop-down actions listing the service's public method names; choosing one creates an interceptor
 * flow that runs before or after that method. When extension is allowed, a text action creates an
 * API extension flow instead. Each action builds a new flow with a fresh GUID, sets its flow
 * behavior type, wraps it in an ElementRegistration bound to the folder id, and saves both through
 * ConfigurationStorageService.
 */
using TorveNor.AOP;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.AOP.AspectInterceptor
{
    public abstract class AbstractServiceMethodFolderBehavior : Design.DesignerProjectFolder
    {
        /// <summary>
        /// The service type supplies the method names in the drop-downs, the ServiceInterfaceName
        /// stored on interceptor flows, and the folder's display name.
        /// </summary>
        public abstract Type GetServiceType();
        public abstract bool CanBeExtended();
        public abstract string GetExtendServiceClassName();
        public abstract string GetExtendServiceInterfaceName();

        /// <summary>
        /// The action list is built from scratch, so proposedActions and types are not consulted,
        /// and the two processor actions always come before the optional extension action.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // Each selection action gets its own sorted copy of the method names and calls back
            // with the folder's entity id and the chosen name.
            actions.Add(new MakeStringSelectionAction("Add After Processor", "", AddAfterFlow, MakeSelectionType.DropDown, "After Flow", "Method Name", "Create", null, GetMethodNames())
            {
                DisplayType = ActionDisplayType.Primary
            });
            actions.Add(new MakeStringSelectionAction("Add Before Processor", "", AddBeforeFlow, MakeSelectionType.DropDown, "Before Flow", "Method Name", "Create", null, GetMethodNames())
            {
                DisplayType = ActionDisplayType.Primary
            });
            if (CanBeExtended())
            {
                actions.Add(new GetStringAction("Add API Extension", "", AddApiExtension, "API Extension", "Extension Method Name", "", GetTextType.ShortText)
                {
                    OkActionName = "ADD EXTENSION",
                    CancelActionName = null
                });
            }
            return actions.ToArray();
        }

        private void AddApiExtension(AbstractUserContext usercontext, string entityid, string answer)
        {
            // A null or empty name returns before anything is created or saved.
            if (String.IsNullOrEmpty(answer))
                return;
            Design.Flow.Flow flow = new Design.Flow.Flow();

            flow.Id = System.Guid.NewGuid().ToString();
            
            flow.SetFlowBehaviorType(typeof(ApiExtensionFlowBehavior));

            var folder = new 
                ORM<Folder>().Fetch(entityid);
            
            ElementRegistration registration = new ElementRegistration();
            // The flow's GUID becomes ComponentRegistrationId, which links the stored registration
            // to the serialized flow saved alongside it.
            registration.ComponentRegistrationId = flow.Id;
            registration.ElementAttribute = new[] {ElementType.Flow};
            // Unlike the interceptor flows, the registration is named with the user's text as
            // typed, with no prefix.
            registration.Name = answer;
            registration.EntityFolderID = entityid;
            
            ConfigurationStorageService.Instance.SaveWithConfigurationData(usercontext, registration, Design.ConfigurationStorage.Attributes.WritableHelper.Write(flow));
        }

        private void AddBeforeFlow(AbstractUserContext usercontext, string entityid, string answer)
        {
            Design.Flow.Flow flow = new Design.Flow.Flow();

            flow.Id = System.Guid.NewGuid().ToString();
            var folder = new ORM<Folder>().Fetch(entityid);
            // The service name comes from the behavior of the fetched folder, not from this
            // instance. That behavior must derive from AbstractServiceMethodFolderBehavior, or the
            // `as` cast yields null and the call throws.
            var service = (folder.GetFolderBehavior() as AbstractServiceMethodFolderBehavior).GetServiceType().FullName;

            flow.SetFlowBehaviorType(typeof(BeforeServiceInterceptorFlowBehavior));
            
            ElementRegistration registration = new ElementRegistration();
            registration.ComponentRegistrationId = flow.Id;
            registration.ElementAttribute = new[] {ElementType.Flow};
            AspectFlowInterceptorData data = new AspectFlowInterceptorData();
            data.MethodName = answer;
            data.ServiceInterfaceName = service;
            // The Before flag, together with the behavior type set above, is what separates this
            // registration from one made by AddAfterFlow.
            data.Before = true;
            registration.ExtensionData = data;
            
            // For example, choosing "Save" gives the registration name "Before Save".
            registration.Name = "Before " + answer;
            registration.EntityFolderID = entityid;


            ConfigurationStorageService.Instance.SaveWithConfigurationData(usercontext, registration, Design.ConfigurationStorage.Attributes.WritableHelper.Write(flow));
        }

        private void AddAfterFlow(AbstractUserContext usercontext, string entityid, string answer)
        {
            Design.Flow.Flow flow = new Design.Flow.Flow();

            flow.Id = System.Guid.NewGuid().ToString();
            var folder = new ORM<Folder>().Fetch(entityid);
            var service = (folder.GetFolderBehavior() as AbstractServiceMethodFolderBehavior).GetServiceType().FullName;
            
            flow.SetFlowBehaviorType(typeof(AfterServiceInterceptorFlowBehavior));
            
            ElementRegistration registration = new ElementRegistration();
            registration.ComponentRegistrationId = flow.Id;
            registration.ElementAttribute = new[] {ElementType.Flow};
            AspectFlowInterceptorData data = new AspectFlowInterceptorData();
            data.MethodName = answer;
            data.ServiceInterfaceName = service;
            data.Before = false;
            registration.ExtensionData = data;
            
            // For example, choosing "Save" gives "After Save", so a method can have both a before
            // flow and an after flow in the same folder.
            registration.Name = "After " + answer;
            registration.EntityFolderID = entityid;
            
            ConfigurationStorageService.Instance.SaveWithConfigurationData(usercontext, registration, Design.ConfigurationStorage.Attributes.WritableHelper.Write(flow));
        }

        public override bool CanBeSetByUser()
        {
            return true;
        }

        private string[] GetMethodNames()
        {
            // Overloaded methods appear once per overload, so a name can repeat in the list.
            // Array.Sort then orders the names with the default string comparer.
            var result = GetServiceType().GetMethods().Where(m => m.IsPublic).Select(m => m.Name).ToArray();
            Array.Sort(result);
            return result;
        }

        public override string GetFolderShortTypeName(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            return FolderBehaviorName;
        }

        public override string FolderBehaviorName
        {
            get
            {
                // For a service type named "OrderService", the result is "OrderService
                // Interceptor". GetFolderShortTypeName returns the same text.
                return GetServiceType().Name + " Interceptor";
            }
        }



    }
}
