/*
 * Wraps a rule integration id as a platform entity with a fixed name and description, and lets the
 * platform rebuild it from an id. Its single action opens the integration details for that id in a
 * new 1200 by 700 window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class RuleServiceGenerateNotification : IPlatformEntity
    {
        [DataMember]
        public string EntityID { get; set; }

        public string GetEntityShortName()
        {
            return "Rule Service Generated";
        }

        public string GetEntityDescription()
        {
            return "Rule Serivce Generated Notification";
        }

        /// <summary>
        /// The user context and action types play no part; each call returns the same action, keyed
        /// by EntityID and the Rule element type.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>() {
                new ViewServiceCallAPIAction("View Integration Details","View Integration Details",null,this.EntityID, ElementType.Rule)
                {
                    Height = 700,
                    Width = 1200,
                    OpenInNewWindow = true,
                    SubCategory = "Integration",
                }
            }.ToArray();
        }
    }

    public class RuleServiceGenerateNotificationEntityFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // Creates the entity from the id alone with no lookup, so any id yields an entity; the
            // type argument is ignored.
            return new RuleServiceGenerateNotification() { EntityID = id };
        }
    }
}
