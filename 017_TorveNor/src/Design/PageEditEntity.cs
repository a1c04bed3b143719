/*
 * Exposes a page designer session as a platform entity. It offers run-flow actions and, when the
 * session's form designer info exists, a dependency browser for the page's element. The fetcher
 * builds the entity straight from the id and registers itself for the entity type when
 * initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Form;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.MappedServices.StartMethodService;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.Design.Flow;

namespace TorveNor.Design
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Decisions")]
    public class PageEditEntity : IPlatformEntity
    {
        private string sessionId;
        /// <summary>
        /// The session id is kept as given and is resolved anew each time actions are requested.
        /// </summary>
        public PageEditEntity(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public string GetEntityShortName()
        {
            return "Page";
        }

        public string GetEntityDescription()
        {
            return "Page";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // A null result from CreateRunFlowActions is replaced by an empty array, since
            // AddRange throws on null.
            actions.AddRange(DesignerActionsExtensions.CreateRunFlowActions<PageDesignerActionBehavior>(sessionId) ?? new BaseActionType[0]);

            // A session id with no designer info gets no dependency action.
            FormDesignerInfo formDesignerInfo = FormDesignerService.GetFormDesignerInfo(sessionId);
            if (formDesignerInfo != null)
            actions.Add(new BrowseDependenciesAction(typeof(ElementRegistration).FullName, formDesignerInfo.ElementId) { Name = "Dependencies", Category = null });

            return actions.ToArray();
        }
    }

    [AutoRegisterClass]
    public class PageEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The whole id is taken as the session id without parsing, and the requested type is
            // ignored.
            return new PageEditEntity(id);
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(PageEditEntity), this);
        }
    }
}
