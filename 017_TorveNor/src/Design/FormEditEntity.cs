/*
 * Supplies the actions offered for a form open in a designer edit session. FormEditEntityFetcher
 * registers itself for FormEditEntity when Initialize runs, and it turns each requested id into an
 * entity that holds the id as its session id. GetEntityActions returns the run-flow actions
 * registered for the form designer behavior. When the session has form designer info, it also adds
 * a Dependencies action for that info's element id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Security.Principal;
using TorveNor.Design.ToolboxFilter;

namespace TorveNor.Design
{
    public class FormEditEntity : IPlatformEntity
    {
        String sessionId;

        public FormEditEntity(String sessionId)
        {
            this.sessionId = sessionId;
        }

        public string GetEntityShortName()
        {
            return "Form";
        }

        public string GetEntityDescription()
        {
            return "Form";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();
            // The ?? turns a null result into an empty array, so AddRange never receives null.
            result.AddRange(DesignerActionsExtensions.CreateRunFlowActions<FormDesignerActionBehavior>(sessionId) ?? new BaseActionType[0]);

            // If the session has no form designer info, the Dependencies action is left out and
            // only the run-flow actions are returned.
            var info = FormDesignerService.GetFormDesignerInfo(sessionId);
            // This if has no braces and controls only the single Add statement that follows.
            if (info != null)
            result.Add(new BrowseDependenciesAction(typeof(ElementRegistration).FullName, info.ElementId)
            {
                Name = "Dependencies",
                Category = null
            });

            return result.ToArray();
        }
    }

    public class FormEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The type argument is ignored, and each call wraps the id in a new entity.
            return new FormEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FormEditEntity), this);
        }
        #endregion

    }
}
