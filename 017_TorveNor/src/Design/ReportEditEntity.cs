/*
 * Exposes a report designer session as a platform entity. Its actions are run-flow actions for
 * report designer behavior plus a dependency browser for the report's registration. The fetcher
 * wraps any id as the session id and registers itself for the entity type when initialized.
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
    public class ReportEditEntity : IPlatformEntity
    {
        private string sessionId;
        public ReportEditEntity(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public string GetEntityShortName()
        {
            return "Report";
        }

        public string GetEntityDescription()
        {
            return "Report";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // A null result from CreateRunFlowActions becomes an empty array, since AddRange
            // throws on null.
            actions.AddRange(DesignerActionsExtensions.CreateRunFlowActions<ReportDesignerActionBehavior>(sessionId) ?? new BaseActionType[0]);

            // The dependency action is keyed to the registration id of the report loaded for this
            // session. The page entity differs here, keying its action to the designer's element
            // id.
            ReportDefinition reportDefinition = ReportHelper.GetReport(sessionId);
            actions.Add(new BrowseDependenciesAction(typeof(ElementRegistration).FullName, reportDefinition.RegistrationID) { Name = "Dependencies", Category = null });
            return actions.ToArray();
        }
    }

    [AutoRegisterClass]
    public class ReportEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // No parsing is done: the id is the session id, and type is unused.
            return new ReportEditEntity(id);
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ReportEditEntity), this);
        }
    }
}
