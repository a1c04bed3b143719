/*
 * Exposes a single form component inside an open form designer session as a platform entity, with
 * actions computed from the session's current designer state. The fetcher turns an id holding a
 * session id and a component id into a new entity. It registers itself with the platform entity
 * fetcher when initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.MappedServices.StartMethodService;
using TorveNor.ServiceLayer.Utilities;
using Serilog;
using TorveNor.Design.Flow;

namespace TorveNor.Design
{
    /// <summary>
    /// Instance of a component within the page design
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Integration", "Decisions")]
    public class FormComponentEditEntity : IPlatformEntity
    {
        private string sessionId;
        private string componentId;
        /// <summary>
        /// Neither id is checked here; both are resolved only when actions are requested.
        /// </summary>
        public FormComponentEditEntity(string sessionId, string componentId)
        {
            this.sessionId = sessionId;
            this.componentId = componentId;
        }

        public string GetEntityShortName()
        {
            return "Form Component";
        }

        public string GetEntityDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Offers the template-creation action only if the session still has designer info and that
        /// info holds the component; otherwise the array is empty. userContext and types are not
        /// consulted.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            FormDesignerInfo formDesignerInfo = FormDesignerService.GetFormDesignerInfo(sessionId);
            if (formDesignerInfo != null)
            {
                var comp = formDesignerInfo.GetComponentById(componentId);
                if (comp != null)
                {
                    var action = new CreateComponentTemplateAction(sessionId, componentId);
                    actions.Add(action);
                }
            }
            return actions.ToArray();
        }
    }

    [AutoRegisterClass]
    public class FormComponentEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // Either '+' or '|' separates the parts, and exactly two are required. "s1|c7" gives
            // session s1 and component c7, while "s1|c7|x" yields null. A null id splits into one
            // empty part and also yields null.
            string[] idParts = (id ?? String.Empty).Split('+', '|');
            if (idParts.Length == 2)
            {
                return new FormComponentEditEntity(idParts[0], idParts[1]);
            }
            return null;
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FormComponentEditEntity), this);
        }
    }
}
